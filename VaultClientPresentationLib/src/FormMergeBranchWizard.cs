/*
 * Runs a page-by-page wizard that repeats the changes made in one repository folder in another
 * folder's working folder, as pending changes. wizard1_AfterPageSelect does each page's work as
 * the page is entered: filling the folder trees, analyzing the selected transactions into
 * _changes, listing moves, renames and other changes, scanning the target, fetching origin files
 * into a temporary folder, building the comment and making the changes. wizard1_NextButtonClick
 * checks each page's precondition. The flags _bAnalyzed, _bFilesRetrieved and _bChangesMade let
 * revisited pages skip finished work. ResetFromHistory and ResetFromSelection clear later results
 * when the folders or the selection change. Static fields carry the window bounds, templates and
 * page options to the next wizard, and Finish may save a merge marker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

using ActiproSoftware.Wizard;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The merge branches wizard: the user picks an origin folder and a target folder, the
	/// origin's transactions to merge, reviews the moves, renames and other changes found in
	/// them, and the wizard repeats them in the target's working folder as pending changes
	/// (with a change set comment made from templates), optionally recording a merge marker.
	/// </summary>
	public partial class FormMergeBranchWizard : Form
	{
		#region Controls (InitializeComponent assigns them)


		private ActiproSoftware.Wizard.Wizard wizard1;
		private ActiproSoftware.Wizard.WizardWelcomePage wizardWelcomePage1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelWelcomePage;
		private System.Windows.Forms.CheckBox chkOnlyShowWelcomeWithShift;
		private System.Windows.Forms.CheckBox chkAutoAdvanceSteps;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private ActiproSoftware.Wizard.WizardPage wizardPage_Origin;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOrigin;
		private System.Windows.Forms.Label label_OriginFolder;
		private System.Windows.Forms.Panel panel_OriginFolderTree;
		private System.Windows.Forms.Label label4;
		private ActiproSoftware.Wizard.WizardPage wizardPage_Target;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelTarget;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Panel panel_TargetFolderTree;
		private System.Windows.Forms.Label label_TargetFolder;
		private ActiproSoftware.Wizard.WizardPage wizardPage_SelectChanges;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSelectChanges;
		private System.Windows.Forms.ListView listView_SelectChanges;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.Windows.Forms.ImageList ilSelectChanges;
		private System.Windows.Forms.GroupBox gbRetrievalOptions;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSelectChangesRetrievalOptions;
		private System.Windows.Forms.RadioButton rbRetrieveLastMergeMarker;
		private System.Windows.Forms.Button btnRetrieve;
		private System.Windows.Forms.RadioButton rbRetrieveAllVersions;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelSelectChanges_IncludePastDays;
		private System.Windows.Forms.RadioButton rbRetrieveNumberDays;
		private System.Windows.Forms.Label lblRetrieveNumberDays;
		private System.Windows.Forms.NumericUpDown updnRetrieveNumberDays;
		private System.Windows.Forms.CheckBox chkRetrieveLabels;
		private System.Windows.Forms.TextBox textBox_SelectChanges;
		private System.Windows.Forms.CheckBox chkCreateMergeMarker;
		private System.Windows.Forms.CheckBox chkRetrieveShowAllMergeMarkers;
		private ActiproSoftware.Wizard.WizardPage wizardPage_Retrieve_Analyze_SelectedChanges;
		private System.Windows.Forms.TextBox textBox_RetrieveSelectedChanges;
		private ActiproSoftware.Wizard.WizardPage wizardPage_Moves;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMoves;
		private System.Windows.Forms.TextBox textBox_Moves;
		private VaultClientUILib.SortedListViewEx listView_Moves;
		private System.Windows.Forms.ColumnHeader column_Moves_Proceed;
		private System.Windows.Forms.ColumnHeader column_Moves_Operation;
		private System.Windows.Forms.ColumnHeader column_Moves_BranchItem;
		private System.Windows.Forms.ColumnHeader column_Moves_MoveTo;
		private System.Windows.Forms.ColumnHeader column_Moves_Warning;
		private ActiproSoftware.Wizard.WizardPage wizardPage_Renames;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelRenames;
		private System.Windows.Forms.TextBox textBox_Renames;
		private VaultClientUILib.SortedListViewEx listView_Renames;
		private System.Windows.Forms.ColumnHeader column_Renames_Proceed;
		private System.Windows.Forms.ColumnHeader column_Renames_OpName;
		private System.Windows.Forms.ColumnHeader column_Renames_BranchItem;
		private System.Windows.Forms.ColumnHeader column_Renames_NewName;
		private System.Windows.Forms.ColumnHeader column_Renames_Warning;
		private ActiproSoftware.Wizard.WizardPage wizardPage_ScanTarget;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelScanTarget;
		private System.Windows.Forms.Label label_ScanTargetFolder;
		private System.Windows.Forms.TextBox textBox_ScanTargetFolder;
		private ActiproSoftware.Wizard.WizardPage wizardPage_RetrieveFiles;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelRetrieveFiles;
		private System.Windows.Forms.Label label_Retrieve_PleaseWait;
		private System.Windows.Forms.TextBox textBox_Retrieve_Messages;
		private System.Windows.Forms.Label label_FilesToRetrieve;
		private ActiproSoftware.Wizard.WizardPage wizardPage_Other;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOther;
		private System.Windows.Forms.TextBox textBox_Other;
		private VaultClientUILib.SortedListViewEx listView_Other;
		private System.Windows.Forms.ColumnHeader column_Other_Proceed;
		private System.Windows.Forms.ColumnHeader column_Other_Operation;
		private System.Windows.Forms.ColumnHeader column_Other_BranchItem;
		private System.Windows.Forms.ColumnHeader column_Other_MoreInfo;
		private System.Windows.Forms.ColumnHeader column_Warning;
		private ActiproSoftware.Wizard.WizardPage wizardPage_CommentTemplate;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_CommentTemplate;
		private System.Windows.Forms.Label label_HeaderTemplate_CommentTemplate;
		private System.Windows.Forms.TextBox textBox_HeaderTemplate_CommentTemplate;
		private System.Windows.Forms.Label label_BodyTemplate_CommentTemplate;
		private System.Windows.Forms.TextBox textBox_BodyTemplate_CommentTemplate;
		private System.Windows.Forms.Label label_FooterTemplate_CommentTemplate;
		private System.Windows.Forms.TextBox textBox_FooterTemplate_CommentTemplate;
		private System.Windows.Forms.Label label_ItemTemplate_CommentTemplate;
		private System.Windows.Forms.TextBox textBox_ItemTemplate_CommentTemplate;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelCommentTemplateLegend;
		private System.Windows.Forms.TextBox textBox_Legend_CommentTemplate;
		private System.Windows.Forms.Label label_LegendHeader_CommentTemplate;
		private ActiproSoftware.Wizard.WizardPage wizardPage_Settings;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSettings;
		private VaultClientUILib.RichTextBoxWithPlainText textBox_Comment2;
		private System.Windows.Forms.CheckBox checkBox_AttemptAutomaticMerge;
		private System.Windows.Forms.Label label2;
		private ActiproSoftware.Wizard.WizardPage wizardPage_MakeChanges;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMakeChanges;
		private System.Windows.Forms.Label label_MakeChanges;
		private System.Windows.Forms.TextBox textBox_MakeChanges_Messages;
		private ActiproSoftware.Wizard.WizardPage wizardPage_Summary;
		private System.Windows.Forms.TextBox textBox_Summary;

		#endregion

		#region Fields

		/// <summary>Image of a history row in listView_SelectChanges.</summary>
		private const int IMAGE_VERSION = 0;
		/// <summary>Image of a history row already covered by a merge marker.</summary>
		private const int IMAGE_MERGED = 1;
		/// <summary>Image of a history row with labels.</summary>
		private const int IMAGE_LABELED = 2;

		/// <summary>The window's last bounds, kept for the next time the wizard opens.</summary>
		private static Rectangle s_rcLastBounds = Rectangle.Empty;
		/// <summary>The templates the user last used, kept for the next time the wizard opens.</summary>
		private static string[] s_arLastTemplates = null;
		/// <summary>
		/// Both take the checkbox states when the form closes and set them again on load.
		/// </summary>
		private static bool s_bSkipWelcome = false;
		private static bool s_bAutoAdvance = true;

		private GUIClientInstance _gci;
		private ClientInstance _ci;
		private TreeView _treeOrigin;
		private TreeView _treeTarget;
		private VaultClientFolder _folderOrigin;
		private VaultClientFolder _folderTarget;
		/// <summary>
		/// Results of the last history query. They start as empty arrays, not null, so the lists
		/// and IsMerged can loop before any query.
		/// </summary>
		private VaultTxHistoryItem[] _history = new VaultTxHistoryItem[0];
		private MergeMarker[] _markers = new MergeMarker[0];
		private VaultLabelItemX[] _labels = new VaultLabelItemX[0];
		/// <summary>
		/// The history rows selected on the select-changes page. AnalyzeSelectedChanges sorts this
		/// list by version, and Finish uses its first and last entries as the merge marker range.
		/// </summary>
		private List<VaultTxHistoryItem> _selectedVersions = new List<VaultTxHistoryItem>();
		/// <summary>
		/// Every change found in the selected transactions, in version order. Proceed is set by the
		/// analysis and the check boxes. The change pages, the comment, the scan and MakeChanges
		/// all share these objects.
		/// </summary>
		private List<MergeBranchChange> _changes = new List<MergeBranchChange>();
		/// <summary>
		/// Maps an origin repository path to the local copy fetched for it. Keys compare
		/// case-insensitively, and a path already present is not fetched again.
		/// </summary>
		private Dictionary<string, string> _fetchedFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Made on the first retrieval and deleted with its contents when the form closes.
		/// </summary>
		private string _strTempFolder;
		private bool _bAnalyzed = false;
		private bool _bFilesRetrieved = false;
		private bool _bChangesMade = false;
		/// <summary>
		/// True while MakeChanges runs; the FormClosing handler refuses to close then.
		/// </summary>
		private bool _bWorking = false;
		/// <summary>
		/// Set by the Back handler and cleared at the end of every page entry.
		/// </summary>
		private bool _bGoingBack = false;

		#endregion

		/// <summary>
		/// A wizard that merges into another folder the changes of folderOrigin (the folder
		/// selected in the repository explorer, or null).
		/// </summary>
		public FormMergeBranchWizard(GUIClientInstance gci, VaultClientFolder folderOrigin)
		{
			InitializeComponent();
			_gci = gci;
			_ci = gci.ClientInstance;
			_folderOrigin = folderOrigin;
			// The Back handler sets _bGoingBack. Once changes are made, it refuses Back from the
			// summary page.
			wizard1.BackButtonClick += new WizardPageCancelEventHandler(wizard1_BackButtonClick);

			textBox_Moves.Text = "These moves and shares were made in the Origin Folder. Check the ones to repeat in the Target Folder (shares are not repeated).";
			textBox_Renames.Text = "These renames were made in the Origin Folder. Check the ones to repeat in the Target Folder.";
			textBox_Other.Text = "These adds, deletes and edits were made in the Origin Folder. Check the ones to repeat in the Target Folder.";
			// Default templates, replaced on load by the last ones used when an earlier wizard
			// closed. ExpandTemplate fills the bracketed fields.
			textBox_HeaderTemplate_CommentTemplate.Text = "Merge Branches: [ORIGIN_FOLDER] to [TARGET_FOLDER], versions [VERSIONS] ([ORIGIN_DATES]) by [USERS]\r\n";
			textBox_BodyTemplate_CommentTemplate.Text = "\r\nVersion [CHANGESET_VERSION], [CS_USER], [CS_DATE]: [CS_COMMENT]\r\n";
			textBox_ItemTemplate_CommentTemplate.Text = "    [ITEM_ACTION] [ITEM_PATH]\r\n";
			textBox_FooterTemplate_CommentTemplate.Text = string.Empty;

			// The trees are built in code inside the designer's panels and are filled only when
			// their pages are first shown.
			_treeOrigin = MakeFolderTree(panel_OriginFolderTree);
			_treeTarget = MakeFolderTree(panel_TargetFolderTree);
			_treeOrigin.AfterSelect += new TreeViewEventHandler(treeOrigin_AfterSelect);
			_treeTarget.AfterSelect += new TreeViewEventHandler(treeTarget_AfterSelect);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Comment templates

		/// <summary>
		/// Fills the fields of a comment template: the general ones ([ORIGIN_FOLDER],
		/// [TARGET_FOLDER], [ORIGIN_DATES], [USERS], [VERSIONS]) from the merged changes, the
		/// change set ones ([CS_*], [CHANGESET_VERSION]) and item ones ([ITEM_*]) from change,
		/// when change is not null.
		/// </summary>
		public static string ExpandTemplate(string strTemplate, string strOrigin, string strTarget, IList<MergeBranchChange> changes, MergeBranchChange change)
		{
			// A null template yields an empty string rather than an exception.
			StringBuilder sb = new StringBuilder(strTemplate ?? string.Empty);
			// Start values are the opposite extremes, so the first change sets both bounds. They
			// are used only when changes is not empty.
			long nMinVersion = long.MaxValue, nMaxVersion = long.MinValue;
			DateTime dtMin = DateTime.MaxValue, dtMax = DateTime.MinValue;
			List<string> users = new List<string>();
			foreach (MergeBranchChange c in changes)
			{
				nMinVersion = Math.Min(nMinVersion, c.Version);
				nMaxVersion = Math.Max(nMaxVersion, c.Version);
				if (c.Date < dtMin) dtMin = c.Date;
				if (c.Date > dtMax) dtMax = c.Date;
				// Each user is listed once, in the order first met; empty logins are skipped.
				if (!string.IsNullOrEmpty(c.User) && !users.Contains(c.User))
				{
					users.Add(c.User);
				}
			}
			// A single version prints alone, otherwise as a range. Versions 12 and 15 give "12 -
			// 15", whether or not 13 and 14 are among the changes.
			string strVersions = (changes.Count == 0) ? string.Empty : ((nMinVersion == nMaxVersion) ? nMinVersion.ToString() : nMinVersion + " - " + nMaxVersion);
			// Dates compare by day only. Changes at 9:00 and 17:00 on one day give one date;
			// otherwise the result is first day - last day, both in the MMM d, yyyy form.
			string strDates = (changes.Count == 0) ? string.Empty : ((dtMin.Date == dtMax.Date) ? dtMin.ToString("MMM d, yyyy") : dtMin.ToString("MMM d, yyyy") + " - " + dtMax.ToString("MMM d, yyyy"));
			string strUsers = string.Empty;
			for (int i = 0; i < users.Count; i++)
			{
				// Joins names in English: "A"; "A and B"; "A, B, and C"; and with four, "A, B, C,
				// and D".
				strUsers += (i == 0) ? users[i] : ((i == users.Count - 1) ? ((users.Count > 2) ? ", and " : " and ") + users[i] : ", " + users[i]);
			}
			// General fields are replaced in every template. With change null, the per-change
			// fields stay in the text as written.
			sb.Replace("[ORIGIN_FOLDER]", strOrigin).Replace("[TARGET_FOLDER]", strTarget).Replace("[ORIGIN_DATES]", strDates)
				.Replace("[USERS]", strUsers).Replace("[VERSIONS]", strVersions);
			if (change != null)
			{
				// [CHANGESET_VERSION], [CS_VERSION] and [ITEM_VERSION] all receive the same
				// transaction version.
				sb.Replace("[CHANGESET_VERSION]", change.Version.ToString()).Replace("[CS_VERSION]", change.Version.ToString())
					.Replace("[CS_COMMENT]", change.ChangeSetComment ?? string.Empty).Replace("[CS_DATE]", change.Date.ToString("MMM d, yyyy"))
					.Replace("[CS_USER]", change.User ?? string.Empty).Replace("[ITEM_ACTION]", change.ActionName)
					.Replace("[ITEM_COMMENT]", change.ItemComment ?? string.Empty).Replace("[ITEM_PATH]", change.OriginPath)
					.Replace("[ITEM_VERSION]", change.Version.ToString()).Replace("[ITEM_OR_CS_COMMENT]", change.ItemOrChangeSetComment);
			}
			return sb.ToString();
		}

		/// <summary>
		/// The change set comment: the header, the body once per merged transaction with the item
		/// template once per change of it, and the footer.
		/// </summary>
		private string BuildComment()
		{
			// Only checked changes are used, both for the general fields and for the per-change
			// parts.
			List<MergeBranchChange> proceed = _changes.FindAll(delegate(MergeBranchChange c) { return c.Proceed; });
			string strOrigin = _folderOrigin.FullPath, strTarget = _folderTarget.FullPath;
			StringBuilder sb = new StringBuilder();
			sb.Append(ExpandTemplate(textBox_HeaderTemplate_CommentTemplate.Text, strOrigin, strTarget, proceed, null));
			// _changes is in version order, so a body starts whenever the version differs from the
			// last one. Changes of versions 5, 5 and 7 give body, item, item, body, item.
			long nLastVersion = long.MinValue;
			foreach (MergeBranchChange c in proceed)
			{
				if (c.Version != nLastVersion)
				{
					sb.Append(ExpandTemplate(textBox_BodyTemplate_CommentTemplate.Text, strOrigin, strTarget, proceed, c));
					nLastVersion = c.Version;
				}
				sb.Append(ExpandTemplate(textBox_ItemTemplate_CommentTemplate.Text, strOrigin, strTarget, proceed, c));
			}
			sb.Append(ExpandTemplate(textBox_FooterTemplate_CommentTemplate.Text, strOrigin, strTarget, proceed, null));
			return sb.ToString();
		}

		private void TemplateChanged()
		{
			// Both folders are needed because BuildComment reads their paths, and the template
			// boxes can fire this before any folder is chosen.
			if (_folderOrigin != null && _folderTarget != null)
			{
				textBox_Comment2.Text = BuildComment();
			}
		}

		private static void TemplateKeyDown(TextBox box, KeyEventArgs e)
		{
			// Ctrl+A selects all the template text; SuppressKeyPress keeps the key press from
			// reaching the box.
			if (e.Control && e.KeyCode == Keys.A)
			{
				box.SelectAll();
				e.SuppressKeyPress = true;
			}
		}

		#endregion

		#region Folder trees

		private TreeView MakeFolderTree(Panel host)
		{
			TreeView tree = new TreeView();
			tree.Dock = DockStyle.Fill;
			tree.HideSelection = false;
			// Subfolders load lazily: this handler swaps a node's placeholder child for its real
			// subfolders, and it is added before the update hold below.
			tree.BeforeExpand += new TreeViewCancelEventHandler(tree_BeforeExpand);
			// The wizard runs on the client's worker thread, where under Mono a tree that scrolls
			// its window to open or close a node waits for an X event the main thread may take
			// first; with updates held the tree redraws instead.
			tree.BeforeExpand += new TreeViewCancelEventHandler(tree_BeforeChange);
			tree.BeforeCollapse += new TreeViewCancelEventHandler(tree_BeforeChange);
			// Each BeginUpdate from a before event is ended by the matching after event.
			tree.AfterExpand += new TreeViewEventHandler(tree_AfterChange);
			tree.AfterCollapse += new TreeViewEventHandler(tree_AfterChange);
			host.Controls.Add(tree);
			return tree;
		}

		private void FillFolderTree(TreeView tree, VaultClientFolder select)
		{
			// A tree is built only once, and only with an active repository; coming back to the
			// page keeps the tree and its selection.
			if (tree.Nodes.Count > 0 || !_ci.HasActiveRepository)
			{
				return;
			}
			tree.BeginUpdate();
			TreeNode root = MakeFolderNode(_ci.Repository.Root);
			tree.Nodes.Add(root);
			// Expanding the root loads its subfolders through tree_BeforeExpand.
			root.Expand();
			if (select != null)
			{
				// Selecting a node fires AfterSelect, which sets the origin or target folder from
				// the node's Tag.
				SelectFolderNode(tree, select.FullPath);
			}
			tree.EndUpdate();
		}

		private static TreeNode MakeFolderNode(VaultClientFolder folder)
		{
			TreeNode node = new TreeNode(folder.Name);
			node.Tag = folder;
			// A folder with subfolders gets one empty, untagged child so the tree shows an expand
			// button; tree_BeforeExpand recognizes it by its null Tag.
			if (folder.Folders.Count > 0)
			{
				node.Nodes.Add(new TreeNode());
			}
			return node;
		}

		private void tree_BeforeChange(object sender, TreeViewCancelEventArgs e)
		{
			((TreeView)sender).BeginUpdate();
		}

		private void tree_AfterChange(object sender, TreeViewEventArgs e)
		{
			((TreeView)sender).EndUpdate();
		}

		private void tree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			// Only a node still holding the placeholder is filled, so later expands keep the nodes
			// already loaded.
			if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Tag == null)
			{
				e.Node.Nodes.Clear();
				foreach (VaultClientFolder sub in ((VaultClientFolder)e.Node.Tag).Folders)
				{
					e.Node.Nodes.Add(MakeFolderNode(sub));
				}
			}
		}

		private void SelectFolderNode(TreeView tree, string strPath)
		{
			// Walks down from the root node, matching each path segment to a child's name
			// case-insensitively and expanding each node on the way so its children exist.
			TreeNode node = tree.Nodes[0];
			string strRest = RepositoryPath.NormalizeFolder(strPath);
			foreach (string strName in strRest.Split('/'))
			{
				// Empty segments and a segment equal to the current node's text are skipped; at
				// the start this passes over the root's own segment.
				if (strName.Length == 0 || strName == node.Text)
				{
					continue;
				}
				node.Expand();
				TreeNode next = null;
				foreach (TreeNode child in node.Nodes)
				{
					if (string.Compare(child.Text, strName, StringComparison.OrdinalIgnoreCase) == 0)
					{
						next = child;
						break;
					}
				}
				// An unknown segment stops the walk, and the deepest folder matched so far is
				// selected.
				if (next == null)
				{
					break;
				}
				node = next;
			}
			tree.SelectedNode = node;
		}

		private void treeOrigin_AfterSelect(object sender, TreeViewEventArgs e)
		{
			VaultClientFolder folder = (VaultClientFolder)e.Node.Tag;
			// Only a different path resets the history and the analysis; selecting the same folder
			// again keeps them.
			if (_folderOrigin == null || folder.FullPath != _folderOrigin.FullPath)
			{
				_folderOrigin = folder;
				ResetFromHistory();
			}
			label_OriginFolder.Text = folder.FullPath;
		}

		private void treeTarget_AfterSelect(object sender, TreeViewEventArgs e)
		{
			VaultClientFolder folder = (VaultClientFolder)e.Node.Tag;
			if (_folderTarget == null || folder.FullPath != _folderTarget.FullPath)
			{
				_folderTarget = folder;
				ResetFromHistory();
			}
			label_TargetFolder.Text = folder.FullPath;
		}

		#endregion

		#region Steps

		/// <summary>Forgets the history and everything worked out from it (the folders changed).</summary>
		private void ResetFromHistory()
		{
			_history = new VaultTxHistoryItem[0];
			listView_SelectChanges.Items.Clear();
			_selectedVersions.Clear();
			ResetFromSelection();
		}

		/// <summary>Forgets the analysis of the selected versions (the selection changed).</summary>
		private void ResetFromSelection()
		{
			_changes.Clear();
			// Dropping the fetched-file map makes RetrieveFiles fetch the files again.
			_fetchedFiles.Clear();
			_bAnalyzed = false;
			_bFilesRetrieved = false;
		}

		/// <summary>Lists the origin's transactions that can be merged, as the retrieval options say.</summary>
		private void RetrieveHistory()
		{
			VaultMergeBranchesHistoryQueryRequest req = new VaultMergeBranchesHistoryQueryRequest();
			req.RepID = _ci.ActiveRepositoryID;
			req.OriginItemPath = _folderOrigin.FullPath;
			req.DestinationItemPath = _folderTarget.FullPath;
			req.IncludeLabels = chkRetrieveLabels.Checked;
			// The last-merge-marker option asks for merge deltas; the other two options query by
			// time. IncludePastDays comes from the up-down only with the number-of-days option,
			// otherwise it is 0.
			req.RetrievalOption = rbRetrieveLastMergeMarker.Checked ? VaultMergeBranchesHistoryQueryRequest.RetrievalOptions.MergeDeltas : VaultMergeBranchesHistoryQueryRequest.RetrievalOptions.Time;
			req.IncludePastDays = rbRetrieveNumberDays.Checked ? (int)updnRetrieveNumberDays.Value : 0;
			long nGenesis;
			Cursor = Cursors.WaitCursor;
			try
			{
				// The same call fills _markers and _labels through out parameters.
				_history = _ci.BeginMergeBranchesHistoryQuery(req, -1, out nGenesis, out _markers, out _labels);
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex, this);
				// A failure returns before FillHistoryList; the finally still restores the cursor.
				return;
			}
			finally
			{
				Cursor = Cursors.Default;
			}
			FillHistoryList();
		}

		private void FillHistoryList()
		{
			listView_SelectChanges.BeginUpdate();
			listView_SelectChanges.Items.Clear();
			// No row is selected after the relist, so the selection and every analysis result are
			// dropped.
			_selectedVersions.Clear();
			ResetFromSelection();
			foreach (VaultTxHistoryItem h in _history)
			{
				string strLabels = string.Empty;
				// Labels on the row's version are joined with commas; two labels on version 8 show
				// as "L1, L2".
				foreach (VaultLabelItemX l in _labels)
				{
					if (l.Version == h.Version)
					{
						strLabels += (strLabels.Length > 0 ? ", " : string.Empty) + l.Label;
					}
				}
				bool bMerged = IsMerged(h.Version);
				ListViewItem lvi = new ListViewItem(new string[] { h.Version.ToString(), h.TxDate.GetDateTime().ToString(), h.UserLogin, strLabels, h.Comment });
				lvi.Tag = h;
				// Merged outranks labeled: a labeled version inside a shown merge marker gets the
				// merged image.
				lvi.ImageIndex = bMerged ? IMAGE_MERGED : (strLabels.Length > 0 ? IMAGE_LABELED : IMAGE_VERSION);
				listView_SelectChanges.Items.Add(lvi);
			}
			listView_SelectChanges.EndUpdate();
			textBox_SelectChanges.Text = (_history.Length == 0) ? "No changes of " + _folderOrigin.FullPath + " were found." : "Select the changes to merge.";
		}

		/// <summary>Version nVersion of the origin is in a merge marker shown (the user's own, or all with the option).</summary>
		private bool IsMerged(long nVersion)
		{
			foreach (MergeMarker m in _markers)
			{
				// Without the show-all option, only markers whose login matches the connected user
				// count; the match is case-insensitive.
				if (!chkRetrieveShowAllMergeMarkers.Checked && string.Compare(m.UserLogin, _ci.Connection.UserLogin, StringComparison.OrdinalIgnoreCase) != 0)
				{
					continue;
				}
				foreach (long[] range in m.MarkerRanges)
				{
					// A range is an inclusive from-to pair, and ranges of any other length are
					// ignored. Version 10 lies in [8, 10].
					if (range.Length == 2 && nVersion >= range[0] && nVersion <= range[1])
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>Reads the selected transactions' items and sorts them onto the moves, renames and other pages.</summary>
		private void AnalyzeSelectedChanges()
		{
			// Returns at once when already analyzed, so coming back keeps the checks the user
			// made. Any selection change clears the flag.
			if (_bAnalyzed)
			{
				return;
			}
			textBox_Retrieve_Messages.Clear();
			_changes.Clear();
			// Sorting by version puts _changes in version order, which BuildComment and the merge
			// marker range rely on.
			_selectedVersions.Sort(delegate(VaultTxHistoryItem a, VaultTxHistoryItem b) { return a.Version.CompareTo(b.Version); });
			Cursor = Cursors.WaitCursor;
			try
			{
				foreach (VaultTxHistoryItem h in _selectedVersions)
				{
					// Makes one server call per selected transaction. An exception stops the
					// analysis and leaves _bAnalyzed false, so Next on this page is refused.
					VaultTxDetail detail = _ci.GetTxDetail(h.TxID);
					foreach (VaultTxDetailHistoryItem item in detail.Items)
					{
						MergeBranchChange c = new MergeBranchChange();
						c.RequestType = item.RequestType;
						c.OriginPath = item.ItemPath1;
						c.OriginID = item.ID;
						// The origin path carried under the target folder. A null result drops the
						// change below.
						c.TargetPath = MergeBranchChange.MapToTarget(_folderOrigin.FullPath, _folderTarget.FullPath, item.ItemPath1);
						c.Version = h.Version;
						c.User = h.UserLogin;
						c.Date = h.TxDate.GetDateTime();
						c.ItemComment = item.Comment;
						c.ChangeSetComment = detail.Comment;
						MergeBranchChange.PageKind kind = MergeBranchChange.PageOf(c.RequestType);
						// Request types with no page, and paths that cannot be mapped, are only
						// reported in the messages and never added.
						if (kind == MergeBranchChange.PageKind.None || c.TargetPath == null)
						{
							textBox_Retrieve_Messages.AppendText(string.Format("Version {0}: {1} {2} is not merged.\r\n", h.Version, c.ActionName, c.OriginPath));
							continue;
						}
						if (kind == MergeBranchChange.PageKind.Renames)
						{
							// A rename's new value is the item's Name, or else the last segment of
							// its second path.
							c.NewValue = !string.IsNullOrEmpty(item.Name) ? item.Name : RepositoryPath.GetLeafName(item.ItemPath2);
						}
						else if (kind == MergeBranchChange.PageKind.Moves)
						{
							// A move's new value is its destination mapped under the target. A
							// share, or a destination that maps to null, is still listed, but
							// starts unchecked with a warning.
							c.NewValue = MergeBranchChange.MapToTarget(_folderOrigin.FullPath, _folderTarget.FullPath, item.ItemPath2);
							if (c.RequestType == VaultRequestType.Share)
							{
								c.Warning = "Shares are not repeated in the target folder.";
								c.Proceed = false;
							}
							else if (c.NewValue == null)
							{
								c.Warning = "The item was moved out of the origin folder.";
								c.Proceed = false;
							}
						}
						_changes.Add(c);
					}
				}
				_bAnalyzed = true;
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex, this);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
			// Runs after a failure too, reporting what was found up to that point.
			textBox_Retrieve_Messages.AppendText(string.Format("{0} changes found in {1} versions.\r\n", _changes.Count, _selectedVersions.Count));
		}

		private void FillChangeList(ListView list, MergeBranchChange.PageKind kind)
		{
			list.BeginUpdate();
			list.Items.Clear();
			foreach (MergeBranchChange c in _changes)
			{
				if (MergeBranchChange.PageOf(c.RequestType) != kind)
				{
					continue;
				}
				// The first column is left empty for the Proceed check box. Other changes show
				// their version in the fourth column; moves and renames show the new value there.
				ListViewItem lvi = (kind == MergeBranchChange.PageKind.Other)
					? new ListViewItem(new string[] { string.Empty, c.ActionName, c.TargetPath, "Version " + c.Version, c.Warning })
					: new ListViewItem(new string[] { string.Empty, c.ActionName, c.TargetPath, c.NewValue ?? string.Empty, c.Warning });
				lvi.Tag = c;
				// The box starts from Proceed; ChangeItemCheck writes the user's changes back to
				// the same object.
				lvi.Checked = c.Proceed;
				list.Items.Add(lvi);
			}
			list.EndUpdate();
		}

		/// <summary>The page shows no change: with auto advance it is passed over in the direction travelled.</summary>
		private void AutoAdvanceIfEmpty(ListView list)
		{
			if (list.Items.Count == 0 && chkAutoAdvanceSteps.Checked)
			{
				// BeginInvoke puts the page change off until the current AfterPageSelect handler
				// has returned.
				BeginInvoke(new MethodInvoker(delegate { if (_bGoingBack) wizard1.SelectPreviousPage(); else wizard1.SelectNextPage(); }));
			}
		}

		/// <summary>Checks that the target has a working folder and reports its changed files.</summary>
		private bool ScanTarget()
		{
			textBox_ScanTargetFolder.Clear();
			// The target folder itself must have a working folder; without one the page only says
			// so and returns false.
			WorkingFolder wf = _ci.GetWorkingFolder(_folderTarget);
			if (wf == null)
			{
				textBox_ScanTargetFolder.Text = "The Target Folder " + _folderTarget.FullPath + " has no working folder. Set one before merging.";
				return false;
			}
			textBox_ScanTargetFolder.AppendText("Working folder: " + wf.GetLocalFolderPath() + "\r\n");
			int nConflicts = 0;
			foreach (MergeBranchChange c in _changes)
			{
				VaultClientFile file = _ci.Repository.Root.FindFileRecursive(c.TargetPath);
				// Only checked changes whose target file exists, has a working folder and is
				// modified there get the warning. Proceed is left as it is.
				if (c.Proceed && file != null && _ci.GetWorkingFolder(file) != null && _ci.GetWorkingFolder(file).IsModified(file))
				{
					c.Warning = "The target file has local changes.";
					textBox_ScanTargetFolder.AppendText(c.TargetPath + ": " + c.Warning + "\r\n");
					nConflicts++;
				}
			}
			textBox_ScanTargetFolder.AppendText(nConflicts == 0 ? "No merged file has local changes.\r\n" : nConflicts + " merged files have local changes.\r\n");
			return true;
		}

		/// <summary>Gets the origin's current files of the adds and edits into a temporary folder.</summary>
		private void RetrieveFiles()
		{
			// Done once per analysis. ResetFromSelection, or checking a change again, clears
			// _bFilesRetrieved.
			if (_bFilesRetrieved)
			{
				return;
			}
			if (_strTempFolder == null)
			{
				_strTempFolder = _gci.MakeTempPath();
			}
			int nFiles = 0;
			Cursor = Cursors.WaitCursor;
			try
			{
				foreach (MergeBranchChange c in _changes)
				{
					// Skips unchecked changes, changes without new content, and paths already
					// fetched. Several edits to one file cause one fetch.
					if (!c.Proceed || !IsContentChange(c) || _fetchedFiles.ContainsKey(c.OriginPath))
					{
						continue;
					}
					// by its ID when it was renamed or moved since
					VaultClientFile file = _ci.Repository.Root.FindFileRecursive(c.OriginPath) ?? _ci.Repository.Root.FindFileRecursive(c.OriginID);
					if (file == null)
					{
						c.Warning = "The origin file no longer exists.";
						// A file missing from the origin unchecks its change, so MakeChanges skips
						// it.
						c.Proceed = false;
						continue;
					}
					// Each file gets its own numbered subfolder (0, 1, 2 and on), so files with
					// the same name from different folders do not collide.
					string strFolder = Path.Combine(_strTempFolder, (nFiles++).ToString());
					Directory.CreateDirectory(strFolder);
					// Fetched as a writable file into strFolder; the map then records the copy's
					// local path under the file's name.
					_ci.GetToNonWorkingFolder(file, true, true, MakeWritableType.Files, SetFileTimeType.Current, file.Parent.FullPath, strFolder, null);
					_fetchedFiles[c.OriginPath] = Path.Combine(strFolder, file.Name);
					label_FilesToRetrieve.Text = "Retrieved " + nFiles + " files.";
					// Lets the progress label repaint and other window messages run during the
					// loop.
					Application.DoEvents();
				}
				// Set only when the loop finishes. After a failure, the next visit to the page
				// fetches the paths not yet in the map.
				_bFilesRetrieved = true;
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex, this);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
			label_Retrieve_PleaseWait.Text = nFiles + " files were retrieved from the server.";
		}

		private static bool IsContentChange(MergeBranchChange c)
		{
			// Only these request types have files fetched. MakeChange's default case fails any
			// other type with "the origin file was not retrieved".
			return c.RequestType == VaultRequestType.AddFile || c.RequestType == VaultRequestType.CheckIn
				|| c.RequestType == VaultRequestType.Undelete || c.RequestType == VaultRequestType.Rollback;
		}

		/// <summary>Repeats the chosen changes in the target's working folder as pending changes.</summary>
		private void MakeChanges()
		{
			// Runs once; entering the page again after success does nothing.
			if (_bChangesMade)
			{
				return;
			}
			// Keeps the form from closing until the finally clears it.
			_bWorking = true;
			textBox_MakeChanges_Messages.Clear();
			int nDone = 0, nFailed = 0;
			Cursor = Cursors.WaitCursor;
			try
			{
				foreach (MergeBranchChange c in _changes)
				{
					if (!c.Proceed)
					{
						continue;
					}
					// A change that cannot be made is reported and counted, and the loop goes on
					// with the next one.
					string strError = MakeChange(c);
					if (strError == null)
					{
						nDone++;
						textBox_MakeChanges_Messages.AppendText(c.ActionName + " " + c.TargetPath + "\r\n");
					}
					else
					{
						nFailed++;
						textBox_MakeChanges_Messages.AppendText(c.ActionName + " " + c.TargetPath + ": " + strError + "\r\n");
					}
				}
				// The comment is set after all items are appended. Later edits of textBox_Comment2
				// are passed on by its TextChanged handler.
				_ci.InternalChangeSet_SetComment(textBox_Comment2.Text);
				_ci.LocalRefresh();
				// Set only when the loop, the comment and the refresh all succeeded; after an
				// exception Next on this page is refused.
				_bChangesMade = true;
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex, this);
			}
			finally
			{
				Cursor = Cursors.Default;
				_bWorking = false;
			}
			textBox_MakeChanges_Messages.AppendText(string.Format("{0} changes made, {1} failed.\r\n", nDone, nFailed));
			// [VERSIONS] is expanded alone to give the checked changes' version range for the
			// summary, for example "5 - 9".
			textBox_Summary.Text = string.Format("Merged versions {0} of {1} into {2}: {3} pending changes were made, {4} failed.\r\n\r\nReview them in the pending change set and commit them.",
				ExpandTemplate("[VERSIONS]", _folderOrigin.FullPath, _folderTarget.FullPath, _changes.FindAll(delegate(MergeBranchChange m) { return m.Proceed; }), null),
				_folderOrigin.FullPath, _folderTarget.FullPath, nDone, nFailed);
		}

		/// <summary>Repeats one change in the target; null when it was made, else why not.</summary>
		private string MakeChange(MergeBranchChange c)
		{
			VaultClientFolder root = _ci.Repository.Root;
			// The target path is looked up first as a file, then as a folder. When both are null
			// the item is not in the target tree.
			VaultClientFile file = root.FindFileRecursive(c.TargetPath);
			VaultClientFolder folder = (file == null) ? root.FindFolderRecursive(c.TargetPath) : null;
			ChangeSetItemColl items = new ChangeSetItemColl();
			switch (c.RequestType)
			{
				case VaultRequestType.Delete:
				case VaultRequestType.PurgeDelete:
					// A delete or purge of the origin item becomes a plain delete of the file or
					// folder in the target.
					if (file != null)
						items.Add(new ChangeSetItem_DeleteFile(VaultDateTime.Now, c.ItemComment, string.Empty, file.ID, file.FullPath));
					else if (folder != null)
						items.Add(new ChangeSetItem_DeleteFolder(VaultDateTime.Now, c.ItemComment, string.Empty, folder.ID, folder.FullPath));
					else
						return "the item is not in the target folder";
					break;
				case VaultRequestType.Rename:
				case VaultRequestType.Move:
					// An ID of 0 marks that neither a file nor a folder was found.
					long nID = (file != null) ? file.ID : ((folder != null) ? folder.ID : 0);
					if (nID == 0)
						return "the item is not in the target folder";
					if (c.RequestType == VaultRequestType.Rename)
						items.Add(new ChangeSetItem_Rename(VaultDateTime.Now, c.ItemComment, string.Empty, nID, c.TargetPath, c.NewValue));
					else
						items.Add(new ChangeSetItem_Move(VaultDateTime.Now, c.ItemComment, string.Empty, nID, c.TargetPath, c.NewValue));
					break;
				case VaultRequestType.AddFolder:
					// A folder already in the repository counts as a failed change.
					if (folder != null)
						return "the folder already exists";
					string strLocalFolder = LocalPathOf(c.TargetPath);
					if (strLocalFolder == null)
						return "the target has no working folder";
					// The local folder is created before the add item that points to it.
					Directory.CreateDirectory(strLocalFolder);
					items.Add(new ChangeSetItem_AddFolder(VaultDateTime.Now, c.ItemComment, string.Empty, strLocalFolder, c.TargetPath));
					break;
				// Adds, edits, undeletes, rollbacks and any other type take their content from the
				// copy RetrieveFiles fetched for the origin path.
				default:
					string strFetched;
					if (!_fetchedFiles.TryGetValue(c.OriginPath, out strFetched))
						return "the origin file was not retrieved";
					if (file != null)
					{
						WorkingFolder wf = _ci.GetWorkingFolder(file);
						if (wf == null)
							return "the target has no working folder";
						// A file the working folder does not manage is got first. It is then
						// checked out unless this user already has it out on this machine.
						if (!wf.HasManagedFile(file))
							_ci.Get(file, true, MakeWritableType.Off, SetFileTimeType.Current, MergeType.None, null);
						if (!wf.IsCheckedOutByMeOnThisMachine(file))
							_ci.CheckOut(file, VaultCheckOutTypes.CheckOut, c.ItemComment);
						string strWorking = wf.GetWorkingFilename(file);
						// Local changes stop the overwrite unless automatic merge is checked; with
						// it checked, the copy below replaces the working file.
						if (wf.IsModified(file) && !checkBox_AttemptAutomaticMerge.Checked)
							return "the target file has local changes";
						// An edit adds no change set item; the checked-out working file with its
						// new content is the pending change.
						File.Copy(strFetched, strWorking, true);
						// Clears any read-only attribute the copy brought along.
						File.SetAttributes(strWorking, FileAttributes.Normal);
					}
					else
					{
						// A file not in the target is copied to its local path under the working
						// folder, with missing folders created, and added.
						string strLocal = LocalPathOf(c.TargetPath);
						if (strLocal == null)
							return "the target has no working folder";
						Directory.CreateDirectory(Path.GetDirectoryName(strLocal));
						File.Copy(strFetched, strLocal, true);
						items.Add(new ChangeSetItem_AddFile(VaultDateTime.Now, c.ItemComment, string.Empty, strLocal, c.TargetPath));
					}
					break;
			}
			// Only a non-empty collection is appended to the client's pending change set.
			if (items.Count > 0)
			{
				_ci.InternalChangeSet_Append(items);
			}
			return null;
		}

		/// <summary>Where the target item strRepPath lives on disk, from the target's working folder; null without one.</summary>
		private string LocalPathOf(string strRepPath)
		{
			WorkingFolder wf = _ci.GetWorkingFolder(_folderTarget);
			if (wf == null)
			{
				return null;
			}
			// The target folder's normalized path is cut from the front of the item's normalized
			// path, and the rest is joined to the local working folder with local separators. This
			// relies on strRepPath lying inside the target folder.
			string strRel = RepositoryPath.NormalizeFolder(strRepPath).Substring(RepositoryPath.NormalizeFolder(_folderTarget.FullPath).Length).TrimStart('/');
			return Path.Combine(wf.GetLocalFolderPath(), strRel.Replace('/', Path.DirectorySeparatorChar));
		}

		#endregion

		#region Wizard events

		private void wizard1_AfterPageSelect(object sender, EventArgs e)
		{
			// Each page does its work when entered, going forward or back; the steps guarded by
			// flags skip work already done.
			WizardPage page = wizard1.SelectedPage;
			if (page == wizardPage_Origin)
			{
				FillFolderTree(_treeOrigin, _folderOrigin);
			}
			else if (page == wizardPage_Target)
			{
				FillFolderTree(_treeTarget, _folderTarget);
			}
			else if (page == wizardPage_SelectChanges)
			{
				// Only the caption changes here; the Retrieve button loads the history.
				gbRetrievalOptions.Text = "Versions of " + _folderOrigin.FullPath + " to merge into " + _folderTarget.FullPath;
			}
			else if (page == wizardPage_Retrieve_Analyze_SelectedChanges)
			{
				textBox_RetrieveSelectedChanges.Text = DescribeSelection();
				AnalyzeSelectedChanges();
			}
			else if (page == wizardPage_Moves)
			{
				FillChangeList(listView_Moves, MergeBranchChange.PageKind.Moves);
				AutoAdvanceIfEmpty(listView_Moves);
			}
			else if (page == wizardPage_Renames)
			{
				FillChangeList(listView_Renames, MergeBranchChange.PageKind.Renames);
				AutoAdvanceIfEmpty(listView_Renames);
			}
			else if (page == wizardPage_ScanTarget)
			{
				ScanTarget();
			}
			else if (page == wizardPage_RetrieveFiles)
			{
				// Paints the page before the retrieval blocks the thread.
				Refresh();
				RetrieveFiles();
			}
			else if (page == wizardPage_Other)
			{
				FillChangeList(listView_Other, MergeBranchChange.PageKind.Other);
				AutoAdvanceIfEmpty(listView_Other);
			}
			else if (page == wizardPage_Settings)
			{
				// Rebuilds the comment from the templates and the changes still checked.
				TemplateChanged();
			}
			else if (page == wizardPage_MakeChanges)
			{
				// Paints the page before MakeChanges blocks the thread.
				Refresh();
				MakeChanges();
			}
			_bGoingBack = false;
		}

		private void wizard1_NextButtonClick(object sender, WizardPageCancelEventArgs e)
		{
			string strError = null;
			if (e.Page == wizardPage_Origin && _folderOrigin == null)
			{
				strError = "Please select the Origin Folder.";
			}
			else if (e.Page == wizardPage_Target)
			{
				// MapToTarget against the root acts as a containment test here: a non-null result
				// means one folder is the other or lies inside it.
				if (_folderTarget == null)
					strError = "Please select the Target Folder.";
				else if (MergeBranchChange.MapToTarget(_folderOrigin.FullPath, "$", _folderTarget.FullPath) != null
					|| MergeBranchChange.MapToTarget(_folderTarget.FullPath, "$", _folderOrigin.FullPath) != null)
					strError = "The Origin and Target Folders must not be the same or contain each other.";
			}
			else if (e.Page == wizardPage_SelectChanges && _selectedVersions.Count == 0)
			{
				strError = "Please retrieve the versions and select the changes to merge.";
			}
			else if (e.Page == wizardPage_Retrieve_Analyze_SelectedChanges && !_bAnalyzed)
			{
				strError = "The selected changes could not be analyzed.";
			}
			else if (e.Page == wizardPage_ScanTarget && _ci.GetWorkingFolder(_folderTarget) == null)
			{
				strError = "The Target Folder has no working folder.";
			}
			else if (e.Page == wizardPage_MakeChanges && !_bChangesMade)
			{
				strError = "The changes have not been made.";
			}
			if (strError != null)
			{
				e.Cancel = true;
				_gci.ShowMessageBox(this, strError, Text);
			}
			else if (e.Page == wizardPage_Settings && _bChangesMade == false
				&& MessageBox.Show(this, "The changes will now be made in the working folder of " + _folderTarget.FullPath + ". Continue?", Text, MessageBoxButtons.YesNo) != DialogResult.Yes)
			{
				e.Cancel = true;
			}
		}

		private void wizard1_BackButtonClick(object sender, WizardPageCancelEventArgs e)
		{
			// Once changes are made, the summary cannot go back to the earlier pages.
			if (_bChangesMade && e.Page == wizardPage_Summary)
			{
				e.Cancel = true;
				return;
			}
			_bGoingBack = true;
		}

		private void wizard_1_FinishButtonClick(object sender, EventArgs e)
		{
			// Saved only after changes were made with the option checked. The range runs from the
			// first to the last selected version, so versions 5, 7 and 9 give 5 to 9.
			if (_bChangesMade && chkCreateMergeMarker.Checked && _selectedVersions.Count > 0)
			{
				try
				{
					_ci.SaveMergeMarker(_folderOrigin.ID, _folderOrigin.FullPath, _folderTarget.ID, _folderTarget.FullPath,
						_selectedVersions[0].Version, _selectedVersions[_selectedVersions.Count - 1].Version);
				}
				catch (Exception ex)
				{
					_gci.ShowCommandException(ex, this);
				}
			}
			// OK tells the caller that changes were made; otherwise the result is Cancel.
			DialogResult = _bChangesMade ? DialogResult.OK : DialogResult.Cancel;
			Close();
		}

		private void wizard1_CancelButtonClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void wizard1_HelpButtonClick(object sender, EventArgs e)
		{
			HelpManager.VaultShowHelp(this, HelpButtonID.MergeBranches);
		}

		#endregion

		#region Select changes page

		private string DescribeSelection()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("Origin Folder: {0}\r\nTarget Folder: {1}\r\n\r\n", _folderOrigin.FullPath, _folderTarget.FullPath);
			foreach (VaultTxHistoryItem h in _selectedVersions)
			{
				sb.AppendFormat("Version {0} ({1}, {2}): {3}\r\n", h.Version, h.UserLogin, h.TxDate.GetDateTime(), h.Comment);
			}
			return sb.ToString();
		}

		private void btnRetrieve_Click(object sender, EventArgs e)
		{
			RetrieveHistory();
		}

		private void listView_SelectChanges_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			// The selection is rebuilt from all selected rows on every change, and any analysis is
			// dropped.
			_selectedVersions.Clear();
			foreach (ListViewItem lvi in listView_SelectChanges.SelectedItems)
			{
				_selectedVersions.Add((VaultTxHistoryItem)lvi.Tag);
			}
			ResetFromSelection();
			textBox_SelectChanges.Text = (_selectedVersions.Count == 0) ? "Select the changes to merge." : _selectedVersions.Count + " versions selected.";
		}

		private void listView_SelectChanges_DoubleClick(object sender, EventArgs e)
		{
			if (listView_SelectChanges.SelectedItems.Count == 1)
			{
				VaultTxHistoryItem h = (VaultTxHistoryItem)listView_SelectChanges.SelectedItems[0].Tag;
				_gci.ShowMessageBox(this, string.Format("Version {0} by {1} on {2}\r\n\r\n{3}", h.Version, h.UserLogin, h.TxDate.GetDateTime(), h.Comment), Text);
			}
		}

		private void rbRetrieveLastMergeMarker_CheckedChanged(object sender, EventArgs e)
		{
			UpdateRetrievalOptions();
		}

		private void rbRetrieveAllVersions_CheckedChanged(object sender, EventArgs e)
		{
			UpdateRetrievalOptions();
		}

		private void rbRetrieveNumberDays_CheckedChanged(object sender, EventArgs e)
		{
			UpdateRetrievalOptions();
		}

		private void UpdateRetrievalOptions()
		{
			updnRetrieveNumberDays.Enabled = rbRetrieveNumberDays.Checked;
			lblRetrieveNumberDays.Enabled = rbRetrieveNumberDays.Checked;
		}

		private void updnRetrieveNumberDays_Validating(object sender, CancelEventArgs e)
		{
			// Refuses to leave the box while its value is outside Minimum to Maximum.
			if (updnRetrieveNumberDays.Value < updnRetrieveNumberDays.Minimum || updnRetrieveNumberDays.Value > updnRetrieveNumberDays.Maximum)
			{
				e.Cancel = true;
				_gci.ShowMessageBox(this, string.Format("Enter a number of days from {0} to {1}.", updnRetrieveNumberDays.Minimum, updnRetrieveNumberDays.Maximum), Text);
			}
		}

		private void chkRetrieveShowAllMergeMarkers_CheckedChanged(object sender, EventArgs e)
		{
			// Relisting shows the merged images for the new option but also clears the selection
			// and analysis.
			if (_history.Length > 0)
			{
				FillHistoryList();
			}
		}

		#endregion

		#region Change pages

		private void ShowChangeDetails(ListView list)
		{
			if (list.SelectedItems.Count == 1)
			{
				MergeBranchChange c = (MergeBranchChange)list.SelectedItems[0].Tag;
				_gci.ShowMessageBox(this, string.Format("{0} {1}\r\nTarget: {2}\r\nVersion {3} by {4}\r\n\r\n{5}\r\n{6}",
					c.ActionName, c.OriginPath, c.TargetPath, c.Version, c.User, c.ItemOrChangeSetComment, c.Warning), Text);
			}
		}

		private void ChangeItemCheck(ListView list, ItemCheckEventArgs e)
		{
			// e.NewValue is the state about to be set. It is written to the change object shared
			// with the other steps.
			MergeBranchChange c = (MergeBranchChange)list.Items[e.Index].Tag;
			c.Proceed = (e.NewValue == CheckState.Checked);
			// Checking a change clears _bFilesRetrieved so its file is fetched on the next
			// retrieval page; unchecking keeps the flag.
			_bFilesRetrieved = _bFilesRetrieved && !c.Proceed;
		}

		private void listView_Moves_DoubleClick(object sender, EventArgs e)
		{
			ShowChangeDetails(listView_Moves);
		}

		private void listView_Moves_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			ChangeItemCheck(listView_Moves, e);
		}

		private void listView_Renames_DoubleClick(object sender, EventArgs e)
		{
			ShowChangeDetails(listView_Renames);
		}

		private void listView_Renames_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			ChangeItemCheck(listView_Renames, e);
		}

		private void listView_Other_DoubleClick(object sender, EventArgs e)
		{
			ShowChangeDetails(listView_Other);
		}

		private void listView_Other_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			ChangeItemCheck(listView_Other, e);
		}

		#endregion

		#region Comment template page

		private void textBox_HeaderTemplate_CommentTemplate_TextChanged(object sender, EventArgs e)
		{
			TemplateChanged();
		}

		private void textBox_HeaderTemplate_CommentTemplate_KeyDown(object sender, KeyEventArgs e)
		{
			TemplateKeyDown(textBox_HeaderTemplate_CommentTemplate, e);
		}

		private void textBox_BodyTemplate_CommentTemplate_TextChanged(object sender, EventArgs e)
		{
			TemplateChanged();
		}

		private void textBox_BodyTemplate_CommentTemplate_KeyDown(object sender, KeyEventArgs e)
		{
			TemplateKeyDown(textBox_BodyTemplate_CommentTemplate, e);
		}

		private void textBox_FooterTemplate_CommentTemplate_TextChanged(object sender, EventArgs e)
		{
			TemplateChanged();
		}

		private void textBox_FooterTemplate_CommentTemplate_KeyDown(object sender, KeyEventArgs e)
		{
			TemplateKeyDown(textBox_FooterTemplate_CommentTemplate, e);
		}

		private void textBox_ItemTemplate_CommentTemplate_TextChanged(object sender, EventArgs e)
		{
			TemplateChanged();
		}

		private void textBox_ItemTemplate_CommentTemplate_KeyDown(object sender, KeyEventArgs e)
		{
			TemplateKeyDown(textBox_ItemTemplate_CommentTemplate, e);
		}

		private void textBox_Comment2_TextChanged(object sender, EventArgs e)
		{
			// Once the changes are made, comment edits go straight to the pending change set;
			// before that, MakeChanges sends the comment.
			if (_bChangesMade)
			{
				_ci.InternalChangeSet_SetComment(textBox_Comment2.Text);
			}
		}

		#endregion

		#region Form events

		private void FormMergeBranchWizard_Load(object sender, EventArgs e)
		{
			// Rectangle.Empty means no bounds were saved by an earlier wizard.
			if (s_rcLastBounds != Rectangle.Empty)
			{
				Bounds = s_rcLastBounds;
			}
			if (s_arLastTemplates != null)
			{
				textBox_HeaderTemplate_CommentTemplate.Text = s_arLastTemplates[0];
				textBox_BodyTemplate_CommentTemplate.Text = s_arLastTemplates[1];
				textBox_FooterTemplate_CommentTemplate.Text = s_arLastTemplates[2];
				textBox_ItemTemplate_CommentTemplate.Text = s_arLastTemplates[3];
			}
			chkOnlyShowWelcomeWithShift.Checked = s_bSkipWelcome;
			chkAutoAdvanceSteps.Checked = s_bAutoAdvance;
			UpdateRetrievalOptions();
			// With skip-welcome set, the wizard opens on the origin page unless the parent window
			// reports Shift held, which keeps the welcome page.
			if (s_bSkipWelcome && !_gci.ParentWindowReportsShiftKeyIsDown(this))
			{
				wizard1.SelectedPage = wizardPage_Origin;
			}
		}

		private void FormMergeBranchWizard_Move(object sender, EventArgs e)
		{
			// Only normal-state bounds are kept, so maximizing or minimizing does not overwrite
			// them.
			if (WindowState == FormWindowState.Normal)
			{
				s_rcLastBounds = Bounds;
			}
		}

		private void FormMergeBranchWizard_Resize(object sender, EventArgs e)
		{
			if (WindowState == FormWindowState.Normal)
			{
				s_rcLastBounds = Bounds;
			}
		}

		private void FormMergeBranchWizard_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing is refused while MakeChanges runs.
			if (_bWorking)
			{
				e.Cancel = true;
				return;
			}
			// Templates and options are saved on any close, cancel included, so the next wizard
			// starts with them.
			s_arLastTemplates = new string[] { textBox_HeaderTemplate_CommentTemplate.Text, textBox_BodyTemplate_CommentTemplate.Text,
				textBox_FooterTemplate_CommentTemplate.Text, textBox_ItemTemplate_CommentTemplate.Text };
			s_bSkipWelcome = chkOnlyShowWelcomeWithShift.Checked;
			s_bAutoAdvance = chkAutoAdvanceSteps.Checked;
			if (_strTempFolder != null && Directory.Exists(_strTempFolder))
			{
				try
				{
					// An IOException, such as a file still in use, leaves the folder behind
					// without a message.
					Directory.Delete(_strTempFolder, true);
				}
				catch (IOException)
				{
				}
			}
		}

		#endregion
	}
}
