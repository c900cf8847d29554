using System;

namespace VaultClientOperationsLib
{
	public partial class ChangeSetItem_DeleteFile
	{
		private const string PERFORM_IN_WORKING_FOLDER = "ShouldPerformInWorkingFolder";

		/// <summary>
		/// Whether committing the delete also deletes the file's working folder copy (kept in
		/// the item's Properties, so the saved change set and a shelveset keep it too).
		/// </summary>
		public bool ShouldPerformInWorkingFolder
		{
			get { return _properties == PERFORM_IN_WORKING_FOLDER; }
			set { _properties = value ? PERFORM_IN_WORKING_FOLDER : string.Empty; }
		}
	}
}
