/*
 * Sets a form's icon from the icon held by the shared Brander instance.
 */
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	public class BrandingHelpers
	{
		private static VaultLib.Brander brander;

		public BrandingHelpers()
		{
		}

		public static void BrandForm(Form form)
		{
			form.Icon = VaultLib.Brander.getInstance().getIcon();
		}
	}
}
