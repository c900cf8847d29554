using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultFSObjectDeltas.cs
	/// Date		: 4/28/2005
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultFSObjectDeltas to be stored
	public class VaultFSObjectDeltas : ArrayList
	{
		#region Constructors and Destructors
		/// <summary>
		/// Only Add, Remove and the indexer are typed; RemoveAt is private, so outside callers
		/// reach ArrayList.RemoveAt.
		/// </summary>
		public VaultFSObjectDeltas() : base() {}
		#endregion Constructors and Destructors
		#region Public Methods
		/// <summary> Adds a <see cref="VaultFSObjectDelta"/> to the <see cref="VaultFSObjectDeltas"/> </summary>
		public new int Add(VaultFSObjectDelta fsod) { return base.Add(fsod); }
		/// <summary> Removes a <see cref="VaultFSObjectDelta"/> from the <see cref="VaultFSObjectDeltas"/> </summary>
		public new void Remove(VaultFSObjectDelta fsod) { base.Remove(fsod); }
		/// <summary> Removes a <see cref="VaultFSObjectDelta"/> from the <see cref="VaultFSObjectDeltas"/> by index </summary>
		private new void RemoveAt(int index) { base.RemoveAt(index); }
		#endregion Public Methods
	
		#region Public Property Accessors

		/// <summary> 
		/// Gets/Sets the indexed <see cref="VaultFSObjectDelta"/> from the <see cref="VaultFSObjectDeltas"/>
		/// </summary>
		public new VaultFSObjectDelta this[int index]
		{
			// The cast throws InvalidCastException for an item that is not a VaultFSObjectDelta.
			get { return (VaultFSObjectDelta) base[index]; }
			set { base[index] = value; }
		}

		#endregion Public Property Accessors
	}
}
