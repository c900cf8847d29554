using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.VisualStudio.Shell;
using MantisLib;
using VaultClientPresentationLib;

namespace ValroNia.DragnetVsipClient
{
	/// <summary>
	/// Document window that adds a work item (FormMode.Add) or edits one (FormMode.Edit). Saving
	/// goes through the node, which stores the item on the server and gives back its full detail.
	/// </summary>
	[ComVisible(true)]
	public sealed class AddItemEditorPane : WindowPane
	{
		private ItemEditorControl _control;
		private DragnetVsipClient _package;
		private DragnetNode _node;

		public AddItemEditorPane(System.IServiceProvider serviceProvider, DragnetVsipClient package, DragnetNode node, FormMode mode, MantisItemFullDetail fullDetails) : base(serviceProvider)
		{
			_package = package;
			_node = node;
			_control = new ItemEditorControl(Vault.Instance.GCI, node.ProjID, mode == FormMode.Edit ? fullDetails : null);
			_control.SaveClicked += new EventHandler(control_SaveClicked);
		}

		public override IWin32Window Window
		{
			get { return _control; }
		}

		/// <summary>
		/// The node replaces the item it is given with the stored item's full detail, which the
		/// editor then shows (with the new item's number after an add).
		/// </summary>
		private void control_SaveClicked(object sender, EventArgs e)
		{
			object item = _control.GetItem();
			_node.SaveItem(ref item);
			MantisItemFullDetail detail = item as MantisItemFullDetail;
			if (detail != null)
				_control.Display(detail);
		}
	}
}
