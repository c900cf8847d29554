/*
 * Checks the state AreCommandsEnabled gives the command menu before any login, with nothing
 * selected. Each menu item carries its command in Tag. With no connection, Connect and Exit are
 * shown and enabled, Disconnect is shown but disabled, and Create Folder is hidden.
 */
using System.Windows.Forms;
using VaultClientNetLib;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	/// <summary>
	/// The main window's menus as AreCommandsEnabled sets them for the explorer's selection.
	/// </summary>
	public class MenuStateTests
	{
		[Fact]
		public void WithNothingSelectedBeforeLoginOnlyConnectAndExitAreOffered()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init(null, VaultConnection.AccessLevelType.Normal);
			ContextMenu menu = new ContextMenu();
			foreach (VaultGUIClientCommand cmd in new VaultGUIClientCommand[] { VaultGUIClientCommand.ConnectToServer,
				VaultGUIClientCommand.DisconnectFromServer, VaultGUIClientCommand.Exit, VaultGUIClientCommand.CreateFolder })
			{
				menu.MenuItems.Add(new MenuItem(cmd.ToString()) { Tag = cmd });
			}
			// A fresh selection object has nothing selected.
			gci.AreCommandsEnabled(menu.MenuItems, new RepositoryExplorer.RepositoryExplorerSelection());
			Assert.True(menu.MenuItems[0].Visible && menu.MenuItems[0].Enabled);
			Assert.True(menu.MenuItems[1].Visible && !menu.MenuItems[1].Enabled);
			Assert.True(menu.MenuItems[2].Visible && menu.MenuItems[2].Enabled);
			Assert.False(menu.MenuItems[3].Visible);
		}
	}
}
