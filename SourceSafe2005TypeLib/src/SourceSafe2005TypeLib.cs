#pragma warning disable CS0108
namespace SourceSafe2005TypeLib
{
    /// <summary>
    /// Declaration order here is the vtable order the COM server uses, because the interface is
    /// bound early as well as by DispId. Reordering, inserting or removing a member shifts every
    /// later slot, so calls silently reach the wrong method. TypeLibType 4160 is FDual (64) plus
    /// FDispatchable (4096). That makes the interface callable both through the vtable and through
    /// IDispatch.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport()]
    [global::System.Runtime.InteropServices.GuidAttribute("2A0DE0E7-2E9F-11D0-9236-00AA00A1EB95")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public interface IVSSItemOld1 : IVSSItemOld
    {
        #region Properties

        /// <summary>
        /// This property is read-only: only a getter is declared, so no setter slot is reserved in
        /// the vtable.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        string Spec { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
        
        /// <summary>
        /// Both getter and setter are declared, and each takes a vtable slot in the order shown.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        bool Binary { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(2)] get; [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [param: global::System.Runtime.InteropServices.In()] set; }

        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        bool Deleted { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(3)] get; [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        [param: global::System.Runtime.InteropServices.In()] set; }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        int Type { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(4)] get; }
        
        /// <summary>
        /// The string is marshalled as a BSTR in both directions. Setting it passes a copy and
        /// leaves the managed string unchanged.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        string LocalSpec { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] get; [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        [param: global::System.Runtime.InteropServices.In()]
        [param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        set; }

        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        string Name { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] get; [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        [param: global::System.Runtime.InteropServices.In()]
        [param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        set; }
        
        /// <summary>
        /// The returned parent is a COM interface and is released only when the runtime callable
        /// wrapper is released or collected.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(7)]
        VSSItem Parent { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(7)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] get; }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(8)]
        int VersionNumber { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(8)] get; }
        
        /// <summary>
        /// IndexerName gives this indexer the name Items, so it does not clash with the default
        /// "Item" name. The optional bool defaults to false, and the server decides what that
        /// excludes.
        /// </summary>
        [global::System.Runtime.CompilerServices.IndexerName("Items")]
        [global::System.Runtime.InteropServices.DispIdAttribute(9)]
        IVSSItems this[[global::System.Runtime.InteropServices.In()] bool IncludeDeleted = false] { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(9)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] get; }
        #endregion

        #region Methods

        /// <summary>
        /// Local is passed by ref as in/out. The server may write a different path back into the
        /// caller's string after the call, so callers should read it again afterwards.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(10)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Get([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.Out()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.DefaultParameterValue("")] ref string Local, [global::System.Runtime.InteropServices.In()] int iFlags = ((int)(0)));
        
        /// <summary>
        /// Comment and Local default to empty strings. iFlags defaults to 0, and its bits are
        /// passed to the server without validation.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(11)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Checkout([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.DefaultParameterValue("")] string Comment, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.DefaultParameterValue("")] string Local, [global::System.Runtime.InteropServices.In()] int iFlags = ((int)(0)));

        [global::System.Runtime.InteropServices.DispIdAttribute(12)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Checkin([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.DefaultParameterValue("")] string Comment, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.DefaultParameterValue("")] string Local, [global::System.Runtime.InteropServices.In()] int iFlags = ((int)(0)));
        
        [global::System.Runtime.InteropServices.DispIdAttribute(13)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void UndoCheckout([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.DefaultParameterValue("")] string Local, [global::System.Runtime.InteropServices.In()] int iFlags = ((int)(0)));
        
        /// <summary>
        /// This is typed as int, not bool, because the server returns a numeric status here, not a
        /// COM boolean. Treat it as a status code, not as a true/false flag.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(14)]
        int IsCheckedOut { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(14)] get; }
        
        /// <summary>
        /// This returns a collection of checkout records read from the server when the property is
        /// accessed.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(15)]
        IVSSCheckouts Checkouts { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(15)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] get; }
        
        /// <summary>
        /// This is declared as a get_ method with SpecialName because it is a property that takes
        /// an argument, which C# cannot express as a property. The empty-string default passes an
        /// empty BSTR, not a null.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Runtime.InteropServices.DispIdAttribute(16)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool get_IsDifferent([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.DefaultParameterValue("")] string Local);

        /// <summary>
        /// Local has no default and must be supplied. Only Comment and iFlags are optional.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(17)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        VSSItem Add([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Local, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.DefaultParameterValue("")] string Comment, [global::System.Runtime.InteropServices.In()] int iFlags = ((int)(0)));

        /// <summary>
        /// Name is required, and the new subproject is returned as an item.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(18)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        VSSItem NewSubproject([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Name, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.DefaultParameterValue("")] string Comment);

        /// <summary>
        /// The item to share is passed as a raw interface pointer, so it must be a COM object
        /// obtained from the same server.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(19)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Share([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] VSSItem pIItem, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.DefaultParameterValue("")] string Comment, [global::System.Runtime.InteropServices.In()] int iFlags = ((int)(0)));

        /// <summary>
        /// This takes no arguments and has no return value, so any failure reaches .NET as a
        /// COMException raised from the returned HRESULT.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(20)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Destroy();

        /// <summary>
        /// The new parent is passed as an interface pointer taken from the same database.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(21)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Move([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] VSSItem pINewParent);

        /// <summary>
        /// Label is required, and Comment defaults to an empty string.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(22)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Label([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Label, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.DefaultParameterValue("")] string Comment);
        
        /// <summary>
        /// This is a parameterized property exposed as a method, for the same reason. iFlags
        /// defaults to 0 and is passed through to the server without any check.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Runtime.InteropServices.DispIdAttribute(23)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        IVSSVersions get_Versions([global::System.Runtime.InteropServices.In()] int iFlags = ((int)(0)));
        
        /// <summary>
        /// The Version argument is an optional VARIANT. Leaving it out makes the interop layer pass
        /// a missing-argument VARIANT, not a null reference.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Runtime.InteropServices.DispIdAttribute(24)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        VSSItem get_Version([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] [global::System.Runtime.InteropServices.Optional()] object Version);
        
        /// <summary>
        /// Links returns the items that share this item, through the same item collection
        /// interface.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(25)]
        IVSSItems Links { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(25)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] get; }
        
        /// <summary>
        /// This returns a new item, and the caller should use it from here on, not the original
        /// reference.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(26)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        VSSItem Branch([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.DefaultParameterValue("")] string Comment, [global::System.Runtime.InteropServices.In()] int iFlags = ((int)(0)));

        #endregion
    }

    /// <summary>
    /// This is the item collection. The class enumerates through IEnumerable, but Count and the
    /// indexer are read directly from the server on each call.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport()]
    [global::System.Runtime.InteropServices.GuidAttribute("783CD4E5-9D54-11CF-B8EE-00608CC9A71F")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public interface IVSSItems : global::System.Collections.IEnumerable
    {
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        int Count { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1)] get; }
        
        /// <summary>
        /// DispId 0 is DISPID_VALUE, so this indexer is the collection's default member. The key is
        /// marshalled as a VARIANT, so whatever boxed value is passed reaches the server unchanged.
        /// The server decides whether it accepts a position, a name, or neither.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(0)]
        VSSItem this[[global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object sItem] { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(0)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] get; }

        /// <summary>
        /// DispId -4 (DISPID_NEWENUM) backs foreach over the collection. The marshaler adapts the
        /// returned IEnumVARIANT to IEnumerator, and each element comes back as a COM object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(-4)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.TypeLibFuncAttribute(((short)(1)) | ((short)(64)))]
        new global::System.Collections.IEnumerator  GetEnumerator();
    }

    /// <summary>
    /// Only two members are declared, and the vtable is bound in declaration order. Any member
    /// added later must be placed where the server's own order puts it.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport()]
    [global::System.Runtime.InteropServices.GuidAttribute("2A0DE0E3-2E9F-11D0-9236-00AA00A1EB95")]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface IVSSUser
    {

        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Delete();
        
        /// <summary>
        /// This keeps DispId 6 from the server's numbering, so late-bound calls still reach the
        /// right member even though DispIds 2 to 5 are not declared.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RemoveProjectRights([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Project);
    }

    [global::System.Runtime.InteropServices.ComImport()]
    [global::System.Runtime.InteropServices.GuidAttribute("2A0DE0E4-2E9F-11D0-9236-00AA00A1EB95")]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface IVSSUsers : global::System.Collections.IEnumerable
    {
        #region Properties

        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        int Count { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1)] get; }

        /// <summary>
        /// This is the default member (DISPID_VALUE). The key travels as a VARIANT, so its .NET
        /// type decides the VARIANT type the server receives.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(0)]
        VSSUser this[[global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object sItem] { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(0)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] get; }
        #endregion

        #region Methods

        /// <summary>
        /// This enumerates users through DISPID_NEWENUM. It is hidden and restricted, so late-bound
        /// clients that list members do not show it.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(-4)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.TypeLibFuncAttribute(((short)(1)) | ((short)(64)))]
        new global::System.Collections.IEnumerator  GetEnumerator();
        #endregion
    }

#if IVSSVERSIONOLD_SECOND_COPY // IVSSVersionOld is built from Interop_SourceSafe2005TypeLib.cs, beside VSSVersionClass
    /// <summary>
    /// These are version-record properties, all read-only.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport()]
    [global::System.Runtime.InteropServices.GuidAttribute("783CD4E8-9D54-11CF-B8EE-00608CC9A71F")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public interface IVSSVersionOld
    {
        #region Properties

        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        string Username { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        int VersionNumber { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(2)] get; }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        string Action { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
        
        /// <summary>
        /// The COM DATE value is converted to a DateTime by the interop layer. DATE carries no time
        /// zone.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        global::System.DateTime Date { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(4)] get; }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        string Comment { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
        
        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        string Label { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] get; }

        [global::System.Runtime.InteropServices.DispIdAttribute(7)]
        VSSItem VSSItem { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(7)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] get; }

        #endregion
    }
#endif

    /// <summary>
    /// This extends IVSSVersionsOld. Its members follow the inherited slots in the order written.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport()]
    [global::System.Runtime.InteropServices.GuidAttribute("2A0DE0EB-2E9F-11D0-9236-00AA00A1EB95")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public interface IVSSVersions : IVSSVersionsOld
    {
        #region Methods

        /// <summary>
        /// IVSSVersions redeclares GetEnumerator, Count and the indexer with "new" to restate its
        /// own slots. Because they follow the inherited ones, this member must stay first, ahead of
        /// Count and the indexer.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(-4)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.TypeLibFuncAttribute(((short)(1)) | ((short)(64)))]
        new global::System.Collections.IEnumerator GetEnumerator();
        #endregion

        #region Properties

        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        int Count { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1)] get; }

        /// <summary>
        /// This is the default member of the version collection, and its key is passed as a
        /// VARIANT. The server decides which kinds of key it accepts.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(0)]
        VSSVersion this[[global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object sItem] { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(0)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] get; }
        #endregion
    }

    /// <summary>
    /// This is the base enumerable interface. IVSSVersions extends it, and the GetEnumerator
    /// declared here occupies the first slot after IDispatch.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport()]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [global::System.Runtime.InteropServices.GuidAttribute("783CD4E7-9D54-11CF-B8EE-00608CC9A71F")]
    public interface IVSSVersionsOld : global::System.Collections.IEnumerable
    {
        /// <summary>
        /// DispId -4 is DISPID_NEWENUM. TypeLibFunc 1|64 marks it restricted and hidden, as the
        /// type library declares it. The custom marshaler wraps the server's IEnumVARIANT so that
        /// foreach works from .NET.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(-4)]
        [global::System.Runtime.InteropServices.TypeLibFuncAttribute(((short)(1)) | ((short)(64)))]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new global::System.Collections.IEnumerator GetEnumerator();
    }

    /// <summary>
    /// These values mirror the type library's major and minor version numbers. This is not a COM
    /// interface, just numeric constants.
    /// </summary>
    [global::System.Runtime.InteropServices.GuidAttribute("2A0DE0F1-2E9F-11D0-9236-00AA00A1EB95")]
    public enum SourceSafeTypeLibVersion
    {
        SOURCESAFE_TYPELIB_VERSION_MAJOR = 5,
        SOURCESAFE_TYPELIB_VERSION_MINOR = 2,
    }

    /// <summary>
    /// ClassInterface(0) is ClassInterfaceType.None, so no automatic class interface is generated.
    /// Callers reach the object only through the interfaces it lists. The members below are extern
    /// and implemented by the runtime through the COM object, so they have no managed body.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport()]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(((short)(0)))]
    [global::System.Runtime.InteropServices.GuidAttribute("2A0DE0E0-2E9F-11D0-9236-00AA00A1EB95")]
    public class VSSCheckoutClass : VSSCheckout, IVSSCheckout, IVSSCheckoutOld
    {
        /// <summary>
        /// This is an explicit implementation, so it is visible only through an IVSSCheckoutOld
        /// reference, not through the class type.
        /// </summary>
        extern string IVSSCheckoutOld.Username { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
        
        /// <summary>
        /// The checkout date comes back as a DateTime converted from a COM DATE.
        /// </summary>
        extern global::System.DateTime IVSSCheckoutOld.Date { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; }
        
        extern string IVSSCheckoutOld.LocalSpec { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
        
        extern string IVSSCheckoutOld.Machine { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
        
        extern string IVSSCheckoutOld.Project { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
        
        extern string IVSSCheckoutOld.Comment { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
        
        /// <summary>
        /// This is the version number recorded for the checkout, read-only.
        /// </summary>
        extern int IVSSCheckoutOld.VersionNumber { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; }
    }

    /// <summary>
    /// These numeric values are sent to the server as is, so they must keep 0 and 1. Renaming the
    /// members is harmless, but renumbering them is not.
    /// </summary>
    [global::System.Runtime.InteropServices.GuidAttribute("2A0DE0EF-2E9F-11D0-9236-00AA00A1EB95")]
    public enum VSSCheckoutType
    {
        VSSCHECKOUT_SHARED = 0,
        VSSCHECKOUT_EXCLUSIVE = 1,
    }
}
#pragma warning restore CS0108
