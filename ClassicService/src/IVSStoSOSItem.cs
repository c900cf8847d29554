using System;
using System.Collections.Specialized;

namespace ClassicService
{
	/// <summary>
	/// A SourceSafe project or file.
	/// </summary>
	public interface IVSStoSOSItem : IDisposable
	{
		string Name { get; }

		/// <summary>The full SourceSafe path, e.g. "$/project/file.txt".</summary>
		string Spec { get; }

		VSStoSOSItemType Type { get; }

		bool Deleted { get; }

		/// <summary>
		/// The item's version: the one it is pinned to in its project, else its latest.
		/// </summary>
		int VersionNumber { get; }

		/// <summary>
		/// Fetches the file's content at this item's version into strLocal.
		/// </summary>
		void Get(string strLocal, VSStoSOSFlags flags);

		/// <summary>
		/// A project's children of the given type (ANY for projects and files).
		/// </summary>
		VSStoSOSItems GetItems(bool bIncludeDeleted, VSStoSOSItemType type);

		/// <summary>
		/// Every place the file is shared to, itself and deleted places included.
		/// </summary>
		VSStoSOSItems GetLinks();

		IVSStoSOSItem GetParent();

		/// <summary>
		/// The item's history, newest first.
		/// </summary>
		VSStoSOSVersions GetVersions(int iFlags);

		/// <summary>
		/// Reads the project's history for the pin state of its files (called before
		/// GetPinnedHistory, and again to read it afresh).
		/// </summary>
		void PreProcess4GetFileList();

		/// <summary>
		/// The project's files that are pinned: lowercased file name to pinned (true).
		/// </summary>
		HybridDictionary GetPinnedHistory();

		/// <summary>
		/// Whether this file is pinned, by its parent project's pinned history.
		/// </summary>
		bool IsPinned(HybridDictionary history);

		/// <summary>
		/// The item at a version given as a number or a label.
		/// </summary>
		IVSStoSOSItem GetVSSItemByVersion(string strVersion);

		/// <summary>
		/// The date of this item's version, and the locale (LCID) that date is local to.
		/// </summary>
		void GetVSSVersionInfo(out DateTime dtDate, out int nLang);
	}
}
