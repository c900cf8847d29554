/*
 * Holds seven display-only text values for an item in the " Item Properties" category, exposed
 * through System.ComponentModel attributes that a property grid reads for labels, grouping and
 * descriptions. Every field starts as an empty string, and every setter turns null into an empty
 * string, so no getter ever returns null and a fresh instance shows blank rows.
 */
using System;
using System.ComponentModel;

namespace VaultClientPresentationLib
{
    public class RepositoryExplorerBlankProperties
    {
        /// <summary>
        /// Starting each field at string.Empty keeps the getters non-null even before any setter
        /// has run.
        /// </summary>
        private string _strName = string.Empty;
        private string _strType = string.Empty;
        private string _strFullPath = string.Empty;
        private string _strPinStatus = string.Empty;
        private string _strShareStatus = string.Empty;
        private string _strIsCloaked = string.Empty;
        private string _strObjVerID = string.Empty;

        /// <summary>
        /// The category string includes its leading space, so any property meant for the same group
        /// must repeat that exact spelling or it lands in a separate group.
        /// </summary>
        [DisplayName("Name"),
        Browsable(true),
        Category(" Item Properties"),
        Description("The item's name within the Vault repository."),
        ReadOnly(true)]
        public string Name
        {
            get
            {
                return _strName;
            }
            set
            {
                // Null is stored as an empty string, so a caller can pass an unknown value
                // straight through without a check.
                _strName = value == null ? string.Empty : value;
            }
        }


        [DisplayName("Type"),
        Browsable(true),
        Category(" Item Properties"),
        Description("The item's type according to the local file system."),
        ReadOnly(true)]
        public string Type
        {
            get
            {
                return _strType;
            }
            set
            {
                _strType = value == null ? string.Empty : value;
            }
        }


        [DisplayName("Full Path"),
        Browsable(true),
        Category(" Item Properties"),
        Description("The item's full repository path."),
        ReadOnly(true)]
        public string FullPath
        {
            get
            {
                return _strFullPath;
            }
            set
            {
                _strFullPath = value == null ? string.Empty : value;
            }
        }


        [DisplayName("Pinned"),
        Browsable(true),
        Category(" Item Properties"),
        Description("The item's pinned status within the repository."),
        ReadOnly(true)]
        public string PinStatus
        {
            get
            {
                return _strPinStatus;
            }
            set
            {
                _strPinStatus = value == null ? string.Empty : value;
            }
        }


        [DisplayName("Shared"),
        Browsable(true),
        Category(" Item Properties"),
        Description("The item's shared status within the repository."),
        ReadOnly(true)]
        public string ShareStatus
        {
            get
            {
                return _strShareStatus;
            }
            set
            {
                _strShareStatus = value == null ? string.Empty : value;
            }
        }


        [DisplayName("Cloaked"),
        Browsable(true),
        Category(" Item Properties"),
        Description("The item's clock status within the repository."),
        ReadOnly(true)]
        public string IsCloaked
        {
            get
            {
                return _strIsCloaked;
            }
            set
            {
                _strIsCloaked = value == null ? string.Empty : value;
            }
        }


        /// <summary>
        /// The value is stored as given, with no parsing or format check on the version id text.
        /// </summary>
        [DisplayName("Ver. ID (Internal)"),
        Browsable(true),
        Category(" Item Properties"),
        Description("The item's internal object version id within the repository."),
        ReadOnly(true)]
        public string ObjVerID
        {
            get
            {
                return _strObjVerID;
            }
            set
            {
                _strObjVerID = value == null ? string.Empty : value;
            }
        }
    }
}
