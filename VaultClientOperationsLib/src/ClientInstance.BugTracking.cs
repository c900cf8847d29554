using System;
using System.Collections.Generic;

using MantisLib;
using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Telling the work item tracker of the same server about a commit.
	/// </summary>
	public partial class ClientInstance
	{
		/// <summary>
		/// Sends cmd to the work item service: the work items it names get its comment with the
		/// change set (the committed items as the tree now has them, at cmd's revision); bug IDs
		/// get the comment when cmd.AddComment and are resolved when cmd.MarkFixed. Each item
		/// the service refuses is reported as a message. Returns true when every item was
		/// updated (or there was nothing to send).
		/// </summary>
		public bool UpdateBugTracking( UpdateBugURLCommand cmd )
		{
			if ( cmd == null )
			{
				return true;
			}
			MantisItemComment comment = new MantisItemComment();
			comment.Subject = string.Empty;
			comment.Content = cmd.Comment;
			comment.Posted = DateTime.Now;
			comment.UserLogin = _strUserLogin;
			comment.VaultChangeSet = ChangeSetOf( cmd );

			int[] arIDs;
			int[] arStatus;
			if ( cmd.WorkItems != null )
			{
				if ( cmd.WorkItems.Count == 0 )
				{
					return true;
				}
				arIDs = cmd.WorkItems.ConvertAll<int>( delegate( MantisItem mi ) { return mi.ID; } ).ToArray();
				arStatus = _connection.DragnetServiceInstance.AddCheckinComments( cmd.WorkItems.ToArray(), comment );
			}
			else
			{
				if ( cmd.BugIDs.Length == 0 || ( cmd.AddComment == false && cmd.MarkFixed == false ) )
				{
					return true;
				}
				arIDs = cmd.BugIDs;
				arStatus = _connection.DragnetServiceInstance.UpdateItemsFromSCC( cmd.BugIDs, cmd.AddComment ? comment : null, cmd.MarkFixed );
			}

			if ( arStatus == null )
			{
				EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Error, "The work item service refused the update of the work items." ) );
				return false;
			}
			bool bRet = true;
			for ( int i = 0; i < arIDs.Length; i++ )
			{
				if ( i >= arStatus.Length || arStatus[i] != 0 )
				{
					EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Error, "Work item " + arIDs[i].ToString() + " could not be updated"
						+ ( ( i < arStatus.Length ) ? " (status " + arStatus[i].ToString() + ")." : "." ) ) );
					bRet = false;
				}
			}
			return bRet;
		}

		/// <summary>
		/// The change set of cmd for the work item tracker: the active repository, the
		/// revision, and each committed item the tree holds, with its version.
		/// </summary>
		private VaultChangeSet ChangeSetOf( UpdateBugURLCommand cmd )
		{
			VaultChangeSet cs = new VaultChangeSet();
			cs.RepID = _nActiveRepositoryID;
			cs.TxID = cmd.Revision;
			List<VaultChangeSetItem> items = new List<VaultChangeSetItem>();
			foreach ( ChangeSetItem item in cmd.Items )
			{
				VaultClientTreeObject o = ( Repository != null && Repository.Root != null ) ? Repository.Root.FindTreeObjectRecursive( item.DisplayRepositoryPath ) : null;
				if ( o != null )
				{
					VaultChangeSetItem vcsi = new VaultChangeSetItem();
					vcsi.ID = o.ID;
					vcsi.Version = o.Version;
					vcsi.ObjVerID = o.ObjVerID;
					vcsi.FullPath = o.FullPath;
					items.Add( vcsi );
				}
			}
			cs.VaultChangeSetItems = items.ToArray();
			return cs;
		}
	}
}
