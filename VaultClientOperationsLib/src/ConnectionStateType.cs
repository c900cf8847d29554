namespace VaultClientOperationsLib
{
	/// <summary>
	/// The state of a ClientInstance's connection to the server.
	/// </summary>
	public enum ConnectionStateType
	{
		NotInitialized		= 0,
		Disconnected		= 1,
		AttemptingConnect	= 2,
		Connected			= 3,
		LoggedIn			= 4,
		Error				= 5
	}
}
