using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultFolders.cs
	/// Date		: 04/18/2003
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultFolders to be stored

	public class VaultFolders : ArrayList
	{
		#region Constructors and Destructors

		/// <summary>
		/// The typed Add, Remove and indexer hide the ArrayList versions only for callers that see
		/// this type.
		/// </summary>
		public VaultFolders() : base()
		{
		}

		public VaultFolders(int nSize) : base(nSize)
		{
		}

		/// <summary>
		/// Copies the folder references; a null vf throws ArgumentNullException.
		/// </summary>
		public VaultFolders(VaultFolders vf) : base(vf)
		{
		}
		#endregion Constructors and Destructors

		#region Public Methods

		/// <summary> 
		/// Adds a <see cref="VaultFolder"/> to the <see cref="VaultFolders"/> 
		/// </summary>
		public new int Add(VaultFolder vf)
		{
			return base.Add(vf);
		}

		/// <summary> 
		/// Removes a <see cref="VaultFolder"/> from the <see cref="VaultFolders"/> 
		/// </summary>
		public new void Remove(VaultFolder vf)
		{
			base.Remove(vf);
		}

		/// <summary> 
		/// Removes a <see cref="VaultFolder"/> from the <see cref="VaultFolders"/> by index 
		/// </summary>
		public new void RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		#endregion Public Methods

		#region Public Property Accessors
		
		/// <summary> 
		/// Gets/Sets the indexed <see cref="VaultFolder"/> from the <see cref="VaultFolders"/> 
		/// </summary>
		public new VaultFolder this[int index]
		{
			// A null item returns null; an item of another type throws InvalidCastException.
			get { return (VaultFolder) base[index]; }
			set { base[index] = value; }
		}

		#endregion Public Property Accessors
	}
}
