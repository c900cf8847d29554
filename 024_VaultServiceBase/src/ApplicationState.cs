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
