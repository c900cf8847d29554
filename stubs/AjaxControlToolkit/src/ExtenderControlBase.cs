// Stand-in for AjaxControlToolkit.ExtenderControlBase (AJAX Control Toolkit): the base of every
// extender. It keeps properties in view state, sends the [ExtenderControlProperty] ones to the
// client behavior named by [ClientScriptResource], and keeps an optional client state in a
// hidden field that round-trips between the server and the behavior.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Web.UI;

namespace AjaxControlToolkit
{
    /// <summary>
    /// Base class of the extenders: a server control attached to a target control whose client
    /// behavior it describes.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    [NonVisualControl]
    public abstract class ExtenderControlBase : ExtenderControl
    {
        /// <summary>Manifest name of the client base class every behavior of this assembly derives from.</summary>
        internal const string BehaviorBaseScript = "AjaxControlToolkit.BehaviorBase.js";

        private bool _bEnableClientState;
        private string _strClientState;

        #region Properties

        /// <summary>
        /// The client ID of the behavior ($find(BehaviorID) returns it); the extender's ClientID
        /// when not set.
        /// </summary>
        public string BehaviorID
        {
            get
            {
                string strId = GetPropertyValue("BehaviorID", "");
                return strId.Length == 0 ? ClientID : strId;
            }
            set { SetPropertyValue("BehaviorID", value); }
        }

        /// <summary>When false the extender attaches no behavior to its target.</summary>
        [DefaultValue(true)]
        public bool Enabled
        {
            get { return GetPropertyValue("Enabled", true); }
            set { SetPropertyValue("Enabled", value); }
        }

        /// <summary>When true the extender renders a hidden field carrying ClientState to and from the behavior.</summary>
        protected bool EnableClientState
        {
            get { return _bEnableClientState; }
            set { _bEnableClientState = value; }
        }

        /// <summary>ID and name of the hidden field holding the client state.</summary>
        public string ClientStateFieldID
        {
            get { return ClientID + "_ClientState"; }
        }

        /// <summary>
        /// The state shared with the client behavior: the value posted back in the hidden field,
        /// unless the server has set it during this request.
        /// </summary>
        protected string ClientState
        {
            get { return _strClientState; }
            set { _strClientState = value; }
        }

        #endregion

        #region Property storage

        /// <summary>Reads a property kept in view state; nullValue when it was never set.</summary>
        protected V GetPropertyValue<V>(string propertyName, V nullValue)
        {
            object o = ViewState[propertyName];
            return o == null ? nullValue : (V)o;
        }

        /// <summary>Keeps a property in view state under the key.</summary>
        protected void SetPropertyValue<V>(string propertyName, V value)
        {
            ViewState[propertyName] = value;
        }

        #endregion

        #region Life cycle

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Read at Init, so a Show()/Hide() from the page's Load (which runs before the
            // extender's own Load) wins over what the client posted.
            if (_bEnableClientState && Page != null && _strClientState == null)
                _strClientState = Page.Request.Form[ClientStateFieldID];
        }

        /// <summary>
        /// Finds a control by ID, UniqueID or relative path: in the extender's naming container,
        /// then in each container above it up to the page.
        /// </summary>
        public override Control FindControl(string id)
        {
            if (String.IsNullOrEmpty(id))
                return null;
            Control c = base.FindControl(id);
            for (Control container = NamingContainer; c == null && container != null; container = container.NamingContainer)
                c = container.FindControl(id);
            if (c == null && Page != null)
                c = Page.FindControl(id);
            return c;
        }

        /// <summary>
        /// The client ID of the control named by the value; the value itself when no server control
        /// has that name (it is then taken as a client element ID).
        /// </summary>
        protected string ResolveControlClientID(string strId)
        {
            Control c = FindReferencedControl(strId);
            return c == null ? strId : c.ClientID;
        }

        /// <summary>
        /// The control an ID-reference property names: by ID, UniqueID or path (FindControl), else
        /// by ClientID anywhere on the page; null when there is none.
        /// </summary>
        protected Control FindReferencedControl(string strId)
        {
            if (String.IsNullOrEmpty(strId))
                return null;
            return FindControl(strId) ?? FindByClientID(Page, strId);
        }

        private static Control FindByClientID(Control root, string strClientId)
        {
            if (root == null)
                return null;
            foreach (Control child in root.Controls)
            {
                if (child.ID != null && child.ClientID == strClientId)
                    return child;
                Control found = FindByClientID(child, strClientId);
                if (found != null)
                    return found;
            }
            return null;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!Enabled)
                return;
            base.Render(writer);
            if (_bEnableClientState)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientStateFieldID);
                writer.AddAttribute(HtmlTextWriterAttribute.Name, ClientStateFieldID);
                writer.AddAttribute(HtmlTextWriterAttribute.Value, _strClientState ?? "");
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
            }
        }

        #endregion

        #region Script descriptors and references

        /// <summary>
        /// Describes the behavior: its class, the target element, BehaviorID, every
        /// [ExtenderControlProperty] that has a value, and the client state field.
        /// </summary>
        protected override IEnumerable<ScriptDescriptor> GetScriptDescriptors(Control targetControl)
        {
            if (!Enabled || targetControl == null)
                return new ScriptDescriptor[0];

            ClientScriptResourceAttribute script = FindClientScript(GetType());
            if (script == null)
                throw new InvalidOperationException(String.Format("'{0}' names no client behavior ([ClientScriptResource]).", GetType().FullName));

            ScriptBehaviorDescriptor descriptor = new ScriptBehaviorDescriptor(script.ComponentType, targetControl.ClientID);
            descriptor.ID = BehaviorID;
            foreach (PropertyInfo prop in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                ExtenderControlPropertyAttribute attr = (ExtenderControlPropertyAttribute)Attribute.GetCustomAttribute(prop, typeof(ExtenderControlPropertyAttribute), true);
                if (attr == null || !attr.IsScriptProperty || prop.GetIndexParameters().Length > 0)
                    continue;
                object value = ToClientValue(prop, prop.GetValue(this, null));
                if (value != null)
                    descriptor.AddProperty(prop.Name, value);
            }
            if (_bEnableClientState)
                descriptor.AddProperty("ClientStateFieldID", ClientStateFieldID);
            DescribeComponent(descriptor);
            return new ScriptDescriptor[] { descriptor };
        }

        /// <summary>Lets an extender add to its behavior's descriptor.</summary>
        protected virtual void DescribeComponent(ScriptBehaviorDescriptor descriptor)
        {
        }

        /// <summary>
        /// The scripts to load: the client base class, then the behavior script of each class from
        /// the most basic extender to this one.
        /// </summary>
        protected override IEnumerable<ScriptReference> GetScriptReferences()
        {
            List<ScriptReference> refs = new List<ScriptReference>();
            if (!Enabled)
                return refs;
            refs.Add(new ScriptReference(BehaviorBaseScript, typeof(ExtenderControlBase).Assembly.FullName));
            for (Type t = GetType(); t != null && t != typeof(ExtenderControlBase); t = t.BaseType)
            {
                ClientScriptResourceAttribute attr = (ClientScriptResourceAttribute)Attribute.GetCustomAttribute(t, typeof(ClientScriptResourceAttribute), false);
                if (attr != null)
                    refs.Insert(1, new ScriptReference(attr.ResourcePath, t.Assembly.FullName));
            }
            return refs;
        }

        private static ClientScriptResourceAttribute FindClientScript(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                ClientScriptResourceAttribute attr = (ClientScriptResourceAttribute)Attribute.GetCustomAttribute(t, typeof(ClientScriptResourceAttribute), false);
                if (attr != null)
                    return attr;
            }
            return null;
        }

        /// <summary>
        /// The value as the client gets it: control IDs resolved, colours as CSS, enums as numbers;
        /// null (not sent, the behavior keeps its default) for empty strings and colours.
        /// </summary>
        private object ToClientValue(PropertyInfo prop, object value)
        {
            if (value == null || (value is string && ((string)value).Length == 0))
                return null;
            if (value is string && Attribute.IsDefined(prop, typeof(IDReferencePropertyAttribute), true))
                return ResolveControlClientID((string)value);
            if (value is Color)
            {
                Color c = (Color)value;
                if (c.IsEmpty)
                    return null;
                return c.A == 0 ? "transparent" : ColorTranslator.ToHtml(c);
            }
            if (value is Enum)
                return Convert.ToInt32(value);
            return value;
        }

        #endregion
    }
}
