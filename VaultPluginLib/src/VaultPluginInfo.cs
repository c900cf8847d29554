/*
 * Holds one plugin's URL, type, unsigned event value and active flag as settable properties, which
 * start as null, null, zero and false.
 */
using System;
using System.Web;
using System.Web.Hosting;
using VaultLib;
using VaultPluginLib;
using System.Security.Cryptography;

using System.Data.SqlClient;
using System.Web.Services.Protocols;

using System.Web.UI;


namespace VaultPluginLib
{
  /// <summary>
  /// VaultPluginInfo describes a plugin registered in the database
  /// </summary>
  public class VaultPluginInfo
  {
    public VaultPluginInfo()
    {
      URL = null;
      Type = null;
      Events = 0;
      Active = false;
    }

    public string URL { get; set; }

    public string Type { get; set; }

    public ulong Events { get; set; }

    public bool Active { get; set; }
  }
}
