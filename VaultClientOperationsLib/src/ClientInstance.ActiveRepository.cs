using System;
using System.IO;

namespace VaultClientOperationsLib
{
	public partial class ClientInstance
	{
		private int _nCommitMode = 0;
		private int _nSelectionStateType = 0;
		private bool _bCheckOutNotRequired = false;

		/// <summary>
		/// Makes nRepID (named strRepName) the active repository for strUserLogin as the five
		/// argument form does, telling the listeners; bCheckOutNotRequired records that files may
		/// be edited without a check out (the repository's RequireCheckOut option turned off).
		/// </summary>
		public void SetActiveRepositoryID( int nRepID, string strUserLogin, string strUniqueRepID, string strRepName, bool bRefresh, bool bCheckOutNotRequired )
		{
			_bCheckOutNotRequired = bCheckOutNotRequired;
			SetActiveRepositoryID( nRepID, strUserLogin, strUniqueRepID, bRefresh, false );
			if ( Repository != null && string.IsNullOrEmpty( Repository.RepName ) )
			{
				Repository.RepName = strRepName;
			}
			_eventEngine.fireEvent( new ActiveRepositoryChangedEvent( strRepName ) );
		}

		/// <summary>
		/// Whether files may be edited without a check out in the active repository.
		/// </summary>
		public bool CheckOutNotRequired
		{
			get { return _bCheckOutNotRequired; }
		}

		/// <summary>
		/// Downloads the latest version of file into its working folder's state (not over the
		/// working file), so that its merge can then be resolved (WorkingFolder.CanResolveMergeStatus).
		/// </summary>
		public void RetrieveLatestVersionForDiffOrMerge( VaultClientFile file )
		{
			WorkingFolder wf = GetWorkingFolder( file );
			if ( wf == null )
			{
				throw new InvalidOperationException( file.FullPath + " has no working folder." );
			}
			Download( new VaultClientFile[] { file }, false, delegate( VaultClientFile f )
			{
				string strBaseline = wf.HasManagedFile( f ) ? wf.GetBaselineFilename( f.ID, wf.GetBaselineVersion( f ) ) : null;
				return ( strBaseline != null && File.Exists( strBaseline ) ) ? strBaseline : null;
			}, delegate( VaultClientFile f, string strFetched )
			{
				wf.SetMergePending( f, strFetched );
			} );
		}

		/// <summary>
		/// Whether a user's changes are committed as soon as made (0, the user interface's
		/// Automatic mode) or gathered in the pending change set (1, Manual).
		/// </summary>
		public int CommitMode
		{
			get { return _nCommitMode; }
			set { _nCommitMode = value; }
		}

		/// <summary>
		/// What the user interface has selected (its own selection kind as a number; 0 is nothing),
		/// so every part of the client reads the same selection.
		/// </summary>
		public int SelectionStateType
		{
			get { return _nSelectionStateType; }
			set { _nSelectionStateType = value; }
		}
	}
}
