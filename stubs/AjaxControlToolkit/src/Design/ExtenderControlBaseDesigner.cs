// Stand-in for AjaxControlToolkit.Design.ExtenderControlBaseDesigner<T> (AJAX Control Toolkit):
// the design-time support shared by the extenders.
using System;
using System.Web.UI.Design;

namespace AjaxControlToolkit.Design
{
    /// <summary>
    /// Designer of an extender of type T: shows it on the design surface as a labelled placeholder
    /// naming the control it extends.
    /// </summary>
    public class ExtenderControlBaseDesigner<T> : ControlDesigner where T : ExtenderControlBase
    {
        /// <summary>The extender being designed.</summary>
        protected T ExtenderControl
        {
            get { return Component as T; }
        }

        public override string GetDesignTimeHtml()
        {
            T extender = ExtenderControl;
            if (extender == null)
                return base.GetDesignTimeHtml();
            string strTarget = String.IsNullOrEmpty(extender.TargetControlID) ? "(no target)" : extender.TargetControlID;
            return CreatePlaceHolderDesignTimeHtml(String.Format("{0} extends {1}",
                System.Web.HttpUtility.HtmlEncode(typeof(T).Name), System.Web.HttpUtility.HtmlEncode(strTarget)));
        }
    }
}
