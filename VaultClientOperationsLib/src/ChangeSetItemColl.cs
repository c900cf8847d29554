using System.Collections;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A list of pending changes.
	/// </summary>
	[System.Serializable]
	public class ChangeSetItemColl : ArrayList
	{
		public ChangeSetItemColl()
		{
		}

		/// <summary>An empty list with room for nCapacity items.</summary>
		public ChangeSetItemColl( int nCapacity ) : base( nCapacity )
		{
		}

		/// <summary>The item at nIndex.</summary>
		public new ChangeSetItem this[int nIndex]
		{
			get { return (ChangeSetItem)base[nIndex]; }
			set { base[nIndex] = value; }
		}

		/// <summary>
		/// The newest time among the items (null for an empty list): the change set's date.
		/// </summary>
		public VaultDateTime VaultDate
		{
			get
			{
				VaultDateTime dtRet = null;
				foreach ( ChangeSetItem item in this )
				{
					if ( dtRet == null || item.Time.GetDateTime() > dtRet.GetDateTime() )
					{
						dtRet = item.Time;
					}
				}
				return dtRet;
			}
		}
	}
}
