/*
 * Declares COM interop types for reading the details of one SourceSafe version record: the user,
 * version number, action, date, comment, label and item. No property holds managed logic. Each
 * getter is an extern runtime call that the CLR forwards to the underlying COM object. Text comes
 * back marshalled from BSTR, and the item comes back as a COM interface.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
namespace SourceSafe2005TypeLib
{
	/// <summary>
	/// Because of CoClass, writing new VSSVersion() in C# creates a VSSVersionClass instance; this
	/// interface shares its GUID with that class.
	/// </summary>
	[Guid("783CD4EC-9D54-11CF-B8EE-00608CC9A71F")]
	[CoClass(typeof(VSSVersionClass))]
	[ComImport]
	public interface VSSVersion : IVSSVersion
	{

	}

	/// <summary>
	/// Dual and dispatchable, so members can be reached by vtable or late-bound through IDispatch
	/// using the DispId values 101 to 107; all seven properties are read-only.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[Guid("783CD4E9-9D54-11CF-B8EE-00608CC9A71F")]
	[ComImport]
	public interface IVSSVersionOld
	{
		[DispId(101)]
		string Username { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; }
		[DispId(102)]
		int VersionNumber { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
		[DispId(103)]
		string Action { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; }
		/// <summary>
		/// The COM DATE value is marshalled to a DateTime by default.
		/// </summary>
		[DispId(104)]
		DateTime Date { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
		[DispId(105)]
		string Comment { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; }
		[DispId(106)]
		string Label { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; }
		[DispId(107)]
		VSSItem VSSItem { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
	}

	/// <summary>
	/// ClassInterfaceType.None means no class interface is generated, so callers reach members only
	/// through the implemented interfaces.
	/// </summary>
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("783CD4EC-9D54-11CF-B8EE-00608CC9A71F")]
	[SuppressUnmanagedCodeSecurity]
	public class VSSVersionClass : IVSSVersion, VSSVersion, IVSSVersionOld
	{
		/// <summary>
		/// Members are explicit implementations, so a VSSVersionClass reference must be cast to
		/// IVSSVersionOld before these getters can be read.
		/// </summary>
		extern string IVSSVersionOld.Username
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		extern int IVSSVersionOld.VersionNumber
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		extern string IVSSVersionOld.Action
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		extern DateTime IVSSVersionOld.Date
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		extern string IVSSVersionOld.Comment
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		extern string IVSSVersionOld.Label
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		extern VSSItem IVSSVersionOld.VSSItem
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
