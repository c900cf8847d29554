/*
 * Defines the display text for each per-file status value as string constants, shared wherever
 * status text is shown or compared; the class holds no instance state.
 */
using System;

namespace VaultClientPresentationLib
{
    [Serializable]
    public class StatusSearchStatus
    {
        public const string EDITED = "Edited";
        public const string NEEDSMERGE = "Needs Merge";
        public const string MERGED = "Merged";
        public const string MISSING = "Missing";
        public const string OLD = "Old";
        public const string RENEGADE = "Renegade";
        public const string UNKNOWN = "Unknown";
        public const string MORERECENT = "More Recent";
    }
}
