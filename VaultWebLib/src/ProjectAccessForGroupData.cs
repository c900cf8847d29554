/*
 * Shows group-to-project access rows and writes changes back through the admin API. The same row
 * type serves two views: Select gives one row per group for the requested project, SelectForGroup
 * one row per project for the requested group. So _id holds a group ID in the first and a project
 * ID in the second, and GroupID and ProjectID both return it. Delete, Update and Insert act on the
 * requested project. A non-zero status is turned into an exception, which each method catches and
 * logs, so callers see at most a false from Update or an empty list.
 */
using System;
using System.Collections;

using MantisLib;
using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;

namespace VaultWebLib
{
	public class ProjectAccessForGroupData
	{
		int _id;
		string _name;
		PermissionVal _rights;
		bool _byDefault;

		public int GroupID
		{
			get
			{
				return _id;
			}
		}

		public int ProjectID
		{
			get
			{
				return _id;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public string Rights
		{
			get
			{
				// Adds the suffix only for rows marked as coming from the project default, which
				// only SelectForGroup can produce.
				if(_byDefault)
					return Helpers.ToString(_rights) + " (Project Default)";
				else
					return Helpers.ToString(_rights);
			}
		}
		
		class Comparer : IComparer
		{
			int IComparer.Compare(object x, object y)
			{
				// A culture-sensitive, case-sensitive compare of the display names, so both views
				// are listed alphabetically.
				return string.Compare(((ProjectAccessForGroupData) x)._name, ((ProjectAccessForGroupData) y)._name);
			}
		}

		ProjectAccessForGroupData(int id, string name, PermissionVal rights, bool byDefault)
		{
			_id = id;
			_name = name;
			_rights = rights;
			_byDefault = byDefault;
		}

		public static object Select()
		{
			try
			{
				ArrayList l = new ArrayList();

				VaultGroupSummary[] g;
				int ret = VaultAdminServiceAPI.GetGroupsWithAssignmentsForProject(Helpers.RequestedPID(), out g);
				if(ret != 0)
					throw new Exception("An error occurred getting Groups for Project: " + Helpers.ErrorMessage(ret));

				foreach(VaultGroupSummary g1 in g)
				{
					if(g1.GroupID != 1) // superadmin has implicit rights for everything
						l.Add(new ProjectAccessForGroupData(g1.GroupID,
							g1.FullName,
							(PermissionVal) g1.AccessInfo.WorkItemProjectAccessLevel, false));
				}

				l.Sort(new Comparer());
				return l;
			}
			catch(Exception e)
			{
				VaultLogManager.Instance.LogException(e);
				return new ArrayList();
			}
		}

		/// <summary>
		/// A failure is logged and swallowed, so the caller cannot tell whether the access was
		/// removed.
		/// </summary>
		public static void Delete(int GroupID)
		{
			try
			{
				int ret = VaultServiceAPILib.VaultAdminServiceAPI.RemoveProjectAccess(Helpers.RequestedPID(), GroupID, true);

				if(ret != 0)
					throw new Exception("An error occurred removing Project Access: " + Helpers.ErrorMessage(ret));
			}
			catch(Exception e)
			{
				VaultLogManager.Instance.LogException(e);
			}
		}

		public static bool Update(string rights, int GroupID)
		{
			PermissionVal access;
			int ret;

			try
			{
				// Maps the page's rights text to a PermissionVal; any other text, including null,
				// becomes NoAccessPermission and is still written.
				switch(rights)
				{
					case "Full Admin": access = PermissionVal.FullAdminPermission; break;
					case "Read Only": access = PermissionVal.ReadOnlyPermission; break;
					case "Modify": access = PermissionVal.ModifyPermission; break;
					default: access = PermissionVal.NoAccessPermission; break;
				}

				ret = VaultAdminServiceAPI.AddProjectAccess(Helpers.RequestedPID(), GroupID, true, access);
				
				if(ret != 0)
					throw new Exception("An error occurred adding Project access: " + Helpers.ErrorMessage(ret));

				return true;
			}
			catch(Exception e)
			{
			VaultLogManager.Instance.LogException(e);
				return false;
			}
		}

		public static void Insert(int gid, PermissionVal access)
		{
			try
			{
				int ret = VaultAdminServiceAPI.AddProjectAccess(Helpers.RequestedPID(), gid, true, access);
				if(ret != 0)
					throw new Exception("An error occurred adding Project Access: " + Helpers.ErrorMessage(ret));
			}
			catch(Exception e)
			{
				VaultLogManager.Instance.LogException(e);
			}
		}

		public static object SelectForGroup()
		{
			try
			{
				ArrayList l = new ArrayList();

				ArrayList r;
				// The returned ArrayList is enumerated as VaultAccessInfo; an element of another
				// type throws in the loop and ends in the empty-list path.
				int ret = VaultAdminServiceAPI.ListProjectAccessByGroup(Helpers.RequestedGID(), out r);
				if(ret != 0)
					throw new Exception("An error occurred getting Project access by group: " + Helpers.ErrorMessage(ret));

				foreach(VaultAccessInfo r1 in r)
				{
					l.Add(new ProjectAccessForGroupData(r1.ID,
						Helpers.ProjectName(r1.ID),
						(PermissionVal) r1.WorkItemProjectAccessLevel, r1.WorkItemProjectAccessType == (int) ProjectAccessType.ProjectDefault));
				}

				l.Sort(new Comparer());
				return l;
			}
			catch(Exception e)
			{
				VaultLogManager.Instance.LogException(e);
				return new ArrayList();
			}
		}
	}
}
