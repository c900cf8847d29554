// Stand-in for AjaxControlToolkit.AnimationExtender (AJAX Control Toolkit).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Xml;
using System.Xml.Linq;

namespace AjaxControlToolkit
{
    /// <summary>
    /// Runs animations on the target when its events fire. The animations are given as markup:
    /// &lt;Animations&gt;&lt;OnClick&gt;&lt;Sequence&gt;&lt;FadeOut Duration=".3" /&gt;...&lt;/Sequence&gt;&lt;/OnClick&gt;&lt;/Animations&gt;,
    /// with the events OnLoad, OnClick, OnMouseOver, OnMouseOut, OnHoverOver and OnHoverOut. The
    /// behavior plays Sequence, Parallel, FadeIn, FadeOut, HideAction, StyleAction, EnableAction
    /// and ScriptAction; an AnimationTarget attribute names another control to animate.
    /// </summary>
    [TargetControlType(typeof(Control))]
    [ClientScriptResource("AjaxControlToolkit.AnimationBehavior", "AjaxControlToolkit.AnimationBehavior.js")]
    public class AnimationExtender : ExtenderControlBase
    {
        private static readonly string[] s_events = { "OnLoad", "OnClick", "OnMouseOver", "OnMouseOut", "OnHoverOver", "OnHoverOut" };

        /// <summary>The animation markup (see the class summary).</summary>
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DefaultValue("")]
        public string Animations
        {
            get { return GetPropertyValue("Animations", ""); }
            set { SetPropertyValue("Animations", value); }
        }

        /// <summary>Each event's animation goes to the behavior as JSON, under the event's name.</summary>
        protected override void DescribeComponent(ScriptBehaviorDescriptor descriptor)
        {
            if (String.IsNullOrEmpty(Animations) || Animations.Trim().Length == 0)
                return;

            XElement root;
            try
            {
                root = XElement.Parse("<Animations>" + Animations + "</Animations>");
            }
            catch (XmlException ex)
            {
                throw new InvalidOperationException(String.Format("The Animations of '{0}' are not well-formed: {1}", ID, ex.Message), ex);
            }

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            foreach (XElement ev in root.Elements())
            {
                string strEvent = s_events.FirstOrDefault(s => String.Equals(s, ev.Name.LocalName, StringComparison.OrdinalIgnoreCase));
                if (strEvent == null)
                    throw new InvalidOperationException(String.Format("'{0}' is not an animation event of '{1}'.", ev.Name.LocalName, ID));
                XElement animation = ev.Elements().FirstOrDefault();
                if (animation != null)
                    descriptor.AddProperty(strEvent, serializer.Serialize(Describe(animation)));
            }
        }

        /// <summary>One animation as a dictionary: its name, its attributes, its children.</summary>
        private Dictionary<string, object> Describe(XElement animation)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d["AnimationName"] = animation.Name.LocalName;
            foreach (XAttribute a in animation.Attributes())
            {
                string strName = a.Name.LocalName;
                d[strName] = String.Equals(strName, "AnimationTarget", StringComparison.OrdinalIgnoreCase)
                    ? ResolveControlClientID(a.Value)
                    : a.Value;
            }
            List<object> children = new List<object>();
            foreach (XElement child in animation.Elements())
                children.Add(Describe(child));
            d["AnimationChildren"] = children;
            return d;
        }
    }
}
