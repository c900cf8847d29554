using System;
using System.Collections;

using VaultLib;
using VaultServiceBase;
using VaultServiceAPILib;

namespace VaultWebLib
{
	/// <summary>
	/// A database backup the server has made, as the backup and restore page lists it.
	/// </summary>
	public class BackupData
	{
		private string _fileName;
		private string _description;
		private DateTime _date;

		/// <summary>
		/// The backup's name, which a restore names.
		/// </summary>
		public string FileName { get { return _fileName; } }
		/// <summary>
		/// The description given when it was made.
		/// </summary>
		public string Description { get { return _description; } }
		/// <summary>
		/// When it was made.
		/// </summary>
		public string Date { get { return _date.ToString(); } }

		private BackupData(string fileName, string description, DateTime date)
		{
			_fileName = fileName;
			_description = description;
			_date = date;
		}

		/// <summary>
		/// Lists the server's backups, sorted by the grid's sort expression; an empty list when
		/// they cannot be read.
		/// </summary>
		public static object Select(string sortExpression)
		{
			try
			{
				VaultBackupColl backups;
				int status = VaultAdminServiceAPI.ListBackups(out backups);
				if (status != 0) throw new Exception("An error occurred loading the backup list: " + Helpers.ErrorMessage(status));

				ArrayList retval = new ArrayList();
				foreach (VaultBackup backup in backups)
				{
					retval.Add(new BackupData(backup.FileName, backup.Description, backup.BackupDate.GetDateTime()));
				}
				retval.Sort(new Comparer(sortExpression));
				return retval;
			}
			catch (Exception ex)
			{
				VaultLogManager.Instance.LogException(ex);
				return new ArrayList();
			}
		}

		/// <summary>
		/// Sorts on FileName, Description or Date; newest first when no field is given.
		/// </summary>
		private class Comparer : FieldComparer
		{
			public Comparer(string field)
				: base(field)
			{ }

			protected override int _Compare(object x, object y)
			{
				BackupData itemX = (BackupData)x;
				BackupData itemY = (BackupData)y;
				switch (Field)
				{
					case "FileName": return String.Compare(itemX.FileName, itemY.FileName, true) * Ascending;
					case "Description": return String.Compare(itemX.Description, itemY.Description, true) * Ascending;
					case "Date": return DateTime.Compare(itemX._date, itemY._date) * Ascending;
					default: return DateTime.Compare(itemY._date, itemX._date);
				}
			}
		}
	}
}
