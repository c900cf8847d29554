using System;
using System.Web.UI;
using MantisLib;
using MantisServiceAPI;

namespace AlleNo
{
	/// <summary>
	///	create variables persistent to logged in session and then destroy them on detecting a new log in
	/// </summary>
	public class DragnetPage:Page
	{
		protected override void OnPreInit(EventArgs e)
		{
			// Only authenticated requests are mapped to a user id; anonymous requests leave the
			// session untouched.
			if (User.Identity.IsAuthenticated)
			{
				int nCurrUserID = 0;

				if (Session["Login"] == null)
				{
					//FirstTime login
					MantisUserColl ocUsers = null;
					int nErr = MantisServiceAPI.MantisServiceAPI.ListUsers(-1, out ocUsers);
					if (nErr == 0 && ocUsers != null)
					{
						foreach (MantisUser user in ocUsers)
						{
							// First-time lookup compares logins ignoring case, as does the user-change
							// branch below.
							if (string.Compare(user.Login, User.Identity.Name, true) == 0)
							{
								Session["Login"] = User.Identity.Name;
								Session["curr_uid"] = user.ID;
								break;
							}
						}
					}
				}
				else if (string.Compare((string)Session["Login"], User.Identity.Name) != 0)
				{
					// Delete Session Data to prevent data corruption
					Helpers.DeleteSession(Session, false);
					MantisUserColl ocUsers = null;
					int nErr = MantisServiceAPI.MantisServiceAPI.ListUsers(-1, out ocUsers);
					if (nErr == 0 && ocUsers != null)
					{
						foreach (MantisUser user in ocUsers)
						{
							if (string.Compare(user.Login, User.Identity.Name, true) == 0)
							{
								Session["Login"] = User.Identity.Name;
								Session["curr_uid"] = user.ID;
								break;
							}
						}
					}
				}
				
				// Without a matching user curr_uid is not set: no admin tab is shown, and the
				// page's calls for the current user fail as for a session without a login.
				if (Session["curr_uid"] != null)
				{
					nCurrUserID  = (int) Session["curr_uid"];
					// The admin tab flag is refreshed on every request, so a change in admin rights
					// shows up right away.
					Session["EnableAdminTab"] = (MantisServiceAPI.MantisServiceAPI.IsUserGlobalAdmin(nCurrUserID) 
						|| MantisServiceAPI.MantisServiceAPI.IsUserRepositoryAdmin(nCurrUserID) 
						|| MantisServiceAPI.MantisServiceAPI.IsUserProjectAdmin(nCurrUserID));
				}
			}

			base.OnPreInit (e);
		}
	}
}
