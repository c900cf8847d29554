namespace Sln2Vault
{
	/// <summary>
	/// Starts the solution rebinder (VaultServiceAPILib.Program) as a command.
	/// </summary>
	class Sln2Vault
	{
		static void Main(string[] args)
		{
			VaultServiceAPILib.Program.Main(args);
		}
	}
}
