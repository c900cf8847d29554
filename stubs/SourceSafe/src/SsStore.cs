// Stand-in for the SourceSafe database's data folder: a journal (data/journal.xml) of projects, their
// file entries and histories, the physical files with their versions, and the users; each checked-in
// file version is a numbered copy, data/<file id>/<version>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace SourceSafe
{
	/// <summary>
	/// The whole database as kept on disk beside srcsafe.ini.
	/// </summary>
	[XmlRoot("SourceSafe")]
	public class SsStore
	{
		#region Journal records

		/// <summary>One history entry of a project or a file.</summary>
		public class Version
		{
			[XmlAttribute] public int Number;
			[XmlAttribute] public string User;
			[XmlAttribute] public DateTime Date;
			[XmlAttribute] public string Action;
			[XmlAttribute] public string Label = "";
			/// <summary>The check-in comment, or the label's comment on a label entry.</summary>
			public string Comment = "";
			/// <summary>True when a content copy data/id/Number was stored with this entry.</summary>
			[XmlAttribute] public bool Content;
		}

		/// <summary>A file's place in a project: its name there, the physical file, a pin.</summary>
		public class Entry
		{
			[XmlAttribute] public string Name;
			[XmlAttribute] public int FileId;
			/// <summary>The version the file is pinned to in this project, 0 when not pinned.</summary>
			[XmlAttribute] public int Pin;
			[XmlAttribute] public bool Deleted;
		}

		public class Project
		{
			[XmlAttribute] public string Spec;
			[XmlAttribute] public bool Deleted;
			public List<Version> History = new List<Version>();
			public List<Entry> Entries = new List<Entry>();
		}

		/// <summary>A physical file: the one history that all its shares see.</summary>
		public class PhysFile
		{
			[XmlAttribute] public int Id;
			[XmlAttribute] public bool Binary;
			[XmlAttribute] public string CheckedOutBy = "";
			public List<Version> Versions = new List<Version>();
		}

		public class Right
		{
			[XmlAttribute] public string Project;
			[XmlAttribute] public int Value;
		}

		public class User
		{
			[XmlAttribute] public string Name;
			[XmlAttribute] public string Password = "";
			[XmlAttribute] public bool ReadOnly;
			public List<Right> Rights = new List<Right>();
		}

		#endregion

		[XmlAttribute] public bool ProjectRights;
		[XmlAttribute] public int NextFileId = 1;
		public List<Project> Projects = new List<Project>();
		public List<PhysFile> Files = new List<PhysFile>();
		public List<User> Users = new List<User>();

		[XmlIgnore] public string DataFolder;

		#region Load / save

		/// <summary>
		/// Loads the database whose srcsafe.ini is strIni; a folder with no journal yet is a new
		/// database holding the root project and the user Admin (no password).
		/// </summary>
		public static SsStore Load(string strIni)
		{
			if (strIni != null && Path.DirectorySeparatorChar == '/')
			{
				// A Windows path ("C:\\VSS\\srcsafe.ini" as an admin types it) under Mono.
				strIni = strIni.Replace('\\', '/');
			}
			if (string.IsNullOrEmpty(strIni) || !File.Exists(strIni))
			{
				throw SsError.Raise(SsError.BAD_SRCSAFE_INI, "Cannot open srcsafe.ini: " + strIni);
			}
			string strData = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(strIni)), "data");
			string strJournal = Path.Combine(strData, "journal.xml");
			SsStore store;
			if (File.Exists(strJournal))
			{
				using (FileStream fs = File.OpenRead(strJournal))
				{
					store = (SsStore)new XmlSerializer(typeof(SsStore)).Deserialize(fs);
				}
			}
			else
			{
				store = new SsStore();
				User admin = new User();
				admin.Name = "Admin";
				store.Users.Add(admin);
				Project root = new Project();
				root.Spec = "$/";
				store.Projects.Add(root);
				store.AddHistory(root.History, "Admin", "Created", "", "", false);
			}
			store.DataFolder = strData;
			return store;
		}

		/// <summary>
		/// Writes the journal back (after every change).
		/// </summary>
		public void Save()
		{
			Directory.CreateDirectory(DataFolder);
			string strJournal = Path.Combine(DataFolder, "journal.xml");
			using (FileStream fs = File.Create(strJournal))
			{
				new XmlSerializer(typeof(SsStore)).Serialize(fs, this);
			}
		}

		#endregion

		#region Lookups

		/// <summary>
		/// Normalises a spec: "$", "$/x/" and "$/X" all compare as the canonical project spec.
		/// </summary>
		public static string CleanSpec(string strSpec)
		{
			string s = (strSpec ?? "").Replace('\\', '/').Trim();
			if (!s.StartsWith("$"))
			{
				throw SsError.Raise(SsError.NOT_FOUND, "Not a SourceSafe spec: " + strSpec);
			}
			s = s.TrimEnd('/');
			return (s == "$") ? "$/" : s;
		}

		public static string ParentSpec(string strSpec)
		{
			int i = strSpec.LastIndexOf('/');
			return (i <= 1) ? "$/" : strSpec.Substring(0, i);
		}

		public static string Combine(string strProject, string strName)
		{
			return strProject.EndsWith("/") ? strProject + strName : strProject + "/" + strName;
		}

		public Project FindProject(string strSpec)
		{
			return Projects.Find(p => string.Compare(p.Spec, strSpec, true) == 0);
		}

		public PhysFile FindFile(int nId)
		{
			return Files.Find(f => f.Id == nId);
		}

		public User FindUser(string strName)
		{
			return Users.Find(u => string.Compare(u.Name, strName, true) == 0);
		}

		#endregion

		#region Changes

		/// <summary>
		/// Appends a history entry numbered after the last one and returns it.
		/// </summary>
		public Version AddHistory(List<Version> history, string strUser, string strAction, string strComment, string strLabel, bool bContent)
		{
			Version v = new Version();
			v.Number = (history.Count == 0) ? 1 : history[history.Count - 1].Number + 1;
			v.User = strUser;
			v.Date = DateTime.Now;
			v.Action = strAction;
			v.Comment = strComment ?? "";
			v.Label = strLabel ?? "";
			v.Content = bContent;
			history.Add(v);
			return v;
		}

		/// <summary>
		/// The copy of the file's content at version nVersion: the latest stored copy not after it
		/// (labels add versions without content).
		/// </summary>
		public string ContentPath(PhysFile file, int nVersion)
		{
			Version found = null;
			foreach (Version v in file.Versions)
			{
				if (v.Number <= nVersion && v.Content)
				{
					found = v;
				}
			}
			if (found == null)
			{
				throw SsError.Raise(SsError.INVALID_VERSION, "No content at version " + nVersion);
			}
			return Path.Combine(Path.Combine(DataFolder, file.Id.ToString()), found.Number.ToString());
		}

		/// <summary>
		/// Stores strLocal as the content of the file's version nVersion.
		/// </summary>
		public void StoreContent(PhysFile file, int nVersion, string strLocal)
		{
			string strDir = Path.Combine(DataFolder, file.Id.ToString());
			Directory.CreateDirectory(strDir);
			File.Copy(strLocal, Path.Combine(strDir, nVersion.ToString()), true);
		}

		#endregion
	}
}
