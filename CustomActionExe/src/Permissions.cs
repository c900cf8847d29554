/*
 * Checks whether an account exists on the local machine, and grants or removes full-control rights
 * for an account on a directory. The account check strips a single domain prefix and runs a WMI
 * query over Win32_Account limited to this machine's name. Granting writes two rules in order: one
 * for the directory itself, then an inherit-only rule for its subfolders and files. Removing
 * targets those same two rule shapes. Errors are swallowed or logged, so callers only see a false
 * result or nothing at all.
 */
using System;
using System.IO;
using System.Management;
using System.Security.AccessControl;

namespace CustomActionExe
{
    public class Permissions
    {
        public static bool UserAccountExistsOnLocalMachine(string strName)
        {
            bool exists = false;

            if (!string.IsNullOrEmpty(strName))
            {
                try
                {
                    string strMachineName = System.Environment.MachineName;

                    // Only one backslash after the first character counts as a domain prefix. For
                    // example, "DOM\bob" has first and last index 3, so the name becomes "bob".
                    // Names like "\bob" or "a\b\c" are left unchanged.
                    int firstNonWhackIdx = strName.IndexOf('\\');
                    int lastNonWhackIdx = strName.LastIndexOf('\\');

                    if (firstNonWhackIdx > 0 && firstNonWhackIdx == lastNonWhackIdx)
                    {
                        // the name is in domain\username format, so extract only the username 
                        strName = (lastNonWhackIdx + 1 < strName.Length) ? strName.Substring(lastNonWhackIdx + 1) : string.Empty;
                    }

                    // A name such as "DOM\" is reduced to empty here, so no query is run and the
                    // result stays false.
                    if (strName.Length > 0)
                    {
                        // Single quotes are doubled so they stay inside the WQL string literal,
                        // for example O'Neil becomes O''Neil.
                        string qry = string.Format("SELECT * FROM Win32_Account where Domain = '{0}' AND Name='{1}'",
                            strMachineName.Replace("'", "''"), strName.Replace("'", "''"));

                        ManagementObjectSearcher objectSearcher = new ManagementObjectSearcher(@"\root\cimv2", qry);
                        ManagementObjectCollection objectCollection = objectSearcher.Get();
                        // The result is true only for exactly one match. Any WMI failure goes to
                        // the catch below and leaves false.
                        exists = (objectCollection.Count == 1);
                    }
                }
                catch (Exception)
                {
                }
            }

            return exists;
        }

        public Permissions()
        {
        }

        #region Directory Permission manipulation

        /// <summary>
        /// Grants full control on the specified directory to the specified user and the
        /// permissions were sufficient to do so.
        /// </summary>
        /// <param name="strDirectory"></param>
        /// <param name="strAccount"></param>
        /// <returns></returns>
        public bool AddDirectoryPermission(string strDirectory, string strAccount)
        {
            bool bSuccess = false;
            try
            {
                // Leading and trailing backslashes are removed, so "C:\Data\" becomes "C:\Data"
                // before the existence check.
                strDirectory = strDirectory.Trim('\\');
                Console.WriteLine("Adding permission to '{0}' for user {1}", strDirectory, strAccount);
                if (AddDirectorySecurity(strDirectory, strAccount, FileSystemRights.FullControl, AccessControlType.Allow))
                {
                    Console.WriteLine("\tUsing {0} as the user.", strAccount);
                }
                else
                {
                    // Throwing here sends the false case into the same catch as other errors, so
                    // both paths log and return false.
                    throw new Exception("AddDirectorySecurity returned false on " + strDirectory);
                }
                bSuccess = true;
                Console.WriteLine("GrantPermissions completed successfully.");
            }
            catch (Exception e)
            {
                Console.WriteLine("Error granting permissions. " + e.Message);
                Console.Out.Flush();
            }
            return bSuccess;

        }

        private static bool AddDirectorySecurity(string strDirectory, string strAccount, FileSystemRights fsRights, AccessControlType act)
        {
            bool bSuccess = false;
            if (Directory.Exists(strDirectory))
            {
                DirectoryInfo di = new DirectoryInfo(strDirectory);
                DirectorySecurity dSecurity = di.GetAccessControl(AccessControlSections.Access);

                // This rule carries no inheritance flags, so it applies only to the directory
                // itself.
                FileSystemAccessRule rule = new FileSystemAccessRule(strAccount, fsRights,
                            InheritanceFlags.None, PropagationFlags.NoPropagateInherit, act);
                bool bModified = false;

                // Modify the ACL for this Directory.
                dSecurity.ModifyAccessRule(AccessControlModification.Reset, rule, out bModified);

                // Reset replaces any existing allow rules for this account with the directory-only
                // rule. If nothing changed, nothing is written and the method returns false.
                if (bModified)
                {
                    // InheritOnly with container and object inherit makes this rule apply to
                    // subfolders and files but not to the directory itself.
                    FileSystemAccessRule ruleChildren = new FileSystemAccessRule(strAccount, fsRights,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, act);
                    bModified = false;

                    // Modify the ACL for Children
                    dSecurity.ModifyAccessRule(AccessControlModification.Add, ruleChildren, out bModified);
                    // SetAccessControl is reached only when both changes succeeded, so a
                    // half-built ACL is never written to disk.
                    if (bModified)
                    {
                        // Update ACL on Directory
                        di.SetAccessControl(dSecurity);
                        bSuccess = true;    // If we made it to here, all is good.
                    }
                }
            }

            return bSuccess;
        }


        /// <summary>
        /// Removal looks for the same two rule shapes that AddDirectorySecurity writes: one with no
        /// inheritance, and one inherit-only rule for children. A missing directory does nothing.
        /// </summary>
        public static void RemoveDirectorySecurity(string strDirectory, string strAccount, FileSystemRights fsRights, AccessControlType act)
        {
            if (Directory.Exists(strDirectory))
            {
                try
                {
                    DirectoryInfo di = new DirectoryInfo(strDirectory);

                    // Removes the matching rights on the directory itself and the inherit-only
                    // rights for subfolders and files.
                    DirectorySecurity dSecurity = di.GetAccessControl();
                    // The four-argument constructor gives a rule with no inheritance flags,
                    // matching the directory-only rule.
                    dSecurity.RemoveAccessRule(new FileSystemAccessRule(strAccount, fsRights, act));
                    dSecurity.RemoveAccessRule(new FileSystemAccessRule(strAccount, fsRights,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, act));

                    // Apply the new security settings.
                    di.SetAccessControl(dSecurity);
                }
                catch (Exception)
                {
                    // We want this to be silent on purpose. This is expected sometimes.
                }
            }
        }
        #endregion Directory Permission manipulation
    }
}
