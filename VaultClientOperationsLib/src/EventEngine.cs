using System;
using System.Collections.Generic;
using System.Reflection;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Delivers events to listeners. A listener registers an object for an event type and
	/// receives every event of that type, or of a type derived from it, through a method
	/// named HandleEvent taking that event (of any access level).
	/// </summary>
	public class EventEngine
	{
		private List<KeyValuePair<object, Type>> _listeners = new List<KeyValuePair<object, Type>>();

		/// <summary>
		/// Registers o for events of type t (and its subclasses). A second registration of the
		/// same pair is ignored.
		/// </summary>
		public void addListener( object o, Type t )
		{
			lock ( _listeners )
			{
				foreach ( KeyValuePair<object, Type> kv in _listeners )
				{
					if ( object.ReferenceEquals( kv.Key, o ) && kv.Value == t )
					{
						return;
					}
				}
				_listeners.Add( new KeyValuePair<object, Type>( o, t ) );
			}
		}

		/// <summary>
		/// Removes the registration of o for type t.
		/// </summary>
		public void removeListener( object o, Type t )
		{
			lock ( _listeners )
			{
				_listeners.RemoveAll( delegate( KeyValuePair<object, Type> kv ) { return object.ReferenceEquals( kv.Key, o ) && kv.Value == t; } );
			}
		}

		/// <summary>
		/// The listeners that an event of type tEvent reaches, each once, in the order they
		/// registered. The list is a copy.
		/// </summary>
		public List<object> GetRegisteredListeners( Type tEvent )
		{
			List<object> ret = new List<object>();
			lock ( _listeners )
			{
				foreach ( KeyValuePair<object, Type> kv in _listeners )
				{
					if ( kv.Value.IsAssignableFrom( tEvent ) && ret.Contains( kv.Key ) == false )
					{
						ret.Add( kv.Key );
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Calls HandleEvent(e) on each listener of e's type, then signals e as delivered.
		/// A listener that throws is logged and skipped.
		/// </summary>
		public virtual void fireEvent( BaseEvent e )
		{
			foreach ( object o in GetRegisteredListeners( e.GetType() ) )
			{
				try
				{
					o.GetType().InvokeMember( "HandleEvent", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, o, new object[] { e } );
				}
				catch ( Exception ex )
				{
					SimpleLogger.Log.WriteLine( null, "Exception calling HandleEvent with argument " + e.ToString() + " on object " + o.ToString(), ex );
				}
			}
			e.Signal();
		}
	}
}
