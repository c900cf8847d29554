using System;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The members of the GUI client instance that its other pieces and the client programs call
	/// but that none of the pieces holds.
	/// </summary>
	public partial class GUIClientInstance : IDisposable
	{
		private bool _bDisposed = false;

		/// <summary>
		/// Logs out of the server, if still connected, and lets the views go.
		/// </summary>
		public void Dispose()
		{
			if (_bDisposed)
			{
				return;
			}
			_bDisposed = true;
			if (_clientInstance != null && _clientInstance.ConnectionStateType == ConnectionStateType.Connected)
			{
				_clientInstance.Logout();
			}
			GC.SuppressFinalize(this);
		}
	}
}
