using System;

namespace SourceSafe2005TypeLib
{
    /// <summary>
    /// A checkout record, all read-only: who checked the file out, when, where and at which version.
    /// </summary>
    public interface IVSSCheckoutOld
    {
        string Username { get; }
        DateTime Date { get; }
        string LocalSpec { get; }
        string Machine { get; }
        string Project { get; }
        string Comment { get; }
        int VersionNumber { get; }
    }
}
