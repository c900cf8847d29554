using System;
using System.Threading;
using System.Security.Principal;
using VaultLib;

namespace VaultServiceBase
{
	/// <summary>
	/// WorkerThread manages calling the specified thread function on a worker thread.
	/// </summary>
	[Serializable]
	public class WorkerThread
	{
		/// <summary>
		/// The name of the thread-local data slot containing the login info.
		/// </summary>
		internal const string LoginInfoDataSlotName = "LoginInfo";

		/// <summary>
		/// Specifies the function to be called on the worker thread.
		/// </summary>
		private WorkerFunction _worker;

		/// <summary>
		/// Specifies the argument which is passed to the thread function.
		/// </summary>
		private object _param;

		/// <summary>
		/// These are captured on the creating thread so that the worker runs as the same Windows
		/// user with the same login info.
		/// </summary>
		private WindowsIdentity _windowsIdentity;
		private VaultLoginInfo _vaultLoginInfo;

		/// <summary>
		/// Holds the status of the worker thread.
		/// </summary>
		private bool _finished = false;

		/// <summary>
		/// Holds the return value of the worker thread.
		/// </summary>
		private object _result;

		/// <summary>
		/// Holds the exception thrown by the worker thread, if any.
		/// </summary>
		private Exception _exception;

		/// <summary>
		/// Constructs a new WorkerThread instance and starts a thread to call the specified function with the given argument asynchronously.
		/// </summary>
		public WorkerThread(WorkerFunction worker, object param)
		{
			_worker = worker;
			_param = param;

			// Captured before Start so the new thread never reads these fields before they are
			// set.
			_windowsIdentity = WindowsIdentity.GetCurrent();
			_vaultLoginInfo = VaultLoginInfo.Current;

			Thread thread = new Thread(new ThreadStart(this.ThreadMain));
			thread.Start();
		}

		/// <summary>
		/// Constructs a new WorkerThread instance and starts a thread to call the specified function with the given argument asynchronously.
		/// </summary>
		public WorkerThread(WorkerFunction worker, object param, ApartmentState apartmentState)
		{
			_worker = worker;
			_param = param;

			_windowsIdentity = WindowsIdentity.GetCurrent();
			_vaultLoginInfo = VaultLoginInfo.Current;

			Thread thread = new Thread(new ThreadStart(this.ThreadMain));
			// The apartment state must be set before Start, or the Thread API throws.
			thread.SetApartmentState(apartmentState);
			thread.Start();
		}

		/// <summary>
		/// Indicates whether the activity is completed.
		/// </summary>
		public bool Finished
		{
			get
			{
				lock(this)
				{
					return _finished;
				}
			}
		}

		/// <summary>
		/// Retrieves the result returned by the worker function.
		/// </summary>
		public object Result
		{
			get
			{
				// An exception from the worker is rethrown here on the calling thread. Callers
				// should check Finished first, because before completion this returns null.
				if(_exception != null)
				{
					throw _exception;
				}
				return _result;
			}
		}

		private void ThreadMain()
		{
			// Establish the main identity and security context from the creation thread
			if(_windowsIdentity != null)
			{
				Thread.CurrentPrincipal = new WindowsPrincipal(_windowsIdentity);
				// The impersonation context is never undone, so it lasts for the rest of this
				// thread's life.
				_windowsIdentity.Impersonate();
			}
			// Set the login info in the newly created thread
			Thread.SetData(Thread.GetNamedDataSlot(LoginInfoDataSlotName), _vaultLoginInfo);

			// Call the worker function and record its result, or the exception it throws,
			// then set the Finished flag.
			try
			{
				object rslt = _worker(_param);
				// The result and the Finished flag are set together under the same lock that
				// Finished uses, so a reader that sees true also sees the result.
				lock(this)
				{
					_result = rslt;
					_finished = true;
				}
			}
			catch(Exception ex)
			{
				VaultLogManager.Instance.LogMessage(VaultLogEntryType.Debug, "Exception caught by worker thread. Will be re-thrown when results are retreived.");
				VaultLogManager.Instance.LogException(ex);
				// Finished is set on failure too, so anyone polling Finished does not wait
				// forever.
				lock(this)
				{
					_exception = ex;
					_finished = true;
				}
			}
		}
	}
}
