using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A list of MantisStatus objects.
	/// </summary>
	[Serializable]
	public class MantisStatusColl : List<MantisStatus>
	{
		/// <summary>
		/// The status with the ID; null when the list has none.
		/// </summary>
		public MantisStatus Find(int nID)
		{
			return Find(delegate(MantisStatus x) { return x.ID == nID; });
		}

		/// <summary>
		/// IDs of the statuses that mean the item is still open (not yet resolved).
		/// </summary>
		public int[] OpenStatuses()
		{
			return IDsOf(ItemStatusType.Open);
		}

		/// <summary>
		/// Labels of the statuses that mean the item is still open, in the order of OpenStatuses.
		/// </summary>
		public string[] OpenStatusStrings()
		{
			return LabelsOf(ItemStatusType.Open);
		}

		/// <summary>
		/// IDs of the statuses that mean the item is completed.
		/// </summary>
		public int[] CompletedStatuses()
		{
			return IDsOf(ItemStatusType.Completed);
		}

		/// <summary>
		/// Labels of the statuses that mean the item is completed, in the order of CompletedStatuses.
		/// </summary>
		public string[] CompletedStatusStrings()
		{
			return LabelsOf(ItemStatusType.Completed);
		}

		/// <summary>
		/// IDs of the statuses of items nobody has resolved yet: neither resolved nor completed,
		/// i.e. the open ones.
		/// </summary>
		public int[] UnresolvedStatuses()
		{
			return IDsOf(ItemStatusType.Open);
		}

		private int[] IDsOf(ItemStatusType meaning)
		{
			List<int> ids = new List<int>();
			foreach (MantisStatus ms in this)
			{
				if (ms.StatusMeaning == meaning)
					ids.Add(ms.ID);
			}
			return ids.ToArray();
		}

		private string[] LabelsOf(ItemStatusType meaning)
		{
			List<string> labels = new List<string>();
			foreach (MantisStatus ms in this)
			{
				if (ms.StatusMeaning == meaning)
					labels.Add(ms.Label);
			}
			return labels.ToArray();
		}
	}
}
