// Stand-in for AjaxControlToolkit.DynamicPopulateExtender (AJAX Control Toolkit).
using System.ComponentModel;
using System.Web.UI;

namespace AjaxControlToolkit
{
    /// <summary>
    /// Replaces the target's content with the string a web method returns for the context key.
    /// The call is made when the trigger control is clicked, or through the behavior's
    /// populate(contextKey). Without a service path the method is a page method of the page itself.
    /// </summary>
    [TargetControlType(typeof(Control))]
    [ClientScriptResource("AjaxControlToolkit.DynamicPopulateBehavior", "AjaxControlToolkit.DynamicPopulateBehavior.js")]
    public class DynamicPopulateExtender : ExtenderControlBase
    {
        /// <summary>The context key passed to the web method.</summary>
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string ContextKey
        {
            get { return GetPropertyValue("ContextKey", ""); }
            set { SetPropertyValue("ContextKey", value); }
        }

        /// <summary>The control whose click starts the call.</summary>
        [ExtenderControlProperty]
        [IDReferenceProperty]
        [DefaultValue("")]
        public string PopulateTriggerControlID
        {
            get { return GetPropertyValue("PopulateTriggerControlID", ""); }
            set { SetPropertyValue("PopulateTriggerControlID", value); }
        }

        /// <summary>
        /// Path of the web service (.asmx); the page itself (page methods) when empty. Sent to the
        /// client resolved against the page (see DescribeComponent).
        /// </summary>
        [DefaultValue("")]
        public string ServicePath
        {
            get { return GetPropertyValue("ServicePath", ""); }
            set { SetPropertyValue("ServicePath", value); }
        }

        /// <summary>The web method, taking (string contextKey) and returning the new content.</summary>
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string ServiceMethod
        {
            get { return GetPropertyValue("ServiceMethod", ""); }
            set { SetPropertyValue("ServiceMethod", value); }
        }

        /// <summary>CSS class of the target while the call runs.</summary>
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string UpdatingCssClass
        {
            get { return GetPropertyValue("UpdatingCssClass", ""); }
            set { SetPropertyValue("UpdatingCssClass", value); }
        }

        /// <summary>When true the target is emptied while the call runs.</summary>
        [ExtenderControlProperty]
        [DefaultValue(false)]
        public bool ClearContentsDuringUpdate
        {
            get { return GetPropertyValue("ClearContentsDuringUpdate", false); }
            set { SetPropertyValue("ClearContentsDuringUpdate", value); }
        }

        protected override void DescribeComponent(ScriptBehaviorDescriptor descriptor)
        {
            descriptor.AddProperty("ServicePath", ServicePath.Length > 0 ? ResolveClientUrl(ServicePath) : Page.Request.FilePath);
        }
    }
}
