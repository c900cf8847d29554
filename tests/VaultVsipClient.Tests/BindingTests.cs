/*
 * Exercises the package's solution persistence and its registry registration. The first test
 * drives QuerySaveSolutionProps, SaveSolutionProps and ReadSolutionProps against a
 * dictionary-backed property bag. It checks the dirty state and that a saved binding rebuilds
 * ControlledSolution when the solution is read back. The other two tests run the package's
 * registration attributes against a context that records every value written, keyed by key path
 * and value name.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using ValroNia.VaultVsipClient;
using Xunit;

namespace VaultVsipClient.Tests
{
	public class BindingTests
	{
		/// <summary>The solution file as the shell keeps it: the package's section, written into and read from a property bag.</summary>
		private class SolutionFile : IVsSolutionPersistence, IPropertyBag
		{
			/// <summary>
			/// Holds every property the package writes, by name; ReadSolutionProps later reads the
			/// same entries back.
			/// </summary>
			public readonly Dictionary<string, object> Props = new Dictionary<string, object>();

			/// <summary>
			/// Routes the save back into the package's WriteSolutionProps with this object as the
			/// bag, so the written values land in Props.
			/// </summary>
			public int SavePackageSolutionProps(int fPreLoad, IVsHierarchy pHierarchy, IVsPersistSolutionProps pPSP, string pszKey) { return pPSP.WriteSolutionProps(pHierarchy, pszKey, this); }
			/// <summary>
			/// User options are not exercised here; both calls just report success.
			/// </summary>
			public int SavePackageUserOpts(IVsPersistSolutionOpts pPSO, string pszKey) { return 0; }
			public int LoadPackageUserOpts(IVsPersistSolutionOpts pPSO, string pszKey) { return 0; }
			/// <summary>
			/// A missing name leaves pVar null, because TryGetValue outputs the default value.
			/// </summary>
			public void Read(string pszPropName, out object pVar, IErrorLog pErrorLog, uint VARTYPE, object pUnkObj) { Props.TryGetValue(pszPropName, out pVar); }
			public void Write(string pszPropName, ref object pVar) { Props[pszPropName] = pVar; }
		}

		[Fact]
		public void TheSolutionsBindingIsSavedInTheSolutionFileAndReadBackWhenItOpens()
		{
			ValroNia.VaultVsipClient.VaultVsipClient pkg = new ValroNia.VaultVsipClient.VaultVsipClient();
			// The solution's working folder tree is built from the shell's projects, which aren't here (the SDK's
			// ThreadHelper needs WPF, which Mono lacks): the package is given an empty one.
			typeof(ValroNia.VaultVsipClient.VaultVsipClient).GetField("_slnWorkingFolderTree", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(pkg, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(WorkingFolderTree)));
			// The reload must reproduce this repository's Guid, Server and Id.
			Repository rep = new Repository(Guid.NewGuid(), "http://127.0.0.1:8080/VaultService", 3);
			// A one-element array that the package fills with its save answer on each query.
			VSQUERYSAVESLNPROPS[] save = new VSQUERYSAVESLNPROPS[1];
			SolutionFile sln = new SolutionFile();
			try
			{
				// No solution is bound yet, so the package reports that there is nothing to save.
				pkg.QuerySaveSolutionProps(null, save);
				Assert.Equal(VSQUERYSAVESLNPROPS.QSP_HasNoProps, save[0]);

				// A solution just bound: its binding is dirty until saved.
				ControlledSolution.Create(rep);
				// The dirty flag is set directly, in the state a new binding would leave it.
				pkg.SolutionSccDirty = true;
				pkg.QuerySaveSolutionProps(null, save);
				Assert.Equal(VSQUERYSAVESLNPROPS.QSP_HasDirtyProps, save[0]);
				Assert.Equal(0, pkg.SaveSolutionProps(null, sln));
				pkg.QuerySaveSolutionProps(null, save);
				// Saving clears the dirty flag, so the props remain but are no longer dirty.
				Assert.Equal(VSQUERYSAVESLNPROPS.QSP_HasNoDirtyProps, save[0]);

				// The solution is opened again: its section binds it to the same repository.
				ControlledSolution.Destroy();
				// Destroy dropped the binding, so only the values stored in sln can rebuild
				// ControlledSolution.Instance here.
				Assert.Equal(0, pkg.ReadSolutionProps(null, null, null, ValroNia.VaultVsipClient.VaultVsipClient.SolutionPropsKey, 1, sln));
				Assert.Equal(rep.Guid, ControlledSolution.Instance.Repository.Guid);
				Assert.Equal(rep.Server, ControlledSolution.Instance.Repository.Server);
				Assert.Equal(rep.Id, ControlledSolution.Instance.Repository.Id);
			}
			finally
			{
				// ControlledSolution is static, so it is torn down even when an assert fails, and
				// other tests don't see this binding.
				ControlledSolution.Destroy();
			}
		}

		/// <summary>
		/// Records registry writes in memory. The removal methods do nothing because only
		/// registration is tested.
		/// </summary>
		private class Context : RegistrationAttribute.RegistrationContext
		{
			public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
			private readonly System.IO.StringWriter _log = new System.IO.StringWriter();

			private class RecordingKey : RegistrationAttribute.Key
			{
				private readonly Context _ctx; private readonly string _path;
				public RecordingKey(Context ctx, string path) { _ctx = ctx; _path = path; }
				public override void Close() { }
				public override RegistrationAttribute.Key CreateSubkey(string name) { return new RecordingKey(_ctx, _path + "\\" + name); }
				/// <summary>
				/// Values are keyed "path@name". A key's default value has an empty name, so it
				/// appears as "path@".
				/// </summary>
				public override void SetValue(string valueName, object value) { _ctx.Values[_path + "@" + valueName] = value; }
			}

			public override string ComponentPath { get { return ""; } }
			public override Type ComponentType { get { return typeof(ValroNia.VaultVsipClient.VaultVsipClient); } }
			public override string InprocServerPath { get { return ""; } }
			public override System.IO.TextWriter Log { get { return _log; } }
			public override RegistrationMethod RegistrationMethod { get { return RegistrationMethod.Default; } }
			public override string RootFolder { get { return ""; } }
			public override string CodeBase { get { return ""; } }
			public override RegistrationAttribute.Key CreateKey(string name) { return new RecordingKey(this, name); }
			public override string EscapePath(string str) { return str; }
			public override void RemoveKey(string name) { }
			public override void RemoveKeyIfEmpty(string name) { }
			public override void RemoveValue(string keyname, string valuename) { }
		}

		[Fact]
		public void ThePackageRegistersItselfAsASourceControlProviderWithItsService()
		{
			Context ctx = new Context();
			// Format "B" gives the braced GUID form that the registration writes.
			string key = "SourceControlProviders\\" + GuidList.guidPkg.ToString("B");
			string service = GuidList.guidPkg.ToString("B");

			bool bServiceProvided = false;
			foreach (RegistrationAttribute reg in typeof(ValroNia.VaultVsipClient.VaultVsipClient).GetCustomAttributes(typeof(RegistrationAttribute), true))
			{
				// Only the source control registration is run; the service attribute is only
				// checked for the package's own GUID.
				if (reg is SourceControlRegistration)
					reg.Register(ctx);
				// The provider's Service value is what the shell asks the package for.
				else if (reg is ProvideServiceAttribute && ((ProvideServiceAttribute)reg).Service.GUID == GuidList.guidPkg)
					bServiceProvided = true;
			}

			Assert.Equal(service, ctx.Values[key + "@Service"]);
			Assert.Equal("Vault", ctx.Values[key + "\\Name@"]);
			Assert.Equal(GuidList.guidPkg.ToString("B"), ctx.Values[key + "\\Name@Package"]);
			Assert.True(bServiceProvided);
		}

		[Fact]
		public void ThePackageRegistersItselfAsTheKeeperOfTheSolutionsBinding()
		{
			Context ctx = new Context();
			foreach (ProvideSolutionProps reg in typeof(ValroNia.VaultVsipClient.VaultVsipClient).GetCustomAttributes(typeof(ProvideSolutionProps), true))
				reg.Register(ctx);

			// The shell hands the solution file's section of this name to the package it names.
			Assert.Equal(GuidList.guidPkg.ToString("B"), ctx.Values["SolutionPersistence\\" + ValroNia.VaultVsipClient.VaultVsipClient.SolutionPropsKey + "@"]);
			// The shell can hand the named section only to a package that implements
			// IVsPersistSolutionProps.
			Assert.True(typeof(Microsoft.VisualStudio.Shell.Interop.IVsPersistSolutionProps).IsAssignableFrom(typeof(ValroNia.VaultVsipClient.VaultVsipClient)));
		}
	}
}
