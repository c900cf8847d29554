using System;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A pending change that moves an item to another repository path (a rename or a
	/// move): SourceReposPath is where it is now, DestReposPath where it goes.
	/// </summary>
	[Serializable]
	public abstract class ChangeSetItemNamespaceChange : ChangeSetItem
	{
		private bool _bHasNamespaceConflict = false;

		protected ChangeSetItemNamespaceChange( VaultDateTime time, string comment, string properties ) : base( time, comment, properties )
		{
		}

		/// <summary>The item's repository path before the change.</summary>
		public abstract string SourceReposPath { get; }

		/// <summary>The item's repository path after the change.</summary>
		public abstract string DestReposPath { get; }

		/// <summary>The object the change is about.</summary>
		public abstract long ObjectID { get; }

		/// <summary>
		/// True when another pending change took the destination path, so this one cannot be
		/// committed as it is.
		/// </summary>
		public bool HasNamespaceConflict
		{
			get { return _bHasNamespaceConflict; }
			set { _bHasNamespaceConflict = value; }
		}

		public override string DisplayRepositoryPath
		{
			get { return DestReposPath; }
		}
	}
}
