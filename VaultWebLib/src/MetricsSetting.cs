/*
 * Holds four row types for data-bound grids, each wrapping one MantisLib object and passing its
 * values through read-only properties. ProjectData lists the projects of the logged-in user
 * through the admin API. The group, milestone and category rows read the requested project ID and
 * query a new RemoteDragnetService. Each Select returns an ArrayList: a non-zero status returns
 * the list still empty, and an exception is logged before an empty list is returned.
 */
using System;
using System.Collections;
using System.Web;
using VaultServiceAPILib;
using VaultPluginLib;
using VaultServiceBase;

namespace VaultWebLib
{
	public class ProjectData
	{
		private MantisLib.MantisProject _mp;

		public int ID
		{
			get
			{
				return _mp.ID;
			}
		}

		public string Name
		{
			get
			{
				return _mp.Name;
			}
		}

		public string NameHtml
		{
			get
			{
				return _mp.NameHtml;
			}
		}

		public string Description
		{
			get
			{
				return _mp.Description;
			}
		}

		public string DescriptionHtml
		{
			get
			{
				return _mp.DescriptionHtml;
			}
		}

		public bool Active
		{
			get
			{
				return _mp.Active;
			}
		}

		public bool AllowPublicItems
		{
			get
			{
				return _mp.AllowPublicItems;
			}
		}

		public bool AllowExternalSubmission
		{
			get
			{
				return _mp.AllowExternalSubmission;
			}
		}

		private ProjectData(MantisLib.MantisProject mp)
		{
			_mp = mp;
		}

		public static object Select()
		{
			try
			{
				ArrayList l = new ArrayList();

				MantisLib.MantisProjectColl projectcoll;
				// Uses the logged-in user's ID; the rows follow the order of the returned
				// collection, since no sort is applied.
				int ret = VaultAdminServiceAPI.GetUserProjects(Helpers.LoggedInUserID(), true, out projectcoll);
				if(ret != 0)
					return l;					

				foreach(MantisLib.MantisProject mp in projectcoll)
				{
					l.Add(new ProjectData(mp));
				}
				
				return l;
			}
			catch(Exception e)
			{
				VaultLogManager.Instance.LogException(e);
				return new ArrayList();
			}
		}
	}

	/// <summary>
	/// The public fields and the ID setter let the serializer rebuild the object; the private
	/// constructor is only used by Select.
	/// </summary>
	[Serializable]
		public class ProjectPublicGroupData
	{
		public string _name;
		public int _id;

		public string Name
		{
			get
			{
				return _name;
			}
		}
        
		public int ID
		{
			get
			{
				return _id;
			}
            set
            {
                _id = value;
            }
		}
	
		private ProjectPublicGroupData(MantisLib.MantisGroup mg)
		{
			// The display name joins project and group, so group "Developers" in project "Web"
			// shows as "Web: Developers".
			_name = string.Format("{0}: {1}", mg.ProjectName, mg.Name);
			_id = mg.ID;

		}

		public static object Select()
		{
			try
			{
				ArrayList l = new ArrayList();

				int pid = Helpers.RequestedPID();

				// Either value returns the empty list before any service object is created.
				if (pid == -1 || pid == -2) return l;

				RemoteDragnetService service = new RemoteDragnetService();
				MantisLib.MantisGroup[] group;
				int ret = service.ListGroups(Helpers.RequestedPID(),out group);
				if(ret != 0)
					return l;
			
				foreach(MantisLib.MantisGroup mg in group)
				{
					l.Add(new ProjectPublicGroupData(mg));
				}
			
				return l;
			}
			catch(Exception e)
			{
				VaultLogManager.Instance.LogException(e);
				return new ArrayList();
			}
		}
	}

	public class MilestoneData
	{
		private MantisLib.MantisMilestone _mm;

		public int ID
		{
			get
			{
				return _mm.ID;
			}
		}

		public int PID
		{
			get
			{
				return _mm.ProjectID;
			}
		}

		public string Name
		{
			get
			{
				return _mm.Name;
			}
		}

		public string GoalDate
		{
			get
			{
				// The format string starts with a space, so the text begins with a space, then a
				// two-digit day, abbreviated month and four-digit year.
				return String.Format("{0: dd-MMM-yyyy}", _mm.GoalDate);
			}
		}

		public string Description
		{
			get
			{
				return _mm.Description;
			}
		}

		public bool Active
		{
			get
			{
				return _mm.Active;
			}
		}

		private MilestoneData(MantisLib.MantisMilestone mm)
		{
			_mm = mm;
		}

		public static object Select()
		{
			try
			{
				ArrayList l = new ArrayList();

				int pid = Helpers.RequestedPID();

				// Same guard as the group list: these two values skip the service call.
				if (pid == -1 || pid == -2) return l;

				RemoteDragnetService service = new RemoteDragnetService();
				MantisLib.MantisMilestone[] milestone;
				int ret = service.ListMilestones(pid, out milestone);
				if(ret != 0)
					return l;
			
				foreach(MantisLib.MantisMilestone mm in milestone)
				{
					l.Add(new MilestoneData(mm));
				}
			
				return l;
			}
			catch(Exception e)
			{
				VaultLogManager.Instance.LogException(e);
				return new ArrayList();
			}
		}
	}

	public class CategoryData
	{
		private MantisLib.MantisCategory _mc;

		public int ID
		{
			get
			{
				return _mc.ID;
			}
		}
        
		public int PID
		{
			get
			{
				return _mc.ProjectID;
			}
		}

		public string Name
		{
			get
			{
				// The category's Label is what the grid shows as its name.
				return _mc.Label;
			}
		}
        
		public string DeveloperName
		{
			get
			{
				return _mc.DeveloperName;
			}
		}
        
		public string ResolverName
		{
			get
			{
				return _mc.ResolverName;
			}
		}

		/// <summary>
		/// Unlike the other row types here, this constructor is public, so other code can build
		/// category rows.
		/// </summary>
		public CategoryData(MantisLib.MantisCategory mc)
		{
			_mc = mc;
		}

		public static object Select()
		{
			try
			{
				ArrayList l = new ArrayList();

				int pid = Helpers.RequestedPID();

				if (pid == -1 || pid == -2) return l;

				RemoteDragnetService service = new RemoteDragnetService();
				MantisLib.MantisCategory[] category;
				// Uses the pid read above; a non-zero status leaves the list empty.
				int ret = service.ListCategories(pid, out category);
				if(ret != 0)
					return l;
			
				foreach(MantisLib.MantisCategory mc in category)
				{
					l.Add(new CategoryData(mc));
				}
			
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
