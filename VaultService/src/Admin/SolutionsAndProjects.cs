/*
 * Finds the files under a repository folder whose extensions match a list, downloads each one into
 * a temp directory laid out like the repository, and runs a rebind over each download, collecting
 * the messages it produces. Select is the entry point: it splits the type list, resolves the
 * selected folder, and lets the recursive FindFilesByExtension fill one shared ArrayList with
 * SolutionsAndProjects entries. It then walks that list, calls Program.RebindSolution on each
 * local copy, and stores the joined messages in the entry's Errors. The list it returns is that
 * same ArrayList, or an empty one when the path does not resolve.
 */
using System;
using System.Collections;
using VaultLib;
using VaultWebLib;
using VaultServiceBase;
using VaultServiceSQL;
using VaultPluginClientLib;
using VaultServiceAPILib;
using System.IO;


namespace VaultService.Admin
{
    /// <summary>
    /// Each instance describes one matching file: its path shown relative to the selected folder,
    /// its downloaded copy on disk, and its full repository path.
    /// </summary>
    public class SolutionsAndProjects
    {
        private string _FilePath;
        private string _PathOnDisk;
        private string _RepositoryPath;
        /// <summary>
        /// The only shown construction passes "test" here.
        /// </summary>
        private string _VSVersion;
        /// <summary>
        /// Filled by Select with one line per rebind message, each followed by "&lt;br/&gt;".
        /// </summary>
        private string _Errors;

        public string FilePath {
            get { return _FilePath; }
            set { _FilePath = value; }

        }

        public string PathOnDisk {
            get { return _PathOnDisk; }
            set { _PathOnDisk = value; }
        }

        public string RepositoryPath {
            get { return _RepositoryPath; }
            set { _RepositoryPath = value; }
        }
       
        public string VSVersion {
            get { return _VSVersion; }
            set { _VSVersion = value; }
        }
        public string Errors {
            get { return _Errors; }
            set { _Errors = value; }
        }

        /// <summary>
        /// Private; instances are only created by FindFilesByExtension while it walks the tree.
        /// </summary>
        private SolutionsAndProjects(string FilePath, string vsVersion ,string pathOnDisk, string repositoryPath) 
        {
            _VSVersion = vsVersion;
            _FilePath = FilePath;
            _PathOnDisk = pathOnDisk;
            _RepositoryPath = repositoryPath;


        }

        public static object Select(int repid, string selectedPath, string fileTypes, string serverURL)
        {
            string foundfilesbytask = fileTypes;

            // Splits on commas and spaces and drops empty pieces, so "sln, csproj" gives ["sln",
            // "csproj"]. Types are expected without a leading dot.
            ArrayList types = new ArrayList(foundfilesbytask.Split(new char[] { ',', ' ' },StringSplitOptions.RemoveEmptyEntries));
            ArrayList matchingFiles = new ArrayList();

            VaultTreeManager ctm = (VaultTreeManager)ApplicationState.Instance["TreeManager"];

            VaultRepository rep = null;
            // The tree manager comes from application state; rep is the current tree for repid.
            ctm.GetCurrentTree(repid, out rep);

            int theResultCode = 0;
            VaultFSObjects objs = null;
            rep.GetObjectsByPath(selectedPath, out objs, out theResultCode);

            // A path that resolves to nothing yields an empty list, not null.
            if (objs == null)
                return new ArrayList();

            // get the objects by path will build objs up the entire path, including the repo name.
            // we just want the entries of the selected folder.
            VaultFolder theRootFolder = (VaultFolder)objs[objs.Count - 1];

            // The temp directory is the disk root; subfolders are created below it to mirror the
            // repository layout.
            string tempDirectory = VaultServiceAPISystem.GetTempDirectory();

            // The walk starts with an empty display path, the temp directory as disk path, and the
            // selected path as repository path.
            FindFilesByExtension(repid, theRootFolder, types, "", tempDirectory ,selectedPath, ref matchingFiles);
            // One message list is reused for every file; it is cleared at the end of each pass.
            ArrayList checkfiles = new ArrayList();


            foreach (SolutionsAndProjects i in matchingFiles) 
            {
                // The rebind works on the downloaded local copy, not on the repository item, and
                // appends its messages to checkfiles.
                Program.RebindSolution(i._PathOnDisk, serverURL, repid, rep.RepInfo.UniqueRepID, true, checkfiles);
                
                string message = "";
                foreach (string line in checkfiles)
                {
                    message = message + line + "<br/>";
                }
                // Looks for a sibling file with ".test" appended, so C:\tmp\a.sln is checked as
                // C:\tmp\a.sln.test. If it is missing, a note is added to the messages.
                if (File.Exists(i.PathOnDisk + ".test") == false)
                {
                    message = message + "This file will not be rebound." +"<br/>";
                }

                i.Errors = message;
                // Without this the next file's messages would also carry this file's lines.
                checkfiles.Clear();
                 
            }

            return matchingFiles;
        }

        /// <summary>
        /// Depth-first walk. All matching files of a folder are added before any of its subfolders
        /// are visited, so results come out folder by folder, parent before child.
        /// </summary>
        private static void FindFilesByExtension(int repid, VaultFolder folder, ArrayList arrfileTypes, string displayPathSoFar, string diskPathSoFar, string repositoryPathSoFar, ref ArrayList matchingFiles)
        {
            // A folder with null entries is skipped together with its whole subtree.
            if (folder.FolderEntries == null)
            {
                // The folders contents were not loaded. 
                // The user may not have access to it.
                return;
            }

            VaultFSObjects FolderContents = folder.GetFolderEntryArray(true);
            foreach (VaultFSObject obj in FolderContents)
            {


                // Exclude Links
                if (obj.PinFromObjVerID == 0 && obj.PinnedParentObjVerID == 0)
                {
                    // Only files are matched in this first pass; folders are handled in the second
                    // loop.
                    if (obj is VaultFile)
                    {
                    
                        string s = Path.GetExtension(obj.Name); 
                        foreach (string sType in arrfileTypes) {

                            // Case-insensitive comparison against "." plus the type, so type "SLN"
                            // matches "a.sln". A type given as ".sln" becomes "..sln" and matches
                            // nothing.
                            if (String.Compare("." + sType, s, true) == 0)
                            {

                                // Top-level matches get a bare name; deeper ones are joined with
                                // "/", with no leading slash.
                                string showDisplayPath = displayPathSoFar != string.Empty ? displayPathSoFar + "/" + obj.Name : obj.Name;

                                // The local directory must exist before the download writes into
                                // it.
                                while (!Directory.Exists(diskPathSoFar))
                                {
                                    Directory.CreateDirectory(diskPathSoFar);
                                }

                                //uses the directory tree already built in the diskpathsofar.
                                string pathandname = Path.Combine(diskPathSoFar, obj.Name);
                                
                                // Downloads the file as the logged-in user, with version argument
                                // -1, into the mirrored local path.
                                VaultServiceAPILib.VaultServiceAPI.GetFileForWeb(Helpers.LoggedInUserID(), repid, repositoryPathSoFar + "/" + obj.Name, -1, pathandname);

                                matchingFiles.Add(
                                    new SolutionsAndProjects(showDisplayPath, "test", pathandname, repositoryPathSoFar +"/"+ obj.Name));
                                // Stops checking types once one matches, so a file is added once
                                // even if the list repeats a type.
                                break;
                            }
                           
                        }

                    }
                }
            }

            // A second pass over the same entries recurses into subfolders, once every file of
            // this folder has been added.
            foreach (VaultFSObject obj in FolderContents)
            {
                if (obj.PinFromObjVerID == 0 && obj.PinnedParentObjVerID == 0)
                {
                    if (obj is VaultFolder)
                    {
                        string showDisplayPath = displayPathSoFar != string.Empty ? displayPathSoFar +"/" + obj.Name : obj.Name;
                        // The display path, disk path and repository path are each extended by the
                        // folder name, so the three stay in step at every depth.
                        FindFilesByExtension(repid, (VaultFolder)obj, arrfileTypes, showDisplayPath, System.IO.Path.Combine(diskPathSoFar,obj.Name), repositoryPathSoFar + "/" + obj.Name, ref matchingFiles);
                    }
                }

            }
        }

        
    }
}
