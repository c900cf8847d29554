// Stand-in for AjaxControlToolkit.PopupControlExtender (AJAX Control Toolkit).
using System.ComponentModel;
using System.Web.UI;

namespace AjaxControlToolkit
{
    /// <summary>
    /// Shows the popup control next to the target when the target is clicked (or through the
    /// behavior's showPopup()/hidePopup()); a click elsewhere hides it. With a dynamic service
    /// method, the popup's content (or the dynamic control's) is fetched from the web service with
    /// the context key each time it opens.
    /// </summary>
    [TargetControlType(typeof(Control))]
    [ClientScriptResource("AjaxControlToolkit.PopupControlBehavior", "AjaxControlToolkit.PopupControlBehavior.js")]
    public class PopupControlExtender : ExtenderControlBase
    {
        /// <summary>The control shown as the popup.</summary>
        [ExtenderControlProperty]
        [IDReferenceProperty]
        [DefaultValue("")]
        public string PopupControlID
        {
            get { return GetPropertyValue("PopupControlID", ""); }
            set { SetPropertyValue("PopupControlID", value); }
        }

        /// <summary>Where the popup appears relative to the target.</summary>
        [ExtenderControlProperty]
        [DefaultValue(PopupControlPopupPosition.Bottom)]
        public PopupControlPopupPosition Position
        {
            get { return GetPropertyValue("Position", PopupControlPopupPosition.Bottom); }
            set { SetPropertyValue("Position", value); }
        }

        /// <summary>Horizontal offset of the popup, in pixels.</summary>
        [ExtenderControlProperty]
        [DefaultValue(0)]
        public int OffsetX
        {
            get { return GetPropertyValue("OffsetX", 0); }
            set { SetPropertyValue("OffsetX", value); }
        }

        /// <summary>Vertical offset of the popup, in pixels.</summary>
        [ExtenderControlProperty]
        [DefaultValue(0)]
        public int OffsetY
        {
            get { return GetPropertyValue("OffsetY", 0); }
            set { SetPropertyValue("OffsetY", value); }
        }

        /// <summary>
        /// Path of the web service (.asmx) giving the popup's content; the page itself when empty.
        /// Sent to the client resolved against the page (see DescribeComponent).
        /// </summary>
        [DefaultValue("")]
        public string DynamicServicePath
        {
            get { return GetPropertyValue("DynamicServicePath", ""); }
            set { SetPropertyValue("DynamicServicePath", value); }
        }

        /// <summary>Web method called with (contextKey) for the popup's content; no call when empty.</summary>
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string DynamicServiceMethod
        {
            get { return GetPropertyValue("DynamicServiceMethod", ""); }
            set { SetPropertyValue("DynamicServiceMethod", value); }
        }

        /// <summary>The control whose content is replaced by the service's answer; the popup when empty.</summary>
        [ExtenderControlProperty]
        [IDReferenceProperty]
        [DefaultValue("")]
        public string DynamicControlID
        {
            get { return GetPropertyValue("DynamicControlID", ""); }
            set { SetPropertyValue("DynamicControlID", value); }
        }

        /// <summary>The context key passed to the service method.</summary>
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string DynamicContextKey
        {
            get { return GetPropertyValue("DynamicContextKey", ""); }
            set { SetPropertyValue("DynamicContextKey", value); }
        }

        /// <summary>A relative service path is resolved against the page.</summary>
        protected override void DescribeComponent(ScriptBehaviorDescriptor descriptor)
        {
            if (DynamicServiceMethod.Length > 0)
                descriptor.AddProperty("DynamicServicePath", DynamicServicePath.Length > 0 ? ResolveClientUrl(DynamicServicePath) : Page.Request.FilePath);
        }
    }
}
