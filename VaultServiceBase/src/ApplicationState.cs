using System.Collections;

namespace VaultServiceBase
{
	/// <summary>
	/// One shared instance per process; every read and write locks it. A missing name reads as
	/// null.
	/// </summary>
	public class ApplicationState
	{
	  public static ApplicationState Instance {
	    get {
	      return _instance;
	    }
	  }
    private Hashtable _hash = new Hashtable();
    private ApplicationState()
    {
    }
    private static ApplicationState _instance = new ApplicationState();
    private static readonly object _lockWrite = new object();
    /// <summary>
    /// Takes the process-wide write lock (waiting while another thread holds it); every call
    /// must be paired with UnlockWrite on the same thread.
    /// </summary>
    public static void LockWrite()
    {
      System.Threading.Monitor.Enter(_lockWrite);
    }
    public static void UnlockWrite()
    {
      System.Threading.Monitor.Exit(_lockWrite);
    }
	  public object this[string name] {
	    get {
	      lock(this) {
	        return _hash[name];
	      }
	    }
	    set {
	      lock(this) {
	        _hash[name] = value;
	      }
	    }
	  }
	}
}
