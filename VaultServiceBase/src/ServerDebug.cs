/*
 * ServerDebug.Assert has an empty body, so calling it does nothing.
 */
namespace VaultServiceBase
{
	public class ServerDebug
	{
		public static void Assert(bool condition, string message)
		{
		}

	} //class
}
