/*
 * Declares two AJAX Control Toolkit extender controls that attach inline-editing client behaviors
 * to a server control and carry their settings from markup to the browser. Each property is a thin
 * wrapper over the toolkit's GetPropertyValue and SetPropertyValue. Values set in markup or code
 * are kept with the control and, because each property is marked ExtenderControlProperty, handed
 * to the client behavior named in the class's ClientScriptResource attribute. The second extender
 * repeats the first one's label, CSS, checkbox-list, OK, cancel and callback settings, leaves out
 * the hidden-control setting, and adds its own fields. Each extender is paired with an empty
 * designer class.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing.Design;
using AjaxControlToolkit;
using AjaxControlToolkit.Design;

namespace InlineEditExtender
{
    /// <summary>
    /// The body is empty because the generic toolkit base supplies all design-time support; the
    /// type argument ties it to the extender below through that class's Designer attribute.
    /// </summary>
    internal class InlineEditExtenderDesigner : ExtenderControlBaseDesigner<InlineEditExtenderExtender>
    {
    }
    
    /// <summary>
    /// The TargetControlType of Control lets the extender be attached to any server control. The
    /// first string in ClientScriptResource is the client component type and the second is the
    /// embedded script resource, so both must match what the assembly embeds or the behavior will
    /// not load.
    /// </summary>
    [TargetControlType(typeof(Control))]
    [Designer(typeof(InlineEditExtenderDesigner))]
    [ClientScriptResource("InlineEditExtender.InlineEditExtenderBehavior", "InlineEditExtender.InlineEditExtenderBehavior.js")]
    public class InlineEditExtenderExtender : ExtenderControlBase
    {
        /// <summary>
        /// Every property below follows the same pattern. The DefaultValue attribute and the
        /// fallback passed to GetPropertyValue are both an empty string, which keeps the designer's
        /// default and the runtime default in step; change them together.
        /// </summary>
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string LabelControlID
        {
            get
            {
                // This returns the fallback "" when nothing has been stored under this key. An
                // unset LabelControlID therefore reads as empty rather than null.
                return GetPropertyValue("LabelControlID", "");
            }
            set
            {
                // The key string must stay identical to the one in the getter, since a mismatch
                // would store the value where the getter never looks.
                SetPropertyValue("LabelControlID", value);
            }
        }

        [ExtenderControlProperty]
        [DefaultValue("")]
        public string LabelHoverCssClass
        {
            get
            {
                return GetPropertyValue("LabelHoverCssClass", "");
            }
            set
            {
                SetPropertyValue("LabelHoverCssClass", value);
            }
        }

        [ExtenderControlProperty]
        [DefaultValue("")]
        public string LabelNormalCssClass
        {
            get
            {
                return GetPropertyValue("LabelNormalCssClass", "");
            }
            set
            {
                SetPropertyValue("LabelNormalCssClass", value);
            }
        }

        [ExtenderControlProperty]
        [DefaultValue("")]
        public string TargetCssClass
        {
            get
            {
                return GetPropertyValue("TargetCssClass", "");
            }
            set
            {
                SetPropertyValue("TargetCssClass", value);
            }
        }

        [ExtenderControlProperty]
        [DefaultValue("")]
        public string CheckBoxListControlIDValue
        {
            get
            {
                return GetPropertyValue("CheckBoxListControlIDValue", "");
            }
            set
            {
                SetPropertyValue("CheckBoxListControlIDValue", value);
            }
        }

        /// <summary>
        /// The second extender has no counterpart to this property.
        /// </summary>
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string HiddenControlIDValue
        {
            get
            {
                return GetPropertyValue("HiddenControlIDValue", "");
            }
            set
            {
                SetPropertyValue("HiddenControlIDValue", value);
            }
        }

        [ExtenderControlProperty]
        [DefaultValue("")]
        public string OKControlIDValue
        {
            get
            {
                return GetPropertyValue("OKControlIDValue", "");
            }
            set
            {
                SetPropertyValue("OKControlIDValue", value);
            }
        }

        [ExtenderControlProperty]
        [DefaultValue("")]
        public string CancelControlIDValue
        {
            get
            {
                return GetPropertyValue("CancelControlIDValue", "");
            }
            set
            {
                SetPropertyValue("CancelControlIDValue", value);
            }
        }

        /// <summary>
        /// This string is passed to the client behavior unchanged; the server code neither checks
        /// nor calls it.
        /// </summary>
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string OnClientTargetValueChanged
        {
            get
            {
                return GetPropertyValue("OnClientTargetValueChanged", "");
            }
            set
            {
                SetPropertyValue("OnClientTargetValueChanged", value);
            }
        }
    }

    /// <summary>
    /// This is the same empty designer arrangement as above, bound to the modify extender through
    /// its Designer attribute.
    /// </summary>
    internal class InlineEditExtenderForModifyDesigner : ExtenderControlBaseDesigner<InlineEditExtenderForModifyExtender>
    {
    }

    /// <summary>
    /// This attribute set matches the first extender but points to a separate client script. The
    /// two extenders can be attached to the same page independently, each with its own stored
    /// properties.
    /// </summary>
    [TargetControlType(typeof(Control))]
    [Designer(typeof(InlineEditExtenderForModifyDesigner))]
    [ClientScriptResource("InlineEditExtender.InlineEditExtenderForModifyBehavior", "InlineEditExtender.InlineEditExtenderForModifyBehavior.js")]
    public class InlineEditExtenderForModifyExtender : ExtenderControlBase
    {
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string CommentDiv
        {
            get
            {
                return GetPropertyValue("CommentDiv", "");
            }
            set
            {
                SetPropertyValue("CommentDiv", value);
            }
        }

        /// <summary>
        /// Boolean settings use false both in DefaultValue and as the GetPropertyValue fallback, so
        /// an unset flag reads false on the server.
        /// </summary>
        [ExtenderControlProperty]
        [DefaultValue(false)]
        public bool SetTextBoxValue
        {
            get
            {
                return GetPropertyValue("SetTextBoxValue", false);
            }
            set
            {
                SetPropertyValue("SetTextBoxValue", value);
            }
        }

        [ExtenderControlProperty]
        [DefaultValue(false)]
        public bool DetailsHTMLCheckboxValue
        {
            get
            {
                return GetPropertyValue("DetailsHTMLCheckboxValue", false);
            }
            set
            {
                SetPropertyValue("DetailsHTMLCheckboxValue", value);
            }
        }

        /// <summary>
        /// This is a plain string handed to the client. Any separator or format inside it is
        /// interpreted only by the client behavior, not here.
        /// </summary>
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string ExtraTargets
        {
            get
            {
                return GetPropertyValue("ExtraTargets", "");
            }
            set
            {
                SetPropertyValue("ExtraTargets", value);
            }
        }

        [ExtenderControlProperty]
        [DefaultValue("")]
        public string ModifyControlIdValue
        {
            get
            {
                return GetPropertyValue("ModifyControlIdValue", "");
            }
            set
            {
                SetPropertyValue("ModifyControlIdValue", value);
            }
        }

        /// <summary>
        /// This key differs from CancelControlIDValue further down only in letter case. Each getter
        /// and setter pair uses its own spelling consistently, so keep each pair's spelling as it
        /// is when editing.
        /// </summary>
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string CancelControlIdValue
        {
            get
            {
                return GetPropertyValue("CancelControlIdValue", "");
            }
            set
            {
                SetPropertyValue("CancelControlIdValue", value);
            }
        }

        /// <summary>
        /// This is stored and sent like any other setting. The server code does not compare it with
        /// the target's current value.
        /// </summary>
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string OriginalValue
        {
            get
            {
                return GetPropertyValue("OriginalValue", "");
            }
            set
            {
                SetPropertyValue("OriginalValue", value);
            }
        }

        /// <summary>
        /// This property and the ones after it copy the first extender's names and keys. Because
        /// each control instance keeps its own state, the shared key strings do not collide.
        /// </summary>
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string LabelControlID
        {
            get
            {
                return GetPropertyValue("LabelControlID", "");
            }
            set
            {
                SetPropertyValue("LabelControlID", value);
            }
        }

        [ExtenderControlProperty]
        [DefaultValue("")]
        public string LabelHoverCssClass
        {
            get
            {
                return GetPropertyValue("LabelHoverCssClass", "");
            }
            set
            {
                SetPropertyValue("LabelHoverCssClass", value);
            }
        }

        [ExtenderControlProperty]
        [DefaultValue("")]
        public string LabelNormalCssClass
        {
            get
            {
                return GetPropertyValue("LabelNormalCssClass", "");
            }
            set
            {
                SetPropertyValue("LabelNormalCssClass", value);
            }
        }

        [ExtenderControlProperty]
        [DefaultValue("")]
        public string TargetCssClass
        {
            get
            {
                return GetPropertyValue("TargetCssClass", "");
            }
            set
            {
                SetPropertyValue("TargetCssClass", value);
            }
        }

        [ExtenderControlProperty]
        [DefaultValue("")]
        public string CheckBoxListControlIDValue
        {
            get
            {
                return GetPropertyValue("CheckBoxListControlIDValue", "");
            }
            set
            {
                SetPropertyValue("CheckBoxListControlIDValue", value);
            }
        }

        [ExtenderControlProperty]
        [DefaultValue("")]
        public string OKControlIDValue
        {
            get
            {
                return GetPropertyValue("OKControlIDValue", "");
            }
            set
            {
                SetPropertyValue("OKControlIDValue", value);
            }
        }

        [ExtenderControlProperty]
        [DefaultValue("")]
        public string CancelControlIDValue
        {
            get
            {
                return GetPropertyValue("CancelControlIDValue", "");
            }
            set
            {
                SetPropertyValue("CancelControlIDValue", value);
            }
        }

        /// <summary>
        /// This is the last setting of the modify extender. Its empty-string default means no
        /// callback name reaches the client unless one is set.
        /// </summary>
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string OnClientTargetValueChanged
        {
            get
            {
                return GetPropertyValue("OnClientTargetValueChanged", "");
            }
            set
            {
                SetPropertyValue("OnClientTargetValueChanged", value);
            }
        }
    }
}
