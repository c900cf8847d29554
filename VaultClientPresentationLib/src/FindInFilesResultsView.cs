using System;
using System.Windows.Forms;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The find in files results pane: one row per matching line (file, line number, text). A new
	/// find in files job (ClientInstanceDataChangedEvent.FindInFilesJobStart) clears it.
	/// </summary>
	public class FindInFilesResultsView : UserControl
	{
		private GUIClientInstance _gci;
		private ListView _listResults = new ListView();

		/// <summary>
		/// The results pane of gci's find in files jobs.
		/// </summary>
		public FindInFilesResultsView(GUIClientInstance gci)
		{
			_gci = gci;
			_listResults.View = View.Details;
			_listResults.FullRowSelect = true;
			_listResults.HideSelection = false;
			_listResults.Dock = DockStyle.Fill;
			_listResults.Columns.Add("File", 300, HorizontalAlignment.Left);
			_listResults.Columns.Add("Line", 60, HorizontalAlignment.Right);
			_listResults.Columns.Add("Text", 500, HorizontalAlignment.Left);
			Controls.Add(_listResults);
			_gci.EventEngine.addListener(this, typeof(ClientInstanceDataChangedEvent));
			_gci.EventEngine.addListener(this, typeof(FindInFilesResultsEvent));
		}

		/// <summary>
		/// Shows a job's results: a row per matching line, each file at each of its paths.
		/// </summary>
		private void HandleEvent(FindInFilesResultsEvent e)
		{
			_listResults.BeginUpdate();
			_listResults.Items.Clear();
			foreach (VaultLib.FindInFilesData data in e.Results)
			{
				string[] arPaths = (data.FolderPaths != null && data.FolderPaths.Length > 0) ? data.FolderPaths : new string[] { string.Empty };
				foreach (string strFolder in arPaths)
				{
					string strFile = (strFolder.Length > 0) ? VaultLib.RepositoryPath.NormalizeFolder(strFolder) + "/" + data.FileName : data.FileName;
					foreach (VaultLib.FindInFilesLineData line in (data.FindInFileLines ?? new VaultLib.FindInFilesLineData[0]))
					{
						ListViewItem row = new ListViewItem(new string[] { strFile, line.LineNumber.ToString(), line.LineData });
						row.Tag = data;
						_listResults.Items.Add(row);
					}
				}
			}
			_listResults.EndUpdate();
		}

		private void HandleEvent(ClientInstanceDataChangedEvent e)
		{
			if (e.EventType == ClientInstanceDataChangedEvent.DataChangeEventType.FindInFilesJobStart)
			{
				_listResults.Items.Clear();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _gci != null && _gci.EventEngine != null)
			{
				_gci.EventEngine.removeListener(this, typeof(ClientInstanceDataChangedEvent));
				_gci.EventEngine.removeListener(this, typeof(FindInFilesResultsEvent));
				_gci = null;
			}
			base.Dispose(disposing);
		}
	}
}
