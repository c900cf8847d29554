namespace VaultPluginClientLib.VaultIndexService {
    using System.Xml.Serialization;

    /// <summary>
    /// A requested change of a repository's find-in-files state, as 019's VaultIndexService takes it.
    /// </summary>
    [System.SerializableAttribute()]
    public class RepositoryIndexStateChange {
        /// <summary>The repository.</summary>
        public int RepID = -1;
        /// <summary>Whether the index data already stored is thrown away.</summary>
        public bool PurgeExistingData = false;
        /// <summary>The state asked for.</summary>
        public VaultLib.RepositoryIndexInfo.RepositoryIndexStatus IndexStatus = VaultLib.RepositoryIndexInfo.RepositoryIndexStatus.STATUSNOTSET;
    }
}
