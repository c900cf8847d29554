/*
 * Proxy methods that add, fetch and delete a work item's attachments, one SOAP call each through
 * Invoke with the VaultAuthValue header. An attachment is addressed by the message id together
 * with the attachment id that AddAttachment returns. File contents travel both ways as a byte
 * array.
 */
namespace VaultClientNetLib.DragnetService
{
	/// <remarks>
	/// A work item's attachments from the client, with the SOAP actions of the work item service.
	/// </remarks>
	public partial class DragnetWebService
	{
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/AddAttachment", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int AddAttachment(int msgID, string fileName, string description, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] contents, out int attId)
		{
			// The XmlElement attribute serializes the byte array as base64 text in the XML
			// request, so a 300-byte file becomes 400 characters, about a third more.
			object[] results = this.Invoke("AddAttachment", new object[] {msgID, fileName, description, contents});
			// The new attachment id in element 1 is the value GetAttachment and DeleteAttachment
			// take as attId.
			attId = ((int)(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/GetAttachment", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetAttachment(int msgID, int attId, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] out byte[] contents)
		{
			object[] results = this.Invoke("GetAttachment", new object[] {msgID, attId});
			// contents comes back from element 1 as a byte array decoded from base64, so the whole
			// file is held in memory at once.
			contents = ((byte[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/DeleteAttachment", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int DeleteAttachment(int msgID, int attId, int itemid)
		{
			// Unlike the other two calls, this one also sends itemid, after msgID and attId.
			object[] results = this.Invoke("DeleteAttachment", new object[] {msgID, attId, itemid});
			return ((int)(results[0]));
		}
	}
}
