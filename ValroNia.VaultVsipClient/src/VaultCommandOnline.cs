/*
 * Takes the open solution from offline to online. IsAvailable shows the command only when the base
 * class leaves the decision open and the solution's repository is not logged into. DoPerform saves
 * changes, prompts for login and then, while the UI is marked busy, brings the solution and each
 * controlled project online through GoOnline, resolves offline activity and refreshes local state
 * and nodes. GoOnline destroys bindings whose working folders are not handled, adds unbound
 * projects when the solution is bound, and clears the saved offline setting at the end.
 */
using System;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using VaultClientOperationsLib;

namespace ValroNia.VaultVsipClient
{
  internal class VaultCommandOnline : VaultCommandControlled
  {
    public VaultCommandOnline()
    {
    }

    public VaultCommandOnline( SolutionNodeSelection selection )
      : base( selection )
    {
    }

    protected override Microsoft.VisualStudio.OLE.Interop.OLECMDF IsAvailable
    {
      get
      {
        // Any answer other than NINCHED from the base class is final; only NINCHED lets this
        // command decide for itself.
        Microsoft.VisualStudio.OLE.Interop.OLECMDF answer = base.IsAvailable;
        if (answer != Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_NINCHED)
        {
        	return answer;
        }

        // Enabled only when the solution has a repository that is not logged into; in every other
        // case the command is hidden.
        if (Solution.Instance.Repository != null && (false == Vault.Instance.IsLoggedInto( Solution.Instance.Repository.Guid ) )  )
        {
            return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;
        }

        return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_INVISIBLE;        
      }
    }

    protected override void DoPerform()
    {
      // Stops before any login prompt if saving fails.
      if ( false == Solution.SilentSaveChanges() )
        return;
      Vault.Instance.GuiLoginForRepository( Solution.Instance.Repository, false, VaultVsipClient.GetCurrentParentWindowHandle() );
      // The login dialog may be cancelled or fail, so the login is checked again rather than
      // assumed.
      if ( false == Vault.Instance.IsLoggedInto( Solution.Instance.Repository.Guid ) )
        return;

      try
      {
        VaultVsipClient.Instance.GuiSetBusy();
        GoOnline();
        Vault.ResolveOfflineActivity();
        Vault.Instance.CI.LocalRefresh(); // so that the read-only status is refreshed
        SolutionNodeManager.RefreshAllNodes(); // present read-only files in queue if necessary
      }
      finally
      {
        // Runs even when going online throws, so the busy state is always cleared.
        VaultVsipClient.Instance.GuiSetUnBusy();
      }
    }

    private static void GoOnline()
    {
      // When the solution itself is bound, its binding goes online before any project's binding.
      if ( ControlledSolution.Exists )
      {
        try
        {
          ControlledSolution.Instance.GoLive();
        }
        catch ( ProjectWorkingFolderException )
        {
          // If the bad working folder is not handled, the solution binding and every controlled
          // binding among the loaded projects are destroyed. The method then returns without the
          // project pass or the offline setting update.
          if ( !Vault.Instance.HandleBadWorkingFolder( ControlledSolution.Instance ) )
          {
            ControlledSolution.Destroy();
            foreach ( IVsHierarchy hier in SolutionOrProject.GetLoadedControllableProjectList() )
            {
              Project proj = new Project( hier );
              if ( proj.IsControlled )
              {
                ControlledProject cp = (ControlledProject)proj.Controlled;
                ControlledProject.Manager.Destroy( ref cp );
              }
            }

            return;
          }
          else if ( !Vault.Instance.IsLoggedInto( Solution.Instance.Repository.Guid ) ) // they went offline already
            return;
        }
        // if this is the first time I'm going online, ask for pending changes on all files
        ControlledSolution.Instance.UpdateKnownChanges( true );
      }

      // Unbound projects are collected here and added only after every project has been visited.
      System.Collections.Generic.List<Project> projectsToAdd = new System.Collections.Generic.List<Project>();
      foreach ( IVsHierarchy hier in SolutionOrProject.GetLoadedControllableProjectList() )
      {
        {
          Project proj = new Project( hier );
          if ( proj.IsControlled )
          {
            ControlledProject cp = (ControlledProject)proj.Controlled;
            try
            {
              // Either exception below sends the project to HandleBadWorkingFolder. If it is not
              // handled, the binding is destroyed through a ref, which can change cp, and the null
              // test afterwards allows for that. If it is handled but the login is gone, the whole
              // method returns.
              cp.GoLive();
            }
            catch ( ConnectedToTheWrongRepositoryException )
            {
              if ( !Vault.Instance.HandleBadWorkingFolder( cp ) )
                ControlledProject.Manager.Destroy( ref cp );
              else
              {
                if ( !Vault.Instance.IsLoggedInto( Solution.Instance.Repository.Guid ) ) // they went offline already
                  return;
              }
            }
            catch ( ProjectWorkingFolderException )
            {
              if ( !Vault.Instance.HandleBadWorkingFolder( cp ) )
                ControlledProject.Manager.Destroy( ref cp );
              else if ( !Vault.Instance.IsLoggedInto( Solution.Instance.Repository.Guid ) ) // they went offline already
                return;
            }
            // Pending changes are requested per project only without a solution binding; with one,
            // the solution's UpdateKnownChanges(true) has already run above.
            if ( !ControlledSolution.Exists && cp != null )
            {
              // if this is the first time I'm going online, ask for pending changes on all files
              cp.UpdateKnownChanges( true );
            }
          }
          else
          {
            // An unbound project is queued for adding only when the solution has a binding.
            if ( ControlledSolution.Exists )
              projectsToAdd.Add( proj );
          }
        }
      }

      if ( projectsToAdd.Count > 0 )
      {
        foreach ( Project proj in projectsToAdd )
        {
          System.Collections.Generic.List<ControlledProject> cps;
          // Each queued project's add is prepared without a commit, and its change set items go
          // into the internal change set instead.
          ChangeSetItemColl changesetitems = Vault.Instance.AddWithoutCommit( 
            new SolutionNodeSelection( proj.Hierarchy ),
            out cps
            );
          Vault.Instance.AddToInternalChangeSetWithoutDuplicating( changesetitems );
        }
      }

      // Only a run that gets this far clears the saved offline flag; every early return leaves it
      // as it was.
      if ( Vault.Instance.IsLoggedIntoRepository )
        RepositorySettings.SaveOfflineSetting( Vault.Instance.RepositoryGUID, false );
    }
  }
}
