using System;
using System.Windows.Forms;

namespace VaultClientUILib
{
	/// <summary>
	/// Common base of the clients' top-level windows (the GUI client's main form, the folder
	/// export/import form). Its callers use only what Form gives them, so it adds nothing to it.
	/// </summary>
	public class FormShiftQuery : Form
	{
	}
}
