using System;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.VisualStudio.Shell;

namespace ValroNia.VaultVsipClient
{
    /// <summary>
    /// Registers a solution persistence key named after PropName, holding the package GUID.
    /// Multiple instances are allowed, one per property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    internal sealed class ProvideSolutionProps : RegistrationAttribute
    {
        // Used to store the property name that will persist in the .sln file
        private string _propName;

        /// <summary>
        /// Constructor for solution property registration
        /// </summary>
        /// <param name="propName">Name of the property that will be used to persist data in the .sln file</param>
        public ProvideSolutionProps(string propName)
        {
            _propName = propName;
        }

        /// <summary>
        /// Called to register this attribute with the given context.  The context
        /// contains the location where the registration inforomation should be placed.
        /// It also contains other information such as the type being registered and path information.
        /// </summary>
        /// <param name="context">Context in which to register</param>
        public override void Register(RegistrationContext context)
        {
            context.Log.WriteLine(String.Format(CultureInfo.InvariantCulture, "ProvideSolutionProps: ({0} = {1})",
                context.ComponentType.GUID.ToString("B"), PropName));

            Key propKey = null;

            try
            {
                // Key path is SolutionPersistence\<PropName>. Its default value is the component
                // GUID in braces format.
                propKey = context.CreateKey(String.Format(CultureInfo.InvariantCulture, "{0}\\{1}",
                    "SolutionPersistence", PropName));
                propKey.SetValue(String.Empty, context.ComponentType.GUID.ToString("B"));
            }
            finally
            {
                // The key is closed even if SetValue throws.
                if (propKey != null)
                    propKey.Close();
            }
        }

        public override void Unregister(RegistrationContext context)
        {
            // Must build the same path as Register so that unregistration removes exactly that
            // key.
            context.RemoveKey(String.Format(CultureInfo.InvariantCulture, "{0}\\{1}",
                    "SolutionPersistence", PropName));
        }

        public string PropName
        {
            get { return _propName; }
        }
    }
}
