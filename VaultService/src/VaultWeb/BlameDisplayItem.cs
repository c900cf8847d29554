using System;
using VaultLib;

namespace VaultService.VaultWeb
{
    /// <summary>
    /// One row of a per-line authorship display: the blame node that last touched the lines, plus
    /// the text chunk and line range shown for it. Username, Version and VersionString read
    /// straight from the node, so BlameNode must be set before any of them is read.
    /// </summary>
    public class BlameDisplayItem
    {
        private VaultBlameNode _bn;
        /// <summary>
        /// Gets or sets the blame node.
        /// </summary>
        /// <value>The blame node.</value>
        public VaultBlameNode BlameNode { set { _bn = value; } get{ return _bn; } }
        /// <summary>
        /// Gets or sets the chunk.
        /// </summary>
        /// <value>The chunk.</value>
        public string Chunk { set { _chunk = value; } get { return _chunk; } }
        /// <summary>
        /// The chunk property
        /// </summary>
        private string _chunk = string.Empty;
        /// <summary>
        /// Gets the username.
        /// </summary>
        /// <value>The username.</value>
        public string Username { get { if (_bn.OriginatingVersion == 0) return string.Empty; else return _bn.UserName; } }

        /// <summary>
        /// The username property
        /// </summary>
        private string _username = string.Empty;
        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        public long Version { get { return _bn.OriginatingVersion; } }
        /// <summary>
        /// Gets the version number as a string
        /// </summary>
        /// <value>The version.</value>
        public string VersionString { get { if (_bn.OriginatingVersion == 0) return string.Empty; else return _bn.OriginatingVersion.ToString(); } }
        /// <summary>
        /// Gets or sets the lines.
        /// </summary>
        /// <value>The lines.</value>
        public string Lines { set { _lines = value; } get { return _lines; } }
        /// <summary>
        /// The lines property
        /// </summary>
        private string _lines = string.Empty;
    }

  
}
