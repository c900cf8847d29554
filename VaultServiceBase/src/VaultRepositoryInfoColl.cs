using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultRepositoryInfoColl.cs
	/// Date		: 12/07/2005
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultRepositoryInfos to be stored

	[Serializable]
	public class VaultRepositoryInfoColl : ArrayList
	{
		#region Constructors and Destructors

		/// <summary>
		/// Binary serialization of this list also serializes every stored item, so each
		/// VaultRepositoryInfo must be serializable too.
		/// </summary>
		public VaultRepositoryInfoColl() : base()
		{
		}

		#endregion Constructors and Destructors

		#region Public Methods

		/// <summary> 
		/// Adds a <see cref="VaultRepositoryInfo"/> to the <see cref="VaultRepositoryInfoColl"/> 
		/// </summary>
		public new int Add(VaultRepositoryInfo vri)
		{
			return base.Add(vri);
		}

		/// <summary> 
		/// Removes a <see cref="VaultRepositoryInfo"/> from the <see cref="VaultRepositoryInfoColl"/> 
		/// </summary>
		public new void Remove(VaultRepositoryInfo vri)
		{
			base.Remove(vri);
		}

		/// <summary> 
		/// Removes a <see cref="VaultRepositoryInfo"/> from the <see cref="VaultRepositoryInfoColl"/> by index 
		/// </summary>
		private new void RemoveAt(int index)
		{
			// Being private, this hides RemoveAt only inside the class; other callers still reach
			// ArrayList.RemoveAt.
			base.RemoveAt(index);
		}

		#endregion Public Methods
		#region Public Property Accessors

		/// <summary> 
		/// Gets/Sets the indexed <see cref="VaultRepositoryInfo"/> from the <see cref="VaultRepositoryInfoColl"/>
		/// </summary>
		public new VaultRepositoryInfo this[int index]
		{	
			get { return (VaultRepositoryInfo)base[index]; }
			set { base[index] = value; }
		}

		#endregion Public Property Accessors
	}
}
