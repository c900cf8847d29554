using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultGroupColl.cs
	/// Date		: 05/04/2003
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultGroups to be stored

	public class VaultGroupColl : ArrayList
	{
		#region Constructors and Destructors

		public VaultGroupColl() : base()
		{
		}

		public VaultGroupColl(VaultGroup[] groups) : base()
		{
			// A null array gives an empty collection; null entries inside the array are added as
			// they are.
			if (groups != null)
			{
				for (int i = 0; i < groups.Length; i++)
					base.Add(groups[i]);
			}
		}

		#endregion Constructors and Destructors

		#region Public Methods

		/// <summary> 
		/// Determines whether <see cref="VaultGroupColl"/> contains vGroup.GroupName
		/// </summary>
		public bool Contains(string groupName)
		{
			bool result = false;

			foreach(VaultGroup tempVG in this)
			{
				// ToLower uses the current culture. A null groupName throws only once the list has
				// at least one item; an empty list returns false.
				if (tempVG.Name.ToLower() == groupName.ToLower())
				{
					result = true;
					break;
				}
			}

			return result;
		}

		/// <summary> 
		/// Adds vGroup its to the <see cref="VaultGroupColl"/> 
		/// </summary>
		public new int Add(VaultGroup vGroup)
		{
			return base.Add(vGroup);
		}

		/// <summary> 
		/// Determines whether <see cref="VaultGroupColl"/> contains groupID
		/// </summary>
		public bool Contains(int groupID)
		{
			bool result = false;

			foreach(VaultGroup tempVG in this)
			{
				// Matches on GroupID alone; the name is not checked.
				if (tempVG.GroupID == groupID)
				{
					result = true;
					break;
				}
			}
			
			return result;
		}

		/// <summary> 
		/// Removes vGroup from the <see cref="VaultGroupColl"/> 
		/// </summary>
		public new void Remove(VaultGroup vGroup) 
		{
			base.Remove(vGroup);
		}

		/// <summary> 
		/// Removes a <see cref="VaultGroup"/> from the <see cref="VaultGroupColl"/> by index 
		/// </summary>
		public new void RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		#endregion Public Methods
		#region Public Property Accessors

		public new VaultGroup this[int index]
		{
			get { return (VaultGroup) base[index]; }
			set { base[index] = value; }
		}

		#endregion Public Property Accessors

	}
}
