// Stand-in for the SourceSafe COM server's errors: the HRESULTs it raises (facility ITF, 0x8004xxxx).
using System.Runtime.InteropServices;

namespace SourceSafe
{
	/// <summary>
	/// The HRESULTs that the database raises, as COMExceptions like the COM server's.
	/// </summary>
	internal static class SsError
	{
		public const int NOT_FOUND = unchecked((int)0x8004D68F);
		public const int INVALID_VERSION = unchecked((int)0x8004D689);
		public const int ALREADY_EXISTS = unchecked((int)0x8004D694);
		public const int NOT_LOCKED = unchecked((int)0x8004D73C);
		public const int ALREADY_LOCKED = unchecked((int)0x8004D75A);
		public const int USER_NOT_FOUND = unchecked((int)0x8004D6C2);
		public const int INVALID_PASSWORD = unchecked((int)0x8004D6C9);
		public const int BAD_SRCSAFE_INI = unchecked((int)0x8004D822);
		public const int FILE_EXISTS = unchecked((int)0x8004D68E);
		public const int NOT_OPEN = unchecked((int)0x8004D6A0);

		/// <summary>
		/// The COMException for hr, with a message naming what it is about.
		/// </summary>
		public static COMException Raise(int hr, string strWhat)
		{
			return new COMException(strWhat, hr);
		}
	}
}
