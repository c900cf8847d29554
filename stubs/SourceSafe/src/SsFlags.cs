// Stand-in for the SourceSafe type library's VSSFlags and VSSItemType constants that the database reads.
namespace SourceSafe
{
	/// <summary>
	/// The flag bits and item types the stand-in database honours.
	/// </summary>
	internal static class SsFlags
	{
		public const int VSSFLAG_USERRONO = 1;
		public const int VSSFLAG_REPREPLACE = 128;
		public const int VSSFLAG_BINBINARY = 0x40000;
		public const int VSSITEMTYPE_PROJECT = 0;
		public const int VSSITEMTYPE_FILE = 1;
		public const int VSSFILE_NOTCHECKEDOUT = 0;
		public const int VSSFILE_CHECKEDOUT = 1;
		public const int VSSFILE_CHECKEDOUT_ME = 2;
	}
}
