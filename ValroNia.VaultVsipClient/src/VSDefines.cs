using System;
using Microsoft.VisualStudio;

namespace ValroNia.VaultVsipClient
{
    /// <summary>
    /// Shell item ids used by the solution index: VSITEMID_ROOT is the root node of a hierarchy
    /// (a project, or the solution), as in VSConstants.
    /// </summary>
    internal static class VSDefines
    {
        public const uint VSITEMID_ROOT = VSConstants.VSITEMID_ROOT;
    }
}
