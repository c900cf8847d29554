namespace VaultService.VaultWeb {
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	/// <summary>
	/// One entry of VaultWeb's item menu (WebMenu): a link that posts the page back and raises Click.
	/// </summary>
	public class WebMenuEntry : WebControl, IPostBackEventHandler {
		/// <summary>Raised when the entry is chosen.</summary>
		public event VaultWebLib.WebMenuEntryEvent Click;

		/// <summary>The entry's text.</summary>
		public string Text {
			get { return (string)ViewState["Text"] ?? String.Empty; }
			set { ViewState["Text"] = value; }
		}

		protected override HtmlTextWriterTag TagKey {
			get { return HtmlTextWriterTag.A; }
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer) {
			base.AddAttributesToRender(writer);
			if (Enabled && Page != null) {
				writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, String.Empty));
			}
		}

		protected override void RenderContents(HtmlTextWriter writer) {
			writer.WriteEncodedText(Text);
		}

		/// <summary>The postback of the entry's link: raises Click.</summary>
		public void RaisePostBackEvent(string eventArgument) {
			if (Click != null) {
				Click(this, EventArgs.Empty);
			}
		}
	}
}
