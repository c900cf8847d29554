using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using SourceSafe2005TypeLib;

namespace ClassicService
{
	/// <summary>
	/// The bridge's item over a SourceSafe VSSItem (a project, or a file as its project holds it).
	/// </summary>
	public class VSStoSOSItem : IVSStoSOSItem
	{
		private const string ACTION_PINNED = "Pinned ";
		private const string ACTION_UNPINNED = "Unpinned ";
		private const string ACTION_ADDED = "Added ";
		private const string ACTION_SHARED = "Shared ";
		private const string ACTION_RENAMED = "Renamed ";
		private const string RENAMED_TO = " to ";

		private VSSItem _item;
		/// <summary>The project's pinned files, read by PreProcess4GetFileList.</summary>
		private HybridDictionary _htPinned;

		public VSStoSOSItem(VSSItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			_item = item;
		}

		private VSSItem Item
		{
			get
			{
				if (_item == null)
				{
					throw new ObjectDisposedException("VSStoSOSItem");
				}
				return _item;
			}
		}

		#region Properties

		public string Name
		{
			get { return Item.Name; }
		}

		public string Spec
		{
			get { return Item.Spec; }
		}

		public VSStoSOSItemType Type
		{
			get { return (VSStoSOSItemType)Item.Type; }
		}

		public bool Deleted
		{
			get { return Item.Deleted; }
		}

		public int VersionNumber
		{
			get { return Item.VersionNumber; }
		}

		#endregion

		#region Content and tree

		/// <summary>
		/// Fetches the file at this item's version into strLocal.
		/// </summary>
		public void Get(string strLocal, VSStoSOSFlags flags)
		{
			string strTarget = strLocal;
			Item.Get(ref strTarget, (int)flags);
		}

		/// <summary>
		/// The project's children of the given type; ANY keeps projects and files.
		/// </summary>
		public VSStoSOSItems GetItems(bool bIncludeDeleted, VSStoSOSItemType type)
		{
			return Wrap(Item[bIncludeDeleted], type);
		}

		public VSStoSOSItems GetLinks()
		{
			return Wrap(Item.Links, VSStoSOSItemType.VSSITEMTYPE_ANY);
		}

		/// <summary>
		/// The containing project, or null for the root.
		/// </summary>
		public IVSStoSOSItem GetParent()
		{
			VSSItem parent = Item.Parent;
			return (parent == null) ? null : new VSStoSOSItem(parent);
		}

		private static VSStoSOSItems Wrap(IVSSItems children, VSStoSOSItemType type)
		{
			VSStoSOSItems items = new VSStoSOSItems();
			foreach (VSSItem child in children)
			{
				if (type == VSStoSOSItemType.VSSITEMTYPE_ANY || child.Type == (int)type)
				{
					items.Add(new VSStoSOSItem(child));
				}
				else
				{
					VSStoSOSDatabase.Release(child);
				}
			}
			VSStoSOSDatabase.Release(children);
			return items;
		}

		#endregion

		#region Versions

		public VSStoSOSVersions GetVersions(int iFlags)
		{
			return new VSStoSOSVersions(Item.get_Versions(iFlags));
		}

		/// <summary>
		/// The item at strVersion: a version number, else a label.
		/// </summary>
		public IVSStoSOSItem GetVSSItemByVersion(string strVersion)
		{
			int nVersion;
			object oVersion = int.TryParse(strVersion, NumberStyles.None, CultureInfo.InvariantCulture, out nVersion) ? (object)nVersion : strVersion;
			return new VSStoSOSItem(Item.get_Version(oVersion));
		}

		/// <summary>
		/// The date of this item's version from its history (SourceSafe keeps local times), and the
		/// locale they are local to.
		/// </summary>
		public void GetVSSVersionInfo(out DateTime dtDate, out int nLang)
		{
			int nVersion = Item.VersionNumber;
			bool bFound = false;
			dtDate = DateTime.MinValue;
			IVSSVersions versions = Item.get_Versions(0);
			foreach (IVSSVersion version in versions)
			{
				if (!bFound && version.VersionNumber == nVersion)
				{
					dtDate = version.Date;
					bFound = true;
				}
				VSStoSOSDatabase.Release(version);
			}
			VSStoSOSDatabase.Release(versions);
			if (!bFound)
			{
				throw new InvalidOperationException("No history entry for version " + nVersion + " of " + Spec);
			}
			nLang = CultureInfo.CurrentCulture.LCID;
		}

		#endregion

		#region Pins

		/// <summary>
		/// Reads the project's history, newest first, for the last pin or unpin of each of its
		/// files, following renames back to older names. An add or share ends the search for that
		/// name: older pins belonged to an earlier file of that name.
		/// </summary>
		public void PreProcess4GetFileList()
		{
			HybridDictionary htPinned = new HybridDictionary();
			if (Type == VSStoSOSItemType.VSSITEMTYPE_PROJECT)
			{
				Hashtable htSeen = new Hashtable();
				Hashtable htCurrentName = new Hashtable();
				IVSSVersions versions = Item.get_Versions(0);
				foreach (IVSSVersion version in versions)
				{
					string strAction = version.Action ?? "";
					VSStoSOSDatabase.Release(version);
					if (strAction.StartsWith(ACTION_RENAMED))
					{
						int nTo = strAction.IndexOf(RENAMED_TO, ACTION_RENAMED.Length);
						if (nTo > 0)
						{
							string strOld = strAction.Substring(ACTION_RENAMED.Length, nTo - ACTION_RENAMED.Length).ToLower();
							string strNew = strAction.Substring(nTo + RENAMED_TO.Length).ToLower();
							htCurrentName[strOld] = CurrentName(htCurrentName, strNew);
						}
					}
					else if (strAction.StartsWith(ACTION_PINNED) || strAction.StartsWith(ACTION_UNPINNED))
					{
						bool bPinned = strAction.StartsWith(ACTION_PINNED);
						string strName = CurrentName(htCurrentName, strAction.Substring((bPinned ? ACTION_PINNED : ACTION_UNPINNED).Length).ToLower());
						if (!htSeen.ContainsKey(strName))
						{
							htSeen[strName] = true;
							if (bPinned)
							{
								htPinned[strName] = true;
							}
						}
					}
					else if (strAction.StartsWith(ACTION_ADDED) || strAction.StartsWith(ACTION_SHARED))
					{
						string strName = strAction.Substring(strAction.LastIndexOf('/') + 1);
						if (strName.StartsWith(ACTION_ADDED))
						{
							strName = strName.Substring(ACTION_ADDED.Length);
						}
						htSeen[CurrentName(htCurrentName, strName.ToLower())] = true;
					}
				}
				VSStoSOSDatabase.Release(versions);
			}
			_htPinned = htPinned;
		}

		private static string CurrentName(Hashtable htCurrentName, string strName)
		{
			string strCurrent = (string)htCurrentName[strName];
			return strCurrent ?? strName;
		}

		/// <summary>
		/// The project's pinned files (lowercased name to true), read by PreProcess4GetFileList.
		/// </summary>
		public HybridDictionary GetPinnedHistory()
		{
			if (_htPinned == null)
			{
				PreProcess4GetFileList();
			}
			return _htPinned;
		}

		/// <summary>
		/// Whether this file is pinned in the project whose pinned history is given.
		/// </summary>
		public bool IsPinned(HybridDictionary history)
		{
			return history != null && Type == VSStoSOSItemType.VSSITEMTYPE_FILE && history.Contains(Name.ToLower());
		}

		#endregion

		/// <summary>
		/// Releases the SourceSafe item.
		/// </summary>
		public void Dispose()
		{
			if (_item != null)
			{
				VSStoSOSDatabase.Release(_item);
				_item = null;
			}
		}
	}
}
