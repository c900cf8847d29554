/*
 * Serves three jobs for one repository: syncing a client's checkout list, preparing file
 * downloads, and checking out files. Each public method opens its own SQL connection, checks the
 * user's repository access and closes the connection when done. GetCheckoutListChanges and
 * CheckOutFiles run inside a transaction that holds the repository's checkout-list lock, so
 * checkout changes and change queries for one repository take turns. PrepareGetFiles loads the
 * current tree and the user's rights, creates a VaultIntDnld, then sends each request to the
 * shelved, external, latest or historical preparer. A preparer that finds content to send
 * registers an item in dl.Items under the response's file token and returns 1590; per-request
 * results live in the responses.
 */
using System;
using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web;
using Microsoft.Win32;
using System.Xml.XPath;
using System.Security.AccessControl;

namespace VaultServiceAPILib
{
  public partial class VaultServiceAPI
  {
    /// <summary>
    /// Returns the checkout-list changes a client lacks. The caller passes the revision and
    /// security-change time it last saw; when either differs from the repository's current values,
    /// the changes are fetched, and on success both ref values advance so the next call starts from
    /// there. When nothing changed, status 0 comes back with both lists null. Other results are the
    /// connection status, 1105 when access is denied, and 1100 when the commit fails.
    /// </summary>
    public static int GetCheckoutListChanges(int nUserID, bool bAdminMode, 
      bool bStrictCheckoutListFiltering, int nRepID, ref long nBaseCheckoutListRevision,
      ref VaultDateTime dtLastSecurityChange,
      out bool bRefreshList, out VaultCheckOutItemColl coList, 
      out VaultCheckOutReleaseColl coRelList)
    {
      int nStatus = 1;

      // Outputs start empty, so every early exit, including the unchanged case, returns null lists
      // and no refresh request.
      coList = null;
      coRelList = null; 
      bRefreshList = false;

      VaultSqlConn dbIntegration = null;
      // When no connection comes back, this status is returned as is; otherwise the access check
      // below replaces it.
      nStatus = VaultServiceAPISystem.GetOpenSqlConn(out dbIntegration);

      if (dbIntegration != null)
      {
        nStatus = CheckUserRepositoryAccess(dbIntegration, nRepID, nUserID, false);
        if (nStatus == 0)
        {
          VaultDateTime dtSecurityChange;
          long nCheckoutLogRevision = 0; // For pre-Version 2.2.2 clients initialize to 0
          

          // Now lock the integration repository table for writing (this is efficient because we are using
          // snapshot isolation). This serializes all checkout and checkin operations 
          // on a per repository basis.
          if (dbIntegration.BeginTransaction())
          {
            dbIntegration.LogMessage(VaultLogEntryType.Diag, "GetCheckoutListChanges: Transaction Started");
            try
            {
              // An exception while taking the lock rolls back and closes the connection before
              // propagating, so the transaction never outlives the call.
              nStatus = VaultSqlSCC.LockCheckoutList(dbIntegration, nRepID, AppLockType.Exclusive);
            }
            catch
            {
              dbIntegration.RollbackTransaction();
              dbIntegration.LogMessage(VaultLogEntryType.Diag, "GetCheckoutListChanges: Transaction Rolled Back");
              dbIntegration.CloseConn();
              throw;
            }

            if (nStatus == 0)
            {
              // Get the current transaction and security change id for this repository.
              // these are automatically wrapped in a transaction in the database.
              // If the user has not logged in yet, you will get back default value. Don't
              // allow this to fail.
              try
              {
                VaultSqlSCC.GetCurrentCheckoutInfo(dbIntegration, nRepID, nUserID, 
                  out nCheckoutLogRevision, out dtSecurityChange);
              }
              catch
              {
                // Falls back to revision 0 and the empty date, so the comparison below still runs
                // against what the client sent.
                nCheckoutLogRevision = 0;
                dtSecurityChange = VaultDate.EmptyDate();
              }

              // Currently the roll forward protocol for Checkout List changes is primitive.
              // It performs historical reconstruct for change state by rolling the history
              // clock to the current time even if the record ordinal has already been reached
              // for the case where the user has permissions to filter the list.
              if ((nCheckoutLogRevision != nBaseCheckoutListRevision) || 
                (dtLastSecurityChange != dtSecurityChange))
              {
                VaultRepository rep = null;

                // Get the current tree and create a new request repository for version info.
                try
                {
                  // The tree supplies SecurityEnabled and the revision ID passed to the change
                  // query; a database or tree-build failure closes the connection and propagates.
                  VaultServiceAPISystem.GetCurrentTree(dbIntegration, nRepID, ref rep);
                }
                catch (VaultDbException)
                {
                  dbIntegration.CloseConn();
                  throw;
                }
                catch (VaultBuildTreeException)
                {
                  dbIntegration.CloseConn();
                  throw;
                }

                try
                {
                  // HACK: If the user's local repository was converted from 2.2.1 or prior to 2.2.2 without
                  // checkout history information give them the entire committed history as if the base transaction
                  // log id is 0.
                  if (nBaseCheckoutListRevision == nCheckoutLogRevision)
                  {
                    // Reaching here with equal revisions means only the security-change time
                    // differed, so the base becomes 0 and the whole history is returned. Example:
                    // the client sends revision 57 with an older security time and the current
                    // revision is 57; the query then runs from 0 to 57.
                    nBaseCheckoutListRevision = 0;
                  }

                  // The security filter is requested only when all four hold: not admin mode,
                  // folder security enabled on the repository, strict filtering asked for, and a
                  // user ID other than 1. Otherwise false is passed to the change query.
                  bool bSecurityFilter = ((false == bAdminMode)  && 
                                          (true == rep.SecurityEnabled) && 
                                          (true == bStrictCheckoutListFiltering ) &&
                                          (nUserID != 1));

                  // Get the changed list and output it.
                  nStatus = VaultSqlSCC.GetFSLockChanges(dbIntegration, bSecurityFilter, nRepID, nBaseCheckoutListRevision,
                                                         nCheckoutLogRevision, rep.RevID, nUserID, out bRefreshList,
                                                         out coList, out coRelList);
                  dbIntegration.LogMessage(VaultLogEntryType.Diag, "VaultServiceAPI::GetCheckoutListChanges() " +
                                                              "Status:" + nStatus.ToString() + " " +
                                                              "UserID:" + nUserID.ToString() + " " +
                                                              "RepID:" + nRepID.ToString() + " " +
                                                              "FolderSecurity:" + rep.SecurityEnabled + " " +
                                                              "BaseList:" + nBaseCheckoutListRevision.ToString() + " " +
                                                              "Target List:" + nCheckoutLogRevision.ToString() + " " +
                                                              "RefreshFlag:" + bRefreshList.ToString());
                  if (nStatus == 0)
                  {
                    // Force an update of the client's local integration database
                    dtLastSecurityChange = dtSecurityChange;
                    // Advancing both ref values only on success is what lets the client's next
                    // call ask for newer changes alone. On failure the caller keeps its values,
                    // except the base, which may already have been reset to 0 above.
                    nBaseCheckoutListRevision = nCheckoutLogRevision;
                  }
                  else
                  {
                    // A failed query must not leave partial results behind, so all three outputs
                    // are cleared.
                    coList = null;
                    coRelList = null;
                    bRefreshList = false;
                  }
                }
                catch (VaultDbException)
                {
                  dbIntegration.CloseConn();
                  throw;
                }
                catch (Exception)
                {
                  dbIntegration.CloseConn();
                  throw;
                }
              }
            }
          }

          // Status 0 here covers both the unchanged case and a successful query, and either way
          // the transaction is committed; a failed commit becomes 1100.
          if (nStatus == 0)
          {
            bool bOK = dbIntegration.CommitTransaction();
            if (false == bOK)
            {
              nStatus = 1100;
            }
            else
            {
              dbIntegration.LogMessage(VaultLogEntryType.Diag, "GetCheckoutListChanges: Transaction Committed");
            }
          }
          else
          {
            // Any non-zero status from the lock or the change query rolls the transaction back;
            // the outputs were already cleared or never set.
            dbIntegration.RollbackTransaction();
            dbIntegration.LogMessage(VaultLogEntryType.Diag, "GetCheckoutListChanges: Transaction Rolled Back");
          }
        }
        else
        {
          // Whatever code the access check returned, it is reported to the caller as 1105.
          nStatus = 1105;
        }
        
        dbIntegration.CloseConn();
      }

      return nStatus;
    }

    /// <summary>
    /// Prepares a get of the latest version. It finds the file in the current tree by folder path
    /// and name and checks rights with help from the folder cache. It can verify that the client's
    /// base version belongs to the file, then copies the tree's file data into the response. A
    /// download is queued only when the client's base differs from the current version, so OK means
    /// the client already has the latest.
    /// </summary>
    private static int PrepareGetFilesLatest(VaultSqlConn conn, VaultUserSecurityRights vusr, VaultRepository rep,
      VaultRequestGetFile request, uint nRightsReqd, VaultIntDnld dl, Hashtable htCheckedFolders)
    {
      VaultFile fileTarget = null;
      VaultResponseGetFile response = (VaultResponseGetFile)request.Response;

      // Initialize Status
      response.Status = VssApi.OK;

      // Check the read folder cache or retrieve the folder
      VaultFindFolderEntry ffeCached = (VaultFindFolderEntry)htCheckedFolders[request.SearchFolderPathHashCode];
      // htCheckedFolders maps a folder path hash to its folder entry, whose ItemData holds the
      // rights already verified for it in this call; a hit also spares the tree lookup.
      VaultFindFolderEntry ffeFolder = ffeCached;
      
      if (ffeFolder == null)
      {
        // On a cache miss the folder is resolved in the current tree; a folder that cannot be
        // found gives 1206.
        ffeFolder = rep.GetFFEObjectByPath(request.SearchFolderPath);
      }

      if (ffeFolder != null)
      {
        // The file is looked up by name inside the resolved folder; no entry of that name gives
        // 1206.
        fileTarget = (VaultFile)(((VaultFolder)ffeFolder.FSObject).GetFolderEntry(request.SearchFileName));

        if (fileTarget == null)
        {
          response.Status = 1206; // VssApi.FILE_NOT_FOUND_IN_REPOSITORY;
        }
        else
        {
          // Security checks
          if ((ffeCached == null) || ((uint)ffeCached.ItemData < nRightsReqd))
          {
            // Folder check is expensive skip if we've already got some rights from
            // the recursive check order
            if (false == CheckPermissions(rep, request.SearchFolderPath, nRightsReqd, vusr))
            {
              // CheckPermissions runs only when the folder was not cached or its cached rights
              // compare numerically below nRightsReqd. For example, cached 1 with 1 required skips
              // it, while cached 1 with 3 required checks again.
              response.Status = 1009; // VssApi.USER_IS_NOT_AUTHORIZED;
            }
          }

          // Once authorized, the required rights are OR'ed into the folder's ItemData and the
          // folder is cached, so later files in the same folder skip the check; for example,
          // stored 1 with 2 required becomes 3.
          if (response.Status == VssApi.OK)
          {
            // Computed inherited rights (typically over existing rights on read)
            ffeFolder.ItemData = ((ffeFolder.ItemData != null) ? ((uint)ffeFolder.ItemData | nRightsReqd) : nRightsReqd);
            htCheckedFolders[request.SearchFolderPathHashCode] = ffeFolder;

            // A non-zero base means the client holds a version locally. It must be a version of
            // this file at the current repository revision, or the status becomes 1107; a database
            // error becomes the status instead of propagating.
            if (request.BaseObjVerID != 0)
            {
              try
              {
                bool bRetVal = true;

                response.Status = VaultSqlSCC.ObjectOwnsObjVerID(conn, rep.RepID, rep.RevID, fileTarget.ID,
                  request.BaseObjVerID, true, ref bRetVal);

                if (bRetVal == false)
                {
                  response.Status = 1107;
                }
              }
              catch (VaultDbException e)
              {
                response.Status = e.StatusCode;
              }
            }
          }

          if (response.Status == VssApi.OK)
          {
            response.ID = fileTarget.ID;
            response.Version = fileTarget.Version;
            response.ObjVerID = fileTarget.ObjVerID;
            response.FileLength = fileTarget.FileLength;
            response.FileCRC = fileTarget.FileCRC;
            response.ModifiedDate = fileTarget.ModifiedDate;
            response.TxDate = fileTarget.TxDate;
            response.EOL = fileTarget.EOL;
            response.FileDeltaLength = fileTarget.FileDeltaLength;
            // DeltaFileInfoIDLength depends on the base: a positive base uses the file's delta
            // info length, zero (nothing held locally) uses the full delta length, and a negative
            // base reports 0.
            if (request.BaseObjVerID > 0)
            {
              response.DeltaFileInfoIDLength = fileTarget.DeltaFileInfoIDLength;
            }
            else if (request.BaseObjVerID == 0)
            {
              response.DeltaFileInfoIDLength = fileTarget.FileDeltaLength;
            }
            else // < 0L - Non Standard (usually for external package exports)
            {
              response.DeltaFileInfoIDLength = 0;
            }

            // Equal IDs mean the client already has the current version, so the status stays OK
            // and nothing is queued. Otherwise 1590 marks the request as queued. A download item
            // built from the request, carrying its file token, is stored under that token in
            // dl.Items and the token is appended to dl.FileTokens.
            if (fileTarget.ObjVerID != request.BaseObjVerID)
            {
              response.Status = 1590;
              
              VaultIntDnldItem item = new VaultIntDnldItem(request);
              item.ItemPath = request.ItemPath;
              item.TargetObjVerID = fileTarget.ObjVerID;
              ((VaultResponseGetFile)item.Response).FileToken = response.FileToken;
              item.FileDeltaLength = fileTarget.FileDeltaLength;
              dl.Items[response.FileToken] = item;
              dl.FileTokens.Add(response.FileToken);
            }
          }
        }
      }
      else
      {
        // We are looking for an existing file so we must have gone off the edge.
        // If we add, users will create wholesale non-destructive changes because
        // copy and rename are not supported.
        response.Status = 1206; // VssApi.FILE_NOT_FOUND_IN_REPOSITORY;
      }

      return response.Status;
    }

    /// <summary>
    /// Prepares one historical get. As for a latest get, the user needs nRightsReqd on the file's
    /// folder (1009 otherwise). Ownership checks for both base and target use the current revision
    /// of the repository.
    /// </summary>
    private static int PrepareGetFilesHistorical(VaultSqlConn conn, VaultUserSecurityRights vusr, 
      int nUserID, VaultRepository rep, VaultRequestGetFile request, string strFileName, 
      uint nRightsReqd, VaultIntDnld dl, Hashtable htCheckedFolders)
    {
      VaultResponseGetFile response = (VaultResponseGetFile)request.Response;

      response.Status = VssApi.OK;

      // Security checks
      if (false == CheckPermissions(rep, request.SearchFolderPath, nRightsReqd, vusr))
      {
        response.Status = 1009; // VssApi.USER_IS_NOT_AUTHORIZED;
        return response.Status;
      }
      
      // nObjVerID stays 0 unless it is resolved from ObjID and Version below, so it also records
      // whether the caller supplied the target itself.
      long nObjVerID = 0;
      
      // A target of 0 means the client named a version number. It is resolved to an object version
      // ID and written back into the request, so the lookups that follow use it.
      if (request.TargetObjVerID == 0)
      {
        try
        {
          response.Status = VaultSqlSCC.GetObjVerID(conn, request.ObjID, request.Version, ref nObjVerID);
          request.TargetObjVerID = nObjVerID;
        }
        catch (VaultDbException e)
        {
          response.Status = e.StatusCode;
        }
      }

      if (response.Status == VssApi.OK)
      {
        // This is the same base ownership check as the latest path, but the ObjID comes from the
        // request because no tree lookup is made here.
        if (request.BaseObjVerID != 0)
        {
          try
          {
            bool bRetVal = true;
            
            response.Status = VaultSqlSCC.ObjectOwnsObjVerID(conn, rep.RepID, rep.RevID, request.ObjID, 
              request.BaseObjVerID, true, ref bRetVal);
            
            if (bRetVal == false)
            {
              response.Status = 1107;
            }
          }
          catch (VaultDbException e)
          {
            response.Status = e.StatusCode;
          }
        }

        if (response.Status == VssApi.OK)
        {
          // Only a target the caller supplied is checked for ownership; one resolved from ObjID
          // and Version above skips this check.
          if (nObjVerID == 0) // Current Target
          {
            try
            {
              bool bRetVal = true;
              
              response.Status = VaultSqlSCC.ObjectOwnsObjVerID(conn, rep.RepID, rep.RevID, request.ObjID, 
                request.TargetObjVerID, true, ref bRetVal);
              
              if (bRetVal == false)
              {
                response.Status = 1107;
              }
            }
            catch (VaultDbException e)
            {
              response.Status = e.StatusCode;
            }
          }
        }
        
        if (response.Status == VssApi.OK)
        {
          // Get the information about the file to download, must switch off target version here
          VaultFile file = null;
          
          try
          {
            // File data is read from the database by target version, not from the tree; any
            // database exception here is reported as 1210 instead of propagating.
            response.Status = VaultSqlSCC.GetFileInfo(conn, nUserID, rep.RepID, 
              request.TargetObjVerID, ref file);
          }
          catch (VaultDbException)
          {
            response.Status = 1210; // VssApi.FILE_IS_DESTROYED;
          }

          if (response.Status == VssApi.OK)
          {
            response.ID = file.ID;
            response.Version = file.Version;
            response.ObjVerID = file.ObjVerID;
            response.FileLength = file.FileLength;
            response.FileCRC = file.FileCRC;
            response.ModifiedDate = file.ModifiedDate;
            response.TxDate = file.TxDate;
            response.EOL = file.EOL;
            response.FileDeltaLength = file.FileDeltaLength;
            if (request.BaseObjVerID > 0)
            {
              response.DeltaFileInfoIDLength = file.DeltaFileInfoIDLength;
            }
            else if (request.BaseObjVerID == 0)
            {
              response.DeltaFileInfoIDLength = file.FileDeltaLength;
            }
            else // < 0L - Non Standard (usually for external package exports)
            {
              response.DeltaFileInfoIDLength = 0;
            }
            
            // Unlike the latest path, the queued item is not built from the request and stores
            // both the base and target IDs itself. Equal target and base leave the status OK with
            // nothing queued.
            if (request.TargetObjVerID != request.BaseObjVerID)
            {
              response.Status = 1590;
              VaultIntDnldItem item = new VaultIntDnldItem();
              item.ItemPath = request.ItemPath;
              item.BaseObjVerID = request.BaseObjVerID;
              item.TargetObjVerID = request.TargetObjVerID;
              item.FileDeltaLength = file.FileDeltaLength;
              dl.Items[response.FileToken] = item;
              dl.FileTokens.Add(response.FileToken);
            }
          }
        }
      }
      
      return response.Status;
    }

        /// <summary>
        /// Prepare to get a shelved file.
        /// </summary>
        private static int PrepareGetShelvedFile(VaultSqlConn conn, VaultRequestGetShelvedFile request, VaultIntDnld dl)
        {
            // Shelved content has no repository version, so the IDs are 0 and the length, CRC and
            // modified date come from the shelved item. The request is always queued with status
            // 1590 under its file token.
            VaultResponseGetFile response = (VaultResponseGetFile) request.Response;

            response.ID = 0;
            response.Version = 0;
            response.ObjVerID = 0;
            response.FileLength = request.Item.FileLength;
            response.FileCRC = request.Item.FileCRC;
            response.ModifiedDate = request.Item.ModifiedDate;
            response.TxDate = null;
            response.EOL = 1;
            response.FileDeltaLength = request.Item.FileLength;
            response.DeltaFileInfoIDLength = request.Item.FileLength;

            response.Status = 1590;

            VaultIntDnldShelvedItem item = new VaultIntDnldShelvedItem(request);
            item.ItemPath = request.ItemPath;
            item.TargetObjVerID = 0;
            ((VaultResponseGetFile)item.Response).FileToken = response.FileToken;
            item.FileDeltaLength = request.Item.FileLength;
            dl.Items[response.FileToken] = item;
            dl.FileTokens.Add(response.FileToken);

            return response.Status;
        }

    /// <summary>
    /// Fetches an external item into a local intermediate file and queues it. Only extern type 1 is
    /// handled: the matching external source's credentials are used to connect, with impersonation
    /// when a user is set, and the path is fetched at the requested version or label. On success
    /// the CRC and length are computed from the fetched file and 1590 is returned. Otherwise the
    /// lookup status comes back, or 2600 when the fetch returned no path.
    /// </summary>
    private static int PrepareGetExternalFiles(VaultSqlConn conn, VaultFSObject vaultObject,
                                               ref VSSOperations vssDBConnection,
                                               VaultRequestGetExternalFile request, VaultIntDnld dl)
    {
      VaultResponseGetFile response = (VaultResponseGetFile)request.Response;

      int nStatus = 1;

      // Get the external item properties
      VaultItemExternInfo externInfo = null;
      try
      {
        // A database error while reading the properties becomes the status instead of propagating.
        nStatus = VaultSqlSCC.GetExternalProperties(conn, vaultObject.ID, out externInfo);
      }
      catch (VaultDbException e)
      {
        nStatus = e.StatusCode;
      }

      // Get the source path
      string filePath = null;
      // A type of 0 or an empty path leaves filePath null, so the properties status is returned
      // with nothing queued.
      if ((nStatus == VssApi.OK) && (externInfo.ExternType != 0) && (externInfo.ExternPath != ""))
      {
        if (externInfo.ExternType == 1)
        {
          VaultExternalSource[] externalSources = null;
          nStatus = VaultSqlSystem.ListExternalSources(conn, out externalSources);
          
          VSSOperations vssDBReader = new VSSOperations();

          // The first source whose ExternalID matches ends the loop whether or not the fetch
          // succeeded. With no match, filePath stays null and the source-list status is returned.
          foreach (VaultExternalSource aSource in externalSources)
          {
            if (aSource.ExternalID == externInfo.ExternID)
            {
              if ((aSource.ImpersonatedUser != null) && (aSource.ImpersonatedUser != string.Empty))
              {
                vssDBReader.ImpersonationUser = aSource.ImpersonatedUser;
                vssDBReader.ImpersonatedPassword = aSource.ImpersonatedPassword;
                vssDBReader.DoImpersonation = true;
              }

              vssDBReader.ConnectToVSSDatabase(aSource.Path, aSource.Username, aSource.Password);
              filePath = vssDBReader.GetFile(externInfo.ExternPath, request.ExternalVersion, request.ExternalLabel, true);

              if (filePath != null)
              {
                break;
              }
              else
              {
                nStatus = 2600;
                break;
              }
            }
          }
        }
      }

      if (filePath != null)
      {
        response.ID = 0;
        response.Version = 0;
        response.ObjVerID = 0;

        FileCRC32 crc32 = new FileCRC32();
        // The CRC and length describe the fetched intermediate file, which the queued item keeps
        // in IntermediateFilePath.
        response.FileCRC = crc32.GetCRC(filePath);

        FileInfo fileInfo = new FileInfo(filePath);
        response.FileLength = fileInfo.Length;
 
        response.ModifiedDate = null;
        response.TxDate = null;
        response.EOL = 0;
        response.FileDeltaLength = 0;
        response.Status = 1590;

        VaultIntDnldExternalItem item = new VaultIntDnldExternalItem(request);
        item.ItemPath = request.ItemPath;
        item.TargetObjVerID = 0;
        ((VaultResponseGetFile)item.Response).FileToken = response.FileToken;
        item.FileDeltaLength = response.FileLength;
        item.IntermediateFilePath = filePath;
        dl.Items[response.FileToken] = item;
        dl.FileTokens.Add(response.FileToken);

        return response.Status;
      }

      return nStatus;
    }

    /// <summary>
    /// Builds a download set. An empty request array returns 1007 without touching the database,
    /// and a connection failure throws VaultDbException. On success dl is replaced by a new
    /// download whose ID also goes back through strDownloadID, and each non-null request gets its
    /// own response. bShelve is tested before bExternal; otherwise TargetObjVerID decides between
    /// latest and historical.
    /// </summary>
    public static int PrepareGetFiles(int nUserID, int nRepID, object[] requests, 
      bool bShelve, bool bExternal, ref string strDownloadID, ref VaultIntDnld dl)
    {
      int nStatus = 1007;
      string strFileName = null;
      string strFolder = null;

      // Quick bypass check
      int nNumFiles = requests.Length;
      if (nNumFiles > 0)
      {
        VaultSqlConn dbIntegration = null;
        nStatus = VaultServiceAPISystem.GetOpenSqlConn(out dbIntegration);

        if (nStatus == VssApi.OK)
        {
          nStatus = CheckUserRepositoryAccess(dbIntegration, nRepID, nUserID, false);
        
          if (nStatus == VssApi.OK)
          {
            // Now create a request repository for Version Information.
            VaultRepository repository = null;

            try
            {
              VaultServiceAPISystem.GetCurrentTree(dbIntegration, nRepID, ref repository);
            }
            catch (VaultDbException)
            {
              dbIntegration.CloseConn();
              throw;
            }
            catch (VaultBuildTreeException)
            {
              dbIntegration.CloseConn();
              throw;
            }

            // Establish user permissions on the tree
            VaultUserSecurityRights vusr = new VaultUserSecurityRights(nUserID, true);
            // Rights are loaded once for the whole batch; if loading fails, that status is
            // returned and no download is created.
            nStatus = vusr.LoadPermissions(dbIntegration, repository);

            // Now create the tokens
            if (nStatus == VssApi.OK)
            {
              dl = new VaultIntDnld();
              // The ID generated by the new download goes back to the caller and is stored again
              // in dl.
              strDownloadID = dl.DownloadID;

              dl.RepID = nRepID;
              dl.DownloadID = strDownloadID;
              // CurrRevID records the tree revision that every check in this call used.
              dl.CurrRevID = repository.RevID;

              VaultRequestGetFile request = null;
              VaultResponseGetFile response = null;

              // Temporary cache used for optimized folder security verification.
              // Use a relatively small cache for performance.
              Hashtable htCheckedFolders = new Hashtable(13);

              if (bShelve)
              {
                // foreach casts each element to the shelved request type, so in this mode the
                // array must hold only that type; elements without a shelved item get no response.
                foreach (VaultRequestGetShelvedFile getShelvedFile in requests)
                {
                  if ((getShelvedFile != null) && (getShelvedFile.Item != null))
                  {
                    response = new VaultResponseGetFile();
                    ((VaultRequestItem)getShelvedFile).Response = (VaultResponseItem)response;
                  
                    // Clean the item path
                    ((VaultRequestItem)getShelvedFile).ItemPath = VaultServiceSQL.VaultServiceSQLSystem.MakeCheckedPath(((VaultRequestItem)getShelvedFile).ItemPath);

                    // Parse the file name
                    try
                    {
                      // A path that cannot be parsed gets the parser's status in its response and
                      // is skipped, and the batch continues.
                      VaultServiceAPISystem.ParseAbsoluteName(((VaultRequestItem)getShelvedFile).ItemPath, out strFolder, out strFileName);
                    }
                    catch (VaultParseException exc)
                    { 
                      response.Status = exc.StatusCode;
                      continue;
                    }

                    getShelvedFile.SearchFileName = strFileName;
                    getShelvedFile.SearchFolderPath = strFolder;

                    response.Status = VaultServiceAPI.PrepareGetShelvedFile(dbIntegration, getShelvedFile, dl);
                  }
                }
              }
              else if(bExternal)
              {
                VSSOperations vssDBConnection = null;

                foreach (VaultRequestGetExternalFile extRequest in requests)
                {
                  if (null != extRequest)
                  {
                    request = extRequest;
                    response = new VaultResponseGetFile();
                    request.Response = response;

                    // Clean the item path
                    request.ItemPath = VaultServiceSQL.VaultServiceSQLSystem.MakeCheckedPath(request.ItemPath);

                    // Parse the file name
                    try
                    {
                      VaultServiceAPISystem.ParseAbsoluteName(request.ItemPath, out strFolder, out strFileName);
                    }
                    catch (VaultParseException exc)
                    { 
                      response.Status = exc.StatusCode;
                      continue;
                    }
                    request.SearchFileName = strFileName;
                    request.SearchFolderPath = strFolder;

                    VaultFSObjects vaultObjects = null;
                    int errCode = 0;
                    // The lookup returns every object along the path, and the last one is passed
                    // on as the external item. Read right 1 on the parent folder is required, and
                    // that check overrides the lookup status.
                    response.Status = repository.GetObjectsByPath(request.ItemPath, out vaultObjects, out errCode);

                    if (false == CheckPermissions(repository, request.SearchFolderPath, 1u, vusr))
                    {
                      response.Status = 1009; // VssApi.USER_IS_NOT_AUTHORIZED;
                    }
                    else if (response.Status == VssApi.OK)
                    {
                      response.Status = PrepareGetExternalFiles(dbIntegration,
                                                    vaultObjects[((ArrayList)vaultObjects).Count-1],
                                                    ref vssDBConnection, extRequest, dl);
                    }

                    if ((response.Status != VssApi.OK) && (response.Status != 1590))
                    { // Global failure
                      // Counteract obfuscation status conflict for get latest. If one request partially fails
                      // it is still OBJECT_IN_DELTASET or the user will think they got the entire selection. 
                      // Historicals that fail are global.

                      nStatus = response.Status;
                    }
                  }
                }
              }
              else
              { // Regular
                // For regular requests, results go only into the responses, so the returned status
                // stays OK from the rights load even when some requests fail.
                foreach (VaultRequestGetFile regRequest in requests)
                {
                  if (regRequest != null)
                  {
                    request = regRequest;
                    response = new VaultResponseGetFile();
                    request.Response = response;

                    // Clean the item path
                    request.ItemPath = VaultServiceSQL.VaultServiceSQLSystem.MakeCheckedPath(request.ItemPath);

                    // Parse the file name
                    try
                    {
                      VaultServiceAPISystem.ParseAbsoluteName(request.ItemPath, out strFolder, out strFileName);
                    }
                    catch (VaultParseException exc)
                    { 
                      response.Status = exc.StatusCode;
                      continue;
                    }
                    request.SearchFileName = strFileName;
                    request.SearchFolderPath = strFolder;
                    
                    // Doesn't need dab revision tree lookup optimization because
                    // all items are latest so they have to be in the modified table
                    if (request.TargetObjVerID == -1)
                    {
                      // TargetObjVerID -1 selects the latest path; any other value, 0 included,
                      // takes the historical path.
                      response.Status = PrepareGetFilesLatest(dbIntegration, vusr, repository,
                        request, 1u, dl, htCheckedFolders);
                    }
                    else
                    {
                      response.Status = PrepareGetFilesHistorical(dbIntegration, vusr, nUserID, 
                        repository, request, strFileName, 1u, dl, htCheckedFolders);
                    }
                  }
                }
              }
            }
          }

          dbIntegration.CloseConn();
        }
        else
        {
          throw new VaultDbException(nStatus);
        }
      }

      return (nStatus);
    }

    #region Check Out

    /// <summary>
    /// Checks out a batch of items for the current login's user in one transaction under a
    /// checkout-list lock. Each request is validated, and each accepted one becomes an element of
    /// one XML document that a single stored-procedure call applies. Per-item problems go into each
    /// response, and only batch-level failures change the returned status and roll back. Errors
    /// that the procedure reports per item are applied after commit, by request index.
    /// </summary>
    public static int CheckOutFiles(int nRepID, VaultRequestCheckOut[] vrcCheckOuts)
    {
      // Jump out if we have an empty set
      int nStatus = VssApi.OK;
      
      // An empty array returns OK without opening a connection.
      if (vrcCheckOuts.Length > 0)
      {
        int nCurrUserID = VaultLoginInfo.Current.LoginVaultUser.UserID;

        // Get User and database connections
        VaultSqlConn dbIntegration = null;
        nStatus = VaultServiceAPISystem.GetOpenSqlConn(out dbIntegration);
        if (nStatus == VssApi.OK)
        {
          nStatus = CheckUserRepositoryAccess(dbIntegration, nRepID, nCurrUserID, false);
          if (nStatus == VssApi.OK)
          {
            // Get the Tree and callers rights
            VaultRepository rep = null;
            VaultUserSecurityRights vaultUser = null;
            
            if (nStatus == VssApi.OK)
            {
              try
              {
                VaultServiceAPISystem.GetCurrentTree(dbIntegration, nRepID, ref rep);
              }
              catch (VaultDbException)
              {
                dbIntegration.CloseConn();
                throw;
              }
              catch (VaultBuildTreeException)
              {
                dbIntegration.CloseConn();
                throw;
              }
            }

            if (nStatus == VssApi.OK)
            { 
              // Check out all the files using the giant XML hack
              int nCheckoutListModified = -1; // -1 means unlocked
              HybridDictionary htErrors = null;

              VaultRequestCheckOut coRequest = null;
              VaultRequestCheckOut coLocked = null; // last request in the lock document; its comment goes with the batch
              VaultResponseItem coResponse = null;

              // Not lazy instantiation to avoid pre-emptive locking.
              if (dbIntegration.BeginTransaction())
              {
                dbIntegration.LogMessage(VaultLogEntryType.Diag, "CheckOutFiles: Transaction Started");
                // This lock type differs from the exclusive lock taken in GetCheckoutListChanges.
                // A failure to take it rolls back and closes the connection before propagating.
                try
                {
                  // Transaction start. Lock Out the Entire Integration DB for CheckLists.
                  nStatus = VaultSqlSCC.LockCheckoutList(dbIntegration, nRepID, AppLockType.PreexclusiveNotShelved);
                }
                catch
                {
                  dbIntegration.RollbackTransaction();
                  dbIntegration.LogMessage(VaultLogEntryType.Diag, "CheckOutFiles: Transaction Rolled Back");
                  dbIntegration.CloseConn();
                  throw;
                }

                HybridDictionary pendingTransactionObjects = null;

                if (nStatus == VssApi.OK)
                {
                  // These are objects that pending transactions touch at the current revision; any
                  // item whose path includes one is refused with 1228 below.
                  nStatus = VaultSqlSCC.GetPendingTransactionObjects(dbIntegration, nRepID, rep.RevID, 
                    out pendingTransactionObjects);
                }

                // The lock document is built from resource format strings: an open root, one
                // formatted element per accepted request, and a close root.
                if (nStatus == VssApi.OK)
                {
                  // Declare Transaction Arguments:
                  // The gargantuan XML Doc
                  string strXmlLockItems = VaultServiceAPISystem.GetResourceString("SqlXmlLockItems");
                  
                  // Output variables from sproc
                  VaultFSObjects arrVaultObjects = null;

                  // Source of ObjVerID Overwrite Problem - Thread abort in SP changes arg values.
                  long nHashBuddy0 = 0;
                  // These hold the two Int64 halves of an MD5 of each item's search path, which go
                  // into its XML element.
                  long nHashBuddy1 = 0;
                  StringBuilder sbXMLTmp = new StringBuilder();

                  sbXMLTmp.Append(VaultServiceAPISystem.GetResourceString("SqlXmlOpenRoot"));
                  vaultUser = new VaultUserSecurityRights(nCurrUserID, true);
                  // If loading rights fails, validation is skipped, but the XML still gets closed
                  // and the non-OK status prevents the procedure call.
                  nStatus = vaultUser.LoadPermissions(dbIntegration, rep);

                  if (nStatus == VssApi.OK)
                  {
                    // Check Permissions and objects before locking
                    for (int i = 0; i < vrcCheckOuts.Length; i++)
                    {
                      coRequest = vrcCheckOuts[i];
                      if (null != coRequest)
                      {
                        coResponse = coRequest.Response = new VaultResponseItem();
                        
                        // Requests with CheckOutType None are answered OK and left out of the
                        // document. Others start at 1601, which the path lookup's status then
                        // replaces.
                        if (coRequest.CheckOutType != VaultCheckOutTypes.None)
                        {
                          coResponse.Status = 1601;
                        }
                        else
                        { // Nothing to do but return status.
                          coResponse.Status = VssApi.OK;
                          continue;
                        }
                        coRequest.ItemPath = VaultServiceSQL.VaultServiceSQLSystem.MakeCheckedPath(coRequest.ItemPath);
  
                        // Get the tree this way to ensure we don't get locked to the same Vault Object Collection
                        int nObjCount = 0;
                        coResponse.Status = rep.GetObjectsByPath(coRequest.ItemPath, out arrVaultObjects, out nObjCount);
                        if (coResponse.Status == VssApi.OK)
                        {
                          // The leaf is the last object on the path and its parent folder is the
                          // one before it; both IDs go into the XML element.
                          int nLastObj = ((ArrayList)arrVaultObjects).Count - 1;
                          int nLastFolder = nLastObj - 1;

                          // Checking out requires rights 3 on the item path, and that check comes
                          // before the other refusals.
                          if (false == CheckPermissions(rep, coRequest.ItemPath, 3u, vaultUser))
                          {
                            coResponse.Status = 1009;
                          }
                          else if (nObjCount != 0)
                          {
                            // A non-zero count from the path lookup is refused with 1212, and a
                            // folder as the leaf is refused with 1205.
                            coResponse.Status = 1212;
                          }
                          else if (arrVaultObjects[nLastObj].Type == VaultFSObjectType.Folder)
                          {
                            coResponse.Status = 1205;
                          }
                          else
                          {
                            // Any object on the path, folder or leaf, that appears in a pending
                            // transaction blocks the item.
                            if (pendingTransactionObjects.Count > 0)
                            {
                              foreach (VaultFSObject currObj in ((ArrayList)arrVaultObjects))
                              {
                                if (pendingTransactionObjects.Contains(currObj.ID))
                                {
                                  coResponse.Status = 1228;
                                  break;
                                }
                              }
                            }

                            if (coResponse.Status == VssApi.OK)
                            {
                              // Generate Params that change per Item
                              VaultLib.Misc.ConvertStringToMD5BufferSqlInt64s(coRequest.SearchItemPath,
                                out nHashBuddy0, out nHashBuddy1);

                              // The request index i is written into the element, and errors
                              // returned by the procedure are keyed by that index, which is how
                              // they find their way back to vrcCheckOuts after commit.
                              sbXMLTmp.AppendFormat(strXmlLockItems, i,
                                                   arrVaultObjects[nLastObj].ID, coRequest.TargetObjVerID, // Leaf
                                                   arrVaultObjects[nLastFolder].ID, // Folder
                                                   coRequest.CheckOutType,
                                                   HttpUtility.HtmlEncode(coRequest.ItemPath),
                                                   HttpUtility.HtmlEncode(coRequest.LocalPath),
                                                   nHashBuddy0, nHashBuddy1);
                              coLocked = coRequest;
                            }
                          }
                        }
                      }
                    }
                  }

                  sbXMLTmp.Append(VaultServiceAPISystem.GetResourceString("SqlXmlCloseRoot"));

                  string strXmlLockList = sbXMLTmp.ToString();

                  // When no element was added, the document matches the database's empty-XML
                  // resource and no call is made. nCheckoutListModified then stays -1 and the
                  // transaction commits with nothing locked.
                  if ((nStatus == VssApi.OK) && (strXmlLockList != dbIntegration.GetDbResource("EmptyXml")))
                  {
                    // Do Stored Procedure Call
                    try
                    {
                      // Comment and MiscInfo come from the last accepted request only. A database
                      // exception's status code becomes the result; any other exception is logged
                      // and becomes 1103.
                      nStatus = VaultSqlSCC.CheckOutItems(dbIntegration, nCurrUserID, nRepID,
                                                           VaultLoginInfo.Current.LoginHostname, strXmlLockList,
                                                           coLocked.Comment, coLocked.MiscInfo,
                                                           out nCheckoutListModified, out htErrors);
                    }
                    catch (VaultDbException exVLT)
                    {
                      nStatus = exVLT.StatusCode;
                    }
                    catch (Exception exLoginInternal)
                    {
                      dbIntegration.LogException(exLoginInternal);
                      nStatus = 1103;
                    }
                  }
                  //else already set by inner logic
                }
              }
              // Put Internal Checkout DB Commit code here following guidline
              if (nStatus == VssApi.OK)
              {
                bool bOK = dbIntegration.CommitTransaction();
                if (bOK)
                {
                  dbIntegration.LogMessage(VaultLogEntryType.Diag, "CheckOutFiles: Transaction Committed");
                  // The checkout-change trigger fires only after a successful commit, and only
                  // when the procedure changed nCheckoutListModified from -1.
                  if (nCheckoutListModified != -1)
                  {
                    VaultServiceAPISystem.GenerateEventTriggerPlugins(
                      new VaultTriggerEventCheckOutChange(nCheckoutListModified, nCurrUserID));
                  }
                  if (htErrors != null)
                  {
                    // Post Update fix up errors when request is unlocked.
                    foreach (DictionaryEntry deEntry in htErrors)
                    {
                      // Each error entry pairs a request index with a status, and that status
                      // overwrites the one set during validation.
                      coRequest = vrcCheckOuts[(int)deEntry.Key];
                      if (coRequest != null)
                      {
                        coResponse = coRequest.Response;
                        if (coResponse != null)
                        {
                          coResponse.Status = (int)deEntry.Value;
                        }
                      }
                    }
                  }
                }
                else
                {
                  // A failed commit reports 1100 and skips both the trigger and the error fix-up.
                  nStatus = 1100;
                }
              }
              else
              {
                // Any batch-level failure rolls back and undoes the procedure's changes, while the
                // per-item responses keep their validation statuses.
                dbIntegration.RollbackTransaction();
                dbIntegration.LogMessage(VaultLogEntryType.Diag, "CheckOutFiles: Transaction Rolled Back");
              }
            }
            else
            {
              nStatus = 1105;
            }
          }

          dbIntegration.CloseConn();
        }

        // Delete old checkoutlsits here...
        if (nStatus == VssApi.OK)
        {
          // Old checkoutlists have to be deleted outside of transactions because of SQL2000 bugs.
          // table must be kept in LogDate order for the race conditions to work.
          DeleteOldCheckoutLists(nRepID);
        }
      }

      return (nStatus);
    }

    #endregion
  }
}
