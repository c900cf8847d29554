// Stand-in for AjaxControlToolkit.DropDownExtender (AJAX Control Toolkit).
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;

namespace AjaxControlToolkit
{
    /// <summary>
    /// Makes the target look like a drop-down list: hovering it highlights its border and shows a
    /// drop arrow; clicking it opens the drop-down control below it, and a click elsewhere closes it.
    /// </summary>
    [TargetControlType(typeof(Control))]
    [ClientScriptResource("AjaxControlToolkit.DropDownBehavior", "AjaxControlToolkit.DropDownBehavior.js")]
    public class DropDownExtender : ExtenderControlBase
    {
        /// <summary>The control opened below the target.</summary>
        [ExtenderControlProperty]
        [IDReferenceProperty]
        [DefaultValue("")]
        public string DropDownControlID
        {
            get { return GetPropertyValue("DropDownControlID", ""); }
            set { SetPropertyValue("DropDownControlID", value); }
        }

        /// <summary>Border colour of the target while hovered (empty: the behavior's default).</summary>
        [ExtenderControlProperty]
        public Color HighlightBorderColor
        {
            get { return GetPropertyValue("HighlightBorderColor", Color.Empty); }
            set { SetPropertyValue("HighlightBorderColor", value); }
        }

        /// <summary>Background colour of the target while hovered (empty: unchanged).</summary>
        [ExtenderControlProperty]
        public Color HighlightBackColor
        {
            get { return GetPropertyValue("HighlightBackColor", Color.Empty); }
            set { SetPropertyValue("HighlightBackColor", value); }
        }

        /// <summary>Background colour of the drop arrow (empty: the behavior's default).</summary>
        [ExtenderControlProperty]
        public Color DropArrowBackColor
        {
            get { return GetPropertyValue("DropArrowBackColor", Color.Empty); }
            set { SetPropertyValue("DropArrowBackColor", value); }
        }

        /// <summary>Image of the drop arrow (empty: a drawn arrow). Sent resolved against the page.</summary>
        [DefaultValue("")]
        public string DropArrowImageUrl
        {
            get { return GetPropertyValue("DropArrowImageUrl", ""); }
            set { SetPropertyValue("DropArrowImageUrl", value); }
        }

        protected override void DescribeComponent(ScriptBehaviorDescriptor descriptor)
        {
            if (DropArrowImageUrl.Length > 0)
                descriptor.AddProperty("DropArrowImageUrl", ResolveClientUrl(DropArrowImageUrl));
        }
    }
}
