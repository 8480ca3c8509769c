namespace Zentevik.Pronto.DatabaseServer
{
    /// <summary>
    /// Status codes of the project, backup and other-database operations. Success is positive;
    /// every error is negative, so callers test for a value below zero.
    /// </summary>
    public enum DatabaseReturnValue
    {
        Success = 1,
        E_SERVER_CONNECT_ERR = -10,
        E_INVALID_INPUT_VALUE = -11,
        E_DB_NAME_NONEXIST = -12,
        E_MCF_OPENED_ALREADY = -13,
        E_SKM_OPENED_ALREADY = -14,
        E_RESTORE_OPENED_ALREADY = -15,
        E_BACKUP_OPENED_ALREADY = -16,
        E_MCF_FILE_INVALID = -17,
        E_SYNCH_INVALID_FILE = -18,
        E_SQL_CMD_ERR = -100
    }

    /// <summary>
    /// Status codes of the update operations.
    /// </summary>
    public enum OperationStatus
    {
        Success = 1,
        Update_DBServerNotLoaded = -10,
        Update_ThreadsBlockedTimeOut = -1,
        Update_DBCReadError = -100
    }

    /// <summary>
    /// Menu choices the editor passes back when resolving functions that exist both in the
    /// project (MCF) and in the user's database (USER).
    /// </summary>
    public static class DBMenuCommands
    {
        public enum RESOLVE_EXISTING_FUNCTIONS_COMMANDS : ushort
        {
            MCF = 0,
            USER = 1
        }
    }
}

namespace Zentevik.Pronto.DatabaseServices
{
    /// <summary>
    /// Status codes of the browse operations.
    /// </summary>
    public enum DatabaseServerReturnValues
    {
        DBServerInitFailed = -10,
        Exception = -100
    }
}

namespace Zentevik.Pronto.DataAdapter
{
    /// <summary>
    /// Column names of the component database tables.
    /// </summary>
    public static class Constants
    {
        public const string DsBrandIdField = "BrandId";
        public const string DsBrandNameField = "BrandName";
        public const string DsTypeIdField = "TypeId";
        public const string DsTypeNameField = "TypeName";
        public const string DsSetOfCodesIdField = "SetOfCodesId";
        public const string DsControlTypeField = "ControlType";
        public const string DsIsDeleteField = "IsDelete";
        public const string DsRatingsField = "Ratings";
        public const string DsSourceField = "Source";
        public const string DsCodeLinkIdField = "CodeLinkId";
        public const string DsCodeIdField = "CodeId";
        public const string DsFunctionNameField = "FunctionName";
        public const string DsUniversalNameIdField = "UniversalNameId";
        public const string DsRepeatFlagField = "RepeatFlag";
        public const string DsIrCodeField = "IrCode";
        public const string DsSerialCodeField = "SerialCode";
        public const string DsEthernetCodeField = "EthernetCode";
        public const string DsIsRcsCodeField = "IsRCSCode";
        public const string DsSerialCodeTypeField = "SerialCodeType";
        public const string DsDurationField = "Duration";
    }
}
