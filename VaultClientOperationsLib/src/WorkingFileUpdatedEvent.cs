namespace VaultClientOperationsLib
{
	/// <summary>
	/// A working file was written on disk (by a get or an unshelve). RowNum is the row the
	/// IDE client gave the item, 0 if none.
	/// </summary>
	public class WorkingFileUpdatedEvent : BaseEvent
	{
		public string DiskFileName;
		public int RowNum;

		public WorkingFileUpdatedEvent( string strDiskFileName, int nRowNum )
		{
			DiskFileName = strDiskFileName;
			RowNum = nRowNum;
		}

		public WorkingFileUpdatedEvent( string strDiskFileName ) : this( strDiskFileName, 0 )
		{
		}
	}
}
