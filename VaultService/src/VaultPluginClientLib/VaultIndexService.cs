/*
 * Makes one SOAP 1.1 call by hand. ChangeRepositoryIndexState writes the envelope with XmlWriter
 * and posts it as UTF-8. It then finds the integer result in the reply with XPath and turns a
 * reply without one into a SoapException. The message namespace is read once from the service
 * class's WebService attribute, so that attribute must be present.
 */
namespace VaultPluginClientLib.VaultIndexService {
    using System;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Web.Services;
    using System.Xml;
    using System.Xml.Serialization;


    /// <summary>
    /// Client of the find-in-files plugin service (019's VaultIndexService.asmx). It speaks SOAP 1.1
    /// in the XML namespace that the service class itself declares, read from its WebService attribute.
    /// </summary>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class VaultIndexService : System.Web.Services.Protocols.HttpWebClientProtocol {

        private const string strSoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>The namespace of the service's messages and types.</summary>
        internal static readonly string strNamespace = ((WebServiceAttribute)Attribute.GetCustomAttribute(
            typeof(global::VaultIndexService.VaultIndexService), typeof(WebServiceAttribute))).Namespace;

        /// <remarks/>
        public VaultIndexService() {
            this.Url = "http://localhost/VaultIndexService/VaultIndexService.asmx";
        }

        /// <summary>
        /// Changes the find-in-files state of the given repositories; returns the service's status code.
        /// </summary>
        public int ChangeRepositoryIndexState(System.Guid guidSecurityToken, RepositoryIndexStateChange[] arItems) {
            StringBuilder sb = new StringBuilder();
            // The declaration is left out because a writer over a StringBuilder would declare
            // UTF-16, which would contradict the UTF-8 bytes actually sent.
            using (XmlWriter xw = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true })) {
                xw.WriteStartElement("soap", "Envelope", strSoapNamespace);
                xw.WriteStartElement("soap", "Body", strSoapNamespace);
                xw.WriteStartElement("ChangeRepositoryIndexState", strNamespace);
                xw.WriteElementString("guidSecurityToken", strNamespace, guidSecurityToken.ToString());
                XmlSerializerNamespaces xsn = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the service namespace makes the serializer write the
                // array in the default namespace rather than under a generated prefix.
                xsn.Add(string.Empty, strNamespace);
                // The root override names the array element arItems after the parameter, and it is
                // written inside the still-open method element.
                new XmlSerializer(typeof(RepositoryIndexStateChange[]), null, new Type[0], new XmlRootAttribute("arItems"), strNamespace)
                    .Serialize(xw, arItems, xsn);
                // These close the method element, Body and Envelope in reverse order; disposing
                // the writer flushes it, so sb is read only after the using block.
                xw.WriteEndElement();
                xw.WriteEndElement();
                xw.WriteEndElement();
            }

            HttpWebRequest req = (HttpWebRequest)GetWebRequest(new Uri(this.Url));
            req.Method = "POST";
            req.ContentType = "text/xml; charset=utf-8";
            req.Headers["SOAPAction"] = "\"" + strNamespace + "ChangeRepositoryIndexState\"";
            byte[] body = Encoding.UTF8.GetBytes(sb.ToString());
            using (Stream s = req.GetRequestStream()) {
                s.Write(body, 0, body.Length);
            }

            XmlDocument doc = new XmlDocument();
            try {
                using (WebResponse resp = req.GetResponse()) {
                    doc.Load(resp.GetResponseStream());
                }
            }
            catch (WebException we) {
                // With no HTTP response at all, the error is rethrown; an error status that
                // carries a body is parsed so its faultstring can be reported.
                if (we.Response == null)
                    throw;
                doc.Load(we.Response.GetResponseStream());
            }
            XmlNamespaceManager xnm = new XmlNamespaceManager(doc.NameTable);
            xnm.AddNamespace("soap", strSoapNamespace);
            xnm.AddNamespace("s", strNamespace);
            XmlNode result = doc.SelectSingleNode("//s:ChangeRepositoryIndexStateResult", xnm);
            if (result == null) {
                XmlNode fault = doc.SelectSingleNode("//soap:Fault/faultstring", xnm);
                throw new System.Web.Services.Protocols.SoapException(fault != null ? fault.InnerText : "No result from the index service.",
                    System.Web.Services.Protocols.SoapException.ServerFaultCode);
            }
            // Throws FormatException if the result text is not an integer.
            return XmlConvert.ToInt32(result.InnerText);
        }
    }
}
