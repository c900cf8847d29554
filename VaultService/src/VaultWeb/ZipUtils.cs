namespace VaultService.VaultWeb {
	using System;
	using System.Collections;
	using System.IO;
	using System.IO.Compression;

	/// <summary>
	/// Zip archives of repository items for the web client.
	/// </summary>
	public sealed class ZipUtils {
		/// <summary>The zip's name when the item has none (the root).</summary>
		public const string DefaultZipFilename = "Repository";

		private ZipUtils() {
		}

		/// <summary>
		/// The last name of a path ("$/a/b" and "$/a/b/" give "b"); "" when the path has no "/" or "\".
		/// </summary>
		public static string GetFilepartOfPath(string strPath) {
			if (strPath == null) {
				return String.Empty;
			}
			string strTrimmed = strPath.TrimEnd('/', '\\');
			int nIndex = strTrimmed.LastIndexOfAny(new char[] { '/', '\\' });
			return (nIndex < 0) ? String.Empty : strTrimmed.Substring(nIndex + 1);
		}

		/// <summary>
		/// Writes a zip archive to stOut: each entry of htEntries maps an entry name (a relative path
		/// with "/") to the disk file it holds. Entries are written in name order.
		/// </summary>
		public static void WriteZip(Stream stOut, IDictionary htEntries) {
			ArrayList alNames = new ArrayList(htEntries.Keys);
			alNames.Sort(StringComparer.Ordinal);
			using (ZipArchive zip = new ZipArchive(stOut, ZipArchiveMode.Create, true)) {
				foreach (string strName in alNames) {
					ZipArchiveEntry entry = zip.CreateEntry(strName, CompressionLevel.Optimal);
					using (Stream stEntry = entry.Open())
					using (FileStream fs = File.OpenRead((string)htEntries[strName])) {
						fs.CopyTo(stEntry);
					}
				}
			}
		}
	}
}
