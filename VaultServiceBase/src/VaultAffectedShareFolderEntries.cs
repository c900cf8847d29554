using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultAffectedShareFolderEntries.cs
	/// Date		: 11/15/2005
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultAffectedShareFolderEntries to be stored
	
	public class VaultAffectedShareFolderEntries : ArrayList
	{
		#region Constructors and Destructors

		public VaultAffectedShareFolderEntries() : base()
		{
		}

		#endregion Constructors and Destructors

		#region Public Methods

		/// <summary> 
		/// Adds a <see cref="VaultAffectedShareFolderEntry"/> to the <see cref="VaultAffectedShareFolderEntries"/> 
		/// </summary>
		public new int Add(VaultAffectedShareFolderEntry asfe)
		{
			// An entry whose Folder and ShareFolderEntry are the same instances and whose Type is
			// equal returns the existing index instead of being stored again. Equal-valued but
			// distinct objects are still added. Each Add scans the whole list.
			for (int i = 0, iCnt = this.Count; i < iCnt; i++)			
			{
				VaultAffectedShareFolderEntry tempVASFE = this[i];

				// A null asfe throws here once the list is non-empty; into an empty list it is
				// stored.
				if (	(object.ReferenceEquals(tempVASFE.Folder, asfe.Folder)) &&
						(object.ReferenceEquals(tempVASFE.ShareFolderEntry, asfe.ShareFolderEntry)) &&
						(tempVASFE.Type == asfe.Type))
				{
					return i;
				}
			}

			return base.Add(asfe);
		}

		/// <summary> 
		/// Removes a <see cref="VaultAffectedShareFolderEntry"/> from the <see cref="VaultAffectedShareFolderEntries"/> 
		/// </summary>
		public new void Remove(VaultAffectedShareFolderEntry asfe)
		{
			base.Remove(asfe);
		}

		/// <summary> 
		/// Removes a <see cref="VaultAffectedShareFolderEntry"/> from the <see cref="VaultAffectedShareFolderEntries"/> by index 
		/// </summary>
		public new void RemoveAt(int index)
		{
			base.RemoveAt(index);
		}
		#endregion Public Methods
		#region Public Property Accessors

		/// <summary> 
		/// Gets/Sets the indexed <see cref="VaultAffectedShareFolderEntry"/> from the <see cref="VaultAffectedShareFolderEntries"/>
		/// </summary>
		public new VaultAffectedShareFolderEntry this[int index]
		{
			get { return (VaultAffectedShareFolderEntry) base[index]; }
			set { base[index] = value; }
		}

		#endregion Public Property Accessors
	}
}
