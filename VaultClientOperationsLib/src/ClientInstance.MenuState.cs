using System;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// The check-out question the GUI client's menu states ask.
	/// </summary>
	public partial class ClientInstance
	{
		/// <summary>
		/// True when the user has file checked out: on any machine when bAnyMachine (a check out
		/// made elsewhere, with no local path here, counts), else only on this machine.
		/// </summary>
		public bool IsCheckedOutByMeOnAnyMachine( VaultClientFile file, bool bAnyMachine )
		{
			return bAnyMachine ? IsCheckedOutByMeOnAnyMachine( file ) : IsCheckedOutByMeOnThisMachine( file );
		}
	}
}
