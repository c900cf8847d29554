/*
 * Loads all repository info from VaultServiceAPI.GetRepositories into a hashtable keyed by RepID,
 * so later lookups read memory instead of the service; Reset rebuilds it.
 */
using System.Collections;
using VaultLib;
using VaultServiceAPILib;

namespace VaultServiceAPILib
{
	// the repository info is static, so we can cache it

	public class VaultRepositoryInfoCache
	{
		private Hashtable _hash;

		public VaultRepositoryInfoCache()
		{
			Reset();
		}

		public void Reset()
		{
			_hash = new Hashtable();
			VaultServiceBase.VaultRepositoryInfoColl coll = new VaultServiceBase.VaultRepositoryInfoColl();
			VaultServiceAPI.GetRepositories(1, ref coll);
			foreach (VaultLib.VaultRepositoryInfo info in (ArrayList)coll)
			{
				// A repeated RepID keeps the last entry.
				_hash[info.RepID] = info;
			}
		}

		public VaultLib.VaultRepositoryInfo Info(int repid)
		{
			// Hashtable yields null for an unknown id, so callers get null rather than an
			// exception.
			return (VaultLib.VaultRepositoryInfo)(_hash[repid]);
		}


		public Hashtable Hash { get { return _hash; } }
	}
}
