using System;
using System.Drawing;
using System.Windows.Forms;

namespace VaultClientUILib.Framework2_0Components
{
	/// <summary>
	/// Dialog of WebBrowserEdit's link button: the address, the window the link opens in and its
	/// title. OK is enabled only while an address is entered.
	/// </summary>
	public class FormWebBrowserEditLink : Form
	{
		/// <summary>
		/// The target attribute written on the link: none, "_blank" or "_self".
		/// </summary>
		public enum TargetType
		{
			None,
			NewWindow,
			ExistingWindow
		}

		private Label labelURL;
		private TextBox textURL;
		private Label labelTarget;
		private ComboBox comboTarget;
		private Label labelTitle;
		private TextBox textTitle;
		private Button buttonOK;
		private Button buttonCancel;

		public FormWebBrowserEditLink()
		{
			InitializeComponent();
			// The combo lists the targets in TargetType order, so its index is the value.
			comboTarget.Items.AddRange(new object[] { "(none)", "New window", "Same window" });
			comboTarget.SelectedIndex = (int)TargetType.None;
			UpdateOKButton();
		}

		/// <summary>
		/// The link's address.
		/// </summary>
		public string LinkURL
		{
			get { return textURL.Text.Trim(); }
			set { textURL.Text = (value == null) ? string.Empty : value; }
		}

		/// <summary>
		/// The window the link opens in.
		/// </summary>
		public TargetType LinkTargetAttribute
		{
			get { return (TargetType)comboTarget.SelectedIndex; }
			set { comboTarget.SelectedIndex = (int)value; }
		}

		/// <summary>
		/// The link's title (its tooltip); "" for none.
		/// </summary>
		public string LinkTitle
		{
			get { return textTitle.Text; }
			set { textTitle.Text = (value == null) ? string.Empty : value; }
		}

		private void UpdateOKButton()
		{
			buttonOK.Enabled = (LinkURL.Length > 0);
		}

		private void textURL_TextChanged(object sender, EventArgs e)
		{
			UpdateOKButton();
		}

		private void InitializeComponent()
		{
			this.labelURL = new Label();
			this.textURL = new TextBox();
			this.labelTarget = new Label();
			this.comboTarget = new ComboBox();
			this.labelTitle = new Label();
			this.textTitle = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();

			this.labelURL.Location = new Point(12, 15);
			this.labelURL.Size = new Size(60, 16);
			this.labelURL.Text = "&URL:";
			this.textURL.Location = new Point(78, 12);
			this.textURL.Size = new Size(290, 20);
			this.textURL.TextChanged += new EventHandler(this.textURL_TextChanged);

			this.labelTarget.Location = new Point(12, 43);
			this.labelTarget.Size = new Size(60, 16);
			this.labelTarget.Text = "T&arget:";
			this.comboTarget.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboTarget.Location = new Point(78, 40);
			this.comboTarget.Size = new Size(150, 21);

			this.labelTitle.Location = new Point(12, 71);
			this.labelTitle.Size = new Size(60, 16);
			this.labelTitle.Text = "&Title:";
			this.textTitle.Location = new Point(78, 68);
			this.textTitle.Size = new Size(290, 20);

			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new Point(212, 100);
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Text = "OK";
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(293, 100);
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Text = "Cancel";

			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(380, 135);
			this.Controls.AddRange(new Control[] { this.labelURL, this.textURL, this.labelTarget, this.comboTarget,
				this.labelTitle, this.textTitle, this.buttonOK, this.buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Hyperlink";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
