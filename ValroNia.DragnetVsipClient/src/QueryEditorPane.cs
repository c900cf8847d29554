using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.VisualStudio.Shell;
using MantisLib;
using VaultClientPresentationLib;
using VaultLib;

namespace ValroNia.DragnetVsipClient
{
	/// <summary>
	/// Document window that edits a query. Running it shows the results below the node; saving a
	/// new query asks for its name and adds it to the project's Queries folder, saving an edited
	/// one updates it on the server.
	/// </summary>
	[ComVisible(true)]
	public sealed class QueryEditorPane : WindowPane
	{
		private VsipQueryControl _control;
		private DragnetVsipClient _package;
		private DragnetNode _node;
		private FormMode _mode;
		private SavedQuery _sq;

		public QueryEditorPane(System.IServiceProvider serviceProvider, DragnetVsipClient package, DragnetNode node, FormMode mode, SavedQuery sq) : base(serviceProvider)
		{
			_package = package;
			_node = node;
			_mode = mode;
			_sq = sq;

			_control = new VsipQueryControl(node.ProjID, node, mode, sq == null ? null : sq.QueryFilter);
			if (sq != null)
				_control.QueryName = sq.Name;
			_control.SaveButtonClicked += new VsipQueryControl.NotifySaveButtonClicked(control_SaveButtonClicked);
		}

		public override IWin32Window Window
		{
			get { return _control; }
		}

		/// <summary>
		/// A new query is saved under the name the user gives, and the editor then edits it; a
		/// cancelled prompt saves nothing.
		/// </summary>
		private void control_SaveButtonClicked()
		{
			if (_mode == FormMode.Add || _sq == null)
			{
				FormQueryControlPrompt f = new FormQueryControlPrompt(QueryPromptType.SaveQueryName);
				try
				{
					if (f.ShowDialog(_control) != DialogResult.OK)
						return;

					SavedQuery sq = null;
					if (_node.SaveQuery(f.Input, _control.QueryFilter, ref sq) != 0 || sq == null)
					{
						MessageBox.Show(_control, "The query could not be saved.", Brander.CompanyWithProductName);
						return;
					}
					_sq = sq;
					_mode = FormMode.Edit;
					_control.QueryName = sq.Name;
				}
				finally
				{
					f.Dispose();
				}
			}
			else
			{
				_sq.QueryFilter = _control.QueryFilter;
				if (_node.ModifyQuery(_sq) != 0)
					MessageBox.Show(_control, "The query could not be saved.", Brander.CompanyWithProductName);
			}
		}

		protected override void OnClose()
		{
			// The layout is kept for the next editor; a failure must not stop the close.
			try
			{
				VaultClientOperationsLib.LocalSettings.SetString("VsipQueryControl", _control.SettingsString);
			}
			catch
			{
			}
			base.OnClose();
		}
	}
}
