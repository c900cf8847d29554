/*
 * Declares enumerations for thread processing results and worker thread states, plus static values
 * for message prefixes, the three export header parts, a class name, an error title and an
 * out-of-context transaction ID.
 */
using System;

namespace VaultFolderExportImport
{
	internal class ThreadResult
	{
		public enum ProcessResultsReturnCode
		{
			Success_QueueNextCommand = 0,
			Success,
			Failure
		}
	}
	
	internal class ThreadState
	{
		//Thread synchronization states
		public enum WorkerThreadState
		{
			Initializing = 0, 
			Running,
			Paused,
			Exiting
		}
	}

	internal class VaultFolderExportImportDefines
	{
		//Defines for stuff that doesn't change [eg. Exception Prefixes, Export Header stuff]
		public VaultFolderExportImportDefines()
		{
		}

		public static long EXPORT_OUTOFCONTEXTFOLDER_TXID = -1000;
		public static string FOLDER_EXPORT_PREFIX = "Folder Export:  ";
		public static string FOLDER_IMPORT_PREFIX = "Folder Import:  ";

		public static String EXPORTFILEHEADER_1 = "ZALVOFEN-LLC-FOLDEREXPORT";
		/// <summary>
		/// Stored as the GUID's byte form because that is what the header writer emits.
		/// IsValidHeader turns both sides back into Guid values before comparing them.
		/// </summary>
		public static byte[] EXPORTFILEHEADER_2 = (new Guid ("E0AFBAE5-24FB-4e6e-AC75-030DB570C7DC")).ToByteArray();
		public static int EXPORTFILEHEADER_3 = 1;

		public static string IMPORT_EXPORT_CLASS = "import_export";
		public static string FOLER_EXPORT_ERROR = "Folder Export Error";
	}
}
