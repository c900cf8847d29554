/*
 * Defines two events: one carries the commit mode before and after a change, the other carries no
 * data at all.
 */
using VaultLib;

using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	public class CommitModeChangedEvent : BaseEvent
	{
		public CommitModeType OldMode;
		public CommitModeType NewMode;

		public CommitModeChangedEvent(
			CommitModeType oldMode,
			CommitModeType newMode)
		{
			this.OldMode = oldMode;
			this.NewMode = newMode;
		}
	}

	public class UserOptionsChangedEvent : BaseEvent
	{

		public UserOptionsChangedEvent()
		{

		}
	}
}
