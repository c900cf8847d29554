using MantisLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// What a node of the work item tree stands for: its project and, for a saved query, the
	/// query's ID (-1 for the built-in nodes). QueryFilter is the last filter run from the node.
	/// </summary>
	public class FortressNodeTag
	{
		private int _nQID;
		private int _nPID;
		private string _strProjectName;
		private MantisItemQueryFilter _queryFilter = null;

		public FortressNodeTag(int nQID, int nPID, string strProjectName)
		{
			_nQID = nQID;
			_nPID = nPID;
			_strProjectName = strProjectName;
		}

		/// <summary>The saved query's ID; -1 when the node is no saved query.</summary>
		public int QID
		{
			get { return _nQID; }
		}

		/// <summary>The project's ID.</summary>
		public int PID
		{
			get { return _nPID; }
		}

		/// <summary>The project's name.</summary>
		public string ProjectName
		{
			get { return _strProjectName; }
		}

		/// <summary>The filter last run from the node (null before).</summary>
		public MantisItemQueryFilter QueryFilter
		{
			get { return _queryFilter; }
			set { _queryFilter = value; }
		}
	}
}
