namespace VaultWebLib {
    
    
    public partial class VaultShadowFolderService {
        
        /// <summary>
        /// The file date a shadow folder gives the files it writes (the fileDateOption of
        /// AddShadowFolderAssociation); the values are the client's SetFileTimeType values.
        /// </summary>
        public enum FileDateOption {
            /// <summary>The time the file is written.</summary>
            CurrentTime = 0,
            /// <summary>The file's last modification time.</summary>
            ModificationTime = 1,
            /// <summary>The time of the file's check-in.</summary>
            CheckInTime = 2
        }
    }
}
