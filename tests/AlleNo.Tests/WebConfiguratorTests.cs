/*
 * Writes a web.config with one appSettings key into a fresh temp folder, overwrites that key with
 * a value holding <, >, & and double quotes, and checks that the same string is read back; the
 * folder is deleted afterwards.
 */
using System;
using System.IO;
using AlleNo;
using Xunit;

namespace AlleNo.Tests
{
	/// <summary>
	/// WebConfigurator: appSettings values written to a web.config and read back.
	/// </summary>
	public class WebConfiguratorTests
	{
		[Fact]
		public void AValueWithMarkupCharactersIsReadBackAsGiven()
		{
			string strDir = Path.Combine(Path.GetTempPath(), "alleno-webcfg-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(strDir);
			try
			{
				File.WriteAllText(WebConfigurator.GetWebConfigFullPath(strDir), "<configuration><appSettings><add key=\"a\" value=\"1\"/></appSettings></configuration>");

				Assert.True(WebConfigurator.SetWebConfigSetting(null, strDir, "a", "<b> & \"c\""));

				Assert.Equal("<b> & \"c\"", WebConfigurator.GetWebConfigSetting(null, strDir, "a"));
			}
			finally
			{
				Directory.Delete(strDir, true);
			}
		}
	}
}
