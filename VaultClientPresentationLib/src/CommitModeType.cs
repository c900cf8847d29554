/*
 * Declares a public enum with two commit modes.
 */
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
    public enum CommitModeType
    {
        /// <summary>
        /// Automatic is 0, so it is this enum's default value.
        /// </summary>
        Automatic,
        Manual
    }
}
