/*
 * Lays out, fills, loads and saves the options dialog. The constructors store the client instance,
 * the options being edited and where they came from, then place and fill the designer's controls.
 * The Load handler copies into the controls the user options, the settings kept on this machine,
 * the registry provider choice and the notification criteria. While the dialog is open, change
 * handlers enable dependent controls and keep twin controls on different pages in step through the
 * shared _bSyncing flag. OK validates every child, then SaveOptions writes everything back. The
 * list entries must exist before Load runs, because SetFormData selects by them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

using VaultClientOperationsLib;
using VaultLib;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The options dialog's constructors, the handlers its designer wires, and the settings kept on
	/// this machine (LocalSettings) that the dialog edits beside the user's options (FormData,
	/// SetFormData).
	/// </summary>
	public partial class FormOptions
	{
		/// <summary>The library's dialog strings (the designer's combo entries).</summary>
		private static readonly System.Resources.ResourceManager DialogStrings = Resources.DialogStrings;

		/// <summary>The OnTime security token loaded with the options, kept unless a new password is typed.</summary>
		private string _strAxosoftOnTimePwd = string.Empty;
		/// <summary>The OnTime advanced settings, under "u:" + option name.</summary>
		private NameValueCollection _nvcOnTimeAdvancedOptions = new NameValueCollection();
		/// <summary>The backup location when its text box got the focus, put back when the new text is no path.</summary>
		private string _strBackupLocationOnEnter = string.Empty;
		/// <summary>The custom external programs shown in tvCustomExternalPrograms.</summary>
		private List<LocalSettings.CustomExternalApp> _listCustomApps = new List<LocalSettings.CustomExternalApp>();
		/// <summary>Set while one control copies its state to its twin on another page.</summary>
		private bool _bSyncing = false;

		/// <summary>The OnTime settings without a control of their own (edited by btnOnTimeAdvancedSettings).</summary>
		private static readonly string[] ONTIME_ADVANCED_OPTIONS = new string[] {
			"AxosoftOnTimeCustomerWebService", "AxosoftOnTimeDefectWebService", "AxosoftOnTimeLockWebService",
			"AxosoftOnTimeProjectWebService", "AxosoftOnTimeReleaseWebService", "AxosoftOnTimeTypeWebService",
			"AxosoftOnTimeUserWebService", "AxosoftOnTimeWorkflowWebService", "AxosoftOnTimeWebServiceTimeout",
			"AxosoftOnTimeProxyType" };

		// Settings kept on this machine.
		private const string LS_CACHE_LOCATION = "CacheLocation";
		private const string LS_BASELINES_IN_WF = "BaselinesInWorkingFolder";
		private const string LS_BACKUP_LOCATION = "BackupLocation";
		private const string LS_BACKUP_IN_WF = "BackupFilesInWorkingFolder";
		private const string LS_DIFF_APP = "DiffApp";
		private const string LS_DIFF_ARGS = "DiffArgs";
		private const string LS_MERGE_APP = "MergeApp";
		private const string LS_MERGE_ARGS = "MergeArgs";
		/// <summary>
		/// Stored as 0, 1 or 2. LoadLocalSettings maps 1 to rbUseNoProxy and 2 to rbUseManualProxy;
		/// any other value, including a missing one, checks rbUseSystemProxy.
		/// </summary>
		private const string LS_PROXY_SETTING = "ProxySetting";
		private const string LS_PROXY_SERVER = "ProxyManualServer";
		private const string LS_PROXY_PORT = "ProxyManualPort";
		private const string LS_EXPECT_CONTINUE = "ExpectContinue";
		private const string LS_REQUEST_DB_DELTA = "RequestDBRepositoryDelta";
		private const string LS_USE_HTTP11 = "UseHTTP11";
		/// <summary>
		/// Holds only the number of stored programs. LoadCustomApps reads exactly that many
		/// numbered key groups, so groups numbered at or above the count are never read.
		/// </summary>
		private const string LS_CUSTOM_APPS = "CustomExternalApps";

		/// <summary>
		/// The options dialog for the client instance's options, written back to the server on OK.
		/// </summary>
		public FormOptions(GUIClientInstance gci)
			: this(gci, (gci != null && gci.ClientInstance != null) ? gci.ClientInstance.UserOptions : null, OptionsOrigin.fromVaultInstance)
		{
		}

		/// <summary>
		/// The options dialog for the options uo the caller holds; OK writes the edits into uo only.
		/// </summary>
		public FormOptions(GUIClientInstance gci, VaultClientOperationsLib.UserOptions uo)
			: this(gci, uo, OptionsOrigin.fromParent)
		{
		}

		/// <summary>
		/// Both public constructors end here. The origin later decides in SaveOptions whether the
		/// edits go to the server or are only copied into uo.
		/// </summary>
		internal FormOptions(GUIClientInstance gci, VaultClientOperationsLib.UserOptions uo, OptionsOrigin origin)
		{
			_gci = gci;
			_optionsOrigin = origin;
			StartOptions = uo;
			// InitializeComponent must come first, because ArrangeControls and FillLists work on
			// the controls it creates.
			InitializeComponent();
			ArrangeControls();
			// The combo lists are filled now, before the Load event, so SetFormData finds the
			// entries it selects by when FormOptions_Load calls it.
			FillLists();
		}

		/// <summary>The options the dialog edits (written on OK).</summary>
		public VaultClientOperationsLib.UserOptions Options
		{
			// Returns the object handed to the constructor. The first constructor passes null when
			// gci or its ClientInstance is null. SaveOptions changes this object in place.
			get { return StartOptions; }
		}

		/// <summary>
		/// The notification choices of the notification pages: the user's stored criteria set before
		/// the dialog opens fill the pages; on OK, the changes to send (an UpdateNotificationCriteriaOptions).
		/// </summary>
		public NotificationCriteriaOptions NotificationOptions
		{
			// SaveNotificationOptions replaces the stored object with an
			// UpdateNotificationCriteriaOptions. Reading this before and after OK therefore gives
			// different objects: first the start criteria, then the changes.
			get { return _ncoNotificationOptions; }
			set { _ncoNotificationOptions = value; }
		}

		#region Layout

		/// <summary>
		/// Places the controls (the designer leaves their positions to the form's resources): the
		/// page tree on the left, the pages filling the frame on the right, the buttons below. A
		/// page whose controls the resources place keeps that layout; on the others each page's
		/// controls are stacked from the top.
		/// </summary>
		private void ArrangeControls()
		{
			// Layout is suspended so the many bound changes below are applied together when
			// ResumeLayout runs.
			SuspendLayout();
			// 720 by 520 fits the tree (8 + 200), the frame starting at 216 with right edge 712,
			// and the button row at y 484 that is 25 high, with its bottom at 509.
			ClientSize = new System.Drawing.Size(720, 520);
			FormBorderStyle = FormBorderStyle.Sizable;
			StartPosition = FormStartPosition.CenterParent;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			// Gives Cancel its own result, so clicking it closes the modal dialog with Cancel
			// without a click handler.
			buttonCancel.DialogResult = DialogResult.Cancel;

			// A height of 466 ends the tree at 474, level with the frame's bottom (2 + 472).
			treeViewOptions.SetBounds(8, 8, 200, 466);
			treeViewOptions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			// Keeps the chosen page's node highlighted while focus is on that page's controls.
			treeViewOptions.HideSelection = false;
			// Mono's TreeNode drops the child nodes the resources give (Child-0, ...), so the pages below a node get them here
			if (treeViewOptions.Nodes[NODE_NOTIFICATION_OPTIONS].Nodes.Count == 0)
			{
				// The children are added only when the notifications node has none, so children
				// that are already present are never doubled. Each pair must be added in the order
				// that PanelForNode's child index constants expect.
				treeViewOptions.Nodes[NODE_LOCAL_FILES].Nodes.AddRange(new TreeNode[] { new TreeNode("Cache Location"), new TreeNode("Backup Location") });
				treeViewOptions.Nodes[NODE_NOTIFICATION_OPTIONS].Nodes.AddRange(new TreeNode[] { new TreeNode("Source Control Events"), new TreeNode("Work Item Events") });
				treeViewOptions.Nodes[NODE_INTEGRATION_COMPONENTS].Nodes.AddRange(new TreeNode[] { new TreeNode("Axosoft OnTime"), new TreeNode("Work Items") });
			}
			groupBox1.SetBounds(216, 2, 496, 472);
			groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			Button[] buttons = new Button[] { buttonOK, buttonCancel, buttonHelp };
			for (int i = 0; i < buttons.Length; i++)
			{
				// The buttons sit 82 apart: OK at 468, Cancel at 550 and Help at 632, so the last
				// one ends at 707, inside the 720 width. Anchoring them bottom-right keeps them in
				// the corner when the dialog is resized.
				buttons[i].SetBounds(468 + i * 82, 484, 75, 25);
				buttons[i].Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			}

			// Every direct child of groupBox1 is treated as a page and cast to Panel below, so
			// each one must be a Panel.
			foreach (Control page in groupBox1.Controls)
			{
				if (page == panelLocale)
				{
					// panelLocale is skipped as a page. It is moved inside panelGeneral further
					// down, below the general controls.
					continue;
				}
				// Each page fills the frame below its caption, 6 in and 16 down, and takes the
				// frame's anchors so it grows with the dialog. AutoScroll lets content taller than
				// 450 scroll.
				page.SetBounds(6, 16, 484, 450);
				page.Anchor = groupBox1.Anchor;
				((Panel)page).AutoScroll = true;
				if (IsPlacedByResources(page))
				{
					// A page whose resources already placed a control keeps that layout and gets
					// only the bounds set above.
					continue;
				}
				// StackControls returns the next free y. On the general page that y is where
				// panelLocale is placed, just below the stacked controls.
				int nBottom = StackControls(page, 460);
				if (page == panelGeneral)
				{
					// Once moved into panelGeneral, panelLocale scrolls with the general page. Its
					// height becomes whatever its own stacked controls need, measured for a width
					// of 440.
					page.Controls.Add(panelLocale);
					panelLocale.Location = new System.Drawing.Point(4, nBottom);
					panelLocale.Size = new System.Drawing.Size(460, StackControls(panelLocale, 440));
				}
			}
			// Passing false applies the pending changes without forcing an extra layout pass now,
			// because every bound was set by hand above.
			ResumeLayout(false);
		}

		/// <summary>
		/// Whether the form's resources gave page's controls their places (one of them is away from
		/// the top left corner).
		/// </summary>
		private static bool IsPlacedByResources(Control page)
		{
			foreach (Control c in page.Controls)
			{
				// Point.Empty is (0,0). A control left at the corner counts as unplaced, so a page
				// whose controls all sit at (0,0) is stacked.
				if (c.Location != System.Drawing.Point.Empty)
				{
					return true;
				}
			}
			// A page with no controls returns false and is stacked, which changes nothing on it.
			return false;
		}

		/// <summary>
		/// Stacks the controls of parent from its top in the order they were added (group boxes with
		/// their own controls stacked inside) and returns the height they take.
		/// </summary>
		private static int StackControls(Control parent, int nWidth)
		{
			// Group boxes start lower so the first control clears the box's caption. Panels, pages
			// and tabs start 4 down.
			int y = (parent is GroupBox) ? 20 : 4;
			// Children are laid out by their index in Controls, so the order in which they were
			// added becomes the top-to-bottom order.
			for (int i = 0; i < parent.Controls.Count; i++)
			{
				Control c = parent.Controls[i];
				// Top-left anchoring keeps the stacked positions fixed when the page is resized;
				// the page scrolls instead.
				c.Anchor = AnchorStyles.Top | AnchorStyles.Left;
				if (c is GroupBox || c is Panel)
				{
					// A container first gets a placeholder height of 10. The recursive call then
					// stacks its children 16 narrower and returns the height they need. Example: a
					// group box holding two 20-high check boxes places them at y 20 and 44, so it
					// ends at 68 and returns 72.
					c.SetBounds(4, y, nWidth - 8, 10);
					c.Height = StackControls(c, nWidth - 16);
				}
				else if (c is TextBox || c is ComboBox || c is ListView || c is TreeView || c is TabControl || c is Control && c.GetType().Name.IndexOf("TreeList") >= 0)
				{
					// Text boxes and combos keep their own single-line height. Lists, trees, tab
					// controls and any control whose type name contains TreeList are made tall
					// enough to show rows.
					bool bTall = !(c is TextBox || c is ComboBox);
					// A tab control starts 430 high. The loop below can raise that to the tallest
					// tab's stacked height plus 30 for the tab strip.
					c.SetBounds(12, y, nWidth - 24, (c is TabControl) ? 430 : bTall ? 150 : c.Height);
					if (c is TabControl)
					{
						foreach (TabPage tab in ((TabControl)c).TabPages)
						{
							tab.AutoScroll = true;
							// Each tab's controls are stacked 40 narrower than the page and may
							// scroll. Only the tallest tab sets the tab control's height.
							c.Height = Math.Max(c.Height, StackControls(tab, nWidth - 40) + 30);
						}
					}
				}
				else if (c is NumericUpDown)
				{
					// Number boxes are set to 80 wide and keep their own height.
					c.SetBounds(12, y, 80, c.Height);
				}
				else
				{
					c.Location = new System.Drawing.Point(8, y);
					c.Width = nWidth - 16;
					if (c is Label || c is CheckBox || c is RadioButton)
					{
						// Labels, check boxes and radio buttons get a fixed 20-pixel row for one
						// line of text, at nearly the full width.
						c.Height = 20;
					}
					if (c is Button)
					{
						// Buttons are at least 75 wide, or as wide as their measured text plus 16.
						// Example: text measuring 90 gives a button 106 wide.
						c.Width = Math.Max(75, TextRenderer.MeasureText(c.Text, c.Font).Width + 16);
					}
				}
				// A 4-pixel gap separates each control from the next one.
				y = c.Bottom + 4;
			}
			// Adds a 4-pixel bottom margin. A container with no children therefore returns 8, or
			// 24 for a group box.
			return y + 4;
		}

		#endregion

		#region Lists

		/// <summary>
		/// Fills the diff choice lists (DiffAgainstConv, in the order SetFormData selects by) and
		/// gives the end-of-line and undo lists the values FormData stores.
		/// </summary>
		private void FillLists()
		{
			// Each diff list is cleared and refilled, so any entries it already had are replaced.
			comboBoxHistoryDiff.Items.Clear();
			comboBoxHistoryDiff.Items.Add(new DiffAgainstConv(DiffAgainstType.ds_AnyOtherVersion, "Any other version"));
			comboBoxHistoryDiff.Items.Add(new DiffAgainstConv(DiffAgainstType.ds_Net_Prev_Version, "Previous version of the item"));
			comboBoxHistoryDiff.Items.Add(new DiffAgainstConv(DiffAgainstType.ds_Contextual_Prev_Version, "Previous version in the history"));
			// Index 1 is the item's previous version. The label list below has no
			// any-other-version entry, so the same choice sits one index lower there.
			comboBoxHistoryDiff.SelectedIndex = 1;

			comboBoxLabelDiff.Items.Clear();
			comboBoxLabelDiff.Items.Add(new DiffAgainstConv(DiffAgainstType.ds_Net_Prev_Version, "Previous version of the item"));
			comboBoxLabelDiff.Items.Add(new DiffAgainstConv(DiffAgainstType.ds_Contextual_Prev_Version, "Previous version in the history"));
			// The label list starts on the item's previous version, at index 0.
			comboBoxLabelDiff.SelectedIndex = 0;

			comboBoxWorkingDiff.Items.Clear();
			comboBoxWorkingDiff.Items.Add(new DiffAgainstConv(DiffAgainstType.ds_Current_version, "Current repository version"));
			comboBoxWorkingDiff.Items.Add(new DiffAgainstConv(DiffAgainstType.ds_LastCheckedIn, "Last version checked in"));
			// The working-folder list starts on the current repository version.
			comboBoxWorkingDiff.SelectedIndex = 0;

			// The end-of-line entries are stored by their position in the list.
			object[] eols = new object[comboBoxOverrideNativeEOL.Items.Count];
			// The existing entries are copied out before Clear. Each is then wrapped in a
			// ComboBoxItem whose value is its position; example: the third entry gets the value 2.
			comboBoxOverrideNativeEOL.Items.CopyTo(eols, 0);
			comboBoxOverrideNativeEOL.Items.Clear();
			for (int i = 0; i < eols.Length; i++)
			{
				comboBoxOverrideNativeEOL.Items.Add(new ComboBoxItem(Convert.ToString(eols[i]), i));
			}
			// SelectFirst only acts when nothing is selected, so an existing selection is kept.
			SelectFirst(comboBoxOverrideNativeEOL);
			// Selects the Replace entry by value. GetComboBoxUndoCheckOutSelectedValue falls back
			// to the same Replace when no ComboBoxItem is chosen.
			ComboBoxItem.SelectByValue(comboBoxUndoCheckOut, LocalCopyType.Replace);

			// These lists keep their existing entries. The loop only makes sure each one starts
			// with a selection, so none opens blank.
			foreach (ComboBox combo in new ComboBox[] { comboBoxDoubleClick, comboBoxUnchangedFiles, comboBoxMaxCRCSizeUnits,
				comboBoxMerge, comboBoxFileTime, comboBoxMakeWritable, comboBoxDeleteLocally, cboVaultProMarkItemCompleted,
				comboBoxConcurrentMakeWritable })
			{
				SelectFirst(combo);
			}

			// The list shows each culture's DisplayName and returns its Name as SelectedValue.
			// Both members are set before DataSource so the binding uses them from the start.
			comboBoxLocale.DisplayMember = "DisplayName";
			comboBoxLocale.ValueMember = "Name";
			// Only specific cultures, which have a language and a region, are offered; neutral
			// cultures are left out.
			System.Globalization.CultureInfo[] cultures = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures);
			// The sort compares culture names ordinally, so the order does not depend on the
			// user's current culture. Example: "de-AT" sorts before "de-DE".
			Array.Sort(cultures, delegate(System.Globalization.CultureInfo a, System.Globalization.CultureInfo b) { return string.Compare(a.Name, b.Name, StringComparison.Ordinal); });
			comboBoxLocale.DataSource = cultures;
		}

		private static void SelectFirst(ComboBox combo)
		{
			// An empty list stays with no selection rather than failing.
			if (combo.SelectedIndex < 0 && combo.Items.Count > 0)
			{
				combo.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// The local copy choice of the undo check out list (UndoLocalCopy); Replace when none is chosen.
		/// </summary>
		private LocalCopyType GetComboBoxUndoCheckOutSelectedValue()
		{
			ComboBoxItem item = comboBoxUndoCheckOut.SelectedItem as ComboBoxItem;
			// The as-cast yields null both when nothing is selected and when the entry is not a
			// ComboBoxItem. Both cases return Replace.
			return (item != null) ? (LocalCopyType)item.Tag : LocalCopyType.Replace;
		}

		#endregion

		#region Form

		private void FormOptions_Load(object sender, EventArgs e)
		{
			// SetFormData is called even when StartOptions is null. The reads below check for null
			// themselves.
			SetFormData(StartOptions);
			if (StartOptions != null)
			{
				// The custom editor and viewer paths are read here directly, and SaveOptions
				// writes them back into the collected options.
				textBoxEditorCustom.Text = StartOptions.GetString("CustomEditor");
				textBoxViewer.Text = StartOptions.GetString("CustomViewer");
				// The stored token is kept in the field and never shown. SaveOptions leaves the
				// stored token alone unless a new password is typed.
				_strAxosoftOnTimePwd = StartOptions.GetString("AxosoftOnTimeSecurityToken");
				// When a login ID is stored, the password box shows AXOSOFT_ONTIME_DUMMY_PWD so it
				// looks filled. SaveOptions treats that exact text as "no new password".
				if (StartOptions.GetString("AxosoftOnTimeLoginId").Length > 0)
				{
					txtOnTimePassword.Text = AXOSOFT_ONTIME_DUMMY_PWD;
				}
			}
			// Also fills the custom programs tree through LoadCustomApps.
			LoadLocalSettings();
			LoadSccProvider();

			// The criteria are loaded before the enable handlers below, because those handlers
			// read the boxes just set. The e-mail handler is called by hand because setting
			// Checked to the value it already has raises no event.
			LoadNotificationOptions();
			chkNotifyEnableEmail_CheckedChanged(this, EventArgs.Empty);
			// Runs after every box has its loaded value. It also copies the check-in boxes to
			// their twins on the concurrent style page.
			UpdateEnabledStates();
			if (treeViewOptions.Nodes.Count > 0)
			{
				// Selecting the General node raises AfterSelect, which shows the general page and
				// hides the others.
				treeViewOptions.SelectedNode = treeViewOptions.Nodes[NODE_GENERAL];
			}
		}

		private void FormOptions_Activated(object sender, EventArgs e)
		{
			// Activated fires every time the dialog regains focus. The flag limits the focus move
			// to the tree to the first activation.
			if (_activated)
			{
				return;
			}
			_activated = true;
			treeViewOptions.Focus();
		}

		private void FormOptions_Closed(object sender, EventArgs e)
		{
			// If a handler left a saved cursor in _curOrig, it is put back when the dialog closes,
			// and the field is cleared.
			if (_curOrig != null)
			{
				Cursor = _curOrig;
				_curOrig = null;
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// ValidateChildren raises Validating on every child. One cancel, such as a number out
			// of range, keeps the dialog open with nothing saved.
			if (!ValidateChildren())
			{
				return;
			}
			// Everything is saved before DialogResult is set, so a caller that sees OK finds the
			// options already written.
			SaveOptions();
			DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			HelpManager.VaultShowHelp(this, HelpButtonID.Options);
		}

		/// <summary>
		/// Writes the edits: the user's options into Options (and to the server when they are the
		/// client instance's), the settings of this machine into LocalSettings, and the SCC provider
		/// choice into the registry.
		/// </summary>
		public void SaveOptions()
		{
			// FormData gathers the user options from the controls. The options added below go into
			// the same collection, so both save paths include them.
			UserOptionsCollection col = FormData;
			col.SetOption("CustomEditor", textBoxEditorCustom.Text.Trim());
			col.SetOption("CustomViewer", textBoxViewer.Text.Trim());
			// The token is replaced only when Brander.IsVaultPro holds and the box holds typed
			// text. An empty box, or the shown AXOSOFT_ONTIME_DUMMY_PWD, keeps the stored token.
			if (Brander.IsVaultPro() && txtOnTimePassword.Text != AXOSOFT_ONTIME_DUMMY_PWD && txtOnTimePassword.Text.Length > 0)
			{
				// The login ID and the password are joined by a colon, for example "user:pw", and
				// passed through EncryptString before being stored.
				col.SetOption("AxosoftOnTimeSecurityToken", VaultClientOperationsLib.IntegrationComponents.VaultIntegrationComponent.EncryptString(
					string.Format("{0}:{1}", txtOnTimeLoginId.Text.Trim(), txtOnTimePassword.Text)));
			}
			if (StartOptions != null)
			{
				// The server save is used only when the options came from the client instance, the
				// instance exists and the user is logged in. Otherwise each collected option is
				// copied into StartOptions by name.
				if (_optionsOrigin != OptionsOrigin.fromParent && _gci != null && _gci.ClientInstance != null && SelectionStateTypeNone.IsLoggedIn(_gci.ClientInstance))
				{
					// SaveOnlyTheseOptions is handed just the collected options.
					StartOptions.SaveOnlyTheseOptions(col);
				}
				else
				{
					for (int i = 0; i < col.Count; i++)
					{
						// Copies by position, pairing each name with its value, so every collected
						// option overwrites the one in StartOptions.
						StartOptions.SetString(col.GetNameAt(i), col.GetValueAt(i));
					}
				}
				// These two counts are stored with SetLocalInt, apart from the collected user
				// options. They are written on both save paths.
				StartOptions.SetLocalInt("NotifyAppDetailsThreshold", (int)numNotifyAppDetailsThreshold.Value);
				StartOptions.SetLocalInt("NotifyAppLimit", (int)numNotifyAppLimit.Value);
			}
			// The machine settings and the notification changes are saved even when StartOptions
			// is null.
			SaveLocalSettings();
			SaveNotificationOptions();
			// The registry is written only when the check box differs from what LoadSccProvider
			// read, so an unchanged box never touches the registry.
			if (checkBoxSccProvider.Checked != bDefaultSCCProvider)
			{
				SaveSccProvider(checkBoxSccProvider.Checked);
			}
		}

		#endregion

		#region Local settings

		private void LoadLocalSettings()
		{
			string strCache = LocalSettings.GetString(LS_CACHE_LOCATION);
			textBoxCacheLocation.Text = strCache;
			// An empty cache location checks the default radio; any stored text checks the custom
			// radio. Exactly one of the two ends up checked.
			radioButtonCustomCacheLoc.Checked = strCache.Length > 0;
			radioButtonLocalSettings.Checked = strCache.Length == 0;
			// The baseline radios are set as a pair, so exactly one of them is checked.
			radioButtonInWF.Checked = LocalSettings.GetBool(LS_BASELINES_IN_WF);
			radioButtonInCacheFolder.Checked = !radioButtonInWF.Checked;

			textBoxBackupLocation.Text = LocalSettings.GetString(LS_BACKUP_LOCATION);
			// Backups go to the working folder when the flag is set or when no location is stored.
			// An empty location therefore never leaves the custom radio chosen.
			radioButtonBackupInWF.Checked = LocalSettings.GetBool(LS_BACKUP_IN_WF) || textBoxBackupLocation.Text.Length == 0;
			radioButtonCustomBackupLoc.Checked = !radioButtonBackupInWF.Checked;

			textBoxDiffCustom.Text = LocalSettings.GetString(LS_DIFF_APP);
			textBoxDiffArguments.Text = LocalSettings.GetString(LS_DIFF_ARGS);
			textBox_GuiMerge_Exe.Text = LocalSettings.GetString(LS_MERGE_APP);
			textBox_GuiMerge_Args.Text = LocalSettings.GetString(LS_MERGE_ARGS);

			// GetInt's value picks the proxy radio. The value 0, or any other number, selects the
			// system proxy.
			switch (LocalSettings.GetInt(LS_PROXY_SETTING))
			{
				case 1:
					rbUseNoProxy.Checked = true;
					break;
				case 2:
					rbUseManualProxy.Checked = true;
					break;
				default:
					rbUseSystemProxy.Checked = true;
					break;
			}
			proxyServer.Text = LocalSettings.GetString(LS_PROXY_SERVER);
			proxyPort.Text = LocalSettings.GetString(LS_PROXY_PORT);
			checkBoxExpectContinue.Checked = LocalSettings.GetBool(LS_EXPECT_CONTINUE);
			checkBoxRequestDBRepositoryDelta.Checked = LocalSettings.GetBool(LS_REQUEST_DB_DELTA);
			checkBox_UseHTTP11.Checked = LocalSettings.GetBool(LS_USE_HTTP11);

			// Rebuilds _listCustomApps from the stored keys and redraws the programs tree.
			LoadCustomApps();
		}

		private void SaveLocalSettings()
		{
			// The cache text is kept only when the custom radio is checked. Otherwise an empty
			// string is written, which LoadLocalSettings reads back as the default location.
			LocalSettings.SetString(LS_CACHE_LOCATION, radioButtonCustomCacheLoc.Checked ? textBoxCacheLocation.Text.Trim() : string.Empty);
			LocalSettings.SetBool(LS_BASELINES_IN_WF, radioButtonInWF.Checked);
			// The backup text is always written. An empty one forces the working folder flag,
			// which matches how LoadLocalSettings reads it back.
			LocalSettings.SetString(LS_BACKUP_LOCATION, textBoxBackupLocation.Text.Trim());
			LocalSettings.SetBool(LS_BACKUP_IN_WF, radioButtonBackupInWF.Checked || textBoxBackupLocation.Text.Trim().Length == 0);
			LocalSettings.SetString(LS_DIFF_APP, textBoxDiffCustom.Text.Trim());
			// Arguments are stored untrimmed, so any leading or trailing spaces in them are kept.
			// Program paths are trimmed.
			LocalSettings.SetString(LS_DIFF_ARGS, textBoxDiffArguments.Text);
			LocalSettings.SetString(LS_MERGE_APP, textBox_GuiMerge_Exe.Text.Trim());
			LocalSettings.SetString(LS_MERGE_ARGS, textBox_GuiMerge_Args.Text);

			// Maps the radios back to the stored number: no proxy 1, manual 2, system 0. Example:
			// with rbUseManualProxy checked, 2 is written, and LoadLocalSettings turns 2 back into
			// the manual radio.
			int nProxy = rbUseNoProxy.Checked ? 1 : (rbUseManualProxy.Checked ? 2 : 0);
			LocalSettings.SetString(LS_PROXY_SETTING, nProxy.ToString());
			LocalSettings.SetString(LS_PROXY_SERVER, proxyServer.Text.Trim());
			LocalSettings.SetString(LS_PROXY_PORT, proxyPort.Text.Trim());
			LocalSettings.SetBool(LS_EXPECT_CONTINUE, checkBoxExpectContinue.Checked);
			LocalSettings.SetBool(LS_REQUEST_DB_DELTA, checkBoxRequestDBRepositoryDelta.Checked);
			LocalSettings.SetBool(LS_USE_HTTP11, checkBox_UseHTTP11.Checked);
			if (_gci != null && _gci.ClientInstance != null && _gci.ClientInstance.Connection != null)
			{
				// A live connection is handed the proxy and network values just saved, taken from
				// the same controls.
				_gci.ClientInstance.Connection.ResetProxy(nProxy, proxyServer.Text.Trim(), proxyPort.Text.Trim());
				_gci.ClientInstance.Connection.ResetNetworkSettings(checkBoxExpectContinue.Checked, checkBox_UseHTTP11.Checked, checkBoxRequestDBRepositoryDelta.Checked);
			}

			// The programs are written last, from _listCustomApps as edited in this dialog.
			SaveCustomApps();
		}

		/// <summary>
		/// Reads the custom external programs: "CustomExternalApps" holds their count, and
		/// "CustomExternalApps.N.field" each program's fields.
		/// </summary>
		private void LoadCustomApps()
		{
			// The list is cleared first so that loading again does not append duplicates.
			_listCustomApps.Clear();
			// A missing or zero count leaves the list empty.
			int nCount = LocalSettings.GetInt(LS_CUSTOM_APPS);
			for (int i = 0; i < nCount; i++)
			{
				// Example: the second program's keys start with "CustomExternalApps.1.", as in
				// "CustomExternalApps.1.DiffApp".
				string strKey = LS_CUSTOM_APPS + "." + i + ".";
				LocalSettings.CustomExternalApp app = new LocalSettings.CustomExternalApp(LocalSettings.GetString(strKey + "Name"), LocalSettings.GetString(strKey + "Extensions"));
				app.ViewEditEnabled = LocalSettings.GetBool(strKey + "ViewEditEnabled");
				app.ViewEditApp = LocalSettings.GetString(strKey + "ViewEditApp");
				app.DiffEnabled = LocalSettings.GetBool(strKey + "DiffEnabled");
				app.DiffApp = LocalSettings.GetString(strKey + "DiffApp");
				app.DiffArgs = LocalSettings.GetString(strKey + "DiffArgs");
				app.MergeEnabled = LocalSettings.GetBool(strKey + "MergeEnabled");
				app.MergeApp = LocalSettings.GetString(strKey + "MergeApp");
				app.MergeArgs = LocalSettings.GetString(strKey + "MergeArgs");
				app.MergeAutoResolve = LocalSettings.GetBool(strKey + "MergeAutoResolve");
				app.MergeAppReturnCode = LocalSettings.GetString(strKey + "MergeAppReturnCode");
				_listCustomApps.Add(app);
			}
			// Redraws the tree from the list just read.
			FillCustomAppsTree();
		}

		private void SaveCustomApps()
		{
			// The count is written first. LoadCustomApps reads only up to this count, so after a
			// removal the groups numbered at or above it are not read.
			LocalSettings.SetString(LS_CUSTOM_APPS, _listCustomApps.Count.ToString());
			for (int i = 0; i < _listCustomApps.Count; i++)
			{
				LocalSettings.CustomExternalApp app = _listCustomApps[i];
				// The numbering follows the list's order, so a program keeps its number unless one
				// before it is removed.
				string strKey = LS_CUSTOM_APPS + "." + i + ".";
				LocalSettings.SetString(strKey + "Name", app.GetName());
				// The extensions are written as the same single string that FillCustomAppsTree
				// shows.
				LocalSettings.SetString(strKey + "Extensions", app.ExtensionListToString());
				LocalSettings.SetBool(strKey + "ViewEditEnabled", app.ViewEditEnabled);
				LocalSettings.SetString(strKey + "ViewEditApp", app.ViewEditApp);
				LocalSettings.SetBool(strKey + "DiffEnabled", app.DiffEnabled);
				LocalSettings.SetString(strKey + "DiffApp", app.DiffApp);
				LocalSettings.SetString(strKey + "DiffArgs", app.DiffArgs);
				LocalSettings.SetBool(strKey + "MergeEnabled", app.MergeEnabled);
				LocalSettings.SetString(strKey + "MergeApp", app.MergeApp);
				LocalSettings.SetString(strKey + "MergeArgs", app.MergeArgs);
				LocalSettings.SetBool(strKey + "MergeAutoResolve", app.MergeAutoResolve);
				LocalSettings.SetString(strKey + "MergeAppReturnCode", app.MergeAppReturnCode);
			}
		}

		/// <summary>
		/// One node per program (its Tag the program) with a child per usage, labelled by the usage prefixes.
		/// </summary>
		private void FillCustomAppsTree()
		{
			// BeginUpdate stops repainting while the tree is rebuilt from scratch. The rebuild
			// drops the selection, so the buttons are refreshed at the end.
			tvCustomExternalPrograms.BeginUpdate();
			tvCustomExternalPrograms.Nodes.Clear();
			foreach (LocalSettings.CustomExternalApp app in _listCustomApps)
			{
				TreeNode node = new TreeNode(app.GetName());
				node.Tag = app;
				// The file-type line is always added. The usage lines are added only for the
				// usages that are enabled.
				node.Nodes.Add(CUSTOM_EXTERNALAPP_FILETYPES_PREFIX + ": " + app.ExtensionListToString());
				if (app.ViewEditEnabled)
				{
					node.Nodes.Add(CUSTOM_EXTERNALAPP_VIEWEDIT_PREFIX + ": " + app.ViewEditApp);
				}
				if (app.DiffEnabled)
				{
					// Each usage line begins with its prefix, which
					// btnCustomExternalProgramEdit_Click matches to choose the tab to open.
					node.Nodes.Add(CUSTOM_EXTERNALAPP_DIFF_PREFIX + ": " + app.DiffApp + " " + app.DiffArgs);
				}
				if (app.MergeEnabled)
				{
					node.Nodes.Add(CUSTOM_EXTERNALAPP_MERGE_PREFIX + ": " + app.MergeApp + " " + app.MergeArgs);
				}
				tvCustomExternalPrograms.Nodes.Add(node);
			}
			tvCustomExternalPrograms.EndUpdate();
			// Called with null arguments; the handler only reads SelectedCustomApp.
			tvCustomExternalPrograms_AfterSelect(this, null);
		}

		/// <summary>The program of the selected node (or of the selected usage's program); null for none.</summary>
		private LocalSettings.CustomExternalApp SelectedCustomApp
		{
			get
			{
				TreeNode node = tvCustomExternalPrograms.SelectedNode;
				// Walks up from a usage line to its top-level program node, whose Tag holds the
				// program. A selected program node is used as it is.
				while (node != null && node.Parent != null)
				{
					node = node.Parent;
				}
				return (node != null) ? node.Tag as LocalSettings.CustomExternalApp : null;
			}
		}

		/// <summary>
		/// The "default source control provider" choice: whether the machine's provider key names this client.
		/// </summary>
		private void LoadSccProvider()
		{
			// Starts as false, so any failure below leaves the box unchecked.
			bDefaultSCCProvider = false;
			try
			{
				// Opened read-only on the machine hive. OpenSubKey returns null when the key is
				// missing, which leaves the choice false.
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SCCPROVIDERKEY))
				{
					string strOwn = GetOwnProviderRegKey();
					if (key != null && strOwn != null)
					{
						// Compares the current provider value with this client's own key, ignoring
						// case. A missing value converts to an empty string and does not match.
						bDefaultSCCProvider = string.Compare(Convert.ToString(key.GetValue(PROVIDERREGKEY)), strOwn, true) == 0;
					}
				}
			}
			catch (Exception)
			{
				// No registry access: the choice shows unchecked.
			}
			// The box shows the value found. SaveOptions compares against the same
			// bDefaultSCCProvider later.
			checkBoxSccProvider.Checked = bDefaultSCCProvider;
		}

		/// <summary>
		/// Makes this client the default provider (keeping the one before in PROVIDERREGKEY_BSG), or
		/// puts the one before back.
		/// </summary>
		private void SaveSccProvider(bool bDefault)
		{
			try
			{
				string strOwn = GetOwnProviderRegKey();
				// CreateSubKey opens the key for writing and creates it when it is missing.
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SCCPROVIDERKEY))
				{
					if (bDefault && strOwn != null)
					{
						// The earlier provider is saved only when it is not already this client.
						// Repeated saves therefore never overwrite the saved copy with this
						// client's own key.
						string strBefore = Convert.ToString(key.GetValue(PROVIDERREGKEY));
						if (string.Compare(strBefore, strOwn, true) != 0)
						{
							key.SetValue(PROVIDERREGKEY_BSG, strBefore);
						}
						// Makes this client's key the provider value.
						key.SetValue(PROVIDERREGKEY, strOwn);
					}
					else
					{
						// Restoring writes back the saved earlier value, or an empty string when
						// none was saved, and then removes the saved copy. The false argument
						// means no error when the value is absent.
						key.SetValue(PROVIDERREGKEY, Convert.ToString(key.GetValue(PROVIDERREGKEY_BSG)));
						key.DeleteValue(PROVIDERREGKEY_BSG, false);
						// Also clears the default value under VS2005_USERDEFAULTPROVIDER in the
						// current user's hive, when that key exists.
						using (RegistryKey user = Registry.CurrentUser.OpenSubKey(VS2005_USERDEFAULTPROVIDER, true))
						{
							if (user != null)
							{
								user.DeleteValue(string.Empty, false);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any registry failure, such as no write access to the machine hive, is shown as a
				// warning, and the dialog carries on.
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>The provider key this client registered itself under (its ProviderRegKey), or null.</summary>
		private static string GetOwnProviderRegKey()
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DorlaRen\Vault Client"))
			{
				// The as-cast gives null for a missing key, a missing value or a value that is not
				// a string. LoadSccProvider then leaves the box clear, and SaveSccProvider skips
				// registering.
				return (key != null) ? key.GetValue(PROVIDERREGKEY) as string : null;
			}
		}

		/// <summary>Fills the notification pages from the criteria handed in (none: the pages keep their defaults).</summary>
		private void LoadNotificationOptions()
		{
			if (_ncoNotificationOptions == null)
			{
				// With no criteria handed in, an empty set is created and the pages keep their
				// designer values.
				_ncoNotificationOptions = new NotificationCriteriaOptions();
				return;
			}
			chkNotifyEnableEmail.Checked = _ncoNotificationOptions.EmailNotificationEnabled;
			chkNotifyEmailDigest.Checked = _ncoNotificationOptions.SendEmailAsDigest;
			chkNotifyEmailHtml.Checked = _ncoNotificationOptions.SendEmailInHtml;
			chkNotifyEnableApp.Checked = _ncoNotificationOptions.ApplicationNotificationEnabled;
			chkNotifySuppressSelfGeneratedItems.Checked = _ncoNotificationOptions.SuppressSelfGeneratedItems;
			txtNotifyEmailAddress.Text = (_ncoNotificationOptions.EmailAddress != null) ? _ncoNotificationOptions.EmailAddress : string.Empty;
			// Each watched path becomes one list row, shown by its full path.
			foreach (VaultWatcher watcher in (_ncoNotificationOptions.SCCWatchedPathsAdded != null) ? _ncoNotificationOptions.SCCWatchedPathsAdded : new VaultWatcher[0])
			{
				lvNotifySCCPaths.Items.Add(watcher.FullPath);
			}
			// The login box reads only the login bit, and the checkout box reads the
			// CheckOutChange bit of SCCEvents.
			chkNotifySCCLoginLogout.Checked = (_ncoNotificationOptions.SCCEvents & VaultTriggerEventType.login) != 0;
			chkNotifySCCCheckoutUndo.Checked = (_ncoNotificationOptions.SCCEvents & VaultTriggerEventType.CheckOutChange) != 0;
			foreach (KeyValuePair<CheckBox, int[]> kv in SCCRequestTypeBoxes)
			{
				// A commit box is checked when the first of its request types is among the stored
				// types. Example: the branch box is checked when Branch is stored, whatever the
				// other two types are.
				kv.Key.Checked = _ncoNotificationOptions.SCCEndTxRequestTypes != null && Array.IndexOf(_ncoNotificationOptions.SCCEndTxRequestTypes, kv.Value[0]) >= 0;
			}
			foreach (KeyValuePair<CheckBox, ulong> kv in WITEventTypeBoxes)
			{
				// A work item box is checked when any of its bits is set. The login box covers
				// both login and logout.
				kv.Key.Checked = (_ncoNotificationOptions.WITEvents & kv.Value) != 0;
			}
			// the work item projects (those of the work item service, else the subscribed ones), each with the user's choice
			List<WITProjectNotification> listProjects = new List<WITProjectNotification>(_ncoNotificationOptions.WITProjects ?? new WITProjectNotification[0]);
			MantisLib.MantisProject[] projects;
			// The service's projects are fetched only when its connection check passes. Otherwise
			// only the stored projects are shown.
			if (_gci != null && _gci.CheckDragnetConnection(this, false) && _gci.GetDragnetProjectsAndRefresh(this, out projects))
			{
				foreach (MantisLib.MantisProject mp in projects)
				{
					// Stored projects are matched by ID. A project new to the list gets a fresh
					// entry, and every matched project takes the service's current name.
					WITProjectNotification wpn = listProjects.Find(p => p.ProjectID == mp.ID);
					if (wpn == null)
					{
						listProjects.Add(wpn = new WITProjectNotification { ProjectID = mp.ID });
					}
					wpn.Project = mp.Name;
				}
			}
			foreach (WITProjectNotification wpn in listProjects)
			{
				// The choice column reads "no items" when the project is disabled, "my items" when
				// AssignmentCriteria is 2, and "all items" otherwise.
				TreeListNode node = tlvNotifyWITProjects.AppendNode(new object[] { wpn.Project,
					!wpn.Enabled ? NOTIFY_WIT_PROJECT_NO_ITEMS : (wpn.AssignmentCriteria == 2) ? NOTIFY_WIT_PROJECT_MY_ITEMS : NOTIFY_WIT_PROJECT_ALL_ITEMS }, null);
				// The Tag keeps the project ID, which SaveNotificationOptions casts back to int.
				node.Tag = wpn.ProjectID;
				node.Checked = wpn.Enabled;
			}
		}

		/// <summary>
		/// The pages' choices as changes to the criteria they started from: the general, e-mail,
		/// application and source-control event settings, and the watched paths added to or removed
		/// from the path list.
		/// </summary>
		private void SaveNotificationOptions()
		{
			// The start set supplies the watched paths that the current list is compared with.
			NotificationCriteriaOptions ncoStart = (_ncoNotificationOptions != null) ? _ncoNotificationOptions : new NotificationCriteriaOptions();
			UpdateNotificationCriteriaOptions unco = new UpdateNotificationCriteriaOptions();
			// Every section is flagged as updated, so all of them are sent whether or not they
			// changed.
			unco.GeneralCriteriaUpdated = unco.EmailCriteriaUpdated = unco.ApplicationCriteriaUpdated = unco.SCCCriteriaUpdated = true;
			unco.WITEventCriteriaUpdated = unco.WITProjectsSubscribedItemsUpdated = true;
			foreach (KeyValuePair<CheckBox, ulong> kv in WITEventTypeBoxes)
			{
				// ORs together the bits of every checked work item box. The login box adds both
				// the login and the logout bits.
				unco.WITEvents |= kv.Key.Checked ? (uint)kv.Value : 0;
			}
			List<WITProjectNotification> listProjects = new List<WITProjectNotification>();
			// Every row is sent, checked or not. A row's choice text maps back to 2 for "my items"
			// and to 1 otherwise.
			foreach (TreeListNode node in tlvNotifyWITProjects.Nodes)
			{
				// notify action: 1 all items, 2 the items assigned to the user
				listProjects.Add(new WITProjectNotification { ProjectID = (int)node.Tag, Project = Convert.ToString(node.GetValue(tlcNotifyWITProjectName)), Enabled = node.Checked,
					AssignmentCriteria = (Convert.ToString(node.GetValue(tlcNotifyWITProjectAssignedToMe)) == NOTIFY_WIT_PROJECT_MY_ITEMS) ? 2 : 1 });
			}
			unco.WITProjects = listProjects.ToArray();
			List<int> requestTypes = new List<int>();
			foreach (KeyValuePair<CheckBox, int[]> kv in SCCRequestTypeBoxes)
			{
				if (kv.Key.Checked)
				{
					// A checked box adds all of its request types. Example: the add box adds both
					// AddFile and AddFolder.
					requestTypes.AddRange(kv.Value);
				}
			}
			unco.SCCEndTxRequestTypes = requestTypes.ToArray();
			// The login box sets both the login and logout bits. ENDTX is set only when at least
			// one request type is chosen.
			unco.SCCEvents = (chkNotifySCCLoginLogout.Checked ? VaultTriggerEventType.login | VaultTriggerEventType.logout : 0)
				| (chkNotifySCCCheckoutUndo.Checked ? VaultTriggerEventType.CheckOutChange : 0) | (requestTypes.Count > 0 ? VaultTriggerEventType.ENDTX : 0);
			List<string> paths = new List<string>();
			foreach (ListViewItem item in lvNotifySCCPaths.Items)
			{
				paths.Add(item.Text);
			}
			// Computes a set difference. Each start path found in the list is removed from the
			// list; start paths not found go to deleted; what remains in the list is new. The
			// match is exact and case-sensitive. Example: start {$/a, $/b} and list {$/a, $/c}
			// give deleted $/b and added $/c.
			List<VaultWatcher> deleted = new List<VaultWatcher>();
			foreach (VaultWatcher watcher in (ncoStart.SCCWatchedPathsAdded != null) ? ncoStart.SCCWatchedPathsAdded : new VaultWatcher[0])
			{
				if (!paths.Remove(watcher.FullPath))
				{
					deleted.Add(watcher);
				}
			}
			unco.SCCWatchedPathsDeleted = deleted.ToArray();
			// Each new path becomes an EmailWatcher entry.
			unco.SCCWatchedPathsAdded = paths.ConvertAll(strPath => new VaultWatcher { FullPath = strPath, WatcherType = VaultWatcherType.EmailWatcher }).ToArray();
			// The update object replaces the start set, so NotificationOptions now returns the
			// changes. The general flags are then copied onto it.
			_ncoNotificationOptions = unco;
			_ncoNotificationOptions.EmailNotificationEnabled = chkNotifyEnableEmail.Checked;
			_ncoNotificationOptions.SendEmailAsDigest = chkNotifyEmailDigest.Checked;
			_ncoNotificationOptions.SendEmailInHtml = chkNotifyEmailHtml.Checked;
			_ncoNotificationOptions.ApplicationNotificationEnabled = chkNotifyEnableApp.Checked;
			_ncoNotificationOptions.SuppressSelfGeneratedItems = chkNotifySuppressSelfGeneratedItems.Checked;
			_ncoNotificationOptions.EmailAddress = txtNotifyEmailAddress.Text.Trim();
		}

		#endregion

		#region Pages

		/// <summary>
		/// The page of a node of the options tree: top-level nodes by NODE_*, children by their
		/// parent's child constants; the parent's page when a child has none.
		/// </summary>
		private Panel PanelForNode(TreeNode node)
		{
			if (node == null)
			{
				// With no node selected, the General page is shown.
				return panelGeneral;
			}
			if (node.Parent != null)
			{
				// A child is matched by its own index under its parent's index, so the order of
				// the tree's children must follow the NODE_ constants.
				switch (node.Parent.Index)
				{
					case NODE_LOCAL_FILES:
						if (node.Index == NODE_CACHE_LOCATION) return panelCacheLocation;
						if (node.Index == NODE_BACKUP_LOCATION) return panelBackupLocation;
						break;
					case NODE_NOTIFICATION_OPTIONS:
						if (node.Index == NODE_NOTIFICATION_SCC_EVENTS) return panelNotificationSourceControlEvents;
						if (node.Index == NODE_NOTIFICATION_WIT_EVENTS) return panelNotificationsWorkItemEvents;
						break;
					case NODE_INTEGRATION_COMPONENTS:
						if (node.Index == NODE_INTEGRATION_COMPONENT_ONTIME) return panelIntegrationAxosoftOnTime;
						if (node.Index == NODE_INTEGRATION_COMPONENT_DORLAREN) return panelIntegrationDorlaRenWorkItems;
						break;
				}
				// A child with no page of its own shows its parent's page, through the recursive
				// call.
				return PanelForNode(node.Parent);
			}
			switch (node.Index)
			{
				case NODE_CHECKIN: return panelCheckIn;
				case NODE_SHELVE: return panelShelve;
				case NODE_LOCAL_FILES: return panelLocalFiles;
				case NODE_DIFF_MERGE: return panelDiffMerge;
				case NODE_HISTORY_LABELS: return panelHistoryLabels;
				case NODE_NOTIFICATION_OPTIONS: return panelNotificationOptions;
				case NODE_INTEGRATION_COMPONENTS: return panelIntegration;
				case NODE_EXTERNAL_PROGRAMS: return panelExternalPrograms;
				case NODE_CUSTOM_EXTERNAL_PROGRAMS: return panelCustomExternalPrograms;
				case NODE_COMMAND_DIALOGS: return panelCommandDialogs;
				case NODE_COLUMNS: return panelColumns;
				case NODE_WARNINGS: return panelWarnings;
				case NODE_CONCURRENT_STYLE: return panelConcurrentStyle;
				case NODE_NETWORK_SETTINGS: return panelNetworkSettings;
				// Any top-level index without a case shows the General page.
				default: return panelGeneral;
			}
		}

		private void treeViewOptions_AfterSelect(object sender, TreeViewEventArgs e)
		{
			Panel show = PanelForNode(treeViewOptions.SelectedNode);
			foreach (Panel panel in new Panel[] { panelGeneral, panelCheckIn, panelShelve, panelLocalFiles, panelCacheLocation,
				panelBackupLocation, panelDiffMerge, panelHistoryLabels, panelNotificationOptions, panelNotificationSourceControlEvents,
				panelNotificationsWorkItemEvents, panelIntegration, panelIntegrationAxosoftOnTime, panelIntegrationDorlaRenWorkItems,
				panelExternalPrograms, panelCustomExternalPrograms, panelCommandDialogs, panelColumns, panelWarnings,
				panelConcurrentStyle, panelNetworkSettings })
			{
				// Exactly one page is visible.
				panel.Visible = (panel == show);
			}
			// panelLocale lives inside panelGeneral but is toggled together with it.
			panelLocale.Visible = panelGeneral.Visible;
		}

		/// <summary>Enables each control that depends on another one's choice.</summary>
		private void UpdateEnabledStates()
		{
			numericUpDownRefreshInterval.Enabled = checkBoxAutoRefresh.Checked;
			// Calls the CRC handler so both of its conditions are combined in one place.
			checkBoxMaxCRCSize_CheckedChanged(this, EventArgs.Empty);
			numericUpDownBaselines.Enabled = checkBoxLimitBaselines.Checked;
			numericUpDownBackups.Enabled = checkBoxLimitBackups.Checked;
			textBoxCacheLocation.Enabled = buttonBrowseCacheLoc.Enabled = radioButtonCustomCacheLoc.Checked;
			textBoxBackupLocation.Enabled = buttonBrowseBackupLoc.Enabled = radioButtonCustomBackupLoc.Checked;
			// The location group follows the save-backups box.
			groupBoxBackupLocation.Enabled = checkBoxSaveBackups.Checked;
			textBoxViewer.Enabled = buttonViewBrowser.Enabled = radioButtonViewerUseCustom.Checked;
			textBoxEditorCustom.Enabled = buttonEditorBrowse.Enabled = radioButtonEditorUseCustom.Checked;
			proxyServer.Enabled = proxyPort.Enabled = rbUseManualProxy.Checked;
			comboBoxLocale.Enabled = radioButtonLocaleUseCustom.Checked;
			txtOnTimeVaultURL.Enabled = rbOnTimeVaultURLSpecificURL.Checked;
			// These handlers are called by hand because the boxes got their values without raising
			// a change.
			chkOnTimeEnable_CheckedChanged(this, EventArgs.Empty);
			chkNotifyEnableApp_CheckedChanged(this, EventArgs.Empty);
			btnNotifySCCDeletePaths.Enabled = lvNotifySCCPaths.SelectedItems.Count > 0;
			// Copies the general page's boxes to their twins. Each twin's change handler then
			// finds the two equal in SyncCheck and returns.
			checkBoxConcurrentExclusiveLocks.Checked = checkBoxExclusiveLocks.Checked;
			checkBoxConcurrentRequireCheckOut.Checked = checkBoxRequireCheckOut.Checked;
			checkBoxConcurrentUseChangeSets.Checked = checkBoxUseChangeSets.Checked;
			// The index is copied only when the twin list has it. An index of -1 also passes this
			// test and clears the twin's selection.
			if (comboBoxMakeWritable.SelectedIndex < comboBoxConcurrentMakeWritable.Items.Count)
			{
				comboBoxConcurrentMakeWritable.SelectedIndex = comboBoxMakeWritable.SelectedIndex;
			}
		}

		#endregion

		#region General, check in, concurrent style

		private void checkBoxAutoRefresh_CheckedChanged(object sender, EventArgs e)
		{
			numericUpDownRefreshInterval.Enabled = checkBoxAutoRefresh.Checked;
		}

		/// <summary>Copies a check box's state to its twin on the other page.</summary>
		private void SyncCheck(CheckBox from, CheckBox to)
		{
			// Returning when the two already match, or while a copy is under way, stops the twin's
			// handler from copying back and looping.
			if (_bSyncing || to.Checked == from.Checked)
			{
				return;
			}
			_bSyncing = true;
			try
			{
				to.Checked = from.Checked;
			}
			finally
			{
				// The finally block clears the flag even if a handler throws, so later syncs are
				// not blocked.
				_bSyncing = false;
			}
		}

		private void SyncCombo(ComboBox from, ComboBox to)
		{
			// Also skips an index the twin list does not have. Example: index 3 into a list of
			// three entries.
			if (_bSyncing || to.SelectedIndex == from.SelectedIndex || from.SelectedIndex >= to.Items.Count)
			{
				return;
			}
			_bSyncing = true;
			try
			{
				to.SelectedIndex = from.SelectedIndex;
			}
			finally
			{
				_bSyncing = false;
			}
		}

		private void checkBoxExclusiveLocks_CheckedChanged(object sender, EventArgs e)
		{
			SyncCheck(checkBoxExclusiveLocks, checkBoxConcurrentExclusiveLocks);
		}

		private void checkBoxConcurrentExclusiveLocks_CheckedChanged(object sender, EventArgs e)
		{
			SyncCheck(checkBoxConcurrentExclusiveLocks, checkBoxExclusiveLocks);
		}

		private void checkBoxRequireCheckOut_CheckedChanged(object sender, EventArgs e)
		{
			SyncCheck(checkBoxRequireCheckOut, checkBoxConcurrentRequireCheckOut);
		}

		private void checkBoxConcurrentRequireCheckOut_CheckedChanged(object sender, EventArgs e)
		{
			SyncCheck(checkBoxConcurrentRequireCheckOut, checkBoxRequireCheckOut);
		}

		private void checkBoxUseChangeSets_CheckedChanged(object sender, EventArgs e)
		{
			SyncCheck(checkBoxUseChangeSets, checkBoxConcurrentUseChangeSets);
		}

		private void checkBoxConcurrentUseChangeSets_CheckedChanged(object sender, EventArgs e)
		{
			SyncCheck(checkBoxConcurrentUseChangeSets, checkBoxUseChangeSets);
		}

		private void comboBoxMakeWritable_SelectedIndexChanged(object sender, EventArgs e)
		{
			SyncCombo(comboBoxMakeWritable, comboBoxConcurrentMakeWritable);
		}

		private void comboBoxConcurrentMakeWritable_SelectedIndexChanged(object sender, EventArgs e)
		{
			SyncCombo(comboBoxConcurrentMakeWritable, comboBoxMakeWritable);
		}

		/// <summary>
		/// The edit-merge-commit style: no check out needed, no exclusive locks, every file writable,
		/// changes gathered in change sets.
		/// </summary>
		private void buttonCVS_Click(object sender, EventArgs e)
		{
			// Each change raises that box's handler, which copies it through SyncCheck to its twin
			// on the general page.
			checkBoxConcurrentRequireCheckOut.Checked = false;
			checkBoxConcurrentExclusiveLocks.Checked = false;
			checkBoxConcurrentUseChangeSets.Checked = true;
			// The index comes from MakeWritableType.Files and is clamped to the last entry when
			// the list is shorter.
			comboBoxConcurrentMakeWritable.SelectedIndex = Math.Min((int)MakeWritableType.Files, comboBoxConcurrentMakeWritable.Items.Count - 1);
		}

		/// <summary>
		/// The check-out-edit-check-in style: a check out needed, exclusive locks, files writable only
		/// when checked out, each change committed at once.
		/// </summary>
		private void buttonVSS_Click(object sender, EventArgs e)
		{
			checkBoxConcurrentRequireCheckOut.Checked = true;
			checkBoxConcurrentExclusiveLocks.Checked = true;
			checkBoxConcurrentUseChangeSets.Checked = false;
			// The numeric value of MakeWritableType.Off is used as the list index.
			comboBoxConcurrentMakeWritable.SelectedIndex = (int)MakeWritableType.Off;
		}

		private void radioButtonLocaleUseCustom_CheckedChanged(object sender, EventArgs e)
		{
			comboBoxLocale.Enabled = radioButtonLocaleUseCustom.Checked;
		}

		#endregion

		#region Numbers

		/// <summary>
		/// Refuses a number box's text when it is no whole number within the box's range.
		/// </summary>
		private bool ValidateNumber(NumericUpDown box, CancelEventArgs e)
		{
			decimal d;
			// Accepts text that parses as a decimal, has no fraction, and lies within Minimum and
			// Maximum. Example: for a box from 0 to 100, both "2.5" and "-1" are refused.
			if (!decimal.TryParse(box.Text, out d) || d != decimal.Truncate(d) || d < box.Minimum || d > box.Maximum)
			{
				MessageBox.Show(this, string.Format("Enter a whole number from {0} to {1}.", box.Minimum, box.Maximum), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// Cancel keeps focus in the box and makes ValidateChildren fail on OK.
				e.Cancel = true;
				return false;
			}
			return true;
		}

		private void numericUpDownRefreshInterval_Validating(object sender, CancelEventArgs e)
		{
			ValidateNumber(numericUpDownRefreshInterval, e);
		}

		private void numericUpDownBaselines_Validating(object sender, CancelEventArgs e)
		{
			ValidateNumber(numericUpDownBaselines, e);
		}

		private void numericUpDownBackups_Validating(object sender, CancelEventArgs e)
		{
			ValidateNumber(numericUpDownBackups, e);
		}

		/// <summary>The rows fetched per request may not exceed the most rows of a query.</summary>
		private void numericUpDownHistoryFetchRows_Validating(object sender, CancelEventArgs e)
		{
			// Fetch rows above the maximum are lowered to the maximum. Example: fetch 500 with a
			// maximum of 200 becomes 200.
			if (ValidateNumber(numericUpDownQueryFetchRows, e) && numericUpDownQueryFetchRows.Value > numericUpDownQueryMaxRows.Value)
			{
				numericUpDownQueryFetchRows.Value = numericUpDownQueryMaxRows.Value;
			}
		}

		private void numericUpDownHistoryMaxRows_Validating(object sender, CancelEventArgs e)
		{
			// The same clamp applies when the maximum is lowered below the fetch count.
			if (ValidateNumber(numericUpDownQueryMaxRows, e) && numericUpDownQueryFetchRows.Value > numericUpDownQueryMaxRows.Value)
			{
				numericUpDownQueryFetchRows.Value = numericUpDownQueryMaxRows.Value;
			}
		}

		private void numNotifyAppRefresh_Validating(object sender, CancelEventArgs e)
		{
			ValidateNumber(numNotifyAppRefresh, e);
		}

		private void numNotifyAppDetailsThreshold_Validating(object sender, CancelEventArgs e)
		{
			ValidateNumber(numNotifyAppDetailsThreshold, e);
		}

		private void numNotifyAppLimit_Validating(object sender, CancelEventArgs e)
		{
			ValidateNumber(numNotifyAppLimit, e);
		}

		#endregion

		#region Local files, cache, backups

		private void checkBoxUseCRCs_CheckedChanged(object sender, EventArgs e)
		{
			checkBoxMaxCRCSize.Enabled = checkBoxUseCRCs.Checked;
			// Calls the size handler so the number and its unit are enabled only when both boxes
			// are checked.
			checkBoxMaxCRCSize_CheckedChanged(sender, e);
		}

		private void checkBoxMaxCRCSize_CheckedChanged(object sender, EventArgs e)
		{
			numericUpDownMaxCRCSize.Enabled = comboBoxMaxCRCSizeUnits.Enabled = checkBoxUseCRCs.Checked && checkBoxMaxCRCSize.Checked;
		}

		private void checkBoxSaveBackups_CheckedChanged(object sender, EventArgs e)
		{
			// Both pages' save-backup boxes share one state, and the location group follows it.
			SyncCheck(checkBoxSaveBackups, checkBoxSaveBackupFromLocPanel);
			groupBoxBackupLocation.Enabled = checkBoxSaveBackups.Checked;
		}

		private void checkBoxSaveBackupFromLocPanel_CheckedChanged(object sender, EventArgs e)
		{
			SyncCheck(checkBoxSaveBackupFromLocPanel, checkBoxSaveBackups);
			groupBoxBackupLocation.Enabled = checkBoxSaveBackupFromLocPanel.Checked;
		}

		private void checkBoxLimitBaselines_CheckedChanged(object sender, EventArgs e)
		{
			numericUpDownBaselines.Enabled = checkBoxLimitBaselines.Checked;
		}

		private void checkBoxLimitBackups_CheckedChanged(object sender, EventArgs e)
		{
			numericUpDownBackups.Enabled = checkBoxLimitBackups.Checked;
		}

		private void radioButtonLocalSettings_CheckedChanged(object sender, EventArgs e)
		{
			// The default cache radio disables the path box and its browse button.
			textBoxCacheLocation.Enabled = buttonBrowseCacheLoc.Enabled = !radioButtonLocalSettings.Checked;
		}

		private void radioButtonCustomCacheLoc_CheckedChanged(object sender, EventArgs e)
		{
			textBoxCacheLocation.Enabled = buttonBrowseCacheLoc.Enabled = radioButtonCustomCacheLoc.Checked;
		}

		private void radioButtonCustomBackupLoc_CheckedChanged(object sender, EventArgs e)
		{
			textBoxBackupLocation.Enabled = buttonBrowseBackupLoc.Enabled = radioButtonCustomBackupLoc.Checked;
		}

		/// <summary>Lets the user pick a folder for textBox; false when cancelled.</summary>
		private bool BrowseFolder(TextBox textBox)
		{
			using (FolderBrowserDialog dlg = new FolderBrowserDialog())
			{
				// The dialog starts at the current text. The text changes only on OK.
				dlg.SelectedPath = textBox.Text;
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					return false;
				}
				textBox.Text = dlg.SelectedPath;
				return true;
			}
		}

		/// <summary>Lets the user pick a program for textBox; false when cancelled.</summary>
		private bool BrowseProgram(TextBox textBox)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Filter = "Programs (*.exe)|*.exe|All files (*.*)|*.*";
				dlg.CheckFileExists = true;
				if (textBox.Text.Length > 0)
				{
					try
					{
						// GetDirectoryName and GetFileName throw ArgumentException for invalid
						// path characters. The catch leaves the dialog's own starting folder in
						// place.
						dlg.InitialDirectory = Path.GetDirectoryName(textBox.Text);
						dlg.FileName = Path.GetFileName(textBox.Text);
					}
					catch (ArgumentException)
					{
						// Not a path: start where the dialog starts.
					}
				}
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					return false;
				}
				// The full file name chosen replaces the box's text.
				textBox.Text = dlg.FileName;
				return true;
			}
		}

		private void buttonBrowseCacheLoc_Click(object sender, EventArgs e)
		{
			BrowseFolder(textBoxCacheLocation);
		}

		private void buttonBrowseBackupLoc_Click(object sender, EventArgs e)
		{
			if (BrowseFolder(textBoxBackupLocation))
			{
				// A folder picked by browsing becomes the value that the Leave check restores.
				_strBackupLocationOnEnter = textBoxBackupLocation.Text;
			}
		}

		private void textBoxBackupLocation_Enter(object sender, EventArgs e)
		{
			// Remembers the value on entry so the Leave check can put it back.
			_strBackupLocationOnEnter = textBoxBackupLocation.Text;
		}

		private void textBoxBackupLocation_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)Keys.Return)
			{
				// Return is marked as handled and runs the same check as leaving the box.
				e.Handled = true;
				textBoxBackupLocation_Leave(sender, e);
			}
		}

		/// <summary>
		/// Takes the typed backup location when it is a rooted path (or empty: backups in the working
		/// folder); else puts the location back it had before.
		/// </summary>
		private void textBoxBackupLocation_Leave(object sender, EventArgs e)
		{
			string strPath = textBoxBackupLocation.Text.Trim();
			// An empty location is accepted and means backups go in the working folder.
			bool bOk = strPath.Length == 0;
			if (!bOk)
			{
				try
				{
					// Needs a rooted path that GetFullPath can resolve. Example: "D:\Backups"
					// passes, while "backups\old" is refused because it is not rooted.
					bOk = Path.IsPathRooted(strPath) && Path.GetFullPath(strPath).Length > 0;
				}
				catch (Exception)
				{
					// GetFullPath throws for invalid characters, which counts as a refusal.
					bOk = false;
				}
			}
			if (bOk)
			{
				// The trimmed text is stored and becomes the new value to restore.
				textBoxBackupLocation.Text = strPath;
				_strBackupLocationOnEnter = strPath;
			}
			else
			{
				MessageBox.Show(this, string.Format("\"{0}\" is not a full folder path.", strPath), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// A refused path is reported, and the text goes back to the value from when the
				// box got focus.
				textBoxBackupLocation.Text = _strBackupLocationOnEnter;
			}
		}

		private void buttonResetRepositoryCache_Click(object sender, EventArgs e)
		{
			using (FormClearClientCacheMembers dlg = new FormClearClientCacheMembers(_gci))
			{
				dlg.ShowDialog(this);
			}
		}

		private void buttonOpenCacheFolder_Click(object sender, EventArgs e)
		{
			string strFolder = null;
			// A custom folder's text takes priority. Otherwise the folder of the repository cache
			// file is used.
			if (radioButtonCustomCacheLoc.Checked && textBoxCacheLocation.Text.Trim().Length > 0)
			{
				strFolder = textBoxCacheLocation.Text.Trim();
			}
			else if (_gci != null && _gci.ClientInstance != null && _gci.ClientInstance.TreeCache != null)
			{
				strFolder = Path.GetDirectoryName(_gci.ClientInstance.TreeCache.CacheMember_Repository_Filename);
			}
			// Opens only a folder that exists. Process.Start on a folder path opens it in the
			// shell.
			if (strFolder != null && Directory.Exists(strFolder))
			{
				System.Diagnostics.Process.Start(strFolder);
			}
		}

		#endregion

		#region External programs

		private void buttonDiffBrowse_Click(object sender, EventArgs e)
		{
			BrowseProgram(textBoxDiffCustom);
		}

		private void buttonBrowseGuiMergeExe_Click(object sender, EventArgs e)
		{
			BrowseProgram(textBox_GuiMerge_Exe);
		}

		private void buttonViewBrowser_Click(object sender, EventArgs e)
		{
			if (BrowseProgram(textBoxViewer))
			{
				// A viewer picked by browsing checks the custom radio, whose handler enables the
				// box.
				radioButtonViewerUseCustom.Checked = true;
			}
		}

		private void buttonEditorBrowse_Click(object sender, EventArgs e)
		{
			if (BrowseProgram(textBoxEditorCustom))
			{
				radioButtonEditorUseCustom.Checked = true;
			}
		}

		private void radioButtonViewerUseCustom_CheckedChanged(object sender, EventArgs e)
		{
			textBoxViewer.Enabled = buttonViewBrowser.Enabled = radioButtonViewerUseCustom.Checked;
		}

		private void radioButtonEditorUseCustom_CheckedChanged(object sender, EventArgs e)
		{
			textBoxEditorCustom.Enabled = buttonEditorBrowse.Enabled = radioButtonEditorUseCustom.Checked;
		}

		private void tvCustomExternalPrograms_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// The edit and delete buttons are enabled only while a program or one of its usage
			// lines is selected.
			btnCustomExternalProgramEdit.Enabled = btnCustomExternalProgramDelete.Enabled = SelectedCustomApp != null;
		}

		private void tvCustomExternalPrograms_DoubleClick(object sender, EventArgs e)
		{
			// A double-click opens the same edit dialog as the button.
			btnCustomExternalProgramEdit_Click(sender, e);
		}

		private void btnCustomExternalProgramAdd_Click(object sender, EventArgs e)
		{
			using (FormCustomExternalProgram dlg = new FormCustomExternalProgram(_listCustomApps))
			{
				// A program is added only when the dialog closes with OK and returns a program.
				if (dlg.ShowDialog(this) == DialogResult.OK && dlg.GetCustomExternalAppAfterClose() != null)
				{
					_listCustomApps.Add(dlg.GetCustomExternalAppAfterClose());
					FillCustomAppsTree();
				}
			}
		}

		private void btnCustomExternalProgramEdit_Click(object sender, EventArgs e)
		{
			LocalSettings.CustomExternalApp app = SelectedCustomApp;
			if (app == null)
			{
				return;
			}
			// The tab of the usage node double-clicked or selected, else whatever the dialog chooses.
			int nTab = FormCustomExternalProgram.DONT_CARE_TAB;
			// The prefix of a selected usage line picks the tab to open. A program node, or the
			// file-type line, leaves DONT_CARE_TAB.
			TreeNode node = tvCustomExternalPrograms.SelectedNode;
			if (node != null && node.Parent != null)
			{
				if (node.Text.StartsWith(CUSTOM_EXTERNALAPP_VIEWEDIT_PREFIX)) nTab = FormCustomExternalProgram.VIEW_EDIT_TAB;
				else if (node.Text.StartsWith(CUSTOM_EXTERNALAPP_DIFF_PREFIX)) nTab = FormCustomExternalProgram.DIFF_TAB;
				else if (node.Text.StartsWith(CUSTOM_EXTERNALAPP_MERGE_PREFIX)) nTab = FormCustomExternalProgram.MERGE_TAB;
			}
			// The program being edited is left out of the list handed to the dialog.
			List<LocalSettings.CustomExternalApp> others = new List<LocalSettings.CustomExternalApp>(_listCustomApps);
			others.Remove(app);
			using (FormCustomExternalProgram dlg = new FormCustomExternalProgram(app, nTab, others))
			{
				if (dlg.ShowDialog(this) == DialogResult.OK && dlg.GetCustomExternalAppAfterClose() != null)
				{
					// Replaced in place, so it keeps its position and therefore its stored number.
					_listCustomApps[_listCustomApps.IndexOf(app)] = dlg.GetCustomExternalAppAfterClose();
					FillCustomAppsTree();
				}
			}
		}

		private void btnCustomExternalProgramDelete_Click(object sender, EventArgs e)
		{
			LocalSettings.CustomExternalApp app = SelectedCustomApp;
			if (app != null && MessageBox.Show(this, string.Format("Remove the program \"{0}\"?", app.GetName()), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				// Removing a program renumbers the ones after it when SaveCustomApps runs.
				_listCustomApps.Remove(app);
				FillCustomAppsTree();
			}
		}

		#endregion

		#region Notifications

		private void chkNotifyEnableEmail_CheckedChanged(object sender, EventArgs e)
		{
			// Address, digest and HTML choices are enabled only while e-mail is on.
			txtNotifyEmailAddress.Enabled = chkNotifyEmailDigest.Enabled = chkNotifyEmailHtml.Enabled = chkNotifyEnableEmail.Checked;
			UpdateNotifyWarnings();
		}

		private void chkNotifyEnableApp_CheckedChanged(object sender, EventArgs e)
		{
			// The refresh, detail and limit numbers are enabled only while application notices are
			// on.
			numNotifyAppRefresh.Enabled = numNotifyAppDetailsThreshold.Enabled = numNotifyAppLimit.Enabled = chkNotifyEnableApp.Checked;
			UpdateNotifyWarnings();
		}

		/// <summary>The event pages warn that nothing is sent while neither e-mail nor application notices are on.</summary>
		private void UpdateNotifyWarnings()
		{
			bool bOff = !chkNotifyEnableEmail.Checked && !chkNotifyEnableApp.Checked;
			// Both event pages show the warning when both kinds of notice are off.
			lblNotifySCCWarning.Visible = lblNotifyWITWarning.Visible = bOff;
		}

		private void txtNotifyEmailAddress_TextChanged(object sender, EventArgs e)
		{
			// Marks the address as edited (SetFormData clears the mark after loading).
			txtNotifyEmailAddress.Tag = true;
		}

		private CheckBox[] SCCEventBoxes
		{
			get
			{
				// Builds a new array on every read. It is used by the check-all button and by the
				// login rule.
				return new CheckBox[] { chkNotifySCCLoginLogout, chkNotifySCCCheckoutUndo, chkNotifySCCModifyCheckin, chkNotifySCCAdd,
					chkNotifySCCDelete, chkNotifySCCUndelete, chkNotifySCCRename, chkNotifySCCMove, chkNotifySCCShare,
					chkNotifySCCBranch, chkNotifySCCPinUnpin, chkNotifySCCPropertyChange, chkNotifySCCSnapshot,
					chkNotifySCCRollback, chkNotifySCCObliterate };
			}
		}

		/// <summary>The commit boxes of the source-control events page, each with the change-set request types (VaultRequestType) it stands for.</summary>
		private Dictionary<CheckBox, int[]> SCCRequestTypeBoxes
		{
			get
			{
				// Builds a new dictionary on every read. Load and save both use it, so a box's
				// request types stay the same on both sides.
				return new Dictionary<CheckBox, int[]> {
					{ chkNotifySCCModifyCheckin, new int[] { VaultRequestType.CheckIn } },
					{ chkNotifySCCAdd, new int[] { VaultRequestType.AddFile, VaultRequestType.AddFolder } },
					{ chkNotifySCCDelete, new int[] { VaultRequestType.Delete, VaultRequestType.PurgeDelete } },
					{ chkNotifySCCUndelete, new int[] { VaultRequestType.Undelete } },
					{ chkNotifySCCRename, new int[] { VaultRequestType.Rename } },
					{ chkNotifySCCMove, new int[] { VaultRequestType.Move } },
					{ chkNotifySCCShare, new int[] { VaultRequestType.Share } },
					{ chkNotifySCCBranch, new int[] { VaultRequestType.Branch, VaultRequestType.CopyBranch, VaultRequestType.CreateFolderBranch } },
					{ chkNotifySCCPinUnpin, new int[] { VaultRequestType.Pin, VaultRequestType.Unpin } },
					{ chkNotifySCCPropertyChange, new int[] { VaultRequestType.ChangeProperty, VaultRequestType.ChangeExtProperty } },
					{ chkNotifySCCSnapshot, new int[] { VaultRequestType.Snapshot } },
					{ chkNotifySCCRollback, new int[] { VaultRequestType.Rollback } },
					{ chkNotifySCCObliterate, new int[] { VaultRequestType.Obliterate } } };
			}
		}

		private CheckBox[] WITEventBoxes
		{
			get
			{
				// Lists every work item box, including the time-log ones. Only the boxes in
				// WITEventTypeBoxes become event bits.
				return new CheckBox[] { chkNotifyWITLoginLogout, chkNotifyWITAddItem, chkNotifyWITModifyItem, chkNotifyWITDeleteItem,
					chkNotifyWITAddComment, chkNotifyWITModifyComment, chkNotifyWITDeleteComment, chkNotifyWITAddAttachment,
					chkNotifyWITModifyAttachment, chkNotifyWITDeleteAttachment, chkNotifyWITAddTimeLogEntry,
					chkNotifyWITModifyTimeLogEntry, chkNotifyWITDeleteTimeLogEntry };
			}
		}

		/// <summary>The boxes of the work-item events page that have an event, each with the event bits (VaultTriggerEventType) it stands for.</summary>
		private Dictionary<CheckBox, ulong> WITEventTypeBoxes
		{
			get
			{
				return new Dictionary<CheckBox, ulong> {
					{ chkNotifyWITLoginLogout, VaultTriggerEventType.login | VaultTriggerEventType.logout },
					{ chkNotifyWITAddItem, VaultTriggerEventType.AddWorkItem }, { chkNotifyWITModifyItem, VaultTriggerEventType.ModifyWorkItem },
					{ chkNotifyWITDeleteItem, VaultTriggerEventType.DeleteWorkItem }, { chkNotifyWITAddComment, VaultTriggerEventType.AddWorkItemComment },
					{ chkNotifyWITModifyComment, VaultTriggerEventType.ModifyWorkItemComment }, { chkNotifyWITDeleteComment, VaultTriggerEventType.DeleteWorkItemComment },
					{ chkNotifyWITAddAttachment, VaultTriggerEventType.AddWorkItemAttachment }, { chkNotifyWITModifyAttachment, VaultTriggerEventType.ModifyWorkItemAttachment },
					{ chkNotifyWITDeleteAttachment, VaultTriggerEventType.DeleteWorkItemAttachment } };
			}
		}

		/// <summary>Checks every box, or clears them all when every one is checked already.</summary>
		private static void CheckAll(CheckBox[] boxes)
		{
			// Example: with 3 of 4 boxes checked, all 4 become checked; with 4 of 4 checked, all
			// are cleared.
			bool bAll = true;
			foreach (CheckBox box in boxes)
			{
				bAll &= box.Checked;
			}
			foreach (CheckBox box in boxes)
			{
				box.Checked = !bAll;
			}
		}

		private void btnNotifySCCCheckAll_Click(object sender, EventArgs e)
		{
			CheckAll(SCCEventBoxes);
		}

		private void btnNotifyWITCheckAll_Click(object sender, EventArgs e)
		{
			CheckAll(WITEventBoxes);
		}

		/// <summary>Log in/out notices concern the whole server: the path list has no say over them.</summary>
		private void chkNotifySCCLoginLogout_CheckedChanged(object sender, EventArgs e)
		{
			_ncoNotificationOptions = (_ncoNotificationOptions != null) ? _ncoNotificationOptions : new NotificationCriteriaOptions();
			// The path list and add button are enabled by HasCheckedBesides with the login box as
			// the exception.
			lvNotifySCCPaths.Enabled = btnNotifySCCAddPath.Enabled = HasCheckedBesides(SCCEventBoxes, chkNotifySCCLoginLogout);
		}

		/// <summary>Log in/out notices concern the whole server: the project list has no say over them.</summary>
		private void chkNotifyWITLoginLogout_CheckedChanged(object sender, EventArgs e)
		{
			// The project list is enabled by the same test against the work item login box.
			tlvNotifyWITProjects.Enabled = HasCheckedBesides(WITEventBoxes, chkNotifyWITLoginLogout);
		}

		private static bool HasCheckedBesides(CheckBox[] boxes, CheckBox except)
		{
			foreach (CheckBox box in boxes)
			{
				if (box != except && box.Checked)
				{
					return true;
				}
			}
			// Reached only when no other box is checked. The result is then true only when the
			// exception box is clear; example: only login checked gives false.
			return except.Checked == false;
		}

		private void lvNotifySCCPaths_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Each column click flips the order and sorts again.
			lvNotifySCCPaths.Sorting = (lvNotifySCCPaths.Sorting == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
			lvNotifySCCPaths.Sort();
		}

		private void lvNotifySCCPaths_SelectedIndexChanged(object sender, EventArgs e)
		{
			btnNotifySCCDeletePaths.Enabled = lvNotifySCCPaths.SelectedItems.Count > 0;
		}

		private void btnNotifySCCDeletePaths_Click(object sender, EventArgs e)
		{
			// The selection is copied first, because removing items changes the selected
			// collection being walked.
			foreach (ListViewItem item in new System.Collections.ArrayList(lvNotifySCCPaths.SelectedItems))
			{
				lvNotifySCCPaths.Items.Remove(item);
			}
		}

		/// <summary>Adds a repository path ("$" or "$/...") to the watched paths, once.</summary>
		private void btnNotifySCCAddPath_Click(object sender, EventArgs e)
		{
			string strPath;
			using (FormTextInput dlg = new FormTextInput(Text, "Repository path to watch ($/...):", true))
			{
				// The input starts as "$/".
				dlg.Input = "$/";
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				// Trailing slashes are dropped. Example: "$/" becomes "$" and "$/src/" becomes
				// "$/src".
				strPath = dlg.Input.TrimEnd('/');
			}
			// Input that is empty or does not start with "$" is dropped without a message.
			if (strPath.Length == 0 || !strPath.StartsWith("$"))
			{
				return;
			}
			foreach (ListViewItem item in lvNotifySCCPaths.Items)
			{
				// A duplicate is found ignoring case, and the path is then not added.
				if (string.Compare(item.Text, strPath, true) == 0)
				{
					return;
				}
			}
			lvNotifySCCPaths.Items.Add(strPath);
		}

		private void tlvNotifyWITProjects_AfterFocusNode(object sender, NodeEventArgs e)
		{
			EnsureWITProjectChoice(e.Node);
		}

		/// <summary>A project without a choice yet shows the one its check mark stands for.</summary>
		private void EnsureWITProjectChoice(TreeListNode node)
		{
			if (node != null && node.GetValue(tlcNotifyWITProjectAssignedToMe) == null)
			{
				// A checked project with no choice gets "all items"; an unchecked one gets "no
				// items".
				node.SetValue(tlcNotifyWITProjectAssignedToMe, node.Checked ? NOTIFY_WIT_PROJECT_ALL_ITEMS : NOTIFY_WIT_PROJECT_NO_ITEMS);
			}
		}

		/// <summary>A project checked follows all its items; unchecked, none.</summary>
		private void tlvNotifyWITProjects_AfterCheckNode(object sender, NodeEventArgs e)
		{
			string strNow = Convert.ToString(e.Node.GetValue(tlcNotifyWITProjectAssignedToMe));
			// Checking fills an empty or "no items" choice with "all items" and leaves "my items"
			// as it is. Unchecking always sets "no items".
			if (e.Node.Checked && (strNow.Length == 0 || strNow == NOTIFY_WIT_PROJECT_NO_ITEMS))
			{
				e.Node.SetValue(tlcNotifyWITProjectAssignedToMe, NOTIFY_WIT_PROJECT_ALL_ITEMS);
			}
			else if (!e.Node.Checked)
			{
				e.Node.SetValue(tlcNotifyWITProjectAssignedToMe, NOTIFY_WIT_PROJECT_NO_ITEMS);
			}
		}

		private void tlvNotifyWITProjects_ShownEditor(object sender, EventArgs e)
		{
			// Fills the focused row's choice before its editor is used.
			EnsureWITProjectChoice(tlvNotifyWITProjects.FocusedNode);
		}

		/// <summary>Choosing "No items" unchecks the project; any other choice checks it.</summary>
		private void tlvNotifyWITProjects_CellValueChanged(object sender, CellValueChangedEventArgs e)
		{
			if (e.Column == tlcNotifyWITProjectAssignedToMe)
			{
				// "No items" clears the check mark; any other choice sets it.
				e.Node.Checked = Convert.ToString(e.Value) != NOTIFY_WIT_PROJECT_NO_ITEMS;
			}
		}

		#endregion

		#region Integration, network

		private void chkOnTimeEnable_CheckedChanged(object sender, EventArgs e)
		{
			// The two groups and the two buttons follow the enable box.
			groupBox12.Enabled = groupBox13.Enabled = btnOnTimeTestConnection.Enabled = btnOnTimeAdvancedSettings.Enabled = chkOnTimeEnable.Checked;
		}

		private void rbOnTimeVaultURLVaultConnection_CheckedChanged(object sender, EventArgs e)
		{
			// The URL box is disabled while the connection's URL is used.
			txtOnTimeVaultURL.Enabled = !rbOnTimeVaultURLVaultConnection.Checked;
		}

		private void rbOnTimeVaultURLSpecificURL_CheckedChanged(object sender, EventArgs e)
		{
			txtOnTimeVaultURL.Enabled = rbOnTimeVaultURLSpecificURL.Checked;
		}

		/// <summary>Asks the OnTime server URL for an answer and tells whether one came.</summary>
		private void btnOnTimeTestConnection_Click(object sender, EventArgs e)
		{
			string strURL = txtOnTimeServerURL.Text.Trim();
			// Saves the cursor in _curOrig, so FormOptions_Closed can also restore it.
			_curOrig = Cursor;
			Cursor = Cursors.WaitCursor;
			try
			{
				// Create throws for a malformed URL. The cast throws when the scheme is not HTTP,
				// for example file. Both are caught and reported below.
				System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(strURL);
				// The request waits at most 15000 ms, that is 15 seconds.
				req.Timeout = 15000;
				// Any response counts as reachable; it is disposed unread. An HTTP error status
				// throws WebException and is reported as not reached.
				using (System.Net.WebResponse resp = req.GetResponse())
				{
				}
				MessageBox.Show(this, "The OnTime server answered.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, string.Format("The OnTime server at \"{0}\" could not be reached: {1}", strURL, ex.Message), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				// Restores the cursor and clears the saved one, whether the request succeeded or
				// failed.
				Cursor = _curOrig;
				_curOrig = null;
			}
		}

		/// <summary>Edits the OnTime settings without a control of their own, one text box each.</summary>
		private void btnOnTimeAdvancedSettings_Click(object sender, EventArgs e)
		{
			using (Form dlg = new Form())
			{
				dlg.Text = "OnTime Advanced Settings";
				dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
				dlg.MinimizeBox = dlg.MaximizeBox = false;
				dlg.StartPosition = FormStartPosition.CenterParent;
				// Rows are 26 apart starting at y 10. With ten options the loop ends at y 270, so
				// the buttons sit at 276 and the client height is 310.
				TextBox[] boxes = new TextBox[ONTIME_ADVANCED_OPTIONS.Length];
				int y = 10;
				for (int i = 0; i < ONTIME_ADVANCED_OPTIONS.Length; i++, y += 26)
				{
					Label label = new Label();
					// The label drops the shared prefix; example: the timeout option reads
					// "WebServiceTimeout".
					label.Text = ONTIME_ADVANCED_OPTIONS[i].Substring("AxosoftOnTime".Length);
					label.SetBounds(10, y + 3, 160, 20);
					boxes[i] = new TextBox();
					boxes[i].SetBounds(175, y, 300, 20);
					// Get returns null for a missing key, which leaves the box empty.
					boxes[i].Text = _nvcOnTimeAdvancedOptions.Get("u:" + ONTIME_ADVANCED_OPTIONS[i]);
					dlg.Controls.Add(label);
					dlg.Controls.Add(boxes[i]);
				}
				Button ok = new Button();
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				ok.SetBounds(315, y + 6, 75, 23);
				Button cancel = new Button();
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				cancel.SetBounds(400, y + 6, 75, 23);
				dlg.Controls.Add(ok);
				dlg.Controls.Add(cancel);
				dlg.AcceptButton = ok;
				dlg.CancelButton = cancel;
				dlg.ClientSize = new System.Drawing.Size(490, y + 40);
				// Values are written back only on OK. Every value is stored trimmed, including
				// empty ones.
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					for (int i = 0; i < ONTIME_ADVANCED_OPTIONS.Length; i++)
					{
						_nvcOnTimeAdvancedOptions.Set("u:" + ONTIME_ADVANCED_OPTIONS[i], boxes[i].Text.Trim());
					}
				}
			}
		}

		private void rbUseManualProxy_CheckedChanged(object sender, EventArgs e)
		{
			// The server and port boxes are enabled only for a manual proxy.
			proxyServer.Enabled = proxyPort.Enabled = rbUseManualProxy.Checked;
		}

		/// <summary>Forgets the proxy login saved on this machine.</summary>
		private void resetProxyUser_Click(object sender, EventArgs e)
		{
			// Clears the stored proxy user, password and domain, and turns off the remember flag.
			LocalSettings.SetString("ProxyUsername", string.Empty);
			LocalSettings.SetString("ProxyPassword", string.Empty);
			LocalSettings.SetString("ProxyDomain", string.Empty);
			LocalSettings.SetBool("ProxyRemember", false);
			// The button is disabled because nothing is left to reset until the dialog opens
			// again.
			resetProxyUser.Enabled = false;
		}

		#endregion
	}
}
