/*
 * Reads and edits the keyword expansion file types of the repository chosen by the current
 * request, each an extension with comment start and end markers. Every write method loads the full
 * repository options, rebuilds or edits the KeywordExpansionInfo array, and saves the whole
 * options object back. Each call is therefore its own load-modify-save round trip. A load or save
 * error is raised as an exception, logged and swallowed. Update is the only write method that
 * tells its caller whether it succeeded.
 */
using System;
using VaultServiceAPILib;
using VaultServiceBase;
using VaultLib;
using System.Collections;

namespace VaultWebLib {

    public class KeywordExpansionFileTypeData {

        private string              _fileExtension;
        private string              _commentStart;
        private string              _commentEnd;

        public string               FileExtension { get { return _fileExtension; } }
        public string               CommentStart { get { return _commentStart; } }
        public string               CommentEnd { get { return _commentEnd; } }

        private                     KeywordExpansionFileTypeData(string fileExtension, string commentStart, string commentEnd) { _fileExtension = fileExtension; _commentStart = commentStart; _commentEnd = commentEnd; }
        
        /// <summary>
        /// The constructor is private, so outside code gets rows only from Select or from this
        /// shared all-null instance.
        /// </summary>
        public static readonly KeywordExpansionFileTypeData EmptyRow                = new KeywordExpansionFileTypeData(null, null, null);

        /// <summary>
        /// Returns rows in the order the server stores them. On any error it returns an empty list,
        /// so callers cannot tell a failure from a repository with no file types.
        /// </summary>
        public static object            Select() {
            try {
                VaultRepositoryOptions options = new VaultRepositoryOptions(); options.RepID = Helpers.RequestedRepID(); int e = VaultAdminServiceAPI.ListRepositoryOptions(options);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred loading Repository Options: " + Helpers.ErrorMessage(e));

                ArrayList list = new ArrayList();
                foreach (KeywordFile kf in options.KeywordExpansionInfo) list.Add(new KeywordExpansionFileTypeData(kf.Extension, kf.CommentStart, kf.CommentEnd));
                return list;
            }
            catch (Exception e) { VaultLogManager.Instance.LogException(e); return new ArrayList(); }
        }

        public static void              Delete(string fileExtension)
        {
            try
            {
                VaultRepositoryOptions options = new VaultRepositoryOptions(); options.RepID = Helpers.RequestedRepID(); int e = VaultAdminServiceAPI.ListRepositoryOptions(options);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred loading Repository Options: " + Helpers.ErrorMessage(e));

                // Sized one smaller than the stored array, so exactly one stored extension must
                // match. With three entries [cs, js, sql] and "js", the new array holds cs and
                // sql. With no match, the copy runs past the end, and the exception is logged
                // without saving.
                KeywordFile[] list = new KeywordFile[options.KeywordExpansionInfo.Length - 1];
                int listIndex = 0;
                for (int i = 0; i < options.KeywordExpansionInfo.Length; i++)
                {
                    // The string == comparison is ordinal and case-sensitive, so "CS" does not
                    // match "cs".
                    if (options.KeywordExpansionInfo[i].Extension != fileExtension) { list[listIndex] = options.KeywordExpansionInfo[i]; listIndex++; }
                }
                options.KeywordExpansionInfo = list;

                e = VaultAdminServiceAPI.SetRepositoryOptions(options);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred saving Repository Options: " + Helpers.ErrorMessage(e));
            }
            catch (Exception e) { VaultLogManager.Instance.LogException(e); }
        }

        public static bool              Update(string commentStart, string commentEnd, string fileExtension)
        {
            try
            {
                // Null markers become empty strings before they are stored.
                if (commentStart == null) { commentStart = ""; }
                if (commentEnd == null) { commentEnd = ""; }
                VaultRepositoryOptions options = new VaultRepositoryOptions(); options.RepID = Helpers.RequestedRepID(); int e = VaultAdminServiceAPI.ListRepositoryOptions(options);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred loading Repository Options: " + Helpers.ErrorMessage(e));

                // Only the first entry whose extension matches exactly is changed. If none
                // matches, the unchanged options are still saved and true is returned.
                foreach (KeywordFile kf in options.KeywordExpansionInfo)
                {
                    if (kf.Extension == fileExtension) { kf.CommentStart = commentStart; kf.CommentEnd = commentEnd; break; }
                }

                e = VaultAdminServiceAPI.SetRepositoryOptions(options);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred saving Repository Options: " + Helpers.ErrorMessage(e));

                // Reached only after both the load and the save report NONE.
                return true;
            }
            catch (Exception e) { VaultLogManager.Instance.LogException(e); return false; }
        }

        public static void              Insert(string fileExtension, string commentStart, string commentEnd)
        {
            try
            {
                VaultRepositoryOptions options = new VaultRepositoryOptions(); options.RepID = Helpers.RequestedRepID(); int e = VaultAdminServiceAPI.ListRepositoryOptions(options);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred loading Repository Options: " + Helpers.ErrorMessage(e));

                // Appends after a copy of the existing entries, keeping their order. Nothing here
                // checks whether the extension is already listed.
                KeywordFile[] list = new KeywordFile[options.KeywordExpansionInfo.Length + 1];
                options.KeywordExpansionInfo.CopyTo(list, 0);
                list[list.Length - 1] = new KeywordFile(fileExtension, commentStart, commentEnd);
                options.KeywordExpansionInfo = list;

                e = VaultAdminServiceAPI.SetRepositoryOptions(options);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred saving Repository Options: " + Helpers.ErrorMessage(e));
            }
            catch (Exception e) { VaultLogManager.Instance.LogException(e); }
        }
    }

}
