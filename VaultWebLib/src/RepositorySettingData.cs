/*
 * Row type for a per-repository setting grid whose Select makes no service call: it returns
 * whatever object the session holds under a key built from the request's file path, and an empty
 * list when nothing is stored. Some other code must place the rows in the session first and sort
 * them; the public Comparer orders them by repository name.
 */
using System;
using System.Collections;
using System.Web;
using VaultServiceBase;

namespace VaultWebLib
{
	public class RepositorySettingData
	{
		private int _repid;
		private string _repository;
		private string _currentValue;

		public int RepID
		{
			get
			{
				return _repid;
			}
		}

		public string Repository
		{
			get
			{
				return _repository;
			}
		}

		public string CurrentValue
		{
			get
			{
				return _currentValue;
			}
		}
		
		public RepositorySettingData(int repid, string repository, string currentValue)
		{
			_repid = repid;
			_repository = repository;
			_currentValue = currentValue;
		}

		public class Comparer : IComparer
		{
			int IComparer.Compare(object x, object y)
			{
				return string.Compare(((RepositorySettingData) x)._repository, ((RepositorySettingData) y)._repository);
			}
		}

		public static object Select()
		{
			try
			{
				// The key is page-specific: for a request path of "/admin/setting.aspx" it is
				// "/admin/setting.aspx/repsetting". The stored object is returned as it is.
				object k = HttpContext.Current.Session[HttpContext.Current.Request.FilePath + "/repsetting"];
				if(k == null)
					return new ArrayList();
				return k;
			}
			catch(Exception E)
			{
				VaultLogManager.Instance.LogException(E);
				return new ArrayList();
			}
		}
	}
}
