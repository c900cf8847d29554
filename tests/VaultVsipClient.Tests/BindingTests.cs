using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell;
using ValroNia.VaultVsipClient;
using Xunit;

namespace VaultVsipClient.Tests
{
	public class BindingTests
	{
		[Fact]
		public void TheAuxPathWrittenIntoAProjectGivesItsRepositoryBack()
		{
			Guid guid = Guid.NewGuid();
			string aux = ControlledProject.FormatSccAuxPath(new Repository(guid, "http://127.0.0.1:8080/VaultService", 3));

			Repository rep = ControlledProject.ParseSccAuxPath(aux);

			Assert.Equal(guid, rep.Guid);
			Assert.Equal("http://127.0.0.1:8080/VaultService", rep.Server);
			Assert.Equal(3, rep.Id);
			Assert.Null(ControlledProject.ParseSccAuxPath("SAK"));
			Assert.Null(ControlledProject.ParseSccAuxPath("server|" + Guid.Empty + "|3"));
		}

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
			string key = "SourceControlProviders\\" + GuidList.guidPkg.ToString("B");
			string service = GuidList.guidPkg.ToString("B");

			bool bServiceProvided = false;
			foreach (RegistrationAttribute reg in typeof(ValroNia.VaultVsipClient.VaultVsipClient).GetCustomAttributes(typeof(RegistrationAttribute), true))
			{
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
			Assert.True(typeof(Microsoft.VisualStudio.Shell.Interop.IVsPersistSolutionProps).IsAssignableFrom(typeof(ValroNia.VaultVsipClient.VaultVsipClient)));
		}
	}
}
