using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase
{	
	/// namespace	: VaultServiceBase
	/// Filename	: VaultStringColl.cs
	/// Date		: 03/05/2003
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows Strings
	
	public class VaultStringColl : ArrayList
	{
		#region Constructors and Destructors
		
		/// <summary>
		/// The typed members below hide ArrayList members only for callers that see this type, so
		/// code holding the list as ArrayList or IList can still store any object.
		/// </summary>
		public VaultStringColl()
		{
		}
		
		#endregion
		
		#region Public Methods
		
		/// <summary> 
		/// Adds a <see cref="String"/> to the <see cref="VaultStringColl"/> 
		/// </summary>
		public new int Add(string s) 
		{
			// Only string arguments bind here; arguments of other types resolve to
			// ArrayList.Add(object).
			return base.Add(s);
		}
		
		/// <summary> 
		/// returns true if <see cref="String"/> is in <see cref="VaultStringColl"/> 
		/// </summary>
		public bool Contains(string s)
		{
			bool result = false;
			
			// Uses string ==, so matching is ordinal and case-sensitive; an empty list returns
			// false.
			foreach(string tempS in this)
			{
				if (tempS == s)
				{
					result = true;
					break;
				}
			}
				
			return result;
		}
		
		/// <summary> 
		/// Remove a <see cref="String"/> from the <see cref="VaultStringColl"/> 
		/// </summary>
		public new void Remove(string s)
		{
			// ArrayList.Remove drops only the first equal item and does nothing when none matches.
			base.Remove(s);
		}
		
		/// <summary> 
		/// Remove a <see cref="String"/> from the <see cref="VaultStringColl"/> by index
		/// </summary>
		public new void RemoveAt(int index)
		{
			base.RemoveAt(index);
		}
		
		#endregion
		
		#region Public Property Accessors
		
		/// <summary> 
		/// Gets/Sets the indexed <see cref="String"/> from the <see cref="VaultStringColl"/>
		/// </summary>
		public new string this[int index]
		{
			get { return (string) base[index]; }
			set { base[index] = value; }
		}
		
		#endregion
	}
	
	/// namespace	: VaultServiceBase
	/// Filename	: VaultLongColl.cs
	/// Date		: 05/07/2003
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows Long numbers
	
	public class VaultLongColl : ArrayList
	{
		#region Constructors and Destructors
		
		public VaultLongColl()
		{
		}
		
		#endregion

		#region Public Methods
		
		/// <summary> 
		/// Adds a <see cref="long"/> to the <see cref="VaultLongColl"/> 
		/// </summary>
		public new int Add(long l) 
		{
			return base.Add(l);
		}
		
		/// <summary> 
		/// returns true if <see cref="long"/> is in <see cref="VaultLongColl"/> 
		/// </summary>
		public bool Contains(long l) 
		{
			bool result = false;
			
			// Unboxing to long throws InvalidCastException if any item was boxed as another
			// numeric type, such as int.
			foreach(long tempL in this)
			{
				if (tempL == l)
				{
					result = true;
					break;
				}
			}
			
			return result;
		}
		
		/// <summary> 
		/// Remove a <see cref="long"/> from the <see cref="VaultLongColl"/> 
		/// </summary>
		public new void Remove(long l) 
		{
			// The boxed long matches by value through Equals; only the first occurrence is
			// removed.
			base.Remove(l);
		}
		
		/// <summary> 
		/// Remove a <see cref="long"/> from the <see cref="VaultLongColl"/> by index 
		/// </summary>
		public new void RemoveAt(int index)
		{
			base.RemoveAt(index);
		}
		
		#endregion
		
		#region Public Property Accessors
		
		/// <summary> 
		/// Gets/Sets the indexed <see cref="long"/> from the <see cref="VaultLongColl"/> 
		/// </summary>
		public new long this[int index]
		{
			get { return (long) base[index]; }
			set { base[index] = value; }
		}
		
		#endregion
	}
}
