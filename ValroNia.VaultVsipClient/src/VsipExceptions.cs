/*
 * Exception types for specific client failures, each passing its message to VsipClientException.
 * NullArgumentException builds its message from the parameter name, so "path" gives "path is
 * null."
 */
using VaultClientOperationsLib;

namespace ValroNia.VaultVsipClient
{
	class NullArgumentException : VsipClientException
	{
		public NullArgumentException(string parameterName) : base(parameterName + " is null.")
		{ }
	}

    class ProjectWorkingFolderException : VsipClientException
    {
        public ProjectWorkingFolderException(string message)
            : base(message)
        { }
    }

    class NotConnectedToARepositoryException : VsipClientException
    {
        public NotConnectedToARepositoryException(string message)
            : base(message)
        { }
    }

    class ConnectedToTheWrongRepositoryException : VsipClientException
    {
        public ConnectedToTheWrongRepositoryException(string message)
            : base(message)
        { }
    }
}
