using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// The outcome of fetching one file: the file and the server's response for it
	/// (Response.Status 0 or 1590 when it was fetched).
	/// </summary>
	public class VaultGetResponse
	{
		public VaultClientFile File;
		public VaultResponseItem Response;

		public VaultGetResponse( VaultClientFile file, VaultResponseItem response )
		{
			File = file;
			Response = response;
		}
	}
}
