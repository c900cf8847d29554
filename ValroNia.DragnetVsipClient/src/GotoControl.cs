/*
 * Provides the search box of a go-to window. Init binds a DragnetNode and resets the entry.
 * Pressing Enter in the text box and clicking the Go button both lead into Go, which reads the
 * trimmed text and passes the node either a positive item number or a keyword query filter through
 * ShowGoto. Nothing runs until Init has supplied a node.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using MantisLib;
using VaultClientPresentationLib;
using VaultLib;

namespace ValroNia.DragnetVsipClient
{
	/// <summary>
	/// Content of the Go To Item window: an item number or keywords, and a Go button.
	/// </summary>
	public class GotoControl : UserControl
	{
		private Label labelFind;
		private TextBox textBoxFind;
		private RadioButton radioButtonItemID;
		private RadioButton radioButtonKeyword;
		private Button buttonGo;
		/// <summary>
		/// Null until Init is called, and Go returns without doing anything while it is null.
		/// </summary>
		private DragnetNode _node;

		public GotoControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sets the node the search runs from and clears the last entry.
		/// </summary>
		public void Init(DragnetNode node)
		{
			_node = node;
			textBoxFind.Text = String.Empty;
			// Resetting to item number mode means each reuse of the control starts in the same
			// mode, whatever was chosen last time.
			radioButtonItemID.Checked = true;
		}

		private void InitializeComponent()
		{
			this.labelFind = new Label();
			this.textBoxFind = new TextBox();
			this.radioButtonItemID = new RadioButton();
			this.radioButtonKeyword = new RadioButton();
			this.buttonGo = new Button();
			this.SuspendLayout();
			// 
			// labelFind
			// 
			this.labelFind.AutoSize = true;
			this.labelFind.Location = new Point(8, 11);
			this.labelFind.Name = "labelFind";
			this.labelFind.Text = "&Find:";
			// 
			// textBoxFind
			// 
			this.textBoxFind.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxFind.Location = new Point(48, 8);
			this.textBoxFind.Name = "textBoxFind";
			this.textBoxFind.Size = new Size(176, 20);
			this.textBoxFind.TabIndex = 0;
			this.textBoxFind.KeyDown += new KeyEventHandler(this.textBoxFind_KeyDown);
			// 
			// radioButtonItemID
			// 
			this.radioButtonItemID.AutoSize = true;
			this.radioButtonItemID.Checked = true;
			this.radioButtonItemID.Location = new Point(48, 34);
			this.radioButtonItemID.Name = "radioButtonItemID";
			this.radioButtonItemID.TabIndex = 1;
			this.radioButtonItemID.Text = "&Item number";
			// 
			// radioButtonKeyword
			// 
			this.radioButtonKeyword.AutoSize = true;
			this.radioButtonKeyword.Location = new Point(140, 34);
			this.radioButtonKeyword.Name = "radioButtonKeyword";
			this.radioButtonKeyword.TabIndex = 2;
			this.radioButtonKeyword.Text = "&Keywords";
			// 
			// buttonGo
			// 
			this.buttonGo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.buttonGo.Location = new Point(232, 6);
			this.buttonGo.Name = "buttonGo";
			this.buttonGo.Size = new Size(48, 23);
			this.buttonGo.TabIndex = 3;
			this.buttonGo.Text = "&Go";
			this.buttonGo.Click += new EventHandler(this.buttonGo_Click);
			// 
			// GotoControl
			// 
			this.Controls.Add(this.labelFind);
			this.Controls.Add(this.textBoxFind);
			this.Controls.Add(this.radioButtonItemID);
			this.Controls.Add(this.radioButtonKeyword);
			this.Controls.Add(this.buttonGo);
			this.Name = "GotoControl";
			this.Size = new Size(288, 64);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void textBoxFind_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				// Marking the key handled stops the text box from processing Enter any further
				// once the search is triggered.
				e.Handled = true;
				Go();
			}
		}

		private void buttonGo_Click(object sender, EventArgs e)
		{
			Go();
		}

		/// <summary>
		/// An item number opens that item; keywords run a search over all text fields, sorted
		/// by priority and then item number.
		/// </summary>
		private void Go()
		{
			// Trimming first makes an entry of only spaces count as empty, so it is ignored
			// silently with no message.
			string strFind = textBoxFind.Text.Trim();
			if (_node == null || strFind.Length == 0)
				return;

			if (radioButtonItemID.Checked)
			{
				int nItemID;
				// TryParse fails on non-digits and on values outside the Int32 range, and the
				// second test rejects zero and negatives. So "0" and "-5" both get the message,
				// while " 42 " is trimmed and opens item 42.
				if (!Int32.TryParse(strFind, out nItemID) || nItemID <= 0)
				{
					MessageBox.Show(this, "Enter an item number.", Brander.CompanyWithProductName);
					return;
				}
				_node.ShowGoto(GotoType.ItemID, null, nItemID);
			}
			else
			{
				MantisItemQueryFilter qf = new MantisItemQueryFilter();
				qf.KeywordAreas = 15;
				qf.Keywords = strFind;
				qf.Sorts = new MantisItemQuerySort[] { new MantisItemQuerySort("Priority", false), new MantisItemQuerySort("Item ID", true) };
				// The keyword branch carries its query in the filter, so the item number argument
				// is just 0.
				_node.ShowGoto(GotoType.Keyword, qf, 0);
			}
		}
	}
}
