// Stand-in for AjaxControlToolkit.ExtenderControlPropertyAttribute (AJAX Control Toolkit).
using System;

namespace AjaxControlToolkit
{
    /// <summary>
    /// Marks an extender property whose value is sent to the client behavior, under the property's
    /// name, in the behavior's script descriptor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class ExtenderControlPropertyAttribute : Attribute
    {
        private readonly bool _bIsScriptProperty;

        public ExtenderControlPropertyAttribute()
            : this(true)
        {
        }

        public ExtenderControlPropertyAttribute(bool isScriptProperty)
        {
            _bIsScriptProperty = isScriptProperty;
        }

        /// <summary>True when the property goes to the client.</summary>
        public bool IsScriptProperty
        {
            get { return _bIsScriptProperty; }
        }
    }
}
