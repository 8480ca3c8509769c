/*
 * Holds shared constants for the database server: message strings, column names, and enums for
 * operations, database kinds, result codes, views and control types. Some enums add alias members
 * that share another member's value, so different spellings map to one number.
 */
namespace Zentevik.Pronto.DatabaseServer
{
    // Class to hold all the definition
    public static class DatabaseConstants
    {
        // Defining the string
        public static string strDatabaseMissing = "Database file not found.";
        public static string strDatabaseLoadFailure = "Database Load failed.";

        // Column names
        public const string DatabaseColumnCodeLinkId = "CodeLinkId";
        public const string DatabaseColumnFunctionName = "FunctionName";

        // Database Operations
        public enum DatabaseOperation
        {
            Select = 0,
            Insert = 1,
            Update = 2,
            Delete = 3,
            CheckIntegrity = 4
        }

        public enum DatabaseType
        {
            MyDatabase = 0,
            Factory_Database = 1,
            Other_Database = 2,
            All_Databases = 3,
            MicroProject_Database = 4,
            // Other names callers use for the same databases
            My_Database = MyDatabase,
            My_DB = MyDatabase,
            E_PERSONALCODES = MyDatabase,
            FactoryDatabase = Factory_Database,
            OtherDatabase = Other_Database,
            Project_Database = MicroProject_Database
        }

        // Error Codes
        public enum ErrorCodes
        {
            /// <summary>
            /// OperationSuccess is 1, not 0, so a default ErrorCodes value reads as
            /// DatabaseMissing.
            /// </summary>
            DatabaseMissing = 0,
            OperationSuccess = 1,
            GenericFailure = 2,
        }

        // Database views
        public enum DatabaseView
        {
            M_Brands = 0,
            /// <summary>
            /// Later members number on implicitly, so M_Codes is 4 and O_Codes is 20; inserting a
            /// member shifts every value after it.
            /// </summary>
            M_DeviceTypes,
            M_SetOfCodes,
            M_CodeLink,
            M_Codes,
            F_Brands,
            F_DeviceTypes,
            F_SetOfCodes,
            F_CodeLink,
            F_Codes,
            AKACodeNames,
            V_M_SetOfCodes,
            V_F_SetOfCodes,
            V_O_SetOfCodes,
            V_FunctionsGrid,
            O_ProjectInfo,
            O_Brands,
            O_DeviceTypes,
            O_SetOfCodes,
            O_CodeLink,
            O_Codes,
            // Spellings the editor uses for the same views
            M_Codelink = M_CodeLink,
            V_M_SetofCodes = V_M_SetOfCodes,
            V_FunctionGrid = V_FunctionsGrid
        }

        public enum ApplicationControlType
        {
            IR = 0,
            RS = 1,
            IR_AND_RS = 2,
            IR_AND_RS_MODELS = 3,
            IR_AND_RS_NOT_PCX = 4,
            ALL_IR_AND_RS_NOT_PCX = 5,
            ALL = 6,
            Popular = 7,
            Regular = 8,
            EditorCustomWide = 9
        }
    }
}
