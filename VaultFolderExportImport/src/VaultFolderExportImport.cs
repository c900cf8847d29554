/*
 * Declares the shared types for exporting and importing Vault folders: enums naming each command
 * step, a pin filter, and the result codes for writing a change set to an export file. It also
 * declares callbacks for finished export and import commands, and an interface for change-set
 * items that both directions work with.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;

using Buffer = System.Buffer;
using File = System.IO.File;



namespace VaultFolderExportImport
{
    /// <summary>
    /// Each member names one export step; without explicit values they count up from NoOp at 0.
    /// </summary>
    public enum ExportFolderCommandType
    {
        NoOp = 0,		// This is a work around for what looks like a .NET bug - if an enum member does not start 
        // with 0 it is not serializable...

        Initialize,

        GetFolderDeletedList,

        GetInfoForFolderExport,

        BeginFolderLabelInfo,

        GetFolderLabelInfo,

        EndFolderLabelInfo,

        SyncTreeToLastRevision,

        ProcessTransaction,

        GetIndirectFoldersTxInfo,

        ProcessIndirectFolderTransaction,

        PrepareChangeSetForExportFile,

        WriteChangeSetToExportFile,

        WriteTempLblToExportFile

    }

    internal enum ImportFolderCommandType
    {
        NoOp = 0,

        Initialize,

        VerifyExportFile,

        ProcessTransaction,

        ProcessLabel,

        PromoteRootLabel,

        PostImportCleanup_MoveItemsToImportFolder,

        PostImportCleanup_MoveDeletedItemsToImportFolder,

        PostImportCleanup_StagingFolder,

        Error
    }

    /// <summary>
    /// DontCare is 0, so it is the default value for an unset field of this type.
    /// </summary>
    internal enum PinStatus
    {
        DontCare,
        Pinned,
        Unpinned
    }


    public delegate void CompletedExportCommandAsyncDelegate(ExportCommand ec);



    /// <summary>
    /// SuccessContinue takes the value of Success, so both are 0 and compare equal; Failure and
    /// every later failure code are greater than 0.
    /// </summary>
    internal enum WriteChangeSetToExportFileStatusCode
    {
        // don't assign number, the order is important
        Success,
        Failure,
        FailThreadAborted,
        FailCRCFromDeltaDownload,
        FailTXIDFromDependentCopyBranch,
        FailTXIDFromDependentPin,
        FailTXIDFromDependentRollback,
        FailTXIDFromDependentSnapshot,
        SuccessContinue = Success
    }


    internal delegate void CompletedImportCommandAsyncDelegate(ImportCommand ec);

    /// <summary>
    /// TxItem and ObjPath are read-only, while Tag and ObjID can be reassigned by whoever holds the
    /// item.
    /// </summary>
    internal interface IChangeSet_ImpExp
    {
        int TxItem { get; }
        string ObjPath { get; }
        object Tag { get; set; }
        long ObjID { get; set; }
    }
}
