/*
 * Pairs a filesystem object with the folder that holds it, plus a free slot for caller data; the
 * parameterless constructor leaves all three fields null until the properties set them.
 */
using VaultLib;
using System.Data.SqlClient;

namespace VaultServiceBase
{
	public class VaultFindFolderEntry
	{
		protected VaultFolder _vfOwnerFolder;
		protected VaultFSObject _fsoFSObject;
		protected object _obItemData;

		public VaultFindFolderEntry()
		{}

		public VaultFindFolderEntry(VaultFolder vf, VaultFSObject fso)
		{
			_vfOwnerFolder = vf;
			_fsoFSObject = fso;
		}

		public VaultFolder OwnerFolder
		{
			get{return _vfOwnerFolder;}
			set{_vfOwnerFolder = value;}
		}

		public VaultFSObject FSObject
		{
			get{return _fsoFSObject;}
			set{_fsoFSObject = value;}
		}

		public object ItemData
		{
			get{return _obItemData;}
			set{_obItemData = value;}
		}

	}
}
