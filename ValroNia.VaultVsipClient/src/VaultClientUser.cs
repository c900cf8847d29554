/*
 * Holds two client-side records. Repository pairs a repository GUID and numeric ID with its server
 * and names itself from the logged-in session when there is one. CheckoutStatus gathers flags and
 * user names describing who has a file checked out. From those flags, the repository's locking
 * option and the user's ExclusiveLocks option, it decides whether a new checkout is allowed.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows.Forms;

namespace ValroNia.VaultVsipClient
{
  internal class Repository
  {
    public readonly Guid Guid;

    public readonly int Id = -1;
    public string Server;

    public string Name
    {
      get
      {
        // The name reads "RepName on Server" only while logged into this GUID; otherwise it is
        // just the server.
        if ( Vault.Instance.IsLoggedInto( Guid ) )
          return Vault.Instance.CI.Repository.RepName + " on " + Server;
        else
          return Server;
      }
    }

    public Repository( Guid guid, string server, int id )
    {
      Guid = guid;
      Server = server;
      Id = id;
    }    
  }

  public class CheckoutStatus
  {
    public bool IsCheckedOutExclusivelyByAnyoneButMe;
    public bool IsCheckedOutByAnyoneButMe;
    public bool IsCheckedOutByMeOnAnotherMachine;
    public bool IsCheckedOutByMeOnThisMachine;
    public bool IsCheckedOutExclusivelyByMe;

    public string ExclusivelyCheckedOutByUser;
    public string CheckedOutByMeOnMachineName;

    private List<string> _checkedOutByUsersList = null;
    private string _checkedOutByUsers = null;

    public string CheckedOutNonExclusivelyByUsers
    {
      get
      {
        // The joined list is cached until AddCheckoutUserName clears it. For example, names x then
        // y give "x, y". With no names added, it stays null rather than empty.
        if ( _checkedOutByUsers == null ) 
        {
          System.Text.StringBuilder sb = new System.Text.StringBuilder();
          
          if ( _checkedOutByUsersList != null )
          {
            int count = 0;
            foreach( string s in _checkedOutByUsersList )
            {
              if ( count > 0 )
                sb.Append( ", " );
              sb.Append( s );
              ++count;
            }
            _checkedOutByUsers = sb.ToString();
          }
        }
        return _checkedOutByUsers;
      }
    }

    public void AddCheckoutUserName( string userName )
    {
      VsipUtility.AssertStringNotEmpty( userName );
      if ( _checkedOutByUsersList == null )
        _checkedOutByUsersList = new List<string>();
      
      _checkedOutByUsersList.Add( userName );
      _checkedOutByUsers = null;
    }

    public int CheckedOutByUsersCount
    {
      get
      {
        if ( _checkedOutByUsersList == null )
          return 0;
        return _checkedOutByUsersList.Count;
      }
    }

    public bool ICanCheckOutThisFile
    {
      get
      {
        VaultClientOperationsLib.ClientInstance ci = Vault.Instance.CI;

        bool exclusiveLocksRequired = false;
        if ( ci != null && ci.TreeCache != null )
        {
            exclusiveLocksRequired = ci.TreeCache.RepositoryOptions.ExclusiveLocksRequired;
        }

        // An exclusive checkout by someone else always gives false. If one other user holds a
        // shared checkout, the result is true only when neither the repository nor the user option
        // demands exclusive locks. When ci is null, neither locking option is checked.
        return ( false == IsCheckedOutExclusivelyByAnyoneButMe &&
                 ( false == IsCheckedOutByAnyoneButMe ||
                   ( false == exclusiveLocksRequired && // if exclusive locks are not forced
                     ( ci == null || false == ci.UserOptions.GetBool( "ExclusiveLocks" ) ) // and I don't have exclusive locks enabled
                   )
                 )
               );
      }
    }
  }
}
