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
		Query,
		/// <summary>
		/// A new entry (the query editor's name for Add: it asks for a name on save). The same
		/// value as Add, since the callers open new queries with Add.
		/// </summary>
		New = Add
	}
}
