using System.Drawing;
using System.Windows.Forms;
using VaultLib;

namespace VaultGUIClient
{
	/// <summary>
	/// The splash window shown while the main window starts (LocalSettings "ShowSplash"): the
	/// product's icon and name and the program's version, centred on the screen, without a frame.
	/// FormMain closes it once its worker thread is initialised.
	/// </summary>
	public class FormSplash : Form
	{
		public FormSplash()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			BackColor = SystemColors.Window;
			ClientSize = new Size(360, 120);
			Text = Brander.CompanyWithProductName;

			PictureBox pictureIcon = new PictureBox();
			pictureIcon.Image = Brander.getInstance().getIconBitmap32();
			pictureIcon.SizeMode = PictureBoxSizeMode.CenterImage;
			pictureIcon.SetBounds(16, 16, 48, 48);

			Label labelProduct = new Label();
			labelProduct.Text = Brander.CompanyWithProductName;
			labelProduct.Font = new Font(Font.FontFamily, 14F, FontStyle.Bold);
			labelProduct.SetBounds(76, 20, 270, 32);

			Label labelVersion = new Label();
			labelVersion.Text = Application.ProductVersion;
			labelVersion.SetBounds(76, 60, 270, 20);

			Controls.Add(pictureIcon);
			Controls.Add(labelProduct);
			Controls.Add(labelVersion);
		}
	}
}
