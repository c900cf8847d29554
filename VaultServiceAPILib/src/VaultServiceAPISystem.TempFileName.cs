using System;

namespace VaultServiceAPILib
{
	public partial class VaultServiceAPISystem
	{
		/// <summary>
		/// A full path + file name of a new file in the working folder, with the server's default
		/// extension.
		/// </summary>
		/// <returns>A Fully qualified path+file name.</returns>
		public static string GetTempFileName()
		{
			return GetTempFileName(null, null);
		}
	}
}
