/*
 * ApplicationException subtype constructible with no arguments, a message, or a message plus inner
 * exception.
 */
using System;

namespace VaultServiceBase
{
	public class VaultTreeException : ApplicationException
	{
    public VaultTreeException()
    {
    }

    public VaultTreeException(string strMsg, Exception ex) : base(strMsg, ex)
    {
    }

    public VaultTreeException(string strMsg) : base(strMsg)
    {
    }

  }
}
