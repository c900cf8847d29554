using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VaultClientNetLib;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	public class ChangeSetViewTests
	{
		/// <summary>The work item pane's "Item Id or Keyword" box is laid out with its width (Mono gave it none).</summary>
		[Fact]
		public void WorkItemSearchBoxHasItsWidth()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init(null, VaultConnection.AccessLevelType.Normal);
			ChangeSetViewWithWorkItems view = new ChangeSetViewWithWorkItems(gci);
			Control strip = view.Controls.Find("tsVaultProWorkItems", true)[0];
			strip.PerformLayout();
			Assert.Equal(220, strip.Controls.OfType<TextBox>().Single().Width);
		}

		/// <summary>The work items show only with Tools - Options' work item integration on (off, as the page shows, for a user who never saved it).</summary>
		[Fact]
		public void WorkItemsShowAsTheOptionsSay()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init(null, VaultConnection.AccessLevelType.Normal);
			foreach (bool bEnabled in new bool[] { false, true })
			{
				if (bEnabled)
					gci.ClientInstance.UserOptions.SetBool("VaultProWorkItemEnabled", true);
				ChangeSetViewWithWorkItems view = new ChangeSetViewWithWorkItems(gci);
				ToolBarButton button = (ToolBarButton)typeof(ChangeSetViewWithWorkItems).GetField("tbBtnViewVaultProWorkItems", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
				Assert.Equal(bEnabled, button.Visible);
			}
		}
	}
}
