// Stand-in for AjaxControlToolkit.ModalPopupExtender (AJAX Control Toolkit).
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    /// <summary>
    /// Shows the popup control as a modal dialog when the target is clicked, over a background that
    /// blocks the page; the OK and Cancel controls close it. Show() and Hide() open or close it
    /// from the server: the popup renders shown or hidden and the behavior opens it on load.
    /// </summary>
    [TargetControlType(typeof(Control))]
    [ClientScriptResource("AjaxControlToolkit.ModalPopupBehavior", "AjaxControlToolkit.ModalPopupBehavior.js")]
    public class ModalPopupExtender : ExtenderControlBase
    {
        private const string SHOWN = "true";
        private const string HIDDEN = "false";

        public ModalPopupExtender()
        {
            EnableClientState = true;
        }

        /// <summary>The control shown as the dialog.</summary>
        [ExtenderControlProperty]
        [IDReferenceProperty]
        [DefaultValue("")]
        public string PopupControlID
        {
            get { return GetPropertyValue("PopupControlID", ""); }
            set { SetPropertyValue("PopupControlID", value); }
        }

        /// <summary>The control that closes the dialog as cancelled.</summary>
        [ExtenderControlProperty]
        [IDReferenceProperty]
        [DefaultValue("")]
        public string CancelControlID
        {
            get { return GetPropertyValue("CancelControlID", ""); }
            set { SetPropertyValue("CancelControlID", value); }
        }

        /// <summary>The control that closes the dialog as accepted.</summary>
        [ExtenderControlProperty]
        [IDReferenceProperty]
        [DefaultValue("")]
        public string OkControlID
        {
            get { return GetPropertyValue("OkControlID", ""); }
            set { SetPropertyValue("OkControlID", value); }
        }

        /// <summary>CSS class of the background behind the dialog.</summary>
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string BackgroundCssClass
        {
            get { return GetPropertyValue("BackgroundCssClass", ""); }
            set { SetPropertyValue("BackgroundCssClass", value); }
        }

        /// <summary>Script run when the OK control closes the dialog.</summary>
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string OnOkScript
        {
            get { return GetPropertyValue("OnOkScript", ""); }
            set { SetPropertyValue("OnOkScript", value); }
        }

        /// <summary>Script run when the Cancel control closes the dialog.</summary>
        [ExtenderControlProperty]
        [DefaultValue("")]
        public string OnCancelScript
        {
            get { return GetPropertyValue("OnCancelScript", ""); }
            set { SetPropertyValue("OnCancelScript", value); }
        }

        /// <summary>True when the dialog is open (shown by the server, or left open by the client).</summary>
        [Browsable(false)]
        public bool IsShown
        {
            get { return ClientState == SHOWN; }
        }

        /// <summary>Opens the dialog when the page renders.</summary>
        public void Show()
        {
            ClientState = SHOWN;
        }

        /// <summary>Closes the dialog when the page renders.</summary>
        public void Hide()
        {
            ClientState = HIDDEN;
        }

        /// <summary>
        /// The popup renders hidden unless the dialog is open, so it does not flash on the page
        /// before the behavior takes it over.
        /// </summary>
        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            Control popup = FindReferencedControl(PopupControlID);
            string strDisplay = IsShown ? null : "none";
            WebControl web = popup as WebControl;
            HtmlControl html = popup as HtmlControl;
            if (web != null)
                SetDisplay(web.Style, strDisplay);
            else if (html != null)
                SetDisplay(html.Style, strDisplay);
        }

        private static void SetDisplay(CssStyleCollection style, string strDisplay)
        {
            if (strDisplay == null)
                style.Remove("display");
            else
                style["display"] = strDisplay;
        }
    }
}
