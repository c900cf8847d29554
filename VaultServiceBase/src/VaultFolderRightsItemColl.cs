using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase {
	/// namespace	: VaultServiceBase
	/// Filename	: VaultFolderRightsItemColl.cs
	/// Date		: 06/09/2003
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultFolderRightsItems to be stored

	public class VaultFolderRightsItemColl : ArrayList
	{
		#region Constructors and Destructors

		public VaultFolderRightsItemColl() : base()
		{
		}

		#endregion Constructors and Destructors
		#region Public Methods.

		/// <summary> 
		/// Adds vFolderRightsItem to the <see cref="VaultFolderRightsItemColl"/> 
		/// </summary>
		public int Add(VaultFolderRightsItem vFolderRightsItem)
		{
			// Without new this is simply an overload; arguments of other types still reach
			// ArrayList.Add(object).
			return base.Add(vFolderRightsItem);
		}

		/// <summary> 
		/// Determines whether <see cref="VaultFolderRightsItemColl"/> contains folderID
		/// </summary>
		public bool Contains(long folderID)
		{
			bool result = false;

			foreach(VaultFolderRightsItem tempVFRI in this)
			{
				if (tempVFRI.FolderID == folderID)
				{
					result = true;
					break;
				}
			}

			return result;
		}

		/// <summary> 
		/// Determines whether <see cref="VaultFolderRightsItemColl"/> contains path
		/// </summary>
		public bool Contains(string path)
		{
			bool result = false;

			foreach(VaultFolderRightsItem tempVFRI in this)
			{
				// Path is compared ordinally and case-sensitively, with no trimming or slash
				// normalisation.
				if (tempVFRI.Path == path)
				{
					result = true;
					break;
				}
			}

			return result;
		}

		/// <summary> 
		/// Determines whether <see cref="VaultFolderRightsItemColl"/> contains nUserID, nGroupID, and nFolderID
		/// </summary>
		public bool Contains(int nUserID, int nGroupID, long nFolderID)
		{
			bool result = false;

			foreach(VaultFolderRightsItem tempVFRI in this)
			{
				// True only when user, group and folder all match on the same item.
				if ( (tempVFRI.UserID == nUserID) && (tempVFRI.GroupID == nGroupID) && (tempVFRI.FolderID == nFolderID) )
				{
					result = true;
					break;
				}
			}

			return result;
		}

		/// <summary> 
		/// Converts ArrayList to <see cref="VaultFolderRightsItemColl"/> 
		/// </summary>
		public VaultFolderRightsItem[] ConvertToArray()
		{
			// An empty list gives a zero-length array, not null, unlike
			// VaultDeletedObjectColl.ToArray. Items keep their list order.
			VaultFolderRightsItem[] vfri = new VaultFolderRightsItem[this.Count];

			int i = 0;
			// foreach casts each item, so a stored item of another type throws
			// InvalidCastException.
			foreach(VaultFolderRightsItem tempVFRI in this)
			{
				vfri[i] = tempVFRI;
				i++;
			}
			return vfri;
		}

		/// <summary> 
		/// Removes vFolderRightsItem from the <see cref="VaultFolderRightsItemColl"/> 
		/// </summary>
		public new void Remove(VaultFolderRightsItem vFolderRightsItem)
		{
			base.Remove(vFolderRightsItem);
		}

		/// <summary> 
		/// Removes a <see cref="VaultFolderRightsItem"/> from the <see cref="VaultFolderRightsItemColl"/> by index 
		/// </summary>
		public new void RemoveAt(int index)
		{
			base.RemoveAt(index);
		}
		#endregion Public Methods.	
		#region Public Property Accessors

		/// <summary> 
		/// Gets/Sets the indexed <see cref="VaultFolderRightsItem"/> from the <see cref="VaultFolderRightsItemColl"/>
		/// </summary>
		public new VaultFolderRightsItem this[int index]
		{
			get { return (VaultFolderRightsItem) base[index]; }
			set { base[index] = value; }
		}

		#endregion Public Property Accessors
	}
}
