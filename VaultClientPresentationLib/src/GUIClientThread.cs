using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The GUI client's worker: a thread that runs the commands the main window sends
	/// (BeginCommand) one after another against its GUIClientInstance, so the window stays
	/// responsive while the client talks to the server. A synchronous command's result is kept
	/// until GetCommandResult takes it.
	/// </summary>
	public class GUIClientThread
	{
		#region fields

		private GUIClientInstance _gci = null;
		private Queue _queueCommands = new Queue();
		private Hashtable _htResults = new Hashtable();
		private long _nLastCommandID = 0;
		private bool _bRunning = true;
		private Thread _thread = null;
		private GUIClientThreadCommand _cmdCurrent = null;

		#endregion

		/// <summary>
		/// Raised on the worker thread when InitClientThread has run.
		/// </summary>
		public event EventHandler Initialized;

		#region construction

		/// <summary>
		/// Makes the worker (threadClass) and its thread (not started) for a client instance of
		/// accessLevel whose dialogs are owned by dialogOwner. The thread is made even when the
		/// client instance can't be made; the return value says whether it was.
		/// </summary>
		public static bool CreateThreadInstance(IWin32Window dialogOwner, VaultConnection.AccessLevelType accessLevel, out Thread thread, out GUIClientThread threadClass)
		{
			threadClass = new GUIClientThread();
			thread = new Thread(new ThreadStart(threadClass.Run));
			// Dialogs and the clipboard need a single-threaded apartment; the thread must not
			// keep the program alive once the main window is gone.
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			threadClass._thread = thread;
			try
			{
				GUIClientInstance gci = new GUIClientInstance();
				gci.Init(dialogOwner, accessLevel);
				gci.ControllingThread = threadClass;
				threadClass._gci = gci;
				return true;
			}
			catch (Exception e)
			{
				SimpleLogger.Log.WriteLine(null, "Could not create the GUI client instance", e);
				return false;
			}
		}

		#endregion

		#region public members

		/// <summary>
		/// The client instance the commands run against.
		/// </summary>
		public GUIClientInstance GUIClientInstance
		{
			get { return _gci; }
		}

		/// <summary>
		/// True when the client has an active repository.
		/// </summary>
		public bool HasActiveRepository
		{
			get { return _gci != null && _gci.ClientInstance != null && _gci.ClientInstance.HasActiveRepository; }
		}

		/// <summary>
		/// A new command ID, unique for this thread.
		/// </summary>
		public long MakeNewCommandID()
		{
			return Interlocked.Increment(ref _nLastCommandID);
		}

		/// <summary>
		/// Queues cmd for the worker and returns at once.
		/// </summary>
		public void BeginCommand(GUIClientThreadCommand cmd)
		{
			lock (_queueCommands)
			{
				_queueCommands.Enqueue(cmd);
				Monitor.Pulse(_queueCommands);
			}
		}

		/// <summary>
		/// The result of the synchronous command nCommandID, which is then forgotten. With bWait
		/// the call blocks until the command has run; without it, false is returned while the
		/// command is still pending.
		/// </summary>
		public bool GetCommandResult(long nCommandID, bool bWait)
		{
			lock (_htResults)
			{
				while (!_htResults.ContainsKey(nCommandID))
				{
					if (!bWait)
					{
						return false;
					}
					Monitor.Wait(_htResults);
				}
				bool bRet = (bool)_htResults[nCommandID];
				_htResults.Remove(nCommandID);
				return bRet;
			}
		}

		/// <summary>
		/// Stops the command the worker is running, if any (the main window's Abort); the worker
		/// goes on with the next command. Returns whether a command was stopped.
		/// </summary>
		public bool AbortCurrentCommand()
		{
			lock (_queueCommands)
			{
				if (_cmdCurrent == null || _thread == null || _thread == Thread.CurrentThread)
				{
					return false;
				}
				_thread.Abort();
				return true;
			}
		}

		#endregion

		#region worker

		/// <summary>
		/// The thread's body: runs the queued commands until JoinThread.
		/// </summary>
		private void Run()
		{
			while (_bRunning)
			{
				GUIClientThreadCommand cmd;
				lock (_queueCommands)
				{
					while (_queueCommands.Count == 0)
					{
						Monitor.Wait(_queueCommands);
					}
					cmd = (GUIClientThreadCommand)_queueCommands.Dequeue();
				}

				bool bRet = false;
				try
				{
					lock (_queueCommands)
					{
						_cmdCurrent = cmd;
					}
					bRet = Execute(cmd);
					// Cleared inside the try: an abort can only reach the worker while the command
					// counts as running.
					lock (_queueCommands)
					{
						_cmdCurrent = null;
					}
				}
				catch (ThreadAbortException)
				{
					// Abort stops only the running command, not the worker.
					Thread.ResetAbort();
					_cmdCurrent = null;
					if (_gci != null)
					{
						_gci.EmitMessage(new ProgressMessage(ProgressMessage.MessageLevel.Warning,
							String.Format("The {0} command was aborted.", cmd.Type)));
					}
				}
				catch (Exception e)
				{
					// One failing command must not end the worker: the error goes to the messages.
					_cmdCurrent = null;
					SimpleLogger.Log.WriteLine(null, "GUI client command " + cmd.Type.ToString() + " failed", e);
					if (_gci != null)
					{
						_gci.EmitMessage(new ProgressMessage(ProgressMessage.MessageLevel.Error, e.Message));
					}
				}

				if (cmd.Synchronous)
				{
					lock (_htResults)
					{
						_htResults[cmd.ID] = bRet;
						Monitor.PulseAll(_htResults);
					}
				}
			}
		}

		/// <summary>
		/// Runs one command; the result is whether it succeeded.
		/// </summary>
		private bool Execute(GUIClientThreadCommand cmd)
		{
			RepositoryExplorer.RepositoryExplorerSelection selection = cmd.Argument as RepositoryExplorer.RepositoryExplorerSelection;

			switch (cmd.Type)
			{
				case GUIClientThreadCommandType.JoinThread:
					_bRunning = false;
					return true;

				case GUIClientThreadCommandType.Shutdown:
					if (_gci != null)
					{
						_gci.Dispose();
					}
					return true;
			}

			if (_gci == null)
			{
				return false;
			}

			switch (cmd.Type)
			{
				case GUIClientThreadCommandType.InitClientThread:
					if (Initialized != null)
					{
						Initialized(this, EventArgs.Empty);
					}
					return true;

				case GUIClientThreadCommandType.FormActivate:
					// Coming back to the window picks up changes made on disk meanwhile.
					if (HasActiveRepository)
					{
						_gci.ClientInstance.LocalRefresh();
					}
					return true;

				case GUIClientThreadCommandType.Connect:
					return _gci.Connect(false);

				case GUIClientThreadCommandType.AutomaticConnect:
					return _gci.Connect(true);

				case GUIClientThreadCommandType.GetLatestVersion:
					return _gci.GetLatestVersion(selection);

				case GUIClientThreadCommandType.CheckOut:
					return _gci.CheckOut(selection);

				case GUIClientThreadCommandType.UndoCheckOut:
					return _gci.UndoCheckOut(selection);

				case GUIClientThreadCommandType.AddFiles:
					return _gci.AddFiles(selection);

				case GUIClientThreadCommandType.CheckIn:
					return _gci.CheckIn(selection);

				case GUIClientThreadCommandType.Commit:
					return _gci.Commit();

				case GUIClientThreadCommandType.Shelve:
					{
						ShelveCommand shelve = (ShelveCommand)cmd.Argument;
						return _gci.ShelveChangeSetView(shelve.Items, shelve.IDEInfos);
					}

				case GUIClientThreadCommandType.Disconnect:
					if (_gci.ClientInstance.ConnectionStateType != ConnectionStateType.Connected
						&& _gci.ClientInstance.ConnectionStateType != ConnectionStateType.LoggedIn)
					{
						return true;
					}
					return _gci.DisconnectFromServer();

				case GUIClientThreadCommandType.ChangeRepository:
					// The user's choice from the menu: the dialog always shows.
					return _gci.ChooseRepository(true, null);

				case GUIClientThreadCommandType.ChooseRepository:
					// Choosing again (after clearing the cache): the profile's or last repository
					// is taken without a dialog when it can be.
					return _gci.ChooseRepository(false, null);

				case GUIClientThreadCommandType.Refresh:
					_gci.Refresh();
					return true;

				case GUIClientThreadCommandType.CreateFolder:
					return _gci.CreateFolder(selection);

				case GUIClientThreadCommandType.Delete:
					return _gci.Delete(selection);

				case GUIClientThreadCommandType.AddThisFolder:
				case GUIClientThreadCommandType.AddThisFile:
					return _gci.AddThisFolderOrFiles(selection);

				case GUIClientThreadCommandType.DeleteGhostFolder:
				case GUIClientThreadCommandType.DeleteGhostFile:
					return _gci.DeleteGhostFolderOrFiles(selection);

				case GUIClientThreadCommandType.Rename:
					return _gci.Rename(selection);

				case GUIClientThreadCommandType.Move:
					return _gci.Move(selection);

				case GUIClientThreadCommandType.DetectFiles:
					return _gci.DetectFiles(selection);

				case GUIClientThreadCommandType.Properties:
					return _gci.ShowProperties(selection);

				case GUIClientThreadCommandType.SetWorkingFolder:
					return _gci.SetWorkingFolder(selection);

				case GUIClientThreadCommandType.ExploreWorkingFolder:
					return _gci.ExploreWorkingFolder(selection);

				case GUIClientThreadCommandType.ResolveMergeStatus:
					_gci.ResolveMergeStatus(selection);
					return true;

				case GUIClientThreadCommandType.Merge:
					return _gci.Merge(selection);

				case GUIClientThreadCommandType.MergeFromCSV:
					return _gci.Merge(cmd.Argument as VaultClientFile);

				case GUIClientThreadCommandType.MergeBranches:
					return _gci.MergeBranches(selection);

				case GUIClientThreadCommandType.Label:
					return _gci.Label(selection);

				case GUIClientThreadCommandType.ChangePassword:
					return _gci.ChangePassword();

				case GUIClientThreadCommandType.Options:
					return _gci.Options(FormOptions.OptionsOrigin.fromVaultInstance);

				case GUIClientThreadCommandType.Diff:
					return _gci.DiffFromRepExplorer(false, selection);

				case GUIClientThreadCommandType.Blame:
					_gci.Blame((selection != null && selection.SelectedFiles.Length > 0) ? selection.SelectedFiles[0].FullPath : null);
					return true;

				case GUIClientThreadCommandType.LineHistory:
					_gci.LineHistory(selection);
					return true;

				case GUIClientThreadCommandType.Share:
					return _gci.Share(selection);

				case GUIClientThreadCommandType.Branch:
					return _gci.Branch(selection);

				case GUIClientThreadCommandType.Snapshot:
					return _gci.Snapshot(selection);

				case GUIClientThreadCommandType.Pin:
					return _gci.Pin(selection);

				case GUIClientThreadCommandType.UnPin:
					return _gci.UnPin(selection);

				case GUIClientThreadCommandType.Cloak:
					return _gci.Cloak(selection);

				case GUIClientThreadCommandType.UnCloak:
					return _gci.UnCloak(selection);

				case GUIClientThreadCommandType.View:
					return _gci.View(cmd.Argument as ViewCommand);

				case GUIClientThreadCommandType.Edit:
					return _gci.Edit(selection);

				case GUIClientThreadCommandType.ViewShelvedChanges:
				case GUIClientThreadCommandType.FindShelveset:
					return _gci.ViewShelvedChanges();

				case GUIClientThreadCommandType.Unshelve:
					return _gci.Unshelve();

				case GUIClientThreadCommandType.ShelveAll:
					return _gci.ShelveAll();

				case GUIClientThreadCommandType.FindInFiles:
					return _gci.FindInFiles(selection);

				case GUIClientThreadCommandType.StatusSearchQuery:
					return _gci.StatusSearch(cmd.Argument as StatusSearchSettings);

				case GUIClientThreadCommandType.TechSupport:
				case GUIClientThreadCommandType.ViewTechSupport:
					return _gci.TechSupport();

				default:
					// A command this client instance does not carry out: say so in the messages.
					_gci.EmitMessage(new ProgressMessage(ProgressMessage.MessageLevel.Warning,
						String.Format("The {0} command is not available.", cmd.Type)));
					return false;
			}
		}

		#endregion
	}
}
