// Stand-in for the SourceSafe automation item object (VSSItem): a project, or a file as one project holds
// it, optionally as it was at one version.
using System;
using System.Collections.Generic;
using System.IO;
using SourceSafe2005TypeLib;

namespace SourceSafe
{
	/// <summary>
	/// A project (entry null) or a file entry of a project; _nFixed is the version of a historical
	/// item (from get_Version or a history entry), 0 for the live item.
	/// </summary>
	/// <remarks>
	/// Project history actions: "Created", "Added name", "Shared $/spec", "Pinned name", "Unpinned
	/// name", "Deleted name", "Recovered name", "Renamed old to new", "Destroyed name", "Labeled".
	/// File history actions: "Created", "Checked in $/project", "Labeled".
	/// </remarks>
	internal class SsItem : VSSItem
	{
		private readonly VSSDatabaseClass _db;
		private readonly SsStore.Project _project;
		private readonly SsStore.Entry _entry;
		private readonly int _nFixed;
		private string _strLocalSpec = "";

		public SsItem(VSSDatabaseClass db, SsStore.Project project, SsStore.Entry entry, int nFixed)
		{
			_db = db;
			_project = project;
			_entry = entry;
			_nFixed = nFixed;
		}

		#region Helpers

		private SsStore Store
		{
			get { return _db.Store; }
		}

		private bool IsFile
		{
			get { return _entry != null; }
		}

		private SsStore.PhysFile Phys
		{
			get { return Store.FindFile(_entry.FileId); }
		}

		private List<SsStore.Version> History
		{
			get { return IsFile ? Phys.Versions : _project.History; }
		}

		private void RequireProject()
		{
			if (IsFile)
			{
				throw new NotSupportedException("Only a project can do this: " + Spec);
			}
		}

		private void RequireFile()
		{
			if (!IsFile)
			{
				throw new NotSupportedException("Only a file can do this: " + Spec);
			}
		}

		private void Record(SsStore.Project project, string strAction, string strComment)
		{
			Store.AddHistory(project.History, _db.UserName, strAction, strComment, "", false);
		}

		/// <summary>
		/// This item as it was at version nVersion.
		/// </summary>
		internal SsItem AtVersion(int nVersion)
		{
			if (!History.Exists(v => v.Number == nVersion))
			{
				throw SsError.Raise(SsError.INVALID_VERSION, "Version " + nVersion + " of " + Spec + " does not exist");
			}
			return new SsItem(_db, _project, _entry, nVersion);
		}

		private SsStore.Entry LiveEntry(string strName)
		{
			return _project.Entries.Find(e => !e.Deleted && string.Compare(e.Name, strName, true) == 0);
		}

		private bool NameTaken(string strName)
		{
			return LiveEntry(strName) != null || Store.Projects.Exists(p => !p.Deleted && string.Compare(p.Spec, SsStore.Combine(_project.Spec, strName), true) == 0);
		}

		#endregion

		#region Properties

		public string Spec
		{
			get { return IsFile ? SsStore.Combine(_project.Spec, _entry.Name) : _project.Spec; }
		}

		public bool Binary
		{
			get { return IsFile && Phys.Binary; }
			set
			{
				RequireFile();
				Phys.Binary = value;
				Store.Save();
			}
		}

		public bool Deleted
		{
			get { return IsFile ? _entry.Deleted : _project.Deleted; }
			set
			{
				if (value == Deleted)
				{
					return;
				}
				if (IsFile)
				{
					_entry.Deleted = value;
					Record(_project, (value ? "Deleted " : "Recovered ") + _entry.Name, "");
				}
				else
				{
					if (_project.Spec == "$/")
					{
						throw new NotSupportedException("The root project cannot be deleted.");
					}
					_project.Deleted = value;
					Record(Store.FindProject(SsStore.ParentSpec(_project.Spec)), (value ? "Deleted " : "Recovered ") + Name, "");
				}
				Store.Save();
			}
		}

		public int Type
		{
			get { return IsFile ? SsFlags.VSSITEMTYPE_FILE : SsFlags.VSSITEMTYPE_PROJECT; }
		}

		public string LocalSpec
		{
			get { return _strLocalSpec; }
			set { _strLocalSpec = value ?? ""; }
		}

		public string Name
		{
			get
			{
				if (IsFile)
				{
					return _entry.Name;
				}
				return (_project.Spec == "$/") ? "$/" : _project.Spec.Substring(_project.Spec.LastIndexOf('/') + 1);
			}
			set
			{
				RequireFile();
				if (NameTaken(value))
				{
					throw SsError.Raise(SsError.ALREADY_EXISTS, SsStore.Combine(_project.Spec, value) + " already exists");
				}
				string strOld = _entry.Name;
				_entry.Name = value;
				Record(_project, "Renamed " + strOld + " to " + value, "");
				Store.Save();
			}
		}

		public VSSItem Parent
		{
			get
			{
				if (IsFile)
				{
					return new SsItem(_db, _project, null, 0);
				}
				if (_project.Spec == "$/")
				{
					return null;
				}
				return new SsItem(_db, Store.FindProject(SsStore.ParentSpec(_project.Spec)), null, 0);
			}
		}

		/// <summary>
		/// The historical item's version, else the version a file is pinned to in this project,
		/// else the latest version.
		/// </summary>
		public int VersionNumber
		{
			get
			{
				if (_nFixed > 0)
				{
					return _nFixed;
				}
				if (IsFile && _entry.Pin > 0)
				{
					return _entry.Pin;
				}
				return History[History.Count - 1].Number;
			}
		}

		/// <summary>
		/// A project's subprojects (by name), then its files (by name); a file has no children.
		/// </summary>
		IVSSItems IVSSItemOld1.this[bool IncludeDeleted]
		{
			get
			{
				SsItems items = new SsItems();
				if (IsFile)
				{
					return items;
				}
				List<SsStore.Project> subs = Store.Projects.FindAll(p => p.Spec != "$/" && (IncludeDeleted || !p.Deleted)
					&& string.Compare(SsStore.ParentSpec(p.Spec), _project.Spec, true) == 0);
				subs.Sort((a, b) => string.Compare(a.Spec, b.Spec, StringComparison.OrdinalIgnoreCase));
				foreach (SsStore.Project sub in subs)
				{
					items.Add(new SsItem(_db, sub, null, 0));
				}
				List<SsStore.Entry> entries = _project.Entries.FindAll(e => IncludeDeleted || !e.Deleted);
				entries.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
				foreach (SsStore.Entry entry in entries)
				{
					items.Add(new SsItem(_db, _project, entry, 0));
				}
				return items;
			}
		}

		public int IsCheckedOut
		{
			get
			{
				RequireFile();
				string strBy = Phys.CheckedOutBy;
				if (strBy.Length == 0)
				{
					return SsFlags.VSSFILE_NOTCHECKEDOUT;
				}
				return (string.Compare(strBy, _db.UserName, true) == 0) ? SsFlags.VSSFILE_CHECKEDOUT_ME : SsFlags.VSSFILE_CHECKEDOUT;
			}
		}

		public IVSSCheckouts Checkouts
		{
			get { throw new NotSupportedException("This stand-in keeps no checkout records."); }
		}

		/// <summary>
		/// Every project entry of the physical file, deleted ones too, this item among them.
		/// </summary>
		public IVSSItems Links
		{
			get
			{
				SsItems links = new SsItems();
				if (!IsFile)
				{
					links.Add(this);
					return links;
				}
				foreach (SsStore.Project project in Store.Projects)
				{
					foreach (SsStore.Entry entry in project.Entries)
					{
						if (entry.FileId == _entry.FileId)
						{
							links.Add(new SsItem(_db, project, entry, 0));
						}
					}
				}
				return links;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Copies the file's content at this item's version to Local (LocalSpec when empty). An
		/// existing file is kept unless VSSFLAG_REPREPLACE; the copy is made read-only unless
		/// VSSFLAG_USERRONO.
		/// </summary>
		public void Get(ref string Local, int iFlags = 0)
		{
			RequireFile();
			string strTarget = string.IsNullOrEmpty(Local) ? _strLocalSpec : Local;
			if (Directory.Exists(strTarget))
			{
				strTarget = Path.Combine(strTarget, _entry.Name);
			}
			if (File.Exists(strTarget))
			{
				if ((iFlags & SsFlags.VSSFLAG_REPREPLACE) == 0)
				{
					throw SsError.Raise(SsError.FILE_EXISTS, strTarget + " already exists");
				}
				File.SetAttributes(strTarget, FileAttributes.Normal);
			}
			File.Copy(Store.ContentPath(Phys, VersionNumber), strTarget, true);
			if ((iFlags & SsFlags.VSSFLAG_USERRONO) == 0)
			{
				File.SetAttributes(strTarget, FileAttributes.ReadOnly);
			}
			Local = strTarget;
		}

		public void Checkout(string Comment = "", string Local = "", int iFlags = 0)
		{
			RequireFile();
			if (Phys.CheckedOutBy.Length > 0)
			{
				throw SsError.Raise(SsError.ALREADY_LOCKED, Spec + " is checked out by " + Phys.CheckedOutBy);
			}
			Phys.CheckedOutBy = _db.UserName;
			Store.Save();
			if (!string.IsNullOrEmpty(Local))
			{
				string strLocal = Local;
				Get(ref strLocal, iFlags | SsFlags.VSSFLAG_REPREPLACE | SsFlags.VSSFLAG_USERRONO);
			}
		}

		/// <summary>
		/// Stores Local (LocalSpec when empty) as the file's next version.
		/// </summary>
		public void Checkin(string Comment = "", string Local = "", int iFlags = 0)
		{
			if (IsCheckedOut != SsFlags.VSSFILE_CHECKEDOUT_ME)
			{
				throw SsError.Raise(SsError.NOT_LOCKED, Spec + " is not checked out to you");
			}
			string strLocal = string.IsNullOrEmpty(Local) ? _strLocalSpec : Local;
			SsStore.Version v = Store.AddHistory(Phys.Versions, _db.UserName, "Checked in " + _project.Spec, Comment, "", true);
			Store.StoreContent(Phys, v.Number, strLocal);
			Phys.CheckedOutBy = "";
			Store.Save();
		}

		public void UndoCheckout(string Local = "", int iFlags = 0)
		{
			if (IsCheckedOut != SsFlags.VSSFILE_CHECKEDOUT_ME)
			{
				throw SsError.Raise(SsError.NOT_LOCKED, Spec + " is not checked out to you");
			}
			Phys.CheckedOutBy = "";
			Store.Save();
		}

		public bool get_IsDifferent(string Local = "")
		{
			RequireFile();
			string strLocal = string.IsNullOrEmpty(Local) ? _strLocalSpec : Local;
			byte[] abLocal = File.ReadAllBytes(strLocal);
			byte[] abStored = File.ReadAllBytes(Store.ContentPath(Phys, VersionNumber));
			if (abLocal.Length != abStored.Length)
			{
				return true;
			}
			for (int i = 0; i < abLocal.Length; i++)
			{
				if (abLocal[i] != abStored[i])
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds the local file Local to this project as a new file (version 1).
		/// </summary>
		public VSSItem Add(string Local, string Comment = "", int iFlags = 0)
		{
			RequireProject();
			string strName = Path.GetFileName(Local);
			if (NameTaken(strName))
			{
				throw SsError.Raise(SsError.ALREADY_EXISTS, SsStore.Combine(_project.Spec, strName) + " already exists");
			}
			SsStore.PhysFile file = new SsStore.PhysFile();
			file.Id = Store.NextFileId++;
			file.Binary = (iFlags & SsFlags.VSSFLAG_BINBINARY) != 0;
			Store.Files.Add(file);
			SsStore.Version v = Store.AddHistory(file.Versions, _db.UserName, "Created", Comment, "", true);
			Store.StoreContent(file, v.Number, Local);
			SsStore.Entry entry = new SsStore.Entry();
			entry.Name = strName;
			entry.FileId = file.Id;
			_project.Entries.Add(entry);
			Record(_project, "Added " + strName, Comment);
			Store.Save();
			return new SsItem(_db, _project, entry, 0);
		}

		public VSSItem NewSubproject(string Name, string Comment = "")
		{
			RequireProject();
			if (NameTaken(Name))
			{
				throw SsError.Raise(SsError.ALREADY_EXISTS, SsStore.Combine(_project.Spec, Name) + " already exists");
			}
			SsStore.Project sub = new SsStore.Project();
			sub.Spec = SsStore.Combine(_project.Spec, Name);
			Store.Projects.Add(sub);
			Record(sub, "Created", Comment);
			Record(_project, "Added " + Name, Comment);
			Store.Save();
			return new SsItem(_db, sub, null, 0);
		}

		/// <summary>
		/// Shares the file pIItem into this project. A historical item (a version) pins the share
		/// to that version. When this project already holds the file, a historical item pins it and
		/// a live item unpins it.
		/// </summary>
		public void Share(VSSItem pIItem, string Comment = "", int iFlags = 0)
		{
			RequireProject();
			SsItem source = pIItem as SsItem;
			if (source == null || !source.IsFile)
			{
				throw new NotSupportedException("Only files of this database can be shared.");
			}
			SsStore.Entry entry = _project.Entries.Find(e => !e.Deleted && e.FileId == source._entry.FileId);
			if (entry == null)
			{
				if (NameTaken(source.Name))
				{
					throw SsError.Raise(SsError.ALREADY_EXISTS, SsStore.Combine(_project.Spec, source.Name) + " already exists");
				}
				entry = new SsStore.Entry();
				entry.Name = source.Name;
				entry.FileId = source._entry.FileId;
				_project.Entries.Add(entry);
				Record(_project, "Shared " + source.Spec, Comment);
				if (source._nFixed == 0)
				{
					Store.Save();
					return;
				}
			}
			entry.Pin = source._nFixed;
			Record(_project, (entry.Pin > 0 ? "Pinned " : "Unpinned ") + entry.Name, Comment);
			Store.Save();
		}

		/// <summary>
		/// Removes the file from this project for good; its data goes when no project holds it.
		/// </summary>
		public void Destroy()
		{
			RequireFile();
			_project.Entries.Remove(_entry);
			Record(_project, "Destroyed " + _entry.Name, "");
			if (!Store.Projects.Exists(p => p.Entries.Exists(e => e.FileId == _entry.FileId)))
			{
				Store.Files.Remove(Phys);
				string strDir = Path.Combine(Store.DataFolder, _entry.FileId.ToString());
				if (Directory.Exists(strDir))
				{
					Directory.Delete(strDir, true);
				}
			}
			Store.Save();
		}

		public void Move(VSSItem pINewParent)
		{
			throw new NotSupportedException("This stand-in does not move projects.");
		}

		/// <summary>
		/// Labels the item's latest version: a new history entry carrying the label and comment.
		/// </summary>
		public void Label(string Label, string Comment = "")
		{
			Store.AddHistory(History, _db.UserName, "Labeled", Comment, Label, false);
			Store.Save();
		}

		/// <summary>
		/// The item's history, newest first (up to the historical item's version).
		/// </summary>
		public IVSSVersions get_Versions(int iFlags = 0)
		{
			SsVersions versions = new SsVersions();
			for (int i = History.Count - 1; i >= 0; i--)
			{
				if (_nFixed == 0 || History[i].Number <= _nFixed)
				{
					versions.Add(new SsVersion(this, History[i]));
				}
			}
			return versions;
		}

		/// <summary>
		/// The item at a version given by number, or by label (the newest entry with it).
		/// </summary>
		public VSSItem get_Version(object Version)
		{
			if (Version is int)
			{
				return AtVersion((int)Version);
			}
			string strVersion = Convert.ToString(Version);
			for (int i = History.Count - 1; i >= 0; i--)
			{
				if (History[i].Label.Length > 0 && string.Compare(History[i].Label, strVersion, true) == 0)
				{
					return AtVersion(History[i].Number);
				}
			}
			int nVersion;
			if (int.TryParse(strVersion, out nVersion))
			{
				return AtVersion(nVersion);
			}
			throw SsError.Raise(SsError.INVALID_VERSION, "Version \"" + strVersion + "\" of " + Spec + " does not exist");
		}

		public VSSItem Branch(string Comment = "", int iFlags = 0)
		{
			throw new NotSupportedException("This stand-in does not branch files.");
		}

		#endregion
	}
}
