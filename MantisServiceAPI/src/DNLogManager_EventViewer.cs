namespace MantisServiceAPI
{
	using System;
	using System.Diagnostics;
	using System.Security.Principal;
	using System.Threading;
	using DNLogEntry = MantisLib.DNLogEntry;
	using DNLogEntryType = MantisLib.DNLogEntryType;


	/// <summary>
	/// Event log variant of the logger. It is a single instance per process, and each entry becomes
	/// one Windows event.
	/// </summary>
	public sealed class DNLogManager_EventViewer : DNLogManagerBase
	{
		private static DNLogManager_EventViewer _this = null;
		private static readonly object lockobj = new object();

		/// <summary>
		/// Private constructor - only accessible via CreateDNLogManager_EventViewer
		/// </summary>
		/// <param name="ll"></param>
		/// <param name="bReverseDNS"></param>
		/// <param name="wi"></param>
		private DNLogManager_EventViewer( DNLogLevel ll, bool bReverseDNS, WindowsIdentity wi ) : base( ll, bReverseDNS, wi )
		{
		}

		/// <summary>
		/// Ensure the event source is created for the logfile
		/// </summary>
		/// <returns></returns>
		public static bool CheckEventSource()
		{
			bool bRetVal = false;
			try
			{
				// Creating a source needs administrative rights. Failure is only reported to the
				// backup log, and the factory still returns an instance.
				if ( !EventLog.SourceExists( "Dragnet" ) )
				{
					EventLog.CreateEventSource( "Dragnet", "DorlaRen Dragnet" );
				}

				bRetVal = true;
			}
			catch( Exception e )
			{
				MantisServiceAPI.WriteToBackupLog( string.Format( MantisServiceAPI.GetResourceString( "LogCreateEventLogSourceError" ), e.Message ) );
			}

			return bRetVal;
		}

		/// <summary>
		/// Factory for creating the event log manager object
		/// </summary>
		/// <param name="ll"></param>
		/// <param name="bReverseDNS"></param>
		/// <param name="wi"></param>
		public static DNLogManager_EventViewer CreateDNLogManager_EventViewer(DNLogLevel ll, bool bReverseDNS, WindowsIdentity wi  )
		{
			if ( _this == null )
			{
				lock ( lockobj )
				{
					if ( _this == null )
					{
						CheckEventSource();
						
						_this = new DNLogManager_EventViewer( ll, bReverseDNS, wi );
					}
				}
			}

			return _this;
		}

		/// <summary>
		/// Write a single log entry to a eventlog - formatting occurs in this method and writes a single line to the log.
		/// </summary>
		/// <param name="le">Log entry details</param>
		public void WriteLogEntry( DNLogEntry le )
		{
			if ( le == null )
				return;

			try
			{
				// The log and source names must match MantisServiceDefine.DragnetLog and
				// DragnetSource and the names registered in CheckEventSource.
				EventLog evt = new EventLog( "DorlaRen Dragnet", "." );
				evt.Source= "Dragnet";
				evt.WriteEntry( le.ToString(), le.GetEventLogEntryType(), le.ErrorCode );

			}
			catch( Exception e )
			{
				// The fallback text uses the same layout as the file logger, but newlines are not
				// flattened here.
				string s = "{0}-{1}-{2} {3}:{4}:{5}.{6} {7}";

				string strRetVal;
				strRetVal = string.Format( s, 
					le.Timestamp.Year, 
					le.Timestamp.Month.ToString().PadLeft(2,'0'), 
					le.Timestamp.Day.ToString().PadLeft(2,'0'), 
					le.Timestamp.Hour.ToString().PadLeft(2,'0'), 
					le.Timestamp.Minute.ToString().PadLeft(2,'0'), 
					le.Timestamp.Second.ToString().PadLeft(2,'0'), 
					le.Timestamp.Millisecond.ToString().PadLeft(3,'0'), 
					le.ToString()
					);

				
				MantisServiceAPI.WriteToBackupLog( string.Format( MantisServiceAPI.GetResourceString( "LogStreamWriteError" ), strRetVal, MantisServiceAPI.GetExceptionErrorString( e ) ) );
			}
		}

		/// <summary>
		/// Main logging method - Processes the items in the queue. Called from the worker thread.
		/// </summary>
		protected override void ProcessQueuedItems()
		{
			DNLogEntry le = null;
			// Shares the queue lock discipline of the base class. Filtering mirrors
			// CanLoggerWriteThisType.
			while ( !_bExitThread && _q.Count > 0 )
			{
				lock( _q )
				{
					le = (DNLogEntry)_q.Dequeue();
				}
			
				switch ( _ll )
				{
					case DNLogLevel.Quiet:
					{
						// errors and information only
						if ( le.Type == DNLogEntryType.Error || le.Type == DNLogEntryType.Informational )
						{
							WriteLogEntry( le );
						}
					}
						break;
					case DNLogLevel.Warning:
					{
						// errors and information, warnings but no debug stuff
						if ( le.Type == DNLogEntryType.Error || le.Type == DNLogEntryType.Informational || le.Type == DNLogEntryType.Warning )
						{
							WriteLogEntry( le );
						}
					}
						break;
					case DNLogLevel.Debug:
					{
						// errors, information, warnings and debug
						WriteLogEntry( le );
					}
						break;
				}
				Thread.Sleep( 0 );
			}
		}
	}
}
