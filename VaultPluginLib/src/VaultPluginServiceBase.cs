/*
 * Base class for ASMX plugin services. Its PluginTriggerEvent web method logs each incoming event
 * and passes it, along with the current request, to the overridable OnPluginTriggerEvent, which
 * returns 0 unless a subclass changes it. Subclasses can check the caller's GUID with
 * DoSecurityTokenCheck, which compares it against the SecurityToken app setting, read on demand
 * and cached under a lock. The three overloads of that check chain from the current HTTP context
 * to the request to an origin string used for logging.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.Services;
using System.IO;

using System.Data.SqlClient;
using System.Web.Services.Protocols;

using System.Threading;

namespace VaultPluginLib 
{
  [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, Name = "VaultPluginService", Namespace = @"http://www.dorlaren.com/schemas/vaultplugin/")]
  [WebService(Namespace = "http://www.dorlaren.com/schemas/vaultplugin/")] 
  public abstract class VaultPluginServiceBase : WebService
  {
    /// <summary>
    /// Stays null until a parsable SecurityToken setting is read. After that, configuration is not
    /// read again.
    /// </summary>
    protected Guid? _guidSecurityToken = null;
    protected object _objSecurityTokenLock = new object();
    protected object _objInvalidCountLock = new object();
    /// <summary>
    /// Counts rejected tokens for this instance and is capped at short.MaxValue so it cannot wrap.
    /// </summary>
    protected short _nPluginEventInvalidTokenCount = 0;

    public VaultPluginServiceBase()
    {
    }

    public virtual Guid SecurityToken
    {
      get
      {
        lock (_objSecurityTokenLock)
        {
          if (_guidSecurityToken.HasValue)
          {
            return _guidSecurityToken.Value;
          }

          try
          {
            string strSecurityToken = ConfigurationManager.AppSettings["SecurityToken"];

            if (!string.IsNullOrEmpty(strSecurityToken))
            {
              // An unparsable value throws and is logged, so the setting is read again on the
              // next access.
              _guidSecurityToken = new Guid(strSecurityToken);
            }
          }
          catch
          {
            VaultLib.SimpleLogger.Log.WriteLine(null, "The SecurityToken setting could not be parsed.");
          }

          // A missing or unparsable setting yields Guid.Empty, which DoSecurityTokenCheck rejects
          // for any incoming token.
          return (_guidSecurityToken.HasValue) ? _guidSecurityToken.Value : new Guid();
        }
      }
    }

    protected short IncrementInvalidTokenCount()
    {
      short nCount = 0;
      lock (_objInvalidCountLock)
      {
        if (_nPluginEventInvalidTokenCount < short.MaxValue)
        {
          ++_nPluginEventInvalidTokenCount;
        }

        nCount = _nPluginEventInvalidTokenCount;
      }

      return nCount;
    }

    protected int DoSecurityTokenCheck(Guid guidSecurityToken, string strCalleeMethod, string strUserRequestOrigin)
    {

      int nReturn = 0;
      Guid guidExpectedToken = this.SecurityToken;
      // An empty expected token rejects every call, including one that passes Guid.Empty.
      // Rejection returns 1027, and a match returns 0.
      if (guidExpectedToken == Guid.Empty || guidExpectedToken != guidSecurityToken)
      {
        nReturn = 1027;
        short nCount = IncrementInvalidTokenCount();
        // Rejections 1 to 4 are logged plainly. From the fifth on, the log also gives the count
        // and the reply is delayed.
        if (nCount < 5)
        {
          VaultLib.SimpleLogger.Log.WriteLine(null, "Invalid security token {0} in {1}{2}.",
                                              guidSecurityToken, strCalleeMethod,
                                              (!string.IsNullOrEmpty(strUserRequestOrigin)) ? " from " + strUserRequestOrigin : string.Empty);
        }
        else // repeated invalid tokens slow down the response
        {
          VaultLib.SimpleLogger.Log.WriteLine(null, "Invalid security token {0} in {1}{2} has been used {3} times.  Changing response times.",
                                              guidSecurityToken, strCalleeMethod,
                                              (!string.IsNullOrEmpty(strUserRequestOrigin)) ? " from " + strUserRequestOrigin : string.Empty,
                                              nCount);

          // Blocks the request thread for five seconds before 1027 is returned.
          System.Threading.Thread.Sleep(5000);
        }
      }
      return nReturn;
    }


    protected int DoSecurityTokenCheck(Guid guidSecurityToken, string strCalleeMethod, HttpRequest request)
    {
      string strUserRequestOrigin = null;
      if (request != null)
      {
        // The origin reads like "name (address)", or "(address)" when no host name is known.
        strUserRequestOrigin = string.Format("{0}({1})", ((request.UserHostName != null) ? request.UserHostName + " " : string.Empty),
                                                                ((request.UserHostAddress != null) ? request.UserHostAddress : string.Empty));
      }
      return DoSecurityTokenCheck(guidSecurityToken, strCalleeMethod, strUserRequestOrigin);
    }

    protected int DoSecurityTokenCheck(Guid guidSecurityToken, string strCalleeMethod)
    {
      HttpRequest request = null;
      // Outside an HTTP request, no origin is logged.
      if (HttpContext.Current != null && HttpContext.Current.Request != null)
      {
        request = HttpContext.Current.Request;
      }

      return DoSecurityTokenCheck(guidSecurityToken, strCalleeMethod, request);
    }

    /// <summary>
    /// simple string write to file for QA purposes
    /// </summary>
    /// <param name="strFilePath"></param>
    /// <param name="strMsg"></param>
    /// <returns></returns>
    protected bool CreateTestFile(string strFilePath, string strMsg)
    {
      bool bRetVal = false;
      try
      {
        FileMode myMode = FileMode.OpenOrCreate;

        // Append creates the file when it is missing and writes at its end, so the OpenOrCreate
        // value above has no effect.
        myMode = FileMode.Append;

        FileStream oFileStream = new FileStream(strFilePath, myMode, FileAccess.Write);

        TextWriter fileWriter = new StreamWriter(oFileStream);

        // WriteLine adds its own newline after this CRLF, so entries are separated by a blank
        // line.
        string s = strMsg + " @ " + DateTime.Now.ToString() + "\r\n";
        fileWriter.WriteLine(s);

        fileWriter.Flush();

        fileWriter.Close();

        bRetVal = true;
      }
      catch (Exception )
      {
      }

      // Any failure opening or writing the file is caught and reported only as false.
      return bRetVal;
    }

    /// <summary>
    /// Override this as a call back for triggers.
    /// </summary>
    /// <param name="request">the HTTP request of the current call</param>
    /// <param name="guidSecurity">security token passed by the caller</param>
    /// <param name="vte">the trigger event</param>
    /// <returns>0 by default</returns>
    protected virtual int OnPluginTriggerEvent(HttpRequest request, Guid guidSecurity, VaultLib.VaultTriggerEvent vte)
    {
      return 0;
    }

    /// <summary>
    /// This is the actual web service call that is passed the trigger event
    /// </summary>
    /// <param name="guidSecurityToken">security token the caller has to match, defined in the web.config as the SecurityToken</param>
    /// <param name="vte">VaultTriggerEvent describing the event</param>
    /// <returns>the result of OnPluginTriggerEvent</returns>
    [WebMethod(EnableSession = false)]
    public int PluginTriggerEvent(Guid guidSecurityToken, VaultLib.VaultTriggerEvent vte)
    {
      VaultLib.SimpleLogger.Log.WriteLine("plugin", "PluginEvent: {0}", (vte != null) ? vte.ToString() : "Trigger Event was null");
      // The event is logged before the subclass callback runs. No token check happens here unless
      // the override performs one.
      return OnPluginTriggerEvent(Context.Request, guidSecurityToken, vte);
    }

  }
}
