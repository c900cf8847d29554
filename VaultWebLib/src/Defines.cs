/*
 * Shared sentinel IDs, -1 for none and -2 for new, with repository 0 as the default, plus button
 * result codes whose upper-case names alias the same values.
 */
namespace VaultWebLib {
	public class Defines {
		public const int UID_None = -1;
		public const int UID_New = -2;
		public const int GID_None = -1;
		public const int GID_New = -2;
		public const int RepID_Default = 0;
		public const int RepID_None = -1;
		public const int RepID_New = -2;
		public const int PID_None = -1;
		public const int PID_New = -2;

		public enum FormButtonResult {
			OK = 1,
			Cancel = 2,
			Abort = 3,
			Retry = 4,
			Ignore = 5,
			Yes = 6,
			No = 7,
			Error = 8,
			// the names the find-in-files dialog reports its buttons by
			BUTTON_OK = OK,
			BUTTON_CANCEL = Cancel,
			BUTTON_ERROR = Error
		}
	}
}
