namespace SourceSafe2005TypeLib
{
    /// <summary>
    /// The database interface of the type library: opened on a srcsafe.ini, it hands out items by
    /// spec and the users with their project rights.
    /// </summary>
    public interface IVSSDatabase
    {
        /// <summary>
        /// Opens the database that SrcSafeIni points at, logged in as Username.
        /// </summary>
        void Open(string SrcSafeIni = "", string Username = "", string Password = "");

        /// <summary>
        /// The item (project or file) at Spec; Deleted asks for a deleted item of that name.
        /// </summary>
        VSSItem get_VSSItem(string Spec, bool Deleted = false);

        /// <summary>
        /// Adds a user to the database and returns it.
        /// </summary>
        VSSUser AddUser(string User, string Password, bool ReadOnly);

        /// <summary>
        /// The user of that name.
        /// </summary>
        VSSUser get_User(string Name);

        IVSSUsers Users { get; }

        /// <summary>
        /// Whether project rights (per-project user rights) are enforced.
        /// </summary>
        bool ProjectRightsEnabled { get; set; }

        /// <summary>
        /// Closes the database (SourceSafe 2005 and later).
        /// </summary>
        void Close();
    }
}
