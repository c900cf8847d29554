using System;

using VaultClientOperationsLib;
using VaultClientPresentationLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Keeps track of parameters in a non-blocking local get request until the get is complete.
	/// </summary>
	internal sealed class AsyncGetRequest
	{
		/// <summary>
		/// Stays null until an options getter first runs, unless a constructor was given options;
		/// the getters then fill it from the user's saved options.
		/// </summary>
		private VaultGetOptions _getOptions;
		private readonly object _getCompleteState;
		private readonly VaultClientFile[] _files;
		private readonly WorkingFileUpdatedDelegate _fileAvailableCallback;
		private readonly GetFilesCompleteDelegate _getCompleteCallback;
		private readonly GetFolderCompleteDelegate _getFolderCompleteCallback;
		private readonly string _diskFolderPath;

		/// <summary>
		/// Defaults to true, so each file update moves the status bar progress unless a caller
		/// clears it.
		/// </summary>
		private bool _showCountInStatusBar = true;



		public AsyncGetRequest( VaultClientFile file, WorkingFileUpdatedDelegate fileAvailableCallback,
			GetFilesCompleteDelegate getFilesCompleteCallback, object getCompleteState )
			: this ( new VaultClientFile[] { file }, fileAvailableCallback, getFilesCompleteCallback, getCompleteState )
		{
		}

		/// <summary>
		/// used for get latest
		/// </summary>
		public AsyncGetRequest( string diskFolderPath, VaultClientFile[] files,
								GetFolderCompleteDelegate getFolderCompleteCallback)
			: this( files, null, null, null )
		{
			// These two are set only here; every other constructor leaves them null, so a
			// folder-complete callback exists only for requests built from a disk folder path.
			this._getFolderCompleteCallback = getFolderCompleteCallback;
			this._diskFolderPath = diskFolderPath;
		}

		/// <summary>
		/// used for get latest
		/// </summary>
		/// <param name="diskFolderPath">the folder where the get latest is performed</param>
		public AsyncGetRequest( string diskFolderPath, VaultClientFile[] files, GetFolderCompleteDelegate getFolderCompleteCallback, VaultGetOptions getOptions )
			: this(diskFolderPath, files, getFolderCompleteCallback )
		{
			this._getOptions = getOptions;
		}


		public AsyncGetRequest( VaultClientFile[] files, WorkingFileUpdatedDelegate fileAvailableCallback,  GetFilesCompleteDelegate getFilesCompleteCallback)
			: this(files, fileAvailableCallback, getFilesCompleteCallback, null )
		{
		}


		/// <summary>
		/// Every other constructor ends up here. No argument is checked, so a null files array or
		/// null callbacks are stored as given.
		/// </summary>
		public AsyncGetRequest( VaultClientFile[] files, WorkingFileUpdatedDelegate fileAvailableCallback,
								GetFilesCompleteDelegate getFilesCompleteCallback, object getCompleteState)
		{
			this._files = files;
			this._fileAvailableCallback = fileAvailableCallback;
			this._getCompleteCallback = getFilesCompleteCallback;
			this._getCompleteState = getCompleteState;
		}




		public AsyncGetRequest( VaultClientFile file, WorkingFileUpdatedDelegate fileAvailableCallback,
			GetFilesCompleteDelegate getFilesCompleteCallback, VaultGetOptions getOptions, object getCompleteState )
			: this(file, fileAvailableCallback, getFilesCompleteCallback, getCompleteState )
		{
			this._getOptions = getOptions;
		}

		public AsyncGetRequest( VaultClientFile[] files, WorkingFileUpdatedDelegate fileAvailableCallback, GetFilesCompleteDelegate getFilesCompleteCallback, VaultGetOptions getOptions, object getCompleteState )
			:this( files, fileAvailableCallback, getFilesCompleteCallback, getCompleteState )
		{
			this._getOptions = getOptions;
		}




		public object GetCompleteState
		{
			get { return _getCompleteState; }
		}

		public VaultClientFile[] Files
		{
			get{ return _files; }
		}

		public GetFilesCompleteDelegate GetFilesCompleteCallback
		{
			get { return _getCompleteCallback; }
		}

		public string DiskFolderPath
		{
			get { return _diskFolderPath; }
		}

		public GetFolderCompleteDelegate GetFolderCompleteCallback
		{
			get { return _getFolderCompleteCallback; }
		}




		public MakeWritableType WriteOption
		{
			get
			{
				// Loads defaults on first access, so a request built without options picks up
				// whatever the user's options hold at that moment, not at construction.
				GetDefaultGetOptions();
				return _getOptions.WriteOption;
			}
		}

		public SetFileTimeType FileTimeOption
		{
			get
			{
				GetDefaultGetOptions();
				return _getOptions.FileTimeOption;
			}
		}

		public MergeType MergeOption
		{
			get
			{
				GetDefaultGetOptions();
				return _getOptions.MergeOption;
			}
		}

		public OverwritePrompt PromptData
		{
			get
			{
				GetDefaultGetOptions();
				// Default options are built with no prompt callback, so this is null unless the
				// caller supplied options that carry a prompt.
				return _getOptions.PromptData;
			}
		}




		public bool ShowCountInStatusBar
		{
			get{ return this._showCountInStatusBar; }
			set{ this._showCountInStatusBar = value; }
		}

		/// <summary>
		/// Lazily builds options from the stored user settings. The ints are cast straight to the
		/// enums and are not range-checked. Passing a null callback leaves PromptData null.
		/// </summary>
		private void GetDefaultGetOptions()
		{
			if( null == _getOptions )
			{
				_getOptions = new VaultGetOptions(
					(MakeWritableType) Vault.Instance.CI.UserOptions.GetInt( "MakeWritable" ),
					(SetFileTimeType) Vault.Instance.CI.UserOptions.GetInt( "FileTime" ),
					(MergeType) Vault.Instance.CI.UserOptions.GetInt( "Merge" ),
					(PerformDeletionsType) Vault.Instance.CI.UserOptions.GetInt( "DeleteLocally" ),
					null );
			}
		}

		/// <summary>
		/// Calls the File Availability Callback passed in when constructed.
		/// </summary>
		/// <param name="e"></param>
		public void HandleEvent( WorkingFileUpdatedEvent e )
		{
			// Exceptions from progress updates or the caller's callback are only logged, so one
			// failing file cannot stop the remaining updates.
			try
			{
				if( this._showCountInStatusBar )
				{
					// Progress is a UI update, so it runs directly on the UI thread and is
					// otherwise queued to it as a task carrying the same arguments.
					if( VsipUtility.IsUIThread() )
					{
						AsyncGet.UpdateProgress( 0, 1, false );
					}
					else
					{
						UIThreadTask task 
							= new UIThreadTask( new UIThreadTask.ParameterizedTaskDelegate( AsyncGet.UpdateProgress ),
												new AsyncGet.UpdateProgressState( 0, 1, false ) );
						UIThreadTask.Schedule( task );
					}	
				}

				// further processing
				if( null != _fileAvailableCallback )
				{
					_fileAvailableCallback( e );
				}
			}
			catch( Exception ex )
			{
				Logger.Log.WriteLine_Urgent( ex );
			}

		}



		/// <summary>
		/// called on the event handler thread for the get operation for
		/// each file while the get progresses.
		/// </summary>
		/// <param name="e"></param>
		public delegate void WorkingFileUpdatedDelegate( WorkingFileUpdatedEvent e );

		/// <summary>
		/// called when the local get operation on a file selection is complete
		/// </summary>
		/// <param name="state">the getCompleteState object passed to the constructor</param>
		/// <param name="ex">any exception from setting up the asynchronous get.</param>
		public delegate void GetFilesCompleteDelegate( object state, Exception ex );

		/// <summary>
		/// called when the get latest local operation on a folder selection is complete
		/// </summary>
		/// <param name="diskFolderPath">the folder where the get latest was performed</param>
		/// <param name="ex">any exception from the get latest.</param>
		public delegate void GetFolderCompleteDelegate(  string diskFolderPath, Exception ex );



	}// end class AsyncGetRequest

}
