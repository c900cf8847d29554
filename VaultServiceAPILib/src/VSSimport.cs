/*
 * Declares two callback signatures, each taking one string: one for an error text and one for a
 * progress text.
 */
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;
using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;
using GalviLio;
using System.Management;

namespace VaultServiceAPILib
{
	#region API return values
	public delegate void VSSImportErrorMessage(string error);
	public delegate void VSSImportProgressMessage(string message);
	#endregion
} // namespace VaultServiceAPILib
