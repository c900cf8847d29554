/*
 * Exposes the vault server's administrative operations as ASP.NET SOAP web methods. Each method is
 * a thin wrapper that checks the caller and then forwards the work to VaultAdminServiceAPI,
 * VaultServiceAPI, VaultAdminServiceSystem or VaultServiceAPISystem. A client first calls Login,
 * which binds the login to the ASP.NET session and returns an auth token; later calls send that
 * token in the _authHdr SOAP header, and almost every method validates it and then requires the
 * session's SessionAdmin flag. Results are int status codes, and most non-success codes and
 * exceptions are rethrown as VaultSoapException so the client receives a SOAP fault. A few methods
 * also update state held in ApplicationState and shared by all requests, such as the cached
 * repository trees and the server settings dictionary.
 */
using System;
using System.Web;
using System.Data.Sql;
using System.Management;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Web.Services;
using System.Web.Services.Protocols;
using VaultLib;
using VaultServiceAPILib;
using VaultServiceSQL;
using VaultServiceBase;

namespace VaultService
{
	/// <summary>
	/// Every web method below enables session state because the admin flag and the user identity
	/// are read from the ASP.NET session set up at login. The ASMX runtime creates a new instance
	/// for each request, so nothing stored in instance fields outlives a single call.
	/// </summary>
	[WebService(Namespace="http://www.dorlaren.com/schemas/vault")]
	[WebServiceBinding(ConformsTo=WsiProfiles.BasicProfile1_1)]
	public class VaultAdminService : System.Web.Services.WebService
	{

		/// <summary>
		/// Filled from the incoming SOAP message for each method whose SoapHeader attribute names
		/// it; the member has to be public for that binding to work. ValidateToken reads it at the
		/// start of those methods, before any other work is done.
		/// </summary>
		public VaultAuth _authHdr;
		/// <summary>
		/// Designer component container. It stays null unless designer code creates components,
		/// which is why Dispose tests it before use.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Runs once per request, since each call gets a fresh service instance;
		/// InitializeComponent is empty, so construction does no real work.
		/// </summary>
		public VaultAdminService()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}
		
		#region Component Designer generated code
		
		///<summary> 
		///Required method for Designer support - do not modify 
		///the contents of this method with the code editor.
		///</summary>
		private void InitializeComponent()
		{
		}
		
		///<summary> 
		///Clean up any resources being used.
		///</summary>
		protected override void Dispose( bool disposing )
		{
			// Components are released only on an explicit Dispose (disposing is true) and only
			// when the container was ever created.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			// The base WebService cleanup has to run whatever the disposing flag is, so the call
			// sits outside the check.
			base.Dispose(disposing);		
		}
		
		#endregion
		#region Administration

		/// <summary>
		/// No SoapHeader is bound to this method, so it can be called before any login. The session
		/// user lookup is attempted but allowed to fail, and the version query still runs with
		/// whatever user ID was obtained.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Get the version information from this server.  must be passed in a valid vault service version object")]
		public void GetVersionInfo(ref VaultServiceVersionBase vsv)
		{
			// -1 is the user ID passed on whenever no session user can be found.
			int nUserID = -1;
			// GetSessionUserID can throw when the session has no logged-in user; the empty catch
			// below swallows that so the version query still runs, with nUserID left at -1.
			try
			{
				nUserID = VaultServiceAPISystem.GetSessionUserID();
			}
			catch
			{
			}
			// vsv is a ref parameter, so the version object filled in by the API is serialized
			// back to the client in the response.
			VaultServiceAPI.GetVersionInfo( nUserID, vsv);
		}

		/// <summary>
		/// Needs no auth header, because this is the call that produces the token the other methods
		/// require. The current Session is handed to DoLogin so the login is tied to this ASP.NET
		/// session, and the new token is written back through strAuthToken.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Login to the Vault Server.")]
		public int Login(string strHostname, bool bUseFullFiles, string username, string strEncryptedPassword, string strRMKey, ref string strAuthToken)
		{
			// The method name is taken by reflection at runtime, so the log text follows the
			// method if it is renamed; the same pattern brackets every method in this class.
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			// The first two boolean flags are fixed at false and true for this admin endpoint.
			// DoLogin reports its outcome as a status code, and strAuthToken is updated through
			// the ref argument.
			int loginResult = VaultServiceAPISystem.DoLogin( false, true, Session, strHostname, username, 
				strEncryptedPassword, strRMKey, ref strAuthToken );
			
			// The finished entry is written before the result is judged, so a failed login still
			// logs both entries. Success and RestartServer are both handed back as ordinary return
			// values; every other code becomes a SOAP fault carrying that code.
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
		
			//All good.
			if(loginResult == VaultServiceCodes.Success || loginResult == VaultServiceCodes.RestartServer)
				return loginResult;
			else
				throw new VaultSoapException(loginResult); 
		}

		/// <summary>
		/// Checks whether a directory exists on the server, optionally creating it, after
		/// confirming the token and the admin flag. Failures from the API reach the client only as
		/// message text.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Verify if directory exists.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public bool CheckDirectory(string strPath, bool bCreateIfNotPresent)
		{
			// Holds the API result; if the API throws, the method faults and this value is never
			// returned.
			bool bresult = false;

			// Token validation must come before the admin test, because the SessionAdmin value
			// only means something for a caller whose token checks out.
			try
			{
				VaultServiceSystem.ValidateToken(this._authHdr);

				// The session value is unboxed to bool. A non-admin caller is turned into a
				// VaultAuthException carrying EuNonAdminUser so it flows into the same catch as a
				// token failure.
				if ((bool)Session["SessionAdmin"] != true)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				// Auth failures are logged with their error text before conversion; many of the
				// later methods convert without logging.
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(vae.StatusCode));
				// Rethrowing as VaultSoapException with the numeric status lets the client read
				// the reason code from the fault.
				throw new VaultSoapException(vae.StatusCode);				
			}
			
			// The started entry follows the auth checks, so a rejected caller never produces a
			// started entry for this method.
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
	
			try
			{
				// bCreateIfNotPresent is forwarded unchanged and the returned bool is passed
				// straight back to the client.
				bresult = VaultAdminServiceAPI.CheckDirectory(strPath, bCreateIfNotPresent);
			}
			catch (Exception e)
			{
				// Every exception type lands here, VaultDbException included, so only the message
				// text reaches the client and no status code does.
				throw new VaultSoapException(e.Message);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return bresult;
		}
		
		/// <summary>
		/// Ends the login tied to this session after the token is validated. No SessionAdmin check
		/// is made here, unlike most other methods.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Logout of the Vault Server.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int Logout()
		{ 
			string strMessage;
			
			try
			{
				// Only the token is validated before the logout proceeds.
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch(VaultAuthException vae)
			{
				// The LogoutFailed event text is prefixed to the error string so the log line
				// names the operation as well as the reason.
				strMessage = VaultServiceAPISystem.GetLogEvent("LogoutFailed") + " " +  VaultServiceAPISystem.GetErrorString(vae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
				throw new VaultSoapException(vae.StatusCode);
			}
	
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			// The DoLogout status is returned as is, with no conversion of non-success codes into
			// a fault; a caller has to inspect the number.
			int loginResult = VaultServiceAPISystem.DoLogout(Session, false);
				
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			
			return loginResult;
		}
	
		/// <summary>
		/// Returns every repository's info as a typed array. The API fills a collection, which is
		/// converted to an array for SOAP serialization.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Return a complete list of available source code repositories.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetRepositories(out VaultRepositoryInfo[] reps)
		{
			// 1005 is only a starting value; every path that reaches the return has overwritten it
			// with the API result.
			int retval = 1005;
            // The session user ID is read before the token check and is passed to the repository
            // query as the caller's identity.
            int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				// A non-admin caller is logged here and logged again in the catch below, so one
				// denial yields two error entries.
				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					retval = VaultServiceCodes.EuNonAdminUser;
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(retval));
					throw new VaultAuthException(retval);
				}
			}
			catch (VaultAuthException vae)
			{
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(vae.StatusCode));
				throw new VaultSoapException(vae.StatusCode);				
			}
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			// Both start as null: reps is an out parameter that must be assigned on every
			// returning path, and a successful call with no collection leaves it null.
			VaultRepositoryInfoColl repInfoColl = null;
			reps = null;

			try
			{
				// repInfoColl is filled through the ref argument; it may still be null after a
				// successful call.
				retval = VaultAdminServiceAPI.GetRepositories(nUserID, ref repInfoColl);
			}  
			// This exception will be our way of telling the client
			// something bad, but handled, happened in the server.
			// There will be a string describing the issue in the exceptions
			// message. Return that too.
			catch (VaultDbException vdbe)
			{
				// The status from the database layer is logged and then forwarded unchanged as the
				// fault code.
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(vdbe.StatusCode));
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			
			// Three outcomes: Success with a collection is converted to an array; Success without
			// one returns Success with reps null; any other code is logged and thrown.
			if (retval == VaultServiceCodes.Success && repInfoColl != null)
			{
				// ToArray with the element type builds the typed array in collection order; a
				// collection of three repositories gives an array of length three.
				reps = (VaultRepositoryInfo[])repInfoColl.ToArray(typeof(VaultRepositoryInfo));			//turn arraylist into array if we got something back
			}
			else if (retval != VaultServiceCodes.Success) 
			{
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString(retval));
				throw new VaultSoapException(retval);
			}
			
			// Build a log message

			string strMessage = VaultServiceAPISystem.GetLogEvent("GetAdminRepositories") + VaultServiceAPISystem.GetErrorString(retval);
			// Only Success can reach this line, because every other code was thrown above, so the
			// ternary always picks Informational here.
			VaultServiceAPISystem.LogMessage(retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage);
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			
			// Only Success can be returned from this point.
			return retval;
		}
		
		/// <summary>
		/// Returns the full properties of one repository by ID. Unlike its neighbours, it writes
		/// the started entry before the auth checks, so rejected callers also log a start.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Return repository properties.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetRepositoryProperties(int nRepID, out VaultRepositoryInfo vrInfo)
		{
			// A placeholder; the API result replaces it before any check reads it.
			int retval = 1;
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
						
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				// Auth failures are converted to faults here without being logged.
				throw new VaultSoapException(vae.StatusCode);				
			}
			
			try
			{
				// vrInfo is nulled before the call because an out parameter has to be definitely
				// assigned before it can be passed on by ref.
				vrInfo = null;
				// GetRepositoryInfoAll fills vrInfo through the ref argument; its status decides
				// whether the caller gets the data or a fault.
				retval = VaultAdminServiceAPI.GetRepositoryInfoAll(nRepID, ref vrInfo);
			}
			catch (VaultDbException vdbe)
			{
				// Database failures forward their status code; other exception types are not
				// caught here and leave the method unconverted.
				throw new VaultSoapException(vdbe.StatusCode);
			}
			
			// This exception will be our way of telling the client
			// something bad, but handled, happened in the server.
			// There will be a string describing the issue in the exceptions
			// message. Return that too.
			
			if (retval != VaultServiceCodes.Success) 
			{
				// A non-success status becomes a fault, so a normal return always carries Success.
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return retval;
		}
		
		/// <summary>
		/// Creates a repository with the given name and default security setting once the caller is
		/// confirmed as an admin. It either returns Success or throws a fault.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Create a new repository")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int AddRepository(string strRepName, bool bSecEnabled)
		{
			// A placeholder until the API call sets the real status.
			int retval = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// Name and security flag are passed as received; any checks on the name are left
				// to the API and come back as a status or an exception.
				retval = VaultAdminServiceAPI.AddRepository(strRepName, bSecEnabled);
			}
			catch (VaultDbException vdbe)
			{
				// The specific VaultDbException catch has to come before catch(Exception); C#
				// rejects the reverse order, and database status codes would otherwise be reduced
				// to messages.
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			catch (Exception e)
			{
				// Any other exception reaches the client only as its message text.
				throw new VaultSoapException(e.Message);
			}
			
			if (retval != VaultServiceCodes.Success) 
			{
				// Non-success codes become faults, so a normal return means the repository was
				// created.
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return retval;
		}
		
		/// <summary>
		/// Renames a repository and changes its default security in the database. It then patches
		/// the in-memory tree held by the shared tree manager so the cached copy matches without a
		/// reload.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Edit a repository's name and default security setting")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int EditRepository(int nRepID, string strRepNameChange, bool bChangeFolderSecurity)
		{
			// 1100 is only an initial value; the API result always replaces it before it is read.
			int retval = 1100;			

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// The database is written first; the cached tree is only touched after this call
				// reports Success.
				retval = VaultAdminServiceAPI.EditRepository(nRepID, strRepNameChange, bChangeFolderSecurity);				
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			
			if (retval == VaultServiceCodes.Success)
			{
				VaultRepository vrServer = null;
				// The tree manager is a single instance kept in application state under
				// TreeManager, so the change is visible to every session that reads this
				// repository.
				VaultTreeManager oTree = (VaultTreeManager)ApplicationState.Instance["TreeManager"];
				// vrServer stays null when the manager holds no current tree for nRepID; then only
				// the database changes and there is nothing in the cache to patch.
				oTree.GetCurrentTree(nRepID, out vrServer);
				if (vrServer != null)
				{
					// Both fields are set from the arguments rather than re-read, so the cached
					// values are exactly what was sent to EditRepository.
					vrServer.RepName = strRepNameChange;
					vrServer.SecurityEnabled = bChangeFolderSecurity;
				}
			}
			else
			{
				// Any non-success status is thrown, and the cache is left as it was.
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}
				
		/// <summary>
		/// Deletes a repository by ID through the API after the admin check. Unlike EditRepository,
		/// it does not touch the tree manager here.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Delete Repository.  Deletes all files and history associated with repository")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int DeleteRepository(int nRepID)
		{
			// 1005 is only a starting value; the API call replaces it.
			int retval = 1005;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			try
			{				
				// Only the numeric ID is sent; the outcome comes back as a status code, or as a
				// VaultDbException for database errors.
				retval = VaultAdminServiceAPI.DeleteRepository(nRepID);
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}
		
		/// <summary>
		/// Adds a batch of folder rights entries in a single call; the whole array goes to the API
		/// and one status is returned for all of it.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Add Security Rights for User or Group")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int AddRights(VaultFolderRightsItem[] vRights)
		{
			int retval = 1;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// The array is passed exactly as deserialized from the request, and an empty array
				// goes through unchanged.
				retval = VaultAdminServiceAPI.AddRights(vRights);				
			}
			catch (VaultDbException vdbe)
			{
				// A database failure keeps its status code on the way to the client.
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			catch (Exception e)
			{
				// Other failures are reported by message only.
				throw new VaultSoapException(e.Message);
			}

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}

		/// <summary>
		/// Copies the folder rights held by one user to another user after the admin check.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Copy Folder Rights from one user to another")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int CopyRights(int nUserIDToCopyFrom, int nUserIDToCopyTo)
		{
			int retval = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// The IDs are forwarded source first and target second; swapping them would copy
				// in the opposite direction.
				retval = VaultAdminServiceAPI.CopyRights(nUserIDToCopyFrom, nUserIDToCopyTo);				
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			catch (Exception e)
			{
				throw new VaultSoapException(e.Message);
			}

			// Any status other than Success turns into a fault.
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return retval;
		}

		/// <summary>
		/// Removes a batch of folder rights entries in one call, mirroring AddRights: the same
		/// checks, the same exception mapping and a single status for the whole array.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Remove Security Rights for User or Group")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int RemoveRights(VaultFolderRightsItem[] vRights)
		{
			int retval = 1;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// The array is forwarded as received; an empty array goes through unchanged.
				retval = VaultAdminServiceAPI.RemoveRights(vRights);
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);
			}
			catch (Exception e)
			{
				throw new VaultSoapException(e.Message);
			}

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return retval;
		}

		/// <summary>
		/// Lists the rights set on a folder path in a repository. The API returns two collections,
		/// the general entries and the owner entries, which are merged into one array.
		/// </summary>
		[WebMethod(EnableSession=true, Description="List Rights by Folder")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int ListRightsByFolder(int nRepID, string strPath, out VaultFolderRightsItem[] vRights)
		{
			int retval = 1;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// Both collections start null and are filled by the ref arguments below.
				VaultFolderRightsItemColl vfriColl = null;
				VaultFolderRightsItemColl vfriCollOwner = null;
				// Two separate lists come back from the API; both are needed to give the full set
				// of entries for the folder.
				retval = VaultAdminServiceAPI.ListRightsByFolder(nRepID, strPath, ref vfriColl, ref vfriCollOwner);
				// Owner entries are appended after the others, so four general entries and one
				// owner entry give a five-item array with the owner item last.
				foreach(VaultFolderRightsItem vfri in vfriCollOwner)
				{					
					vfriColl.Add(vfri);
				}
				// The merged collection is converted to a typed array for the SOAP response; this
				// happens before the status is checked.
				vRights = (VaultFolderRightsItem[])vfriColl.ToArray(typeof(VaultFolderRightsItem));
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);
			}
			catch (Exception e)
			{
				// Any exception raised while merging or converting is reported by its message.
				throw new VaultSoapException(e.Message);
			}

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return retval;
		}

		/// <summary>
		/// Lists every folder right held by the user given in nUserIDToList, which need not be the
		/// caller's own session user.
		/// </summary>
		[WebMethod(EnableSession=true, Description="List Rights by User")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int ListRightsByUser(int nUserIDToList, out VaultFolderRightsItem[] vRights)
		{
			int retval = 1;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				VaultFolderRightsItemColl vfriColl = null;
				// The collection is filled by the ref argument and converted right away, before
				// retval is examined.
				retval = VaultAdminServiceAPI.ListRightsByUser(nUserIDToList, ref vfriColl);
				vRights = (VaultFolderRightsItem[])vfriColl.ToArray(typeof(VaultFolderRightsItem));
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);
			}
			catch (Exception e)
			{
				throw new VaultSoapException(e.Message);
			}

			// A non-success code still ends as a fault even though vRights was already assigned.
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return retval;
		}

		/// <summary>
		/// Lists every folder right held by one group, following the same pattern as
		/// ListRightsByUser.
		/// </summary>
		[WebMethod(EnableSession=true, Description="List Rights by Group")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int ListRightsByGroup(int nGroupID, out VaultFolderRightsItem[] vRights)
		{
			int retval = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				VaultFolderRightsItemColl vfriColl = null;
				// The group's collection is filled by ref and converted before the status check
				// below.
				retval = VaultAdminServiceAPI.ListRightsByGroup(nGroupID, ref vfriColl);
				vRights = (VaultFolderRightsItem[])vfriColl.ToArray(typeof(VaultFolderRightsItem));
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);
			}
			catch (Exception e)
			{
				throw new VaultSoapException(e.Message);
			}

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return retval;
		}

		/// <summary>
		/// Creates a user account from vUser after the admin check. The parameter is ref, so the
		/// VaultUser object is sent back to the client in the response.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Add a User")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int AddUser(ref VaultUser vUser)
		{
			int retval = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// The outcome is a status code; database errors arrive as VaultDbException
				// instead.
				retval = VaultAdminServiceAPI.AddUser(vUser);
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);
			}

			// We need to special case for success and database user.
			// Database User is a warning of sorts, only caught by the api.
			switch (retval)
			{
				// Success and EuDatabaseUser both end normally: the finished entry is logged and
				// the code is returned as a value.
				case VaultServiceCodes.Success:
				case VaultServiceCodes.EuDatabaseUser:
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
					return retval;
				default:
					// Any other status becomes a fault, and no finished entry is written.
					throw new VaultSoapException(retval);
			}
		}

		/// <summary>
		/// Updates an existing user from vUser; the accepted results match AddUser, so
		/// EuDatabaseUser is returned as a value rather than a fault.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Edit a User")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int EditUser(VaultUser vUser)
		{
			int retval = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// The whole VaultUser object is passed to EditUser, which takes it as it arrived
				// in the request.
				retval = VaultAdminServiceAPI.EditUser(vUser);
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);
			}

			// We need to special case for success and database user.
			// Database User is a warning of sorts, only caught by the api.
			switch (retval)
			{
				case VaultServiceCodes.Success:
				case VaultServiceCodes.EuDatabaseUser:
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
					return retval;
				default:
					// Every other code is thrown without a finished log entry.
					throw new VaultSoapException(retval);
			}
		}
		
		/// <summary>
		/// Returns every user account as a typed array after the admin check.
		/// </summary>
		[WebMethod(EnableSession=true, Description="List all Users")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int ListUsers(out VaultUser[] vUsers)
		{
			int retval = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			try
			{
				// The collection is created before the call and passed by ref; if the API adds no
				// users, the conversion yields an empty array.
				VaultUserColl vaultUserColl = new VaultUserColl();
				retval = VaultAdminServiceAPI.GetUserList(ref vaultUserColl);
				// Conversion happens inside the try and before the status check.
				vUsers = (VaultUser[])vaultUserColl.ToArray(typeof(VaultUser));
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return retval;
		}

		/// <summary>
		/// Creates a group in repository repid with the given members and share settings. The true
		/// passed after repid is fixed for this endpoint.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Add a Group")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int AddGroup(int repid, string strName, string strDescription, VaultUser[] vGroupMembers, VaultGroupShare[] groupShares)
		{
			int retval = 1;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			try
			{
				// Members and shares are forwarded as received; an empty member array goes through
				// unchanged.
				retval = VaultAdminServiceAPI.AddGroup(repid, true, strName, strDescription, vGroupMembers, groupShares);
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);
			}

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}

		/// <summary>
		/// Updates a group from the details object; every field of vGroup goes to the API in one
		/// call.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Edit a Group")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int EditGroup(VaultGroupDetails vGroup)
		{
			int retval = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// A single status reports the outcome of the whole edit.
				retval = VaultAdminServiceAPI.EditGroup(vGroup);
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}

		/// <summary>
		/// Deletes a group by ID after the admin check and reports Success or a fault.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Delete a Group")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int DeleteGroup(int nGroupID)
		{
			int retval = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
	
			try
			{
				// Only the numeric ID identifies the group to delete.
				retval = VaultAdminServiceAPI.DeleteGroup(nGroupID);
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return retval;
		}
		
		/// <summary>
		/// Returns the details of one group. vGroup is an out parameter passed straight through as
		/// out, so the API is the one that assigns it.
		/// </summary>
		[WebMethod(EnableSession=true, Description="List Group Details")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetGroupDetails(int groupid, out VaultGroupDetails vGroup)
		{
			int retval = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			try
			{
				// The details object is whatever the API produced; a non-success status below
				// still faults even though vGroup was set.
				retval = VaultAdminServiceAPI.GetGroupDetails(groupid, out vGroup);
			}					
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return retval;
		}

		/// <summary>
		/// Lists the group summaries for one repository; the API fills the array directly through
		/// the out argument.
		/// </summary>
		[WebMethod(EnableSession=true, Description="List all Groups for a repository")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int ListGroupsForRepository(int repid, out VaultGroupSummary[] vGroups)
		{
			int retval = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// No conversion is needed here because the API already produces an array.
				retval = VaultAdminServiceAPI.GetGroupsForRep(repid, out vGroups);
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return retval;
		}
		
		/// <summary>
		/// Lists every group as a typed array, using the same pattern as ListUsers.
		/// </summary>
		[WebMethod(EnableSession=true, Description="List all Groups")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int ListGroups(out VaultGroup[] vGroups)
		{
			int retval = 1;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// Created up front and filled by ref; if no groups are added, the array comes out
				// empty.
				VaultGroupColl vaultGroupColl = new VaultGroupColl();
				retval = VaultAdminServiceAPI.GetGroupList(ref vaultGroupColl);
				vGroups = (VaultGroup[])vaultGroupColl.ToArray(typeof(VaultGroup));
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return retval;
		}

		/// <summary>
		/// Saves repository options. After a successful save it evicts that repository from the
		/// shared tree manager's cache so the next read is built from the new settings.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Set Repository Options")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int SetRepositoryOptions(VaultRepositoryOptions vOptions)
		{
			int retval = 1;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// The options object carries its own repository ID, which is used again below for
				// the cache flush.
				retval = VaultAdminServiceAPI.SetRepositoryOptions(vOptions);				
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			catch (Exception e)
			{
				throw new VaultSoapException(e.Message);
			}

			if (retval == VaultServiceCodes.Success) 
			{
				VaultTreeManager oTree = (VaultTreeManager)ApplicationState.Instance["TreeManager"];
				// Eviction uses vOptions.RepID, the same repository the options were written for,
				// and runs only after Success.
				oTree.FlushRepositoryFromCache(vOptions.RepID);
			}
			else
			{
				// On failure the cache keeps its current copy and the status is thrown.
				throw new VaultSoapException(retval);
			}
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}

		/// <summary>
		/// Saves the server email options and also stores the options object in the shared server
		/// settings dictionary.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Set Server Email Options")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int SetServerEmailOptions(VaultServerEmailOptions vOptions)
		{
			int retval = 1;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// The database save comes first; the settings dictionary is updated right after,
				// before retval is examined below.
				retval = VaultAdminServiceAPI.SetServerEmailOptions(vOptions);
				// The dictionary lives in application state under AppServerSettings and is shared
				// by every request.
				HybridDictionary dic = (HybridDictionary)ApplicationState.Instance["AppServerSettings"];
				// The options object is stored under the EmailSettingsSessionToken key.
				dic["EmailSettingsSessionToken"] = vOptions;
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			catch(Exception e)
			{
				// Other failures, including one from the dictionary update, are reported by
				// message.
				throw new VaultSoapException(e.Message);
			}
			
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}
		
		/// <summary>
		/// Returns the stored server email options. EuNoEmailOptions is returned as a value rather
		/// than a fault, so a server without email options still answers normally.
		/// </summary>
		[WebMethod(EnableSession=true, Description="List Server Email Options")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int ListServerEmailOptions(out VaultServerEmailOptions vOptions)
		{
			int retval = 1;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			try
			{
				// vOptions is passed through as out, so the API assigns it on every path that
				// returns.
				retval = VaultAdminServiceAPI.GetServerEmailOptions(out vOptions);
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			catch (Exception e)
			{
				throw new VaultSoapException(e.Message);
			}
			
			switch (retval)
			{
				case VaultServiceCodes.Success:
				// These two codes log finished and return; every other code becomes a fault.
				case VaultServiceCodes.EuNoEmailOptions:
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
					return retval;

				default:
					throw new VaultSoapException(retval);
			}
		}

		/// <summary>
		/// Saves general server options after the admin check. This goes through
		/// VaultAdminServiceSystem rather than VaultAdminServiceAPI.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Set Server Options")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int SetServerOptions(VaultServerOptions vOptions)
		{
			int retval = 1;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// A single status reports the outcome of the save.
				retval = VaultAdminServiceSystem.SetServerOptions(vOptions);
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			catch (Exception e)
			{
				throw new VaultSoapException(e.Message);
			}

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}
		
		/// <summary>
		/// Returns the general server options. vOptions is a ref parameter, but the incoming value
		/// is never read: it is set to null and then filled by the call below.
		/// </summary>
		[WebMethod(EnableSession=true, Description="List Server Options")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int ListServerOptions(ref VaultServerOptions vOptions)
		{
			int retval = 1;
			// Cleared first so the ref parameter holds null until the options are loaded.
			vOptions = null;
			
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// The false flag is fixed for this endpoint; vOptions is assigned through the out
				// argument.
				retval = VaultAdminServiceSystem.ListServerOptions(false, out vOptions);
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			catch (Exception e)
			{
				throw new VaultSoapException(e.Message);
			}
			
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}
		
		/// <summary>
		/// Lists the available database backups as a typed array.
		/// </summary>
		[WebMethod(EnableSession=true, Description="List backups of vault database")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int ListBackups(out VaultBackup[] vBackup)
		{
			int retval = 1;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			// Declared outside the try because the out call inside assigns it and the conversion
			// right after uses it.
			VaultBackupColl vBackupColl;
			
			try
			{
				// The collection comes from the out argument and is converted right away, before
				// the status check.
				retval = VaultAdminServiceAPI.ListBackups(out vBackupColl);
				vBackup = (VaultBackup[])vBackupColl.ToArray(typeof(VaultBackup));
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			catch (Exception e)
			{
				throw new VaultSoapException(e.Message);
			}

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}
		
		/// <summary>
		/// Creates a database backup. Only FileName and Description are taken from vBackup; a null
		/// vBackup never reaches the API.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Create a backup of vault database")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int CreateBackup(ref VaultBackup vBackup)
		{
			int retval = 1;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			try
			{
				// The null test decides between calling the API and using a fixed failure status.
				if (vBackup != null)
				{
					retval = VaultAdminServiceAPI.CreateBackup(vBackup.FileName, vBackup.Description);
				}
				else
				{
					// With no backup object, 2204 is assigned and later thrown as the fault code.
					retval = 2204;
				}
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			catch (Exception e)
			{
				throw new VaultSoapException(e.Message);
			}

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}
		
		/// <summary>
		/// Deletes one backup; only the FileName of vBackup identifies which backup.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Delete a backup")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int DeleteBackup(VaultBackup vBackup)
		{
			int retval = 1;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			try
			{
				// A null vBackup throws here, and the generic catch below turns that into a
				// message-only fault.
				retval = VaultAdminServiceAPI.DeleteBackup(vBackup.FileName);
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			catch (Exception e)
			{
				throw new VaultSoapException(e.Message);
			}

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return retval;
		}
		
		/// <summary>
		/// Returns the server's public RSA key as a string. The result only counts as a success
		/// when the API reports Success and the key is non-empty.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Retrieve public RSA key")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetRSAKey(out string strKey)
		{
			int retval = 1;
		
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// strKey is an out parameter passed on by ref, so it must be assigned before the
				// call.
				strKey = null;
				retval = VaultServiceAPISystem.GetRSAKey(ref strKey);
			}
			catch(VaultSoapException vse)
			{
				// A VaultSoapException from the key lookup is rethrown as it is, so its status
				// survives instead of being turned into a message by the next catch.
				throw vse;
			}
			catch (Exception e)
			{
				throw new VaultSoapException(e.Message);
			}
			

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}
			// A Success status with a null or empty key still counts as a failure and is reported
			// as NoKey.
			if (strKey == null || strKey.Length == 0)
			{
				retval = VaultServiceCodes.NoKey;
				throw new VaultSoapException(retval);
			}
	
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}

		/// <summary>
		/// Restores the database from a backup described by vRestore. The outcome is logged with
		/// the Restore event text before the status decides between returning and faulting.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Restore from backup")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int Restore(VaultRestore vRestore)
		{
			int retval = 1;
			string strMessage = null;
			// Written before the auth checks, so even a rejected caller leaves this entry in the
			// log.
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Restoring Database.");
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}
						
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			try
			{
				// The whole restore description goes to the API in one call.
				retval = VaultAdminServiceAPI.Restore(vRestore);				
			}					
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			catch (Exception e)
			{
				throw new VaultSoapException(e.Message);
			}

			strMessage = VaultServiceAPISystem.GetLogEvent("Restore") + VaultServiceAPISystem.GetErrorString(retval);				
			// This line runs for both outcomes, so a failed restore is logged as an error before
			// the fault is thrown.
			VaultServiceAPISystem.LogMessage(retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage);

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return retval;
		}

		/// <summary>
		/// Releases checkouts for the given requests in one repository. The user ID and hostname
		/// come from VaultLoginInfo.Current rather than from the session helper.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Unlock the specified files.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int UndoCheckOut(int nRepID, ref VaultRequestUndoCheckOut[] requests)
		{
			
			int retval = 1005;

			// Read before the token check; the login info supplies both the user and the hostname
			// used for the undo.
			VaultLoginInfo l = VaultLoginInfo.Current;
			int nUserID = l.LoginVaultUser.UserID;
			string strHostname = l.LoginHostname;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			try 
			{
				// requests is passed by ref, so any changes the API makes to the array are sent
				// back to the client.
				retval = VaultAdminServiceAPI.UndoCheckOut(nUserID, nRepID, strHostname, ref requests);
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			// A non-success code becomes a fault, so a normal return carries Success.
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}
		
		/// <summary>
		/// Fetches a connect string as bytes in bufBob, keyed by strKey. Unlike most methods, a
		/// non-success status is returned to the caller rather than thrown; only exceptions become
		/// faults.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Unlock the specified files.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetConnectString(string strKey, out byte[] bufBob)
		{
			int retval = 1005;
			
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			try
			{
				// bufBob has to be assigned before it can be passed by ref.
				bufBob = null;
				retval = VaultAdminServiceAPI.GetConnectString(strKey, ref bufBob);
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}
			catch (Exception e)
			{
				throw new VaultSoapException(e.Message);
			}
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			// Returns whatever status GetConnectString produced, failures included.
			return retval;
		}	
		
		/// <summary>
		/// Adds a serial number after the admin check. A VaultDbException is folded into retval
		/// instead of being rethrown directly, so it goes through the same non-success check and
		/// ends as a fault carrying that code.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Add a Serial Number")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int AddSerialNum(string SN)
		{
			int retval = 1;	
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			try
			{				
				// The serial number string is passed as received.
				retval = VaultAdminServiceAPI.AddSerialNum(SN);
			}
			catch (VaultDbException vdbe)
			{
				// The database status replaces retval, and the check below throws it.
				retval = vdbe.StatusCode;
			}
			
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}
				
		/// <summary>
		/// Deletes a serial number, using the same folding of database errors into retval as
		/// AddSerialNum.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Delete a Serial Number")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int DeleteSerialNum(string SN)
		{
			int retval = 1;	
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				throw new VaultSoapException(vae.StatusCode);				
			}
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			try
			{				
				retval = VaultAdminServiceAPI.DeleteSerialNum(SN);
			}
			catch (VaultDbException vdbe)
			{
				// The database status becomes retval and is thrown by the check below.
				retval = vdbe.StatusCode;
			}
			
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}
		
		/// <summary>
		/// Lists the users who have access to a repository, optionally only active ones. vUsers
		/// stays null when the list is missing or empty, so an empty result reaches the client as
		/// null, not as a zero-length array.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Get a list of users for a repository.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetRepositoryUserAccessList(int nRepID, bool bActiveUsersOnly, out VaultUser[] vUsers)
		{
			string strMessage = null;
			// 1100 is the initial status, replaced by the API result on the normal path.
			int retval = 1100;
			vUsers = null;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					// retval is set to the denial code so the denial can be logged with its text
					// before the exception is raised.
					retval = VaultServiceCodes.EuNonAdminUser;
					strMessage = VaultServiceAPISystem.GetErrorString(retval);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
					throw new VaultAuthException(retval);
				}
			}
			catch (VaultAuthException vae)
			{
				strMessage = VaultServiceAPISystem.GetErrorString(vae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
				// Auth failures leave this method as VaultAuthException, not as VaultSoapException
				// as in the earlier methods.
				throw new VaultAuthException(retval);				
			}
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			try
			{
				VaultUserColl vUserList = null;
				// The third argument is fixed at true for this endpoint.
				retval = VaultAdminServiceAPI.GetRepositoryUsers(nRepID, bActiveUsersOnly, true, out vUserList);
				// All three conditions must hold: a collection of two users gives a two-element
				// array, while zero users leaves vUsers null.
				if (retval == VaultServiceCodes.Success && vUserList != null && vUserList.Count > 0)
				{
					vUsers = (VaultUser[])vUserList.ToArray(typeof(VaultUser));
				}
			}
			catch (Exception e)
			{
				// Every exception, database ones included, is logged in full before its message
				// becomes a fault.
				VaultServiceAPISystem.LogException(e);
				throw new VaultSoapException(e.Message);
			}
			// The log entry is written for both outcomes before the status is checked.
			strMessage = VaultServiceAPISystem.GetLogEvent("GetRepositoryUserAccessList") + VaultServiceAPISystem.GetErrorString(retval);
			VaultServiceAPISystem.LogMessage(retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage);
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}
		
		/// <summary>
		/// Lists the repositories a given user can access. The parameter nUserID names the user
		/// being looked up; the session's own ID is kept separately in iUserID.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Get a list of repositories for a user.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetUserRepositoriesAccessList(int nUserID, out VaultRepositoryInfo[] vriArray)
		{
			string strMessage = null;
			int retval = 1100;
			vriArray = null;
			// Named iUserID because nUserID is already taken by the parameter.
			int iUserID = VaultServiceAPISystem.GetSessionUserID();

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					retval = VaultServiceCodes.EuNonAdminUser;
					strMessage = VaultServiceAPISystem.GetErrorString(retval);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
					throw new VaultAuthException(retval);
				}
			}
			catch (VaultAuthException vae)
			{
				strMessage = VaultServiceAPISystem.GetErrorString(vae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
				throw new VaultAuthException(retval);				
			}
			
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			try
			{
				VaultRepositoryInfoColl vRepList = null;
				// The repository collection comes from the out argument and is converted only when
				// it is non-empty.
				retval = VaultAdminServiceAPI.GetUserRepositories(nUserID, out vRepList);
				// With no repositories, vriArray stays null rather than becoming an empty array.
				if (retval == VaultServiceCodes.Success && vRepList != null && vRepList.Count > 0)
				{
					vriArray = (VaultRepositoryInfo[])vRepList.ToArray(typeof(VaultRepositoryInfo));
				}
			}
			catch (Exception e)
			{
				// All exceptions are logged before being converted to message-only faults.
				VaultServiceAPISystem.LogException(e);
				throw new VaultSoapException(e.Message);
			}
			strMessage = VaultServiceAPISystem.GetLogEvent("GetRepositoryUserAccessList") + VaultServiceAPISystem.GetErrorString(retval);
			VaultServiceAPISystem.LogMessage(retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage);
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}

		/// <summary>
		/// Grants a user or a group access to a repository at the given level. isGroup tells the
		/// API how to read nUserIDorGroupID.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Add a user to a repository")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int AddRepositoryAccess(int nRepID, int nUserIDorGroupID, bool isGroup, VaultRepositoryAccess accessLevel)
		{
			string strMessage = null;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();
			// Starting from EuNonAdminUser lets the non-admin branch log that code without setting
			// it first.
			int retval = VaultServiceCodes.EuNonAdminUser;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					strMessage = VaultServiceAPISystem.GetErrorString(retval);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
					throw new VaultAuthException(retval);
				}
			}
			catch (VaultAuthException vae)
			{
				// retval takes the exception's own code, so a token failure is rethrown with the
				// token status rather than the denial code.
				retval = vae.StatusCode;
				strMessage = VaultServiceAPISystem.GetErrorString(retval);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
				throw new VaultAuthException(retval);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			try
			{
				// The ID, the group flag and the access level are forwarded unchanged.
				retval = VaultAdminServiceAPI.AddRepositoryAccess(nRepID, nUserIDorGroupID, isGroup, accessLevel);
			}
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}

			// Both outcomes are logged under the AddRepositoryAccess event before the status
			// check.
			strMessage = VaultServiceAPISystem.GetLogEvent("AddRepositoryAccess") + VaultServiceAPISystem.GetErrorString(retval);
			VaultServiceAPISystem.LogMessage(retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage);

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}
		
		/// <summary>
		/// Removes a user's or group's access to a repository; the checks and logging follow
		/// AddRepositoryAccess.
		/// </summary>
		[WebMethod(EnableSession=true, Description="remove a user from a repository")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int RemoveRepositoryAccess(int nRepID, int nUserIDorGroupID, bool isGroup)
		{
			string strMessage = null;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			// Same starting value as in AddRepositoryAccess, used by the denial branch.
			int retval = VaultServiceCodes.EuNonAdminUser;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					strMessage = VaultServiceAPISystem.GetErrorString(retval);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
					throw new VaultAuthException(retval);
				}
			}
			catch (VaultAuthException vae)
			{
				retval = vae.StatusCode;
				strMessage = VaultServiceAPISystem.GetErrorString(retval);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
				throw new VaultAuthException(retval);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			try
			{
				// isGroup decides whether nUserIDorGroupID names a user or a group.
				retval = VaultAdminServiceAPI.RemoveRepositoryAccess(nRepID, nUserIDorGroupID, isGroup);
			}					
			catch (VaultDbException vdbe)
			{
				throw new VaultSoapException(vdbe.StatusCode);				
			}

			// Logged for both outcomes under the RemoveRepositoryAccess event.
			strMessage = VaultServiceAPISystem.GetLogEvent("RemoveRepositoryAccess") + VaultServiceAPISystem.GetErrorString(retval);
			VaultServiceAPISystem.LogMessage(retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage);
			
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

			return retval;
		}

		/// <summary>
		/// Records a plugin callback address and name together with the trigger events it wants.
		/// The API call has no try block, so any exception it raises leaves this method
		/// unconverted.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Add plugin info to the vault database")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int RegisterPluginNotification(string strPluginServerCallbackURL, string strName, UInt64[] arTriggerEvents)
		{
			string strMessage = null;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			int retval = VaultServiceCodes.EuNonAdminUser;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					strMessage = VaultServiceAPISystem.GetErrorString(retval);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
					throw new VaultAuthException(retval);
				}
			}
			catch (VaultAuthException vae)
			{
				retval = vae.StatusCode;
				strMessage = VaultServiceAPISystem.GetErrorString(retval);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
				throw new VaultAuthException(retval);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			// arTriggerEvents is forwarded as received; an empty array is passed through
			// unchanged.
			retval = VaultAdminServiceAPI.RegisterPluginNotification(strPluginServerCallbackURL, strName, arTriggerEvents);
			
			// The status is logged for both outcomes before the check turns failures into faults.
			strMessage = VaultServiceAPISystem.GetLogEvent("RegisterPluginNotification") + VaultServiceAPISystem.GetErrorString(retval);
			VaultServiceAPISystem.LogMessage(retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage);

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}

		/// <summary>
		/// Changes the trigger events of a plugin identified by its callback address and name; the
		/// structure matches RegisterPluginNotification.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Configure plugin info within the vault database")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int SetPluginNotificationTriggers(string strPluginServerCallbackURL, string strName, UInt64[] arTriggerEvents)
		{
			string strMessage = null;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			int retval = VaultServiceCodes.EuNonAdminUser;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					strMessage = VaultServiceAPISystem.GetErrorString(retval);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
					throw new VaultAuthException(retval);
				}
			}
			catch (VaultAuthException vae)
			{
				retval = vae.StatusCode;
				strMessage = VaultServiceAPISystem.GetErrorString(retval);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
				throw new VaultAuthException(retval);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			// The same three values as at registration identify the plugin and carry its new
			// triggers.
			retval = VaultAdminServiceAPI.SetPluginNotificationTriggers(strPluginServerCallbackURL, strName, arTriggerEvents);
			
			strMessage = VaultServiceAPISystem.GetLogEvent("SetPluginNotificationTriggers") + VaultServiceAPISystem.GetErrorString(retval);
			VaultServiceAPISystem.LogMessage(retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage);

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}

		/// <summary>
		/// Removes a plugin entry identified by both callback address and name.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Remove plugin info to the vault database")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int UnregisterPluginNotification(string strPluginServerCallbackURL, string strName)
		{
			string strMessage = null;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			int retval = VaultServiceCodes.EuNonAdminUser;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					strMessage = VaultServiceAPISystem.GetErrorString(retval);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
					throw new VaultAuthException(retval);
				}
			}
			catch (VaultAuthException vae)
			{
				retval = vae.StatusCode;
				strMessage = VaultServiceAPISystem.GetErrorString(retval);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
				throw new VaultAuthException(retval);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			// Called without a try block, like the other plugin methods.
			retval = VaultAdminServiceAPI.UnregisterPluginNotification(strPluginServerCallbackURL, strName);
			
			strMessage = VaultServiceAPISystem.GetLogEvent("UnregisterPluginNotification") + VaultServiceAPISystem.GetErrorString(retval);
			VaultServiceAPISystem.LogMessage(retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage);

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}
			
		/// <summary>
		/// Adds or edits an external source through VaultServiceAPI. source is passed by ref both
		/// to and from the API, so values the API writes into it go back to the client.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Remove plugin info to the vault database")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In)]
		public int AddExternalSource(ref VaultExternalSource source)
		{
			string strMessage = null;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			int retval = VaultServiceCodes.EuNonAdminUser;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					strMessage = VaultServiceAPISystem.GetErrorString(retval);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
					throw new VaultAuthException(retval);
				}
			}
			catch (VaultAuthException vae)
			{
				retval = vae.StatusCode;
				strMessage = VaultServiceAPISystem.GetErrorString(retval);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
				throw new VaultAuthException(retval);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			// One call covers both adding and editing.
			retval = VaultServiceAPI.AddOrEditExternalSource(ref source);
			
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}

		/// <summary>
		/// Both outputs are set to null first because they are passed on by ref, which needs
		/// definitely assigned variables; the API status is returned directly.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Get the public key for the server.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetPublicKey(out byte[] publicKey, out byte[] exponent)
		{
			exponent = null;
			publicKey = null;
			return VaultServiceAPISystem.GetPublicKey(ref publicKey, ref exponent);
		}

		/// <summary>
		/// Gathers object IDs, transaction info and branch data needed to export a folder at a
		/// given transaction. The session user ID is passed along so the API works as that user.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Retrieve folder objects, txids, and 'top level branch info' for folder export.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetInfoForFolderExport(int nRepID, long nTxID, long nFolderObjID, bool bGetDeletedItems, out long[] arObjIDs, out VaultFolderExportTxInfo[] arTxIDs, out string[][] arBranchObjIDsTxIDs)
		{
			string strMessage = null;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			// The outputs start as empty arrays, and the branch array as null, until the out call
			// below overwrites them.
			arObjIDs = new long[0];
			arTxIDs = new VaultFolderExportTxInfo[0];
			arBranchObjIDsTxIDs = null;
			int retval = VaultServiceCodes.EuNonAdminUser;
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					strMessage = VaultServiceAPISystem.GetErrorString(retval);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
					throw new VaultAuthException(retval);
				}
			}
			catch (VaultAuthException vae)
			{
				retval = vae.StatusCode;
				strMessage = VaultServiceAPISystem.GetErrorString(retval);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
				throw new VaultAuthException(retval);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			// No try wraps this call, so its exceptions are not converted here.
			retval = VaultAdminServiceAPI.GetInfoForFolderExport(nUserID, nRepID, nTxID, nFolderObjID, bGetDeletedItems, out arObjIDs, out arTxIDs, out arBranchObjIDsTxIDs);
			
			strMessage = VaultServiceAPISystem.GetLogEvent("GetInfoForFolderExport") + VaultServiceAPISystem.GetErrorString(retval);
			// Both outcomes are logged under the GetInfoForFolderExport event before the check.
			VaultServiceAPISystem.LogMessage(retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage);

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}

		/// <summary>
		/// Builds the repository delta between two revisions for folder export. Only the token is
		/// validated up front; a non-admin caller is not rejected with an auth error but simply
		/// skips the delta call.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Get a delta describing the changes made for two given revisions based on what folder export needs.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetRepositoryDeltaForFolderExport(int nRepID, long nBaseRevision, long nTargetRevision, out VaultRepositoryDelta rd)
		{
			string strMessage = null;
			// For a non-admin caller 1005 is never replaced, so that caller ends with a fault
			// carrying 1005.
			int retval = 1005;
			rd = null;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException vae)
			{
				strMessage = VaultServiceAPISystem.GetErrorString(vae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			// The user account types are not mutually exclusive.  A user can technically
			// be an administrator and a history browser at the same time.
			int nUserID = VaultServiceAPISystem.GetSessionUserID();
			bool bAdmin = false;
			// Testing for null first means a session without the flag counts as non-admin instead
			// of failing the unbox.
			if( Session["SessionAdmin"] != null  )
			{
				bAdmin = (bool)Session["SessionAdmin"];
			}

			// admin user?
			if( bAdmin == true )
			{
				try
				{
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Getting Vault Folder Export delta -> Rep ID: " + nRepID.ToString() + " Base: " + nBaseRevision.ToString() + " Target: " + nTargetRevision.ToString());
					// The session ID is passed so the API can tie its work to this session.
					retval = VaultAdminServiceAPI.GetFolderExportRepositoryDelta(Session.SessionID, nRepID, nBaseRevision, nTargetRevision, out rd);
				}
				catch (VaultDbException vdbe)
				{
					// The database code is logged and thrown as the fault code.
					retval = vdbe.StatusCode;
					strMessage = VaultServiceAPISystem.GetErrorString(vdbe.StatusCode);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
					throw new VaultSoapException(vdbe.StatusCode);				
				}
				catch (VaultTreeException vte)
				{
					// Tree errors reach the client by message only.
					retval = 1008;
					VaultServiceAPISystem.LogException(vte);
					throw new VaultSoapException(vte.Message);
				}
				catch (Exception e)
				{
					// Any other exception is logged in full and faulted by message.
					retval = 1108;
					VaultServiceAPISystem.LogException(e);
					throw new VaultSoapException(e.Message);
				}
			}
			
			// This runs for admins after the call and for non-admins with retval at its starting
			// value, so the non-admin case is logged as an error.
			strMessage = VaultServiceAPISystem.GetLogEvent("GetFolderExportRepositoryDelta") + VaultServiceAPISystem.GetErrorString(retval);
			VaultServiceAPISystem.LogMessage(retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage);

			// This exception will be our way of telling the client
			// something bad, but handled, happened in the server.
			// There will be a string describing the issue in the exceptions
			// message. Return that too.
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}

		/// <summary>
		/// Returns the promotions made under one label for folder export. The admin handling
		/// matches GetRepositoryDeltaForFolderExport, so a non-admin caller ends with a fault
		/// carrying 1005.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Get the promotions made to the requested label's id.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetLabelPromotionsForFolderExport(int nRepID, long nLabelID, out VaultLabelPromotion[] vlpPromotions)
		{
			string strMessage = null;
			int retval = 1005;
			vlpPromotions = null;
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException vae)
			{
				strMessage = VaultServiceAPISystem.GetErrorString(vae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			// The user account types are not mutually exclusive.  A user can technically
			// be an administrator and a history browser at the same time.
			int nUserID = VaultServiceAPISystem.GetSessionUserID();
			bool bAdmin = false;
			// A missing flag counts as non-admin.
			if( Session["SessionAdmin"] != null  )
			{
				bAdmin = (bool)Session["SessionAdmin"];
			}

			// admin user?
			if( bAdmin == true )
			{
				try
				{
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Getting Label Promotions -> Rep ID: " + nRepID.ToString() + " LabelID: " + nLabelID.ToString());
					ArrayList alPromotions;
					// alPromotions is converted only on Success; on any other status vlpPromotions
					// stays null and the fault below is raised.
					retval = VaultAdminServiceAPI.GetLabelPromotions(nRepID, nLabelID, out alPromotions);
					if (retval == VaultServiceCodes.Success)
					{
						vlpPromotions = (VaultLabelPromotion[])alPromotions.ToArray(typeof(VaultLabelPromotion));
					}
				}
				catch (VaultDbException vdbe)
				{
					retval = vdbe.StatusCode;
					strMessage = VaultServiceAPISystem.GetErrorString(vdbe.StatusCode);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
					throw new VaultSoapException(vdbe.StatusCode);				
				}
				catch (VaultTreeException vte)
				{
					retval = 1008;
					VaultServiceAPISystem.LogException(vte);
					throw new VaultSoapException(vte.Message);
				}
				catch (Exception e)
				{
					retval = 1108;
					VaultServiceAPISystem.LogException(e);
					throw new VaultSoapException(e.Message);
				}
			}
			
			// Logged for both outcomes before the status check.
			strMessage = VaultServiceAPISystem.GetLogEvent("GetFolderExportRepositoryDelta") + VaultServiceAPISystem.GetErrorString(retval);
			VaultServiceAPISystem.LogMessage(retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage);

			// This exception will be our way of telling the client
			// something bad, but handled, happened in the server.
			// There will be a string describing the issue in the exceptions
			// message. Return that too.
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}

		/// <summary>
		/// Opens a server-side label query and returns a query token and row counts for it. The
		/// session ID and the session user ID are both passed, tying the query to this session and
		/// user.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Open a query on the server for labels")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int BeginLabelQueryForFolderExport(int nRepID, short nLabelTreeType, string strItemPath, long nObjID,
			bool bGetRecursive, bool bGetInherited, ushort nObjTypeFlags,
			long nRowLimit,
			out long nRowsRetrieved, out long nRowsRetrievedRecursive, out string strQryToken)
		{
			string strMessage = string.Empty;
			int retval = 1005;
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				strMessage = VaultServiceAPISystem.GetErrorString(vae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			// All three outputs come straight from BeginLabelQuery through out arguments.
			retval = VaultServiceAPI.BeginLabelQuery(Session.SessionID, nRepID, VaultServiceAPISystem.GetSessionUserID(),
				nLabelTreeType, strItemPath, nObjID, bGetRecursive, bGetInherited, nObjTypeFlags,
				nRowLimit,
				out nRowsRetrieved, out nRowsRetrievedRecursive, out strQryToken);

			strMessage = VaultServiceAPISystem.GetLogEvent("BeginLabelQuery") + VaultServiceAPISystem.GetErrorString(retval);
			VaultServiceAPISystem.LogMessage(retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage);

			// A non-success status becomes a fault.
			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}

		/// <summary>
		/// Applies label promotions gathered by a folder import. The status is returned to the
		/// caller whatever it is, so failures come back as values rather than faults.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Label Promotion from Folder Import")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int PromoteLabelItemsForFolderImport(int nRepID, string strItemPath, long nLabelID, string strLabelName, VaultLabelPromotionItem[] vlpi,
			ref VaultDateTime dtLastChange, out int nIdxFailed, out string strRootPathConflict)
		{
			// -1 and the empty string are the starting values; the out call below overwrites both.
			nIdxFailed = -1;
			strRootPathConflict = string.Empty;
			string strMessage = null;
			int retval = 1005;
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch (VaultAuthException vae)
			{
				strMessage = VaultServiceAPISystem.GetErrorString(vae.StatusCode);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
				throw new VaultSoapException(vae.StatusCode);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			int nUserID = VaultServiceAPISystem.GetSessionUserID();
			// The false flags and the empty date are fixed for this import path. dtLastChange is
			// ref, so the caller's value goes in and the API's value comes back.
			retval = VaultServiceAPI.PromoteLabelItems(nUserID, nRepID, strItemPath, false, nLabelID, strLabelName, vlpi, VaultDate.EmptyDate(), false,
				ref dtLastChange, out nIdxFailed, out strRootPathConflict);

			strMessage = VaultServiceAPISystem.GetLogEvent("PromoteLabelItems") + VaultServiceAPISystem.GetErrorString(retval);
			VaultServiceAPISystem.LogMessage(retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage);

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			// No check on retval here: failure codes are returned as values.
			return retval;
		}

		/// <summary>
		/// Gathers transaction info and branch data for several folder objects at one transaction,
		/// in the same way as GetInfoForFolderExport but for a list of folder IDs.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Retrieve folder objects and txids for folder export.")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetInfoForIndirectFoldersExport(int nRepID, long nTxID, long[] arFolderObjIDs, out VaultFolderExportTxInfo[] arTxIDs, out string[][] arBranchObjIDsTxIDs)
		{
			string strMessage = null;
			int nUserID = VaultServiceAPISystem.GetSessionUserID();

			// Defaults until the out call below replaces them.
			arTxIDs = new VaultFolderExportTxInfo[0];
			arBranchObjIDsTxIDs = null;
			int retval = VaultServiceCodes.EuNonAdminUser;
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					strMessage = VaultServiceAPISystem.GetErrorString(retval);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
					throw new VaultAuthException(retval);
				}
			}
			catch (VaultAuthException vae)
			{
				retval = vae.StatusCode;
				strMessage = VaultServiceAPISystem.GetErrorString(retval);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
				throw new VaultAuthException(retval);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			// No try wraps this call, so its exceptions are not converted here.
			retval = VaultAdminServiceAPI.GetInfoForIndirectFoldersExport(nUserID, nRepID, nTxID, arFolderObjIDs, out arTxIDs, out arBranchObjIDsTxIDs);
			
			strMessage = VaultServiceAPISystem.GetLogEvent("GetInfoForFolderExport") + VaultServiceAPISystem.GetErrorString(retval);
			VaultServiceAPISystem.LogMessage(retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage);

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}

		/// <summary>
		/// Returns the parent paths recorded for one object version at a transaction. Exceptions
		/// from the lookup do not escape directly; they end as a fault carrying whatever status
		/// retval holds.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Get a branch delta from baseline nothing")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetParentPathsFromFolderEntriesByObjVerID(int nRepID, long nObjVerID, long nTxID, out VaultFolderDelta[] vfDeltas)
		{
			string strMessage = null;
			int retval = 1005;
			vfDeltas = null;
			// Written before the auth checks, so rejected callers also produce this entry.
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "VaultAdminService::GetParentPathsFromFolderEntries() started.");

			int nUserID = VaultServiceAPISystem.GetSessionUserID();
			// Set to the denial code so the non-admin branch can log it directly.
			retval = VaultServiceCodes.EuNonAdminUser;
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					strMessage = VaultServiceAPISystem.GetErrorString(retval);
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
					throw new VaultAuthException(retval);
				}
			}
			catch (VaultAuthException vae)
			{
				retval = vae.StatusCode;
				strMessage = VaultServiceAPISystem.GetErrorString(retval);
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, strMessage);
				throw new VaultAuthException(retval);				
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			try
			{
				// 0 is passed as the second argument for this endpoint.
				retval = VaultAdminServiceAPI.GetParentPathsFromFolderEntries(nRepID, 0, nObjVerID, nTxID, out vfDeltas);
			}
			catch(VaultDbException vdbe)
			{
				// The database code is kept in retval and turned into a fault by the check below.
				retval = vdbe.StatusCode;
			}
			catch (Exception e)
			{
				// Other exceptions are only logged; retval then still holds the value set before
				// the call, which the check below turns into a fault.
				VaultServiceAPISystem.LogException(e);
			}
	
			strMessage = VaultServiceAPISystem.GetLogEvent("GetParentPathsFromFolderEntries") + VaultServiceAPISystem.GetErrorString(retval);
			VaultServiceAPISystem.LogMessage(retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage);

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}

		/// <summary>
		/// Returns the detail of one repository transaction for folder export: its user, login,
		/// comment and item list. Non-admin callers skip the lookup and end with a fault carrying
		/// 1005.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Get the detail about a repository's transaction")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int GetTxItemDetailForFolderExport(int nRepID, long nTxID, out int nTxUserID, out string strTxUserLogin, out string strChangeSetComment, out VaultTxDetailHistoryItem[] vtdhiItems)
		{
			int retval = 1005;
			string strMessage = string.Empty;
			VaultTxDetailHistoryItemColl vtdhiiTemp = null;
			nTxUserID = 0;
			// Defaults for the outputs; only the admin path replaces them.
			strTxUserLogin = strChangeSetComment = string.Empty;
			vtdhiItems = null;

			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);
			}
			catch (VaultAuthException vae)
			{
				strMessage = VaultServiceAPISystem.GetErrorString( vae.StatusCode );
				VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, strMessage );
				// Here the fault carries the exception's message rather than its status code.
				throw new VaultSoapException( vae.Message );		
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			int nUserID = VaultServiceAPISystem.GetSessionUserID();
			bool bAdmin = false;
			// A session without the flag counts as non-admin.
			if( Session["SessionAdmin"] != null  )
			{
				bAdmin = (bool)Session["SessionAdmin"];
			}
			if( bAdmin == true )
			{
				// The begin and end dates are filled by GetTxItemDetail but are not returned to
				// the client.
				VaultDateTime vdtBeginDate = VaultDate.EmptyDate();
				VaultDateTime vdtEndDate = VaultDate.EmptyDate();
				// bAdmin is always true on this path, so the API always receives true for it here.
				retval = VaultServiceAPI.GetTxItemDetail(bAdmin, nRepID, nUserID, nTxID, out vdtBeginDate, out vdtEndDate, out nTxUserID, out strTxUserLogin, out strChangeSetComment, out vtdhiiTemp);
				// Only a successful call with a collection fills vtdhiItems; otherwise it stays
				// null.
				if (retval == VaultServiceCodes.Success && vtdhiiTemp != null)
				{
					vtdhiItems = (VaultTxDetailHistoryItem[])vtdhiiTemp.ToArray(typeof(VaultTxDetailHistoryItem));
				}
			}
			
			strMessage = VaultServiceAPISystem.GetLogEvent( "GetTxItemDetail" ) + VaultServiceAPISystem.GetErrorString( retval );
			VaultServiceAPISystem.LogMessage( retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage );

			if (retval != VaultServiceCodes.Success) 
			{
				throw new VaultSoapException(retval);
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}

		/// <summary>
		/// Adds a third-party tool integration definition and returns its new ID. Failures are
		/// logged with their error text before becoming faults.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Add a definition for integration of a 3rd-party tool")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int AddIntegration(int nTypeID, int nRepID, string strConnectString, bool bActive, bool bReadOnly, out int nIntegID)
		{
			int retval = 1005;
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch( VaultAuthException vae )
			{
				VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString( vae.StatusCode ) );
				throw new VaultSoapException( vae.StatusCode );		
			}

			// The start entry uses the shorter ASMX prefix, while the finish entry below uses
			// Admin ASMX; the two other integration methods do the same.
			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");
			
			// -1 is the default until the out call replaces it.
			nIntegID = -1;
			try
			{				
				retval = VaultAdminServiceAPI.AddIntegration( nTypeID, nRepID, strConnectString, bActive, bReadOnly, out nIntegID );				
			}
			catch( VaultDbException vdbe )
			{
				VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString( vdbe.StatusCode ) );
				throw new VaultSoapException( vdbe.StatusCode );				
			}
			// A failure is logged and thrown here, so the later check only ever sees Success.
			if( retval != VaultServiceCodes.Success )
			{
				VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString( retval ) );
				throw new VaultSoapException( retval );
			}
				
			// Only Success reaches this point, so the entry is always Informational.
			string strMessage = "AddIntegration returned:  " + VaultServiceAPISystem.GetErrorString( retval );
			VaultServiceAPISystem.LogMessage( retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage );
			if( retval != VaultServiceCodes.Success )
			{				
				throw new VaultSoapException( retval );
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}

		/// <summary>
		/// Edits an existing integration definition; bSuccess reports the API's own flag alongside
		/// the status.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Edit an existing definition for integration of a 3rd-party tool")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int EditIntegration(int nIntegrationID, string strConnectString, bool bActive, bool bReadOnly, out bool bSuccess)
		{
			int retval = 1005;
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch( VaultAuthException vae )
			{
				VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString( vae.StatusCode ) );
				throw new VaultSoapException( vae.StatusCode );		
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			// false until the API sets it through the out argument.
			bSuccess = false;
			try
			{				
				retval = VaultAdminServiceAPI.EditIntegration( nIntegrationID, strConnectString, bActive, bReadOnly, out bSuccess );				
			}
			catch( VaultDbException vdbe )
			{
				VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString( vdbe.StatusCode ) );
				throw new VaultSoapException( vdbe.StatusCode );				
			}				
			// A non-success status is logged and thrown, so only Success reaches the lines below.
			if( retval != VaultServiceCodes.Success )
			{
				VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString( retval ) );
				throw new VaultSoapException( retval );
			}
				
			string strMessage = "EditIntegration returned:  " + VaultServiceAPISystem.GetErrorString( retval );
			VaultServiceAPISystem.LogMessage( retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage );
			if( retval != VaultServiceCodes.Success )
			{				
				throw new VaultSoapException( retval );
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}
					
		/// <summary>
		/// Deletes an integration definition by ID; bSuccess carries the API's flag back to the
		/// client.
		/// </summary>
		[WebMethod(EnableSession=true, Description="Delete an existing definition for integration of a 3rd-party tool")]
		[SoapHeader("_authHdr", Direction=SoapHeaderDirection.In, Required=true)]
		public int DeleteIntegration(int nIntegrationID, out bool bSuccess)
		{
			int retval = 1005;
			try
			{
				VaultServiceSystem.ValidateToken(_authHdr);

				if ((bool)Session["SessionAdmin"] == false)			//if im not adming and i need to be, throw error
				{
					throw new VaultAuthException(VaultServiceCodes.EuNonAdminUser);
				}
			}
			catch( VaultAuthException vae )
			{
				VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString( vae.StatusCode ) );
				throw new VaultSoapException( vae.StatusCode );		
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

			// false until the out call sets it.
			bSuccess = false;
			try
			{				
				retval = VaultAdminServiceAPI.DeleteIntegration( nIntegrationID, out bSuccess );				
			}
			catch( VaultDbException vdbe )
			{
				VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString( vdbe.StatusCode ) );
				throw new VaultSoapException( vdbe.StatusCode );				
			}				
			// A non-success status is logged and thrown here.
			if( retval != VaultServiceCodes.Success )
			{
				VaultServiceAPISystem.LogMessage( VaultLogEntryType.Error, VaultServiceAPISystem.GetErrorString( retval ) );
				throw new VaultSoapException( retval );
			}
				
			string strMessage = "DeleteIntegration returned:  " + VaultServiceAPISystem.GetErrorString( retval );
			VaultServiceAPISystem.LogMessage( retval == VaultServiceCodes.Success ? VaultLogEntryType.Informational : VaultLogEntryType.Error, strMessage );
			if( retval != VaultServiceCodes.Success )
			{				
				throw new VaultSoapException( retval );
			}

			VaultServiceAPISystem.LogMessage(VaultLogEntryType.Informational, "Admin ASMX: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
			return retval;
		}
		
		#endregion Administration
	} // End of VaultAdminService class definition
} // End of VaultService namespace
