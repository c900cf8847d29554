/*
 * Defines, as string constants, the choices a status search can be set to: status filters, a
 * checked-out-by filter, filename search and pinned or unpinned file searches. Several values
 * share their text with the matching StatusSearchStatus constants.
 */
using System;

namespace VaultClientPresentationLib
{
    [Serializable]
    public class StatusSearchType
    {
        public const string DONTSEARCH = "Don't Search";
        /// <summary>
        /// The leading and trailing spaces are part of the value, so any comparison against it must
        /// match them exactly.
        /// </summary>
        public const string ALLUSERS = " All Users ";
        public const string CHECKOUTBY = "Checked Out By";
        public const string ANY = "Any Status";
        public const string EDITED = "Edited";
        public const string MERGED = "Merged";
        public const string MISSING = "Missing";
        public const string MORERECENT = "More Recent";
        public const string NEEDSMERGE = "Needs Merge";
        public const string OLD = "Old";
        public const string RENEGADE = "Renegade";
        public const string UNKNOWN = "Unknown";
        public const string FILENAME = "Filename Search";
        public const string PINNEDFILES = "Pinned Files";
        public const string UNPINNEDFILES = "Unpinned Files";
    }
}
