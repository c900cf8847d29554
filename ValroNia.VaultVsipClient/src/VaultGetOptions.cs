/*
 * Holds the settings for one local get: write, file-time, merge and deletion options, an optional
 * overwrite prompt, and a list of repository path prefixes. The prompt is built from the merge
 * option current at that moment. Setting MergeOption later leaves an existing prompt unchanged
 * until SetPromptData is called again.
 */
using System.Collections.Generic;

using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultLib;
using Microsoft.VisualStudio.OLE.Interop;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Encapsulates default settings and options specified by the user
	/// for a local get request.
	/// </summary>
	internal sealed class VaultGetOptions
	{
		private MakeWritableType _writeOption;
		private SetFileTimeType _fileTimeOption;
		private MergeType _mergeOption;
		private PerformDeletionsType _peformDeletions;
		private GuiOverwritePrompt _promptData;
		private readonly List<string> _repositoryDeletionPathPrefixes = new List<string>();

		public VaultGetOptions( MakeWritableType writeOption, SetFileTimeType fileTimeOption,
				MergeType mergeOption, PerformDeletionsType performDeletions,
				GuiPromptForOverwriteCallback promptCallback )
		{
			this._writeOption = writeOption;
			this._fileTimeOption = fileTimeOption;
			this._mergeOption = mergeOption;
			this._peformDeletions = performDeletions;

			// A null callback leaves no prompt, so PromptOption reads false and PromptData returns
			// null.
			if( null != promptCallback )
			{
				this._promptData
					= new GuiOverwritePrompt( _mergeOption, promptCallback, VaultVsipClient.GetCurrentParentWindow() );
			}
		}

		public MakeWritableType WriteOption
		{
			get{ return _writeOption; }
			set{ _writeOption = value; }
		}

		public SetFileTimeType FileTimeOption
		{
			get{ return _fileTimeOption; }
			set{ _fileTimeOption = value; }
		}

		public MergeType MergeOption
		{
			get{ return _mergeOption; }
			set{ _mergeOption = value; }
		}

		public PerformDeletionsType PeformDeletions
		{
			get { return _peformDeletions; }
			set { _peformDeletions = value; }
		}

		public OverwritePrompt PromptData
		{
			get{ return _promptData; }
		}

		public bool PromptOption
		{
			get
			{
				return( null != _promptData );
			}
		}

		public List<string> RepositoryDeletionPathPrefixes
		{
			get { return this._repositoryDeletionPathPrefixes; }
		}

		/// <summary>
		/// Null clears the prompt. Otherwise a new prompt is built from the current merge option
		/// and parent window.
		/// </summary>
		public void SetPromptData( GuiPromptForOverwriteCallback promptCallback )
		{
			if( null == promptCallback )
			{
				_promptData = null;
			}
			else
			{
				_promptData = new GuiOverwritePrompt(
					_mergeOption, promptCallback, VaultVsipClient.GetCurrentParentWindow() );
			}
		}

		/// <summary>
		/// Returns false without adding when IsAncestorOf(existing, reposPath) holds for any stored
		/// prefix, and otherwise appends and returns true. Stored prefixes are never removed here,
		/// even ones the new path might cover.
		/// </summary>
		public bool AddRepositoryDeletionPathPrefix( string reposPath )
		{
			foreach( string existingPrefix in this._repositoryDeletionPathPrefixes )
			{
				if( RepositoryPath.IsAncestorOf( existingPrefix, reposPath ) )
				{
					return false;
				}
			}

			this._repositoryDeletionPathPrefixes.Add( reposPath );
			return true;
		}

	}// end class VaultGetOptions

}
