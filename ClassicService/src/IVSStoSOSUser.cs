using System;

namespace ClassicService
{
	/// <summary>
	/// A SourceSafe user.
	/// </summary>
	public interface IVSStoSOSUser : IDisposable
	{
		string Name { get; }
		bool ReadOnly { get; }

		/// <summary>
		/// The user's rights on a project (assigned there or inherited from a parent project).
		/// </summary>
		VSStoSOSRights GetProjectRights(string strProject);
	}
}
