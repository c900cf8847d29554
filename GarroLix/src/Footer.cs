using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace GarroLix
{
    [ToolboxData("<{0}:Footer runat=server></{0}:Footer>"),DefaultProperty("Text")]
    public class Footer : WebControl
    {
        private string text;

        [Bindable(true),Category("Appearance"),DefaultValue("")]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        /// <summary>
        /// The child divs are added first and base.CreateChildControls runs last. The fixed div IDs
        /// give the stylesheet stable hooks.
        /// </summary>
        protected override void CreateChildControls()
        {
            HtmlGenericControl div = new HtmlGenericControl("div");
            div.ID = "copyright";
            div.Attributes.Add("class", "copyright");
            Literal ltl = new Literal();
            ltl.Text = "Copyright © 2008, DorlaRen LLC";
            div.Controls.Add(ltl);

            HtmlGenericControl divsg = new HtmlGenericControl("div");
            HtmlGenericControl span = new HtmlGenericControl("span");
            divsg.ID = "dorlaren";
            divsg.Attributes.Add("class", "dorlaren");
            divsg.Attributes.Add("title", "DorlaRen");

            // The link has no text, so anything it shows has to come from the span's CSS class.
            HyperLink hlk = new HyperLink();
            hlk.NavigateUrl = "http://www.dorlaren.example";

            span.Controls.Add(hlk);
            span.Attributes.Add("class", "dorlaren");

            divsg.Controls.Add(span);

            Controls.Add(div);
            Controls.Add(divsg);


            base.CreateChildControls();
        }

    }
}
