namespace SourceSafe2005TypeLib
{
    /// <summary>
    /// The user type that IVSSUsers hands out.
    /// </summary>
    public interface VSSUser : IVSSUser
    {
        /// <summary>
        /// The user's login name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// True when the user may only read the database.
        /// </summary>
        bool ReadOnly { get; }

        /// <summary>
        /// The user's rights (read 1, check out/in 2, add/rename/delete 4, destroy 8) on Project,
        /// as assigned to it or inherited from the nearest parent project.
        /// </summary>
        int get_ProjectRights(string Project = "$/");

        /// <summary>
        /// Assigns the user's rights on Project.
        /// </summary>
        void set_ProjectRights(string Project, int Rights);
    }
}
