using System;

namespace VaultClientOperationsLib
{
	public partial class ChangeSetItem_DeleteFile
	{
		[NonSerialized]
		private bool _bShouldPerformInWorkingFolder = false;

		/// <summary>
		/// Whether committing the delete also deletes the file's working folder copy.
		/// </summary>
		public bool ShouldPerformInWorkingFolder
		{
			get { return _bShouldPerformInWorkingFolder; }
			set { _bShouldPerformInWorkingFolder = value; }
		}
	}
}
