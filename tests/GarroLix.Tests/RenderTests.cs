/*
 * Renders GarroLix web controls outside any page and checks the HTML or child controls they
 * produce for given data. Render drives RenderControl into a StringWriter. Because there is no
 * page lifecycle, the protected OnPreRender, OnInit and OnCheckedChanged methods are called
 * through reflection. Tags builds a cloud whose counts rise with the name, so popularity order is
 * the reverse of name order. Every LinkNotationViewer test sets an ID before UpdateText, and the
 * child controls it creates are read back from ContentTemplateContainer.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarroLix;
using MantisLib;
using Xunit;

namespace GarroLix.Tests
{
	/// <summary>
	/// GarroLix controls rendering their HTML for given data.
	/// </summary>
	public class RenderTests
	{
		private static string Render(Control c)
		{
			StringWriter sw = new StringWriter();
			c.RenderControl(new HtmlTextWriter(sw));
			return sw.ToString();
		}

		/// <summary>
		/// Names are zero-padded, tag01 to tagNN, with count i and the same weight 0.5 for all.
		/// Font size therefore never differs between items, and only the count decides order.
		/// </summary>
		private static Cloud Tags(int nCount)
		{
			Cloud cloud = new Cloud();
			for (int i = 1; i <= nCount; i++)
				cloud.Add(new CloudItem("tag" + i.ToString("00"), i, 0.5f));
			return cloud;
		}

		[Fact]
		public void TagCloudPagesByPopularityWithRangeTitles()
		{
			TagCloudFloaty floaty = new TagCloudFloaty();
			floaty.ID = "tags";
			floaty.Populate(Tags(45), delegate(CloudItem t) { return "List.aspx?tag=" + t.Name + "&pid=1"; }, null);
			string strHtml = Render(floaty);

			// With 45 items and pages of 20, the titles are Top 20, then 21-40, and a short last
			// page 41-45.
			Assert.Contains("<h2>Top 20 by Popularity</h2>", strHtml);
			Assert.Contains("<h2>21-40 by Popularity</h2>", strHtml);
			Assert.Contains("<h2>41-45 by Popularity</h2>", strHtml);
			// Each page is a div whose id is the control ID plus _Page and a number. A page that
			// is not shown first carries display:none.
			Assert.Contains("<div id=\"tags_Page2\" style=\"display:none;\">", strHtml);
			// The most popular tag is on the first page, the least popular on the last.
			Assert.True(strHtml.IndexOf(">tag45<") < strHtml.IndexOf("<div id=\"tags_Page1\""));
			// With count 1, tag01 is least popular and must come after the Page2 div, on the page
			// holding ranks 41-45.
			Assert.True(strHtml.IndexOf(">tag01<") > strHtml.IndexOf("<div id=\"tags_Page2\""));
			// Weight 0.5 gives 0.5 * 2.4 + 0.6 = 1.8em. The expected text formats the float the
			// same way the control does, so the current culture's decimal mark matches. The title
			// shows the count, and the & in the href is escaped to &amp;.
			Assert.Contains("<a style=\"font-size: " + (0.5f * 2.4f + 0.6f).ToString() + "em;\" title=\"45 items\" href=\"List.aspx?tag=tag45&amp;pid=1\">tag45</a>", strHtml);
		}

		[Fact]
		public void SmallFlatCloudIsOneUntitledPageWithEscapedNames()
		{
			TagCloudFloaty floaty = new TagCloudFloaty();
			floaty.ID = "flat";
			Cloud cloud = new Cloud();
			cloud.Add(new CloudItem("b & c", 1, 1f));
			cloud.Add(new CloudItem("a", 9, 1f));
			// With null for the href builder and an onclick builder, links get only onclick.
			// Spaces in names become &nbsp; and & is escaped in both the attribute and the text.
			floaty.Populate_Flat(cloud, null, delegate(CloudItem t) { return "pick('" + t.Name + "')"; });
			string strHtml = Render(floaty);

			Assert.DoesNotContain("<h2>", strHtml);
			Assert.DoesNotContain("navlink", strHtml);
			Assert.Contains("<div class=\"cloud\"> &nbsp;<a onclick=\"pick('a')\">a</a>&nbsp; &nbsp;<a onclick=\"pick('b &amp; c')\">b&nbsp;&amp;&nbsp;c</a>&nbsp;</div>", strHtml);
		}

		[Fact]
		public void LinkNotationViewerLinksItemReferences()
		{
			LinkNotationViewer viewer = new LinkNotationViewer();
			viewer.ID = "details";
			viewer.UpdateText("Fixed <b>bug 12</b> here", true);

			// The first child is the Label holding the text; the second, read below, is the popup
			// extender for the reference.
			Label label = (Label)viewer.ContentTemplateContainer.Controls[0];
			string strHtml = Render(label);

			Assert.Contains(">Fixed &lt;b&gt;</span>", strHtml);
			Assert.Contains("href=\"ShowItem.aspx?pid=0&amp;itemid=12&amp;new=true\">bug 12</a>", strHtml);
			Assert.Contains("<span> &lt;/b&gt; here</span>", strHtml);
			// The item's details pop up from the image label after the reference.
			AjaxControlToolkit.PopupControlExtender pce = (AjaxControlToolkit.PopupControlExtender)viewer.ContentTemplateContainer.Controls[1];
			// The extender's context key is the item number taken from "bug 12".
			Assert.Equal("12", pce.DynamicContextKey);
			Assert.Equal("img1512", pce.TargetControlID);
		}

		[Fact]
		public void ModifyModeAddsTheTextBoxAndAnInlineEditorWhoseScriptIsEmbedded()
		{
			LinkNotationViewer viewer = new LinkNotationViewer();
			viewer.ID = "details";
			// ModifyMode makes UpdateText also add the inline editor extender. Escape false leaves
			// the markup unescaped.
			viewer.ModifyMode = true;
			viewer.Escape = false;
			viewer.UpdateText("raw <i>text</i>", false);

			InlineEditExtender.InlineEditExtenderForModifyExtender iee = null;
			// Keeps the last child that is an InlineEditExtenderForModifyExtender; the ?? keeps
			// the earlier match when a child is of another type.
			foreach (Control c in viewer.ContentTemplateContainer.Controls)
				iee = (c as InlineEditExtender.InlineEditExtenderForModifyExtender) ?? iee;
			Assert.NotNull(iee);
			// The editor receives the raw text, tags included, as its original value.
			Assert.Equal("raw <i>text</i>", iee.OriginalValue);
			Assert.True(iee.DetailsHTMLCheckboxValue);

			// Reads the ClientScriptResource attribute of the extender type and requires its
			// ResourcePath to exist in that assembly's manifest. A script named by the attribute
			// but not embedded fails here.
			AjaxControlToolkit.ClientScriptResourceAttribute script = (AjaxControlToolkit.ClientScriptResourceAttribute)System.Attribute.GetCustomAttribute(iee.GetType(), typeof(AjaxControlToolkit.ClientScriptResourceAttribute));
			Assert.NotNull(iee.GetType().Assembly.GetManifestResourceInfo(script.ResourcePath));
		}

		[Fact]
		public void CaptionGridWithoutRowsPreRenders()
		{
			CustomCaptionGridView grid = new CustomCaptionGridView();
			grid.ID = "grid";
			// OnPreRender is protected, so it is invoked through reflection. With no data source
			// and no rows, the grid must add no child controls and must not throw.
			typeof(Control).GetMethod("OnPreRender", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { EventArgs.Empty });

			Assert.Empty(grid.Controls);
		}

		/// <summary>
		/// SelectedValues is set before OnInit runs, so the checked value is known when the
		/// repeater initialises.
		/// </summary>
		private static CheckBoxRepeater Repeater(int nChecked)
		{
			CheckBoxRepeater r = new CheckBoxRepeater();
			r.SelectedValues = new int[] { nChecked };
			typeof(Control).GetMethod("OnInit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(r, new object[] { EventArgs.Empty });
			return r;
		}

		[Fact]
		public void CheckBoxRepeatersKeepTheirOwnCheckedValuesAndForwardClicks()
		{
			CheckBoxRepeater r1 = Repeater(1);
			// A second repeater with another checked value is initialised after r1. r1 must still
			// check only value 1, which shows the checked values are kept per instance.
			Repeater(2);
			object sender = null;
			r1.CheckClick += delegate(object o, EventArgs e) { sender = o; };
			r1.DataSource = new MantisCategory[] { new MantisCategory(1, "a"), new MantisCategory(2, "b") };
			r1.DataBind();

			ValueCheckBox cb = (ValueCheckBox)r1.Items[0].FindControl("cbval");
			Assert.True(cb.Checked);
			Assert.False(((ValueCheckBox)r1.Items[1].FindControl("cbval")).Checked);
			// Raising the checkbox's protected checked-changed handler must reach r1's CheckClick,
			// with the checkbox itself as sender.
			typeof(CheckBox).GetMethod("OnCheckedChanged", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cb, new object[] { EventArgs.Empty });
			Assert.Same(cb, sender);
		}

		[Fact]
		public void LinkNotationViewerWithoutReferencesShowsTheTextWithLineBreaks()
		{
			LinkNotationViewer viewer = new LinkNotationViewer();
			viewer.ID = "details";
			viewer.UpdateText("line one\r\nline two", true);

			Assert.Single(viewer.ContentTemplateContainer.Controls);
			// With no item reference the text stays one span, and \r\n is rendered as <br>.
			Assert.Contains("<span>line one<br>line two</span>", Render(viewer.ContentTemplateContainer.Controls[0]));
		}
	}
}
