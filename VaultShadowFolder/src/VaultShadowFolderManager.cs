/*
 * Keeps one worker per repository in a hashtable keyed by repository id, and each worker runs on
 * its own thread. PushTransaction creates and starts a repository's worker on its first push.
 * Every push then records the transaction id on that worker's stack, which the worker thread also
 * reads. An id of 0 makes an existing worker reread its associations and replaces whatever the
 * stack holds. SetExitFlag asks each worker to stop and aborts any thread still running after the
 * wait. The crypto object built in the constructor is shared by every worker, and it stays null if
 * construction failed.
 */
using System.Collections;
using System.Threading;
using System.Security.Principal;

namespace VaultShadowFolder
{
	public sealed class VaultShadowFolderManager
	{
		private VaultLib.VaultCrypto _crypto;
		private Hashtable _ht = new Hashtable();
		private static VaultShadowFolderManager _instance;
		private string _str1 = @"<ENCRYPTION_KEY>";
		private string _str2 = @"<ENCRYPTION_SALT>";

		private VaultShadowFolderManager()
		{
			try
			{
				_crypto = new VaultLib.VaultCrypto( VaultLib.Brander.RegistryLocalMachineSoftwareCompanyServerKey, _str1, _str2 );
			}
			catch ( System.Exception ex )
			{
				// Without the machine's secrets the login's password can't be decrypted (the workers log it).
				VaultLib.SimpleLogger.Log.WriteLine( null, "The Shadow Folder Service could not read its encryption keys.", ex );
			}
			VaultLib.SimpleLogger.Log.WriteLine( null, "DorlaRen Shadow Folder Service started." );
		}

		public static VaultShadowFolderManager CreateVaultShadowFolderManager()
		{
			// The first call builds the instance, and later calls return that same object.
			if ( _instance == null )
			{
				_instance = new VaultShadowFolderManager();
			}
			return _instance;
		}

		public void SetExitFlag()
		{
			foreach ( VaultShadowFolderRepository vsfr in _ht.Values )
			{
				vsfr.SetExitFlag();
				// Polls up to ten times, 500 ms apart, so each worker gets about five seconds to
				// finish.
				for ( int i=0; i<10; ++i )
				{
					if ( !vsfr.ThreadProc.IsAlive )
						break;
					Thread.Sleep(500);
				}
				if ( vsfr.ThreadProc.IsAlive )
					vsfr.ThreadProc.Abort();
			}
		}

		public void PushTransaction( string strServerWebPath, int nRepID, long nTxID, WindowsIdentity wi )
		{
			VaultShadowFolderRepository vsfr = null;
			// Holding the table lock while looking up and creating means concurrent pushes for one
			// repository start a single worker.
			lock ( _ht )
			{
				vsfr = (VaultShadowFolderRepository) _ht[nRepID];
				if ( vsfr == null )
				{
					VaultLib.SimpleLogger.Log.WriteLine( null, "Starting Shadow Folder Thread for repository " + nRepID.ToString() + "." );
					_ht[nRepID] = vsfr = new VaultShadowFolderRepository( strServerWebPath, _crypto, nRepID, wi );
					vsfr.ThreadProc = new Thread(new ThreadStart(vsfr.VaultShadowFolderRepositoryProc));
					vsfr.ThreadProc.Start();
					VaultLib.SimpleLogger.Log.WriteLine( null, "Shadow Folder Thread for repository " + nRepID.ToString() + " started." );
				}
				else if ( nTxID == 0 )
				{
					// The admin pages send 0 after adding or changing a shadow folder: the worker reads them again.
					vsfr.ReadAssociations();
				}
			}

			if ( vsfr != null )
			{
				// The stack is shared with the worker thread, so every change happens under its
				// lock.
				lock( vsfr.TxStack )
				{
					if ( vsfr.TxStack.Count == 0 )
					{
						vsfr.TxStack.Push(nTxID);
					}
					else if ( vsfr.TxStack.Count > 0 )
					{
						// For example, if the stack holds 42, pushing 40 is ignored, pushing 45
						// leaves only 45, and pushing 0 leaves only 0.
						if (nTxID == 0 || (long)vsfr.TxStack.Peek() < nTxID )
						{
							vsfr.TxStack.Clear();
							vsfr.TxStack.Push(nTxID);
						}
					}
				}
			}
			else
			{
				VaultLib.SimpleLogger.Log.WriteLine( null, "Shadow Folder Thread for repository " + nRepID.ToString() + " was not created." );
			}
		}
	}
}
