using System;
using System.Windows.Forms;
using VaultLib;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	// Form Mode Enumeration Type
	public enum FormMode
	{
		/// <summary>
		/// Add and Edit cover changing an entry, while Results and Query cover running a search and
		/// showing its output.
		/// </summary>
		Add,
		Edit,
		Results,
		Query
	}
}
