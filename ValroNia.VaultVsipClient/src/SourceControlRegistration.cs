using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Microsoft.Win32;
using Microsoft.VisualStudio.Shell;

// Same as stock package except the registration regkey "Name"  has an
// additional "Package" value that identifies the package that contains the SCC UI.

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Registration attribute for calling the VSPackage provider registration automatically
	/// </summary>
	[AttributeUsage( AttributeTargets.Class, AllowMultiple = true, Inherited = true )]  
	public sealed class SourceControlRegistration : RegistrationAttribute
	{
		private string _regName;
		private string _uiName;

		public SourceControlRegistration( string regName, string uiName )
		{
			_regName = regName;
			_uiName = uiName;
		}

		public string RegName
		{
			get { return _regName; }
		}

		public Guid RegGuid
		{
			get { return GuidList.guidPkg; }
		}

		public string UIName
		{
			get { return _uiName; }
		}

		public Guid UINamePkg
		{
			get { return GuidList.guidPkg; }
		}

		public Guid SccProviderService
		{
			get { return GuidList.guidPkg; }
		}

		/// <summary>
		/// Writes SourceControlProviders\{package guid}, whose default value is RegName and whose
		/// Service value is the package guid. The Name subkey also carries a Package value naming
		/// the package that holds the source-control UI.
		/// </summary>
		public override void Register( RegistrationAttribute.RegistrationContext context )
		{
			context.Log.WriteLine( String.Format( CultureInfo.CurrentCulture, "VaultVsipClient:\t\t{0}\n",
				RegName ) );
			using( Key keyInfo = context.CreateKey( "SourceControlProviders" ) )
			{
				// The "B" format writes the guid in braces, for example
				// {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}, which Unregister must match when
				// removing the key.
				using( Key packageKey = keyInfo.CreateSubkey( RegGuid.ToString("B") ) )
				{
					packageKey.SetValue( "", RegName);
					packageKey.SetValue( "Service", SccProviderService.ToString("B") );
					using( Key nameKey = packageKey.CreateSubkey("Name") )
					{
						nameKey.SetValue( "", UIName);
						nameKey.SetValue( "Package", UINamePkg.ToString("B") );
						nameKey.Close();
					}
					packageKey.Close();
				}
				keyInfo.Close();
			}
		}

		public override void Unregister( RegistrationAttribute.RegistrationContext context )
		{
			// Removes the whole provider key, including the Name subkey, using the same braced
			// guid that Register wrote.
			context.RemoveKey( "SourceControlProviders\\" + GuidList.guidPkg.ToString("B") );
		}

	} // end class SourceControlRegistration

} // end namespace ValroNia.VaultVsipClient
