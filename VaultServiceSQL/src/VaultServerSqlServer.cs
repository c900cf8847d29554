/*
 * Collects the shared constants for the SQL-backed Vault service: result codes, upper bounds on
 * string and list lengths, failure codes for each operation, and the SQL Server error number for a
 * unique-key clash. It also holds a small int/bool converter and two exception types. The constant
 * classes are plain holders of literals with no state or required call order.
 */
using System;
using System.Security.Cryptography;

using System.Data.SqlClient;
using System.Security.Principal;


using VaultLib;
using VaultPluginLib;

namespace VaultServiceSQL
{
    public class VaultDbDefine
    {
        /// <summary>
        /// Success and Fail are 0 and 1. The failure groups below reuse small numbers, so a code
        /// has meaning only together with the operation that returned it.
        /// </summary>
        public const int Success = 0;
        public const int Fail = 1;

        /// <summary>
        /// SplitChar is a single comma, kept as a string rather than a char.
        /// </summary>
        public const string SplitChar = ",";

        /// <summary>
        /// These are upper bounds on string and list lengths, kept in one place so each limit has a
        /// single definition; MaxUserListLength and MaxSplitList both hold 4000.
        /// </summary>
        public const int MaxFSNameLength = 256;
        public const int MaxRepositoryNameLength = 256;
        public const int MaxGroupNameLength = 32;
        public const int MaxLoginLength = 64;
        public const int MaxPasswordLength = 512;
        public const int MaxHistMiscInfoLength = 512;
        public const int MaxCommentLength = 2304;
        public const int MaxFullPathLength = 1024;
        public const int MaxDescriptionLength = 256;
        public const int MaxNameLength = 64;
        public const int MaxEmailLength = 256;
        public const int MaxShortCommentLength = 512;
        public const int MaxTinyCommentLength = 256;
        public const int MaxMiscInfoLength = 768;
        public const int MaxLicenseKeyLength = 256;
        public const int MaxDomainLength = 256;
        public const int MaxNameListLength = 2048;
        public const int MaxUserListLength = 4000;
        public const int MaxItemTypeListLength = 512;
        public const int MaxSortListLength = 64;
        public const int MaxHistoryCommentLength = 1024;
        public const int MaxFileExtLength = 2048;
        public const int MaxFileExcludeLength = 2048;
        public const int MaxFolderExcludeLength = 2048;
        public const int MaxSessionIDLength = 128;
        public const int MaxURLLength = 512;
        public const int MaxLabelCommentLength = 1024;
        public const int MaxSplitList = 4000;
        public const int MaxShelveSetNameLength = 256;
        public const int MaxObjFullPathLength = 2560;
        public const int MaxSearchStringLength = 800;

        /// <summary>
        /// General failure - object to checkout doesn't exist
        /// </summary>
        public const int CheckOutFailNoObjVerID = 1;
        /// <summary>
        /// The checkout codes are not consecutive (1, 3, 6, 8 to 11), and CheckOutFailNoObjVerID
        /// has the same value, 1, as Fail.
        /// </summary>
        public const int CheckOutFailNoObjID = 3;
        public const int CheckOutFailNotFile = 6;
        public const int CheckOutFailExclusiveCheckOut = 8;
        public const int CheckOutFailInsert = 9;
        public const int CheckOutFailUserAlreadyCheckedOut = 10;
        public const int CheckOutFailOtherAlreadyCheckedOut = 11;

        /// <summary>
        /// Check-in codes run from 1 to 5 and overlap the checkout values, so compare them only
        /// within this group.
        /// </summary>
        public const int CheckInFailObjectInvalid = 1;
        public const int CheckInFailObjectInactive = 2;
        public const int CheckInFailObjectVersionInvalid = 3;
        public const int CheckInFailOutofDateObjVerID = 4;
        public const int CheckInFailLockCount = 5;

        /// <summary>
        /// Branch codes skip 5, 6, 10 and 13.
        /// </summary>
        public const int BranchFailObjIDInvalidObjVerID = 1;
        public const int BranchFailInvalidObjVerID = 2;
        public const int BranchFailObjCreation = 3;
        public const int BranchFailObjVersionInsert = 4;
        public const int BranchFailObjCheckedOut = 7;
        public const int BranchFailObjOriginInsert = 8;
        public const int BranchFailNameInsert = 9;
        public const int BranchFailObjVersionFileInfoInsert = 11;
        public const int BranchFailObjVersionAttrValues = 12;
        public const int BranchFailUpdateBulkObjVerID = 14;
        public const int BranchFailSnapshotNotAllowedOnFile = 15;

        /// <summary>
        /// The default security type is the one-character string "D".
        /// </summary>
        public const string SecurityTypeDefault = "D";	//default

        /// <summary>
        /// Transaction-detail and history codes sit in the 20s and 30s, apart from the small
        /// per-operation codes above.
        /// </summary>
        public const int CreateTxDetailInsert = 20;
        public const int CreateTxDetailCommentInsert = 21;
        public const int CreateHistoryInsert = 30;
        public const int CreateHistoryMiscInsert = 31;

        /// <summary>
        /// Both delta kinds use add = 1 and delete = 2.
        /// </summary>
        public const int TreeFolderDeltaAdd = 1;
        public const int TreeFolderDeltaDelete = 2;

        public const int CheckoutListLockChangeAdd = 1;
        public const int CheckoutListLockChangeDel = 2;

        /// <summary>
        /// LabelDuplicateObjectID and LabelNotFound are both 1, and LabelSubPathNotFound and
        /// LabelIDNotFound are both 2, so the number alone cannot tell them apart.
        /// </summary>
        public const int LabelDuplicateObjectID = 1;
        public const int LabelNotFound = 1;
        public const int LabelSubPathNotFound = 2;
        public const int LabelIDNotFound = 2;
        public const int LabelObjIDNotFound = 3;
        public const int LabelMultipleSubPathsFound = 4;
        public const int LabelFailureGetStructure = 5;

        /// <summary>
        /// The value 100 keeps an invalid session apart from the label codes 1 to 5.
        /// </summary>
        public const int LabelQueryInvalidSessionID = 100;

        public const int UpdateLabelCommentNoPermission = 2;
    }

    public class SqlServerDefine
    {
        /// <summary>
        /// 2601 is the SQL Server error number for inserting a duplicate key row into a unique
        /// index, as carried in SqlException.Number.
        /// </summary>
        public const int UniqueKeyViolation                     = 2601;
    }

    public class VaultDbPromoteLabelError
    {
        /// <summary>
        /// Promote-label errors are numbered from 1, independently of VaultDbDefine.
        /// </summary>
        public const int InvalidLabelRepositoryID = 1;
        public const int LabelOldLabelDate = 2;
        public const int LabelNameExists = 3;
    }

    public class VaultDbBranchSandboxError
    {
        /// <summary>
        /// Sandbox-branch errors are also numbered from 1 and overlap the promote-label codes.
        /// </summary>
        public const int InvalidObjVerID = 1;
        public const int InvalidRepID = 2;
        public const int FailureWalkingTree = 3;
    }

    /// <summary>
    /// This class does bit conversions
    /// </summary>
    public sealed class BitAndIntConverter
    {
        /// <summary>
        /// Only exactly 1 maps to true; 0, 2 and -1 all give false, so this is not a nonzero test.
        /// </summary>
        public static bool ConvertToBool(int nStatus)
        {
            return nStatus == 1;
        }

        /// <summary>
        /// This is the inverse mapping, true to 1 and false to 0, so ConvertToBool(ConvertToInt(b))
        /// always returns b.
        /// </summary>
        public static int ConvertToInt(bool bStatus)
        {
            return bStatus ? 1 : 0;
        }
    }

    public class VaultDbTreeException : VaultClientException
    {
        /// <summary>
        /// Fills the "TreeBuildException" resource format with ten arguments, {0} to {9} in
        /// parameter order, and renders both hash buffers as hex strings. It then passes 1108 to
        /// the base constructor as the error code. If the resource holds a placeholder past {9},
        /// string.Format throws FormatException.
        /// </summary>
        public VaultDbTreeException(long nBaseRevID, long nTargetRevID, int nTreeLevel, long nParentObjVerID, long nObjID,
            long nObjVersion, string strName, long nPinnedFromObjVerID, Byte [] bufParentPathHash, Byte [] bufPathHash) :
            base(string.Format(VaultServiceSQLSystem.GetResourceString("TreeBuildException"), nBaseRevID, nTargetRevID,
            nTreeLevel, nParentObjVerID, nObjID, nObjVersion, strName, nPinnedFromObjVerID, 
            VaultLib.Misc.GetStringMD5HashCodeHexString(bufParentPathHash, true), VaultLib.Misc.GetStringMD5HashCodeHexString(bufPathHash, true)),
            1108)
        {
        }
    }

    /// <summary>
    /// Unlike VaultDbTreeException, this derives from ApplicationException and carries no numeric
    /// code.
    /// </summary>
    public class VaultServerDbException: System.ApplicationException
    {
        public VaultServerDbException(string strMsg): base(strMsg)
        {
        }

        /// <summary>
        /// This overload keeps the caught exception as InnerException so the original stack trace
        /// survives.
        /// </summary>
        public VaultServerDbException(string strMsg, Exception ex) : base(strMsg, ex)
        {
        }
    }
}
