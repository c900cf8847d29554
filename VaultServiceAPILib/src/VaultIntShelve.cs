/*
 * Caches one shelveset's details under a newly generated session identifier and indexes its items
 * by file token, so an item can be found by handle without scanning the item array. The index is
 * built once in the constructor and read by Lookup. Dispose sets the disposed flag and then runs
 * CleanUpFiles, which deletes upload and delta files left on disk.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;
using System.Collections;
using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;
using System.IO;
using GalviLio;
using System.Management;

namespace VaultServiceAPILib
{
	/// <summary>
	/// VaultShelve object used to cache information about shelved items.
	/// </summary>
	public class VaultIntShelve : IDisposable
	{
		/// <summary>
		/// Random GUID text assigned for each instance; the setter lets a caller replace it.
		/// </summary>
		protected string _strShelveSessionID;
		protected ShelvesetDetails _ssDetails;
		protected Hashtable _htShelvesetItems;
		protected bool _bDisposed;

		public VaultIntShelve(ShelvesetDetails ssDetails)
		{
			_ssDetails = ssDetails;
			_strShelveSessionID = Guid.NewGuid().ToString();

			// Keyed by FileToken. When two items share a token, the later one in the array
			// overwrites the earlier one. A null token makes the Hashtable indexer throw.
			_htShelvesetItems = new Hashtable();
			string strFileToken;
			for(int i = 0; i < ssDetails.Items.Length; i++)
			{
				ShelvesetItem si = ssDetails.Items[i];
			    strFileToken = si.FileToken;
				_htShelvesetItems[strFileToken] = si;
			}
		}

		public string ShelveSessionID
		{
			get { return _strShelveSessionID;}
			set { _strShelveSessionID = value;}
		}

		public ShelvesetDetails ShelvesetDetails
		{
			get { return _ssDetails; }
		}

		public int RepID
		{
			get { return _ssDetails.RepositoryId;}
		}

		public ShelvesetItem Lookup(string strHandle)
		{
			ShelvesetItem sit = null;
			// Returns null when nothing was stored under the handle, because the Hashtable indexer
			// yields null for a missing key.
			sit = (ShelvesetItem)_htShelvesetItems[strHandle];
			return sit;
		}

		public void Dispose()
		{
			_bDisposed = true;
			CleanUpFiles();
			try
			{
				GC.SuppressFinalize(this);
			}
			catch (Exception)
			{
			}
		}

		public void CleanUpFiles()
		{
			VaultRequestAddFile vraf = null;
			VaultRequestCheckIn vrci = null;

			// Each file is deleted only if it exists, so a second call finds nothing left to
			// remove.
			if(_htShelvesetItems != null && _htShelvesetItems.Count > 0)
			{
				
				// clean up files that remain from shelved add files and checkins
				foreach(object o in _htShelvesetItems.Values)
				{
					if(o is VaultRequestAddFile)
					{
						vraf = (VaultRequestAddFile)o;
						if(System.IO.File.Exists(vraf.UploadedFilename))
						{
							System.IO.File.Delete(vraf.UploadedFilename);
						}
					}
					else if(o is VaultRequestCheckIn)
					{
						vrci = (VaultRequestCheckIn)o;
						if(System.IO.File.Exists(vrci.UploadedFilename))
						{
							System.IO.File.Delete(vrci.UploadedFilename);
						}
						if(System.IO.File.Exists(vrci.NewFullDeltaFileName))
						{
							System.IO.File.Delete(vrci.NewFullDeltaFileName);
						}
					}

				}
			}
		}
	} // class VaultIntShelve

} // namespace VaultServiceAPILib
