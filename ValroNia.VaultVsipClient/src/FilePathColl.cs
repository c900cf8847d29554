using System;
using System.Collections.Generic;
using System.IO;

namespace ValroNia.VaultVsipClient
{
    /// <summary>
    /// A set of disk paths, for example the folders already created in the repository during one
    /// add. Paths compare as Windows paths do: without case, and a trailing separator does not
    /// count ("C:\Src\" and "c:\src" are the same path).
    /// </summary>
    internal class FilePathColl
    {
        private readonly HashSet<string> _paths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Adds the path unless it is already held; null and empty paths are ignored.
        /// </summary>
        public void Add(string strPath)
        {
            if (!String.IsNullOrEmpty(strPath))
                _paths.Add(Normalize(strPath));
        }

        public bool Contains(string strPath)
        {
            return !String.IsNullOrEmpty(strPath) && _paths.Contains(Normalize(strPath));
        }

        public int Count
        {
            get { return _paths.Count; }
        }

        private static string Normalize(string strPath)
        {
            string strTrimmed = strPath.TrimEnd('\\', '/');
            // A drive root keeps its separator: "C:\" stays distinct from "C:" (the drive's
            // current folder).
            if (strTrimmed.Length == 2 && strTrimmed[1] == ':')
                return strTrimmed + "\\";
            return strTrimmed.Length == 0 ? strPath : strTrimmed;
        }
    }
}
