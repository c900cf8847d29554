/*
 * Sets the comment-filter, sort and favorites-menu controls from resources keyed by control name,
 * wires their handlers, then resumes the paused layouts.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	public partial class HistoryFilter : FormDialogBase_Fixed
	{
		
	

		#region MenuCode
		private void InitializeComponentPart4()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HistoryFilter));
			this.panelComments.AccessibleDescription = ((string)(resources.GetObject("panelComments.AccessibleDescription")));
			this.panelComments.AccessibleName = ((string)(resources.GetObject("panelComments.AccessibleName")));
			this.panelComments.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panelComments.Anchor")));
			this.panelComments.AutoScroll = ((bool)(resources.GetObject("panelComments.AutoScroll")));
			this.panelComments.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panelComments.AutoScrollMargin")));
			this.panelComments.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panelComments.AutoScrollMinSize")));
			this.panelComments.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelComments.BackgroundImage")));
			this.panelComments.Controls.Add(this.textBoxCommentsByString);
			this.panelComments.Controls.Add(this.radioButtonCommentsByString);
			this.panelComments.Controls.Add(this.radioButtonCommentsAny);
			this.panelComments.Controls.Add(this.radioButtonCommentsNoFilter);
			this.panelComments.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panelComments.Dock")));
			this.panelComments.Enabled = ((bool)(resources.GetObject("panelComments.Enabled")));
			this.panelComments.Font = ((System.Drawing.Font)(resources.GetObject("panelComments.Font")));
			this.panelComments.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panelComments.ImeMode")));
			this.panelComments.Location = ((System.Drawing.Point)(resources.GetObject("panelComments.Location")));
			this.panelComments.Name = "panelComments";
			this.panelComments.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panelComments.RightToLeft")));
			this.panelComments.Size = ((System.Drawing.Size)(resources.GetObject("panelComments.Size")));
			this.panelComments.TabIndex = ((int)(resources.GetObject("panelComments.TabIndex")));
			this.panelComments.Text = resources.GetString("panelComments.Text");
			this.panelComments.Visible = ((bool)(resources.GetObject("panelComments.Visible")));
			// 
			// textBoxCommentsByString
			// 
			this.textBoxCommentsByString.AccessibleDescription = ((string)(resources.GetObject("textBoxCommentsByString.AccessibleDescription")));
			this.textBoxCommentsByString.AccessibleName = ((string)(resources.GetObject("textBoxCommentsByString.AccessibleName")));
			this.textBoxCommentsByString.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("textBoxCommentsByString.Anchor")));
			this.textBoxCommentsByString.AutoSize = ((bool)(resources.GetObject("textBoxCommentsByString.AutoSize")));
			this.textBoxCommentsByString.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("textBoxCommentsByString.BackgroundImage")));
			this.textBoxCommentsByString.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("textBoxCommentsByString.Dock")));
			this.textBoxCommentsByString.Enabled = ((bool)(resources.GetObject("textBoxCommentsByString.Enabled")));
			this.textBoxCommentsByString.Font = ((System.Drawing.Font)(resources.GetObject("textBoxCommentsByString.Font")));
			this.textBoxCommentsByString.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("textBoxCommentsByString.ImeMode")));
			this.textBoxCommentsByString.Location = ((System.Drawing.Point)(resources.GetObject("textBoxCommentsByString.Location")));
			this.textBoxCommentsByString.MaxLength = ((int)(resources.GetObject("textBoxCommentsByString.MaxLength")));
			this.textBoxCommentsByString.Multiline = ((bool)(resources.GetObject("textBoxCommentsByString.Multiline")));
			this.textBoxCommentsByString.Name = "textBoxCommentsByString";
			this.textBoxCommentsByString.PasswordChar = ((char)(resources.GetObject("textBoxCommentsByString.PasswordChar")));
			this.textBoxCommentsByString.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("textBoxCommentsByString.RightToLeft")));
			this.textBoxCommentsByString.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("textBoxCommentsByString.ScrollBars")));
			this.textBoxCommentsByString.Size = ((System.Drawing.Size)(resources.GetObject("textBoxCommentsByString.Size")));
			this.textBoxCommentsByString.TabIndex = ((int)(resources.GetObject("textBoxCommentsByString.TabIndex")));
			this.textBoxCommentsByString.Text = resources.GetString("textBoxCommentsByString.Text");
			this.textBoxCommentsByString.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("textBoxCommentsByString.TextAlign")));
			this.textBoxCommentsByString.Visible = ((bool)(resources.GetObject("textBoxCommentsByString.Visible")));
			this.textBoxCommentsByString.WordWrap = ((bool)(resources.GetObject("textBoxCommentsByString.WordWrap")));
			// 
			// radioButtonCommentsByString
			// 
			this.radioButtonCommentsByString.AccessibleDescription = ((string)(resources.GetObject("radioButtonCommentsByString.AccessibleDescription")));
			this.radioButtonCommentsByString.AccessibleName = ((string)(resources.GetObject("radioButtonCommentsByString.AccessibleName")));
			this.radioButtonCommentsByString.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioButtonCommentsByString.Anchor")));
			this.radioButtonCommentsByString.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioButtonCommentsByString.Appearance")));
			this.radioButtonCommentsByString.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioButtonCommentsByString.BackgroundImage")));
			this.radioButtonCommentsByString.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonCommentsByString.CheckAlign")));
			this.radioButtonCommentsByString.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioButtonCommentsByString.Dock")));
			this.radioButtonCommentsByString.Enabled = ((bool)(resources.GetObject("radioButtonCommentsByString.Enabled")));
			this.radioButtonCommentsByString.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioButtonCommentsByString.FlatStyle")));
			this.radioButtonCommentsByString.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonCommentsByString.Font")));
			this.radioButtonCommentsByString.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonCommentsByString.Image")));
			this.radioButtonCommentsByString.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonCommentsByString.ImageAlign")));
			this.radioButtonCommentsByString.ImageIndex = ((int)(resources.GetObject("radioButtonCommentsByString.ImageIndex")));
			this.radioButtonCommentsByString.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioButtonCommentsByString.ImeMode")));
			this.radioButtonCommentsByString.Location = ((System.Drawing.Point)(resources.GetObject("radioButtonCommentsByString.Location")));
			this.radioButtonCommentsByString.Name = "radioButtonCommentsByString";
			this.radioButtonCommentsByString.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioButtonCommentsByString.RightToLeft")));
			this.radioButtonCommentsByString.Size = ((System.Drawing.Size)(resources.GetObject("radioButtonCommentsByString.Size")));
			this.radioButtonCommentsByString.TabIndex = ((int)(resources.GetObject("radioButtonCommentsByString.TabIndex")));
			this.radioButtonCommentsByString.Text = resources.GetString("radioButtonCommentsByString.Text");
			this.radioButtonCommentsByString.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonCommentsByString.TextAlign")));
			this.radioButtonCommentsByString.Visible = ((bool)(resources.GetObject("radioButtonCommentsByString.Visible")));
			this.radioButtonCommentsByString.CheckedChanged += new System.EventHandler(this.radioButtonCommentsByString_CheckedChanged);
			// 
			// radioButtonCommentsAny
			// 
			this.radioButtonCommentsAny.AccessibleDescription = ((string)(resources.GetObject("radioButtonCommentsAny.AccessibleDescription")));
			this.radioButtonCommentsAny.AccessibleName = ((string)(resources.GetObject("radioButtonCommentsAny.AccessibleName")));
			this.radioButtonCommentsAny.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioButtonCommentsAny.Anchor")));
			this.radioButtonCommentsAny.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioButtonCommentsAny.Appearance")));
			this.radioButtonCommentsAny.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioButtonCommentsAny.BackgroundImage")));
			this.radioButtonCommentsAny.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonCommentsAny.CheckAlign")));
			this.radioButtonCommentsAny.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioButtonCommentsAny.Dock")));
			this.radioButtonCommentsAny.Enabled = ((bool)(resources.GetObject("radioButtonCommentsAny.Enabled")));
			this.radioButtonCommentsAny.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioButtonCommentsAny.FlatStyle")));
			this.radioButtonCommentsAny.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonCommentsAny.Font")));
			this.radioButtonCommentsAny.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonCommentsAny.Image")));
			this.radioButtonCommentsAny.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonCommentsAny.ImageAlign")));
			this.radioButtonCommentsAny.ImageIndex = ((int)(resources.GetObject("radioButtonCommentsAny.ImageIndex")));
			this.radioButtonCommentsAny.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioButtonCommentsAny.ImeMode")));
			this.radioButtonCommentsAny.Location = ((System.Drawing.Point)(resources.GetObject("radioButtonCommentsAny.Location")));
			this.radioButtonCommentsAny.Name = "radioButtonCommentsAny";
			this.radioButtonCommentsAny.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioButtonCommentsAny.RightToLeft")));
			this.radioButtonCommentsAny.Size = ((System.Drawing.Size)(resources.GetObject("radioButtonCommentsAny.Size")));
			this.radioButtonCommentsAny.TabIndex = ((int)(resources.GetObject("radioButtonCommentsAny.TabIndex")));
			this.radioButtonCommentsAny.Text = resources.GetString("radioButtonCommentsAny.Text");
			this.radioButtonCommentsAny.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonCommentsAny.TextAlign")));
			this.radioButtonCommentsAny.Visible = ((bool)(resources.GetObject("radioButtonCommentsAny.Visible")));
			// 
			// radioButtonCommentsNoFilter
			// 
			this.radioButtonCommentsNoFilter.AccessibleDescription = ((string)(resources.GetObject("radioButtonCommentsNoFilter.AccessibleDescription")));
			this.radioButtonCommentsNoFilter.AccessibleName = ((string)(resources.GetObject("radioButtonCommentsNoFilter.AccessibleName")));
			this.radioButtonCommentsNoFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioButtonCommentsNoFilter.Anchor")));
			this.radioButtonCommentsNoFilter.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioButtonCommentsNoFilter.Appearance")));
			this.radioButtonCommentsNoFilter.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioButtonCommentsNoFilter.BackgroundImage")));
			this.radioButtonCommentsNoFilter.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonCommentsNoFilter.CheckAlign")));
			this.radioButtonCommentsNoFilter.Checked = true;
			this.radioButtonCommentsNoFilter.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioButtonCommentsNoFilter.Dock")));
			this.radioButtonCommentsNoFilter.Enabled = ((bool)(resources.GetObject("radioButtonCommentsNoFilter.Enabled")));
			this.radioButtonCommentsNoFilter.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioButtonCommentsNoFilter.FlatStyle")));
			this.radioButtonCommentsNoFilter.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonCommentsNoFilter.Font")));
			this.radioButtonCommentsNoFilter.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonCommentsNoFilter.Image")));
			this.radioButtonCommentsNoFilter.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonCommentsNoFilter.ImageAlign")));
			this.radioButtonCommentsNoFilter.ImageIndex = ((int)(resources.GetObject("radioButtonCommentsNoFilter.ImageIndex")));
			this.radioButtonCommentsNoFilter.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioButtonCommentsNoFilter.ImeMode")));
			this.radioButtonCommentsNoFilter.Location = ((System.Drawing.Point)(resources.GetObject("radioButtonCommentsNoFilter.Location")));
			this.radioButtonCommentsNoFilter.Name = "radioButtonCommentsNoFilter";
			this.radioButtonCommentsNoFilter.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioButtonCommentsNoFilter.RightToLeft")));
			this.radioButtonCommentsNoFilter.Size = ((System.Drawing.Size)(resources.GetObject("radioButtonCommentsNoFilter.Size")));
			this.radioButtonCommentsNoFilter.TabIndex = ((int)(resources.GetObject("radioButtonCommentsNoFilter.TabIndex")));
			this.radioButtonCommentsNoFilter.TabStop = true;
			this.radioButtonCommentsNoFilter.Text = resources.GetString("radioButtonCommentsNoFilter.Text");
			this.radioButtonCommentsNoFilter.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonCommentsNoFilter.TextAlign")));
			this.radioButtonCommentsNoFilter.Visible = ((bool)(resources.GetObject("radioButtonCommentsNoFilter.Visible")));
			// 
			// tabSort
			// 
			this.tabSort.AccessibleDescription = ((string)(resources.GetObject("tabSort.AccessibleDescription")));
			this.tabSort.AccessibleName = ((string)(resources.GetObject("tabSort.AccessibleName")));
			this.tabSort.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tabSort.Anchor")));
			this.tabSort.AutoScroll = ((bool)(resources.GetObject("tabSort.AutoScroll")));
			this.tabSort.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("tabSort.AutoScrollMargin")));
			this.tabSort.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("tabSort.AutoScrollMinSize")));
			this.tabSort.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabSort.BackgroundImage")));
			this.tabSort.Controls.Add(this.panelSort);
			this.tabSort.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tabSort.Dock")));
			this.tabSort.Enabled = ((bool)(resources.GetObject("tabSort.Enabled")));
			this.tabSort.Font = ((System.Drawing.Font)(resources.GetObject("tabSort.Font")));
			this.tabSort.ImageIndex = ((int)(resources.GetObject("tabSort.ImageIndex")));
			this.tabSort.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tabSort.ImeMode")));
			this.tabSort.Location = ((System.Drawing.Point)(resources.GetObject("tabSort.Location")));
			this.tabSort.Name = "tabSort";
			this.tabSort.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tabSort.RightToLeft")));
			this.tabSort.Size = ((System.Drawing.Size)(resources.GetObject("tabSort.Size")));
			this.tabSort.TabIndex = ((int)(resources.GetObject("tabSort.TabIndex")));
			this.tabSort.Text = resources.GetString("tabSort.Text");
			this.tabSort.ToolTipText = resources.GetString("tabSort.ToolTipText");
			this.tabSort.Visible = ((bool)(resources.GetObject("tabSort.Visible")));
			// 
			// panelSort
			// 
			this.panelSort.AccessibleDescription = ((string)(resources.GetObject("panelSort.AccessibleDescription")));
			this.panelSort.AccessibleName = ((string)(resources.GetObject("panelSort.AccessibleName")));
			this.panelSort.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panelSort.Anchor")));
			this.panelSort.AutoScroll = ((bool)(resources.GetObject("panelSort.AutoScroll")));
			this.panelSort.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panelSort.AutoScrollMargin")));
			this.panelSort.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panelSort.AutoScrollMinSize")));
			this.panelSort.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelSort.BackgroundImage")));
			this.panelSort.Controls.Add(this.groupBox3);
			this.panelSort.Controls.Add(this.groupBox2);
			this.panelSort.Controls.Add(this.groupBox4);
			this.panelSort.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panelSort.Dock")));
			this.panelSort.Enabled = ((bool)(resources.GetObject("panelSort.Enabled")));
			this.panelSort.Font = ((System.Drawing.Font)(resources.GetObject("panelSort.Font")));
			this.panelSort.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panelSort.ImeMode")));
			this.panelSort.Location = ((System.Drawing.Point)(resources.GetObject("panelSort.Location")));
			this.panelSort.Name = "panelSort";
			this.panelSort.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panelSort.RightToLeft")));
			this.panelSort.Size = ((System.Drawing.Size)(resources.GetObject("panelSort.Size")));
			this.panelSort.TabIndex = ((int)(resources.GetObject("panelSort.TabIndex")));
			this.panelSort.Text = resources.GetString("panelSort.Text");
			this.panelSort.Visible = ((bool)(resources.GetObject("panelSort.Visible")));
			// 
			// groupBox3
			// 
			this.groupBox3.AccessibleDescription = ((string)(resources.GetObject("groupBox3.AccessibleDescription")));
			this.groupBox3.AccessibleName = ((string)(resources.GetObject("groupBox3.AccessibleName")));
			this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBox3.Anchor")));
			this.groupBox3.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBox3.BackgroundImage")));
			this.groupBox3.Controls.Add(this.radioButtonSort2Ascending);
			this.groupBox3.Controls.Add(this.comboBoxSort2Field);
			this.groupBox3.Controls.Add(this.radioButtonSort2Descending);
			this.groupBox3.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBox3.Dock")));
			this.groupBox3.Enabled = ((bool)(resources.GetObject("groupBox3.Enabled")));
			this.groupBox3.Font = ((System.Drawing.Font)(resources.GetObject("groupBox3.Font")));
			this.groupBox3.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBox3.ImeMode")));
			this.groupBox3.Location = ((System.Drawing.Point)(resources.GetObject("groupBox3.Location")));
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBox3.RightToLeft")));
			this.groupBox3.Size = ((System.Drawing.Size)(resources.GetObject("groupBox3.Size")));
			this.groupBox3.TabIndex = ((int)(resources.GetObject("groupBox3.TabIndex")));
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = resources.GetString("groupBox3.Text");
			this.groupBox3.Visible = ((bool)(resources.GetObject("groupBox3.Visible")));
			// 
			// radioButtonSort2Ascending
			// 
			this.radioButtonSort2Ascending.AccessibleDescription = ((string)(resources.GetObject("radioButtonSort2Ascending.AccessibleDescription")));
			this.radioButtonSort2Ascending.AccessibleName = ((string)(resources.GetObject("radioButtonSort2Ascending.AccessibleName")));
			this.radioButtonSort2Ascending.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioButtonSort2Ascending.Anchor")));
			this.radioButtonSort2Ascending.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioButtonSort2Ascending.Appearance")));
			this.radioButtonSort2Ascending.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioButtonSort2Ascending.BackgroundImage")));
			this.radioButtonSort2Ascending.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort2Ascending.CheckAlign")));
			this.radioButtonSort2Ascending.Checked = true;
			this.radioButtonSort2Ascending.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioButtonSort2Ascending.Dock")));
			this.radioButtonSort2Ascending.Enabled = ((bool)(resources.GetObject("radioButtonSort2Ascending.Enabled")));
			this.radioButtonSort2Ascending.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioButtonSort2Ascending.FlatStyle")));
			this.radioButtonSort2Ascending.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonSort2Ascending.Font")));
			this.radioButtonSort2Ascending.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonSort2Ascending.Image")));
			this.radioButtonSort2Ascending.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort2Ascending.ImageAlign")));
			this.radioButtonSort2Ascending.ImageIndex = ((int)(resources.GetObject("radioButtonSort2Ascending.ImageIndex")));
			this.radioButtonSort2Ascending.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioButtonSort2Ascending.ImeMode")));
			this.radioButtonSort2Ascending.Location = ((System.Drawing.Point)(resources.GetObject("radioButtonSort2Ascending.Location")));
			this.radioButtonSort2Ascending.Name = "radioButtonSort2Ascending";
			this.radioButtonSort2Ascending.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioButtonSort2Ascending.RightToLeft")));
			this.radioButtonSort2Ascending.Size = ((System.Drawing.Size)(resources.GetObject("radioButtonSort2Ascending.Size")));
			this.radioButtonSort2Ascending.TabIndex = ((int)(resources.GetObject("radioButtonSort2Ascending.TabIndex")));
			this.radioButtonSort2Ascending.TabStop = true;
			this.radioButtonSort2Ascending.Text = resources.GetString("radioButtonSort2Ascending.Text");
			this.radioButtonSort2Ascending.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort2Ascending.TextAlign")));
			this.radioButtonSort2Ascending.Visible = ((bool)(resources.GetObject("radioButtonSort2Ascending.Visible")));
			// 
			// comboBoxSort2Field
			// 
			this.comboBoxSort2Field.AccessibleDescription = ((string)(resources.GetObject("comboBoxSort2Field.AccessibleDescription")));
			this.comboBoxSort2Field.AccessibleName = ((string)(resources.GetObject("comboBoxSort2Field.AccessibleName")));
			this.comboBoxSort2Field.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("comboBoxSort2Field.Anchor")));
			this.comboBoxSort2Field.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("comboBoxSort2Field.BackgroundImage")));
			this.comboBoxSort2Field.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("comboBoxSort2Field.Dock")));
			this.comboBoxSort2Field.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSort2Field.Enabled = ((bool)(resources.GetObject("comboBoxSort2Field.Enabled")));
			this.comboBoxSort2Field.Font = ((System.Drawing.Font)(resources.GetObject("comboBoxSort2Field.Font")));
			this.comboBoxSort2Field.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("comboBoxSort2Field.ImeMode")));
			this.comboBoxSort2Field.IntegralHeight = ((bool)(resources.GetObject("comboBoxSort2Field.IntegralHeight")));
			this.comboBoxSort2Field.ItemHeight = ((int)(resources.GetObject("comboBoxSort2Field.ItemHeight")));
			this.comboBoxSort2Field.Location = ((System.Drawing.Point)(resources.GetObject("comboBoxSort2Field.Location")));
			this.comboBoxSort2Field.MaxDropDownItems = ((int)(resources.GetObject("comboBoxSort2Field.MaxDropDownItems")));
			this.comboBoxSort2Field.MaxLength = ((int)(resources.GetObject("comboBoxSort2Field.MaxLength")));
			this.comboBoxSort2Field.Name = "comboBoxSort2Field";
			this.comboBoxSort2Field.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("comboBoxSort2Field.RightToLeft")));
			this.comboBoxSort2Field.Size = ((System.Drawing.Size)(resources.GetObject("comboBoxSort2Field.Size")));
			this.comboBoxSort2Field.TabIndex = ((int)(resources.GetObject("comboBoxSort2Field.TabIndex")));
			this.comboBoxSort2Field.Text = resources.GetString("comboBoxSort2Field.Text");
			this.comboBoxSort2Field.Visible = ((bool)(resources.GetObject("comboBoxSort2Field.Visible")));
			this.comboBoxSort2Field.SelectedIndexChanged += new System.EventHandler(this.comboBoxSort2Field_SelectedIndexChanged);
			// 
			// radioButtonSort2Descending
			// 
			this.radioButtonSort2Descending.AccessibleDescription = ((string)(resources.GetObject("radioButtonSort2Descending.AccessibleDescription")));
			this.radioButtonSort2Descending.AccessibleName = ((string)(resources.GetObject("radioButtonSort2Descending.AccessibleName")));
			this.radioButtonSort2Descending.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioButtonSort2Descending.Anchor")));
			this.radioButtonSort2Descending.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioButtonSort2Descending.Appearance")));
			this.radioButtonSort2Descending.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioButtonSort2Descending.BackgroundImage")));
			this.radioButtonSort2Descending.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort2Descending.CheckAlign")));
			this.radioButtonSort2Descending.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioButtonSort2Descending.Dock")));
			this.radioButtonSort2Descending.Enabled = ((bool)(resources.GetObject("radioButtonSort2Descending.Enabled")));
			this.radioButtonSort2Descending.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioButtonSort2Descending.FlatStyle")));
			this.radioButtonSort2Descending.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonSort2Descending.Font")));
			this.radioButtonSort2Descending.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonSort2Descending.Image")));
			this.radioButtonSort2Descending.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort2Descending.ImageAlign")));
			this.radioButtonSort2Descending.ImageIndex = ((int)(resources.GetObject("radioButtonSort2Descending.ImageIndex")));
			this.radioButtonSort2Descending.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioButtonSort2Descending.ImeMode")));
			this.radioButtonSort2Descending.Location = ((System.Drawing.Point)(resources.GetObject("radioButtonSort2Descending.Location")));
			this.radioButtonSort2Descending.Name = "radioButtonSort2Descending";
			this.radioButtonSort2Descending.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioButtonSort2Descending.RightToLeft")));
			this.radioButtonSort2Descending.Size = ((System.Drawing.Size)(resources.GetObject("radioButtonSort2Descending.Size")));
			this.radioButtonSort2Descending.TabIndex = ((int)(resources.GetObject("radioButtonSort2Descending.TabIndex")));
			this.radioButtonSort2Descending.Text = resources.GetString("radioButtonSort2Descending.Text");
			this.radioButtonSort2Descending.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort2Descending.TextAlign")));
			this.radioButtonSort2Descending.Visible = ((bool)(resources.GetObject("radioButtonSort2Descending.Visible")));
			// 
			// groupBox2
			// 
			this.groupBox2.AccessibleDescription = ((string)(resources.GetObject("groupBox2.AccessibleDescription")));
			this.groupBox2.AccessibleName = ((string)(resources.GetObject("groupBox2.AccessibleName")));
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBox2.Anchor")));
			this.groupBox2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBox2.BackgroundImage")));
			this.groupBox2.Controls.Add(this.radioButtonSort1Ascending);
			this.groupBox2.Controls.Add(this.comboBoxSort1Field);
			this.groupBox2.Controls.Add(this.radioButtonSort1Descending);
			this.groupBox2.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBox2.Dock")));
			this.groupBox2.Enabled = ((bool)(resources.GetObject("groupBox2.Enabled")));
			this.groupBox2.Font = ((System.Drawing.Font)(resources.GetObject("groupBox2.Font")));
			this.groupBox2.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBox2.ImeMode")));
			this.groupBox2.Location = ((System.Drawing.Point)(resources.GetObject("groupBox2.Location")));
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBox2.RightToLeft")));
			this.groupBox2.Size = ((System.Drawing.Size)(resources.GetObject("groupBox2.Size")));
			this.groupBox2.TabIndex = ((int)(resources.GetObject("groupBox2.TabIndex")));
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = resources.GetString("groupBox2.Text");
			this.groupBox2.Visible = ((bool)(resources.GetObject("groupBox2.Visible")));
			// 
			// radioButtonSort1Ascending
			// 
			this.radioButtonSort1Ascending.AccessibleDescription = ((string)(resources.GetObject("radioButtonSort1Ascending.AccessibleDescription")));
			this.radioButtonSort1Ascending.AccessibleName = ((string)(resources.GetObject("radioButtonSort1Ascending.AccessibleName")));
			this.radioButtonSort1Ascending.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioButtonSort1Ascending.Anchor")));
			this.radioButtonSort1Ascending.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioButtonSort1Ascending.Appearance")));
			this.radioButtonSort1Ascending.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioButtonSort1Ascending.BackgroundImage")));
			this.radioButtonSort1Ascending.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort1Ascending.CheckAlign")));
			this.radioButtonSort1Ascending.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioButtonSort1Ascending.Dock")));
			this.radioButtonSort1Ascending.Enabled = ((bool)(resources.GetObject("radioButtonSort1Ascending.Enabled")));
			this.radioButtonSort1Ascending.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioButtonSort1Ascending.FlatStyle")));
			this.radioButtonSort1Ascending.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonSort1Ascending.Font")));
			this.radioButtonSort1Ascending.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonSort1Ascending.Image")));
			this.radioButtonSort1Ascending.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort1Ascending.ImageAlign")));
			this.radioButtonSort1Ascending.ImageIndex = ((int)(resources.GetObject("radioButtonSort1Ascending.ImageIndex")));
			this.radioButtonSort1Ascending.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioButtonSort1Ascending.ImeMode")));
			this.radioButtonSort1Ascending.Location = ((System.Drawing.Point)(resources.GetObject("radioButtonSort1Ascending.Location")));
			this.radioButtonSort1Ascending.Name = "radioButtonSort1Ascending";
			this.radioButtonSort1Ascending.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioButtonSort1Ascending.RightToLeft")));
			this.radioButtonSort1Ascending.Size = ((System.Drawing.Size)(resources.GetObject("radioButtonSort1Ascending.Size")));
			this.radioButtonSort1Ascending.TabIndex = ((int)(resources.GetObject("radioButtonSort1Ascending.TabIndex")));
			this.radioButtonSort1Ascending.Text = resources.GetString("radioButtonSort1Ascending.Text");
			this.radioButtonSort1Ascending.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort1Ascending.TextAlign")));
			this.radioButtonSort1Ascending.Visible = ((bool)(resources.GetObject("radioButtonSort1Ascending.Visible")));
			// 
			// comboBoxSort1Field
			// 
			this.comboBoxSort1Field.AccessibleDescription = ((string)(resources.GetObject("comboBoxSort1Field.AccessibleDescription")));
			this.comboBoxSort1Field.AccessibleName = ((string)(resources.GetObject("comboBoxSort1Field.AccessibleName")));
			this.comboBoxSort1Field.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("comboBoxSort1Field.Anchor")));
			this.comboBoxSort1Field.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("comboBoxSort1Field.BackgroundImage")));
			this.comboBoxSort1Field.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("comboBoxSort1Field.Dock")));
			this.comboBoxSort1Field.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSort1Field.Enabled = ((bool)(resources.GetObject("comboBoxSort1Field.Enabled")));
			this.comboBoxSort1Field.Font = ((System.Drawing.Font)(resources.GetObject("comboBoxSort1Field.Font")));
			this.comboBoxSort1Field.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("comboBoxSort1Field.ImeMode")));
			this.comboBoxSort1Field.IntegralHeight = ((bool)(resources.GetObject("comboBoxSort1Field.IntegralHeight")));
			this.comboBoxSort1Field.ItemHeight = ((int)(resources.GetObject("comboBoxSort1Field.ItemHeight")));
			this.comboBoxSort1Field.Location = ((System.Drawing.Point)(resources.GetObject("comboBoxSort1Field.Location")));
			this.comboBoxSort1Field.MaxDropDownItems = ((int)(resources.GetObject("comboBoxSort1Field.MaxDropDownItems")));
			this.comboBoxSort1Field.MaxLength = ((int)(resources.GetObject("comboBoxSort1Field.MaxLength")));
			this.comboBoxSort1Field.Name = "comboBoxSort1Field";
			this.comboBoxSort1Field.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("comboBoxSort1Field.RightToLeft")));
			this.comboBoxSort1Field.Size = ((System.Drawing.Size)(resources.GetObject("comboBoxSort1Field.Size")));
			this.comboBoxSort1Field.TabIndex = ((int)(resources.GetObject("comboBoxSort1Field.TabIndex")));
			this.comboBoxSort1Field.Text = resources.GetString("comboBoxSort1Field.Text");
			this.comboBoxSort1Field.Visible = ((bool)(resources.GetObject("comboBoxSort1Field.Visible")));
			this.comboBoxSort1Field.SelectedIndexChanged += new System.EventHandler(this.comboBoxSort1Field_SelectedIndexChanged);
			// 
			// radioButtonSort1Descending
			// 
			this.radioButtonSort1Descending.AccessibleDescription = ((string)(resources.GetObject("radioButtonSort1Descending.AccessibleDescription")));
			this.radioButtonSort1Descending.AccessibleName = ((string)(resources.GetObject("radioButtonSort1Descending.AccessibleName")));
			this.radioButtonSort1Descending.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioButtonSort1Descending.Anchor")));
			this.radioButtonSort1Descending.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioButtonSort1Descending.Appearance")));
			this.radioButtonSort1Descending.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioButtonSort1Descending.BackgroundImage")));
			this.radioButtonSort1Descending.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort1Descending.CheckAlign")));
			this.radioButtonSort1Descending.Checked = true;
			this.radioButtonSort1Descending.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioButtonSort1Descending.Dock")));
			this.radioButtonSort1Descending.Enabled = ((bool)(resources.GetObject("radioButtonSort1Descending.Enabled")));
			this.radioButtonSort1Descending.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioButtonSort1Descending.FlatStyle")));
			this.radioButtonSort1Descending.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonSort1Descending.Font")));
			this.radioButtonSort1Descending.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonSort1Descending.Image")));
			this.radioButtonSort1Descending.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort1Descending.ImageAlign")));
			this.radioButtonSort1Descending.ImageIndex = ((int)(resources.GetObject("radioButtonSort1Descending.ImageIndex")));
			this.radioButtonSort1Descending.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioButtonSort1Descending.ImeMode")));
			this.radioButtonSort1Descending.Location = ((System.Drawing.Point)(resources.GetObject("radioButtonSort1Descending.Location")));
			this.radioButtonSort1Descending.Name = "radioButtonSort1Descending";
			this.radioButtonSort1Descending.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioButtonSort1Descending.RightToLeft")));
			this.radioButtonSort1Descending.Size = ((System.Drawing.Size)(resources.GetObject("radioButtonSort1Descending.Size")));
			this.radioButtonSort1Descending.TabIndex = ((int)(resources.GetObject("radioButtonSort1Descending.TabIndex")));
			this.radioButtonSort1Descending.TabStop = true;
			this.radioButtonSort1Descending.Text = resources.GetString("radioButtonSort1Descending.Text");
			this.radioButtonSort1Descending.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort1Descending.TextAlign")));
			this.radioButtonSort1Descending.Visible = ((bool)(resources.GetObject("radioButtonSort1Descending.Visible")));
			// 
			// groupBox4
			// 
			this.groupBox4.AccessibleDescription = ((string)(resources.GetObject("groupBox4.AccessibleDescription")));
			this.groupBox4.AccessibleName = ((string)(resources.GetObject("groupBox4.AccessibleName")));
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBox4.Anchor")));
			this.groupBox4.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBox4.BackgroundImage")));
			this.groupBox4.Controls.Add(this.radioButtonSort3Ascending);
			this.groupBox4.Controls.Add(this.comboBoxSort3Field);
			this.groupBox4.Controls.Add(this.radioButtonSort3Descending);
			this.groupBox4.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBox4.Dock")));
			this.groupBox4.Enabled = ((bool)(resources.GetObject("groupBox4.Enabled")));
			this.groupBox4.Font = ((System.Drawing.Font)(resources.GetObject("groupBox4.Font")));
			this.groupBox4.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBox4.ImeMode")));
			this.groupBox4.Location = ((System.Drawing.Point)(resources.GetObject("groupBox4.Location")));
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBox4.RightToLeft")));
			this.groupBox4.Size = ((System.Drawing.Size)(resources.GetObject("groupBox4.Size")));
			this.groupBox4.TabIndex = ((int)(resources.GetObject("groupBox4.TabIndex")));
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = resources.GetString("groupBox4.Text");
			this.groupBox4.Visible = ((bool)(resources.GetObject("groupBox4.Visible")));
			// 
			// radioButtonSort3Ascending
			// 
			this.radioButtonSort3Ascending.AccessibleDescription = ((string)(resources.GetObject("radioButtonSort3Ascending.AccessibleDescription")));
			this.radioButtonSort3Ascending.AccessibleName = ((string)(resources.GetObject("radioButtonSort3Ascending.AccessibleName")));
			this.radioButtonSort3Ascending.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioButtonSort3Ascending.Anchor")));
			this.radioButtonSort3Ascending.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioButtonSort3Ascending.Appearance")));
			this.radioButtonSort3Ascending.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioButtonSort3Ascending.BackgroundImage")));
			this.radioButtonSort3Ascending.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort3Ascending.CheckAlign")));
			this.radioButtonSort3Ascending.Checked = true;
			this.radioButtonSort3Ascending.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioButtonSort3Ascending.Dock")));
			this.radioButtonSort3Ascending.Enabled = ((bool)(resources.GetObject("radioButtonSort3Ascending.Enabled")));
			this.radioButtonSort3Ascending.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioButtonSort3Ascending.FlatStyle")));
			this.radioButtonSort3Ascending.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonSort3Ascending.Font")));
			this.radioButtonSort3Ascending.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonSort3Ascending.Image")));
			this.radioButtonSort3Ascending.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort3Ascending.ImageAlign")));
			this.radioButtonSort3Ascending.ImageIndex = ((int)(resources.GetObject("radioButtonSort3Ascending.ImageIndex")));
			this.radioButtonSort3Ascending.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioButtonSort3Ascending.ImeMode")));
			this.radioButtonSort3Ascending.Location = ((System.Drawing.Point)(resources.GetObject("radioButtonSort3Ascending.Location")));
			this.radioButtonSort3Ascending.Name = "radioButtonSort3Ascending";
			this.radioButtonSort3Ascending.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioButtonSort3Ascending.RightToLeft")));
			this.radioButtonSort3Ascending.Size = ((System.Drawing.Size)(resources.GetObject("radioButtonSort3Ascending.Size")));
			this.radioButtonSort3Ascending.TabIndex = ((int)(resources.GetObject("radioButtonSort3Ascending.TabIndex")));
			this.radioButtonSort3Ascending.TabStop = true;
			this.radioButtonSort3Ascending.Text = resources.GetString("radioButtonSort3Ascending.Text");
			this.radioButtonSort3Ascending.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort3Ascending.TextAlign")));
			this.radioButtonSort3Ascending.Visible = ((bool)(resources.GetObject("radioButtonSort3Ascending.Visible")));
			// 
			// comboBoxSort3Field
			// 
			this.comboBoxSort3Field.AccessibleDescription = ((string)(resources.GetObject("comboBoxSort3Field.AccessibleDescription")));
			this.comboBoxSort3Field.AccessibleName = ((string)(resources.GetObject("comboBoxSort3Field.AccessibleName")));
			this.comboBoxSort3Field.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("comboBoxSort3Field.Anchor")));
			this.comboBoxSort3Field.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("comboBoxSort3Field.BackgroundImage")));
			this.comboBoxSort3Field.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("comboBoxSort3Field.Dock")));
			this.comboBoxSort3Field.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSort3Field.Enabled = ((bool)(resources.GetObject("comboBoxSort3Field.Enabled")));
			this.comboBoxSort3Field.Font = ((System.Drawing.Font)(resources.GetObject("comboBoxSort3Field.Font")));
			this.comboBoxSort3Field.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("comboBoxSort3Field.ImeMode")));
			this.comboBoxSort3Field.IntegralHeight = ((bool)(resources.GetObject("comboBoxSort3Field.IntegralHeight")));
			this.comboBoxSort3Field.ItemHeight = ((int)(resources.GetObject("comboBoxSort3Field.ItemHeight")));
			this.comboBoxSort3Field.Location = ((System.Drawing.Point)(resources.GetObject("comboBoxSort3Field.Location")));
			this.comboBoxSort3Field.MaxDropDownItems = ((int)(resources.GetObject("comboBoxSort3Field.MaxDropDownItems")));
			this.comboBoxSort3Field.MaxLength = ((int)(resources.GetObject("comboBoxSort3Field.MaxLength")));
			this.comboBoxSort3Field.Name = "comboBoxSort3Field";
			this.comboBoxSort3Field.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("comboBoxSort3Field.RightToLeft")));
			this.comboBoxSort3Field.Size = ((System.Drawing.Size)(resources.GetObject("comboBoxSort3Field.Size")));
			this.comboBoxSort3Field.TabIndex = ((int)(resources.GetObject("comboBoxSort3Field.TabIndex")));
			this.comboBoxSort3Field.Text = resources.GetString("comboBoxSort3Field.Text");
			this.comboBoxSort3Field.Visible = ((bool)(resources.GetObject("comboBoxSort3Field.Visible")));
			// 
			// radioButtonSort3Descending
			// 
			this.radioButtonSort3Descending.AccessibleDescription = ((string)(resources.GetObject("radioButtonSort3Descending.AccessibleDescription")));
			this.radioButtonSort3Descending.AccessibleName = ((string)(resources.GetObject("radioButtonSort3Descending.AccessibleName")));
			this.radioButtonSort3Descending.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioButtonSort3Descending.Anchor")));
			this.radioButtonSort3Descending.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioButtonSort3Descending.Appearance")));
			this.radioButtonSort3Descending.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioButtonSort3Descending.BackgroundImage")));
			this.radioButtonSort3Descending.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort3Descending.CheckAlign")));
			this.radioButtonSort3Descending.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioButtonSort3Descending.Dock")));
			this.radioButtonSort3Descending.Enabled = ((bool)(resources.GetObject("radioButtonSort3Descending.Enabled")));
			this.radioButtonSort3Descending.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioButtonSort3Descending.FlatStyle")));
			this.radioButtonSort3Descending.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonSort3Descending.Font")));
			this.radioButtonSort3Descending.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonSort3Descending.Image")));
			this.radioButtonSort3Descending.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort3Descending.ImageAlign")));
			this.radioButtonSort3Descending.ImageIndex = ((int)(resources.GetObject("radioButtonSort3Descending.ImageIndex")));
			this.radioButtonSort3Descending.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioButtonSort3Descending.ImeMode")));
			this.radioButtonSort3Descending.Location = ((System.Drawing.Point)(resources.GetObject("radioButtonSort3Descending.Location")));
			this.radioButtonSort3Descending.Name = "radioButtonSort3Descending";
			this.radioButtonSort3Descending.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioButtonSort3Descending.RightToLeft")));
			this.radioButtonSort3Descending.Size = ((System.Drawing.Size)(resources.GetObject("radioButtonSort3Descending.Size")));
			this.radioButtonSort3Descending.TabIndex = ((int)(resources.GetObject("radioButtonSort3Descending.TabIndex")));
			this.radioButtonSort3Descending.Text = resources.GetString("radioButtonSort3Descending.Text");
			this.radioButtonSort3Descending.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonSort3Descending.TextAlign")));
			this.radioButtonSort3Descending.Visible = ((bool)(resources.GetObject("radioButtonSort3Descending.Visible")));
			// 
			// tabControlFilters
			// 
			this.tabControlFilters.AccessibleDescription = ((string)(resources.GetObject("tabControlFilters.AccessibleDescription")));
			this.tabControlFilters.AccessibleName = ((string)(resources.GetObject("tabControlFilters.AccessibleName")));
			this.tabControlFilters.Alignment = ((System.Windows.Forms.TabAlignment)(resources.GetObject("tabControlFilters.Alignment")));
			this.tabControlFilters.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tabControlFilters.Anchor")));
			this.tabControlFilters.Appearance = ((System.Windows.Forms.TabAppearance)(resources.GetObject("tabControlFilters.Appearance")));
			this.tabControlFilters.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabControlFilters.BackgroundImage")));
			this.tabControlFilters.Controls.Add(this.tabGeneral);
			this.tabControlFilters.Controls.Add(this.tabDates);
			this.tabControlFilters.Controls.Add(this.tabUsers);
			this.tabControlFilters.Controls.Add(this.tabFilenames);
			this.tabControlFilters.Controls.Add(this.tabActions);
			this.tabControlFilters.Controls.Add(this.tabComments);
			this.tabControlFilters.Controls.Add(this.tabSort);
			this.tabControlFilters.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tabControlFilters.Dock")));
			this.tabControlFilters.Enabled = ((bool)(resources.GetObject("tabControlFilters.Enabled")));
			this.tabControlFilters.Font = ((System.Drawing.Font)(resources.GetObject("tabControlFilters.Font")));
			this.tabControlFilters.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tabControlFilters.ImeMode")));
			this.tabControlFilters.Location = ((System.Drawing.Point)(resources.GetObject("tabControlFilters.Location")));
			this.tabControlFilters.Name = "tabControlFilters";
			this.tabControlFilters.Padding = ((System.Drawing.Point)(resources.GetObject("tabControlFilters.Padding")));
			this.tabControlFilters.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tabControlFilters.RightToLeft")));
			this.tabControlFilters.SelectedIndex = 0;
			this.tabControlFilters.ShowToolTips = ((bool)(resources.GetObject("tabControlFilters.ShowToolTips")));
			this.tabControlFilters.Size = ((System.Drawing.Size)(resources.GetObject("tabControlFilters.Size")));
			this.tabControlFilters.TabIndex = ((int)(resources.GetObject("tabControlFilters.TabIndex")));
			this.tabControlFilters.Text = resources.GetString("tabControlFilters.Text");
			this.tabControlFilters.Visible = ((bool)(resources.GetObject("tabControlFilters.Visible")));
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFavorites});
			this.mainMenu1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("mainMenu1.RightToLeft")));
			// 
			// menuItemFavorites
			// 
			this.menuItemFavorites.Enabled = ((bool)(resources.GetObject("menuItemFavorites.Enabled")));
			this.menuItemFavorites.Index = 0;
			this.menuItemFavorites.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemAddFavorite,
            this.menuItemViewFavorite});
			this.menuItemFavorites.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemFavorites.Shortcut")));
			this.menuItemFavorites.ShowShortcut = ((bool)(resources.GetObject("menuItemFavorites.ShowShortcut")));
			this.menuItemFavorites.Text = resources.GetString("menuItemFavorites.Text");
			this.menuItemFavorites.Visible = ((bool)(resources.GetObject("menuItemFavorites.Visible")));
			// 
			// menuItemAddFavorite
			// 
			this.menuItemAddFavorite.Enabled = ((bool)(resources.GetObject("menuItemAddFavorite.Enabled")));
			this.menuItemAddFavorite.Index = 0;
			this.menuItemAddFavorite.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemAddFavorite.Shortcut")));
			this.menuItemAddFavorite.ShowShortcut = ((bool)(resources.GetObject("menuItemAddFavorite.ShowShortcut")));
			this.menuItemAddFavorite.Text = resources.GetString("menuItemAddFavorite.Text");
			this.menuItemAddFavorite.Visible = ((bool)(resources.GetObject("menuItemAddFavorite.Visible")));
			this.menuItemAddFavorite.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItemViewFavorite
			// 
			this.menuItemViewFavorite.Enabled = ((bool)(resources.GetObject("menuItemViewFavorite.Enabled")));
			this.menuItemViewFavorite.Index = 1;
			this.menuItemViewFavorite.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemViewFavorite.Shortcut")));
			this.menuItemViewFavorite.ShowShortcut = ((bool)(resources.GetObject("menuItemViewFavorite.ShowShortcut")));
			this.menuItemViewFavorite.Text = resources.GetString("menuItemViewFavorite.Text");
			this.menuItemViewFavorite.Visible = ((bool)(resources.GetObject("menuItemViewFavorite.Visible")));
			this.menuItemViewFavorite.Click += new System.EventHandler(this.menuItemViewFavorite_Click);
			// 
			// HistoryFilter
			// 
			this.AcceptButton = this.buttonOK;
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.CancelButton = this.buttonCancel;
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.tabControlFilters);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.Menu = this.mainMenu1;
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "HistoryFilter";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.Load += new System.EventHandler(this.HistoryFilter_Load);
			this.tabGeneral.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.tabDates.ResumeLayout(false);
			this.panelDates.ResumeLayout(false);
			this.groupBoxLabels.ResumeLayout(false);
			this.groupBoxDates.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDatesIncludeDays)).EndInit();
			this.tabUsers.ResumeLayout(false);
			this.panelUsers.ResumeLayout(false);
			this.tabFilenames.ResumeLayout(false);
			this.panelFilenames.ResumeLayout(false);
			this.tabActions.ResumeLayout(false);
			this.panelActions.ResumeLayout(false);
			this.groupBoxActions.ResumeLayout(false);
			this.tabComments.ResumeLayout(false);
			this.panelComments.ResumeLayout(false);
			this.tabSort.ResumeLayout(false);
			this.panelSort.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.tabControlFilters.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
