/*
 * Wraps SOAP calls to the server's login operations. Each method packs its arguments into an
 * object array and hands it, with the operation's name, to SoapHttpClientProtocol's Invoke or
 * BeginInvoke. It then unpacks the reply array: slot 0 holds the return value and later slots hold
 * the ref or out parameters in declaration order. Logout and GetPublicKey send the VaultAuthValue
 * field as a SOAP header; ValidateServiceVersions and Login send none. Login hands a token back
 * through strAuthToken. Every request, synchronous or asynchronous, is built through
 * GetWebRequest.
 */
namespace VaultClientNetLib.ClientService
{
	using System;
	using System.Web.Services;
	using System.ComponentModel;
	using System.Web.Services.Protocols;

	/// <remarks/>
	public class VaultAuth: System.Web.Services.Protocols.SoapHeader
	{
		/// <remarks/>
		public string Token;
	}
	
	/// <remarks/>
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="VaultServiceSoap", Namespace="http://www.dorlaren.com/schemas/vault")]
	public partial class VaultService : System.Web.Services.Protocols.SoapHttpClientProtocol 
	{
		
		/// <remarks/>
		public VaultAuth VaultAuthValue;

		/// <summary>The connection whose network settings the requests take (none: the defaults).</summary>
		internal VaultConnection Connection;

		/// <remarks/>
		protected override System.Net.WebRequest GetWebRequest(Uri uri)
		{
			// Both branches start from the base request for uri. With a Connection set, the
			// request goes out as NetworkRequest returns it, so that connection's network settings
			// apply to every call in this class.
			return (Connection != null) ? Connection.NetworkRequest(base.GetWebRequest(uri)) : base.GetWebRequest(uri);
		}
		
		/// <remarks/>
		public VaultService() 
		{
			// Requests go to this local address until a caller assigns another Url.
			this.Url = "http://localhost/VaultService/VaultService.asmx";
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/ValidateServiceVersions", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int[] ValidateServiceVersions(int[] clientSupportedVersions) 
		{
			string methodName = "ValidateServiceVersions";
			// Invoke finds the SOAP action and namespaces from this method's attribute by the name
			// given, so the string must match the method's own name exactly.
			object[] results = this.Invoke(methodName, new object[] {
					clientSupportedVersions});
			// Slot 0 holds the int array the server answers with; a null reply casts to null
			// rather than throwing.
			return ((int[])(results[0]));
		}
		
		/// <remarks/>
		public System.IAsyncResult BeginValidateServiceVersions(int[] clientSupportedVersions, System.AsyncCallback callback, object asyncState) 
		{
			string methodName = "ValidateServiceVersions";
			// The begin and end pair reuse the synchronous method's name, since BeginInvoke reads
			// the SOAP settings from that method's attributes; the answer arrives through
			// EndValidateServiceVersions.
			return this.BeginInvoke(methodName, new object[] {
					clientSupportedVersions}, callback, asyncState);
		}
		
		/// <remarks/>
		public int[] EndValidateServiceVersions(System.IAsyncResult asyncResult) 
		{
			object[] results = this.EndInvoke(asyncResult);
			return ((int[])(results[0]));
		}
		
		/// <remarks/>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/Login", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]

		public int Login(string strHostname, bool bUseFullFiles, string username, string strEncryptedPassword, string strRMKey, ref string strAuthToken)
		{
			string methodName = "Login";
			// The incoming strAuthToken is sent as an element as well, because a ref parameter
			// travels both ways.
			object[] results = this.Invoke(methodName, new object[] {
					strHostname,
					bUseFullFiles,
					username,
					strEncryptedPassword,
					strRMKey,
					strAuthToken});
			// Slot 1 is the token the reply carries; it replaces whatever the caller passed in,
			// whatever int slot 0 holds.
			strAuthToken = ((string)(results[1]));
			return ((int)(results[0]));
		}
		
		/// <remarks/>
		public System.IAsyncResult BeginLogin(string strHostname, bool bUseFullFiles, string username, string strEncryptedPassword, string strRMKey, string strAuthToken, System.AsyncCallback callback, object asyncState) 
		{
			string methodName = "Login";
			return this.BeginInvoke(methodName, new object[] {
					strHostname,
					bUseFullFiles,
					username,
					strEncryptedPassword,
					strRMKey,
					strAuthToken}, callback, asyncState);
		}
		
		/// <remarks/>
		public int EndLogin(System.IAsyncResult asyncResult, out string strAuthToken) 
		{
			object[] results = this.EndInvoke(asyncResult);
			// Same layout as Login: slot 1 for the token, slot 0 for the int result.
			strAuthToken = ((string)(results[1]));
			return ((int)(results[0]));
		}
		
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/Logout", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int Logout() 
		{
			// The argument array is empty; the only request data is the VaultAuthValue header
			// named in the attribute above.
			object[] results = this.Invoke("Logout", new object[0]);
			return ((int)(results[0]));
		}
		
		/// <remarks/>
		public System.IAsyncResult BeginLogout(System.AsyncCallback callback, object asyncState) 
		{
			return this.BeginInvoke("Logout", new object[0], callback, asyncState);
		}
		
		/// <remarks/>
		public int EndLogout(System.IAsyncResult asyncResult) 
		{
			object[] results = this.EndInvoke(asyncResult);
			return ((int)(results[0]));
		}
		
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetPublicKey", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetPublicKey([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] ref byte[] publicKey, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] ref byte[] exponent) 
		{
			string methodName = "GetPublicKey";
			// Both arrays travel as base64 elements, as the XmlElement attributes on the
			// parameters ask, and come back in slots 1 and 2.
			object[] results = this.Invoke(methodName, new object[] {
					publicKey,
					exponent});
			// The returned arrays replace the caller's, so a caller may pass null and still
			// receive both values.
			publicKey = ((byte[])(results[1]));
			exponent = ((byte[])(results[2]));
			return ((int)(results[0]));
		}
		
		/// <remarks/>
		public System.IAsyncResult BeginGetPublicKey(byte[] publicKey, byte[] exponent, System.AsyncCallback callback, object asyncState) 
		{
			string methodName = "GetPublicKey";
			return this.BeginInvoke(methodName, new object[] {
					publicKey,
					exponent}, callback, asyncState);
		}
		
		/// <remarks/>
		public int EndGetPublicKey(System.IAsyncResult asyncResult, out byte[] publicKey, out byte[] exponent) 
		{
			object[] results = this.EndInvoke(asyncResult);
			// The asynchronous end keeps the same order: slot 1 public key, slot 2 exponent, slot
			// 0 result.
			publicKey = ((byte[])(results[1]));
			exponent = ((byte[])(results[2]));
			return ((int)(results[0]));
		}
	}
}
