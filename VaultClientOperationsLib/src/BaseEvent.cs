using System.Threading;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// The base of every event that an EventEngine delivers. A listener registered for a
	/// type gets the events of that type and of the types derived from it, through its
	/// HandleEvent method for the event's type.
	/// </summary>
	public class BaseEvent
	{
		/// <summary>
		/// How long Wait blocks at most, in milliseconds. An engine that hands the event to
		/// another thread and never signals it must not block its caller for good.
		/// </summary>
		public const int WAIT_TIMEOUT_MS = 5000;

		private ManualResetEvent _evtDelivered = new ManualResetEvent( false );

		/// <summary>
		/// Marks the event delivered: Wait returns.
		/// </summary>
		public void Signal()
		{
			_evtDelivered.Set();
		}

		/// <summary>
		/// Blocks until the event is signalled as delivered (or WAIT_TIMEOUT_MS passes), then
		/// resets it for the next delivery.
		/// </summary>
		public void Wait()
		{
			_evtDelivered.WaitOne( WAIT_TIMEOUT_MS, false );
			_evtDelivered.Reset();
		}

		public override string ToString()
		{
			return GetType().Name;
		}
	}
}
