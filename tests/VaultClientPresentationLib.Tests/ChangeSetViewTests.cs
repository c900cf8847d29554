using System.Linq;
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
	}
}
