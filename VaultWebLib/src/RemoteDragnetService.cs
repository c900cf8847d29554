/*
 * Wraps the work item tracking web service proxy for the web pages, and each instance holds one
 * connected DragnetWebService. The constructor tries candidate base URLs in turn and throws if
 * none passes the service's CheckLoggedIn: first the server URL from Helpers, then localhost, then
 * the URL in the server's email settings. ConnectTo leaves _dragnetService set only on success.
 * Every wrapper method checks CheckLoggedIn first and returns -1 without a connection, so -1 means
 * either no connection or, for add and modify, a logged exception. The ViaWorker subclasses store
 * their ids at construction so that a delete can later run with no arguments.
 */
using System;
using System.Net;

using VaultServiceBase;
using VaultServiceAPILib;
using VaultWebLib.DragnetService;
using MantisLib;
using VaultPluginLib;
using VaultLib;

namespace VaultWebLib
{
	public class RemoteDragnetService
	{
        private string _dragnetServiceFile = string.Format("{0}/DragnetWebService.asmx", Brander.VirtualWorkItemDirName);
        DragnetWebService _dragnetService;
        /// <summary>
        /// True only while a connection passed its check; ConnectTo clears the field on every
        /// failed attempt.
        /// </summary>
        public bool CheckLoggedIn
        {
            get
            {
                return (_dragnetService != null);
            }
        }
        private bool ConnectTo(string url)
        {
            // A new cookie container on each attempt holds the cookies the service sets, so later
            // calls through this proxy carry them back.
            CookieContainer cookies = new CookieContainer();

            _dragnetService =
                new DragnetWebService();

            _dragnetService.CookieContainer = cookies;

            // Timeout is in milliseconds.
            _dragnetService.Url = url + _dragnetServiceFile;

            if (_dragnetService != null)
            {
                _dragnetService.Timeout = 7200000;  //2 hours
            }

            // Calls are identified by the current ASP.NET session id in the VaultAuth header, so a
            // connection can be made only during a request that has session state.
            _dragnetService.VaultAuthValue = new VaultAuth();
            _dragnetService.VaultAuthValue.VaultSessionID =
                System.Web.HttpContext.Current.Session.SessionID;

            try
            {
                // A service that answers but reports that the caller is not logged in counts the
                // same as an unreachable one.
                if (!_dragnetService.CheckLoggedIn())
                {
                    _dragnetService = null;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged as a warning rather than rethrown, so the constructor
                // can go on to the next URL.
                VaultLogManager.Instance.LogMessage(VaultLogEntryType.Warning, "WEB: Could not connect to  " + _dragnetService.Url + " -- Web Exception " + ex.Message);
                _dragnetService = null;
            }

            return _dragnetService != null;
        }
		public RemoteDragnetService()
		{
            bool gotConnection = false;
            gotConnection = ConnectTo(Helpers.ServerUrl());

            if (!gotConnection)
            {
                // try just localhost
                gotConnection = ConnectTo("http://localhost/");
            }

            // The property queries the admin API on every read, so the email settings may be
            // fetched up to three times here: for this check, for the attempt, and for the error
            // message.
            if (!gotConnection && ItemTrackingUrlFromEmailSettings != null)
            {
                // try the URL from the email settings, hoping that they are correct (can't have done email without)
                gotConnection = ConnectTo(ItemTrackingUrlFromEmailSettings);
            }

            if (!gotConnection)
            {
                VaultLogManager.Instance.LogMessage(VaultLogEntryType.Error, "WEB: Could not connect to the work item tracking web service.  Tried: " + Helpers.ServerUrl() + ", http://localhost/, and " + ItemTrackingUrlFromEmailSettings);
                // No instance exists without a working connection, so callers must handle this
                // exception when constructing, including through the subclasses.
                throw new Exception("Unable to connect to the work item tracking web service.");
            }
		}


        private string ItemTrackingUrlFromEmailSettings
        {
            get
            {
                VaultServerEmailOptions mopts;
                // A non-zero error code, missing options or an empty ServerURL all give null,
                // which the constructor treats as having no third URL to try.
                int err = VaultAdminServiceAPI.GetServerEmailOptions(out mopts);
                if (err == 0 && mopts != null && !string.IsNullOrEmpty(mopts.ServerURL))
                {
                    return Emailer.CleanURL(mopts.ServerURL);
                }

                return null;
            }
        }


        #region Mantis Methods
        public int ListProjects(out MantisProject[] aMantisProjects)
        {
            // The out value is cleared first so that a caller sees null whenever -1 comes back for
            // a missing connection.
            aMantisProjects = null;

            if (!CheckLoggedIn)
                return -1;

            return _dragnetService.ListProjects(
                out aMantisProjects);
        }

        public int GetProject(int nPID, out MantisProject mProject)
        {
            mProject = null;

            if (!CheckLoggedIn)
                return -1;

            return _dragnetService.GetProject(nPID, out mProject);
        }

        public int AddProject(MantisProject mProject)
        {
            if (!CheckLoggedIn)
                return -1;

            // Only add and modify calls catch exceptions, logging them and returning -1; list, get
            // and delete calls let service exceptions reach the caller.
            try
            {
                return _dragnetService.AddProject(mProject);
            }
            catch (Exception e)
            {
                VaultLogManager.Instance.LogException(e);
                return -1;
            }
        }

        public int ModifyProject(MantisProject mProject)
        {
            if (!CheckLoggedIn)
                return -1;
            try
            {
                return _dragnetService.ModifyProject(mProject);
            }
            catch (Exception e)
            {
                VaultLogManager.Instance.LogException(e);
                return -1;
            }
        }

        public int DeleteProject(int nPID)
        {
            if (!CheckLoggedIn)
                return -1;

            // The service's own return code is passed through unchanged.
            return _dragnetService.DeleteProject(
                nPID);
        }

        public int ListGroups(int nPID, out MantisGroup[] aMantisGroups)
        {
            aMantisGroups = null;

            if (!CheckLoggedIn)
                return -1;

            return _dragnetService.ListGroups(
                nPID, out aMantisGroups);
        }

        public int ListMilestones(int pid, out MantisMilestone[] aMantisMilestones)
        {
            aMantisMilestones = null;

            if (!CheckLoggedIn)
                return -1;

            return _dragnetService.ListMilestones(
                pid, out aMantisMilestones);
        }

        public int GetMilestone(int nPID, int nMID, out MantisMilestone mMilestone)
        {
            mMilestone = null;

            if (!CheckLoggedIn)
                return -1;

            return _dragnetService.GetMilestone(nPID, nMID, out mMilestone);
        }

        public int AddMilestone(int nPID, MantisMilestone mMilestone)
        {
            if (!CheckLoggedIn)
                return -1;

            try
            {
                return _dragnetService.AddMilestone(
                    nPID, mMilestone);
            }
            catch (Exception e)
            {
                VaultLogManager.Instance.LogException(e);
                return -1;
            }
        }


        public int ModifyMilestone(int nPID, MantisMilestone mMilestone)
        {
            if (!CheckLoggedIn)
                return -1;

            try
            {
                return _dragnetService.ModifyMilestone(
                    nPID, mMilestone);
            }
            catch (Exception e)
            {
                VaultLogManager.Instance.LogException(e);
                return -1;
            }
        }

        public int DeleteMilestone(int nPID, int nMID)
        {
            if (!CheckLoggedIn)
                return -1;

            return _dragnetService.DeleteMilestone(
                nPID, nMID);
        }

        public int ListCategories(int pid, out MantisCategory[] aMantisCategories)
        {
            aMantisCategories = null;

            if (!CheckLoggedIn)
                return -1;

            return _dragnetService.ListCategories(
                pid, out aMantisCategories);
        }

        public int GetCategory(int nPID, int nCID, out MantisCategory mCategory)
        {
            mCategory = null;

            if (!CheckLoggedIn)
                return -1;

            return _dragnetService.GetCategory(
                nPID, nCID, out mCategory);
        }

        public int AddCategory(int nPID, MantisCategory mCategory)
        {
            if (!CheckLoggedIn)
                return -1;

            try
            {
                return _dragnetService.AddCategory(
                    nPID, mCategory);
            }
            catch (Exception e)
            {
                VaultLogManager.Instance.LogException(e);
                return -1;
            }
        }

        public int ModifyCategory(int nPID, MantisCategory mCategory)
        {
            if (!CheckLoggedIn)
                return -1;


            try
            {
                return _dragnetService.ModifyCategory(
                    nPID, mCategory);
            }
            catch (Exception e)
            {
                VaultLogManager.Instance.LogException(e);
                return -1;
            }
        }

        public int DeleteCategory(int nPID, int nCID)
        {
            if (!CheckLoggedIn)
                return -1;

            return _dragnetService.DeleteCategory(
                nPID, nCID);
        }

        public int ListUsers(int pid, out MantisUser[] aMantisUsers)
        {
            aMantisUsers = null;

            if (!CheckLoggedIn)
                return -1;

            return _dragnetService.ListUsers(
                pid, out aMantisUsers);
        }
        #endregion
	}

	/// <summary>
	/// Keeps the project id given at construction so that DeleteProject() can run later without
	/// arguments; the base constructor connects first and throws if no service is reachable.
	/// </summary>
	public class RemoteDragnetService_DeleteProjectViaWorker : RemoteDragnetService
	{
		private int _nPID;

		public RemoteDragnetService_DeleteProjectViaWorker(int nPID)
			: base() 
		{
			_nPID = nPID;
		}

		public int DeleteProject()
		{
			return DeleteProject(_nPID);
		}
	}

	public class RemoteDragnetService_DeleteMilestoneViaWorker : RemoteDragnetService
	{
		/// <summary>
		/// Set once by the constructor and read only by the parameterless delete.
		/// </summary>
		private int _nPID;
		private int _nMID;

		public RemoteDragnetService_DeleteMilestoneViaWorker(int nPID, int nMID)
			: base() 
		{
			_nPID = nPID;
			_nMID = nMID;
		}

		public int DeleteMilestone()
		{
			return DeleteMilestone(_nPID, _nMID);
		}
	}

	/// <summary>
	/// Works like the project variant, but holds both the project id and the category id for the
	/// later DeleteCategory call.
	/// </summary>
	public class RemoteDragnetService_DeleteCategoryViaWorker : RemoteDragnetService
	{
		private int _nPID;
		private int _nCID;

		public RemoteDragnetService_DeleteCategoryViaWorker(int nPID, int nCID)
			: base() 
		{
			_nPID = nPID;
			_nCID = nCID;
		}

		public int DeleteCategory()
		{
			return DeleteCategory(_nPID, _nCID);
		}
	}
}
