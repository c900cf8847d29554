using System.Windows.Forms;
using VaultClientPresentationLib;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	public class FortressBrowserTests
	{
		[Fact]
		public void WorkItemBrowserIsMadeOnceAndClosesWithItsOwner()
		{
			GUIClientInstance gci = new GUIClientInstance();
			int nMade = 0;
			gci.FortressBrowserCreator = delegate(GUIClientInstance g) { nMade++; return new Form(); };

			Form owner = new Form();
			owner.Show();
			gci.ShowFortressBrowser(owner);
			Form browser = owner.OwnedForms[0];
			browser.Hide();
			gci.ShowFortressBrowser(owner);

			Assert.Equal(1, nMade);
			Assert.True(browser.Visible);
			owner.Close();
			Assert.True(browser.IsDisposed);
		}
	}
}
