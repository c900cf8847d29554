/*
 * Fetches the change in a repository's structure between two revisions with one SOAP call through
 * Invoke.
 */
namespace VaultClientNetLib.ClientService
{
	using VaultLib;

	/// <remarks>The calls the plugin services make with the installation's security token instead of a session.</remarks>
	public partial class VaultService
	{
		/// <remarks/>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetRepositoryStructureDelta", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetRepositoryStructureDelta(System.Guid guidSecurityToken, int nRepID, long nBaseRevision, long nTargetRevision, out VaultRepositoryDelta rd)
		{
			// No VaultAuthValue header is attached here; the guid token is sent as the first
			// parameter instead, followed by the repository id and the base and target revisions,
			// and element 1 of the reply is the delta.
			object[] results = this.Invoke("GetRepositoryStructureDelta", new object[] {guidSecurityToken, nRepID, nBaseRevision, nTargetRevision});
			rd = ((VaultRepositoryDelta)(results[1]));
			return ((int)(results[0]));
		}
	}
}
