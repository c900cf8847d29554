/*
 * Event types carried through the event engine: one asks for a ghost refresh of a folder path, one
 * reports a child-visibility state, one reports a busy flag, and one marks that a full connect has
 * finished.
 */
using VaultClientOperationsLib;
namespace VaultClientPresentationLib
{
    public class GhostFolderRefreshNeededEvent : BaseEvent
    {
        /// <summary>
        /// Starts empty, but the constructor always overwrites it with the passed value, null
        /// included.
        /// </summary>
        public string FolderPath = "";

        public GhostFolderRefreshNeededEvent(string folderPath)
        {
            FolderPath = folderPath;
        }

    }

    public class ChildVisibleChangedEvent : BaseEvent
    {
        public ChildVisibleType State;

        public ChildVisibleChangedEvent(ChildVisibleType state)
        {
            State = state;
        }
    }

    public class BusyStateChangedEvent : BaseEvent
    {
        public bool Busy = false;

        public BusyStateChangedEvent(bool busy)
        {
            Busy = busy;
        }

    }

    public class FullConnectProcessFinishedEvent : BaseEvent
    {
        public FullConnectProcessFinishedEvent()
        {
        }
    }
}
