// Stand-in for AjaxControlToolkit.HoverMenuExtender (AJAX Control Toolkit).
using System.ComponentModel;
using System.Web.UI;

namespace AjaxControlToolkit
{
    /// <summary>
    /// Shows the popup control next to the target while the mouse is over the target or the popup.
    /// </summary>
    [TargetControlType(typeof(Control))]
    [ClientScriptResource("AjaxControlToolkit.HoverMenuBehavior", "AjaxControlToolkit.HoverMenuBehavior.js")]
    public class HoverMenuExtender : ExtenderControlBase
    {
        /// <summary>The control shown on hover.</summary>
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
        [DefaultValue(HoverMenuPopupPosition.Right)]
        public HoverMenuPopupPosition PopupPosition
        {
            get { return GetPropertyValue("PopupPosition", HoverMenuPopupPosition.Right); }
            set { SetPropertyValue("PopupPosition", value); }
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

        /// <summary>Milliseconds the popup stays after the mouse leaves.</summary>
        [ExtenderControlProperty]
        [DefaultValue(100)]
        public int PopDelay
        {
            get { return GetPropertyValue("PopDelay", 100); }
            set { SetPropertyValue("PopDelay", value); }
        }

        /// <summary>CSS class given to the target while the popup shows.</summary>
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string HoverCssClass
        {
            get { return GetPropertyValue("HoverCssClass", ""); }
            set { SetPropertyValue("HoverCssClass", value); }
        }
    }
}
