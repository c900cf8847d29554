using System;
using System.Collections;
using System.Data.SqlClient;
using System.Resources;
using System.Threading;
using System.Web.Services;
using VaultLib;
using VaultPluginLib;

namespace VaultPluginLib
{
  /// <summary>
	/// Summary description for VaultUserSecurityRightItem.
	/// </summary>
	public sealed class VaultUserSecurityRightItem
	{
		#region public methods

		public VaultUserSecurityRightItem()
		{
		}

		public VaultUserSecurityRightItem(string strType, long nObjID, int nUserGroupID, string strFullPath, uint nSecurityRight)
		{
			_strType = strType;
			_nObjID = nObjID;
			_nUserGroupID = nUserGroupID;
			_strFullPath = strFullPath;
			_nSecurityRight = nSecurityRight;
		}
		#endregion public methods

		#region public properties

		public string Type
		{
			get { return _strType; }
			set { _strType = value; }
		}
		public long ObjID
		{
			get { return _nObjID; }
			set { _nObjID = value; }
		}
		public int UserGroupID
		{
			get { return _nUserGroupID; }
			set { _nUserGroupID = value; }
		}
		public string FullPath
		{
			get { return _strFullPath; }
			set { _strFullPath = value; }
		}
		public uint SecurityRight
		{
			get { return _nSecurityRight; }
			set { _nSecurityRight = value; }
		}
		#endregion public properties
		#region private members
		private string _strType;
		private long _nObjID;
		private int _nUserGroupID;
		private string _strFullPath;
		private uint _nSecurityRight;

		#endregion private members
	}





	/// <summary>
	/// Summary description for VaultUserSecurityRightsBase.
	/// </summary>
	public class VaultUserSecurityRightsBase
	{
		#region public constants

		/// <summary>
		/// Item types are compared to these codes exactly, so "g" or "u" match nothing.
		/// </summary>
		public const string DBSecurityTypeGroup = "G";
		public const string DBSecurityTypeUser = "U";

		#endregion public constants

		#region public methods

		public VaultUserSecurityRightsBase(int nUserID, bool bCacheSecurityChecks)
		{
			_nUserID = nUserID;
			
			// Cached results are never cleared here. Changes to the items or DefaultRight after a
			// lookup do not affect paths already cached.
			if (bCacheSecurityChecks)
			{
				_htCheckedItems = Hashtable.Synchronized(new Hashtable());
			}
		}

    /// <summary>
    ///  fast way to get the rights for a user on a given path
    /// </summary>
    /// <param name="strFullPath"></param>
    /// <returns></returns>
		public uint GetRights(string strFullPath)
		{
			//
			// essentials of correct object security
			// - process the directory tree from the requested path
			// __up towards the root.
			// - user versus group, user permissions take precedence.
			//
			uint nRights = UInt32.MaxValue;
			// UInt32.MaxValue means "nothing found", so a stored right of UInt32.MaxValue cannot
			// be told apart from no entry.
			uint nSecurityGroupTypeRights = UInt32.MaxValue;
			string strDirChecksum = null;

			if (strFullPath != null && strFullPath.Length > 0)
			{
				// Lowercased so lookups ignore case. Keys in _htvusItems must be the MD5 hex of
				// lowercase, '/'-separated paths.
				strFullPath = strFullPath.ToLower();
				string strTempFullPath = strFullPath;

        // get the hexstring for the directory to be checked
        // Keep a cache of pre-computed directories, so the hash
        // is not recomputed for every check.
        lock (PreComputedHashes)
        {
          // Hashtable is not safe for concurrent writes, so reads and inserts are done under this
          // lock.
          if (!PreComputedHashes.ContainsKey(strFullPath))
          {
            strDirChecksum = VaultLib.Misc.GetStringMD5HashCodeHexString(strFullPath);
            PreComputedHashes[strFullPath] = strDirChecksum;
          }
          else
          {
            strDirChecksum = (string)PreComputedHashes[strFullPath];
          }
        }
				
				//
				// return the cached result, only when we have a cache of security checks
				//
				if (_htCheckedItems != null && _htCheckedItems[strDirChecksum] != null)
				{
					// A hit skips the walk entirely, even if items have changed since.
					return (uint)_htCheckedItems[strDirChecksum];
				}
        // With no entries, the default right is returned and cached.
        if (_htvusItems.Count == 0)
        {
          nRights = _nDefaultRight;
          if (_htCheckedItems != null)
          {
            _htCheckedItems[strDirChecksum] = nRights;
          }
          return nRights;
        }
				//
				// Walk from the full path up to the root.  A user entry
				// found at any level wins and ends the walk.  The first
				// group entry found is kept and only used if no user
				// entry is found.
				//
        VaultUserSecurityRightItem vusi = null;
				while(strTempFullPath != null)
				{
          string strMD5HexString = null;
          bool bLock2 = false;
          try
          {
            // The ref flag makes sure Exit runs only if the lock was actually taken.
            Monitor.Enter(PreComputedHashes, ref bLock2);

            if (!PreComputedHashes.ContainsKey(strTempFullPath))
            {
              strMD5HexString = VaultLib.Misc.GetStringMD5HashCodeHexString(strTempFullPath);
              PreComputedHashes[strTempFullPath] = strMD5HexString;
            }
            else
            {
              strMD5HexString = (string)PreComputedHashes[strTempFullPath];
            }
          }
          finally
          {
            if (bLock2)
            {
              Monitor.Exit(PreComputedHashes);
            }
          }

					// The first group entry met is the deepest one, so a nearer group beats a
					// farther one. Any user entry, at any level, beats every group.
					vusi = (VaultUserSecurityRightItem)_htvusItems[strMD5HexString];
					if (vusi != null)
					{
						if (vusi.Type == VaultUserSecurityRightsBase.DBSecurityTypeUser)
						{
							nRights = vusi.SecurityRight;
							break; // USER supercedes any GROUP
						}
						else if (nSecurityGroupTypeRights == UInt32.MaxValue && vusi.Type == VaultUserSecurityRightsBase.DBSecurityTypeGroup)
						{
							// these are from groups, do not set these yet
							// because we might find a user on this folder
							// or on a higher folder
							nSecurityGroupTypeRights = vusi.SecurityRight;
            }
          }

          // Strips one segment per pass, e.g. "x/a/b" to "x/a" to "x", then stops because "x" has
          // no '/'.
          int nLastIndexOfSlash = strTempFullPath.LastIndexOf('/');
          strTempFullPath = (nLastIndexOfSlash != -1) ? strTempFullPath.Substring(0, nLastIndexOfSlash) : null;
        }

			}

			// strDirChecksum is null only for a null or empty path, which gets 0 rather than the
			// default right.
			if (strDirChecksum != null)
			{
				if (nRights == UInt32.MaxValue && nSecurityGroupTypeRights == UInt32.MaxValue)
				{
					nRights = _nDefaultRight;
				}
				else if (nRights == UInt32.MaxValue)
				{
					nRights = nSecurityGroupTypeRights;
				}

				if (_htCheckedItems != null)
				{
					_htCheckedItems[strDirChecksum] = nRights;
				}
			}
			else // bad full path
			{
				nRights = 0;
			}

			return nRights;
		}

    #endregion public methods

		#region protected members

		protected int _nUserID;
		protected uint _nDefaultRight;
		
		protected Hashtable _htCheckedItems;
		protected Hashtable _htvusItems = new Hashtable(17); // not thread safe, so the caller must control insert/remove
		#endregion protected members

		#region public properties

		public int UserID
		{
			get { return _nUserID; }
			set { _nUserID = value; }
		}

		public uint DefaultRight
		{
			get { return _nDefaultRight; }
			set { _nDefaultRight = value; }
		}

		public System.Collections.Hashtable VaultUserSecurityItems
			{
				get { return _htvusItems; }
			}

		#endregion public properties
    /// <summary>
    /// Grows by every distinct path and ancestor that is looked up, and is never trimmed.
    /// </summary>
    protected Hashtable PreComputedHashes = new Hashtable(); // store strFullPaths to md5 string, avoids recomputing while the server is running
    
	}





}
