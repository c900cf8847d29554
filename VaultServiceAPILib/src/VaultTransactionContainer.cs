/*
 * Holds the state of one repository transaction: user, repository, SQL connection, transaction id
 * and item, and caches of found folders, new parent paths, modified items, checkouts and namespace
 * changes. The two path lookups first map the requested path through the namespace change list.
 * They then query the repository while holding a lock on it, passing the transaction id and the
 * new-parent-path table. Dispose drops the object references and clears the caches, and the
 * finalizer calls it if it has not already run. The file also defines a SOAP server fault built
 * from a status code or a message.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;

using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;

namespace VaultServiceAPILib
{
	/// <summary>
	/// Exception that is thrown in VaultSoapHandler
	/// </summary>
	public class VaultSoapException:SoapException
	{
		/// <summary>
		/// The fault message is the status code, then " : ", then the error string that
		/// VaultServiceAPISystem returns for that code.
		/// </summary>
		public VaultSoapException(int nStatusCode) : base(nStatusCode.ToString() + " : " + VaultServiceAPISystem.GetErrorString(nStatusCode), SoapException.ServerFaultCode) {	}
		public VaultSoapException(string strMessage) : base(strMessage, SoapException.ServerFaultCode) { }
	}

	/// <summary>
	/// This container class holds varouis parameters needed for our queries to trace the scope
	/// </summary>
	public sealed class VaultTransactionContainer : IDisposable
	{
		private bool _bDisposed = false;

		private int _userid;
		private VaultRepository _rep;
		private VaultSqlConn _sqlconn;
		private long _TxID;
		private int _TxItem;
		private bool _RefreshSecurityAssignments = false;
		private VaultDateTime _beginTx = VaultDate.EmptyDate();
		private VaultIntTx _intermediateTx;
		private VaultUserSecurityRights _userRights;
		private string _strHostname;
		/// <summary>
		/// Keys are folder paths, matched by prefix in InvalidateFoundFolderPath. Dispose casts the
		/// values to VaultFSObjects and clears them.
		/// </summary>
		private HybridDictionary _htUnpinnedFolders = new HybridDictionary();
		/// <summary>
		/// Handed to every repository path lookup below, together with _TxID.
		/// </summary>
		private HybridDictionary _htNewParentPath = new HybridDictionary();
		private HybridDictionary _htTxModifiedItems = new HybridDictionary();
		public int UserID									{get{return _userid;}set{_userid=value;}}
		public VaultRepository Rep							{get{return _rep;}set{_rep = value;}}
		public VaultSqlConn SQLConn							{get{return _sqlconn;}set{_sqlconn = value;}}
		public long TxID									{get{return _TxID;}set{_TxID = value;}}
		public int TxItem									{get{return _TxItem;}set{_TxItem=value;}}
		public bool RefreshSecurityAssignments				{get{return _RefreshSecurityAssignments;}set{_RefreshSecurityAssignments = value;}}
		public VaultDateTime dtBeginTx						{get{return _beginTx;}set{_beginTx = value;}}
		public VaultIntTx IntermediateTx					{get{return _intermediateTx;}set{_intermediateTx = value;}}
		public VaultUserSecurityRights UserRights			{get{return _userRights; }set{_userRights = value;}}
		public string Hostname								{get{return _strHostname; }set{_strHostname = value;}}
		public HybridDictionary UnpinnedFoundFolders		{get{return _htUnpinnedFolders;}}
		public HybridDictionary NewParentPaths				{get{return _htNewParentPath;}}
		public HybridDictionary TxModifiedItems				{get{return _htTxModifiedItems;}}

		public VaultCheckOutItemColl CheckOuts				{get { return _checkouts;} set{_checkouts = value;}}
		public ArrayList UndoCheckouts						{get { return _alUndoCheckouts;}}
		public VaultFolders ClosedOutRootFolders			{get { return _vfClosedOutRootFolders;}}
		public VaultNamespaceChangeList NamespaceChangeList	{get { return _namespaceChangeList;}}
		
		private VaultCheckOutItemColl _checkouts;
		private ArrayList _alUndoCheckouts = new ArrayList();
		private VaultFolders _vfClosedOutRootFolders = new VaultFolders();
		private VaultNamespaceChangeList _namespaceChangeList = new VaultNamespaceChangeList();

		/// <summary>
		/// Constructor
		/// </summary>
		public VaultTransactionContainer()
		{
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~VaultTransactionContainer()
		{
			// Dispose sets _bDisposed and suppresses finalization, so this branch runs only when
			// Dispose was never called.
			if(!_bDisposed)
				this.Dispose();
		}

		/// <summary>
		/// Invalidates a path from our found folders cache
		/// </summary>
		/// <param name="strLowerCaseFolderPath">Must be a lower-case string</param>
		public void InvalidateFoundFolderPath(string strLowerCaseFolderPath)
		{
			// delete all found folders for the current tx, because the namespace
			// has changed, let the repository load new folders
			string strContainedPath;
			// Matching keys are collected first and removed after the loop, because removing
			// entries while enumerating the dictionary would invalidate the enumerator.
			ArrayList alRemoveKeys = new ArrayList();

			foreach(DictionaryEntry dey in _htUnpinnedFolders)
			{
				strContainedPath = (string) dey.Key;
				// Prefix match: invalidating "$/a" removes the keys "$/a" and "$/a/b".
				if(strContainedPath.StartsWith(strLowerCaseFolderPath))
					alRemoveKeys.Add(strContainedPath);
			}

			foreach(string shPathItem in alRemoveKeys)
				_htUnpinnedFolders.Remove(shPathItem);
		}

		/// <summary>
		/// IDisposable.Dispose
		/// </summary>
		public void Dispose()
		{
			// The flag is set first so that a later finalizer run skips Dispose.
			_bDisposed = true;
			_rep = null;
			_sqlconn = null;
			_strHostname = null;
			_userRights = null;
			_intermediateTx = null;

			if(_htUnpinnedFolders.Count>0)
			{
				// Each cached folder list is emptied before the table itself is cleared.
				foreach(VaultFSObjects vsp in _htUnpinnedFolders.Values)
					vsp.Clear();

				_htUnpinnedFolders.Clear();
			}

			_htNewParentPath.Clear();
			_htTxModifiedItems.Clear();
			_alUndoCheckouts.Clear();
			_vfClosedOutRootFolders.Clear();

			try
			{
				// Cleanup is already done here, so the finalizer is not needed, and any exception
				// from this call is swallowed.
				GC.SuppressFinalize(this);
			}
			catch {}
		}

		/// <summary>
		/// Must have the repository lock
		/// </summary>
		public int GetReferenceCopiesByPath(string strAbsolutePath,out VaultFSObjects fsoList,out int nPinCount)
		{
			// This initial status is returned unchanged when no repository is set.
			int nStatus=1222;
			fsoList=null;
			nPinCount=0;

			// The path is mapped through the namespace changes recorded in this transaction, and a
			// trace entry is logged when the mapped path differs.
			string strNewPath = _namespaceChangeList.GetNewPath(strAbsolutePath);

			if(!RepositoryPath.AreEqual(strNewPath,strAbsolutePath))
				VaultLogManager.Instance.LogMessage(VaultLogEntryType.Trace,String.Format("Using tx modified path: {0} became {1}",strAbsolutePath,strNewPath));

			if(_rep!=null)
			{
				lock(_rep)
				{
					// Passing true asks the repository to include the checkin time. Locking _rep
					// serializes this lookup with any other code that locks the same repository.
					nStatus = _rep.GetReferenceCopiesByPath(_TxID,_htNewParentPath,strNewPath,true/*bIncludeCheckinTime*/,out fsoList,out nPinCount);
				}
			}

			return nStatus;
		}

		/// <summary>
		/// Must have the repository lock
		/// </summary>
		public int GetReferenceCopiesToPathFolderOnly(string strAbsolutePath,out VaultFSObjects fsoList,out VaultFSObject fsoLastItem, out int nPinCount)
		{
			// The out values are set first so they are defined on every return path, including
			// when _rep is null.
			fsoList=null;
			fsoLastItem=null;
			nPinCount=0;

			string strNewPath = _namespaceChangeList.GetNewPath(strAbsolutePath);

			if(!RepositoryPath.AreEqual(strNewPath,strAbsolutePath))
				VaultLogManager.Instance.LogMessage(VaultLogEntryType.Trace,String.Format("Using tx modified path: {0} became {1}",strAbsolutePath,strNewPath));

			int nStatus=1222;

			if(_rep!=null)
			{
				lock(_rep)
					nStatus= _rep.GetReferenceCopiesByPath(_TxID,_htNewParentPath,strNewPath,false/*bIncludeCheckinTime*/,out fsoList,out nPinCount);

				// On success, the last path element is split off from its parent folders.
				if(nStatus==VaultResult.S_OK)
				{	
					// Example: a list of 3 objects gives index 2. Object 2 becomes fsoLastItem and
					// the list keeps objects 0 and 1. A list of 0 or 1 objects takes the else
					// branch.
					int nLastElement = fsoList.Count - 1;

					if(nLastElement > 0)
					{
						fsoLastItem = fsoList[nLastElement];
						fsoList.RemoveAt(nLastElement);
					}
					else
					{
						// The list is dropped and status 1211 is returned when there is no element
						// before the last one.
						fsoList = null;
						nStatus = 1211;
					}
				}
			}

			return nStatus;
		}
	}
}
