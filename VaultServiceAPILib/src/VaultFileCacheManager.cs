using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Text;
using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;

namespace VaultServiceAPILib
{
	/// <summary>
	/// Disk-backed cache of full files and delta chains, kept per repository.
	/// </summary>
	public class VaultFileCacheManager
	{
		#region Classes

		/// <summary>
		/// A cursor over a CacheMemberList that can move along the age list or back along delta
		/// links.
		/// </summary>
		private class ListIterator 
		{
			private CacheMemberList _list = null;
			private CacheMember		_currentNode = null;
			
			public CacheMember CurrentNode { get { return _currentNode; } }

			public ListIterator(CacheMemberList list) 
			{
				_list = list;
				_currentNode = list.Youngest();
			}

			public CacheMember MoveYounger() 
			{
				_currentNode = _currentNode.NextYoungest;
				return _currentNode;
			}
			
			public CacheMember MoveOlder() 
			{
				_currentNode = _currentNode.NextOldest;
				return _currentNode;
			}
			
			public CacheMember MoveToYoungest() 
			{
				_currentNode = _list.Youngest();
				return _currentNode;
			}
			
			public CacheMember MoveToOldest() 
			{
				_currentNode = _list.Oldest();
				return _currentNode;
			}

			public CacheMember PrevInDeltaChain() 
			{
				_currentNode = _currentNode.PrevByDeltaChain;
				return _currentNode;
			}

			/// <summary>
			/// Returns false and leaves the cursor unchanged when there is no linked full file.
			/// </summary>
			public bool PrevFullFileInfo() 
			{
				if (_currentNode.PrevFullFileInfo != null) 
				{
					_currentNode = _currentNode.PrevFullFileInfo;
					return true;
				}
				return false;
			}
			
			public bool SeekByTargetObjVerID(string sRepGUID, long nTargetObjVerID, bool bFullFileOkay) 
			{
				// The cursor stays where it was on a miss.
				CacheMember match = _list.SeekByTargetObjVerID(sRepGUID, nTargetObjVerID, bFullFileOkay);
				if (match == null)
					return false;
				_currentNode = match;
				return true;
			}
		
		}
		
		/// <summary>
		/// Holds all cached members of every repository in two lookup tables plus one age-ordered
		/// list. Insert, MoveToFrontOfAgeList and Remove take the list's lock.
		/// </summary>
		private class CacheMemberList 
		{
			private Hashtable _htCacheByTargetObjVerID  = null;
			private Hashtable _htCacheFullFiles			= null;

			private CacheMember _youngestNode			= null;
			private CacheMember _oldestNode				= null;

			private uint		_sizeOnDisk				= 0;
			private uint		_nodeCount				= 0;
			
			public uint			SizeOnDisk { get { return _sizeOnDisk; } }
			public uint			NodeCount { get { return _nodeCount; } }

			private CacheMemberList()
			{ 
				// Constructor is private so nobody can use the base ctor!
				_htCacheByTargetObjVerID = Hashtable.Synchronized(new Hashtable());
				_htCacheFullFiles = Hashtable.Synchronized(new Hashtable());
			}

			public CacheMemberList(DirectoryInfo diCachePath) : this()
			{
				// Build the cache lists from a given directory.			
				foreach (DirectoryInfo diRepository in diCachePath.GetDirectories())
				{
					// Loop through all of the repository cache directories.
					Log(VaultLogEntryType.informationmessage, "Intializing file cache for repository " + diRepository.Name);

					foreach (DirectoryInfo diGroup in diRepository.GetDirectories())
					{
						// Loop through all of the folder groups in the repository cache directorie.

						foreach (FileInfo file in diGroup.GetFiles())
						{
							// Loop through all of the cache objects in the repository/group directory.
							CacheMember newNode = null;

							// Create new cache node of the correct type from the pre-existing .bin files.
							// NOTE: The order of this if check is important since string.IndexOf() does a contains check instead of a regex match.
							if (0 < file.Name.IndexOf(".f"))
							{
								newNode = new FullCacheMember(file);
							}
							else if (0 < file.Name.IndexOf(".r"))
							{
								newNode = new ReferenceCacheMember(file);
							}
							else
							{
								newNode = new DeltaCacheMember(file);
							}

							// Now that the cache node is open and has been read, add
							// it to the cache lists.  Note: Insert() doesn't write the node to disk but leaves it
							// where it was found since we pass true for bFromDisk.
							if (Insert(diRepository.Name, ref newNode, true))
							{
								// Now that the CacheMember object is inserted into the list,
								// let's go fix it's fixup pointers - to avoid excess
								// disk accesses.
								if (0 < newNode.PrevObjVerID)
								{
									// Links are made only to nodes already loaded. A predecessor
									// that is enumerated later in the directory walk leaves this
									// pointer null, and the chain lookups then stop at this node.
									newNode.PrevByDeltaChain = SeekByTargetObjVerID(diRepository.Name, newNode.PrevObjVerID, false);
									if (newNode.PrevByDeltaChain != null)
									{
										VaultFileCacheManager.Log(VaultLogEntryType.informationmessage, "Linked " + newNode.GetType().Name + " " + newNode.ObjVerID + " to " + newNode.PrevByDeltaChain.GetType().Name + " " + newNode.PrevByDeltaChain.ObjVerID);
									}
								}

								if (0 < newNode.PrevFullFileObjVerID)
								{
									newNode.PrevFullFileInfo = SeekFullFileByTargetObjVerID(diRepository.Name, newNode.PrevFullFileObjVerID);
									if (newNode.PrevFullFileInfo != null)
									{
										VaultFileCacheManager.Log(VaultLogEntryType.informationmessage, "Linked " + newNode.GetType().Name + " " + newNode.ObjVerID + " to FullCacheMember " + newNode.PrevFullFileInfo.ObjVerID);
									}
								}
							}
						}
					}
				}
			}
		
			/// <summary>
			/// The key format is "repGUID-objverid". With bFullFile set, a full file for the id
			/// wins over any delta or reference member stored under the same key.
			/// </summary>
			public CacheMember SeekByTargetObjVerID(string sRepGUID, long nTargetObjVerID, bool bFullFile) 
			{
				string sCacheKey = GetCacheKey(sRepGUID, nTargetObjVerID);

				// First check the hash of full file members only. If the requester allows a full
				// file return value to satisfy the request, then prefer it to the larger hash.
				CacheMember match = null;
				if (bFullFile)
				{
					match = (CacheMember)_htCacheFullFiles[sCacheKey];
				}

				// If we didn't match on the full file cache all, then go 
				// check the main hash table.
				if (match == null)
				{	
					match = (CacheMember)_htCacheByTargetObjVerID[sCacheKey];
				}

				return match;
			}

			private FullCacheMember SeekFullFileByTargetObjVerID(string sRepGUID, long nTargetObjVerID) 
			{
				string sCacheKey = GetCacheKey(sRepGUID, nTargetObjVerID);

				// Look in the cache only for full files.  This is useful is you only want to check if the 
				// file is there and you don't want a cache waste by searching the 'full' cache all.
				return (FullCacheMember)_htCacheFullFiles[sCacheKey];
			}
			
			public CacheMember Oldest() 
			{
				return _oldestNode;
			}
			
			public CacheMember Youngest() 
			{
				return _youngestNode;
			}

			public bool Insert(string sRepGUID, ref CacheMember newNode, bool bFromDisk) 
			{
				lock (this) 
				{
					// Full files and other members are kept in separate tables under the same key
					// format. A full file and a delta for the same objverid can therefore both be
					// cached.
					if (newNode is FullCacheMember)
					{
						// For FullCacheMember objects, let's check and see if we already have one of these
						// in cache and return it if so.
						FullCacheMember existingFullMember = SeekFullFileByTargetObjVerID(sRepGUID, newNode.ObjVerID);
						if (existingFullMember != null)
						{
							// Ah-ha! we already have this FullCacheMember in cache, trash the new
							// node and return the existing one.

							newNode = existingFullMember;							
							// On a duplicate, the caller's reference is replaced by the cached
							// node and false is returned. Nothing is serialized, counted or aged
							// for the discarded node.
							return false;
						}
						_htCacheFullFiles.Add(GetCacheKey(sRepGUID, newNode.ObjVerID), newNode);
					}
					else
					{
						// For all other CacheMember objects, let's check and see if we already have one of these
						// in cache and return it if so.
						CacheMember existingMember = SeekByTargetObjVerID(sRepGUID, newNode.ObjVerID, false);
						if (existingMember != null)
						{
							// Ah-ha! we already have this CacheMember in cache, trash the new
							// node and return the existing one.
							newNode = existingMember;
							return false;
						}
						_htCacheByTargetObjVerID.Add(GetCacheKey(sRepGUID, newNode.ObjVerID), newNode);
					}

					// Serialize the node into a binary file (if it came from memory instead of disk).
					if (!bFromDisk)
					{
						// Nodes loaded from disk already have their file. New nodes are written
						// first, so SizeOnDisk holds the written length before it is added to the
						// total.
						newNode.Serialize();
					}
					_sizeOnDisk += newNode.SizeOnDisk;
					_nodeCount++;

			
					// New nodes go straight to the young end. Nodes read from disk are placed by
					// their LastAccessed value, which comes from the file's last write time.
					InsertIntoAgeList(newNode, !bFromDisk);
					newNode.LogAddMessage(sRepGUID);


				// Note: cache must be big enough to hold one entry.
				while (_sizeOnDisk > _diskCacheSizeLimitBytes)
				{
					// Cleanup the cache to keep stay under the maximum
					// size and number of entries.
					ServerDebug.Assert(null != _oldestNode, "FileCache: Cleanup due and oldestNode is null");
					CacheMember NodeToCleanup = _oldestNode;
					_oldestNode = NodeToCleanup.NextYoungest;
					Remove(NodeToCleanup);
				}
				}//lock this
				return true;
			}
			
			public void MoveToFrontOfAgeList(CacheMember newNode) 
			{
				lock (this)
				{
					if (_youngestNode == newNode)
						_youngestNode = newNode.NextOldest;
					if (_oldestNode == newNode)
						_oldestNode = newNode.NextYoungest;
					if (null != newNode.NextOldest)
						newNode.NextOldest.NextYoungest = newNode.NextYoungest;
					if (null != newNode.NextYoungest)
						newNode.NextYoungest.NextOldest = newNode.NextOldest;

					newNode.NextOldest = null;
					newNode.NextYoungest = null;

					InsertIntoAgeList(newNode, true);
					Log(VaultLogEntryType.informationmessage, "[AgeList] Moved to front of age list: " + newNode.Name());
				}
			}

			private void Remove(CacheMember oldNode) 
			{
				lock (this)
				{
					if (null != oldNode.NextOldest)
						oldNode.NextOldest.NextYoungest = oldNode.NextYoungest;
					if (null != oldNode.NextYoungest)
						oldNode.NextYoungest.NextOldest = oldNode.NextOldest;

					// The key is rebuilt from the file path (repository folder name plus
					// objverid), so it matches the key used at insert time.
					string sCacheKey = GetCacheKey(oldNode.RepGUID(), oldNode.ObjVerID);
					if (oldNode is FullCacheMember)
					{
						_htCacheFullFiles.Remove(sCacheKey);
					}
					else
					{
						_htCacheByTargetObjVerID.Remove(sCacheKey);
					}
		
					// Delete() returns the size of the deleted file so let's just
					// subtract it from the total.
					_sizeOnDisk -= oldNode.Delete();
				}//lock this
			}
			
			private void InsertIntoAgeList(CacheMember newNode, bool bNew) 
			{
				// The callers hold the lock on this list, which means
				// that we own exclusive access to the entire age list.

				// If it's a new chunk, just stick it in the head!
				if (bNew || null == _youngestNode)
				{
					if (null != _youngestNode)
					{
						newNode.NextOldest = _youngestNode;
						_youngestNode.NextYoungest = newNode;			
					}
					
					if (null == _oldestNode)
					{
						_oldestNode = newNode;
						Log(VaultLogEntryType.informationmessage, "[AgeList] Inserted oldest node " + newNode.Name() + ": " + newNode.LastAccessed.ToString("N0"));
					}

					_youngestNode = newNode;

					Log(VaultLogEntryType.informationmessage, "[AgeList] Inserted youngest node " + newNode.Name() + ": " + newNode.LastAccessed.ToString("N0"));
					return;
				}

				// Find the insertion point.
				ListIterator slot = new ListIterator(this);
				while (null != slot.CurrentNode)
				{
					if (newNode.LastAccessed >= slot.CurrentNode.LastAccessed)
					{
						// Found it!
						newNode.NextOldest = slot.CurrentNode;
						newNode.NextYoungest = slot.CurrentNode.NextYoungest;
					
						if (null == slot.CurrentNode.NextYoungest)
						{
							_youngestNode = newNode;
							slot.CurrentNode.NextYoungest = newNode;
							Log(VaultLogEntryType.informationmessage, "[AgeList] Inserted youngest node " + newNode.Name() + ": " + newNode.LastAccessed.ToString("N0"));
							return; // Bail out
						}

						slot.CurrentNode.NextYoungest.NextOldest = newNode;
						slot.CurrentNode.NextYoungest = newNode;
						Log(VaultLogEntryType.informationmessage, "[AgeList] Inserted node " + newNode.Name() + ": ("
							+ newNode.NextOldest.Name() + ")" + newNode.NextOldest.LastAccessed.ToString("N0") + " <= ("
							+ newNode.Name() + ")" + newNode.LastAccessed.ToString("N0") + " <= ("
							+ newNode.NextYoungest.Name() + ")" + newNode.NextYoungest.LastAccessed.ToString("N0"));
						return; // Bail out
					}
					slot.MoveOlder();
				}

				// If we broke out of this loop then we should
				// insert the new node as the oldest.
				_oldestNode.NextOldest = newNode;
				newNode.NextYoungest = _oldestNode;

				_oldestNode = newNode;
				Log(VaultLogEntryType.informationmessage, "[AgeList] Inserted oldest node " + newNode.Name() + ": " + newNode.LastAccessed.ToString("N0"));
			}
		
			private static string GetCacheKey(string sRepGUID, long nObjVerID) 
			{
				// For example, repository "abc" and objverid 42 give "abc-42".
				return sRepGUID + '-' + nObjVerID.ToString();
			}
		
		}

		/// <summary>
		/// Base for every cached entry. It owns the file path, the links to earlier chain members
		/// and the age-list neighbours.
		/// </summary>
		abstract private class CacheMember
		{
			/// <summary>
			/// Two Int64 fields (previous objverid and previous full-file objverid) of 8 bytes
			/// each. getfileinfo seeks past these.
			/// </summary>
			protected const long BASE_CACHE_DATA_LENGTH = 16;
			private const ushort FOLDER_SIZE = 10000;

			private long _objverid			= -1;
			private long _prevObjVerID		= -1;
			private long _prevFullFileObjVerID = -1; 
			
			private long _lastAccessed		= 0;
			private string _fullPath		= null;
			protected uint _sizeOnDisk		= 0;

			private FullCacheMember _prevFullFileInfo = null;
			private CacheMember _prevByDeltaChain = null;

			private CacheMember _nextOldest		= null;
			private CacheMember _nextYoungest	= null;

			abstract public void LogAddMessage(string sRepGUID);

			public long ObjVerID { get { return _objverid; } }
			public long PrevObjVerID { get { return _prevObjVerID; } }
			public long PrevFullFileObjVerID { get { return _prevFullFileObjVerID; } }

			public long LastAccessed { get { return _lastAccessed; } }
			public uint SizeOnDisk { get { return _sizeOnDisk; } }

			public FullCacheMember PrevFullFileInfo { get { return _prevFullFileInfo; } set { _prevFullFileInfo = value; } }
			public CacheMember PrevByDeltaChain { get { return _prevByDeltaChain; } set { _prevByDeltaChain = value; } }

			public CacheMember NextOldest { get { return _nextOldest; } set { _nextOldest = value; }}
			public CacheMember NextYoungest { get { return _nextYoungest; } set { _nextYoungest = value; }}

			protected string FullPath { get { return _fullPath; } }

			// Normal CTOR
			protected CacheMember(string repGUID, long objverid, long prevobjverid, CacheMember prevNodeByObjVerID, FullCacheMember prevFullNode)
			{
				// Save the parameters
				_objverid = objverid;
				// When a predecessor node is given, its id overrides prevobjverid, so the stored
				// id and the pointer always agree.
				if (prevNodeByObjVerID != null)
				{
					_prevObjVerID = prevNodeByObjVerID.ObjVerID;
				}
				else
				{
					_prevObjVerID = prevobjverid;
				}
				_prevByDeltaChain = prevNodeByObjVerID;

				_prevFullFileInfo = prevFullNode;
				if (prevFullNode != null)
				{
					_prevFullFileObjVerID = prevFullNode.ObjVerID;
				}
				// New nodes count as accessed now, which places them at the young end.
				_lastAccessed = DateTime.Now.Ticks;

				// Save the FQ/Full path name of the cached file name
				// This is a little complex because the FQ filename
				// consists of the base path, the repository GUID 
				// the folder path (computed from ObjVerID) and finally 
				// the file name which is (the ObjVerID).
				const ushort FOLDER_DIVISOR = FOLDER_SIZE;
				string FullCachePath = Path.Combine(VaultFileCacheManager.CachePath, repGUID); 
				if (!Directory.Exists(FullCachePath))
				{
					Directory.CreateDirectory(FullCachePath);
				}
				// Cached files sit in one folder per 10000 object versions, named by the quotient
				// padded to 14 digits. For example, objverid 123456 gives folder "00000000000012"
				// and file "0000000000000123456".
				FullCachePath = Path.Combine(FullCachePath, (objverid / FOLDER_DIVISOR).ToString("D14"));
				if (!Directory.Exists(FullCachePath))
				{
					Directory.CreateDirectory(FullCachePath);
				}
				// D19 pads to 19 digits, which covers any positive long. This lets the loader at
				// file startup read the id back from the first 19 characters of the name.
				_fullPath = Path.Combine(FullCachePath, objverid.ToString("D19"));
				// Delta members get no extension, which is how the loader tells them apart.
				if (this is FullCacheMember)
				{
					_fullPath += ".f";
				}
				else if (this is ReferenceCacheMember)
				{
					// Reference cache member file name.
					_fullPath += ".r";
				}
			}

			// Constructor from cache file.. file existence will already be verified, read it in
			// and populate ourselves.
			protected CacheMember(FileInfo file)
			{
				file.Refresh();

				_lastAccessed = file.LastWriteTime.Ticks;
				_fullPath = file.FullName;

				// Relies on the D19 file-name layout written by the normal constructor. Any file
				// whose name does not begin with 19 digits makes long.Parse throw, and the whole
				// cache load stops.
				_objverid = long.Parse(file.Name.Substring(0, 19), CultureInfo.CurrentCulture);

				// Open the file.
				FileStream fs = file.OpenRead();
				BinaryReader r = new BinaryReader(fs);
				try
				{
					// Let the derived class read itself out
					Deserialize(r);
				}
				finally
				{
					r.Close();
					fs.Close();
				}
			}

			virtual public string Name()
			{
				return _objverid.ToString(CultureInfo.CurrentCulture);
			}

			public string RepGUID()
			{
				// Each cache object is located in a particular directory in the cache based on
				// the repository GUID.  This returns the GUID.
				string CacheFolder = Path.GetDirectoryName(_fullPath);
				// The path is root/repGUID/group/file, so the grandparent folder's name is the
				// repository GUID.
				DirectoryInfo diParent = Directory.GetParent(CacheFolder);
				return diParent.Name;
			}

			public void Serialize()
			{
				// Open the file.
				FileStream fs = new FileStream(FullPath, FileMode.CreateNew, FileAccess.Write, FileShare.None);
				BinaryWriter w = new BinaryWriter(fs);
				try
				{
					Serialize(w);
				}
				finally 
				{
					w.Close();
					fs.Close();
				}
			}

			public uint Delete()
			{
				// We're about to get trashed, clean ourselves up.
				_prevFullFileInfo = null;
				_prevByDeltaChain = null;
				_nextOldest = null;
				_nextYoungest = null;

				File.Delete(_fullPath);
				Log(VaultLogEntryType.informationmessage, "Deleted from disk: " + _fullPath);
				return SizeOnDisk;
			}

			virtual protected void Serialize(BinaryWriter writer)			
			{	
				Log(VaultLogEntryType.informationmessage, "Serializing base data for " + _objverid);

				// Write out the information stored in the base class
				writer.Write(_prevObjVerID);
				writer.Write(_prevFullFileObjVerID);
			
				_sizeOnDisk = (uint)BASE_CACHE_DATA_LENGTH;
			}

			virtual protected void Deserialize(BinaryReader reader)
			{
				lock (this)
				{
					Log(VaultLogEntryType.informationmessage, "Deserializing base data for " + GetType().Name + ' ' + _objverid);
					// The size is taken as the whole file length, so the loaded size matches what
					// Delete later subtracts from the list total.
					_sizeOnDisk = (uint)reader.BaseStream.Length;
					_prevObjVerID = reader.ReadInt64();
					_prevFullFileObjVerID = reader.ReadInt64();
				}
			}

			public void updateAge() 
			{
				lock (this) 
				{
					Log(VaultLogEntryType.informationmessage, "Updating age of " + Name());
					
					// Update the filedate in the file, this is important
					// so that the age of the file is properly computed
					// when reloading the cache.
					FileInfo fi = new FileInfo(_fullPath);
					// The age is written into the file's timestamp so that a restart rebuilds the
					// same age order.
					fi.LastWriteTime = DateTime.Now;

					// Recompute cache entry age
					_lastAccessed = fi.LastWriteTime.Ticks;
				}
			}
		}

		/// <summary>
		/// A member with no payload. It stands for a version whose data is rebuilt from the members
		/// it links to.
		/// </summary>
		private class ReferenceCacheMember : CacheMember
		{
			public ReferenceCacheMember(string repGUID, long objverid, long prevobjverid, CacheMember prevNodeByObjVerID, FullCacheMember prevFullInfoNode) :
				base(repGUID, objverid, prevobjverid, prevNodeByObjVerID, prevFullInfoNode)
			{
				// A reference member must point to something: either a previous delta or a full
				// file.
				ServerDebug.Assert(((null != repGUID) && (0 < objverid) && ((null != prevNodeByObjVerID) || (null != prevFullInfoNode))),
					"Invalid argument passed to ReferenceCacheMember ctor.");
				// There's no additional data to store beyond the base class members.
			}

			public ReferenceCacheMember(FileInfo cacheFile) : base(cacheFile)
			{
				// Our base class will do all of the necessary work.
			}

			public override string Name()
			{
				// Return name in format 123.r.
				return ObjVerID + ".r";
			}

			public override void LogAddMessage(string sRepGUID)
			{
				// Log the addition to the cache.
				StringBuilder sbMsg = new StringBuilder(255);
				sbMsg.Append("Added to cache: ");
				sbMsg.Append(sRepGUID);
				sbMsg.Append('-');
				if (PrevFullFileInfo != null)
				{
					sbMsg.Append('(');
					sbMsg.Append(PrevFullFileInfo.ObjVerID);
					sbMsg.Append(')');
				}
				if (PrevByDeltaChain != null)
				{
					sbMsg.Append(PrevByDeltaChain.ObjVerID);
				}
				else
					sbMsg.Append('x');
				sbMsg.Append('-');
				sbMsg.Append(ObjVerID);
				sbMsg.Append(".r (");
				sbMsg.Append(_sizeOnDisk);
				sbMsg.Append(" bytes)");
				VaultFileCacheManager.Log(VaultLogEntryType.informationmessage, sbMsg.ToString());
			}
		}

		/// <summary>
		/// A member with a data payload stored after the base header in its cache file.
		/// </summary>
		abstract private class FileInfoCacheMember : CacheMember
		{
			private Stream      _fileInfoStream		= null;
			private long		_fileInfoLength		= 0;

			public long FileInfoLength { get { return _fileInfoLength; } }
			public Stream CacheFileStream { get { return getfileinfo(); } }

			// Normal CTOR
			protected FileInfoCacheMember(string repGUID, long objverid, long prevobjverid, CacheMember prevNodeByObjVerID, FullCacheMember prevFullInfoNode, 
				Stream fileInfoStream) : 
				base(repGUID, objverid, prevobjverid, prevNodeByObjVerID, prevFullInfoNode)
			{
				// File-info members need a data stream. It is consumed and closed by Serialize.
				ServerDebug.Assert(((null != repGUID) && (0 < objverid) && (null != fileInfoStream)),
					"Invalid argument passed to FileInfoCacheMember ctor.");

				_fileInfoStream = fileInfoStream;
			}

			// Constructor from cache file.. file existence will already be verified, read it in
			// and populate ourselves.
			protected FileInfoCacheMember(FileInfo cacheFile) : base(cacheFile)
			{}

			override protected void Serialize(BinaryWriter writer)
			{	
				// Let our base class write its part first
				base.Serialize(writer);

				Log(VaultLogEntryType.informationmessage, "Serializing file info for " + ObjVerID);

				// Write out our data after making sure the stream is in a sensible
				// place.
				_fileInfoStream.Seek(0, System.IO.SeekOrigin.Begin);
				_fileInfoLength = _fileInfoStream.Length;
				// The Int64 length prefix written here is the 8 bytes that getfileinfo skips over.
				writer.Write(_fileInfoStream.Length);
				VaultStreamCopy.CopyStream(_fileInfoStream, writer.BaseStream, (int)_fileInfoLength);

				// And clean up after ourselves - matters because we're holding a potentially deep copy.
				_fileInfoStream.Close();
				// Records the full file length, header included, which is the figure Remove
				// subtracts later.
				_sizeOnDisk = (uint)writer.BaseStream.Length;
			}

			override protected void Deserialize(BinaryReader reader)
			{
				lock (this)
				{
					// De-Serialize our base portion then file info
					base.Deserialize(reader);
					Log(VaultLogEntryType.informationmessage, "Deserializing file info for " + GetType().Name + ' ' + ObjVerID);
					_fileInfoLength = reader.ReadInt64();
				}
			}

			protected Stream getfileinfo()
			{
				lock (this)
				{
					// Each call opens its own stream. It is shared for reading so several requests
					// can read the same file at once.
					Log(VaultLogEntryType.informationmessage, "Retrieving data from " + ObjVerID);
					FileStream cacheFileStream = new FileStream(FullPath, FileMode.Open, FileAccess.Read, FileShare.Read);
					Log(VaultLogEntryType.informationmessage, "CacheFileStream opened.");

					// Seek to the start of binary file info.
					cacheFileStream.Seek(BASE_CACHE_DATA_LENGTH + 8, SeekOrigin.Begin);

					// Return it
					return cacheFileStream;
				}//lock this
			}
		}

		private class FullCacheMember : FileInfoCacheMember
		{
			public FullCacheMember(string repGUID, long objverid, Stream fullFileInfoStream) :
				base(repGUID, objverid,  -1 /* Unknown Previous ObjVerID*/, null, null, fullFileInfoStream)
			{}

			public FullCacheMember(FileInfo cacheFile) : base(cacheFile)
			{}

			public override string Name()
			{
				// Return name in format 123.f.
				return ObjVerID + ".f";
			}

			override public void LogAddMessage(string sRepGUID)
			{
				// Log the addition to the cache.
				StringBuilder sbMsg = new StringBuilder(255);
				sbMsg.Append("Added to cache: ");
				sbMsg.Append(sRepGUID);
				sbMsg.Append('-');
				sbMsg.Append(ObjVerID);
				sbMsg.Append(".f (");
				sbMsg.Append(_sizeOnDisk);
				sbMsg.Append(" bytes)");
				VaultFileCacheManager.Log(VaultLogEntryType.informationmessage, sbMsg.ToString());
			}
		}

		private class DeltaCacheMember : FileInfoCacheMember
		{
			public DeltaCacheMember(string repGUID, long objverid, long prevobjverid, CacheMember prevNodeByObjVerID, 
				FullCacheMember prevFullInfoNode, Stream deltaFileInfoStream) :
				base(repGUID, objverid, prevobjverid, prevNodeByObjVerID, prevFullInfoNode, deltaFileInfoStream)
			{
			}

			public DeltaCacheMember(FileInfo cacheFile) : base(cacheFile)
			{}

			public override void LogAddMessage(string sRepGUID)
			{
				// Log the addition to the cache.
				StringBuilder sbMsg = new StringBuilder(255);
				sbMsg.Append("Added to cache: ");
				sbMsg.Append(sRepGUID);
				sbMsg.Append('-');
				if (PrevFullFileInfo != null)
				{
					sbMsg.Append('(');
					sbMsg.Append(PrevFullFileInfo.ObjVerID);
					sbMsg.Append(".f)");
				}
				if (PrevObjVerID > 0)
				{
					sbMsg.Append(PrevObjVerID);
				}
				else
					sbMsg.Append('x');
				sbMsg.Append('-');
				sbMsg.Append(ObjVerID);
				sbMsg.Append(" (");
				sbMsg.Append(_sizeOnDisk);
				sbMsg.Append(" bytes)");
				VaultFileCacheManager.Log(VaultLogEntryType.informationmessage, sbMsg.ToString());
			}
		}

		#endregion

		#region Members

		private const uint	MEGABYTE = 1048576;

		private static bool	_cacheEnabled			= false;
		
		private static int  _nChainLimit			= 0;
		private static string _cachePath			= null;
		private static uint	_diskCacheSizeLimitBytes = 0;

		private static VaultFileCacheManager _theFileCacheManager = null;

		private HybridDictionary _hdRepositories = null;
		private CacheMemberList _list = null;

		#endregion

		#region Properties

		public static bool CacheEnabled { get { return _cacheEnabled;} }
		public static string CachePath { get { return _cachePath; } }

		#endregion

		#region Constructor and CreateFileCacheManager

		private VaultFileCacheManager(VaultServerOptions serverOptions)
		{
			InitCache(serverOptions);
		}

		public static VaultFileCacheManager CreateFileCacheManager(VaultServerOptions serverOptions)
		{
			// A lock on the type guarantees a single manager instance even when several first
			// callers arrive at once.
			lock(typeof(VaultFileCacheManager)) 
			{
				if (null == _theFileCacheManager) 
				{
					_theFileCacheManager = new VaultFileCacheManager(serverOptions);
				}
			}
			return _theFileCacheManager;
		}
		#endregion

		#region Public methods

		public int GetDeltaChainForFullFile(VaultSqlConn vsConn, int nRepID, long nTargetObjVerID, int nBufSize, string strFileToken, Stream sFullFileStream, RunningCRC32 crc, ref uint nCRC)
		{
			// Get the delta chain from the SQL server (or cache) and return a stream to the caller, the caller
			// can use VaultStreamHeader to break apart the returned data.
			if (!_cacheEnabled)
			{
				// With the cache off, a null chain dictionary is passed so SQL writes only to the
				// client stream.
				return VaultSqlSCC.GetDeltaChainForFullFile(vsConn, nTargetObjVerID, nBufSize, strFileToken, sFullFileStream, null, crc, ref nCRC);
			}

			Log(VaultLogEntryType.informationmessage, "Looking in cache for delta chain for full file " + nTargetObjVerID);

			// Look for the delta chain in the cache so we don't need to do an expensive
			// SQL search.
			string sRepGUID = getRepGUID(nRepID);
			ListIterator CacheCursor = new ListIterator(_list);
			if (GetFullFileFromCache(CacheCursor, sRepGUID, nTargetObjVerID, strFileToken, sFullFileStream, crc, ref nCRC))
			{
				// Hit. Whee!
				Log(VaultLogEntryType.informationmessage, "File cache hit: " + sRepGUID + "-x-" + nTargetObjVerID.ToString(CultureInfo.CurrentCulture));
				return VaultWebConstants.VAULT_WEB_RESULT_OKAY;
			}

			// Miss. Damnit.
			Log(VaultLogEntryType.informationmessage, "File cache miss: " + sRepGUID + "-x-" + nTargetObjVerID.ToString(CultureInfo.CurrentCulture));

			// Use ListDictionary as a collection of delta chain elements so
			// we can look them up by ObjVerID efficiently later.
			ListDictionary ldDeltaChain = new ListDictionary();
			
			try
			{
				// Ask SQL for the full file.
				int iStatus = VaultSqlSCC.GetDeltaChainForFullFile(vsConn, nTargetObjVerID, nBufSize, strFileToken, sFullFileStream, ldDeltaChain, crc, ref nCRC);
				if (VaultWebConstants.VAULT_WEB_RESULT_OKAY != iStatus)
				{
					// Bad news. Get outta here.
					return iStatus;
				}
			}
			catch (VaultDbException dbExc)
			{
				return dbExc.StatusCode;
			}

			try
			{
				IDictionaryEnumerator ranker = ldDeltaChain.GetEnumerator();
				long currObjVerID = -1;
				long lastObjVerID = -1;

				CacheMember fullFileNode = null;
				CacheMember prevNodeByObjVerID = null;
				
				int counter = 0;

				while (ranker.MoveNext()) 
				{			
					currObjVerID = (long)ranker.Key;
					MemoryStream ms = (MemoryStream)ranker.Value;

					// ListDictionary enumerates in insertion order, so the first element is the
					// full file and the rest follow in chain order.
					if (0 == counter) 
					{
						// First element is always a full file.
						if (CacheCursor.SeekByTargetObjVerID(sRepGUID, currObjVerID, false))
						{
							// Remember an existing node for the same ObjVerID so the
							// next delta can be linked to it.
							prevNodeByObjVerID = CacheCursor.CurrentNode;
							lastObjVerID = currObjVerID;
						}

						// Now insert our new member.
						fullFileNode = new FullCacheMember(sRepGUID, currObjVerID, ms);
						// If a full file for this id is already cached, Insert swaps fullFileNode
						// for the cached one, so later links point at the live node.
						_list.Insert(sRepGUID, ref fullFileNode, false);
					}
					else if (1 == counter)
					{
						// The second element in the chain must be a
						// delta member of some kind, so let's create
						// and insert one of those.
						CacheMember newNode = new DeltaCacheMember(sRepGUID, currObjVerID, lastObjVerID, prevNodeByObjVerID, (FullCacheMember)fullFileNode, ms);
						_list.Insert(sRepGUID, ref newNode, false);

						prevNodeByObjVerID = newNode;
						lastObjVerID = prevNodeByObjVerID.ObjVerID;
						// Only the first delta gets the full-file link. Later members reach it
						// through the delta chain.
						fullFileNode = null;
					}
					else 
					{
						// All the other elements must also be delta members,
						// just link them to the previous one.
						CacheMember newNode = new DeltaCacheMember(sRepGUID, currObjVerID, lastObjVerID, prevNodeByObjVerID, null, ms);
						_list.Insert(sRepGUID, ref newNode, false);
						
						prevNodeByObjVerID = newNode;
						lastObjVerID = prevNodeByObjVerID.ObjVerID;
					}

					// Release the MemoryStream
					ms.Close();
					counter++;
				}

				// Lastly, make sure we add an entry for the file within
				// SQL that we returned to the client so that the next time
				// the client calls for this particular full file we'll
				// be able to go straight to the reference file member.
				if (currObjVerID != nTargetObjVerID)
				{
					// There was a cache hit from some other repository/folder.
					// Add a reference cache member so we don't have to track
					// it again.
					CacheMember RefMember = new ReferenceCacheMember(sRepGUID, nTargetObjVerID, lastObjVerID, prevNodeByObjVerID, (FullCacheMember)fullFileNode);
					_list.Insert(sRepGUID, ref RefMember, false);
				}

			}
			catch (Exception exc)
			{
				// Any caching failure after SQL succeeded is logged and reported as an error, even
				// though the client stream was already written.
				VaultLogManager.Instance.LogException(exc);
				return VaultWebConstants.VAULT_WEB_RESULT_ERROR;
			}

			return VaultWebConstants.VAULT_WEB_RESULT_OKAY;
		}

		public int GetDeltaChainForFullFile(VaultSqlConn vsConn, int nRepID, long nTargetObjVerID, int nBufSize, string strFileToken, Stream sFullFileStream)
		{
			uint unused = 0;
			return GetDeltaChainForFullFile(vsConn, nRepID, nTargetObjVerID, nBufSize, strFileToken, sFullFileStream, null, ref unused);
		}

		public int GetDeltaChain(VaultSqlConn vsConn, int nRepID, long nBaseObjVerID, long nTargetObjVerID, int nChainLimit, int nBufSize,
			string strFileToken, Stream sDeltaStream, ref bool failRegetFullFiles, RunningCRC32 crc, ref uint nCRC)
		{
			// Get the delta chain from the SQL server (or cache) and return a stream to the caller, the caller
			// can use VaultStreamHeader to break apart the returned data.
			if (!_cacheEnabled)
			{
				return VaultSqlSCC.GetDeltaChain(vsConn, nBaseObjVerID, nTargetObjVerID, nChainLimit, nBufSize, strFileToken, sDeltaStream, ref failRegetFullFiles, null, crc, ref nCRC);
			}

			Log(VaultLogEntryType.informationmessage, "Looking in cache for delta chain " + nBaseObjVerID + '-' + nTargetObjVerID);

			// Look for the delta chain in the cache so we don't need to do an expensive
			// SQL search.
			string sRepGUID = getRepGUID(nRepID);
			ListIterator CacheCursor = new ListIterator(_list);
			if (GetDeltaFromCache(CacheCursor, sRepGUID, nBaseObjVerID, nTargetObjVerID, strFileToken, sDeltaStream, crc, ref nCRC))
			{
				// Hit. Whee!				
				Log(VaultLogEntryType.informationmessage, "File cache hit: "
					+ sRepGUID + '-' + nBaseObjVerID.ToString(CultureInfo.CurrentCulture) + '-' + nTargetObjVerID.ToString(CultureInfo.CurrentCulture));
				return VaultWebConstants.VAULT_WEB_RESULT_OKAY;
			}

			// Miss. Damnit.
			Log(VaultLogEntryType.informationmessage, "File cache miss: "
				+ sRepGUID + '-' + nBaseObjVerID.ToString(CultureInfo.CurrentCulture) + '-' + nTargetObjVerID.ToString(CultureInfo.CurrentCulture));

			// Use ListDictionary as a collection of delta chain elements so
			// we can look them up by ObjVerID efficiently later.
			ListDictionary ldDeltaChain = new ListDictionary();
			
			try
			{					
				// Ask SQL for requested delta chain.
				int iStatus = VaultSqlSCC.GetDeltaChain(vsConn, nBaseObjVerID, nTargetObjVerID, nChainLimit, nBufSize, strFileToken, sDeltaStream, ref failRegetFullFiles, ldDeltaChain, crc, ref nCRC);
				if (VaultWebConstants.VAULT_WEB_RESULT_OKAY != iStatus)
				{
					// Bad news. Get outta here.
					return iStatus;
				}
				else if (failRegetFullFiles)
				{
					// Bad news. Failed re-get of full files.
					return VaultWebConstants.VAULT_WEB_RESULT_OKAY;
				}
			}
			catch (VaultDbException dbExc)
			{
				return dbExc.StatusCode;
			}

			// Add the delta info to the cache.
			long prevObjVerID = nBaseObjVerID;
			long currObjVerID = -1;

			try
			{
				IDictionaryEnumerator ranker = ldDeltaChain.GetEnumerator();
			
				// We need to have one cache member created outside of the loop
				// so that it's available for inserting the VaultFullFileInfoRef
				// for the requested group/repository by client.
				CacheMember prevNodeByObjVerID = null;

				// Use the cache cursor to try and match against cache entries
				// that have been changed.

				if (CacheCursor.SeekByTargetObjVerID(sRepGUID, nBaseObjVerID, true))
				{
					// If we found a match, we look at the preceding cursor to get
					// a node that we know should be linked to the first node we
					// search out in SQL.
					prevNodeByObjVerID = CacheCursor.CurrentNode;
				}

				while (ranker.MoveNext()) 
				{
					currObjVerID = (long)ranker.Key;

					// For each item in ldDeltaChain, create a cache member of the appropriate type,
					// then use the prev list entries to fix-up the smart pointers.
					MemoryStream ms = (MemoryStream)ranker.Value;

					// Create and insert the new CacheMember.
					CacheMember newNodeByObjVerID = new DeltaCacheMember(sRepGUID, currObjVerID, prevObjVerID, prevNodeByObjVerID, null, ms);
					_list.Insert(sRepGUID, ref newNodeByObjVerID, false);
				
					// No longer needed.
					ms.Close();

					// Remember the last ID we used as the previous objverid.
					prevObjVerID = currObjVerID;

					// Look for a right fixup for this node by looking at the previous
					// member of the delta chain.				
					prevNodeByObjVerID = newNodeByObjVerID;
				}

				// Lastly, make sure we add an entry for the file within
				// SQL that we returned to the client so that the next time
				// the client calls for this particular full file we'll
				// be able to go straight to the reference file member.
				if (currObjVerID != nTargetObjVerID)
				{
					// There was a cache hit from some other repository/folder.
					// Add a reference cache member so we don't have to track
					// it again.
					CacheMember RefMember = new ReferenceCacheMember(sRepGUID, nTargetObjVerID, prevObjVerID, prevNodeByObjVerID, null);
					_list.Insert(sRepGUID, ref RefMember, false);
				}

			}
			catch (Exception exc)
			{
				VaultLogManager.Instance.LogException(exc);
				return VaultWebConstants.VAULT_WEB_RESULT_ERROR;
			}
			return VaultWebConstants.VAULT_WEB_RESULT_OKAY;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// A full-file request may be satisfied by a cached full file or by a reference or delta
		/// member that leads back to one.
		/// </summary>
		private bool GetFullFileFromCache(ListIterator cursor, string sRepGUID, long nTargetObjVerID, string strFileToken, Stream sDeltaStream, RunningCRC32 crc, ref uint nCRC)
		{			
			// Try and find the object in the cache.
			if (!cursor.SeekByTargetObjVerID(sRepGUID, nTargetObjVerID, true))
			{
				return false;
			}

			// Build a stack of delta chain elements that need to be sent
			// to the client for delta reconstruction.
			Stack FullFileChainStack = GetDeltaChainStackForFullFile(cursor);
			if (null == FullFileChainStack)
			{
				return false;
			}

			// Send the items out of the stack and to the client.
			writeCacheDataToReturnStream(FullFileChainStack, strFileToken, sDeltaStream, crc, ref nCRC);
			return true;
		}

		private bool GetDeltaFromCache(ListIterator cursor, string sRepGUID, long nBaseObjVerID, long nTargetObjVerID, string strFileToken, Stream sDeltaStream, RunningCRC32 crc, ref uint nCRC)
		{			
			// Try and find the object in the cache.
			if (!cursor.SeekByTargetObjVerID(sRepGUID, nTargetObjVerID, false))
			{
				return false;
			}

			// Build a stack of delta chain elements that need to be sent
			// to the client for delta reconstruction.
			Stack DeltaStack = GetDeltaChainStack(cursor, nBaseObjVerID);
			if (null == DeltaStack)
			{
				return false;
			}
			
			// Send the items out of the stack and to the client.
			writeCacheDataToReturnStream(DeltaStack, strFileToken, sDeltaStream, crc, ref nCRC);
			return true;
		}

		private void writeCacheDataToReturnStream(Stack deltaChainStack, string strFileToken,
			Stream sDeltaStream, RunningCRC32 crc, ref uint nCRC)
		{
			// Send the items out of the stack and to the client.
			int nChainItems = 1;
			int nDeltaChainCount = deltaChainStack.Count;

			while (0 < deltaChainStack.Count)
			{
				// Update the last accessed time, 
				// pop the next item off the stack and
				// send it.
				CacheMember node = (CacheMember)deltaChainStack.Pop();
				// Every node served is both touched on disk and moved to the young end, so nodes
				// in use are the last ones evicted.
				node.updateAge();
				_list.MoveToFrontOfAgeList(node);
				if (node is ReferenceCacheMember)
				{
					// No data to send
					if (null != strFileToken)
					{	
						// Reference members carry no data, so they are sent as a header with
						// length 0.
						VaultStreamHeader hdr = new VaultStreamHeader(0, strFileToken, nChainItems, nDeltaChainCount);
						hdr.WriteToStream(sDeltaStream);
						nChainItems++;
					}
				}
				else if (node is FileInfoCacheMember)
				{
					// Send the file info to the client.
					FileInfoCacheMember fInfo = (FileInfoCacheMember)node;

					// Write the chain element header info directly to the stream (as opposed
					// to making a copy and allocating another buffer).
					if (null != strFileToken)
					{	
						VaultStreamHeader hdr = new VaultStreamHeader(fInfo.FileInfoLength, strFileToken, nChainItems, nDeltaChainCount);
						hdr.WriteToStream(sDeltaStream);
						nChainItems++;
					}

					Stream cacheFileStream = fInfo.CacheFileStream;
					try
					{
						long nBytesCopied = 0;
						if (null == crc)
						{
							VaultStreamCopy.CopyStream(cacheFileStream, sDeltaStream, (int)fInfo.FileInfoLength);							
						}
						else
						{
							VaultStreamCopy.CopyStream(cacheFileStream, sDeltaStream, (int)fInfo.FileInfoLength, crc, ref nCRC);							
						}
						ServerDebug.Assert(nBytesCopied == fInfo.FileInfoLength, "GetDeltaFromCache copied " + nBytesCopied + " bytes from cache file, expected to copy " + fInfo.FileInfoLength + " bytes.");
					}
					finally
					{
						Log(VaultLogEntryType.informationmessage, "CacheFileStream closed.");
						// Each CacheFileStream access opens its own stream in getfileinfo, so this
						// request closes only the one it read.
						cacheFileStream.Close();
					}
				}
			}
		}
		
		private Stack GetDeltaChainStack(ListIterator cursor, long nBaseObjVerID)
		{
			ServerDebug.Assert(null != cursor.CurrentNode, "VaultFileCache: Can't get delta chain stack because cursor doesn't have valid current node.");

			long nCurrObjVerID = -1;
			Stack FileInfoStack = new Stack();

			// Push all of the nodes in the delta chain onto a stack
			// tied to the return stream.
			while ((null != cursor.CurrentNode) && (cursor.CurrentNode.PrevObjVerID >= nBaseObjVerID))
			{
				nCurrObjVerID = cursor.CurrentNode.PrevObjVerID;
				FileInfoStack.Push(cursor.CurrentNode);

				cursor.PrevInDeltaChain();
			}
			// Succeeds only if the last node pushed starts exactly at the base. Otherwise part of
			// the chain is not cached and the caller falls back to SQL.
			if (nCurrObjVerID != nBaseObjVerID)
			{
				return null;
			}

			return FileInfoStack;
		}

		private Stack GetDeltaChainStackForFullFile(ListIterator cursor)
		{
			ServerDebug.Assert(null != cursor.CurrentNode, "VaultFileCache: Can't get delta chain stack because list doesn't have valid current node.");

			// Push all of the nodes in the delta chain until we find a full file
			// on the stack.  Don't scan more than _nChainLimit entries, we don't
			// want to do this since we'll have no way of returning the chain to client.
			Stack FileInfoStack = new Stack();
			// At most _nChainLimit + 1 nodes are examined. Each step prefers jumping straight to a
			// linked full file over stepping one delta back.
			for (int i = 0; (null != cursor.CurrentNode) && (i <= _nChainLimit); i++)
			{
				FileInfoStack.Push(cursor.CurrentNode);
				if (cursor.CurrentNode is FullCacheMember)
				{
					// Bail because that's all we need.
					break;
				}
				else if (!cursor.PrevFullFileInfo())
				{
					cursor.PrevInDeltaChain();
				}
			}

			// Abort mission if there was no full file.
			if ((null == cursor.CurrentNode) || !(cursor.CurrentNode is FullCacheMember))
			{
				return null;
			}

			return FileInfoStack;
		}

		private void InitCache(VaultServerOptions serverOptions)
		{
			// The cache stays disabled, so both public entry points pass straight through to SQL.
			_cacheEnabled = false;
		}

		private void GetRepositories()
		{
			VaultSqlConn vsConn = null;
			int iStatus;

			lock (this) 
			{
				// The dictionary is replaced before the reload. If either SQL step fails, it stays
				// empty and the cache is switched off.
				_hdRepositories = new HybridDictionary();

				iStatus = VaultServiceAPISystem.GetOpenSqlConn(out vsConn);
				if (iStatus != VaultWebConstants.VAULT_WEB_RESULT_OKAY)
				{
					Log(VaultLogEntryType.errormessage, "Unable to connect to SQL Server to retrieve repositories.  GetOpenSqlConn returned " + iStatus);
					_cacheEnabled = false;
					return;
				}
				
				try
				{
					// Get all repositories
					VaultRepositoryInfoColl oVaultRepos = null;
					iStatus = VaultSqlSCC.GetRepositories(vsConn, 1, -1, true, ref oVaultRepos);
					if (iStatus != VaultWebConstants.VAULT_WEB_RESULT_OKAY)
					{
						Log(VaultLogEntryType.errormessage, "Unable to retrieve repository info.  GetRepositories returned " + iStatus);
						_cacheEnabled = false;
						return;
					}
			
					// Hash the repositories based on the RepositoryID.
					foreach (VaultRepositoryInfo repInfo in oVaultRepos)
					{
						_hdRepositories.Add(repInfo.RepID, repInfo.UniqueRepID);
					}
				}
				finally
				{
					// The connection is closed on every path after it was opened, including the
					// early return.
					vsConn.CloseConn();
				}
			}//lock this
		}

		private void InitDiskFileCache(VaultServerOptions serverOptions)
		{
			// Init cache settings
			_cachePath = Environment.ExpandEnvironmentVariables(serverOptions.FileCacheDirectory);
			// The product is computed in uint, which holds sizes up to 4095 MB.
			_diskCacheSizeLimitBytes = serverOptions.FileCacheDiskSizeMB * MEGABYTE;

			// Create the cache
			// This loop will go through the disk cache and initialize the CacheMemberList that is stored in-memory
			DirectoryInfo diCache;
			if (!Directory.Exists(_cachePath))
			{
				diCache = Directory.CreateDirectory(_cachePath);
			}
			else
			{
				diCache = new DirectoryInfo(_cachePath);
			}
			// The in-memory lists are rebuilt from whatever files are already in the cache folder,
			// so cached data survives a restart.
			_list = new CacheMemberList(diCache);

			// Log that the file cache has been initialized.
			Log(VaultLogEntryType.systemmessage, "File cache initialized at " + _cachePath + ".  Current size is " 
				+ _list.SizeOnDisk.ToString("N0", CultureInfo.CurrentCulture) + " bytes in " 
				+ _list.NodeCount.ToString("N0", CultureInfo.CurrentCulture) + " nodes.  Maximum size is " + _diskCacheSizeLimitBytes.ToString("N0", CultureInfo.CurrentCulture) + " bytes.");
		}

		/// <summary>
		/// All cache messages carry a common prefix so they can be filtered in the server log.
		/// </summary>
		private static void Log(VaultLogEntryType let, string sLogMsg)
		{
			VaultLogManager.Instance.LogMessage(let, "[FileCache] " + sLogMsg);
		}

		private string getRepGUID(int nRepID) 
		{
			// A miss triggers one refresh of the repository list. If the id is still unknown,
			// exception 2108 is thrown to the caller.
			string GUID = (string)_hdRepositories[(object)nRepID];
			if (null != GUID) 
			{
				return GUID;
			}
			
			// Only occurs when the repository was created between connects
			Log(VaultLogEntryType.informationmessage, "Refreshing repository list");
			GetRepositories();
			GUID = (string)_hdRepositories[(object)nRepID];
			if (null == GUID) 
			{
				throw new VaultServerFileCacheException("Unable to locate repository matching ID " + nRepID, 2108);
			}
	
			return GUID;
		}
		#endregion
	}
}
