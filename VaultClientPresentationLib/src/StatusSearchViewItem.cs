/*
 * Holds one row of a status search result and turns it into a Windows Forms list row. The
 * constructor copies the repository path and modified date from a VaultClientFile, and takes the
 * local path, details, type and status text from the caller. MakeListViewItem adds only the cells
 * whose flags are set in the view's column mask, checking each one through
 * StatusSearchView.TestVisibleColumn. It then attaches this object as the row's Tag so that
 * handlers can get back to the record.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
    [Serializable]
    public class StatusSearchViewItem 
    {
        /// <summary>
        /// Caller-owned data, separate from ListViewItem.Tag, which MakeListViewItem sets to this
        /// object.
        /// </summary>
        object _tag;
        string _repositoryPath;
        string _displayName;
        string _properties;
        string _type;
        VaultDateTime _time;
        string _user;
        string _status;
        Guid _guid;

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        public string DisplayRepositoryPath
        {
            get { return _repositoryPath; }
            set { _repositoryPath = value; }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public VaultDateTime Time
        {
            get { return this._time; }
            set { this._time = value; }
        }

        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public string Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }

        public string User
        {
            get { return _user; }
            set { _user = value; }
        }
        

        /// <summary>
        /// User and Tag are not set here and stay null until assigned; file must be non-null
        /// because its FullPath and ModifiedDate are read.
        /// </summary>
        public StatusSearchViewItem(VaultClientFile file, string localPath, string properties, string type, string status)
        {
            Status = status;
            DisplayName = localPath;
            DisplayRepositoryPath = file.FullPath;
            Time = file.ModifiedDate;
            Properties = properties;
            Type = type;
        }

        public ListViewItem MakeListViewItem(StatusSearchView.StatusSearchColumnFlags visibleColumns)
        {
            // Cells follow a fixed order: item, details, repository path, the cell for the User
            // flag, date, then status.
            ArrayList items = new ArrayList();

            if (StatusSearchView.TestVisibleColumn(visibleColumns, StatusSearchView.StatusSearchColumnFlags.Item))
            {
                items.Add(DisplayName);
            }
            if (StatusSearchView.TestVisibleColumn(visibleColumns, StatusSearchView.StatusSearchColumnFlags.Details))
            {
                items.Add(Properties);
            }
            if (StatusSearchView.TestVisibleColumn(visibleColumns, StatusSearchView.StatusSearchColumnFlags.RepositoryPath))
            {
                items.Add(DisplayRepositoryPath);
            }
            if (StatusSearchView.TestVisibleColumn(visibleColumns, StatusSearchView.StatusSearchColumnFlags.User))
            {
                items.Add(Type);
            }
            if (StatusSearchView.TestVisibleColumn(visibleColumns, StatusSearchView.StatusSearchColumnFlags.Date))
            {
                items.Add(Time.ToString());
            }
            if (StatusSearchView.TestVisibleColumn(visibleColumns, StatusSearchView.StatusSearchColumnFlags.Status))
            {
                // Status must be non-null here because ToString is called on it.
                items.Add(Status.ToString());
            }

            // The first string becomes the row text and the rest become subitems; with only the
            // Item and Date flags set, the array is {DisplayName, Time text}, giving one subitem.
            ListViewItem item = new ListViewItem((string[])items.ToArray(typeof(string)));

            // Storing the view item lets selection code recover the full record, including values
            // that are not shown in any column.
            item.Tag = this;

            return item;
        }


        /// <summary>
        /// Maps a change set item type to an index in the 16-pixel image list; both label types
        /// share one icon, and any type not listed returns index 0.
        /// </summary>
        static int ChangeSetItemTypeToIcon(ChangeSetItemType type)
        {
            switch (type)
            {
                case ChangeSetItemType.RecursiveLabel:
                case ChangeSetItemType.SimpleLabel:
                    return (int)ResourceUtility.Images16.label;
                case ChangeSetItemType.UpgradeCheckIn:
                    // Uses the image stored immediately after the check-in image.
                    return (int)ResourceUtility.Images16.checkin + 1;
                case ChangeSetItemType.PromoteUpgrade:
                case ChangeSetItemType.DemoteUpgrade:
                case ChangeSetItemType.UpgradeBranch:
                    return (int)ResourceUtility.Images16.branch;
                case ChangeSetItemType.Add:
                    return (int)ResourceUtility.Images16.add;
                case ChangeSetItemType.Update:
                case ChangeSetItemType.UpgradeLabel:
                    return (int)ResourceUtility.Images16.versions;
                case ChangeSetItemType.CheckIn:
                case ChangeSetItemType.MakeCheckin:
                    return (int)ResourceUtility.Images16.checkin;
                default:
                    return 0;
            }
        }
        
        /// <summary>
        /// Looks up strings from the ChangeSetView control strings embedded in this assembly; the
        /// manager is created once and shared by all instances.
        /// </summary>
        private static System.Resources.ResourceManager _resources = new global::System.Resources.ResourceManager("VaultClientPresentationLib.Resources.ChangeSetView.ControlStrings", global::System.Reflection.Assembly.GetExecutingAssembly());

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
    }
}
