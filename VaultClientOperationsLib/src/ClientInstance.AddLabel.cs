using System;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Applying a label to an item of the active repository.
	/// </summary>
	public partial class ClientInstance
	{
		/// <summary>
		/// Applies the label strLabel (with strComment, which may be empty) to the version
		/// nObjVerID of the item strItemPath; a label on a folder covers the items below it.
		/// Returns the new label's ID. A refusal throws a VaultClientException; when the server
		/// names the item that already has a label of that name, the message says where it is.
		/// </summary>
		public long AddLabel( string strItemPath, long nObjVerID, string strLabel, string strComment )
		{
			VaultLabelItem label = new VaultLabelItem();
			label.Label = strLabel;
			label.ItemPath = strItemPath;
			label.ObjVerID = nObjVerID;
			label.Comment = ( strComment != null ) ? strComment : string.Empty;
			label.Recursive = true;
			int nStatus = _connection.Service.AddLabel( _nActiveRepositoryID, ref label );
			if ( nStatus != 0 && label != null && label.LabelResult != null && label.LabelResult.OtherObjName != null )
			{
				throw new VaultClientException( string.Format( "AddLabel: the label {0} already exists on {1}.", strLabel, label.LabelResult.OtherObjName ), nStatus );
			}
			CheckStatus( nStatus, "AddLabel" );
			return ( label != null && label.LabelResult != null ) ? label.LabelResult.LabelID : 0;
		}
	}
}
