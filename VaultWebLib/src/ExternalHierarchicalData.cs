/*
 * Provides a hierarchical data source over folders in an external source-control database, for
 * controls that bind to IHierarchyData such as a tree view. Each ExternalHierarchicalData wraps a
 * path and an ExternalFolder. GetChildren and HasChildren ask that folder for its direct subfolder
 * names, and each name becomes a new node that shares the same operations object and external ID.
 * When no operations object was given, the folder looks up its source by ExternalID and connects
 * on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;

namespace VaultWebLib
{
	[Serializable]
	class ExternalHierarchicalEnumerable :
		  System.Collections.Generic.List<ExternalHierarchicalData>, IHierarchicalEnumerable
	{

		#region IHierarchicalEnumerable Members

		/// <summary>
		/// Returns the item itself when it implements IHierarchyData, otherwise null.
		/// </summary>
		public IHierarchyData GetHierarchyData(object enumeratedItem)
		{
			return enumeratedItem as IHierarchyData;
		}

		#endregion
	}

	public class ExternalFolder
	{
		public short ExternType = 0;
		public VaultServiceAPILib.VSSOperations VssOps;
		public string Name;
		public string Path;
		public int ExternalID;

		public ExternalFolder(VaultServiceAPILib.VSSOperations vssOps, int externalID, string path, string name)
		{
			VssOps = vssOps;
			Path = path;
			Name = name;
			ExternalID = externalID;
		}

		/// <summary>
		/// Gets the subfolders in the external repository
		/// </summary>
		internal ArrayList GetNonRecursiveSubFolderNames()
		{
			// The connection is built only when no operations object was passed in, and it is kept
			// on this folder, so later calls on the same folder reuse it.
			if (VssOps == null)
			{
				VssOps = new VaultServiceAPILib.VSSOperations();
				VaultLib.VaultExternalSource[] ves = null;
				VaultServiceAPILib.VaultServiceAPI.ListExternalSources(out ves);
				string path = null;
				string username = null;
				string password = null;
				// Takes the first source whose ExternalID matches; if none matches, path, user
				// name and password stay null when connecting.
				foreach (VaultLib.VaultExternalSource ve in ves)
				{
					if (ve.ExternalID == ExternalID)
					{
						path = ve.Path;
						username = ve.Username;
						password = ve.Password;
						// Impersonation is turned on only when the source names a non-empty
						// impersonated user.
						if (ve.ImpersonatedUser != null && ve.ImpersonatedUser != String.Empty)
						{
							VssOps.ImpersonationUser = ve.ImpersonatedUser;
							VssOps.ImpersonatedPassword = ve.ImpersonatedPassword;
							VssOps.DoImpersonation = true;
						}
						break;
					}
				}
				VssOps.ConnectToVSSDatabase(path, username, password);
			}
			return VssOps.GetNonRecursiveSubFolderNames(Path);
		}
	}
	[Serializable]
	public class ExternalHierarchicalData : IHierarchyData
	{
		private ExternalFolder _ExternalFolder;

		// we should keep around a reference to the datasource in this case this is our
		// base class for the source database objects, and so get folders and get sub folders can be called
		public VaultServiceAPILib.VSSOperations _vssOps;
		public int _externalID;

		private string _path = String.Empty;

		private string _text = string.Empty;

		public ExternalHierarchicalData(VaultServiceAPILib.VSSOperations vssOps, int externalID, string path)
		{
			_path = path;
			_vssOps = vssOps;
			_externalID = externalID;
			_ExternalFolder = GetExternalFolder(path);
		}

		public ExternalFolder GetExternalFolder(string path)
		{
			// Every folder made here gets ExternType 1.
			ExternalFolder folder = new ExternalFolder(_vssOps, _externalID, path, VaultLib.RepositoryPath.GetLeafName(path));
			folder.ExternType = 1;
			return folder;
		}

		public void AddChild(string path)
		{
			GetExternalFolder(path);
		}

		#region IHierarchyData Members

		public IHierarchicalEnumerable GetChildren()
		{
			ExternalHierarchicalEnumerable children = new ExternalHierarchicalEnumerable();

         ArrayList subs = _ExternalFolder.GetNonRecursiveSubFolderNames();

         if (subs != null && subs.Count > 0)
			{
				foreach (string f in subs)
				{
					// Each subfolder name becomes the child's path, with this node's operations
					// object and external ID, so when that object is null each child connects on
					// its own.
					children.Add(new ExternalHierarchicalData(_vssOps, _externalID, f));
				}
			}

			return children;
		}

		public IHierarchyData GetParent()
		{
			// When the path ends with the folder's Name, that name is dropped, then slashes at
			// both ends are trimmed; a path of a/b with Name b gives a/ and then a.
			string parentPath = _path.EndsWith(_ExternalFolder.Name, StringComparison.Ordinal) ? _path.Substring(0, _path.Length - _ExternalFolder.Name.Length) : _path;
            parentPath = parentPath.Trim('/');
			return new ExternalHierarchicalData(_vssOps, _externalID, parentPath);
		}

		public bool HasChildren
		{
			get
			{
				// Queries the source again on every read instead of reusing children already
				// fetched.
				ArrayList subs = _ExternalFolder.GetNonRecursiveSubFolderNames();

            if (subs != null && subs.Count > 0)
					return true;
				else
					return false;
			}
		}

		public string Text
		{
			get
			{
				if (_ExternalFolder != null)
					return _ExternalFolder.Name;
				else
					return "";
			}
			set { _text = value; }
		}

		public object Item
		{
			get
			{
				return this;
			}
		}
		#endregion

		public ExternalHierarchicalData Parent
		{
			get { return GetParent() as ExternalHierarchicalData; }
		}

		public string Path
		{
			get { return _path; }
		}

		public string Type
		{
			get { return this.GetType().Name; }
		}
	}
}
