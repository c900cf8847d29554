using System;
using System.Collections.Generic;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Protocols;
using VaultLib;
using VaultPluginLib;

namespace VaultServiceBase
{
	public abstract class VaultPluginEventController
	{
		protected static object _lockMain = new object();
		/// <summary>
		/// The dispatch thread starts inside the base constructor, before any derived constructor
		/// body has run.
		/// </summary>
		protected VaultPluginEventController()
		{
			new Thread(new ThreadStart(EventNotificationDispatchProc)).Start();
		}

		/// <summary>
		/// 1,800,000 ms = 30 minutes per plugin call.
		/// </summary>
		private const int VAULTPLUGIN_MAXWEBSERVERTIMEOUTINMILLISECONDS = 1800000;

		#region Plugin Info Retrieval helper properties & data members

		private readonly object _lockActivePlugins = new object();
		private short _nActivePluginLoadAttempts = 0;
		private short MAX_ALLOWED_ACTIVE_PLUGIN_LOAD_ATTEMPTS = 10;

		#endregion Plugin Info Retrieval helper properties & data members

		#region Event Queue helper properties & data members
		private readonly object _lockQueue = new object();
		
		protected class VaultPluginEventMessage : IDisposable
		{
			public VaultPluginEventMessage(VaultTriggerEvent e)
			{
				_evt = e;
			}

			public VaultTriggerEvent TriggeredEvent
			{
				get
				{
					return _evt;
				}
			}

			public List<VaultPluginInfo> PluginList
			{
				get
				{
					return _pluginInfo;
				}
				set
				{
					_pluginInfo = value;
				}
			}

			#region IDisposable Members

			private void Dispose(bool bDisposing)
			{
				if (!_bDisposed)
				{
					if (bDisposing)
					{
						// free other state (managed objects)


						if (_evt != null)
						{
							_evt.Dispose();
							_evt = null;
						}

						_bDisposed = true;
					}
				}
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			public void AddRef()
			{
				Interlocked.Increment(ref _nPending);
			}

			public void Release()
			{
				if (Interlocked.Decrement(ref _nPending) == 0)
				{
					Dispose();
				}
			}

			#endregion

			private VaultTriggerEvent _evt;
			private List<VaultPluginInfo> _pluginInfo;
			private bool _bDisposed = false;
			private int _nPending = 1;
		}
		private Queue<VaultPluginEventMessage> _qEvents = new Queue<VaultPluginEventMessage>();
		
		#endregion Event Queue helper properties & data members

		#region Thread Pool helper properties & data members
		private readonly object _lockWorkerThreadPool = new object();
		private int _nThreadPoolSize = 4;
		private List<EventNotificationWorkerThread> _listWorkerThreadPool = new List<EventNotificationWorkerThread>();


		#region EventNotificationWorkerThread class
		public class EventNotificationWorkerThread
		{
			public WorkerThreadState CurrentState
			{
				get;
				set;
			}

			public EventNotificationWorkerThread()
			{
				CurrentState = WorkerThreadState.IDLE;
			}

			/// <summary>
			/// args must be, in order, the controller, the plugin info, the trigger event, the
			/// security token and the event message. The worker is always returned to the pool,
			/// even when shutdown skips the call.
			/// </summary>
			public void ProcessWorkRequest(object o)
			{
				object[] args = (object[]) o;
				VaultPluginEventController controller = (VaultPluginEventController) args[0];
				VaultPluginInfo pluginInfo = (VaultPluginInfo) args[1];
				VaultTriggerEvent evt = (VaultTriggerEvent) args[2];
				Guid guidSecurityToken = (Guid) args[3];
				VaultPluginEventMessage eventmessage = (VaultPluginEventMessage) args[4];

				if (!controller.GetShutdownControllerFlag())
				{
					try
					{
						VaultPluginService vps = new VaultPluginService();
						vps.Timeout = VAULTPLUGIN_MAXWEBSERVERTIMEOUTINMILLISECONDS;
						controller.WriteLogMessage(VaultLogEntryType.Debug, "Calling plugin at location : {0}", pluginInfo.URL);
						vps.Url = pluginInfo.URL;
						vps.PluginTriggerEvent(guidSecurityToken, evt);
						controller.WriteLogMessage(VaultLogEntryType.Debug, "Successfully called plugin at location : {0}", pluginInfo.URL);
					}
					catch (Exception e)
					{
						controller.WriteLogMessage(VaultLogEntryType.Error, "The Plugin at {0} was not called with Event {1}.  Exception: {2}", pluginInfo.URL, VaultTriggerEventType.GetTypeName(evt.Type), e.Message);
					}
					finally
					{
						controller.WriteLogMessage(VaultLogEntryType.Debug, "Exiting plugin thread for : {0}", pluginInfo.URL);
					}
				}
				eventmessage.Release();
				controller.ReturnWorkerThreadToPool(this);
			}

			public enum WorkerThreadState
			{
				IDLE,
				BUSY,
				DONE
			}
		}
		#endregion
		#endregion Thread Pool helper properties & data members

		protected bool _bShutdownController = false;
		protected static VaultPluginEventController _instance = null;

		public abstract void WriteLogMessage(VaultLogEntryType let, string strMsg);
		public abstract void WriteLogMessage(VaultLogEntryType let, string strFormat, params object[] arArgs);
		protected abstract int LoadActivePlugins(out List<VaultPluginInfo> piList);
		protected abstract Guid GetSecurityToken();

		#region Methods used for calling plugins on the web services
		public void EnqueueEvent(VaultTriggerEvent e)
		{
			VaultPluginEventMessage eventmessage = new VaultPluginEventMessage(e);
			lock(_lockQueue)
			{
				_qEvents.Enqueue(eventmessage);
				// Pulse wakes the dispatch thread if it is waiting on an empty queue.
				Monitor.Pulse(_lockQueue); // let the background dispatch thread know there's work to be done
			}
		}

		public bool GetShutdownControllerFlag()
		{
			bool b = false;
			lock (_lockMain)
			{
				b = _bShutdownController;
			}
			return b;
		}
		public void SetShutdownControllerFlag(bool b)
		{
			lock (_lockMain)
			{
				_bShutdownController = b;
			}
			// The dispatch thread may be blocked in Wait; pulsing lets it see the flag and exit.
			if (b)
			{
				lock(_lockQueue)
				{
					// wake any inactive thread in case it is blocked waiting for an event.
					Monitor.Pulse(_lockQueue);
				}
			}
		}

		private void GetPluginListForEvent(ulong nEventType, out List<VaultPluginInfo> listPlugins)
		{
			List<VaultPluginInfo> piList = null;
			lock(_lockActivePlugins)
			{
				// Keep trying to load the Active Plugins. Only send warning messages 10 times.
				if (_nActivePluginLoadAttempts < MAX_ALLOWED_ACTIVE_PLUGIN_LOAD_ATTEMPTS)
				{
					LoadActivePlugins(out piList);
					if (piList != null)
					{
						// Reset the Load Attempts if LoadActivePlugins is successful
						if (_nActivePluginLoadAttempts != 0)
						{
							_nActivePluginLoadAttempts = 0;
						}
					}
					else
					{
						_nActivePluginLoadAttempts++;
					}
				}
				else if (_nActivePluginLoadAttempts < (MAX_ALLOWED_ACTIVE_PLUGIN_LOAD_ATTEMPTS + 1))
				{
					WriteLogMessage(VaultLogEntryType.Error, "Failed to retrieve the active plugins from the database.  Disabling Vault plugin lookups.  Once the problem has been resolved for active Plugin database retrieval, this server must be restarted.");
					// Set to this value to stop the logging
					_nActivePluginLoadAttempts++;
				}
			}

			if (piList != null && piList.Count > 0)
			{
				listPlugins = new List<VaultPluginInfo>(); // listPlugins will contain the active plugins with this event subscription that are licensed
				foreach(VaultPluginInfo pi in piList)
				{
					// A plugin is chosen only if it subscribes to every bit of the event type.
					if ((pi.Events & nEventType) == nEventType) // if they intersect they're equal!
					{
						listPlugins.Add(pi);
					}
				}
			}
			else if (piList != null)
			{
				// An empty but successfully loaded list is passed through unchanged.
				listPlugins = piList;
			}
			else
			{
				// Could not retrieve active plugins.
				listPlugins = new List<VaultPluginInfo>();
			}
		}

		/// <summary>
		/// Returns null when all of the at most four workers are busy. The worker is marked BUSY
		/// under the lock, so two callers cannot claim the same one.
		/// </summary>
		private EventNotificationWorkerThread GetIdleWorkerThreadFromPool()
		{
			EventNotificationWorkerThread workerthread = null;
			lock(_lockWorkerThreadPool)
			{
				foreach(EventNotificationWorkerThread t in _listWorkerThreadPool)
				{
					if (t.CurrentState == EventNotificationWorkerThread.WorkerThreadState.IDLE)
					{
						workerthread = t;
						break;
					}
				}
				if (workerthread == null)
				{
					// attempt to add one to the pool
					if (_listWorkerThreadPool.Count < _nThreadPoolSize)
					{
						workerthread = new EventNotificationWorkerThread();
						_listWorkerThreadPool.Add(workerthread);
					}
				}
				if (workerthread != null)
				{
					workerthread.CurrentState = EventNotificationWorkerThread.WorkerThreadState.BUSY;
				}
			}
			return workerthread;
		}
		public void ReturnWorkerThreadToPool(EventNotificationWorkerThread t)
		{
			if (t != null)
			{
				lock(_lockWorkerThreadPool)
				{
					if (t.CurrentState == EventNotificationWorkerThread.WorkerThreadState.BUSY)
					{
						t.CurrentState = EventNotificationWorkerThread.WorkerThreadState.IDLE;
					}
				}
			}
		}

		private void EventNotificationDispatchProc()
		{
			Guid guidSecurityToken = GetSecurityToken();
			while(!GetShutdownControllerFlag())
			{
				int nQueueSize = -1;
				lock(_lockQueue)
				{
					if (_qEvents.Count == 0 && !GetShutdownControllerFlag())
					{
						// nothing to do -wait for work..or shut us down
						Monitor.Wait(_lockQueue);
					}
					nQueueSize = _qEvents.Count;
				}

				if (!GetShutdownControllerFlag())
				{
					VaultPluginEventMessage eventmessage = null;
					if (nQueueSize > 0)
					{
						lock(_lockQueue)
						{
							// Peek, not Dequeue: the event stays at the head until every
							// subscribed plugin has been dispatched.
							eventmessage = _qEvents.Peek();
						}
					}

					if (eventmessage != null)
					{
						// Assign the plugins to the event in the event's msg
						bool bContinue = true;
						if (eventmessage.PluginList == null)
						{
							List<VaultPluginInfo> listPlugins = null;
							GetPluginListForEvent(eventmessage.TriggeredEvent.Type, out listPlugins);
							eventmessage.PluginList = listPlugins;
						}

						// Plugins that could not get a worker stay in the list and are retried on
						// a later pass. Until then, later events wait behind this one.
						if (eventmessage.PluginList.Count > 0)
						{
							// Get plugins for this event and hand them to worker threads without waiting for them
							List<VaultPluginInfo> listCopy = new List<VaultPluginInfo>();
							int c = 0;
							foreach(VaultPluginInfo info in eventmessage.PluginList)
							{
								bContinue = !GetShutdownControllerFlag();
								EventNotificationWorkerThread worker = GetIdleWorkerThreadFromPool();
								if (bContinue && worker != null)
								{
									// don't wait here or the server may block the dequeue process
									object[] args = new object[5];
									args[0] = this;
									args[1] = info;
									args[2] = eventmessage.TriggeredEvent;
									args[3] = guidSecurityToken;
									args[4] = eventmessage;
									eventmessage.AddRef();
									ThreadPool.QueueUserWorkItem(new WaitCallback(worker.ProcessWorkRequest), args);

									// listCopy is used to delete the plugins while we're iterating through the collection of plugins
									listCopy.Add(info);
									c++;
								}
								else
								{
									// A null worker means the pool is full; the remaining plugins
									// are left for the next pass.
									break; // when we spawn threads for the event, stop if we need to leave or we exceed the max threads
								}
							}
							// When shutdown stopped the loop, the list is left untouched even
							// though some calls were already queued.
							if (bContinue)
							{
								// if we had to quit from the above for loop we don't delete the plugins
								foreach(VaultPluginInfo pluginInfo in listCopy)
								{
									eventmessage.PluginList.Remove(pluginInfo);
								}
							}
						}

						if (bContinue)
						{
							if( eventmessage.PluginList != null && eventmessage.PluginList.Count == 0 )
							{
								lock(_lockQueue)
								{
									_qEvents.Dequeue(); // Now we can forget this item!
									nQueueSize = _qEvents.Count;
								
									// because we're dequeueing from the list and items, we need to dispose theSerialized Object once the workers are done
									eventmessage.Release();
								}
							}
							else
							{
								// Waits for a worker to become free before retrying the same
								// event.
								Thread.Sleep(100);
							}
						}
					}
				}

				if (!GetShutdownControllerFlag() && nQueueSize < 1)
				{
					Thread.Sleep(33);
				}
			}
		}

		#endregion Methods used for calling plugins on the web services
	}
}
