using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultDeletedObjectColl.cs
	/// Date		: 06/23/2003
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultDeletedObjects to be stored
	
	public class VaultDeletedObjectColl : ArrayList
	{
		#region Constructors and Destructors
		public VaultDeletedObjectColl() : base()
		{

		}
		#endregion Constructors and Destructors

		#region Public Methods
		/// <summary> 
		/// Adds a <see cref="VaultDeletedObject"/> to the <see cref="VaultDeletedObjectColl"/> 
		/// </summary>
		public new int Add(VaultDeletedObject vdo)
		{
			return base.Add(vdo);
		}

		/// <summary> 
		/// Adds a <see cref="VaultDeletedObjectColl"/> to the <see cref="VaultDeletedObjectColl"/> 
		/// </summary>
		public int Add(VaultDeletedObjectColl vdos)
		{
			// Null or empty vdos leaves the list unchanged. Returns the new Count, not an index as
			// the single-item Add does.
			if ((vdos != null) && (vdos.Count > 0))
			{
				foreach(VaultDeletedObject tempVDO in vdos)
				{
					// Passing this same collection as vdos throws InvalidOperationException,
					// because the loop enumerates the list it is growing.
					this.Add(tempVDO);
				}
			}

			return this.Count;
		}

		/// <summary> 
		/// Removes a <see cref="VaultDeletedObject"/> from the <see cref="VaultDeletedObjectColl"/> 
		/// </summary>
		public new void Remove(VaultDeletedObject vdo)
		{
			base.Remove(vdo);
		}

		/// <summary> 
		/// Removes a <see cref="VaultDeletedObject"/> from the <see cref="VaultDeletedObjectColl"/> by index 
		/// </summary>
		public new void RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		/// <summary> 
		/// Converts a <see cref="VaultDeletedObjectColl"/> to an array of <see cref="VaultDeletedObject"/> 
		/// </summary>
		public VaultDeletedObject[] ToArray()
		{
			VaultDeletedObject[] vdos = null;

			int count = this.Count;

			// An empty list returns null rather than a zero-length array, so callers must test for
			// null.
			if (count > 0)
			{
				vdos = new VaultDeletedObject[count];
				// CopyTo throws InvalidCastException if any stored item is not a
				// VaultDeletedObject.
				this.CopyTo(vdos);
			}

			return vdos;
		}

		#endregion Public Methods
		#region Public Property Accessors

		/// <summary> 
		/// Gets/Sets the indexed <see cref="VaultDeletedObject"/> from the <see cref="VaultDeletedObjectColl"/>
		/// </summary>
		public new VaultDeletedObject this[int index]
		{
			get { return (VaultDeletedObject) base[index]; }
			set { base[index] = value; }
		}

		#endregion Public Property Accessors
	}
}
