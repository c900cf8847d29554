using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.VisualStudio.Shell;
using MantisLib;
using VaultClientPresentationLib;

namespace ValroNia.DragnetVsipClient
{
	/// <summary>
	/// Document window with the At-A-Glance summary of the node's project: one row per
	/// milestone with its total and open items and estimated hours, loaded from the server each
	/// time the window is built.
	/// </summary>
	[ComVisible(true)]
	public sealed class AtAGlancePane : WindowPane
	{
		private ListView _listView;
		private DragnetVsipClient _package;
		private DragnetNode _node;

		public AtAGlancePane(System.IServiceProvider serviceProvider, DragnetVsipClient package, DragnetNode node) : base(serviceProvider)
		{
			_package = package;
			_node = node;

			_listView = new ListView();
			_listView.View = View.Details;
			_listView.FullRowSelect = true;
			_listView.Columns.Add("Milestone", 200, HorizontalAlignment.Left);
			_listView.Columns.Add("Total Items", 80, HorizontalAlignment.Right);
			_listView.Columns.Add("Open Items", 80, HorizontalAlignment.Right);
			_listView.Columns.Add("Estimated Hours", 100, HorizontalAlignment.Right);
			LoadSummary();
		}

		public override IWin32Window Window
		{
			get { return _listView; }
		}

		/// <summary>
		/// Without a connection the list stays empty; a server error is shown to the user.
		/// </summary>
		private void LoadSummary()
		{
			_listView.Items.Clear();
			if (!Vault.Instance.IsConnectedToServer)
				return;

			try
			{
				MilestoneAaG[] summary = null;
				((GUIClientInstance)Vault.Instance.GCI).Connection.DragnetServiceInstance.ListAtAGlance(_node.ProjID, out summary);
				if (summary == null)
					return;
				foreach (MilestoneAaG m in summary)
				{
					ListViewItem lvi = new ListViewItem(m.Name);
					lvi.SubItems.Add(m.TotalItems.ToString(CultureInfo.CurrentCulture));
					lvi.SubItems.Add(m.OpenItems.ToString(CultureInfo.CurrentCulture));
					lvi.SubItems.Add(m.EstimatedHours.ToString("0.##", CultureInfo.CurrentCulture));
					_listView.Items.Add(lvi);
				}
			}
			catch (Exception x)
			{
				((GUIClientInstance)Vault.Instance.GCI).ShowIssueTrackingCommandException(x, _listView);
			}
		}
	}
}
