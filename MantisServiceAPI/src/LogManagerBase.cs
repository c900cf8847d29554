namespace MantisServiceAPI
{
	using System;
	using System.Collections;
	using System.Security.Principal;
	using System.Threading;
	using DNLogEntry = MantisLib.DNLogEntry;
	using DNLogEntryType = MantisLib.DNLogEntryType;

	public enum DNLogLevel
	{
		Quiet = 0,
		Warning = 1,
		Debug = 2
	}

	/// <summary>
	/// Base for the queued loggers. Callers enqueue entries from any thread; one worker thread
	/// started by StartLogManagerThread drains the queue through the subclass's ProcessQueuedItems.
	/// </summary>
	public abstract class DNLogManagerBase
	{
		protected static readonly object threadlock = new object();
		protected Queue _q = new Queue();
		protected DNLogLevel _ll;
		protected bool _bReverseDNS;
		protected bool _bExitThread;
		private WindowsIdentity _winIdentity;
		protected Thread _t;

		/// <summary>
		/// Constructor. 
		/// </summary>
		/// <param name="ll">DNLogLevel - quiet, warning, debug</param>
		/// <param name="bReverseDNS">bool - wether or not to check for reversed DNS records in log entries</param>
		/// <param name="wi">WindowsIdentity - what crentials to impersonate when writing the log</param>
		public DNLogManagerBase( DNLogLevel ll, bool bReverseDNS, WindowsIdentity wi )
		{
			_ll = ll;
			_bReverseDNS = bReverseDNS;
			_winIdentity = wi;
		}

		/// <summary>
		/// abstract method that processes the items on the queue
		/// </summary>
		protected abstract void ProcessQueuedItems();

		/// <summary>
		/// The current DNLOGLevel 
		/// </summary>
		public DNLogLevel LogLevel
		{
			get { return _ll; }
		}

		/// <summary>
		/// Wether or not to use reverse DNS lookups for s and IP entry and display.
		/// </summary>
		public bool UseReverseDNS
		{
			get { return _bReverseDNS; }
		}

		/// <summary>
		/// The logging thread
		/// </summary>
		public Thread ThreadProc
		{
			get { return _t; }
		}

		/// <summary>
		/// Safely add a log item to the queue.
		/// </summary>
		/// <param name="le">The DNLogEntry to log</param>
		public void EnqueLogEntry( DNLogEntry le )
		{
			// The queue is locked here and around each Dequeue so producers and the worker never
			// touch it at the same time. The timestamp is set at enqueue time, so the written time
			// is when the entry was queued, not when it reached the log.
			lock ( _q )
			{
				le.Timestamp = System.DateTime.Now;
				_q.Enqueue( le );
			}
		}

		/// <summary>
		/// The main loop of the logging thread
		/// </summary>
		public void DNLogManagerBaseProc()
		{
			// Impersonation is applied on the worker thread itself, so every later write runs
			// under the given identity. A null identity leaves the thread on the service's own
			// credentials.
			if ( _winIdentity != null )
			{
				System.Threading.Thread.CurrentPrincipal = new WindowsPrincipal( _winIdentity );
				_winIdentity.Impersonate();
			}
	
			try
			{
				// Polls about six times a second. Any exception escaping ProcessQueuedItems sets
				// the exit flag and ends the thread, so logging stops after one unhandled failure.
				while ( !_bExitThread )
				{
					// look to see if we have something to log

					if ( _q.Count > 0 )
					{
						ProcessQueuedItems();
					}

					Thread.Sleep( 167 );
				}
			}
			catch
			{
				_bExitThread = true;
			}
		}

		/// <summary>
		/// Start the log thread proc
		/// </summary>
		public void StartLogManagerThread()
		{
			// Double-checked so that two concurrent callers start only one worker thread.
			if ( _t == null )
			{
				lock ( threadlock )
				{
					if ( _t == null )
					{
						_t = new Thread( new ThreadStart( this.DNLogManagerBaseProc ) );

						_t.Start();
					}
				}
			}
		}

		public void SetExitFlag()
		{
			_bExitThread = true;

			// Waits up to ten half-second intervals, about five seconds, for the worker to notice
			// the flag before aborting it. This throws if the thread was never started, because _t
			// is then null.
			for ( int i = 0; i < 10; i++ )
			{
				if ( !_t.IsAlive )
					break;

				System.Threading.Thread.Sleep( 500 );
			}

			if ( _t.IsAlive )
				_t.Abort();

			_t = null;
		}


		/// <summary>
		/// Determine if a particular log entry type can be written based on current log level
		/// </summary>
		/// <param name="dlet"></param>
		/// <returns></returns>
		public bool CanLoggerWriteThisType( DNLogEntryType dlet )
		{
			bool bRetVal = false;
			// Quiet passes Error and Informational, Warning adds Warning, and Debug passes every
			// type. An unlisted level passes nothing.
			switch ( _ll )
			{
				case DNLogLevel.Quiet:
					{
						bRetVal = ( dlet == DNLogEntryType.Error || dlet == DNLogEntryType.Informational );
					}
					break;
				case DNLogLevel.Warning:
					{
						bRetVal = ( dlet == DNLogEntryType.Error || dlet == DNLogEntryType.Informational || dlet == DNLogEntryType.Warning );
					}
					break;
				case DNLogLevel.Debug:
				{
					bRetVal = true;
				}
				break;
			}

			return bRetVal;
		}
	}
}
