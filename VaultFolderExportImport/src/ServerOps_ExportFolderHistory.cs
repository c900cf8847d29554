/*
 * Holds the small carrier types used when running export work: a resource manager shared by every
 * caller for the dialog's localized strings, a command that pairs a command type with an optional
 * parameter and a result, the result itself with its status code, return value and exception, and
 * a work item that pairs a command with its completion delegate. A command's Result starts as null
 * and is filled in through its setter.
 */
using System;
using VaultLib;
using VaultClientOperationsLib;
using System.Windows.Forms;
using VaultClientNetLib;
using System.Resources;
using System.Reflection;

namespace VaultFolderExportImport
{
	/// <summary>
	/// Centralize a bunch of resources used by the VaultFolderExportImportAppDialog
	/// </summary>
	public class VaultFolderExportImportResources
	{
		public VaultFolderExportImportResources()
		{
		}

		/// <summary>
		/// Static, so one manager serves every caller; it looks up the DialogStrings resource
		/// embedded in the assembly that runs this code.
		/// </summary>
		public static ResourceManager DialogStrings = new ResourceManager("VaultFolderExportImport.Resources.DialogStrings", Assembly.GetExecutingAssembly());
	}

    public class ExportCommandResult
    {
        private object _oReturnVal = null;
        private Exception _ex = null;
        /// <summary>
        /// Every constructor assigns the status, so this initial value of 1 is always replaced.
        /// </summary>
        private int _vsStatusCode = 1;

        public ExportCommandResult(int nStatusCode)
        {
            _vsStatusCode = nStatusCode;
        }

        public ExportCommandResult(int nStatusCode, object oReturnVal)
        {
            _vsStatusCode = nStatusCode;
            _oReturnVal = oReturnVal;
        }

        public ExportCommandResult(int nStatusCode, object oReturnVal, Exception ex)
        {
            _vsStatusCode = nStatusCode;
            _oReturnVal = oReturnVal;
            _ex = ex;
        }

        public int StatusCode
        {
            get { return _vsStatusCode; }
        }

        public object ReturnVal
        {
            get { return _oReturnVal; }
        }

        public Exception Ex
        {
            get { return _ex; }
            // The only settable member, so an exception can be attached to a result after it has
            // been built.
            set { _ex = value; }
        }
    }

    public class ExportCommand
    {
        private ExportFolderCommandType _cmdType;
        private object _cmdParam = null;
        /// <summary>
        /// Stays null until a caller assigns a result through the Result setter.
        /// </summary>
        private ExportCommandResult _cmdResult = null;

        public ExportCommand(ExportFolderCommandType cmdType, object cmdParam)
        {
            this._cmdType = cmdType;
            this._cmdParam = cmdParam;
        }

        public ExportCommand(ExportFolderCommandType cmdType)
        {
            this._cmdType = cmdType;
        }

        public ExportFolderCommandType Type
        {
            get { return _cmdType; }
        }

        public object Param
        {
            get { return _cmdParam; }
        }

        public ExportCommandResult Result
        {
            get { return _cmdResult; }
            set { _cmdResult = value; }
        }
    }

    /// <summary>
    /// Pairs a command with the delegate given alongside it, so both travel together as one item.
    /// </summary>
    class ExportWorkerThreadItem
    {
        private ExportCommand _ec;
        private CompletedExportCommandAsyncDelegate _cecad;

        public ExportWorkerThreadItem(ExportCommand ec, CompletedExportCommandAsyncDelegate cecad)
        {
            this._ec = ec;
            this._cecad = cecad;
        }

        public ExportCommand Cmd
        {
            get { return _ec; }
        }

        public CompletedExportCommandAsyncDelegate Delegate
        {
            get { return _cecad; }
        }
    }
}
