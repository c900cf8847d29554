/*
 * Checks the server certificate validation callback that ServicePointManager holds once a
 * GUIClientInstance is set up. For a certificate with chain errors it shows a
 * FormCertificatePrompt and returns what the user chose. A WinForms timer ticks on the test thread
 * while each prompt runs modally: it records the prompt's control texts, ticks the radio button
 * named by strChoice if there is one, and closes the prompt with OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using VaultClientNetLib;
using VaultClientPresentationLib;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	public class CertificatePromptTests
	{
		// a self-signed certificate (openssl req -x509 -newkey rsa:1024 -subj "/CN=self-signed test server" -outform DER)
		const string SELF_SIGNED = "MIICIjCCAYugAwIBAgIUWAZOZjMJ8SfrAFjXUwEDixK5KEwwDQYJKoZIhvcNAQELBQAwIjEgMB4GA1UEAwwXc2VsZi1zaWduZWQgdGVzdCBzZXJ2ZXIwIBcNMjYxMjE1MDk0NDUxWhgPMjEyNjExMjEwOTQ0NTFaMCIxIDAeBgNVBAMMF3NlbGYtc2lnbmVkIHRlc3Qgc2VydmVyMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCb53V+iOw8guMl4DKz+odwmZpTIjamr5PIyl+nYrP6wRxTFCq1L4OXO8VlFODbg/3gWBjjcHj716RhglB0gIm4JH4oaemX9vIvhEM9wbaEvfaRr8PnNeoJOaS6KjgKSStqWj6n/NZhDTYWhGddZa4lEIclXpDY8Q/4iTSKheHsWQIDAQABo1MwUTAdBgNVHQ4EFgQUY9THBI/hFqaEPKeqhsIVyR3S7XQwHwYDVR0jBBgwFoAUY9THBI/hFqaEPKeqhsIVyR3S7XQwDwYDVR0TAQH/BAUwAwEB/zANBgkqhkiG9w0BAQsFAAOBgQBqw+Zxqw/UAAKybvwMzynXKtj2wEemzlvvRakAjYCY1F/S0vd2RR93rHuG5p/VySeOSnRL/KSGQ+WZ06hKTCyPJqQi53EOpQ2ZSVUC0MwX7DB/WVsu8XgdQQHKxH8imcxyH2781tvRPl4o+T375caEtHAzrVdTQQ6wZSl6gwso6w==";

		[Fact]
		public void AnUntrustedServerCertificateIsAskedAboutUntilAcceptedForTheSession()
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init(null, VaultConnection.AccessLevelType.Normal);
			X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(SELF_SIGNED));
			X509Chain chain = new X509Chain();
			chain.Build(cert);
			WebRequest request = WebRequest.Create("https://127.0.0.1:8315/VaultService/VaultService.asmx");
			List<string> shown = new List<string>();
			string strChoice = null;
			Timer timer = new Timer();
			timer.Interval = 200;
			// Runs inside each prompt's modal message loop. While strChoice is still null, the
			// prompt is confirmed with whatever option it opens with.
			timer.Tick += (s, e) => { foreach (FormCertificatePrompt f in Application.OpenForms.OfType<FormCertificatePrompt>().ToList()) { shown.Add(string.Join("|", f.Controls.Cast<Control>().Select(c => c.Text))); if (strChoice != null) f.Controls.OfType<RadioButton>().Single(r => r.Name == strChoice).Checked = true; f.DialogResult = DialogResult.OK; } };
			timer.Start();
			RemoteCertificateValidationCallback check = ServicePointManager.ServerCertificateValidationCallback;
			// confirmed with the choice it opens with: rejected
			Assert.False(check(request, cert, chain, SslPolicyErrors.RemoteCertificateChainErrors));
			strChoice = "radioReject";
			Assert.False(check(request, cert, chain, SslPolicyErrors.RemoteCertificateChainErrors));
			strChoice = "radioAcceptOnce";
			// Accept once answers true and is remembered for the session. The next call therefore
			// answers without a prompt, which the count of three shown prompts confirms.
			Assert.True(check(request, cert, chain, SslPolicyErrors.RemoteCertificateChainErrors));
			// accepted for this session: not asked again
			Assert.True(check(request, cert, chain, SslPolicyErrors.RemoteCertificateChainErrors));
			timer.Stop();
			Assert.Equal(3, shown.Count);
			// The first prompt's texts name the trust problem, the certificate's subject and the
			// address of the request.
			Assert.Contains("issued by an authority that is not trusted", shown[0]);
			Assert.Contains("CN=self-signed test server", shown[0]);
			Assert.Contains("https://127.0.0.1:8315/VaultService/VaultService.asmx", shown[0]);
		}
	}
}
