/*
 * Keeps the local shadow folders of one repository in step with the server. The worker,
 * VaultShadowFolderRepositoryProc, runs on the thread stored in ThreadProc and pops transaction
 * IDs from the stack exposed as TxStack. For each one it sets up a client instance on the
 * directory chosen by CachePath, logs in, finds the repository by ID and fetches the structure
 * delta since the cached revision. It mirrors deletions, renames and new empty folders onto the
 * local paths of each association, applies the delta to the client cache, resets the working
 * folder assignments and gets files. SetExitFlag ends the loop, and ReadAssociations replaces the
 * associations the worker reads on every pass.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using System.Web.Services;
using System.Web.Services.Protocols;

using VaultLib;

using VaultClientOperationsLib;
using VaultClientNetLib;
using System.Collections;
using System.Configuration;
using System.IO;

using System.Security.Principal;

namespace VaultShadowFolder
{
	/// <summary>
	/// One instance serves one repository ID. Its fields carry the client instance, the login state
	/// and the pending transactions from one worker pass to the next.
	/// </summary>
	sealed class VaultShadowFolderRepository
	{
		/// <summary>
		/// Set by SetExitFlag and checked by both worker loops. Once it is true, the worker
		/// finishes the pass it is on and then returns.
		/// </summary>
		bool _bExitFlag = false;
		Thread _t = null;
		/// <summary>
		/// ShadowFolderAssociation items, each pairing a repository path with a local path. They
		/// are loaded by the constructor and by ReadAssociations. The worker does nothing while
		/// this is null or empty.
		/// </summary>
		ArrayList _associations = null;
		/// <summary>
		/// Created on the worker's first pass that has pending work. It is set back to null when
		/// login or the repository lookup fails, or when an exception reaches the worker's outer
		/// catch.
		/// </summary>
		ClientInstance _ci = null;
		int _nRepID = 0;
		VaultCrypto _crypto = null;
		string _strServerWebPath = string.Empty;
		/// <summary>
		/// Pending transaction IDs. The worker pops one per pass and casts it to long, so every
		/// item pushed must be a boxed long. The inner loop runs only while the stack is non-empty.
		/// </summary>
		System.Collections.Stack _stack = new Stack();
		/// <summary>
		/// Identity the worker thread impersonates before it touches the server or the disk.
		/// </summary>
		WindowsIdentity _winIdent = null;

		/// <summary>
		/// Stores the arguments and loads the associations for nRepID. Any exception is logged and
		/// swallowed, so the object can exist with _associations still null. The worker then idles
		/// until a later ReadAssociations succeeds.
		/// </summary>
		public VaultShadowFolderRepository( string strServerWebPath, VaultCrypto crypto, int nRepID, WindowsIdentity wi )
		{
			SimpleLogger.Log.WriteLine( "shadowfolderdebug", "VaultShadowFolderRepository::VaultShadowFolderRepository() is being created." );
			try
			{
				_strServerWebPath = strServerWebPath;
				_nRepID = nRepID;
				_crypto = crypto;
				_winIdent = wi;

				VaultShadowFolderService.GetWorkingFolderAssociations( _strServerWebPath, nRepID, out _associations );
				SimpleLogger.Log.WriteLine( "shadowfolderdebug", "VaultShadowFolderRepository::VaultShadowFolderRepository() was created." );
			}
			catch ( Exception e )
			{
				SimpleLogger.Log.WriteLine( null, "Exception in VaultShadowFolderRepository::VaultShadowFolderRepository() - " + GetExceptionMessages( e ) + "." );
			}
		}

		/// <summary>
		/// Reads the repository's shadow folder associations again from the web.config.
		/// </summary>
		public void ReadAssociations()
		{
			// Unlike the constructor, this does not catch exceptions, and it replaces the whole
			// list.
			VaultShadowFolderService.GetWorkingFolderAssociations( _strServerWebPath, _nRepID, out _associations );
		}

		public int RepID
		{
			get
			{
				return _nRepID;
			}
		}

		/// <summary>
		/// Only stores the thread that runs the worker. Nothing in this class starts or joins it.
		/// </summary>
		public Thread ThreadProc
		{
			get
			{
				return _t;
			}
			set
			{
				_t = value;
			}
		}

		/// <summary>
		/// Returns the same stack object the worker pops. The worker takes a lock on this object
		/// whenever it clears it.
		/// </summary>
		public Stack TxStack
		{
			get
			{
				return _stack;
			}
		}

		/// <summary>
		/// Only raises the flag. The worker notices it at its next loop check, so a get already
		/// underway runs to its end. Once the flag is set, the 333 ms pause between rounds is
		/// skipped.
		/// </summary>
		public void SetExitFlag()
		{
			_bExitFlag = true;
		}

		/// <summary>
		/// Chooses a directory for the client cache, or returns null when none can be written. A
		/// non-empty shadowfolder_cachepath setting, with environment variables expanded, is used
		/// alone. Without that setting it tries a fixed subfolder under ApplicationData, then the
		/// same under ProgramFiles, and then a folder under %SYSTEMROOT%\Temp. A candidate is
		/// accepted only if CheckCacheDirectoryValidity can write a test file in it.
		/// </summary>
		static public string CachePath
		{
			get
			{
				// See if there's a fixed local file system path for the cache in this repo's web.config

				string strPath = ConfigurationManager.AppSettings["shadowfolder_cachepath"];

				// At this point, if strPath == null, it was not found in this repo's web.config file
				if ( strPath != null )
				{
					// An empty setting is treated as absent, so the default paths are tried
					// instead.
					if ( strPath.Length > 0 )
					{
						strPath = Environment.ExpandEnvironmentVariables( strPath );
					}
					else
					{
						strPath = null;
					}
				}
				if ( strPath != null )
				{
					// A configured path that fails the write check does not fall back to the
					// defaults. The property returns null and the worker then drops its pending
					// transactions.
					if ( CheckCacheDirectoryValidity( strPath ) == false )
					{
						SimpleLogger.Log.WriteLine( null,
							"Shadow Folder encountered an exception using the Cache Location of " + strPath + " from " +
							"Vault Shadow Folder's web.config.  Please check permissions to that path." );
						strPath = null;
					}
				}
				else
				{
					string strDefaultPaths = string.Empty;

					// They didn't configure it in web.config, so try a set of default paths

					strPath = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
					// GetFolderPath returns an empty string when the special folder is not
					// available. That case is treated the same as null.
					if ( strPath != null && strPath.Length == 0 )
					{
						strPath = null;
					}
					if ( strPath != null )
					{
						string strTry = System.IO.Path.Combine( strPath, @"DorlaRen\Vault Shadow Folder Cache" );
						strPath = null;
						// This default is used only if the directory already exists, so it is
						// never created here. A candidate that exists but fails the check is added
						// to the list that goes into the final log message.
						if ( Directory.Exists( strTry ) == true )
						{
							if ( CheckCacheDirectoryValidity( strTry ) == true )
							{
								strPath = strTry;
							}
							else
							{
								strDefaultPaths += strTry + ", ";
							}
						}
					}
					if ( strPath == null )
					{
						// Second default, tried only when the first gave nothing. It follows the
						// same rule: it must already exist and pass the write check.
						strPath = Environment.GetFolderPath( Environment.SpecialFolder.ProgramFiles );
						if ( strPath != null && strPath.Length == 0 )
						{
							strPath = null;
						}
						if ( strPath != null )
						{
							string strTry = System.IO.Path.Combine( strPath, @"DorlaRen\Vault Shadow Folder Cache" );
							strPath = null;
							if ( Directory.Exists( strTry ) == true )
							{
								if ( CheckCacheDirectoryValidity( strTry ) == true )
								{
									strPath = strTry;
								}
								else
								{
									strDefaultPaths += strTry + ", ";
								}
							}
						}
					}

					if ( strPath == null )
					{
						// The last fallback skips the Directory.Exists test, so
						// CheckDirectoryCreateReadWrite may create it.
						strPath = Environment.ExpandEnvironmentVariables( @"%SYSTEMROOT%\Temp\ValbeNix\cache" );
						if ( CheckCacheDirectoryValidity( strPath ) == false )
						{
							strDefaultPaths += strPath + ", ";
							strPath = null;
						}
					}

					if ( strPath == null )
					{
						// Strips the trailing ", ", so "A, B, " becomes "A, B". The length test
						// leaves an empty list alone.
						if ( strDefaultPaths.Length > 1 )
						{
							strDefaultPaths = strDefaultPaths.Substring( 0, strDefaultPaths.Length - 2 );
						}
						SimpleLogger.Log.WriteLine( null,
							"Shadow Folder encountered an exception attempting to set the following Default paths as the Cache Location: " +
							strDefaultPaths +
							".  The Shadow Folder web.config file must specify the path or the Shadow Folder Process' account " +
							"must have read/write permissions on one of the Default cache locations." );
					}
				}

				return strPath;
			}
		}

		/// <summary>
		/// Joins the messages of an exception and its inner chain, putting each inner message in
		/// brackets. Outer "X" with inner "Y" gives "X [Y] ". Every level of the recursion writes a
		/// log entry first, including the last call where e is null, which returns an empty string.
		/// </summary>
		static string GetExceptionMessages( Exception e )
		{
			SimpleLogger.Log.WriteLine( null, "Got an Exception:", e );
			string strRet = string.Empty;

			if ( e != null )
			{
				string strRetInner = GetExceptionMessages( e.InnerException );
				strRet = e.Message + ( ( strRetInner.Length > 0 ) ? " [" + strRetInner + "] " : string.Empty );
			}

			return strRet;
		}

		/// <summary>
		/// Walks a folder delta alongside the matching node of the client's cached tree, which
		/// still holds the state before the delta. It appends local paths to the caller's lists:
		/// deleted folders, the old copies of deleted or renamed files, renamed folders as (old
		/// path, new name) pairs, and added folders that have no files. It recurses into modified,
		/// renamed and added child folders. Nothing is done when _ci or fdDelta is null. The lists
		/// are only appended to, so the caller clears them.
		/// </summary>
		private void ScanForDeletionsAndNewEmptyFolders( VaultClientFolder vfTreeCache, string strTreeCacheWorkingFolder,
			VaultFolderDelta fdDelta,
			List<string> listFolderDeletions, List<string> listFileDeletions, List<string> listFolderRenames, List<string> listAddedEmptyFolders )
		{
			if ( _ci != null && fdDelta != null )
			{
				if ( fdDelta.Folders != null && fdDelta.Folders.Length > 0 )
				{
					string strFolderWorkingFolder = null;
					VaultClientFolder vfOldTreeCache = null;

					foreach ( VaultFolderDelta vfdItem in fdDelta.Folders )
					{
						// Looks up the cached node by ID. The result is null for a folder that did
						// not exist before the delta, and for every child of such a folder.
						vfOldTreeCache = ( vfTreeCache != null ) ? vfTreeCache.Folders.Get( vfdItem.ID ) : null;

						// The local path comes from the current working folder assignments. It is
						// null when there is no cached node.
						strFolderWorkingFolder = ( vfOldTreeCache != null ) ? _ci.TreeCache.GetBestWorkingFolder( vfOldTreeCache ) : null;

						switch ( vfdItem.Change )
						{
							case VaultChange.deleted:
								// A deleted folder with no local mapping is skipped.
								if ( string.IsNullOrEmpty( strFolderWorkingFolder ) == false )
								{
									listFolderDeletions.Add( strFolderWorkingFolder );
								}
								break;
							case VaultChange.modified:
								ScanForDeletionsAndNewEmptyFolders( vfOldTreeCache, strFolderWorkingFolder, vfdItem, listFolderDeletions, listFileDeletions, listFolderRenames, listAddedEmptyFolders );
								break;
							case VaultChange.renamed:
								// The shadow folder itself (its parent not shadowed) keeps the
								// local path it was given.
								if ( string.IsNullOrEmpty( strFolderWorkingFolder ) == false && string.IsNullOrEmpty( strTreeCacheWorkingFolder ) == false )
								{
									listFolderRenames.Add( strFolderWorkingFolder );
									listFolderRenames.Add( vfdItem.Name );
								}
								ScanForDeletionsAndNewEmptyFolders( vfOldTreeCache, strFolderWorkingFolder, vfdItem, listFolderDeletions, listFileDeletions, listFolderRenames, listAddedEmptyFolders );
								break;
							case VaultChange.added:
								// An added folder has no cached node, so its path is built from
								// the parent's. A parent "C:\S\src" with an added "lib" gives
								// "C:\S\src\lib". That path is passed down, so folders nested
								// inside an added folder get paths too.
								if ( strFolderWorkingFolder == null && string.IsNullOrEmpty( strTreeCacheWorkingFolder ) == false )
								{
									// If the container wasn't replicated, we need to guess about the location in the local file system
									strFolderWorkingFolder = Path.Combine( strTreeCacheWorkingFolder, vfdItem.Name );
								}

								if ( string.IsNullOrEmpty( strFolderWorkingFolder ) == false )
								{
									// Only added folders with no files in the delta are listed
									// here.
									if ( vfdItem.Files == null || vfdItem.Files.Length == 0 )
									{
										listAddedEmptyFolders.Add( strFolderWorkingFolder );
									}
								}

								ScanForDeletionsAndNewEmptyFolders( vfOldTreeCache, strFolderWorkingFolder, vfdItem, listFolderDeletions, listFileDeletions, listFolderRenames, listAddedEmptyFolders );
								break;
						}
					}
				}

				// Deltas on files in folders that are added are not interesting.
				if ( fdDelta.Change != VaultChange.added )
				{
					if ( fdDelta.Files != null && fdDelta.Files.Length > 0 )
					{
						foreach ( VaultFileDelta fdItem in fdDelta.Files )
						{
							// Only deletions and renames are gathered here. Added, modified and
							// renamed files are fetched by the later get.
							if ( fdItem.Change == VaultChange.deleted || fdItem.Change == VaultChange.renamed )
							{
								// The lookup is made in the pre-delta tree, so the path found is
								// the one the file had before the change.
								VaultClientFile vfOldTreeCache = vfTreeCache.Files.Get( fdItem.ID );

								if ( vfOldTreeCache != null )
								{
									// The file's physical path on disk under the current working
									// folder assignment.
									string strPhysicalPath = _ci.TreeCache.PhysicalPath( vfOldTreeCache );

									if ( string.IsNullOrEmpty( strPhysicalPath ) == false )
									{
										listFileDeletions.Add( strPhysicalPath );
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Deletes depth-first: subfolders first, then files, then the emptied directory. Each
		/// file's attributes are reset to Normal so read-only files can be deleted. Any failure
		/// propagates to the caller, which logs it and moves on.
		/// </summary>
		private void DeleteDirectoryRecursive( DirectoryInfo directory )
		{
			foreach ( var subfolder in directory.GetDirectories() )
			{
				DeleteDirectoryRecursive( subfolder );
			}

			foreach ( var file in directory.GetFiles() )
			{
				file.Attributes = FileAttributes.Normal;
				File.Delete( file.FullName );
			}

			Directory.Delete( directory.FullName, true );
		}

		/// <summary>
		/// Makes the local folders of every folder below vcf.
		/// </summary>
		private void CreateFolders( VaultClientFolder vcf )
		{
			// Directory.CreateDirectory does nothing for a folder that already exists, so repeated
			// gets are harmless. _ci must already be initialized.
			foreach ( VaultClientFolder vcfSub in vcf.Folders )
			{
				Directory.CreateDirectory( _ci.TreeCache.GetBestWorkingFolder( vcfSub ) );
				CreateFolders( vcfSub );
			}
		}

		/// <summary>
		/// Subscribes this object to MessageEvent and BulkMessageEvent, the event types the
		/// HandleEvent overloads accept. It is used only around the full get and is paired with
		/// StopListeningForErrors in a finally block.
		/// </summary>
		void StartListeningForErrors()
		{
			if ( _ci != null )
			{
				// Event hookup
				_ci.EventEngine.addListener( this, typeof( MessageEvent ) );
				_ci.EventEngine.addListener( this, typeof( BulkMessageEvent ) );
			}
		}

		void StopListeningForErrors()
		{
			if ( _ci != null )
			{
				// Event hookup
				_ci.EventEngine.removeListener( this, typeof( MessageEvent ) );
				_ci.EventEngine.removeListener( this, typeof( BulkMessageEvent ) );
			}
		}

		/// <summary>
		/// Errors and warnings go to the main log (null category). Every other level goes to the
		/// debug category.
		/// </summary>
		void Get_NewMessage( ProgressMessage message )
		{
			if ( message.Level == ProgressMessage.MessageLevel.Error || message.Level == ProgressMessage.MessageLevel.Warning )
			{
				SimpleLogger.Log.WriteLine( null, message.Level + ": " + message.Message );
			}
			else
			{
				SimpleLogger.Log.WriteLine( "shadowfolderdebug", message.Level + ": " + message.Message );
			}
		}

		void HandleEvent( MessageEvent e )
		{
			Get_NewMessage( e.Message );
		}

		/// <summary>
		/// A bulk event is split so that each message is routed by its own level.
		/// </summary>
		void HandleEvent( BulkMessageEvent e )
		{
			foreach ( ProgressMessage message in e.Messages )
			{
				Get_NewMessage( message );
			}
		}

		/// <summary>
		/// Creates strDir if it is missing, then writes one byte to a test file named with a new
		/// GUID, so the name cannot collide with an existing file. It returns true on success and
		/// reports failure by throwing. bTryDirCreation is set before the creation attempt, so the
		/// caller sees it even when creation throws.
		/// </summary>
		static bool CheckDirectoryCreateReadWrite( string strDir, out bool bTryDirCreation )
		{
			bool bRetVal = false;
			string strCreationCheckName = Path.Combine( strDir,
				"ShadowFolder-" + Guid.NewGuid() +
				".test" );

			bTryDirCreation = false;

			try
			{
				if ( Directory.Exists( strDir ) == false )
				{
					bTryDirCreation = true;
					Directory.CreateDirectory( strDir );
				}

				// Now, try to write to this directory

				using ( FileStream fs = new FileStream( strCreationCheckName,
					FileMode.OpenOrCreate,
					FileAccess.ReadWrite,
					FileShare.ReadWrite ) )
				{
					fs.WriteByte( 0x0f );
				}

				bRetVal = true;
			}
			catch
			{
				throw;
			}
			finally
			{
				// The test file is removed whether or not the write succeeded.
				if ( File.Exists( strCreationCheckName ) == true )
				{
					File.Delete( strCreationCheckName );
				}
			}

			return bRetVal;
		}

		/// <summary>
		/// Turns any exception from CheckDirectoryCreateReadWrite into false plus a log entry.
		/// bDoCreateCacheDir is used only to add the debug line saying creation was tried. A null
		/// path also ends up in the catch and is logged as an empty name.
		/// </summary>
		static bool CheckCacheDirectoryValidity( string strCacheDir )
		{
			bool retVal = false;
			bool bDoCreateCacheDir = false;

			SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Checking validity of " + strCacheDir + " for Shadow Folder Cache directory." );

			try
			{
				retVal = CheckDirectoryCreateReadWrite( strCacheDir, out bDoCreateCacheDir );
			}
			catch ( Exception e )
			{
				// Test write failed, so indicate failure

				if ( strCacheDir == null )
				{
					strCacheDir = string.Empty;
				}

				if ( bDoCreateCacheDir == true && strCacheDir.Length > 0 )
				{
					SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Creating " + strCacheDir + " for Shadow Folder Cache directory." );
				}

				SimpleLogger.Log.WriteLine( null, "Shadow Folder could not use the folder, " + strCacheDir +
					", as a Caching directory.  Check security assignments for the path.  " + GetExceptionMessages( e ) );
				retVal = false;
			}

			return retVal;
		}

		/// <summary>
		/// Thread body. It first impersonates the stored identity, reads the server, login and
		/// encrypted password settings, and tests the temp folder. It then loops until the exit
		/// flag is set. Each pass makes sure there is a client instance, a login and a verified
		/// repository, then handles one popped transaction: local cleanup per association, Refresh
		/// of the cache, working folder reset, gets, and a cache save. Passes that cannot get ready
		/// wait 2 s and drop the client.
		/// </summary>
		public void VaultShadowFolderRepositoryProc()
		{
			int nTimeToSleep = 0;
			long lastTransactionGet = 0;
			bool bReadyForMessagePump = false;

			// For initial configuration.  Could have some fallback logic here to try other locations

			string[] strParsed = null;
			string[] strShadDirs = null;

			List<string> ListProcessedFolderDeletions = new List<string>();
			List<string> ListProcessedFileDeletions = new List<string>();
			List<string> ListProcessedRenamedFolders = new List<string>();
			List<string> ListAddedEmptyFolders = new List<string>();

			WindowsPrincipal wp = null;

			try
			{
				// Sets both the thread principal and the impersonation. On failure, including a
				// null identity, the error is logged and the thread runs under the process
				// account.
				wp = new WindowsPrincipal( _winIdent );
				System.Threading.Thread.CurrentPrincipal = wp;
				_winIdent.Impersonate();
			}
			catch ( Exception e )
			{
				string strError = ( _winIdent != null ? _winIdent.Name : "(Unknown Windows Identity)" );
				SimpleLogger.Log.WriteLine( null, "Could not impersonate user - " + strError + ". " + e.Message );
			}

			string serverPath = ConfigurationManager.AppSettings["shadowfolder_vaultserver"];
			string strDecryptedPassword = string.Empty;
			string loginName = ConfigurationManager.AppSettings["shadowfolder_login"];
			string strEncryptedPassword = ConfigurationManager.AppSettings["shadowfolder_password"];
			// On a decryption failure the password stays an empty string. Because it is not null,
			// the login at the check below is still attempted.
			if ( strEncryptedPassword != null && strEncryptedPassword != string.Empty )
			{
				try
				{
					strDecryptedPassword = _crypto.Decrypt( strEncryptedPassword );
				}
				catch
				{
					SimpleLogger.Log.WriteLine( null, "The password for Vault's Shadow Folder could not be decrypted.  The password is assigned from configuring Vault's Shadow Folders from the Vault Admin Tool." );
				}
			}

			// Check the readiness of the optional TEMP folder
			// If it is ready for use, then set a variable

			bool bUseOptionalTemp = false;
			string strOptionalTempVerificationErrors = string.Empty;
			// The temp folder gets the same create-and-write test as the cache. The outcome is
			// logged and startup continues either way.
			string strOptionalTempFolder = Path.GetTempPath();

			if ( strOptionalTempFolder == null )
			{
				strOptionalTempFolder = string.Empty;
			}

			if ( strOptionalTempFolder.Length > 0 )
			{
				try
				{
					bool bTriedDirCreation = false;
					bUseOptionalTemp = CheckDirectoryCreateReadWrite( strOptionalTempFolder, out bTriedDirCreation );
				}
				catch ( Exception e )
				{
					bUseOptionalTemp = false;
					strOptionalTempVerificationErrors = GetExceptionMessages( e );
				}
			}
			if ( bUseOptionalTemp )
			{
				SimpleLogger.Log.WriteLine( null, "Shadow Folder is using the folder, " + strOptionalTempFolder +
					", as a TEMP directory." );
			}
			else
			{
				SimpleLogger.Log.WriteLine( null, "Shadow Folder could not use the folder, " + strOptionalTempFolder +
					", as a TEMP directory.  Check security assignments for the path.  " + strOptionalTempVerificationErrors );
			}

			while ( _bExitFlag == false )
			{
				// Reset at the start of each outer round, and again when the repository is
				// verified.
				int nConsecutiveRetries = 0;

				try
				{
					// The inner loop needs associations and at least one pending transaction. When
					// the stack empties, control drops to the 333 ms pause below.
					while ( _bExitFlag == false && _associations != null && _associations.Count > 0 && _stack.Count > 0 )
					{
						// bReadyForMessagePump becomes true only after the repository is verified.
						// It decides whether a transaction is popped or the pass backs off.
						bReadyForMessagePump = false;
						nTimeToSleep = 0;

						if ( _ci == null )
						{
							SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Shadow Folder Initializing.  Identity: " + _winIdent.Name );

							string strCachePath = VaultShadowFolderRepository.CachePath;

							// With no usable cache directory nothing can proceed, so every pending
							// request is dropped. The inner loop then ends because the stack is
							// empty.
							if ( strCachePath != null )
							{
								try
								{
									SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Initializing Client Instance for Repository ID " + _nRepID.ToString() );
									_ci = new ClientInstance();

									// We have to handle multiple updates manually
									_ci.UseUpdateThread = false;

									SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Cache location: " + strCachePath );

									// Initializes with shadow read access and the chosen cache
									// directory.
									_ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Shadow_Read, strCachePath );
									SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Client Instance Initialized for Repository ID " + _nRepID.ToString() );
								}
								catch ( Exception e )
								{
									SimpleLogger.Log.WriteLine( null, "Shadow Folder could not initialize the Client Instance for Repository ID " + _nRepID.ToString() +
										".  " + e.Message );
									// A failed initialization leaves _ci null, so the pass backs
									// off for 2 s and tries again. The retry counter only grows
									// while _ci is set, so this path does not reach the give-up
									// limit.
									_ci = null;
								}
							}
							else
							{
								// Clear the stack of any pending requests.  If no folder is configured, then we 
								// can't continue to pick at the Stack one at a time
								lock ( _stack )
								{
									_stack.Clear();
								}
							}
						}

						if ( _ci != null )
						{
							// Counts passes that had a client instance but did not reach the
							// repository. It is reset to zero once the repository is verified.
							nConsecutiveRetries++;
							// Ensure we are logged in and connected
							if ( _ci.ConnectionStateType != ConnectionStateType.LoggedIn )
							{
								try
								{
									// Only null settings block the login. Empty strings are passed
									// through to Login.
									if ( loginName != null && strDecryptedPassword != null && serverPath != null )
									{
										_ci.Login( serverPath, loginName, strDecryptedPassword );
										_ci.WorkingFolderOptions = new WorkingFolderOptions( false,
											VaultClientOperationsLib.LocalCopyType.Latest,
											VaultClientOperationsLib.MakeWritableType.Off,
											false,
											false,
											1,
											false,
											-1 );

										SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Logging into Vault Server " + serverPath +
											" for Repository ID " + _nRepID.ToString() + "." );
									}
									else
									{
										string strServerMessage = string.Empty;
										if ( serverPath != null )
										{
											strServerMessage = " (" + serverPath + ")";
										}

										SimpleLogger.Log.WriteLine( null, "The authentication credentials or Vault server parameters were not found in Web.Config." +
											"  Vault Shadow Folders failed to login to the Vault Server" + strServerMessage +
											" for Repository ID " + _nRepID.ToString() + "." );
									}
								}
								catch ( Exception e )
								{
									SimpleLogger.Log.WriteLine( null, "Vault's Shadow Folders encountered an exception attempting to login to the Vault Server for Repository ID " + _nRepID.ToString() +
										".  " + e.Message );
									// The else branch further down then logs out again and
									// discards this instance, so the next pass starts with a new
									// one.
									if ( _ci != null )
									{
										_ci.Logout();
									}
								}
							}

							// Once logged in, see if we find our Repository
							if ( _ci.ConnectionStateType == ConnectionStateType.LoggedIn )
							{
								VaultRepositoryInfo[] ri = null;
								try
								{
									// Scans the server's repository list for _nRepID. On a match
									// it makes that repository active and marks the pass ready.
									_ci.Connection.GetRepositories( out ri );

									foreach ( VaultRepositoryInfo rinfo in ri )
									{
										if ( _nRepID == rinfo.RepID )
										{
											_ci.SetActiveRepositoryID( rinfo.RepID, loginName, rinfo.UniqueRepID, false, false );
											_ci.Repository.RepName = rinfo.RepName;
											// A cache with no root gets a placeholder "$" folder,
											// so the later FindFolderRecursive calls on Root have
											// a node to work on before the first Refresh fills the
											// tree.
											if ( _ci.TreeCache.Repository.Root == null )
											{
												VaultClientFolder vcf = new VaultClientFolder();
												vcf.Name = "$";
												_ci.TreeCache.Repository.Root = vcf;
											}
											bReadyForMessagePump = true;
											nConsecutiveRetries = 0;
											SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Repository verified - " + _ci.Repository.RepName );
											break; // From foreach()
										}
									}

									// bReadyForMessagePump stays false here, so the else branch
									// below backs off and drops the client.
									if ( bReadyForMessagePump == false )
									{
										SimpleLogger.Log.WriteLine( null, "Vault's Shadow Folders couldn't locate Repository ID " + _nRepID.ToString() +
											" in Vault's Repository Listing." );
									}
								}
								catch ( Exception e )
								{
									SimpleLogger.Log.WriteLine( null, "Vault's Shadow Folders encountered an exception attempting to verify the Repository ID " + _nRepID.ToString()
										+ ".  " + e.Message );
								}
							}
						}
						if ( bReadyForMessagePump == true )
						{
							// The stack is LIFO, so the newest pushed ID is taken first. An ID
							// below the repository's current RevID needs no work. With RevID 120,
							// a popped 118 is skipped, while 125 or 0 triggers a sync.
							lastTransactionGet = (long)_stack.Pop();
							if ( lastTransactionGet >= _ci.Repository.RevID || lastTransactionGet == 0 )
							{
								long newTransaction = 0;
								VaultRepositoryDelta repositoryDelta = null;
								VaultDateTime dtLastStructureGetTime = VaultDate.EmptyDate();

								try
								{
									SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Retrieving Delta for " + _ci.Repository.RepName );
									// Asks for the changes since the tree cache's revision and
									// last structure time. It gets back the new transaction ID and
									// the delta, and the returned time is stored for the next
									// request.
									_ci.Connection.GetRepositoryStructure( _ci.ActiveRepositoryID, _ci.TreeCache.Repository.RevID, -1, out newTransaction, _ci.TreeCache.LastStructureGetTime, out dtLastStructureGetTime, out repositoryDelta );
									_ci.TreeCache.LastStructureGetTime = dtLastStructureGetTime;
									SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Delta retrieved for " + _ci.Repository.RepName );
								}
								catch ( Exception e )
								{
									SimpleLogger.Log.WriteLine( null, "Vault's Shadow Folders encountered an exception attempting to get the repository structure for "
										+ _ci.Repository.RepName + ".  " + e.Message );
									// After logging out, every following step that needs LoggedIn
									// is skipped, and the next pass logs in again.
									_ci.Logout();
								}
								// Good.  The _ci is still logged in, and there is a repository delta with some folder / file operations
								if ( _ci.ConnectionStateType == ConnectionStateType.LoggedIn && repositoryDelta != null && repositoryDelta.Root != null )
								{
									// Get a list of things to delete.  Can't delete within the loop that sweeps the folders
									// because of loop invalidation.
									SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Gathering Associations for local deletions on " + _ci.Repository.RepName );
									strParsed = null;
									strShadDirs = null;

									// The full delta is scanned once per association, each time
									// with only that association's working folder assigned.
									foreach ( ShadowFolderAssociation sfa in _associations )
									{
										try
										{
											SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Associaton found on for " + _ci.Repository.RepName +
												" - RepositoryPath: " + sfa.RepositoryPath + " LocalPath: " + sfa.LocalPath );

											// Since we may have switched working folders, we may still have some entries in the 
											// cache that are invalid.  Remove them.
											_ci.TreeCache.GetWorkingFolderAssignments( ref strShadDirs, ref strParsed );
											// Clearing every assignment before setting this one
											// makes GetBestWorkingFolder in the scan resolve paths
											// for this mapping alone.
											foreach ( string strFolder in strShadDirs )
											{
												_ci.TreeCache.RemoveWorkingFolder( strFolder );
											}

											_ci.TreeCache.SetWorkingFolder( sfa.RepositoryPath, sfa.LocalPath, true );

											SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Gathering Associations for local deletions on " + _ci.Repository.RepName );
										}
										catch ( Exception e )
										{
											// The name used in the log prefers the local path,
											// then the repository path, and falls back to the XML
											// key.
											string strFriendlyName = "(web.config xmlkey) " + sfa.XmlKey;
											if ( sfa.LocalPath != null && sfa.LocalPath.Length > 0 )
											{
												strFriendlyName = "(local path) " + sfa.LocalPath;
											}
											else if ( sfa.RepositoryPath != null && sfa.RepositoryPath.Length > 0 )
											{
												strFriendlyName = "(repository path) " + sfa.RepositoryPath;
											}

											SimpleLogger.Log.WriteLine( null, "Vault's Shadow Folders encountered an exception attempting to reset the working folders for "
												+ _ci.Repository.RepName + "-"
												+ strFriendlyName
												+ "."
												+ strFriendlyName + " may not be synchronized with the server.  "
												+ e.Message );
											// Only this association's local cleanup is skipped.
											// The other associations still run.
											continue;
										}


										// I'd love to see something else be able to come up. This works, but something more applied,
										// and less brute-force would be nice.
										{

											// Parse the delta update for deletions and go clean up the paths 

											ListProcessedFolderDeletions.Clear();
											ListProcessedFileDeletions.Clear();
											ListProcessedRenamedFolders.Clear();
											ListAddedEmptyFolders.Clear();
											// The scan starts at the cached root with the root's
											// mapped local path. When the root itself is not
											// mapped, top-level renames and guessed paths for
											// top-level added folders are not produced.
											ScanForDeletionsAndNewEmptyFolders(
												_ci.Repository.Root, _ci.TreeCache.GetBestWorkingFolder( _ci.Repository.Root ),
												repositoryDelta.Root,
												ListProcessedFolderDeletions, ListProcessedFileDeletions,
												ListProcessedRenamedFolders, ListAddedEmptyFolders );

											SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Delta parsed for {0}", _ci.Repository.RepName );

											SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Peforming Folder Deletions for {0}", _ci.Repository.RepName );
											// Folder deletions run first, then file deletions,
											// then empty folder creation, then renames. Files
											// inside an already deleted folder fail the
											// File.Exists test and are skipped.
											foreach ( string strProcessedDelete in ListProcessedFolderDeletions )
											{
												try
												{
													SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Deleting folder : {0} and all subdirectories for {1}", strProcessedDelete, _ci.Repository.RepName );

													// Paths that are already gone are skipped without a
													// log entry.
													if ( Directory.Exists( strProcessedDelete ) )
													{
														DeleteDirectoryRecursive( new DirectoryInfo( strProcessedDelete ) );
														SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Folder : {0} deleted for {1}", strProcessedDelete, _ci.Repository.RepName );
													}
												}
												catch ( Exception e )
												{
													// A failure is logged for this item only, and the
													// loop goes on to the next path.
													SimpleLogger.Log.WriteLine( null, "Vault Shadow Folder encountered an exception deleting the folder, {0} for {1}.  {2} is not synchronized with {3}.  {4}",
														strProcessedDelete,
														_ci.Repository.RepName,
														sfa.LocalPath,
														sfa.RepositoryPath,
														GetExceptionMessages( e ) );
												}
											}

											SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Folder Deletions completed for {0}", _ci.Repository.RepName );

											//
											// Files
											//
											//
											SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Performing File Deletions for {0}", _ci.Repository.RepName );
											foreach ( string strProcessedDelete in ListProcessedFileDeletions )
											{
												try
												{
													if ( System.IO.File.Exists( strProcessedDelete ) )
													{
														SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Deleting file : {0} for {1}", strProcessedDelete, _ci.Repository.RepName );
														// The attributes are cleared first so that read-only
														// files can be deleted.
														System.IO.File.SetAttributes( strProcessedDelete, FileAttributes.Normal );
														System.IO.File.Delete( strProcessedDelete );
														SimpleLogger.Log.WriteLine( "shadowfolderdebug", "File : {0} deleted for {1}", strProcessedDelete, _ci.Repository.RepName );
													}
												}
												catch ( Exception e )
												{
													SimpleLogger.Log.WriteLine( null, "Vault Shadow Folder encountered an exception deleting the file, {0} for {1}.  {2} is not synchronized with {3}.  {4}",
														strProcessedDelete,
														_ci.Repository.RepName,
														sfa.LocalPath,
														sfa.RepositoryPath,
														GetExceptionMessages( e )
														);
												}
											}

											SimpleLogger.Log.WriteLine( "shadowfolderdebug", "File Deletions completed for {0}", _ci.Repository.RepName );

											//
											// New Folders
											//
											//
											SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Creating Empty Folders for {0}", _ci.Repository.RepName );
											foreach ( string strEmpty in ListAddedEmptyFolders )
											{
												try
												{
													SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Creating empty folder : {0} for {1}", strEmpty, _ci.Repository.RepName );
													if ( Directory.Exists( strEmpty ) == false )
													{
														Directory.CreateDirectory( strEmpty );
														SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Empty Folder : {0} created for {1}", strEmpty, _ci.Repository.RepName );
													}
												}
												catch ( Exception e )
												{
													SimpleLogger.Log.WriteLine( null, "Vault Shadow Folder encountered an exception creating the empty folder, {0} for {1}.  {2} is not synchronized with {3}.  {4}",
														strEmpty,
														_ci.Repository.RepName,
														sfa.LocalPath,
														sfa.RepositoryPath,
														GetExceptionMessages( e ) );
												}
											}

											SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Empty Folder Creation completed for {0}", _ci.Repository.RepName );

											//
											// Renames 
											//
											//
											SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Peforming Folder Deletions for {0}", _ci.Repository.RepName );
											// ListProcessedRenamedFolders holds pairs: the old
											// local path at an even index, then the new leaf name.
											// The step of 2 depends on
											// ScanForDeletionsAndNewEmptyFolders always adding
											// both entries together. A renamed folder's pair comes
											// before its renamed subfolders', so the pairs are taken
											// from the last: a subfolder is renamed before its
											// parent's rename moves it.
											for ( int i = ListProcessedRenamedFolders.Count - 2; i >= 0; i = i - 2 )
											{
												string strProcessedRenameOldPath = ListProcessedRenamedFolders[i];
												string strProcessedRenameNewName = ListProcessedRenamedFolders[i + 1];
												try
												{
													SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Renaming folder : {0} to {1} for {2}", strProcessedRenameOldPath, strProcessedRenameNewName, _ci.Repository.RepName );
													if ( System.IO.Directory.Exists( strProcessedRenameOldPath ) )
													{
														// The new path is the old path's parent joined with
														// the new leaf name. "C:\S\a" with "b" gives
														// "C:\S\b".
														string strFinalNewPath = System.IO.Path.Combine( System.IO.Path.GetDirectoryName( strProcessedRenameOldPath ), strProcessedRenameNewName );
														System.IO.Directory.Move( strProcessedRenameOldPath, strFinalNewPath );
														SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Folder : {0} renamed to {1} for {2}", strProcessedRenameOldPath, strProcessedRenameNewName, _ci.Repository.RepName );
													}
												}
												catch ( Exception e )
												{
													SimpleLogger.Log.WriteLine( null, "Vault Shadow Folder encountered an exception rename the folder, {0} to {1} for {2}.  {3} is not synchronized with {4}.  {5}",
														strProcessedRenameOldPath, strProcessedRenameNewName,
														_ci.Repository.RepName,
														sfa.LocalPath,
														sfa.RepositoryPath,
														GetExceptionMessages( e ) );
												}
											}

											SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Folder Deletions completed for {0}", _ci.Repository.RepName );
										}
									}
								}
								// The Connections may have been lost in the local delete code
								if ( _ci.ConnectionStateType == ConnectionStateType.LoggedIn )
								{
									try
									{
										// Apply the delta to the local cache
										SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Refreshing with supplied Delta for " + _ci.Repository.RepName );
										// After Refresh, the cached tree reflects the delta. The
										// code below therefore finds folders by their new paths.
										_ci.Refresh( repositoryDelta, newTransaction );
										SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Refresh with supplied Delta complete for " + _ci.Repository.RepName );
									}
									catch ( Exception e )
									{
										SimpleLogger.Log.WriteLine( null, "Vault's Shadow Folders encountered an exception attempting to apply the delta to " + _ci.Repository.RepName +
											".  The Shadow Folders for the repository may not be synchronized with the Vault Server." + e.Message );
										_ci.Logout();
									}
								}
								// THis may have changed depending on errrors
								if ( _ci.ConnectionStateType == ConnectionStateType.LoggedIn )
								{

									// Even if cache not loaded, this should set the working folder assignment in the WorkingFolderAssociations.cfg file
									// so if / when then user goes to do something with the Client against this repository, the association is already there.
									SimpleLogger.Log.WriteLine( "shadowfolderdebug", "WFA reset for " + _ci.Repository.RepName );
									strParsed = null;
									strShadDirs = null;

									VaultClientFolder vcfTemp = null;

									// Second pass over the associations. For each one, all
									// assignments are cleared, then it is assigned again by
									// searching the refreshed tree, and its files are fetched.
									foreach ( ShadowFolderAssociation sfa in _associations )
									{
										try
										{
											SimpleLogger.Log.WriteLine( "shadowfolderdebug", "Locating Folder in Repository for " + _ci.Repository.RepName );

											// Remove all WFA set on repository
											_ci.TreeCache.GetWorkingFolderAssignments( ref strShadDirs, ref strParsed );
											foreach ( string strFolder in strShadDirs )
											{
												_ci.TreeCache.RemoveWorkingFolder( strFolder );
											}

											// Returns null when the repository path is no longer
											// in the tree. In that case no assignment is set for
											// this association.
											VaultClientFolder vcf = _ci.TreeCache.Repository.Root.FindFolderRecursive( sfa.RepositoryPath );

											if ( vcf != null )
											{
												_ci.TreeCache.SetWorkingFolder( vcf.FullPath, sfa.LocalPath, true );
											}
										}
										catch ( Exception e )
										{
											string strFriendlyName = "(web.config xmlkey) " + sfa.XmlKey;
											if ( sfa.LocalPath != null && sfa.LocalPath.Length > 0 )
											{
												strFriendlyName = "(local path) " + sfa.LocalPath;
											}
											else if ( sfa.RepositoryPath != null && sfa.RepositoryPath.Length > 0 )
											{
												strFriendlyName = "(repository path) " + sfa.RepositoryPath;
											}

											SimpleLogger.Log.WriteLine( null, "Vault's Shadow Folders encountered an exception attempting to reset the working folders for "
												+ _ci.Repository.RepName + "-"
												+ strFriendlyName
												+ "."
												+ strFriendlyName + " may not be synchronized with the server.  "
												+ e.Message );
											continue;
										}
									
										// If each get a latest, as indicated by being non-null and, containing folders used for the previous
										// delta->cache operation, do a Get.
										if ( sfa.SynchRepository || repositoryDelta == null || repositoryDelta.Root == null 
											|| ( !sfa.SynchRepository && sfa.InitialGet ) )
										{
											vcfTemp = _ci.TreeCache.Repository.Root.FindFolderRecursive( sfa.RepositoryPath );

											if ( vcfTemp != null )
											{
												SimpleLogger.Log.WriteLine( "shadowfolderdebug", _ci.Repository.RepName + "'s folder located, and now updating local path for " + sfa.RepositoryPath + " on " + sfa.LocalPath );
												DateTime dt = DateTime.Now;
												try
												{
													// Progress messages are logged only around the full
													// get. The delta-based get below runs without these
													// listeners.
													StartListeningForErrors();

													dt = DateTime.Now;
													SimpleLogger.Log.WriteLine( null, "Vault's Shadow Folders attempting get for " + vcfTemp.Name );

													// ReadOnly chooses MakeWritable Off, otherwise
													// CleanOnly. FileDateOption is cast directly to
													// SetFileTimeType, so its stored values must match
													// that enum. Locally modified files are skipped
													// rather than merged.
													_ci.Get( vcfTemp, true, true, sfa.ReadOnly ? VaultClientOperationsLib.MakeWritableType.Off : VaultClientOperationsLib.MakeWritableType.CleanOnly, (VaultClientOperationsLib.SetFileTimeType)sfa.FileDateOption, VaultClientOperationsLib.MergeType.SkipFileIfModified, null );
													// Get brings files only: the folders without files are made here.
													CreateFolders( vcfTemp );

													// InitialGet is cleared and written back only after
													// a get that did not throw. A failed initial get is
													// therefore repeated on the next transaction.
													if ( sfa.InitialGet == true )
													{
														sfa.InitialGet = false;
														VaultShadowFolderService.UpdateWorkingFolderAssociations( RepID, _associations );
													}

													TimeSpan ts = DateTime.Now - dt;
													SimpleLogger.Log.WriteLine( null, "Get took " + ts.TotalMinutes.ToString() + " minutes. --> Local path updated!" );
												}
												catch ( Exception e )
												{
													// The elapsed time up to the failure is logged,
													// which shows how far a long get ran before it
													// broke.
													TimeSpan ts = DateTime.Now - dt;
													SimpleLogger.Log.WriteLine( null, "Vault's Shadow Folders encountered an exception attempting to get the files for " +
														_ci.Repository.RepName + ".  The Shadow Folders for the repository may not be synchronized with the Vault Server."
														+ e.Message + " :::: Time elapsed from Get() start to exception was " + ts.TotalMinutes.ToString() );
												}
												finally
												{
													StopListeningForErrors();
												}
											}
											else
											{
												SimpleLogger.Log.WriteLine( null, "Although a shadow folder has a working folder assignment, the Repository Path " + sfa.RepositoryPath + " was not found in the current tree for " + _ci.Repository.RepName + "." );
											}
										}
										// If the repository delta is not null, and and it is not the initial get, get the changed files
										else if ( repositoryDelta.Root.Folders != null || repositoryDelta.Root.Files != null )
										{
											VaultClientFolder vcfTreeCacheRoot = _ci.TreeCache.Repository.Root;
											VaultClientFolder vcfTreeCacheRootSearch = vcfTreeCacheRoot.FindFolderRecursive( sfa.RepositoryPath );
											VaultFolderDelta vfdFinalDeltaForGet = null;

											// The delta for the mapped folder is the root delta if
											// the mapping is the repository root. Otherwise it is
											// found by matching IDs in a flattened list of all
											// nested folder deltas. A mapped folder no longer in the
											// tree (deleted, renamed or moved) gets nothing.
											if ( vcfTreeCacheRootSearch == null )
											{
												SimpleLogger.Log.WriteLine( null, "Although a shadow folder has a working folder assignment, the Repository Path " + sfa.RepositoryPath + " was not found in the current tree for " + _ci.Repository.RepName + "." );
											}
											else if ( vcfTreeCacheRootSearch.ID == _ci.TreeCache.Repository.Root.ID )
											{
												vfdFinalDeltaForGet = repositoryDelta.Root;
											}
											else
											{
												ArrayList alFolderDeltas = new ArrayList();
												// Flattens all nested folder deltas so the mapped
												// folder can be found by ID at any depth.
												GetNestedFolderDeltas( repositoryDelta.Root.Folders, alFolderDeltas );
												foreach ( VaultFolderDelta vfdTemp in alFolderDeltas )
												{
													if ( vfdTemp != null && vfdTemp.ID == vcfTreeCacheRootSearch.ID )
													{
														vfdFinalDeltaForGet = vfdTemp;
														break;
													}
												}
											}

											if ( vfdFinalDeltaForGet != null )
											{
												VaultClientFileColl vcfcToGet = new VaultClientFileColl();
												// Gathers the added, modified and renamed files
												// under the mapped folder's delta, looked up in the
												// refreshed tree.
												GetFileListFromFolderDelta( vfdFinalDeltaForGet, vcfTreeCacheRootSearch, ref vcfcToGet );

												SimpleLogger.Log.WriteLine( null, "Vault's Shadow Folders attempting get (by Delta) for " + vcfTreeCacheRootSearch.Name );

												if ( vcfcToGet.Count > 0 )
												{
													VaultClientFile[] vcfcToGetItem = (VaultClientFile[])vcfcToGet.ToArray( typeof( VaultClientFile ) );
													// This get is not inside its own try. An exception
													// here leaves the inner loop through the outer
													// catch, which logs out and discards _ci.
													_ci.Get( vcfcToGetItem, true, sfa.ReadOnly ? VaultClientOperationsLib.MakeWritableType.Off : VaultClientOperationsLib.MakeWritableType.CleanOnly, (VaultClientOperationsLib.SetFileTimeType)sfa.FileDateOption, VaultClientOperationsLib.MergeType.SkipFileIfModified, null );
												}
											}
										}
									}

									try
									{
										// The cache is saved once per transaction, after all
										// associations. A failed save logs out so the next pass
										// reconnects.
										_ci.TreeCache.Save();
									}
									catch ( Exception e )
									{
										SimpleLogger.Log.WriteLine( null,
											"Vault's Shadow Folders encountered an exception attempting to save the repository's cache {0} to disk.  The Shadow Folders for the repository may not be synchronized with the Vault Server.  {1}",
											_ci.Repository.RepName,
											GetExceptionMessages( e ) );
										_ci.Logout();
									}
								}


							}

						}
						else
						{
							nTimeToSleep = 2000; // Try again in a little bit

							if ( _ci != null )
							{
								_ci.Logout();

							}
							// If we lose the connection, get rid of it so the new one sees the updates to Web.Config.
							_ci = null;

							// The 11th counted failure gives up: all pending transactions are
							// dropped and the sleep is cancelled, so the inner loop ends at once.
							if ( nConsecutiveRetries > 10 ) // ~20 seconds
							{
								SimpleLogger.Log.WriteLine( null, "Vault's Shadow Folders tried / failed to log in to the Vault Server for "
									+ nConsecutiveRetries.ToString()
									+ "attempts, and is giving up.  It is possible, Shadow Folder directories may not be synchronized with the Vault Server." );
								lock ( _stack )
								{
									_stack.Clear();
								}
								nTimeToSleep = 0;
							}

						}

						// The wait is 0 after a pass that reached the repository, so the next
						// queued transaction is handled right away.
						Thread.Sleep( nTimeToSleep );
					}
				}
				catch ( Exception e )
				{
					// Any exception that escapes a pass lands here. The client is logged out and
					// discarded so the next round builds a new one, and the outer loop keeps
					// running.
					SimpleLogger.Log.WriteLine( null, "Vault Shadow Folder encountered a problem: ", e );
					if ( _ci != null )
					{
						_ci.Logout();
					}
					_ci = null;
				}

				// Wait some time to let a couple transactions arrive at the shadow repository before waking to replicate them.
				// This will also reduce the burst rate the repository will experience and allow the server time to swing back around
				// before the next burst
				if ( _bExitFlag == false )
				{
					Thread.Sleep( 333 );
				}
			}

			// Reached only after SetExitFlag.
			Console.WriteLine( "Reached end of thread" );
		}

		/// <summary>
		/// Appends every folder delta depth-first, each parent before its children. Null child
		/// arrays are skipped in the recursion, but the top-level array is iterated as given.
		/// </summary>
		void GetNestedFolderDeltas( VaultFolderDelta[] rootDeltaFolders, ArrayList completeFolderDeltas )
		{
			foreach ( VaultFolderDelta folderDelta in rootDeltaFolders )
			{
				completeFolderDeltas.Add( folderDelta );
				if ( folderDelta.Folders != null )
				{
					GetNestedFolderDeltas( folderDelta.Folders, completeFolderDeltas );
				}
			}
		}

		/// <summary>
		/// Walks a folder delta and the matching refreshed cache folder together. Added, modified
		/// and renamed files, found by ID anywhere under folder, are appended to files. Deleted
		/// files are ignored, since ScanForDeletionsAndNewEmptyFolders handled them. The collection
		/// is passed by reference but is only added to.
		/// </summary>
		void GetFileListFromFolderDelta( VaultFolderDelta folderDelta, VaultClientFolder folder, ref VaultClientFileColl files )
		{
			VaultClientFile vcfTemp = null;

			if ( folderDelta.Files != null )
			{
				foreach ( VaultFileDelta fileDelta in folderDelta.Files )
				{
					if ( fileDelta != null )
					{
						// Searches the whole subtree under folder, so the file is found by ID
						// whatever its depth.
						vcfTemp = folder.FindFileRecursive( fileDelta.ID );

						switch ( fileDelta.Change )
						{
							case VaultChange.added:
								files.Add( vcfTemp );
								break;
							case VaultChange.modified:
								files.Add( vcfTemp );
								break;
							case VaultChange.renamed:
								files.Add( vcfTemp );
								break;
						}
					}
				}
			}

			VaultClientFolder vcfFolderTemp = null;
			if ( folderDelta.Folders != null )
			{
				foreach ( VaultFolderDelta deltaFolder in folderDelta.Folders )
				{
					if ( deltaFolder != null )
					{
						// Each child delta is paired with the cached folder of the same ID before
						// the recursion.
						vcfFolderTemp = folder.FindFolderRecursive( deltaFolder.ID );
						GetFileListFromFolderDelta( deltaFolder, vcfFolderTemp, ref files );
					}
				}
			}
		}
	}
}
