using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultUserColl.cs
	/// Date		: 05/06/2003
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultUsers to be stored

	public class VaultUserColl : ArrayList
	{
		#region Constructors and Destructors

		public VaultUserColl() : base()
		{
		}

		public VaultUserColl(VaultUser[] users) : base()
		{
			// A null users array gives an empty list; otherwise the array order is kept.
			if (users != null)
			{
				for (int i = 0; i < users.Length; i++)
					base.Add(users[i]);
			}
		}

		#endregion Constructors and Destructors

		#region Public Methods.
		
		/// <summary> 
		/// Determines whether <see cref="VaultUserColl"/> contains vUser.Login
		/// </summary>
		public bool Contains(string username)
		{
			bool result = false;

			foreach(VaultUser tempVU in this)
			{
				// Login is matched case-insensitively through current-culture ToLower. A null
				// username or Login throws NullReferenceException, but an empty list returns
				// false.
				if (tempVU.Login.ToLower() == username.ToLower())
				{
					result = true;
					break;
				}
			}
			
			return result;
		}

		/// <summary> 
		/// Adds vUser to the <see cref="VaultUserColl"/> 
		/// </summary>
		public new int Add(VaultUser vUser)
		{
			return base.Add(vUser);
		}

		/// <summary> 
		/// Removes vUser from the <see cref="VaultUserColl "/> 
		/// </summary>
		public new void Remove(VaultUser vUser) 
		{
			base.Remove(vUser);
		}

		/// <summary> 
		/// Removes a <see cref="VaultUser"/> from the <see cref="VaultUserColl"/> by index 
		/// </summary>
		public new void RemoveAt(int index)
		{
			base.RemoveAt(index);
		}
		#endregion Public Methods.	
		#region Public Property Accessors

		public new VaultUser this[int index]
		{
			get { return (VaultUser) base[index]; }
			set { base[index] = value; }
		}
		#endregion Public Property Accessors
	}
}
