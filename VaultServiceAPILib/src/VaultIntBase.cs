/*
 * Holds state kept between calls as objects with a fresh GUID string id, each tied to temporary
 * files on disk that it deletes in CleanUpFiles. Dispose calls CleanUpFiles, and the finalizer
 * calls Dispose when it was never called. The item classes wrap get-file requests and expose the
 * request's item path as FileName, which is the file deleted at cleanup. VaultIntDnld keeps its
 * items in a Hashtable keyed by handle string, and VaultIntTx keeps its added or checked-in file
 * requests the same way.
 */
using System;
using System.Collections;
using System.IO;
using VaultLib;
using System.Data.SqlClient;

namespace VaultServiceAPILib
{
	#region class VaultIntDnldItem
	/// <summary>
	/// A get-file request extended with a delta length and a repository-delta flag; FileName shares
	/// its backing field with the inherited item path.
	/// </summary>
	public class VaultIntDnldItem : VaultRequestGetFile
	{
		private long _nFileDeltaLength;
		private bool _bIsRepositoryDelta;

		public VaultIntDnldItem() : base() {}
		/// <summary>
		/// Copies the path, response, base object version and type from an existing request into
		/// the base class's protected fields; other base state keeps its defaults.
		/// </summary>
		public VaultIntDnldItem(VaultRequestGetFile vrgf) : base()
		{
			_strItemPath = vrgf.ItemPath;
			_vrItem = vrgf.Response;
			_nBaseObjVerID = vrgf.BaseObjVerID;
			_mtType = vrgf.Type; 
		}

		public long FileDeltaLength
		{
			get{ return this._nFileDeltaLength;}
			set{ this._nFileDeltaLength = value;}
		}
	
		/// <summary>
		/// Setting FileName also changes the request's item path, since both use the same field.
		/// </summary>
		public string FileName
		{
			get{ return this._strItemPath;}
			set{ this._strItemPath = value;}
		}

		public bool IsRepositoryDelta
		{
			get{ return this._bIsRepositoryDelta;}
			set{ this._bIsRepositoryDelta = value;}
		}
	};
	#endregion

	#region class VaultIntDnldShelvedItem
	public class VaultIntDnldShelvedItem : VaultRequestGetShelvedFile
	{
		private long _nFileDeltaLength;

		public VaultIntDnldShelvedItem() : base() {}
		/// <summary>
		/// Copies the same four fields as the plain item's constructor, plus the shelved item
		/// itself.
		/// </summary>
		public VaultIntDnldShelvedItem(VaultRequestGetShelvedFile vrgsf) : base()
		{
			_strItemPath = vrgsf.ItemPath;
			_vrItem = vrgsf.Response;
			_nBaseObjVerID = vrgsf.BaseObjVerID;
			_mtType = vrgsf.Type; 
			_ssItem = vrgsf.Item;
		}

		public long FileDeltaLength
		{
			get{ return this._nFileDeltaLength;}
			set{ this._nFileDeltaLength = value;}
		}
	
		public string FileName
		{
			get{ return this._strItemPath;}
			set{ this._strItemPath = value;}
		}
	};
	#endregion

	#region class VaultIntDnldExternalItem
    public class VaultIntDnldExternalItem : VaultRequestGetExternalFile
    {
        private long _nFileDeltaLength;
        private bool _bIsRepositoryDelta;

        /// <summary>
        /// For external items, cleanup deletes this path, not FileName.
        /// </summary>
        public string IntermediateFilePath;

        public VaultIntDnldExternalItem()
            : base()
        {
        }
        public VaultIntDnldExternalItem(VaultRequestGetExternalFile vrgef)
            : base()
        {
            _strItemPath = vrgef.ItemPath;
            _vrItem = vrgef.Response;
            _nBaseObjVerID = vrgef.BaseObjVerID;
            _mtType = vrgef.Type;
        }

        public long FileDeltaLength
        {
            get { return this._nFileDeltaLength; }
            set { this._nFileDeltaLength = value; }
        }

        public string FileName
        {
            get { return this._strItemPath; }
            set { this._strItemPath = value; }
        }

        public bool IsRepositoryDelta
        {
            get { return this._bIsRepositoryDelta; }
            set { this._bIsRepositoryDelta = value; }
        }
    }
    #endregion

	#region class - VaultIntDnld
	/// <summary>
	/// Groups the items of one download by handle; Dispose, or the finalizer if Dispose was never
	/// called, deletes their files.
	/// </summary>
	public class VaultIntDnld : IDisposable
	{
		#region constructors/destructors
		public VaultIntDnld()
		{
			// Each download starts with a fresh GUID string as its id; the setter can replace it.
			_strDownloadID = System.Guid.NewGuid().ToString();
			_dlItems = new Hashtable();
			_dlTokens = new ArrayList();
		}
		~VaultIntDnld() 
		{
			if(!_bDisposed)
			{
				Dispose();
			}
		}
		#endregion constructors/destructors

		#region properties
		public ArrayList FileTokens
		{
			get{ return this._dlTokens;}
			set{ this._dlTokens = value;}
		}

		public int RepID
		{
			get{ return this._nRepID;}
			set{ this._nRepID = value;}
		}

		public long ClientRevID
		{
			get{ return this._nClientRevID;}
			set{ this._nClientRevID = value;}
		}

		public long CurrRevID
		{
			get{ return this._nCurrRevID;}
			set{ this._nCurrRevID = value;}
		}

		public string DownloadID
		{
			get{ return this._strDownloadID;}
			set{ this._strDownloadID = value;}
		}

		public Hashtable Items
		{
			get{ return this._dlItems;}
			set{ this._dlItems = value;}
		}
		#endregion properties

		#region methods
		/// <summary>
		/// Returns null when the handle is absent; a value of another item type stored under that
		/// handle makes the cast throw.
		/// </summary>
		public VaultIntDnldItem LookupDLI(string strHandle)
		{
			VaultIntDnldItem RetValue = null;

			RetValue = (VaultIntDnldItem)_dlItems[strHandle];
			
			return RetValue;
		}

		public VaultIntDnldShelvedItem LookupDLSI(string strHandle)
		{
			VaultIntDnldShelvedItem RetValue = null;

			RetValue = (VaultIntDnldShelvedItem)_dlItems[strHandle];

			return RetValue;
		}

		/// <summary>
		/// Deletes each item's file by type: FileName for plain and shelved items,
		/// IntermediateFilePath for external ones. Values of any other type are skipped, and a file
		/// that cannot be deleted stays behind without an error.
		/// </summary>
		public void CleanUpFiles()
		{
			VaultIntDnldItem vdi = null;
			VaultIntDnldShelvedItem vdsi = null;

			IDictionaryEnumerator ienum = _dlItems.GetEnumerator();
			while(ienum.MoveNext())
			{
				if(ienum.Value is VaultIntDnldItem)
				{
					vdi = (VaultIntDnldItem)ienum.Value;

					// now delete the file as it is no longer needed
					if(File.Exists(vdi.FileName))
					{
						try
						{
							File.Delete(vdi.FileName);
						}
						catch(Exception)
						{
						}
					}
				}
				else if(ienum.Value is VaultIntDnldShelvedItem)
				{
					vdsi = (VaultIntDnldShelvedItem)ienum.Value;

					// now delete the file as it is no longer needed
					if(File.Exists(vdsi.FileName))
					{
						try
						{
							File.Delete(vdsi.FileName);
						}
						catch(Exception)
						{
						}
					}
				}
                else if (ienum.Value is VaultIntDnldExternalItem)
                {
                    VaultIntDnldExternalItem vdi2 = (VaultIntDnldExternalItem)ienum.Value;

                    // now delete the file as it is no longer needed
                    if (File.Exists(vdi2.IntermediateFilePath))
                    {
                        try
                        {
                            File.Delete(vdi2.IntermediateFilePath);
                        }
                        catch (Exception)
                        {
                            
                        }
                    }
                }
			}
		}


        /// <summary>
        /// Expects every value in Items to be a shelved item; any other value makes the cast throw,
        /// and files after it are not deleted.
        /// </summary>
        public void CleanUpShelvedFiles()
        {
            VaultIntDnldShelvedItem vdsi;
            IDictionaryEnumerator ienum = _dlItems.GetEnumerator();

            while (ienum.MoveNext())
            {
                vdsi = (VaultIntDnldShelvedItem)ienum.Value;

                // now delete the file as it is no longer needed
                if (File.Exists(vdsi.FileName))
                {
                    try
                    {
                        File.Delete(vdsi.FileName);
                    }
                    catch (Exception)
                    {
                    }
                }

            }
        }
		#endregion methods

		#region members
		protected int				_nRepID;
		protected long				_nClientRevID;
		protected long				_nCurrRevID;
		protected string			_strDownloadID;
		protected Hashtable			_dlItems;
		protected ArrayList			_dlTokens;

		// IDisposable members
		protected bool				_bDisposed;

		#endregion members

		#region IDisposable Members

		/// <summary>
		/// _bDisposed is set first so the finalizer does not clean up again. A second Dispose call
		/// runs cleanup again, but deleted files fail the existence check and are skipped.
		/// </summary>
		public void Dispose()
		{
			_bDisposed = true;
			CleanUpFiles();

			try
			{
				GC.SuppressFinalize(this);
			}
			catch(Exception)
			{
			}
		}

		#endregion
	};
	#endregion

	#region class - VaultIntTx
	/// <summary>
	/// Holds one transaction's session id, repository, comment, request items and the file requests
	/// uploaded for it, deleting the uploaded files on Dispose.
	/// </summary>
	public class VaultIntTx : IDisposable
	{
		#region constructors
		public VaultIntTx() : base()
		{
			_strTxSessionID = System.Guid.NewGuid().ToString();
			_htAddedFiles = new Hashtable();
		}

		// Here so that it can be publicly copied.
		public VaultIntTx( VaultIntTx copyFrom ) : base()
		{
			// AddedFiles is not carried over and stays null, so disposing the copy deletes none of
			// the source's files; the import user id and begin date keep their defaults.
			_strTxSessionID = copyFrom.TxSessionID;
			_nRepID = copyFrom.RepID;
			_nTxID = copyFrom.TxID;
			_strComment = copyFrom._strComment;
			// A new array holding the same request objects; the source must have Items set, or
			// reading its length throws.
			_vriItems = new VaultRequestItem[copyFrom._vriItems.Length];

			for ( int i = 0; i < copyFrom._vriItems.Length; ++i )
			{
				_vriItems[ i ] = copyFrom._vriItems[ i ];
			}
		}

		/// <summary>
		/// Exceptions from cleanup are swallowed here; when Dispose is called directly they reach
		/// the caller.
		/// </summary>
		~VaultIntTx()
		{
			if(!_bDisposed)
			{
				try
				{
					Dispose();
				}
				catch(Exception)
				{
				}
			}
		}
		#endregion constructors

		#region properties
		public string TxSessionID
		{
			get{ return _strTxSessionID;}
			set{ _strTxSessionID = value;}
		}
	
		public int RepID
		{
			get{ return _nRepID;}
			set{ _nRepID = value;}
		}

		public long TxID
		{
			get{ return _nTxID;}
			set{ _nTxID = value;}
		}

		public string Comment
		{
			get{ return _strComment;}
			set{ _strComment = value;}
		}

		public VaultRequestItem[] Items
		{
			get{ return _vriItems;}
			set{ _vriItems = value;}
		}

		public Hashtable AddedFiles
		{
			get{ return _htAddedFiles;}
			set{ _htAddedFiles = value;}
		}

		public int ImportUserID
		{
			get{ return _nImportUserID;}
			set{ _nImportUserID = value;}
		}

		public VaultDateTime ImportTxBegin
		{
			get{ return _dtImportTxBegin;}
			set{ _dtImportTxBegin = value;}
		}
		#endregion properties
		
		/// <summary>
		/// Returns null when the handle is absent.
		/// </summary>
		public VaultRequestAddFile Lookup(string strHandle)
		{
			VaultRequestAddFile RetValue = null;

			RetValue = (VaultRequestAddFile)_htAddedFiles[strHandle];

			return RetValue;
		}

		#region methods
		public void Dispose()
		{
			_bDisposed = true;
			CleanUpFiles();

			try
			{
				GC.SuppressFinalize(this);
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Add requests have their uploaded file removed; check-in requests have both the uploaded
		/// file and the new full delta file removed. Unlike the download cleanup, a failed delete
		/// throws.
		/// </summary>
		public void CleanUpFiles()
		{
			VaultRequestAddFile vraf = null;
			VaultRequestCheckIn vric = null;

			if(_htAddedFiles != null && _htAddedFiles.Count > 0)
			{
				foreach(object o in _htAddedFiles.Values)
				{
					if(o is VaultRequestAddFile)
					{
						vraf = (VaultRequestAddFile)o;
					
						if(File.Exists(vraf.UploadedFilename))
						{
							File.Delete(vraf.UploadedFilename);
						}
					}
					else if(o is VaultRequestCheckIn)
					{
						vric = (VaultRequestCheckIn)o;

						if(File.Exists(vric.UploadedFilename))
						{
							File.Delete(vric.UploadedFilename);
						}

						if(File.Exists(vric.NewFullDeltaFileName))
						{
							File.Delete(vric.NewFullDeltaFileName);
						}
					}
				}
			}
		}
		#endregion methods

		#region members
		protected string		_strTxSessionID;
		protected int			_nRepID;
		protected long			_nTxID;
		protected string		_strComment;
		protected VaultRequestItem[] _vriItems;
		// Hashtable of VaultRequestAddFile objects
		protected Hashtable	_htAddedFiles;
		/// <summary>
		/// Starts as VaultDate.EmptyDate(), so a transaction whose begin date is never set carries
		/// the empty date.
		/// </summary>
		protected VaultDateTime _dtImportTxBegin = VaultDate.EmptyDate();
		protected int _nImportUserID;

		// IDisposable members
		protected bool			_bDisposed;
		#endregion members
	}
	#endregion

	#region class - VaultIntHistoryQuery
	public class VaultIntHistoryQuery : IDisposable
	{
		#region constructors
		/// <summary>
		/// Both temporary file names are chosen here, with extensions from resource strings;
		/// CleanUpFiles deletes whichever of them exist.
		/// </summary>
		public VaultIntHistoryQuery() : base()
		{
			_strQueryID = System.Guid.NewGuid().ToString();
			_strIndexFile = VaultServiceAPISystem.GetTempFileName(VaultServiceAPISystem.GetResourceString("VaultHistoryIndexFileExtension"));
			_strQueryFile = VaultServiceAPISystem.GetTempFileName(VaultServiceAPISystem.GetResourceString("VaultHistoryQueryFileExtension"));
		}
		~VaultIntHistoryQuery()
		{
			if(!_bDisposed)
			{
				Dispose();
			}
		}
		#endregion constructors
	
		#region properties
		public string QueryID
		{
			get{ return this._strQueryID;}
			set{ this._strQueryID = value;}
		}

		public string IndexFile
		{
			get{ return this._strIndexFile;}
			set{ this._strIndexFile = value;}
		}

		public string QueryFile
		{
			get{ return this._strQueryFile;}
			set{ this._strQueryFile = value;}
		}

		public long RowsRetrieved
		{
			get{ return this._nRowsRetrieved;}
			set{ this._nRowsRetrieved = value;}
		}
		#endregion properties

		#region methods
		public void Dispose()
		{
			_bDisposed = true;
			CleanUpFiles();

			try
			{
				GC.SuppressFinalize(this);
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Each delete is tried separately and failures are ignored, so a locked index file does
		/// not stop the query file from being removed.
		/// </summary>
		public void CleanUpFiles()
		{
			if(File.Exists(_strIndexFile))
			{
				try
				{
					File.Delete(_strIndexFile);
				}
				catch(Exception)
				{
				}
			}

			if(File.Exists(_strQueryFile))
			{
				try
				{
					File.Delete(_strQueryFile);
				}
				catch(Exception)
				{
				}
			}
		}
		#endregion methods

		#region members
		protected string	_strQueryID;
		protected string	_strIndexFile;
		protected string	_strQueryFile;
		protected long		_nRowsRetrieved;

		// IDisposable members
		protected bool		_bDisposed;
		#endregion members
	}
	#endregion
}
