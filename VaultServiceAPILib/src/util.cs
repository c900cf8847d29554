/*
 * Static helpers shared by the conversion code. They choose the package GUID, provider name and
 * persistence key for the current branding mode, recognise either persistence section in a
 * solution, and write log and error lines. When Program.s_modeBrander is Fortress, the Pro
 * constants are used; any other mode selects the Std ones.
 */
using System;
using System.Collections;
using VaultLib;

namespace VaultServiceAPILib
{
	internal class util 
	{
		private const string vaultPro_guidPackageString = "7BE9CE03-56BF-4682-9C06-78C68B134B30";
		private const string vaultPro_ProviderName = "DorlaRen Vault Visual Studio 2005 Client:{7BE9CE03-56BF-4682-9C06-78C68B134B30}";
		private const string vaultPro_PERSISTENCE_KEY = "VaultVsipSolution-v1";

		private const string vaultStd_guidPackageString = "1EA47954-8515-402d-82D9-B5C332120A8D";
		private const string vaultStd_ProviderName = "DorlaRen Vault Visual Studio 2005 Client:{1EA47954-8515-402d-82D9-B5C332120A8D}";
		private const string vaultStd_PERSISTENCE_KEY = "VaultVsipSolution-v2";

		public static string OutputFileSuffix = "";

		public static Brander Brander;

		/// <summary>
		/// Must be given a list before Err or slnprjinfo.LoadProjectFile runs, because both add to
		/// it without a null check.
		/// </summary>
		public static ArrayList Errors = null;

		public static string GuidPackageString()
		{
			if(Program.s_modeBrander != Brander.Mode.Fortress)
				return vaultStd_guidPackageString;
			return vaultPro_guidPackageString;
		}
		public static string ProviderName()
		{
			if(Program.s_modeBrander != Brander.Mode.Fortress)
				return vaultStd_ProviderName;
			return vaultPro_ProviderName;
		}
		public static string PersistenceKey()
		{
			if(Program.s_modeBrander != Brander.Mode.Fortress)
				return vaultStd_PERSISTENCE_KEY;
			return vaultPro_PERSISTENCE_KEY;
		}

		/// <summary>
		/// True when the solution line opens the section of either plugin, whichever -v or -f chose.
		/// </summary>
		public static bool IsPersistenceSection(string strLine)
		{
			return strLine.StartsWith("GlobalSection(" + vaultPro_PERSISTENCE_KEY + ")") || strLine.StartsWith("GlobalSection(" + vaultStd_PERSISTENCE_KEY + ")");
		}

		public static void Log(string msg)
		{
			string msg2 = string.Format("LOG: {0}", msg);
	        Console.WriteLine(msg2);
		}
		public static void Err(string msg)
		{
			string msg2 = string.Format("ERR: {0}", msg);
			// Errors store the "ERR: " prefixed text and also go to standard error, while Log
			// writes only to standard output.
			Errors.Add(msg2);
			Console.Error.WriteLine(msg2);
		}
	}
}
