// Stand-in for AjaxControlToolkit.IDReferencePropertyAttribute (AJAX Control Toolkit).
using System;

namespace AjaxControlToolkit
{
    /// <summary>
    /// Marks an extender property holding a control's ID. Before the value goes to the client it is
    /// resolved to the control's ClientID (an ID, a UniqueID or a ClientID may be given); a value
    /// that names no server control is sent unchanged, as a client element ID.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class IDReferencePropertyAttribute : Attribute
    {
    }
}
