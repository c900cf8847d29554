using System;

namespace VaultServiceBase
{
	/// <summary>
	/// A reference copy of the repository tree could not be made because the tree is inconsistent.
	/// </summary>
	public class VaultRefCopyException : ApplicationException
	{
		public VaultRefCopyException()
		{
		}

		public VaultRefCopyException(string strMsg) : base(strMsg)
		{
		}
	}
}
