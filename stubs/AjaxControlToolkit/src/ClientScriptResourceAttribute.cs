// Stand-in for AjaxControlToolkit.ClientScriptResourceAttribute (AJAX Control Toolkit).
using System;

namespace AjaxControlToolkit
{
    /// <summary>
    /// Names an extender's client behavior class and the embedded script resource (in the
    /// extender's own assembly) that defines it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ClientScriptResourceAttribute : Attribute
    {
        private readonly string _strComponentType;
        private readonly string _strResourcePath;

        public ClientScriptResourceAttribute(string componentType, string resourcePath)
        {
            _strComponentType = componentType;
            _strResourcePath = resourcePath;
        }

        /// <summary>Full name of the client behavior class, e.g. "AjaxControlToolkit.ModalPopupBehavior".</summary>
        public string ComponentType
        {
            get { return _strComponentType; }
        }

        /// <summary>Manifest name of the embedded script.</summary>
        public string ResourcePath
        {
            get { return _strResourcePath; }
        }
    }
}
