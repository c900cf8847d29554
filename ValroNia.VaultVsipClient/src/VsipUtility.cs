namespace ValroNia.VaultVsipClient
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Diagnostics.CodeAnalysis;


    internal class VsipUtility
    {
        /// <summary>
        /// Only case differences are ignored. Separators, relative segments and trailing slashes
        /// must already match.
        /// </summary>
        public static readonly IEqualityComparer<string> DiskFilePathComparer = StringComparer.InvariantCultureIgnoreCase;

        #region File utility functions.
        public static void MakeFilesWritable(string[] fileNames)
        {
            // Files are handled one by one. An exception from one file stops the rest.
            foreach (string fileName in fileNames)
            {
                MakeFileWritable(fileName);
            }
        }

        public static void MakeFileWritable(string fileName)
        {
            // A missing file is skipped silently. Only an existing read-only file is changed.
            if (File.Exists(fileName)
                && IsFileReadOnly(fileName))
            {
                Logger.Log.WriteLine("VSIP IDE", ("\tMaking " + fileName + " writeable."));
                FileAttributes attribs = File.GetAttributes(fileName);
                // XOR clears the flag only because the check above proves it is set. Called on a
                // writable file, it would set the flag instead.
                File.SetAttributes(fileName, attribs ^ FileAttributes.ReadOnly);
            }
        }

        public static bool IsFileReadOnly(string fileName)
        {
            FileAttributes attribs;
            // GetAttributes throws for a missing file, so the file must exist.
            attribs = File.GetAttributes(fileName);
            return (attribs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
        }

        public static void MakeFilesReadOnly(string[] fileNames)
        {
            foreach (string fileName in fileNames)
            {
                MakeFileReadOnly(fileName);
            }
        }

        public static void MakeFileReadOnly(string fileName)
        {
            if (File.Exists(fileName))
            {
                FileAttributes attribs;
                attribs = File.GetAttributes(fileName);
                bool readOnly = (attribs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
                if (readOnly == false)
                {
                    Logger.Log.WriteLine("VSIP IDE", ("\tMaking " + fileName + " read-only."));
                    // Here XOR sets the flag, since readOnly was false. The other attribute bits
                    // are kept.
                    File.SetAttributes(fileName, attribs ^ FileAttributes.ReadOnly);
                }
            }
        }
        #endregion File utility functions.

        /// <summary>
        /// Convenience method to log a simple string.
        /// </summary>
        /// <param name="message">The message to log</param>
        /// <param name="args"> Optional replaceable parameters in message</param>
        public static void Log(string message, params object[] args)
        {
            // Without args, the message is passed on through the overload that takes none.
            if (args == null || args.Length == 0)
            {
                Logger.Log.WriteLine("VSIP IDE", message);
            }
            else
            {
                Logger.Log.WriteLine("VSIP IDE", message, args);
            }
        }

        /// <summary>
        /// Logs the exception info corresponding to the failed HRESULT if the specified HRESULT represents failure, does nothing otherwise
        /// </summary>
        /// <param name="hresult">The HRESULT</param>
        /// <param name="logContextInfo">string to log before the exception message</param>
        /// <param name="args">string.Format arguments for <paramref name="logContextInfo"/></param>
        /// <returns>true if the HRESULT represents failure</returns>
        public static bool LogErrorIfFailed(int hresult, string logContextInfo, params object[] args)
        {
            // With no args, string.Format is skipped, so literal braces in the text cannot raise
            // FormatException.
            if (args == null || args.Length == 0)
            {
                return LogErrorIfFailed(hresult, logContextInfo);
            }
            else
            {
                string formattedString = string.Format(logContextInfo, args);
                return LogErrorIfFailed(hresult, formattedString);
            }
        }

        /// <summary>
        /// Logs the exception info corresponding to the failed HRESULT if the specified HRESULT represents failure, does nothing otherwise
        /// </summary>
        /// <param name="hresult">The HRESULT</param>
        /// <returns>true if the HRESULT represents failure</returns>
        public static bool LogErrorIfFailed(int hresult)
        {
            return LogErrorIfFailed(hresult, null);
        }

        /// <summary>
        /// Logs the exception info corresponding to the failed HRESULT if the specified HRESULT represents failure, does nothing otherwise
        /// </summary>
        /// <param name="hresult">The HRESULT</param>
        /// <param name="logContextInfo">string to log before the exception message</param>
        /// <returns>true if the HRESULT represents failure</returns>
        public static bool LogErrorIfFailed(int hresult, string logContextInfo)
        {
            bool failed = false;
            // Only negative HRESULTs count as failures. S_OK and S_FALSE return false and log
            // nothing.
            if (ErrorHandler.Failed(hresult))
            {
                Exception ex = Marshal.GetExceptionForHR(hresult);
                if (!VaultLib.Misc.stringIsBlank(logContextInfo))
                {
                    Logger.Log.WriteLine_Urgent(ex, logContextInfo);
                }
                else
                {
                    Logger.Log.WriteLine_Urgent(ex);
                }

                failed = true;
            }

            return failed;
        }

        /// <summary>
        /// Asserts that the current thread is the UI thread.  Throws an AssertionFailedException if the current thread is not the UI thread.
        /// </summary>
        public static void AssertUIThread()
        {
            Assert(IsUIThread(), "Wrong thread.");
        }

        /// <summary>
        /// Asserts that a reference is not null.  throws an AssertionFailedException otherwise
        /// </summary>
        /// <param name="x">The reference</param>
        public static void AssertNotNull(object x)
        {
            if (x == null)
            {
                AssertFailed("Null argument");
            }
        }

        /// <summary>
        /// Asserts that a string reference is not null or empty.  throws an AssertionFailedException otherwise
        /// </summary>
        /// <param name="x">The string reference</param>
        public static void AssertStringNotEmpty(string x)
        {
            Assert(!string.IsNullOrEmpty(x), "Null or empty string.");
        }

        /// <summary>
        /// Asserts that a boolean condition is true.  throws an AssertionFailedException otherwise
        /// </summary>
        /// <param name="condition">The boolean condition to assert</param>
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "We're not using events, we just can't turn off this warning for this specific method")]
        public static void Assert(bool condition)
        {
            if (!condition)
            {
                AssertFailed(String.Empty);
            }
        }

        /// <summary>
        /// Asserts that a boolean condition is true.  throws an AssertionFailedException otherwise
        /// </summary>
        /// <param name="condition">The boolean condition to assert</param>
        /// <param name="message">The message to put in the exception if the assertion fails</param>
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "We're not using events, we just can't turn off this warning for this specific method")]
        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                AssertFailed(message);
            }
        }

        private static void AssertFailed(string message)
        {
            // Skips two frames, this method and the Assert overload that called it, so a failed
            // Assert(...) reports its caller's stack.
            StackTrace callStack = new StackTrace(2, true);
            string errorString = "Assertion failed: " + message + "\n" + callStack.ToString();
            if (Logger.Log != null)
            {
                Logger.Log.WriteLine_Urgent(errorString);
            }

            // The exception is thrown even when no logger exists. Only the log entry is skipped.
            throw new AssertionFailedException(message);
        }

        public static bool IsUIThread()
        {
            // Only managed thread id 1 counts as the UI thread. Every other thread makes
            // AssertUIThread throw.
            return Thread.CurrentThread.ManagedThreadId == 1;            
        }

        public static EnvDTE.Documents RunningDocuments
        {
            get
            {
                // The DTE is fetched from the global service provider on every access.
                return ((EnvDTE._DTE)(Package.GetGlobalService(typeof(SDTE)) as EnvDTE.DTE)).Documents;                
            }
        }

        public static EnvDTE.Document GetRunningDocument(string path)
        {
            EnvDTE.Document foundDoc = null;
            // Returns the first open document whose full name matches, or null when none does.
            foreach (EnvDTE.Document doc in RunningDocuments)
            {                
                if (VsipUtility.DiskFilePathsEqual(doc.FullName, path))
                {   
                    foundDoc = doc;
                    break;
                }
            }

            return foundDoc;
        }

        public static bool DiskFilePathsEqual(string x, string y)
        {
            return DiskFilePathComparer.Equals(x, y);            
        }

        public static bool CheckoutFile(string strPath, string strCheckOutComment)
        {
            bool BoolOutVal = false;

            // Every link from Vault.Instance down to the repository root must exist. Otherwise
            // nothing is attempted and false is returned.
            if (!string.IsNullOrEmpty(strPath) &&
                Vault.Instance != null &&
                Vault.Instance.CI != null &&
                Vault.Instance.CI.TreeCache != null && 
                Vault.Instance.CI.TreeCache.Repository != null && 
                ((VaultClientOperationsLib.VaultClientRepository)Vault.Instance.CI.TreeCache.Repository).Root != null )
            {                
                string strVaultPath = null;

                // A leading "$" marks a path as already in repository form. Any other path is
                // treated as a disk path and mapped through the tree cache.
                if (!strPath.StartsWith("$"))
                {
                    strVaultPath = Vault.Instance.CI.TreeCache.GetCorrespondingRepositoryPath(strPath);
                }
                else
                {
                    strVaultPath = strPath;
                }

                VaultClientOperationsLib.VaultClientFile clientFile = ((VaultClientOperationsLib.VaultClientRepository)Vault.Instance.CI.TreeCache.Repository).Root.FindFileRecursive(strVaultPath);

                // A path with no matching repository file returns false.
                if (clientFile != null)
                {
                    // A file already checked out by this user on this machine counts as success
                    // without a new checkout.
                    if (Vault.Instance.CI.IsCheckedOutByMeOnThisMachine(clientFile) == false)
                    {
                        VaultLib.VaultResponseItem[] vaultResponses = Vault.Instance.CI.CheckOut(clientFile, 1, strCheckOutComment);

                        // Success needs exactly one response, and its Status must be 0.
                        if (vaultResponses != null && vaultResponses.Length == 1 && vaultResponses[0].Status == 0)
                            BoolOutVal = true;
                    }
                    else
                    {
                        BoolOutVal = true;
                    }
                }
            }

            return BoolOutVal;
        }
    
        public static IntPtr ConvertHandleObjectToIntPtr(Object handle)
        {
            if (handle != null)
            {
                // Boxed int, long and IntPtr are accepted. Null or any other type gives
                // IntPtr.Zero.
                if (handle is int)
                {
                    return new IntPtr((int)handle);
                }
                else if (handle is long)
                {
                    // In a 32-bit process, a long outside the int range makes this constructor
                    // throw OverflowException.
                    return new IntPtr((long)handle);
                }
                else if (handle is IntPtr)
                {
                    return (IntPtr)handle;
                }
            }

            return IntPtr.Zero;
        }

        public class AssertionFailedException : VsipClientException
        {
            public AssertionFailedException(string message)
                : base(message)
            {
            }
        }
    }
}
