using System;
using System.Windows.Forms;
using EnvDTE;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using ValroNia.VaultVsipClient;
using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultLib;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using MessageBox = System.Windows.Forms.MessageBox;
using MenuItem = System.Windows.Forms.MenuItem;

namespace ValroNia.VaultVsipClient
{
	#region Command classes

	abstract class VaultCommandControlledAndOnline : VaultCommandControlled
	{
		protected bool _showPreDialog;

		protected VaultCommandControlledAndOnline()
		{
		}

		protected enum VirtualKeyStates : short
		{
			// From winuser.h
			VK_SHIFT = 0x10,
			VK_LSHIFT = 0xA0,
			VK_RSHIFT = 0xA1
		}

		[DllImport("user32.dll", EntryPoint = "GetKeyState")]
		private static extern short GetKeyState(short nVirtKey);

		protected VaultCommandControlledAndOnline(SolutionNodeSelection selection)
			: base(selection)
		{
		}

		/// <summary>
		/// The state starts at 0x0001, which is non-negative, so if the native call throws, the
		/// result reads as "not pressed" and the command proceeds without the shift behaviour.
		/// </summary>
		protected static bool ShiftKeyIsDown()
		{
			short shiftKeyState = 0x0001;
			try
			{
				// The high-order bit is set while the key is down
				shiftKeyState = GetKeyState((short)VirtualKeyStates.VK_SHIFT);
			}
			catch
			{
			}
			// Ignore issues with the native call
			return shiftKeyState < 0;
		}

		protected override OLECMDF IsAvailable
		{
			get
			{
				// Commands needing a server are hidden outright only when every project is
				// offline; one online project keeps them visible.
				if (ControlledProject.Manager.AllProjectsOffline())
				{
					return OLECMDF.OLECMDF_INVISIBLE;
				}
				else
				{
					// NINCHED is the neutral answer for online solutions, and subclasses decide
					// whether to enable from it; VaultCommandRefresh maps it to ENABLED.
					return OLECMDF.OLECMDF_NINCHED;
				}
			}
		}
	}

	class VaultCommandRefresh : VaultCommandControlledAndOnline
	{
		protected override void DoPerform()
		{
			VaultVsipClient.Instance.GuiSetBusy();
			try
			{
				// The repository state is reloaded before the nodes are redrawn, so the icons
				// reflect the refreshed status rather than the stale one.
				Vault.Instance.CI.Refresh();
				SolutionNodeManager.RefreshAllNodes();
			}
			catch (Exception ex)
			{
				// Without the GCI to display the error, the exception is rethrown, but the finally
				// block still clears the busy state first.
				if (Vault.Instance.GCI != null)
				{
					Vault.Instance.GCI.ShowCommandException(ex, VaultVsipClient.GetCurrentParentWindow());
				}
				else
				{
					throw;
				}
			}
			finally
			{
				VaultVsipClient.Instance.GuiSetUnBusy();
			}
		}

		protected override OLECMDF IsAvailable
		{
			get
			{
				OLECMDF isAvailable = base.IsAvailable;
				if (isAvailable == OLECMDF.OLECMDF_NINCHED)
				{
					return OLECMDF.OLECMDF_ENABLED;
				}
				else
				{
					return isAvailable;
				}
			}
		}
	}
	#endregion

	/// <summary>
	/// Implements the Task pattern used in WinForms to allow for callbacks.
	/// This class is meant to help perform tasks on the UI thread while other
	/// tasks run in the background.
	/// 
	/// Tasks can be submitted from any thread.
	/// 
	/// Queued tasks are executed one at a time by DoTasks on the UI thread.
	/// </summary>
	sealed class UIThreadTask
	{
		#region Fields

		public delegate void TaskDelegate();

		public delegate void ParameterizedTaskDelegate(Object state);

		public delegate void TaskCompleteDelegate(Object state, Exception ex);

		readonly TaskDelegate _taskDelegate;
		readonly ParameterizedTaskDelegate _parameterizedTaskDelegate;
		readonly TaskCompleteDelegate _taskCompleteDelegate;

		private readonly Object _state;
		#endregion

		#region Constructors

		public UIThreadTask(TaskDelegate taskDelegate)
		{
			_taskDelegate = taskDelegate;
			_parameterizedTaskDelegate = null;
			_state = null;
		}

		public UIThreadTask(TaskDelegate taskDelegate, TaskCompleteDelegate taskCompleteDelegate)
			: this(taskDelegate)
		{
			_taskCompleteDelegate = taskCompleteDelegate;
		}

		public UIThreadTask(ParameterizedTaskDelegate parameterizedTaskDelegate, Object state)
		{
			_parameterizedTaskDelegate = parameterizedTaskDelegate;
			_state = state;
			_taskDelegate = null;
		}

		public UIThreadTask(ParameterizedTaskDelegate parameterizedTaskDelegate, TaskCompleteDelegate taskCompleteDelegate, Object state)
			: this(parameterizedTaskDelegate, state)
		{
			_taskCompleteDelegate = taskCompleteDelegate;
		}
		#endregion

		#region Queue management

		static readonly Queue<UIThreadTask> _taskQueue = new Queue<UIThreadTask>();
		static readonly Object _lockTaskQueue = new Object();

		public void Run()
		{
			Logger.Log.WriteLine("VSIP IDE", "Executing " + this);
			Logger.Log.Indent();
			try
			{
				// Exactly one delegate is set by each constructor pair; if the parameterized one
				// is null, _taskDelegate is invoked unconditionally.
				if (_parameterizedTaskDelegate != null)
				{
					_parameterizedTaskDelegate(_state);
				}
				else
				{
					_taskDelegate();
				}
				if (_taskCompleteDelegate != null)
				{
					_taskCompleteDelegate(_state, null);
				}
			}
			catch (Exception ex)
			{
				Logger.Log.WriteLine_Urgent("Exception while executing {0}: {1}", this, ex);
				if (_taskCompleteDelegate != null)
				{
					_taskCompleteDelegate(_state, ex);
				}
				// The completion delegate has already seen the exception, but it is rethrown so
				// DoTasks' caller also observes the failure; the failed task is already dequeued
				// and is never retried.
				throw;
			}
			finally
			{
				Logger.Log.Unindent();
			}
		}

		public override string ToString()
		{
			if (_parameterizedTaskDelegate != null)
			{
				// For string state, the "System.Object" parameter in the method signature is
				// replaced by the quoted value, so the log shows which argument was passed.
				if (_state is String)
				{
					return String.Format("UIThreadTask '{0}'",
						_parameterizedTaskDelegate.Method.ToString().Replace("System.Object", "\"" + (String)_state + "\""));
				}
				else
				{
					return String.Format("UIThreadTask '{0}'", _parameterizedTaskDelegate.Method);
				}
			}
			else
			{
				return String.Format("UIThreadTask '{0}'", _taskDelegate.Method);
			}
		}

		/// <summary>
		/// Tasks run in FIFO order; scheduling only enqueues, so nothing executes until DoTasks is
		/// called on the UI thread.
		/// </summary>
		public static void Schedule(UIThreadTask task)
		{
			Logger.Log.WriteLine("VSIP IDE", "Scheduled task for UI thread: {0}", task);
			lock (_lockTaskQueue)
			{
				_taskQueue.Enqueue(task);
			}
		}
		#endregion

		#region Execution

		/// <summary>
		/// Asynchronously shows a modal dialog on the UI thread, owned by the
		/// current parent window.
		/// </summary>
		/// <param name="dialog">The dialog to show.</param>
		public static void ShowModalDialog(Form dialog)
		{
			Schedule(new UIThreadTask(new ParameterizedTaskDelegate(DoDialog), dialog));
		}

		/// <summary>
		/// The dialog is owned by whatever window is the current parent when the task runs, not
		/// when it was scheduled.
		/// </summary>
		private static void DoDialog(Object dialogObject)
		{
			Form dialog = (Form)dialogObject;
			dialog.ShowDialog(VaultVsipClient.GetCurrentParentWindow());
		}

		/// <summary>
		/// Performs one pending UI thread task.
		/// </summary>
		/// <returns>1 if more tasks are pending, otherwise 0.</returns>
		public static int DoTasks(uint idleFlags)
		{
			UIThreadTask task;
			lock (_lockTaskQueue)
			{
				if (_taskQueue.Count == 0)
				{
					return 0;
				}
				// This assert runs only when a task is waiting, so an idle call from any thread
				// with an empty queue returns 0 without checking.
				VsipUtility.AssertUIThread();
				task = _taskQueue.Dequeue();
			}

			// This must be outside of the lock in case the task needs to schedule another
			Logger.Log.WriteLine("VSIP IDE", "Performing scheduled UI thread tasks.");
			Logger.Log.Indent();
			try
			{
				task.Run();
			}
			finally
			{
				Logger.Log.WriteLine("VSIP IDE", "Done performing scheduled UI thread tasks.");
				Logger.Log.Unindent();
			}

			// Return whether there are more tasks to perform
			// so that the command delegate can request more time again.
			lock (_lockTaskQueue)
			{
				// The count is read again under the lock because other threads, or the task
				// itself, may have scheduled more work while the lock was released.
				if (_taskQueue.Count == 0)
				{
					return 0;
				}
				return 1;
			}
		}

		/// <summary>
		/// Asynchronously show an exception form.
		/// Supports calling from non UI threads
		/// </summary>
		/// <param name="ex">The exception to show.</param>
		public static void ShowCommandException(Exception ex)
		{
			// Goes through the queue so that callers on background threads never touch forms
			// directly.
			Schedule(new UIThreadTask(new ParameterizedTaskDelegate(ShowCommandException), ex));
		}

		private static void ShowCommandException(Object exception)
		{
			Vault.Instance.GCI.ShowCommandException((Exception)exception);
		}
		#endregion
	}
}
