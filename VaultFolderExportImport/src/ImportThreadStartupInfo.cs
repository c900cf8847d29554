/*
 * Bundles a client instance, target-folder options, exported path and object data, and the lookup
 * collections an import run needs into one object, so they can be handed over as a single startup
 * value.
 */
using VaultClientOperationsLib;

namespace VaultFolderExportImport
{
	internal class ImportThreadStartupInfo
	{
		#region Constructor

		/// <summary>
		/// Copies each argument into its matching field. The collections are stored by reference,
		/// so the caller and every holder of this object share the same Hashtable and
		/// HybridDictionary instances and see each other's changes. The argument order puts
		/// nExpObjID ahead of the two exported path strings.
		/// </summary>
		public ImportThreadStartupInfo(
			ClientInstance	ci,
			string			strImpFolderPath,
			bool			bImpToSubfolder,
			bool			bTryImpDestPath,
			System.Collections.Specialized.HybridDictionary	hdExpUserIDs,
			System.Collections.Hashtable					htImpObjIDs,
			System.Collections.Hashtable					htDepObjIDs,
			System.Collections.Hashtable					htExpLblObjIDs,
			System.Collections.Specialized.HybridDictionary hdDelObjs,
			long			nExpObjID,
			string			strExpFolderPath,
			string			strExpFolderObjPath,
			bool			bImpToSameServer,
			bool			bImpToSameRep)
		{
			this.ClientInstance				= ci;
			this.ImportFolderPath			= strImpFolderPath;
			this.ImportToSubfolder			= bImpToSubfolder;
			this.TryImportDestPath			= bTryImpDestPath;
			this.ExportedUserIDs			= hdExpUserIDs;
			this.ImportedObjIDs				= htImpObjIDs;
			this.DependentObjIDs			= htDepObjIDs;
			this.ExportedLabelObjIDs		= htExpLblObjIDs;
			this.DeletedObjects				= hdDelObjs;
			this.ExportedFolderPath			= strExpFolderPath;
			this.ExportedFolderObjPath		= strExpFolderObjPath;
			this.ExportedObjID		        = nExpObjID;
			this.ImportToSameVaultServer	= bImpToSameServer;
			this.ImportToSameRepository		= bImpToSameRep;
		}

		#endregion Constructor

		#region Properties

		/// <summary>
		/// All fields are public and writable, so any holder can reassign them after construction.
		/// </summary>
		public ClientInstance	ClientInstance;

		/// <summary>
		/// The string.Empty initializers are overwritten by the constructor, so these fields hold
		/// whatever was passed, null included.
		/// </summary>
		public string	ImportFolderPath	= string.Empty;
		public bool		ImportToSubfolder;
		public bool		TryImportDestPath;

		public System.Collections.Specialized.HybridDictionary	ExportedUserIDs;
		public System.Collections.Hashtable						ImportedObjIDs;
		public System.Collections.Hashtable						DependentObjIDs;
		public System.Collections.Hashtable						ExportedLabelObjIDs;
		public System.Collections.Specialized.HybridDictionary	DeletedObjects;

		public string	ExportedFolderPath		= string.Empty;
		public string	ExportedFolderObjPath	= string.Empty;
		public long	    ExportedObjID;

		public bool	ImportToSameVaultServer;
		public bool	ImportToSameRepository;

		#endregion Properties
	}
}
