using System;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using VaultLib;

namespace VaultService.VaultWeb
{
	public class About : System.Web.UI.Page
	{
        protected Label LabelProduct;
        protected Label LabelVersion;
        protected Label LabelCopyright;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The chained assignment gives the page title and the label the same text.
            LabelProduct.Text = Title = "About " + Brander.CompanyWithProductName;
            try
            {
                LabelVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            catch { }
            try
            {
                AssemblyCopyrightAttribute aca = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute));
                LabelCopyright.Text = aca.Copyright;
            }
            catch { }
        }
	}
}
