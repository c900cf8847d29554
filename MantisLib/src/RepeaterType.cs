using System;

namespace MantisLib
{
	/// <summary>
	/// Which list of values a value repeater shows.
	/// </summary>
	public enum RepeaterType
	{
		Assignees,
		Categories,
		ItemTypes,
		Milestones,
		Platforms,
		Priorities,
		Projects,
		Reporters,
		Severities,
		TimeLogEntryTypes,
		Users
	}
}
