using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Services.Protocols;

using VaultClientNetLib;
using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Checking files out and undoing check outs.
	/// </summary>
	public partial class ClientInstance
	{
		/// <summary>
		/// Checks out files with the lock nLockType (a VaultCheckOutTypes value). Each
		/// response, in the order of files, tells how it went; a file checked out is recorded
		/// in the check out list and its working copy (if any) made writable, a file refused is
		/// told in the messages. A refusal of the whole request throws CheckOutFailedException.
		/// </summary>
		public VaultResponseItem[] CheckOut( VaultClientFile[] files, byte nLockType, string strComment )
		{
			VaultRequestCheckOut[] requests = new VaultRequestCheckOut[files.Length];
			for ( int i = 0; i < files.Length; i++ )
			{
				WorkingFolder wf = GetWorkingFolder( files[i] );
				requests[i] = new VaultRequestCheckOut();
				requests[i].ItemPath = files[i].FullPath;
				requests[i].CheckOutType = nLockType;
				requests[i].TargetObjVerID = ( wf != null && wf.HasManagedFile( files[i] ) ) ? wf.GetBaselineVersion( files[i] ) : files[i].ObjVerID;
				requests[i].LocalPath = ( wf != null ) ? wf.GetWorkingFilename( files[i] ) : string.Empty;
				requests[i].Hostname = VaultConnection.MachineID;
				requests[i].Comment = ( strComment != null ) ? strComment : string.Empty;
				requests[i].MiscInfo = string.Empty;
			}
			try
			{
				_connection.CheckOutFiles( _nActiveRepositoryID, ref requests );
			}
			catch ( SoapException e )
			{
				throw new CheckOutFailedException( e.Message, VaultConnection.GetSoapExceptionStatusCodeInt( e ) );
			}
			VaultResponseItem[] ret = new VaultResponseItem[files.Length];
			for ( int i = 0; i < files.Length; i++ )
			{
				ret[i] = ( requests[i] != null && requests[i].Response != null ) ? requests[i].Response : new VaultResponseItem( -1 );
				if ( ret[i].Status == 0 || ret[i].Status == STATUS_READY_FOR_DOWNLOAD )
				{
					SetMyCheckOut( files[i], nLockType, requests[i].LocalPath, true );
					WorkingFolder wf = GetWorkingFolder( files[i] );
					if ( wf != null )
					{
						wf.MakeWritable( files[i], MakeWritableType.Off );
					}
				}
				else
				{
					EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Error, files[i].FullPath + " could not be checked out: " + VaultConnection.GetSoapExceptionMessage( ret[i].Status ) ) );
				}
			}
			_treeCache.Save();
			return ret;
		}

		/// <summary>Checks out one file (see the overload for files).</summary>
		public VaultResponseItem[] CheckOut( VaultClientFile file, byte nLockType, string strComment )
		{
			return CheckOut( new VaultClientFile[] { file }, nLockType, strComment );
		}

		/// <summary>
		/// Checks out a folder's files (with bRecursive all below it, not the cloaked ones);
		/// files gets them, in the order of the responses.
		/// </summary>
		public VaultResponseItem[] CheckOut( VaultClientFolder folder, bool bRecursive, byte nLockType, string strComment, out VaultClientFileColl files )
		{
			files = new VaultClientFileColl();
			files.AddRange( FilesOf( folder, bRecursive ) );
			return CheckOut( (VaultClientFile[])files.ToArray( typeof( VaultClientFile ) ), nLockType, strComment );
		}

		/// <summary>
		/// Adds (bAdd) or removes this user's check out of file on this machine in the check out list.
		/// </summary>
		private void SetMyCheckOut( VaultClientFile file, byte nLockType, string strLocalPath, bool bAdd )
		{
			VaultClientCheckOutItem item = _treeCache.CheckOuts.FindByID( file.ID );
			List<VaultClientCheckOutUser> users = new List<VaultClientCheckOutUser>( ( item != null ) ? item.CheckOutUsers : new VaultClientCheckOutUser[0] );
			users.RemoveAll( delegate( VaultClientCheckOutUser u )
			{
				return string.Compare( u.Name, _strUserLogin, StringComparison.OrdinalIgnoreCase ) == 0
					&& string.Compare( u.Hostname, Environment.MachineName, StringComparison.OrdinalIgnoreCase ) == 0;
			} );
			if ( bAdd )
			{
				users.Add( new VaultClientCheckOutUser( _strUserLogin, Environment.MachineName, strLocalPath, file.FullPath, nLockType ) );
			}
			_treeCache.CheckOuts.Set( new VaultClientCheckOutItem( file.ID, users.ToArray() ) );
		}

		/// <summary>
		/// Undoes this user's check outs of files on this machine (their Modified, Unmodified and
		/// CheckedOutMissing items leave the pending change set), then treats each working
		/// copy as localCopy says: Leave or Edit keep it (Leave makes it read-only again unless
		/// files are fetched writable), Replace puts the baseline back (ReplaceAndTouch with the
		/// current time), Delete removes it, Latest gets the current version over it. A check
		/// out the server refuses to undo is told in the messages. Returns true when the server
		/// undid every check out.
		/// </summary>
		public bool UndoCheckOut( VaultClientFile[] files, LocalCopyType localCopy )
		{
			VaultRequestUndoCheckOut[] requests = new VaultRequestUndoCheckOut[files.Length];
			for ( int i = 0; i < files.Length; i++ )
			{
				requests[i] = new VaultRequestUndoCheckOut();
				requests[i].ItemPath = files[i].FullPath;
				requests[i].ID = files[i].ID;
				requests[i].Hostname = VaultConnection.MachineID;
			}
			_connection.UndoCheckOut( _nActiveRepositoryID, ref requests );
			VaultResponseItem[] ret = new VaultResponseItem[files.Length];
			List<VaultClientFile> latest = new List<VaultClientFile>();
			for ( int i = 0; i < files.Length; i++ )
			{
				ret[i] = ( requests[i] != null && requests[i].Response != null ) ? requests[i].Response : new VaultResponseItem( -1 );
				if ( ret[i].Status != 0 )
				{
					EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Error, "The check out of " + files[i].FullPath + " could not be undone: " + VaultConnection.GetSoapExceptionMessage( ret[i].Status ) ) );
					continue;
				}
				SetMyCheckOut( files[i], 0, null, false );
				for ( int j = PendingItems.Count - 1; j >= 0; j-- )
				{
					ChangeSetItem p = PendingItems[j];
					if ( ( p is ChangeSetItem_Modified || p is ChangeSetItem_Unmodified || p is ChangeSetItem_CheckedOutMissing ) && SamePath( p.DisplayRepositoryPath, files[i].FullPath ) )
					{
						PendingItems.RemoveAt( j );
					}
				}
				WorkingFolder wf = GetWorkingFolder( files[i] );
				if ( wf == null )
				{
					continue;
				}
				string strDisk = wf.GetWorkingFilename( files[i] );
				string strBaseline = wf.GetBaselineFilename( files[i].ID, wf.GetBaselineVersion( files[i] ) );
				switch ( localCopy )
				{
					case LocalCopyType.Replace:
					case LocalCopyType.ReplaceAndTouch:
						if ( File.Exists( strBaseline ) )
						{
							if ( File.Exists( strDisk ) )
							{
								File.SetAttributes( strDisk, FileAttributes.Normal );
							}
							File.Copy( strBaseline, strDisk, true );
							if ( localCopy == LocalCopyType.ReplaceAndTouch )
							{
								File.SetLastWriteTime( strDisk, DateTime.Now );
							}
							VaultClientFile baseVersion = new VaultClientFile( files[i] );
							baseVersion.ObjVerID = wf.GetBaselineVersion( files[i] );
							baseVersion.Version = wf.GetDisplayVersion( files[i] );
							wf.SetBaseline( baseVersion );
						}
						else
						{
							latest.Add( files[i] );
						}
						break;
					case LocalCopyType.Delete:
						if ( File.Exists( strDisk ) )
						{
							File.SetAttributes( strDisk, FileAttributes.Normal );
							File.Delete( strDisk );
						}
						wf.RemoveBaseline( files[i] );
						break;
					case LocalCopyType.Latest:
						latest.Add( files[i] );
						break;
				}
				if ( localCopy != LocalCopyType.Edit )
				{
					wf.MakeWritable( files[i], _wfOptions.MakeWritable );
				}
			}
			_treeCache.Save();
			NotifyChangeSetItemsChanged();
			if ( latest.Count > 0 )
			{
				Get( latest.ToArray(), true, _wfOptions.MakeWritable, (SetFileTimeType)_wfOptions.FileTime, MergeType.OverWrite, null );
			}
			return Array.TrueForAll( ret, delegate( VaultResponseItem r ) { return r.Status == 0; } );
		}
	}
}
