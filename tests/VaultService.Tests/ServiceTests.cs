/*
 * Uses reflection to check the shape of the VaultService web service: one WebService attribute
 * with a fixed namespace, a fixed number of uniquely named web methods, and which of them require
 * the _authHdr SOAP header. It also formats the SQL XML templates from the service's string
 * resources with numbered arguments. It wraps each result in the root templates and parses it.
 * Finally it checks the case of the password resource key and an encryption round trip.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using Xunit;

namespace VaultService.Tests
{
	/// <summary>The web service built from its nine pieces, and the XML templates its calls send to the procedures.</summary>
	public class ServiceTests
	{
		/// <summary>
		/// DeclaredOnly limits the list to methods the service type itself declares; inherited
		/// public methods with the attribute are not counted.
		/// </summary>
		private static MethodInfo[] WebMethods(Type t)
		{
			return t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
				.Where(m => m.GetCustomAttributes(typeof(WebMethodAttribute), false).Length > 0).ToArray();
		}

		[Fact]
		public void OneServiceOneNamespaceAndEveryMethodOnce()
		{
			Type t = typeof(global::VaultService.VaultService);
			WebServiceAttribute[] attrs = (WebServiceAttribute[])t.GetCustomAttributes(typeof(WebServiceAttribute), false);
			Assert.Single(attrs);
			Assert.Equal("http://www.dorlaren.com/schemas/vault", attrs[0].Namespace);
			MethodInfo[] methods = WebMethods(t);
			Assert.Equal(95, methods.Length);
			// A repeated name, such as an overload, makes the distinct count fall below the total
			// and fails the test.
			Assert.Equal(methods.Length, methods.Select(m => m.Name).Distinct().Count());
		}

		[Fact]
		public void TransactionAndDownloadCallsNeedTheSessionHeader()
		{
			// Collects the web methods that have no SoapHeader attribute for _authHdr, which
			// callers can reach without a session token.
			string[] arFree = WebMethods(typeof(global::VaultService.VaultService))
				.Where(m => !m.GetCustomAttributes(typeof(SoapHeaderAttribute), false).Cast<SoapHeaderAttribute>()
					.Any(h => h.MemberName == "_authHdr"))
				.Select(m => m.Name).OrderBy(s => s).ToArray();
			Assert.DoesNotContain("BeginTx", arFree);
			Assert.DoesNotContain("EndTx", arFree);
			Assert.DoesNotContain("BeginDownloadFiles", arFree);
			// Login is among the header-free methods, while the transaction and download calls are
			// not.
			Assert.Contains("Login", arFree);
		}

		[Theory]
		[InlineData("SqlXmlBubbleFolders", 2)]
		[InlineData("SqlXmlSaveFoldersEntryDeltas", 6)]
		[InlineData("SqlXmlTreeRevisionFolderDeltas", 11)]
		[InlineData("SqlXmlCreateHistoryItems", 6)]
		[InlineData("SqlXmlLockItems", 9)]
		[InlineData("SqlXmlUnlockItems", 6)]
		[InlineData("SqlXmlShelve", 12)]
		[InlineData("SqlXmlCheckLabelFiles", 7)]
		[InlineData("SqlXmlConvertLabelPaths", 2)]
		[InlineData("SqlXmlLabelPromotion", 10)]
		[InlineData("SqlXmlFindVersionsByCRCs", 2)]
		public void XmlTemplatesTakeTheirCallersArgumentsAndParse(string strKey, int nArgs)
		{
			string strFmt = VaultServiceSystem.GetVaultResourceString(strKey);
			// Arguments are the numbers 1 to n, so each placeholder's value shows which argument
			// it took; with six arguments, {5} becomes "6".
			object[] arArgs = Enumerable.Range(1, nArgs).Select(i => (object)i).ToArray();
			string strXml = VaultServiceSystem.GetVaultResourceString("SqlXmlOpenRoot") + string.Format(strFmt, arArgs)
				+ VaultServiceSystem.GetVaultResourceString("SqlXmlCloseRoot");
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(strXml);
			XmlElement item = (XmlElement)doc.DocumentElement.FirstChild;
			// One attribute per argument, with the last holding n, catches templates that skip,
			// repeat or misplace a placeholder; malformed XML already fails at LoadXml.
			Assert.Equal(nArgs, item.Attributes.Count);
			Assert.Equal(nArgs.ToString(), item.Attributes[nArgs - 1].Value);
		}

		[Fact]
		public void ConnectionPasswordKeyIsLowerCase()
		{
			string strKey = VaultServiceSystem.GetVaultResourceString("ConnectPwd");
			// The key read from resources must already be entirely lower case.
			Assert.Equal(strKey.ToLower(), strKey);
			// EncryptVaultString and VaultServiceCrypt.Decrypt must agree, so text the service
			// encrypts can be read back.
			Assert.Equal("x", new VaultLib.VaultServiceCrypt().Decrypt(VaultServiceSystem.EncryptVaultString("x")));
		}
	}
}
