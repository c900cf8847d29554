/*
 * Relays events from another engine to local listeners and moves each delivery onto a UI thread
 * when needed. The constructor subscribes to the wrapped engine for BaseEvent, and those events
 * re-enter through HandleEvent into fireEvent. For each listener, fireEvent finds the owning
 * control and either posts the delivery with BeginInvoke, waiting on the event until
 * FireEventAndSignal signals it, or calls the listener directly. FireEventPrivate finds
 * HandleEvent by reflection and logs any exception, so one failing listener does not stop the
 * rest.
 */
using System;
using VaultClientOperationsLib;
using VaultLib;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Generic;

namespace VaultClientPresentationLib
{
	public class GUIEventEngine : EventEngine
	{
		public GUIEventEngine(EventEngine sub)
		{
            sub.addListener(this, typeof(BaseEvent));
		}
		public void HandleEvent(BaseEvent e)
		{
			fireEvent(e);
		}

		public override void fireEvent(BaseEvent e)
		{
			Control ctrlToInvoke = null;
			bool requiresInvoking= false;
            List<Object> cbs = GetRegisteredListeners(e.GetType());
            if (cbs.Count > 0)
				foreach(object o in cbs)
				{
					// Reset for each listener so the previous listener's control is not reused.
					ctrlToInvoke = null;
					requiresInvoking = false;
					if (o is GUIClientInstance)
					{
						requiresInvoking = ((GUIClientInstance) o).OwnerRequiresInvoke(out ctrlToInvoke);
					}
					else if (o is StatusBarPanel)
					{
						ctrlToInvoke = ((StatusBarPanel)o).Parent;
						// When the handle is not yet created, no marshalling is attempted and the
						// listener is called on the current thread.
						requiresInvoking= ctrlToInvoke.IsHandleCreated && ctrlToInvoke.InvokeRequired;
					}
					else if (o is RepositoryExplorer)
					{
						ctrlToInvoke = (Control)o;
						requiresInvoking = ctrlToInvoke.IsHandleCreated && ctrlToInvoke.InvokeRequired;
					}
					else if (o is Control)
					{
						ctrlToInvoke = (Control)o;
						requiresInvoking= ctrlToInvoke.IsHandleCreated && ctrlToInvoke.InvokeRequired;
					}

					if (ctrlToInvoke != null && requiresInvoking == true)
					{
						ctrlToInvoke.BeginInvoke(new FireEventDelegate(FireEventAndSignal), new object[] {o, e});
						// This blocks the sender until the UI-thread delivery finishes, so
						// listeners receive the event one at a time, in order.
						e.Wait();
					}
					else
					{
						FireEventPrivate(o, e);
					}
				}
			cbs.Clear();
		}

		private delegate void FireEventDelegate(object o, BaseEvent e);

		/// <summary>
		/// Delivers e to o on o's thread, then releases the sender waiting in fireEvent.
		/// </summary>
		private void FireEventAndSignal(object o, BaseEvent e)
		{
			FireEventPrivate(o, e);
			e.Signal();
		}

		private void FireEventPrivate(object o, BaseEvent e)
		{
			try
			{
				o.GetType().InvokeMember("HandleEvent",BindingFlags.Instance | BindingFlags.Public 
                    | BindingFlags.NonPublic |BindingFlags.InvokeMethod, null, o, new object[] {e});
			}
			catch (Exception ex)
			{
				SimpleLogger.Log.WriteLine(null, "Exception calling HandleEvent with argument "+e.ToString()+" on object "+o.ToString(), ex);
				//skip errors from one listener to next
			}
		}
	}
}
