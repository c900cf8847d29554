/*
 * Runs a delegate with its argument on a MultiUseWorkerThread while the caller waits. RunOnThread
 * queues the command, polls HasResult every 50 ms, and returns GetResult; the worker thread's Run
 * stores the result or any exception first.
 */
using System;
using System.Threading;
using System.Security.Principal;
using VaultLib;

namespace VaultServiceBase
{
	public delegate object WorkerFunction(object param);
	public class ThreadCommand
	{
		public ThreadCommand(WorkerFunction wf, object parameters)
		{
			_wf = wf;
			_parameters = parameters;
		}
		private WorkerFunction _wf;
		private bool _HasResult = false;
		private object _Result = null;
		private object _parameters = null;
		private Exception _Exception = null;

		public bool HasResult()
		{
			return _HasResult;
		}

		public object GetResult()
		{
			// An exception caught in Run on the worker thread is thrown here, on the caller's
			// thread.
			if (_Exception != null) throw _Exception;
			return _Result;
		}

		public object RunOnThread(MultiUseWorkerThread worker)
		{
			((VaultLogManager)ApplicationState.Instance[VaultLogManager.VAULTSERVER_LOGMANAGER]).LogMessage(VaultLogEntryType.Debug, "VSSOperations: Calling " + _wf.Method.Name + " as " + System.Security.Principal.WindowsIdentity.GetCurrent().Name);
			worker.EnqueCommand(this);
			while (!HasResult()) Thread.Sleep(50);
			((VaultLogManager)ApplicationState.Instance[VaultLogManager.VAULTSERVER_LOGMANAGER]).LogMessage(VaultLogEntryType.Debug, "VSSOperations: Finished " + _wf.Method.Name + " as " + System.Security.Principal.WindowsIdentity.GetCurrent().Name);
			return GetResult();
		}

		public object Run()
		{
			try
			{
				_Result = _wf(_parameters);
			}
			catch(Exception e)
			{
				_Exception = e;
			}
			finally
			{
				// Set in finally, after the result or exception is stored, so a delegate that
				// throws still ends the RunOnThread wait.
				_HasResult = true;
			}
			return _Result;
		}
	}
}
