using System;
using System.Security.Principal;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;
using VaultLib;
using VaultServiceBase;
using VaultServiceAPILib;

using ClassicService;

namespace VaultServiceAPILib
{
	/// <summary>
	/// Represents a connection to the various components of Visual SourceSafe.
	/// This managed the talking-to-VSS parts of getting and adding files.
	/// </summary>
	public class VSSOperations : IDisposable
	{
		/// <summary>
		/// HRESULT for a "not found" exception.  IE, caught when Visual SourceSafe cannot find the requested file/project.
		/// </summary>
		public const string HRESULT_NOT_FOUND			= "d68f";
		/// <summary>
		/// <p>HRESULT for an error in uncheckout.  IE, caught when Visual SOurceSafe encounters a request to uncheck out the 
		/// checked out version of the file.</p>
		/// <p>
		/// I'm not sure why this doesn't throw HRESULT_AREADY_LOCKED, which I would think it ought to.
		/// </p>
		/// </summary>
		public const string HRESULT_NOT_LOCKED			= "d73c";
		/// <summary>
		/// HRESULT for an error in the database.  IE, caught when there is already a root project.
		/// </summary>
		public const string HRESULT_ALREADY_EXISTS		= "d694";
		/// <summary>
		/// HRESULT for an invalid version.  IE, caught when the requested version does not exist.
		/// </summary>
		public const string HRESULT_INVALID_VERSION		= "d689";
		public const string HRESULT_ALREADY_LOCKED      = "d75a";
		public const string HRESULT_LOCKED_BY_USER      = "d75b";
		public const string HRESULT_BAD_SRCSAFE_INI     = "d822";
		public const string HRESULT_INVALID_PASSWORD    = "d6c9";
		public const string HRESULT_USER_NOT_FOUND      = "d6c2";
		public const string HRESULT_INVALID_ACCESS_CODE = "000a";
		public const string HRESULT_PINNED_TO_VERSION   = "d757";
        private static object _syncGetProjRights = new object();
    	
		private static int		_nVSSDB_MajorVersion			= 6;
	    private static bool		_bVSSDB_FinishEnumerators		= false;

		private static string   _pathSSAPI                      = null;
		private static string   _versionSSAPI                   = null;

		/// <summary>
		/// The result of a connection test, passed back from the worker thread.
		/// </summary>
		private class ConnectionTestResult
		{
			public bool Succeeded;
			public string ErrorMessage = "";
		}

		/// <summary>
		/// A subclass of VaultLib.VaultRequestPin, but with another member that stores the baseline version of VSS which contains
		/// the requested pin.
		/// </summary>
		public class VaultRequestVSSPin : VaultLib.VaultRequestPin
		{
			public int VSSVersion;
		}
		/// <summary>
		/// A subclass of VaultLib.VaultRequestAddFile, for use with VSS Importation.
		/// </summary>
		/// <remarks>
		/// <p>
		/// This is a subclass of VSaultRequestAddFile, but with additional information about which VSS
		/// version should be added.  One of the side effects of import is that we still have the VSS version used,
		/// should we need it.  Also, it's important for the UploadFile to know the typedeltafilepath of this object,
		/// so that it knows which version to upload.
		/// </p>
		/// </remarks>
		public class VaultRequestVSSAddFile : VaultLib.VaultRequestAddFile
		{
			public int VSSVersion;
		}
		/// <summary>
		/// A subclass of VaultLib.VaultRequestCheckIn, for use with VSS Importation.
		/// </summary>
		/// <remarks>
		/// <p>
		/// This is a subclass of VSaultRequestCHeckIn, but with additional information about which VSS
		/// version should be added.  One of the side effects of import is that we still have the VSS version used,
		/// should we need it.  Also, it's important for the UploadFile to know the typedeltafilepath of this object,
		/// so that it knows which version to upload.
		/// </p>
		/// </remarks>
		public class VaultRequestVSSCheckIn : VaultLib.VaultRequestCheckIn
		{
			public int VSSVersion;
		}

		/// <summary>
		/// Our return value for the <see cref="ConnectToVSSDatabase"/> function.  In Windows,
		/// "get succeeded" is represented by zero.
		/// </summary>
		public const int Success = 0;

		/// <summary>
		/// A bool that tells users of this class whether to impersonate the named user in
		/// ImpersonationUser (with password ImpersonatedPassword) during some of the methods
		/// in this class.
		/// </summary>
		public bool DoImpersonation = false;

		/// <summary>
		/// The username that we're connected to VSS as.
		/// </summary>
		private string _username;
		/// <summary>
		/// Our database connection, essentially to our srcsafe.ini.
		/// </summary>
		private ClassicService.IVSStoSOSDatabase _database;
		/// <summary>
		/// Whether or not we're using the rights feature in our database.
		/// </summary>
		private bool _rightsEnabled;

		/// <summary>
		/// A directory for us to stick things that might need to be uploaded later.
		/// </summary>
		private string _userTempDir;

		/// <summary>
		/// Tell us about the user who's doing this import.  We can't import as him, but we can
		/// make the files all be readable and writable by him at the end.
		/// </summary>
		public int ExternID;






        private WindowsImpersonationContext impersonationContext;
        private WindowsIdentity _windowsIdentity;
        private bool alreadyImpersonating = false;
        private MultiUseWorkerThread workerThread;

        public string ImpersonationUser = String.Empty;
        public string ImpersonatedPassword = String.Empty;

        public string[] RepositoryMergeableFiles = new string[0];

        [DllImport("advapi32.dll",SetLastError = true)]
        public static extern bool LogonUser(
            String lpszUsername,
            String lpszDomain,
            String lpszPassword,
            int dwLogonType,
            int dwLogonProvider,
            out IntPtr phToken );
        
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool LogonUser(string principal,
                         string authority,
                         string password,
                         LogonTypes logonType,
                         LogonProviders logonProvider,
                         out IntPtr token);
        public enum LogonType
        {
            LOGON32_LOGON_INTERACTIVE = 2,
            LOGON32_LOGON_NETWORK = 3,
            LOGON32_LOGON_BATCH = 4,
            LOGON32_LOGON_SERVICE = 5,
            LOGON32_LOGON_UNLOCK = 7,
            LOGON32_LOGON_NETWORK_CLEARTEXT = 8,
            LOGON32_LOGON_NEW_CREDENTIALS = 9  
        }

        //What's the difference between these two?
        //WinNT35 means we can't use logon32_logon_network_cleartext
        //NetworkCleartext may actually depend on this NetWare architecture.

        // Default means *we* haven't set up any security, so the logonprovider defaults to whatever is most workable.
        // WinNT35 means that we want to use a legacy provider, so the LogonType cannot be any of the network logins described above.
        // WinNT40 means that we can use the network logins.  NetworkCleartext is the strongest.
        // WinNT50 means that we can use the network logins.  Like WinNT40, NetworkCleartext is the strongest
        private enum LogonTypes : uint
        {
            Interactive									= 2,
            Network										= 3,
            Batch										= 4,
            Service										= 5,
            NetworkCleartext							= 8,
            NewCredentials								= 9
        }
        public enum LogonProvider
        {
            LOGON32_PROVIDER_DEFAULT = 0,
        }

        private enum LogonProviders : uint
        {
            Default = 0,
            WinNT35 = 1,
            WinNT40 = 2,
            WinNT50 = 3
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        private IntPtr userHandle      = IntPtr.Zero;

        public VSSOperations()
		{

            // The identity at construction is kept, so files can later be handed back to it and
            // the worker thread can switch to it.
            _oldUserName = WindowsIdentity.GetCurrent().Name;
            _windowsIdentity = WindowsIdentity.GetCurrent();
            


            ((VaultLogManager)ApplicationState.Instance["LogManager"]).LogMessage(VaultLogEntryType.Information, "VSSOperations constructor: VSSOperations created with identity: " + ((_windowsIdentity != null) ? _windowsIdentity.Name : "null") + ", Current Identity: " + WindowsIdentity.GetCurrent().Name );
        }

        private object ImpersonateUserCallback(object parameters)
        {
            ((VaultLogManager)ApplicationState.Instance["LogManager"]).LogMessage(VaultLogEntryType.Information, "VSSOperations: In ImpersonateUser, DoImpersonation: " + DoImpersonation + ", VSSOperations created with identity: " + ((_windowsIdentity != null) ? _windowsIdentity.Name : "null") + ", Current Identity: " + WindowsIdentity.GetCurrent().Name );

            // This runs first on the worker thread. Every later command on that thread inherits
            // whichever identity is set here.
            if( DoImpersonation )
            {
                ImpersonateUser();
            }
            else if( _windowsIdentity != null && WindowsIdentity.GetCurrent().Name != _windowsIdentity.Name )
            {
                // The VSSOperation constructor may have been the wrong identity (we sometimes create them in a component.)
                // Now that it's a different thread than created this, we have to make sure we have the right identity.
                Thread.CurrentPrincipal = new WindowsPrincipal( _windowsIdentity );
                // Without DoImpersonation, the thread is switched back to the identity captured in
                // the constructor, if it differs from the current one.
                _windowsIdentity.Impersonate();
                alreadyImpersonating = true;
            }

            return null;
        }

		/// <summary>
		/// Use Windows impersonation to make our calls based on rights, rather than on whatever User
		/// the IIS Server is running as.
		/// </summary>
        private void ImpersonateUser()
        {
            // Impersonation is done once per worker thread. alreadyImpersonating is cleared only
            // by UndoImpersonation.
            if( alreadyImpersonating )
            {
                return;
            }

            string oldUser = WindowsIdentity.GetCurrent().Name;
            userHandle = IntPtr.Zero;
            bool loggedOn = false;
            string[] us = ImpersonationUser.Split( '\\' );
            
            string domain = null;
            string username = null;
            
            if( us.Length == 1 )
            {
                username = us[ 0 ];
            }
            else
            {
                username = us[ 1 ];
                domain = us[ 0 ];
            }

            loggedOn = LogonUser( username, domain, ImpersonatedPassword, (int)LogonType.LOGON32_LOGON_INTERACTIVE,
                (int)LogonProvider.LOGON32_PROVIDER_DEFAULT,out userHandle);

            
            // A failed logon throws Win32Exception. TestConnection reports that case as an
            // impersonation error.
            if (!loggedOn)
            {
                throw new Win32Exception( Marshal.GetLastWin32Error() );
            }
            impersonationContext = WindowsIdentity.Impersonate( userHandle );
            alreadyImpersonating = true;
            VaultServiceAPISystem.LogMessage( VaultServiceBase.VaultLogEntryType.Information, "Switched from impersonating " + oldUser + " to impersonating " + WindowsIdentity.GetCurrent().Name );
        }
        
        /// <summary>
		/// Clean up after impersonation.
		/// </summary>
        private void UndoImpersonation()
        {
            // The logon handle is closed before the context is undone. The impersonation token no
            // longer needs it once it is active.
            if( userHandle != IntPtr.Zero )
            {
                CloseHandle( userHandle );
            }

            string oldUser = WindowsIdentity.GetCurrent().Name;
            if (impersonationContext != null)
            {
                impersonationContext.Undo();
            }
            
            alreadyImpersonating = false;
            VaultServiceAPISystem.LogMessage( VaultLogEntryType.Information, "Switched back from impersonating " + oldUser + " to impersonating " + WindowsIdentity.GetCurrent().Name );


        }


        private void StartWorkerThread()
        {
            // The worker thread is created only once. GetFile, GetFileHistory, the import methods
            // and the user lists do not call this, so ConnectToVSSDatabase or TestConnection must
            // run first.
            if( workerThread == null )
            {
                // We need to be able to manage the worker thread
                workerThread = new MultiUseWorkerThread();

                // This thread passes a callback back to the caller
                ThreadCommand tc = new ThreadCommand( new WorkerFunction( ImpersonateUserCallback ), null );
                tc.RunOnThread( workerThread );
            }
        }





        public bool TestConnection( VaultExternalSource vaultExternalSource, ref string errorstring )
		{   
            StartWorkerThread();
            
            // This thread passes a callback back to the caller
            ThreadCommand tc = new ThreadCommand( new WorkerFunction( this.ThreadCallback_TestConnection ), vaultExternalSource );
            // The connection test runs on the worker thread, so it uses the same identity as the
            // later VSS calls.
            ConnectionTestResult result = (ConnectionTestResult)tc.RunOnThread( workerThread );

            errorstring = result.ErrorMessage;
            return result.Succeeded;
        }
        private object ThreadCallback_TestConnection( object whatever )
        {
            ConnectionTestResult result = new ConnectionTestResult();
            VaultExternalSource externSource = (VaultExternalSource)whatever;
            if (!File.Exists(externSource.Path))
            {
                result.ErrorMessage = "The path " + externSource.Path + " does not exist.   Please verify that "
                                    + WindowsIdentity.GetCurrent().Name
                                    + " has Full Control of the directory.";
                result.Succeeded = false;
                return result;
            }
            // The file name is compared case-insensitively against srcsafe.ini.
            if (String.Compare(Path.GetFileName(externSource.Path), "srcsafe.ini", true) != 0)
            {
                result.ErrorMessage = "The path " + externSource.Path + " must point to a srcsafe.ini file.";
                result.Succeeded = false;
                return result;
            }
            
            try
            {
                object[] arguments = new object[] { externSource.Path, externSource.Username, externSource.Password };

                ConnectToVSSDatabaseCallback(new ArrayList(arguments));
            }
            catch (Win32Exception e)
            {
                result.ErrorMessage = "Error with the Impersonation: " + e.Message;
                result.Succeeded = false;
                return result;
            }
            catch (Exception e)
            {
                result.ErrorMessage = "Exception connecting to VSS: " + e.Message;
                result.Succeeded = false;
                return result;
            }

            // Success is set before the probe download. The probe clears it and sets a message
            // only when a fetched file cannot be written.
            result.Succeeded = true;


            // Now let's find a file to check for rights.

            // Some code adapted from MiscSettingsWizardScreen.OnActivateWizardPage()
            ClassicService.IVSStoSOSItem project = null;
            try
            {
                // If the root cannot be opened, project stays null and the test reports an error.
                project = _database.GetVSSItem("$/", false);
            }
            catch (Exception)
            {
                if (project != null)
                {
                    project.Dispose();
                }
                project = null;
            }
            if (project == null)
            {
                result.ErrorMessage = "Could not open the root project $/ in " + externSource.Path + ".";
                result.Succeeded = false;
                return result;
            }
            GetTheFirstFileYouCan(project, ref result);


            return result;
        }

        private void GetTheFirstFileYouCan(ClassicService.IVSStoSOSItem project, ref ConnectionTestResult result)
        {

            ClassicService.VSStoSOSItems files = null;

            //Get files and folders
            ClassicService.VSStoSOSItemType itemType = ClassicService.VSStoSOSItemType.VSSITEMTYPE_ANY;

            files = project.GetItems(false, itemType);
            foreach (ClassicService.IVSStoSOSItem file in files)
            {
                ClassicService.VSStoSOSItemType thtype = file.Type;
                
                if (ClassicService.VSStoSOSItemType.VSSITEMTYPE_FILE == thtype)
                {
                    if (!file.Deleted)
                    {
                        // The probe fetches into a fresh temp directory and does not grant
                        // permissions back.
                        string tempFile = (string)GetFileCallback(new ArrayList( new Object[] {file.Spec, file.VersionNumber, null, true}));
                        if (tempFile == null)
                        {
                            result.Succeeded = false;
                            result.ErrorMessage = "Failed to download a temp file.  Please verify that "
                                                + WindowsIdentity.GetCurrent().Name + " has Full Control of the "
                                                + VaultServiceAPISystem.GetWorkingFolder() + " directory.";
                        }
                        break;
                    }
                }
            }

            // found one!
            if (result.Succeeded || (!result.Succeeded && result.ErrorMessage != ""))
            {
                return;
            }

            //Look in the folders
            foreach (ClassicService.IVSStoSOSItem mini_project in files)
            {
                ClassicService.VSStoSOSItemType thtype = mini_project.Type;
                if (thtype == ClassicService.VSStoSOSItemType.VSSITEMTYPE_PROJECT)
                {
                    if (!mini_project.Deleted)
                    {
                        GetTheFirstFileYouCan(mini_project, ref result);
                    }
                }
                
                if (result.Succeeded || (!result.Succeeded && result.ErrorMessage != ""))
                {
                    return;
                }
            }

        }

		/// <summary>
		/// Find out which version of the Visual SourceSafe automation DLL is installed, and pick the
		/// database interface to use from it.
		/// </summary>
		private void init()
		{
			try
			{
				try
				{
					RegistryKey key = null;
					try
					{
						// The automation DLL's path is read from its COM registration. The 32-bit
						// registry view is tried when the native one has no entry.
						key = Registry.ClassesRoot.OpenSubKey("CLSID\\{783CD4E4-9D54-11CF-B8EE-00608CC9A71F}\\InprocServer32");
						if (key == null)
						{
							key = Registry.ClassesRoot.OpenSubKey("Wow6432Node\\CLSID\\{783CD4E4-9D54-11CF-B8EE-00608CC9A71F}\\InprocServer32");
						}
						if (key != null)
						{
							_pathSSAPI = (string)key.GetValue(string.Empty);
							key.Close();
							key = null;
							if (_pathSSAPI != null && _pathSSAPI.Length > 0)
							{
								FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(_pathSSAPI);
								_versionSSAPI = versionInfo.FileVersion;
							}
						}
					}
					catch (Exception)
					{
					}
					finally
					{
						if (key != null)
						{
							key.Close();
						}
					}

					string versionList = "Visual SourceSafe 6.0d (VS SP6)=^6\\.00\\.31222$; Visual SourceSafe 2005 (all versions)=^8\\.0\\..*$";
					if (versionList != null && versionList.Length > 0)
					{
						string[] entries = versionList.Split(';');
						foreach (string entry in entries)
						{
							if (versionList != null && versionList.Length != 0)
							{
								// Each entry is "name=regex". The pattern is everything after the
								// last '='.
								int separator = entry.LastIndexOf("=");
								if (separator > 0)
								{
									string pattern = entry.Substring(separator + 1);
									if (pattern != null && pattern.Length != 0)
									{
										Regex regex = new Regex(pattern);
										if (regex.IsMatch(_versionSSAPI))
										{
											_bVSSDB_FinishEnumerators = false;
											break;
										}
									}
								}
							}
						}
					}

					if (_versionSSAPI != null && _versionSSAPI.Length > 0)
					{
						int dot = _versionSSAPI.IndexOf(".");
						try
						{
							// The major version is the text before the first dot. For example,
							// "8.0.50727.42" gives 8, which selects the 2005 interface. A version
							// below 6, or text with no dot, leaves 6.
							int majorVersion = Convert.ToInt32(_versionSSAPI.Substring(0, dot));
							if (majorVersion >= 6)
							{
								_nVSSDB_MajorVersion = majorVersion;
							}
						}
						catch
						{
						}
					}

					string message = string.Empty;
					// Major version 7 or higher selects the 2005 interface in CreateVSSDatabase.
					if (_nVSSDB_MajorVersion >= 7)
					{
						message = "SourceOffSite Server will be using the Visual SourceSafe 2005 Interface.";
					}
					else if (!_bVSSDB_FinishEnumerators)
					{
						message = "SourceOffSite Server will be using the Visual SourceSafe 6 (non-enumeration optimized) Interface.";
					}
					else
					{
						message = "SourceOffSite Server will be using the Visual SourceSafe 6 (enumeration completion) Interface.";
					}
					ClassicService.Log.Message(message);
				}
				catch (Exception e)
				{
					ClassicService.Log.Message("Error reading server properties: {0}", e.Message);
				}
			}
			finally
			{
				ClassicService.Log.Message("****************************************************");
				ClassicService.Log.Message("****************************************************");
				ClassicService.Log.Message(string.Empty);
			}
		}


        public void Dispose()
        {
            // The worker thread is only asked to exit here. The database is disposed right after,
            // without waiting for the thread.
            if (workerThread != null)
            {
                workerThread.SetExitFlag();
            }
            if (_database != null)
            {
                _database.Dispose();
            }
        }
       
		/// <summary>
		/// Based on the version of the DLL and the server's settings, return the correct database interface.   Since
		/// the VSS 6.0 and 2005 Interfaces are meant to be used through COM, C# will not automatically figure out the 
		/// correct endpoint, so we cannot cast it.
		/// </summary>
		/// <returns></returns>
		private static ClassicService.IVSStoSOSDatabase CreateVSSDatabase()
		{
			ClassicService.IVSStoSOSDatabase retVal = null;

			if (_nVSSDB_MajorVersion >= 7)
			{
				retVal = new ClassicService.VSS2005Database();
			}
			else
			{
                retVal = new ClassicService.VSS6Database();
			}

			if (retVal == null)
			{
				Log.Message("An error occurred creating the Visual SourceSafe Database interface.");
			}

			return retVal;
		}

		private static bool Is64BitMode()
		{
			// An IntPtr is 8 bytes only in a 64-bit process. The limit is the 32-bit COM server's; under Mono
			// there is no COM and the SourceSafe database is reached in-process, so it doesn't apply.
			return Marshal.SizeOf( typeof( IntPtr ) ) == 8 && Type.GetType( "Mono.Runtime" ) == null;
		}

		// Copied from the older VSSOperations2005Hack File with minor modifications.
		private bool Login(string strDatabase, string username, string password)
		{
			// Copied from VSSOperations.Login.  Not sure why this is here.
			if ( Is64BitMode() )
			{
				throw new Exception( String.Format( "The {0} Server that is installed is 64-bit, or IIS is running in 64-bit mode.  Handoff can only be used with a 32-bit Vault server installation and IIS running in 32-bit mode. For more help, see <a href=http://support.vendor.example/viewtopic.php?p=48415>DorlaRen support.</a>.", Brander.ProductName ) );
			}

			try
			{
				// Remember the username
				// These were SrcRst/SrcRstPassword, which was in the original Login.cs code.  This actually
				// worked better, but I'm not sure about the implications.
				_username = username;

				if (strDatabase == null || username == null || password == null)
				{
					throw new Exception();
				}

				string strCommand = "1";
				if (strCommand == null)
				{
					throw new Exception();
				}

				_database = CreateVSSDatabase();

				// Login to the database
				_database.Open(strDatabase, username, password);
				
				// Some old VSS versions don't support this, so we have to wrap it in a try/catch.
				try
				{
					// A failure while reading ProjectRightsEnabled is ignored. The value is
					// overwritten with false just below in any case.
					_rightsEnabled = _database.ProjectRightsEnabled;
				}
				catch(Exception)
				{
				}

				// In the original Login(), this used to be at the very top.   However, we changed the order, because
				// all of our patched versions of VSS 6 say that rights are enabled, but then make a call after
				// a password-based open that tries to use the digital signature, and throws a COM exception.
				// Obviously it makes no sense for us to say that rights are supported, without anyone logging in,
				// and it does not ship with the digital signature verification process anyway.
				//
				// In older VSS versions, VSS didn't allow you to get the le th d:\srcsafe.ini setting,
				// which we needed to maintain compatability with servers running older versions.  This is no
				// longer an issue, since we do not support VSSs until 2005, which does let us get this setting.
				//
				// 4/14/08 -- We have to override the above, since Ed 6.0 totally ignores the d: parameter.
				//
				_rightsEnabled = false;

				// Get a temp directory for uploading files
				_userTempDir = VaultServiceAPISystem.GetTempDirectory();
				// Temp files for later upload need a directory. Without one, the login fails with
				// 400.
				if (_userTempDir == null)
				{
					throw new ServerException(400);
				}
				return true;
			}
			catch(Exception e)
			{

				// Only COM errors become descriptive exceptions here. Any other exception is
				// rethrown as it is.
				if( !(e is COMException) )
				{
					throw;
				}
				if( !(e is FormatException) && !(e is ServerException) && e is COMException )
				{
					COMException f = (COMException)e;
					// The HRESULT is formatted as lowercase hex with no prefix, so matching uses
					// only its last four digits. For example, 0x8004D68F becomes "8004d68f" and
					// matches HRESULT_NOT_FOUND.
					string errorCode = String.Format("{0:x}",f.ErrorCode);
					if( errorCode.EndsWith(HRESULT_BAD_SRCSAFE_INI) )
					{
						throw new Exception("Bad srcsafe ini");
					}
					if( errorCode.EndsWith( HRESULT_INVALID_PASSWORD ) || errorCode.EndsWith( HRESULT_INVALID_ACCESS_CODE ) )
					{
						throw new Exception("invalid password");
					}
					if( errorCode.EndsWith( HRESULT_USER_NOT_FOUND ) )
					{
						throw new Exception("User not found.");
					}
					else
					{
						throw new Exception("Failed to open the database: " + e.Message + " Please verify that "
							+ WindowsIdentity.GetCurrent().Name
							+ " has Full Control of the "
							+ Path.GetDirectoryName(strDatabase) + " directory." );
					}
					
				}
			}
		
			return false;
		
		}
		
		#region Callbacks

		// This is the callback we give to several methods that were being called from the wrong
		// place relative to impersonation.

		private void EmitUserMessage(string message)
		{
			// Progress messages are dropped when no ProgressFunc is set. Other callers of
			// ProgressFunc invoke it without this check.
			if (ProgressFunc != null)
			{
				// send the progress message back to the calling thread
				ProgressFunc(message);
			}
		}
		public int ConnectToVSSDatabase(string srcsafeiniPath, string username, string password)
		{
			StartWorkerThread();

			// This thread passes a callback back to the caller
			WorkerFunction wf = new WorkerFunction( ConnectToVSSDatabaseCallback );
			ThreadCommand tc = new ThreadCommand( wf, new ArrayList(new object[] {srcsafeiniPath, username, password} ));
			return (int)tc.RunOnThread( workerThread );
		}

		public object ConnectToVSSDatabaseCallback(object parameters)
		{
			ArrayList alParams = (ArrayList)parameters;

			string srcsafeiniPath = (string)(alParams[0]);
			string username = (string)(alParams[1]);
			string password = (string)(alParams[2]);

			// init runs on every connect and re-reads the DLL version into static fields shared by
			// all instances.
			init();
			Login(srcsafeiniPath, username, password);

			EmitUserMessage("Connected to " + srcsafeiniPath + " as " + username);

			return Success;
		}


		/// <summary>
		/// Get the VSS Rights for our current user session.
		/// </summary>
		/// <param name="strProject"></param>
		/// <returns></returns>
		private ClassicService.VSStoSOSRights GetProjectRights(string strProject)
		{
			ClassicService.VSStoSOSRights retVal = (ClassicService.VSStoSOSRights)0;
            // The lock is static, so rights lookups are serialised across all instances.
            lock (_syncGetProjRights)
            {
                int nNumberOfTimesToTry = 0;
                bool gotIt = false;

                // The rights lookup is tried up to 5 times. Each failure is ignored, and the user
                // object is disposed after every attempt.
                for (; gotIt == false && nNumberOfTimesToTry < 5; nNumberOfTimesToTry++)
                {
                    ClassicService.IVSStoSOSUser usr = null;
                    try
                    {
                        usr = _database.GetUser(_username);
                        retVal = usr.GetProjectRights(strProject);
                        gotIt = true;
                    }
                    catch (Exception)
                    {
                        // Do nothing; try again.
                    }
                    finally
                    {
                        if (usr != null)
                        {
                            usr.Dispose();
                        }
                        usr = null;
                    }
                }
                // If all 5 attempts fail, the rights are 0, which callers treat as having no
                // rights set.
                if (gotIt == false && nNumberOfTimesToTry == 5)
                {
                    retVal = (ClassicService.VSStoSOSRights)0;
                }
            }
			
			return retVal;
		}

		/// <summary>
		/// Get this file, and return its path on disk.
		/// </summary>
		/// <param name="strFilePathname"></param>
		/// <param name="version"></param>
		/// <returns></returns>
		private string GetFilePrivate(string strFilePathname, int version)
		{
			// We pass false to the callback for bSendToNewFolder, because we are doing
			// importation.   In importation, we don't have a special folder where we're storing
			// files (like _userTempDir in normal operation), so we want to store our files in SendFiles.
			return (string)GetFileCallback( new ArrayList(new Object[] {strFilePathname, version, null, false} ));
		}
		/// <summary>
		/// Get this file, and return its path on disk.
		/// </summary>
		/// <param name="strFilePathname"></param>
		/// <param name="version"></param>
		/// <returns></returns>
		private string GetFilePrivate(string strFilePathname, int version, bool bSendToNewFolder)
		{
			return (string)GetFileCallback( new ArrayList(new Object[] {strFilePathname, version, null, bSendToNewFolder} ));
		}
		/// <summary>
		/// Get this file, and return its path on disk.
		/// </summary>
		/// <param name="strFilePathname"></param>
		/// <param name="version"></param>
		/// <returns></returns>
		public string GetFile(string strFilePathname, int version, bool bSendToNewFolder)
		{
			return GetFile(strFilePathname, version, null, bSendToNewFolder);
		}

		/// <summary>
		/// Get the file on the VSS thread, and return its path on disk.
		/// </summary>
		/// <param name="strFilePathname">Repository path of the file.</param>
		/// <param name="version">Version of the file.</param>
		/// <param name="label">Label of the file.  Ignored if it's an empty string, or if version != 0.</param>
		/// <returns></returns>
		public string GetFile(string strFilePathname, int version, string label, bool bSendToNewFolder)
		{
			WorkerFunction wf = new WorkerFunction(this.GetFileThenGivePermissionCallback);
			ThreadCommand tc = new ThreadCommand(wf, new ArrayList(new Object[] {strFilePathname, version, label, bSendToNewFolder}));
									
			return (string)tc.RunOnThread(workerThread);
		}
		public object GetFileThenGivePermissionCallback( object parameters )
		{
			string adjustedPath = (string) GetFileCallback( parameters );
			if( adjustedPath != null )
			{
				GiveOldUserFullControl( adjustedPath );
			}
			return adjustedPath;
		}
		public object GetFileCallback( object parameters )
		{
			ArrayList alParams = (ArrayList)parameters;

			string strFilePathname	= (string)(alParams[ 0 ]);
			int    version          = (int)(alParams[ 1 ]);
            string label            = (string)(alParams[ 2 ]);
			bool   bSendToNewFolder = (bool)(alParams[ 3 ]);

			if (strFilePathname == null)
			{
				throw new ServerException(404);
			}

			ClassicService.IVSStoSOSItem file = null;
			try
			{
				file = _database.GetCurrentVSSItem(strFilePathname);
				if (file == null)
				{
					throw new ServerException(401, strFilePathname);
				}

				string strVersion = version.ToString();
                // The label is used only when version is 0 and a label is given. Otherwise the
                // version number string is used, so strVersion is never null.
                if (version == 0 && label != null)
                {
                    strVersion = label;
                }

				if (strVersion != null)
				{
					ClassicService.IVSStoSOSItem file2 = null;
					try
					{
						file2 = file.GetVSSItemByVersion(strVersion);
						// The original item is disposed once the versioned item replaces it. file2
						// is cleared so the catch block cannot dispose it a second time.
						file.Dispose();
						file = file2;
						file2 = null;
						if (file == null)
						{
							throw new ServerException(406, strVersion);
						}
					}
					catch
					{
						if (file2 != null)
						{
							file2.Dispose();
						}
						throw;
					}
				}

				// bSendToNewFolder selects a fresh temp directory. Otherwise the file goes into
				// _userTempDir, which Login sets.
				return (bSendToNewFolder) ? SendFile(file, VaultLib.RepositoryPath.GetFolder(strFilePathname), VaultServiceAPISystem.GetTempDirectory()) 
					: SendFile(file, VaultLib.RepositoryPath.GetFolder(strFilePathname), _userTempDir);
			}
			finally
			{
				if (file != null)
				{
					file.Dispose();
				}
			}
		}
		/// <summary>
		/// This gets this object's content into the destination folder.
		/// </summary>
		/// <param name="file"></param>
		/// <param name="strParentProject"></param>
		/// <returns>The path of the file on disk.</returns>
		private string SendFile(ClassicService.IVSStoSOSItem file, string strParentProject, string destinationdir)
		{
			if (file == null || strParentProject == null)
			{
				return null;
			}

			string name = file.Name;
			string destfile = Path.Combine(destinationdir,name);

			// The copy is fetched replacing any existing file of the same name in the destination.
			ClassicService.VSStoSOSFlags flags = ClassicService.VSStoSOSFlags.VSSFLAG_USERRONO | ClassicService.VSStoSOSFlags.VSSFLAG_REPREPLACE | ClassicService.VSStoSOSFlags.VSSFLAG_CMPFAIL;

			try
			{
				file.Get(destfile, flags);
			}
			catch(Exception e)
			{
				VaultServiceAPISystem.LogMessage( VaultServiceBase.VaultLogEntryType.Error, "Exception getting file from VSS: " + e.Message );
				return null;
			}

			// If Get reported success but no file appeared, a 400 error is thrown instead of
			// returning a missing path.
			if (!File.Exists(destfile ))
			{
				throw new ServerException(400, destfile);
			}
			
			return destfile;
		}

		private void GetProject(string strProject, bool bRecursive)
		{
			if ( strProject == null)
			{
				throw new ServerException(404);
			}
			
			SendFiles(strProject, bRecursive);
		}

		private void SendFiles(string strProject, bool bRecursive)
		{
			if (strProject == null)
			{
				return;
			}

			ClassicService.IVSStoSOSItem project = null;
			try
			{
				project = _database.GetVSSItem(strProject, false);
			}
			catch (Exception)
			{
				if (project != null)
				{
					project.Dispose();
				}
				project = null;
			}
			if (project == null)
			{
				throw new ServerException(401, strProject);
			}
			try
			{
				SendFiles(project, bRecursive, _userTempDir);
			}
			finally
			{
				if (project != null)
				{
					project.Dispose();
				}
			}
		}

		private void SendFiles(ClassicService.IVSStoSOSItem project, bool bRecursive, string strDestinationFolder)
		{
			if (project == null)
			{
				throw new ServerException(401);
			}

			ClassicService.VSStoSOSItemType itemType = ClassicService.VSStoSOSItemType.VSSITEMTYPE_FILE;
			if (bRecursive)
			{
				itemType = ClassicService.VSStoSOSItemType.VSSITEMTYPE_ANY;
			}

			ClassicService.VSStoSOSItems files = null;
			try
			{
				files = project.GetItems(false, itemType);
				foreach (ClassicService.IVSStoSOSItem file in files)
				{
					ClassicService.VSStoSOSItemType thetype = file.Type;
					if (ClassicService.VSStoSOSItemType.VSSITEMTYPE_FILE == thetype)
					{
						// Files are written into the destination folder. Subprojects recurse into
						// a subfolder named after the item.
						SendFile(file, project.Spec, strDestinationFolder);
					}
					else
					{
						SendFiles(file, bRecursive, System.IO.Path.Combine(strDestinationFolder, file.Name));
					}
				}
			}
			finally
			{
				if (files != null)
				{
					files.Dispose();
				}
			}
		}

        #endregion
		
		public VaultExternalHistoryItem[] GetFileHistory(string strFilePathname)
		{
			ThreadCommand tc = new ThreadCommand( new WorkerFunction( GetFileHistoryCallback ), strFilePathname);
			return (VaultExternalHistoryItem[])tc.RunOnThread( workerThread );
		}

		private VaultExternalHistoryItem[] GetFileHistoryCallback(object parameter)
		{
			string strFilePathname = (string)parameter;

			ClassicService.IVSStoSOSItem file = null;
			ClassicService.VSStoSOSVersions versions = null;

			try
			{
				if (strFilePathname == null)
				{
					throw new ServerException(404);
				}

				if (ClassicService.Server.RightsEnabled)
				{
					// RepoItemHisory does not contain directories, but rather files, so get the rights for its parent...
					if (((int)(GetProjectRights(VaultLib.RepositoryPath.GetFolder(strFilePathname))) & 1) == 0)
					{
						throw new ServerException(421, VaultLib.RepositoryPath.GetFolder(strFilePathname));
					}
				}

				file = _database.GetCurrentVSSItem(strFilePathname);
				if (file == null)
				{
					throw new ServerException(401, strFilePathname);
				}

				// Set the flags. New in 2.0 we support all flags. Set the enums to true and get them
				bool bComment = false;
				bComment = true;
				bool bLabel = false;
				bLabel = true;

				// Flags for file versions
				versions = file.GetVersions( 0 );
				// A file with no versions is reported as an error, not as an empty history.
				if (versions.Count == 0)
				{
					throw new ServerException(400);
				}

				bool bError = false;
				ClassicService.IVSStoSOSItem version = null;
				ArrayList history = new ArrayList();
				foreach (ClassicService.IVSStoSOSVersion v in versions)
				{
					try
					{
						version = v.GetVSSItem();
						VaultExternalHistoryItem vh = new VaultExternalHistoryItem();

						// The version number is set only when the historical item has the file's
						// current name. Entries under another name keep the default Version.
						if (string.Compare(version.Name, file.Name, true) == 0)
						{
							vh.Version = v.VersionNumber;
						}
						vh.User = v.Username;
						vh.DateTime = new VaultDateTime(v.Date, VaultDateTime.LocalKind);
						vh.Comment = v.Comment;
						vh.Label = v.Label;
						if (bLabel)
						{
							vh.LabelComment = v.LabelComment;
						}
						if (bComment)
						{
							vh.Action = v.Action;
						}
						history.Add(vh);
					}
					catch (Exception)
					{
						bError = true;
						break;
					}
					finally
					{
						if (version != null)
						{
							version.Dispose();
						}
						version = null;
						if (v != null)
						{
							v.Dispose();
						}
					}
				}

				if (bError)
				{
					throw new ServerException(400);
				}
				return (VaultExternalHistoryItem[])history.ToArray(typeof(VaultExternalHistoryItem));
			}
			finally
			{
				if (versions != null)
				{
					versions.Dispose();
				}
				if (file != null)
				{
					file.Dispose();
				}
			}
		}

		#region Importation
		

		private string vssImportRoot;
		private string vaultImportRoot;

		private string importWorkingFolder;

		private int numberOfDeltas;

        public VSSImportProgressMessage ProgressFunc;
        public VSSImportErrorMessage    ErrorFunc;

		private ArrayList alIgnoredPaths = new ArrayList();

		/// <summary>
		/// this is the function that bootstraps the VSS importation
		/// </summary>
		/// <param name="vssPath"></param>
		/// <param name="vaultPath"></param>
		/// <param name="createRoot"></param>
		/// <param name="requests"></param>
		public void ImportProject(string vssPath, string vaultPath, bool createRoot, int importRunID, ref ArrayList requests)
		{
			WorkerFunction wf = new WorkerFunction( ImportProjectCallback );
			ThreadCommand tc = new ThreadCommand( wf, new ArrayList( new object[] { vssPath, vaultPath, createRoot, importRunID } ) );

			requests = (ArrayList)tc.RunOnThread( workerThread );
		}
		public object ImportProjectCallback( Object parameters )
		{
			ArrayList requests = new ArrayList();

			ArrayList alParams = (ArrayList) parameters;
			string vssPath   = (string) alParams[0];
			string vaultPath = (string) alParams[1];
			bool createRoot  = (bool)   alParams[2];
			int importRunID = (int)alParams[3];

			// recursive function will go here.
			ImportProjectRecursive(vssPath, vaultPath, createRoot, importRunID, ref requests);
			// Files created by the worker thread's identity are made accessible to the identity
			// that constructed this object.
			if (importWorkingFolder != null)
			{
				GiveOldUserFullControl(importWorkingFolder);
			}
                
			return requests;
		}
		private void ImportProjectRecursive(string vssPath, string vaultPath, bool createRoot, int importRunID, ref ArrayList requests)
		{
			// The roots are set only on the first call, so recursive calls keep the top-level
			// paths. These fields are not reset between imports on the same instance.
			if (vssImportRoot == null)
			{
				vssImportRoot = VaultLib.RepositoryPath.CleanPath(vssPath);
				EmitUserMessage("Importing VSS Path " + vssImportRoot);
			}
			if (vaultImportRoot == null)
			{
				vaultImportRoot = VaultLib.RepositoryPath.CleanPath(vaultPath);
				EmitUserMessage("Importing into Vault Path " + vaultImportRoot);
			}

			ClassicService.IVSStoSOSItem project = null;
			try
			{
				project = _database.GetVSSItem(vssPath, false);
			}
			catch (Exception)
			{
				if (project != null)
				{
					project.Dispose();
				}
				project = null;
			}
			if (project == null)
			{
				throw new ServerException(401, vssPath);
			}
			EmitUserMessage("Processing " + vssPath);

			// This is called before GetPinnedHistory. The same order is kept wherever pinned
			// history is read.
			project.PreProcess4GetFileList();

			// Get the history of this item and put it some where
			System.Collections.Specialized.HybridDictionary history = project.GetPinnedHistory();

			// createRoot is false only for the top call, if the caller chooses so. Every subfolder
			// is created, because the recursion passes true.
			if (createRoot)
			{
				VaultRequestAddFolder arf = new VaultRequestAddFolder();
				arf.ItemPath = vaultPath;
				requests.Add(arf);

				VaultRequestChangeExtProperty sep = new VaultRequestChangeExtProperty();
				sep.ItemPath = vaultPath;
				sep.Comment = "Associating this folder with the VSS folder " + project.Spec;
				sep.NameValuePairs = new string[][]
					{
						new string[] {"externid", "path", "importrun"},
						new string[] { ExternID.ToString(), project.Spec, importRunID.ToString() }
					};

				requests.Add(sep);
			}




			//Get files and folders
			ClassicService.VSStoSOSItemType itemType = ClassicService.VSStoSOSItemType.VSSITEMTYPE_ANY;
			ClassicService.VSStoSOSItems subProjects = null;
			try
			{
				subProjects = project.GetItems(false, itemType);
				foreach (ClassicService.IVSStoSOSItem subProject in subProjects)
				{
					ClassicService.VSStoSOSItemType thtype = subProject.Type;
					if (ClassicService.VSStoSOSItemType.VSSITEMTYPE_FILE == thtype)
					{
						// ignore something if we know it's busted (from a previous error)
						if (this.alIgnoredPaths.BinarySearch(subProject.Spec.ToLower(), StringComparer.CurrentCulture) < 0)
						{
							// ignore something if the data has been deleted, or if it's part of a share that we've already 
							// created, or if it's part of a share that's going to be completely deleted.
							if (!subProject.Deleted
								&& (!this.IsSharedNotCountingDeletedItems(subProject))
								&& (!subProject.IsPinned(history)))
							{
								try
								{
									requests.Add(CreateRequestAddFile(subProject.Spec, VaultLib.RepositoryPath.Combine(vaultPath, this.CleanName(subProject.Name)), -1));

									VaultRequestChangeExtProperty sep = new VaultRequestChangeExtProperty();
									sep.ItemPath = VaultLib.RepositoryPath.Combine(vaultPath, this.CleanName(subProject.Name));
									sep.Comment = "Associating this file with the VSS file " + subProject.Spec;
									sep.NameValuePairs = new string[][]
										{
											new string[] {"externid", "path", "importrun"},
											new string[] { ExternID.ToString(), subProject.Spec, importRunID.ToString() }
										};
									requests.Add(sep);
								}
								catch (Exception e)
								{
									string populateProjectProgressMessage = "Exception creating add request for " + subProject.Spec + ": " + e.Message;
									VaultServiceAPISystem.LogMessage( VaultServiceBase.VaultLogEntryType.Error, e, "Exception creating add request for {0}: ", subProject.Spec);

									ErrorFunc.Invoke( populateProjectProgressMessage );

									// The failing path is remembered in lowercase, so the later
									// share and pin passes skip it.
									alIgnoredPaths.Add(subProject.Spec.ToLower());
									alIgnoredPaths.Sort();
								}
							}
						}
					}
					else
					{
						ImportProjectRecursive(subProject.Spec, VaultLib.RepositoryPath.Combine(vaultPath, this.CleanName(subProject.Name)), true, importRunID, ref requests);
					}
				}
			}
			finally
			{
				if (subProjects != null)
				{
					subProjects.Dispose();
				}
			}
		}
		private string CleanName(string fileOrFolderName)
		{
			// Trailing dots are stripped. For example, "notes.." becomes "notes", and a name made
			// only of dots becomes empty.
			while (fileOrFolderName.EndsWith("."))
			{
				fileOrFolderName = fileOrFolderName.Substring(0, fileOrFolderName.Length - 1);
			}
			return fileOrFolderName;
		}

		private string GetVaultPathFromVSSPath(string vssPath)
		{
			// A path shorter than the import root maps to the Vault root itself.
			if (vssPath.Length < vssImportRoot.Length)
			{
				return VaultLib.RepositoryPath.CleanPath(vaultImportRoot);
			}
			// The remainder after the root is appended after a slash. For example, with root $/a
			// and Vault root $/b, $/a/x/f.txt becomes "$/b" + "/" + "/x/f.txt" before CleanPath.
			return VaultLib.RepositoryPath.CleanPath(vaultImportRoot + "/" + vssPath.Substring(vssImportRoot.Length));
		}
		
		Hashtable isSharedHash = new Hashtable();
        ArrayList LinksThatHaveBeenShared = new ArrayList();
        ArrayList alBustedShares = new ArrayList();
        Hashtable htLinksThatWeveSeen = new Hashtable();

		private bool IsSharedNotCountingDeletedItems(IVSStoSOSItem item)
		{
			// The result is cached per spec. After one link is examined, all of its non-deleted
			// links are marked shared, so they are not looked up again.
			if (this.isSharedHash.ContainsKey(item.Spec))
			{
				return (bool)isSharedHash[item.Spec];
			}
			else
			{
				ClassicService.VSStoSOSItems links = this.GetItemLinks(item, false);

				// The links list includes the item itself, so a count of 1 means the file is not
				// shared. Deleted links are only subtracted when there is more than one.
				int nonDeletedLinks = links.Count;

				if (nonDeletedLinks > 1)
				{
					foreach (ClassicService.IVSStoSOSItem link in links)
					{
						if (link.Deleted)
						{
							nonDeletedLinks--;
						}
					}
				}

				// Only the item itself is cached as false. Links are cached only when the item is
				// shared.
				this.isSharedHash[item.Spec] = ( nonDeletedLinks > 1 );

				if (nonDeletedLinks > 1)
				{
					foreach (ClassicService.IVSStoSOSItem link in links)
					{
						if (!link.Deleted)
						{
							this.isSharedHash[ link.Spec ] = true;
						}
					}
				}


				return (nonDeletedLinks > 1);
			}
		}

		/// <summary>
		/// Sometimes VSS will bust links.   This method fixes that.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="bExtraParanoind"></param>
		/// <returns></returns>
		private ClassicService.VSStoSOSItems GetItemLinks(ClassicService.IVSStoSOSItem item, bool bExtraParanoind)
		{
			// With false, the links VSS returns are used as they are. With true, the method also
			// merges in any links that the other links report but this item's list lacks.
			if (! bExtraParanoind)
			{
				// This will be the case if we're not using exotic versions of VSS (right now, Ed 6 and VSS 2005).
				return item.GetLinks();
			}
			else
			{
				ArrayList repairedSet = new ArrayList();
				ClassicService.VSStoSOSItems returnVal = item.GetLinks();

				// This is an iteration over what VSS gives us.
				ClassicService.VSStoSOSItems itemLinks = item.GetLinks();

				foreach (ClassicService.IVSStoSOSItem eachLink in itemLinks)
				{
					repairedSet.Add(eachLink.Spec.ToLower());
				}
				// The set is kept sorted with CurrentCulture, so BinarySearch with the same
				// comparer can find entries.
				repairedSet.Sort(StringComparer.CurrentCulture);

				if (repairedSet.BinarySearch(item.Spec.ToLower(), StringComparer.CurrentCulture) < 0)
				{
					ProgressFunc("That's strange:  I expected that this would have its own self in the links list.  " + item.Spec);
				}

				foreach (ClassicService.IVSStoSOSItem eachLink in itemLinks)
				{
					// The next version of GearUp is *almost* fully debugged, such that we no longer have a need to do this.
					// as long as the user has done an appropriate ssphysical and sscompact.
					ClassicService.VSStoSOSItems subItems = eachLink.GetLinks();
					if (itemLinks.Count != subItems.Count)
					{
						ProgressFunc("Weird " + item.Spec + " had " + itemLinks.Count + " shares, but " + eachLink.Spec + " had " + subItems.Count);
					}

					foreach (ClassicService.IVSStoSOSItem subItem in subItems)
					{
						
						string subItemStr = subItem.Spec.ToLower();
						if (repairedSet.BinarySearch(subItemStr, StringComparer.CurrentCulture) < 0)
						{
							// amazingly, we've found a busted link
							repairedSet.Add(subItemStr);
							repairedSet.Sort(StringComparer.CurrentCulture);

							returnVal.Add(subItem);

							
							ProgressFunc("A VSS item had a busted share list.  " + item.Spec + " should have included " + subItem.Spec);
						}
					}
				}
				return returnVal;
			}
		}
		public object CreateShareChangesCallback(object parameters)
		{
			ArrayList requests = new ArrayList();

			ArrayList alParams = (ArrayList)parameters;
			string vssPath = (string)alParams[ 0 ];
			string vaultPath = (string)alParams[ 1 ];
			int importRunID = (int)alParams[ 2 ];

			// recursive function will go here.
			CreateShareChangesRecursive(vssPath, vaultPath, importRunID, ref requests);
			if (importWorkingFolder != null)
			{
				GiveOldUserFullControl(importWorkingFolder);
			}

			return requests;
		}
		public void CreateShareChanges(string vssPath, string vaultPath, int importRunID, ref ArrayList requests)
		{
			WorkerFunction wf = new WorkerFunction( CreateShareChangesCallback );
			ThreadCommand tc = new ThreadCommand( wf, new ArrayList( new object[] { vssPath, vaultPath, importRunID } ) );

			requests = (ArrayList)tc.RunOnThread( workerThread );
		}
		private void CreateShareChangesRecursive(string vssPath, string vaultPath, int importRunID, ref ArrayList requests)
		{
			ClassicService.IVSStoSOSItem project = null;
			try
			{
				project = _database.GetVSSItem(vssPath, false);
			}
			catch (Exception)
			{
				if (project != null)
				{
					project.Dispose();
				}
				project = null;
			}
			if (project == null)
			{
				throw new ServerException(401, vssPath);
			}

			// after comparisons, this becomes VSSPathRoot, which must be properly cased.
			string nonCasedVSSImportRoot = vssImportRoot.ToLower();

			ClassicService.VSStoSOSItemType itemType = ClassicService.VSStoSOSItemType.VSSITEMTYPE_ANY;
			ClassicService.VSStoSOSItems subProjects = null;
			try
			{
				subProjects = project.GetItems(false, itemType);
				
                project.PreProcess4GetFileList();

				foreach (ClassicService.IVSStoSOSItem subProject in subProjects)
				{
					ClassicService.VSStoSOSItemType thtype = subProject.Type;
					if (ClassicService.VSStoSOSItemType.VSSITEMTYPE_FILE == thtype)
					{
						// ignore something if we know it's busted (from a previous error)
						if (this.alIgnoredPaths.BinarySearch(subProject.Spec.ToLower(), StringComparer.CurrentCulture) < 0)
						{
							bool isShared = this.IsSharedNotCountingDeletedItems(subProject);
							// The pinned history is read per file from the parent project.
							bool itemIsPinned = subProject.IsPinned(project.GetPinnedHistory());	// Used to be outside of the loop!!!
							bool alreadyInLinks = this.LinksThatHaveBeenShared.BinarySearch(subProject.Spec.ToLower(), StringComparer.CurrentCulture) >= 0;

							// ignore something if the data has been deleted, or if it's part of a share that we've already 
							// created, or if it's part of a share that's going to be completely deleted.
							if (!subProject.Deleted && (!alreadyInLinks) && ((isShared)
								|| (itemIsPinned)))
							{
								bool bSkipAdd = false;

								// We have no way of detecting whether the next link is on a different branch...
								// so, we'll start by looking for all cases:
								// No "previous" link.
								if (!isShared && !itemIsPinned)
								{
									// not possible (unless busted) we never add the item if it's not shared, like this!!
									bSkipAdd = true;
								}


								ClassicService.VSStoSOSItems links = null;
								if (isShared)
								{
									// do verification that all of our links contain ourself in their links collection.
									// (this is necessary to cover a MR, that occurred with a MiF change and VSS 6.0
									// interface, where one of the files was screwed when creating a share opposed to a copy.
									// see comment below where we research to make sure that the assumption holds ...
									// that the other direction is also true.)
									links = this.GetItemLinks(subProject, false);
									bool bLinksContainSelf = false;
									foreach (ClassicService.IVSStoSOSItem link in links)
									{	
										if (String.Compare(link.Spec, subProject.Spec, true) == 0)
										{
											bLinksContainSelf = true;
											break;
										}
									}

									// A shared item whose links do not contain itself is treated
									// as corrupt. The loop below merges in earlier corrupt items
									// that share a link with it.
									if (!bLinksContainSelf)
									{
										ErrorFunc("VSS Corruption: "
											+ subProject.Spec + " is not in its own links.");

										foreach (string brokenLinkString in alBustedShares)
										{

											IVSStoSOSItem brokenItem = _database.GetVSSItem(brokenLinkString, false );
											bool foundSharedRelationship = false;

											foreach( IVSStoSOSItem brokenItemLink in GetItemLinks(brokenItem, false ) )
											{
												foreach( IVSStoSOSItem firstLink in links )
												{
													if (String.Compare(brokenItemLink.Spec, firstLink.Spec, true) == 0)
													{
														links.Add(brokenItem);
														foundSharedRelationship = true;
														break;
													}
												}
												if (foundSharedRelationship)
												{
													break;
												}
											}
										}
										links.Add(subProject);
										alBustedShares.Add(subProject.Spec);

										// Attempt to refind this link in an earlier part of the actions list:
										// This will fix a bustedness where the only previous link was deleted,
										// but this merit additional research (as it does provide multiple versions for MiFs
										// that contain no new data.
										//
										// This will also screw up a case where a file is unpinned by the time we get to pinning
										// earlier in the process.   This is alot harder to detect since we don't have any indication
										// that we've already done the copy rather than a share.
										int startIndex = 0;
										int count = 0;
										// If any link already produced requests earlier, those
										// requests are removed. The share is then rebuilt from
										// this item with the merged links.
										if (HaveWeAlreadySeenThis(links, ref startIndex, ref count))
										{
											// RemoveRange shifts later requests down, so the
											// stored ranges must be shifted by the same count.
											requests.RemoveRange(startIndex, count);
											ClearFromTheAlreadySeenList(links, startIndex, count);

											bSkipAdd = false;
										}
									}



								}
								this.AddShareRequests(bSkipAdd, isShared, itemIsPinned, nonCasedVSSImportRoot, vaultPath, importRunID, subProject, links, requests);


								// there is another MR in here, where it's possible that we're dealing with 2 copies
								// rather than a true share.  it's possible that this type of of mr will happen.
							}
						}
					}
					else
					{
						CreateShareChangesRecursive(subProject.Spec, VaultLib.RepositoryPath.Combine(vaultPath, this.CleanName(subProject.Name)), importRunID, ref requests);
					}
				}
			}
			finally
			{
				if (subProjects != null)
				{
					subProjects.Dispose();
				}
			}
		}
		/// <summary>
		/// This returns the first recorded range found for any of the links. startIndex and count
		/// are only meaningful when it returns true.
		/// </summary>
		private bool HaveWeAlreadySeenThis(ClassicService.VSStoSOSItems links, ref int startIndex, ref int count)
		{
			foreach (ClassicService.IVSStoSOSItem link in links)
			{
				int[] link2 = (int[])htLinksThatWeveSeen[link.Spec.ToLower()];
				if (link2 != null)
				{
					startIndex = link2[0];
					count      = link2[1];
					return true;
				}
			}
			return false;
		}
		private bool ClearFromTheAlreadySeenList(ClassicService.VSStoSOSItems links, int startIndex, int count)
		{
			foreach (ClassicService.IVSStoSOSItem link in links)
			{
				htLinksThatWeveSeen.Remove(link.Spec.ToLower());
			}

			// The keys are copied into a list first, because a Hashtable cannot have its values
			// reassigned while its Keys collection is being enumerated.
			ArrayList arrLinks = new ArrayList(htLinksThatWeveSeen.Keys);

			foreach (string link in arrLinks)
			{
				int[] value = (int[])htLinksThatWeveSeen[link];
				// Entries that sat after the removed range slide down by the removed count. For
				// example, with startIndex 5 and count 4, an entry recorded at 12 becomes 8.
				if (value[0] >= startIndex)
				{
					htLinksThatWeveSeen[link] = new Int32[]{value[0] - count, value[1]};
				}
			}
			return false;
		}
		private void AddShareRequests(bool bSkipAdd, bool isShared, bool itemIsPinned, string nonCasedVSSImportRoot, string vaultPath, int importRunID, ClassicService.IVSStoSOSItem item, ClassicService.VSStoSOSItems links, ArrayList requests)
		{
			int startIndex = requests.Count;

			if (!bSkipAdd)
			{
				ArrayList versions = new ArrayList();
				int    latestVersion = -1;

				if (isShared)
				{
					foreach (ClassicService.IVSStoSOSItem link in links)
					{
						try
						{
							// skip deleted ones, because we are in the context of an IsShared
							// that does not include ones that have been deleted.
							if (link.Deleted)
							{
								continue;
							}
							// same with ones that don't fall beneath the import root.
							if (!RepositoryPath.IsAncestorOf(nonCasedVSSImportRoot, link.Spec.ToLower()))
							{
								// This comparison is done in lowercase on both sides, because
								// nonCasedVSSImportRoot was lowercased by the caller.
								continue;
							}
							// Don't use this: link.GetParent().GetProject();
							// We may have a problem if GetParent() happens across a share.
							// when the share is in progress.  GetParent() is the spot that can
							// sometimes return a VSSProject downstream, and can therefore be the
							// cause of why we need to getlinks/setlinks down below.
							ClassicService.IVSStoSOSItem link2 = null;
							try
							{
								link2 = link.GetParent();
							}
							catch (Exception e)
							{
								VaultServiceAPISystem.LogMessage( VaultServiceBase.VaultLogEntryType.Error, e, "Exception looking for the parent of {0} ", link.Spec );

								ErrorFunc("Exception looking for the parent of " + link.Spec
									+ " Error: " + e.Message);
								// bad... try to recover at least some data.
								continue;
							}
							// PreProcess4GetFileList is called on the parent before its pinned
							// history is read, which is the same order used in
							// ImportProjectRecursive.
							link2.PreProcess4GetFileList();
							System.Collections.Specialized.HybridDictionary history = link2.GetPinnedHistory();

							// A pinned link adds its pinned version to the list. An unpinned link
							// only sets latestVersion, so the last unpinned link seen wins.
							if (link.IsPinned(history))
							{
								versions.Add(link.VersionNumber);
							}
							else
							{
								latestVersion = link.VersionNumber;
							}
						}
						catch (Exception e)
						{
							string populateProjectProgressMessage = "Exception creating share for " + item.Spec + ": " + e.Message;
							VaultServiceAPISystem.LogMessage( VaultServiceBase.VaultLogEntryType.Error, e, "Exception creating share for {0}: ", link.Spec);

							ErrorFunc(populateProjectProgressMessage);
							alIgnoredPaths.Add(link.Spec.ToLower());
							alIgnoredPaths.Sort();
						}
					}
				}
				else if (itemIsPinned)
				{	
					versions.Add(item.VersionNumber);
				}

				// This has to run throughout the entire history of the file, and could potentially be very slow if
				// the file has a LOT of history.
				ArrayList failures = new ArrayList();
				// latestVersion is still -1 when every link was pinned, was deleted, or lay
				// outside the import root. It is then taken from the file's own history.
				if (latestVersion == -1)
				{
					// get the version we should upload to so that we can attempt to pin afterwards
					ClassicService.VSStoSOSVersions vssVersions = item.GetVersions(0);
					try
					{
						foreach (ClassicService.IVSStoSOSVersion version in vssVersions)
						{
							try
							{
								// Only a history entry whose VersionSpec equals the item's own
								// spec is accepted. The first match is used.
								if (String.Compare(version.VersionSpec, item.Spec, true) != 0)
								{
									continue;
								}
							}
							catch (Exception e)
							{
								failures.Add("Caught an exception while trying to figure out what the latest version of " + item.Spec + " is in VSS.  " + e.Message);
								continue;
							}
							latestVersion = version.VersionNumber;
							break;
						}
					}
					finally
					{
						if (vssVersions != null)
						{
							vssVersions.Dispose();
						}
					}
				}


				// add the latest version to the list regardless (we don't want to check it back into VSS)
				versions.Add(latestVersion);

				if (versions.Count > 0)
				{
					// The versions are sorted ascending, so the first distinct version becomes an
					// add and each later one becomes a check-in against the one before it. For
					// example, {7, 3, 9, 7} sorts to {3, 7, 7, 9}: add 3, check in 7 over 3, then
					// 9 over 7. The repeated 7 is skipped.
					versions.Sort();
				}

				int previousVersion = -1;


				bool addedSomething = true;

				if (versions.Count >= 1)
				{
					for (int i = 0; i < versions.Count; i++)
					{
						// Equal neighbouring versions are skipped, so a version pinned by several
						// links produces only one request.
						if (previousVersion != (int)versions[i])
						{
							if (addedSomething)
							{
								VaultRequestVSSAddFile rcif;
								try
								{
									rcif = CreateRequestAddFile(item.Spec, VaultLib.RepositoryPath.Combine(vaultPath, this.CleanName(item.Name)), (int)versions[i]);
								}
								catch (Exception e)
								{
									failures.Add("Could not add initial version of shared file " + item.Spec + " (version: " + (int)versions[i] + ") Error: " + e.Message );
									// If an add fails, addedSomething stays true, so the next
									// higher version is tried as the initial add instead.
									continue;
								}
								if ((int)versions[i] != latestVersion)
								{
									rcif.Comment = "Added at VSS version " + (int)versions[i] + " since there is at least one share link pinned to that version.";
								}
								else
								{
									rcif.Comment = "Added VSS version " + (int)versions[i] + ", which was the latest version in VSS at the time.";
								}
								requests.Add(rcif);

								VaultRequestChangeExtProperty crep = new VaultRequestChangeExtProperty();
								crep.ItemPath = VaultLib.RepositoryPath.Combine(vaultPath, this.CleanName(item.Name));
								crep.Comment = "Associating this file with the VSS file " + item.Spec;
								crep.NameValuePairs = new string[][]
									{
										new string[] {"externid", "path", "importrun"},
										new string[] { ExternID.ToString(), item.Spec, importRunID.ToString() }
									};
								requests.Add(crep);

								addedSomething = false;
							}
							else
							{
								VaultRequestVSSCheckIn rci;

								try
								{
									rci = CreateRequestCheckIn(item.Spec, VaultLib.RepositoryPath.Combine(vaultPath, this.CleanName(item.Name)), previousVersion, (int)versions[i]);
								}
								catch (Exception e)
								{
									failures.Add("Could not create checkin for a version of shared file " + item.Spec + " (version: " + (int)versions[i] + ") Error: " + e.Message);
									continue;
								}
								if ((int)versions[i] != latestVersion)
								{
									rci.Comment = "Checked in VSS version " + versions[i] + " since there is at least one share link pinned to that version.";
								}
								else
								{
									rci.Comment = "Checked in VSS version " + versions[i] + ", which was the latest version in VSS at the time.";
								}
								requests.Add(rci);
							}
							previousVersion = (int)versions[i];
						}
					}
					// When addedSomething is still true, no version could be added at all. The
					// file is then put on the ignore list, so the later share and pin passes skip
					// it.
					if (addedSomething)
					{
						if (failures.Count > 0)
						{
							foreach (string failure in failures)
							{
								VaultServiceAPISystem.LogMessage( VaultServiceBase.VaultLogEntryType.Error, failure );
							}
							ErrorFunc(string.Format("Encountered {0} VSS error(s) while importing {1} Please inspect the file, and check the {2} Server Log for more information.", failures.Count, item.Spec, Brander.ProductName) );
						}
						ErrorFunc(string.Format("VSS CORRUPTION:  Couldn't add any version of {0} Please manually add this file.  See the {1} Server Log for more information.", item.Spec, Brander.ProductName ) );
						alIgnoredPaths.Add(item.Spec.ToLower());
						alIgnoredPaths.Sort();
						return;
					}
					else if (failures.Count > 0)
					{
						foreach (string failure in failures)
						{
							VaultServiceAPISystem.LogMessage( VaultServiceBase.VaultLogEntryType.Error, failure );
						}
						ErrorFunc(string.Format("Encountered {0} VSS error(s) while importing {1}. Please inspect the file, and check the {2} Server Log for more information.", failures.Count, item.Spec, Brander.ProductName) );
					}
				}
			}
			
			
			// all of these links have been shared.   we don't need to check them for anything.
			if (links != null)
			{
				ProgressFunc("Examining shared file with " + links.Count + " links: " + item.Spec);
				foreach (ClassicService.IVSStoSOSItem link in links)
				{
					if (!link.Deleted)
					{
						try
						{
							link.GetParent();
						}
						catch (Exception e)
						{
							VaultServiceAPISystem.LogMessage( VaultServiceBase.VaultLogEntryType.Error, e, "Exception looking for the parent of {0}: ", link.Spec);
							ErrorFunc("Exception looking for the parent of " + link.Spec 
								+ " Error: " + e.Message);
							continue;
						}

						if (String.Compare(link.Spec, item.Spec, true) != 0)
						{
							bool getOut = false;


							// for each link, create a share request of the file in the VaultRepository.
							// also, verify that the share should be created...
							// we don't want to create a request for a link that points outside
							// of the VSS Root.
							string normCompareStr = link.Spec.ToLower();
							// Links outside the import root get no share request, but they are
							// still marked as shared below.
							if (!VaultLib.RepositoryPath.IsAncestorOf(nonCasedVSSImportRoot, normCompareStr))
							{
								getOut = true;
								continue;
							}

							if (!getOut)
							{
								VaultRequestShare ars = new VaultRequestShare();
								// Share requests use paths mapped from the import root, not the
								// vaultPath passed in.
								ars.ItemPath = GetVaultPathFromVSSPath(item.Spec);
								ars.DestFolderPath = GetVaultPathFromVSSPath(VaultLib.RepositoryPath.GetFolder(link.Spec));
								requests.Add(ars);
							}
						}
						// Every non-deleted link is recorded, including the item itself. This way
						// CreateShareChangesRecursive skips the other links when it reaches them
						// later.
						LinksThatHaveBeenShared.Add(link.Spec.ToLower());
						// LinksThatHaveBeenShared must stay sorted with the same comparer, because
						// it is read with BinarySearch.
						LinksThatHaveBeenShared.Sort(StringComparer.CurrentCulture);
					}
				}



			}
			else if (isShared && links == null)
			{
				ErrorFunc("This shouldn't happen! " + item.Spec + " has no share links. ");
			}
			// This records where this item's requests start in the list and how many there are. A
			// later busted-share repair can then remove exactly that range with RemoveRange.
			int count = requests.Count - startIndex;
			htLinksThatWeveSeen[item.Spec.ToLower()] = new int[]{startIndex, count};
			VaultServiceAPISystem.LogMessage( VaultServiceBase.VaultLogEntryType.Information, item.Spec.ToLower() + " positions: " + ((int[])htLinksThatWeveSeen[item.Spec.ToLower()])[0] + ", " + ((int[])htLinksThatWeveSeen[item.Spec.ToLower()])[1] );
		}
		public object CreatePinChangesCallback(object parameters)
		{
			ArrayList requests = new ArrayList();

			ArrayList alParams = (ArrayList)parameters;
			string vssPath = (string)alParams[ 0 ];
			string vaultPath = (string)alParams[ 1 ];

			// recursive function will go here.
			CreatePinChangesRecursive(vssPath, vaultPath, ref requests);
			if (importWorkingFolder != null)
			{
				GiveOldUserFullControl(importWorkingFolder);
			}

			return requests;
		}

		public void CreatePinChanges(string vssPath, string vaultPath, ref ArrayList requests)
		{
			WorkerFunction wf = new WorkerFunction( CreatePinChangesCallback );
			ThreadCommand tc = new ThreadCommand( wf, new ArrayList( new object[] { vssPath, vaultPath } ) );

			requests = (ArrayList)tc.RunOnThread( workerThread );
		}
		private void CreatePinChangesRecursive(string vssPath, string vaultPath, ref ArrayList requests)
		{
			ClassicService.IVSStoSOSItem project = null;
			try
			{
				project = _database.GetVSSItem(vssPath, false);
			}
			catch (Exception)
			{
				if (project != null)
				{
					project.Dispose();
				}
				project = null;
			}
			if (project == null)
			{
				throw new ServerException(401, vssPath);
			}

            project.PreProcess4GetFileList();

			// after comparisons, this becomes VSSPathRoot, which must be properly cased.
			string nonCasedVSSImportRoot = vssImportRoot.ToLower();

			ClassicService.VSStoSOSItemType itemType = ClassicService.VSStoSOSItemType.VSSITEMTYPE_ANY;

			ClassicService.VSStoSOSItems subProjects = null;
			try
			{
				ProgressFunc("Searching " + project.Spec + " for pinned items.");


				subProjects = project.GetItems(false, itemType);
				foreach (ClassicService.IVSStoSOSItem subProject in subProjects)
				{
					ClassicService.VSStoSOSItemType thtype = subProject.Type;
					if (ClassicService.VSStoSOSItemType.VSSITEMTYPE_FILE == thtype)
					{
						// filter out ignored files, so we don't delete
						if (this.alIgnoredPaths.BinarySearch(subProject.Spec.ToLower(), StringComparer.CurrentCulture) < 0)
						{
							// The pinned history is read from the parent project for each file, in
							// the same way as in the share pass.
							if (!subProject.Deleted && subProject.IsPinned(project.GetPinnedHistory()))
							{
								// This file is pinned!
								VaultRequestVSSPin rp = new VaultRequestVSSPin();
								// The pin records the VSS version, and the Vault path is mapped
								// from the import root.
								rp.VSSVersion = subProject.VersionNumber;

								rp.ItemPath = GetVaultPathFromVSSPath(subProject.Spec);

								requests.Add(rp);
							}
						}
					}
					else
					{
						CreatePinChangesRecursive(subProject.Spec, VaultLib.RepositoryPath.Combine(vaultPath, this.CleanName(subProject.Name)), ref requests);
					}
				}
			}
			finally
			{
				if (subProjects != null)
				{
					subProjects.Dispose();
				}
			}
			project.PreProcess4GetFileList();
		}

		private VaultRequestVSSAddFile CreateRequestAddFile(string vsspath, string vaultpath, int version)
		{
			VaultRequestVSSAddFile rq = new VaultRequestVSSAddFile();
			rq.ItemPath = vaultpath;
                    
			// Create new File info.
			FileCRC32 checksum = new FileCRC32();
			ClassicService.IVSStoSOSItem curFile = _database.GetCurrentVSSItem(vsspath);

			// -1 means "use the current version". The resolved number is stored in VSSVersion and
			// in the comment.
			if (version == -1)
			{
				version = curFile.VersionNumber;
			}
	        
			// This fetches into _userTempDir, because the two-argument overload passes false for
			// bSendToNewFolder.
			string strFilePath = GetFilePrivate( vsspath, version );

			if (strFilePath == null)
			{
				throw new Exception("Could not add version " + version + " of " + vsspath);
			}

			rq.FileCRC = checksum.GetCRC( strFilePath );
			System.IO.FileInfo size = new System.IO.FileInfo(strFilePath);
			rq.FileLength = size.Length;
			bool bCheckedOut = false;


			// We use the current time since I'm not sure what the date was for a file during a checkout.
			DateTime dt = DateTime.Now;
			int lang = 0;

			// The timestamp comes from GetVSSVersionInfo. DateTime.Now is only the initial value
			// of the out variable.
			curFile.GetVSSVersionInfo(out dt, out lang);

			rq.TimeStamp = new VaultDateTime( dt, VaultDateTime.LocalKind );
	        
			string newDeltaPath = CreateDelta(null, strFilePath, bCheckedOut);
			
			// The uncompressed copy is deleted once the delta exists. Only the delta is uploaded,
			// via UploadedFilename.
			File.Delete(strFilePath);	// Don't need this uncompressed anymore
			    
			System.IO.FileInfo deltaSize = new System.IO.FileInfo(newDeltaPath);
			rq.FileDeltaLength = deltaSize.Length;

			rq.FileUploaded = true;
			rq.UploadedFilename = newDeltaPath;
            rq.VSSVersion = version;

			rq.Comment = "Added at VSS version " + version + ", which was the latest version in VSS at the time.";
			return rq;
		}

		private VaultRequestVSSCheckIn CreateRequestCheckIn(string vsspath, string vaultpath, int baselineVSSVersion, int version)
		{
			EmitUserMessage("Creating Checkin request for version " + version + " of " + vsspath);

			VaultRequestVSSCheckIn rq = new VaultRequestVSSCheckIn();
			rq.ItemPath = vaultpath;


			// Create new File info.
			FileCRC32 checksum = new FileCRC32();
			ClassicService.IVSStoSOSItem curFile = _database.GetCurrentVSSItem(vsspath);

			if (version == -1)
			{
				version = curFile.VersionNumber;
			}


			// The check-in fetches into a fresh temp directory, because both calls pass true.
			string strFilePath = GetFilePrivate( vsspath, version, true );



			if (strFilePath == null)
			{
				throw new Exception("Could not check in version " + version + " of " + vsspath);
			}

			rq.FileCRC = checksum.GetCRC(strFilePath);

			System.IO.FileInfo size = new System.IO.FileInfo(strFilePath);
			rq.FileLength = size.Length;


			// We use the current time since I'm not sure what the date was for a file during a checkin.
			DateTime dt = DateTime.Now;
			int lang = 0;

			curFile.GetVSSVersionInfo(out dt, out lang);

			rq.TimeStamp = new VaultDateTime(dt, VaultDateTime.LocalKind);

			// baseline
			string strOlder = GetFilePrivate( vsspath, baselineVSSVersion, true );
			// The baseline and target are fetched into the same folder under the same file name.
			// Equal paths mean the second fetch overwrote the first.
			if (strOlder == strFilePath)
			{
				throw new Exception("Error creating checkin request for " + vsspath + ".  Both baseline and path have the same value.");
			}

			if (strOlder == null)
			{
				throw new Exception("Could not get the baseline VSS version " + baselineVSSVersion + " of " + vsspath);
			}

			// Two deltas are produced: one against the baseline for the upload, and one full delta
			// stored in NewFullDeltaFileName.
			string newDeltaPath = CreateDelta(strOlder, strFilePath);
			System.IO.FileInfo deltaSize = new System.IO.FileInfo(newDeltaPath);
			rq.FileDeltaLength = deltaSize.Length;

			string newFullDeltaPath = CreateDelta(null, strFilePath);

			// Both uncompressed copies are deleted only after both deltas exist.
			File.Delete(strFilePath);
			File.Delete(strOlder);

			rq.FileUploaded = true;
			rq.UploadedFilename = newDeltaPath;
			rq.NewFullDeltaFileName = newFullDeltaPath;

			rq.VSSVersion = version;

			return rq;
		}
		
		string CreateDelta(string baselineFilePath, string uncompressedFilePath)
		{
			return CreateDelta(baselineFilePath, uncompressedFilePath, false);
		}
		private string CreateDelta(string baselineFilePath, string uncompressedFilePath, bool compressIt)
		{
			VCDiff.VCDiff diff = new VCDiff.VCDiff();

            System.IO.FileStream streamSource = null;

			diff.TurnOffRunningCRC();

			// A null baseline produces a full delta from an empty source. Without compressIt,
			// FastEncoderHack is set as well.
			if (baselineFilePath == null)
			{
				// If we don't call setsource with a null argument, the InputUltraComp throws an exception
				// on ReadByteBufFromGBuf! I thought it might throw an exception somewhere, since we're not passing in null,
				// so we don't close the file.
				//
				// Below, we set fast encoder hack to true, which is the other honkin' portion that has to happen below, or
				// the output will also fail.
				diff.SetSource();
				if (!compressIt)
				{
					// Yeah, there's a bit of a problem here.   We have to use the HEAP_ENCODER in order to get something that's not compressed.
					// If we don't do this, and we quit the process, then we get partial (and missing, because we didn't call Finish (or something))
					// output.
					diff.FastEncoderHack = true;
				}
			}
			else
			{
                streamSource = new System.IO.FileStream( baselineFilePath, FileMode.OpenOrCreate, FileAccess.Read );

				diff.SetSource( streamSource );
			}

			// The working folder is created once and reused for every delta in this instance. The
			// callbacks then grant the constructing identity full control of it.
			if (importWorkingFolder == null)
			{
				importWorkingFolder = VaultServiceAPISystem.GetTempDirectory();
			}

			// Deltas are spread over numbered subfolders of 1000 each. For example, deltas 0 to
			// 999 go into "0" and deltas 1000 to 1999 go into "1". numberOfDeltas counts across
			// the whole instance.
			string baseFolder = System.IO.Path.Combine(importWorkingFolder, (numberOfDeltas++ / 1000).ToString());
			if (!System.IO.Directory.Exists(baseFolder))
			{
				System.IO.Directory.CreateDirectory(baseFolder);
			}

			string tempDeltaFile = VaultServiceAPISystem.GetTempFileName(null, baseFolder);

            using (System.IO.FileStream streamTarget = new System.IO.FileStream(uncompressedFilePath, FileMode.OpenOrCreate, FileAccess.Read))
            {
                using (System.IO.FileStream fstreamDelta = new System.IO.FileStream(tempDeltaFile, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    diff.SetTarget( streamTarget );
                    diff.SetDelta( fstreamDelta );
                    diff.Create();
                }
            }
			if (streamSource != null)
			{
				streamSource.Close();
			}
			
            return tempDeltaFile;
		}

		public ArrayList GetNonRecursiveSubFolderNames(string path)
		{
			ThreadCommand tc = new ThreadCommand(new WorkerFunction(this.GetNonRecursiveSubFolderNamesCallback), path);
			return (ArrayList)tc.RunOnThread( workerThread );
		}

		private object GetNonRecursiveSubFolderNamesCallback(object parameter)
		{
			string path = (string)parameter;

			ArrayList retVal = new ArrayList();

			// "$" alone is expanded to the root project "$/".
			if (path == "$")
			{
				path = "$/";
			}

			ClassicService.IVSStoSOSItem project = null;
			try
			{
				project = _database.GetVSSItem(path, false);
			}
			catch (Exception)
			{
				if (project != null)
				{
					project.Dispose();
				}
				project = null;
			}
			if (project == null)
			{
				throw new ServerException(401, path);
			}
            // non specified is flat, not recursive.
			ClassicService.VSStoSOSItemType itemType = ClassicService.VSStoSOSItemType.VSSITEMTYPE_PROJECT;
			ClassicService.VSStoSOSItems subProjects = null;
			try
			{
				subProjects = project.GetItems(false, itemType);
				foreach (ClassicService.IVSStoSOSItem subProject in subProjects)
				{
                    // Only non-deleted subprojects are returned, as full VSS specs.
                    if (subProject.Type == ClassicService.VSStoSOSItemType.VSSITEMTYPE_PROJECT)
					{
						if (!subProject.Deleted)
						{
							retVal.Add(subProject.Spec);
						}
					}
				}
			}
			finally
			{
				if (subProjects != null)
				{
					subProjects.Dispose();
				}
			}
            return retVal;
		}

		#endregion

       
        public string[] ListUsers()
        {
            ThreadCommand tc = new ThreadCommand(new WorkerFunction(ListUsersCallback),null);
            return (string[])tc.RunOnThread(workerThread);
        }
        
        private object ListUsersCallback(Object unusedParameter)
        {
            ClassicService.IVSStoSOSUsers users = _database.Users();
            ArrayList retVal = new ArrayList();
            foreach (ClassicService.IVSStoSOSUser user in users)
            {
                retVal.Add(user.Name);
            }
            return (string[])retVal.ToArray(typeof(string));
        }
        
        
		public bool IsUserReadOnly(string username)
		{
			ThreadCommand tc = new ThreadCommand(new WorkerFunction(this.IsUserReadOnlyCallback), username);
			return (bool)tc.RunOnThread(workerThread);
		}

		private object IsUserReadOnlyCallback(object o)
		{
			string username = (string)o;
            ClassicService.IVSStoSOSUser user = _database.GetUser(username);
			return user.ReadOnly;
		}

		public static void AddDirectorySecurity(string FileName, string Account, System.Security.AccessControl.FileSystemRights Rights, System.Security.AccessControl.InheritanceFlags Inheritance, System.Security.AccessControl.PropagationFlags Propogation, System.Security.AccessControl.AccessControlType ControlType) 
		{ 
			// Create a new DirectoryInfo object. 
			DirectoryInfo dInfo = new DirectoryInfo(FileName); 

			// Get a DirectorySecurity object that represents the current security settings.
			// These are the security settings that the
			// operating system evaluates to allow or 
			// deny access. 
			System.Security.AccessControl.DirectorySecurity dSecurity = dInfo.GetAccessControl(); 

			// Add the FileSystemAccessRule to the security settings. 
			dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(Account, Rights, Inheritance, Propogation, ControlType)); 

			// Set the new access settings. 
			dInfo.SetAccessControl(dSecurity); 
		} 

        string _oldUserName = "";
        public int _nUserID = 1;
        public int _nRepID = 3;
        private void GiveOldUserFullControl(string path)
		{
			// Full control is granted with container and object inheritance, so it reaches
			// everything created below the path.
			try
			{
				AddDirectorySecurity( path, _oldUserName, System.Security.AccessControl.FileSystemRights.FullControl, ( System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit ), System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow );
			}
			catch (PlatformNotSupportedException)
			{
				// Mono has no Windows ACLs; the files stay with the process's user, who made them
			}
		}
	}
}
