namespace Zentevik.Pronto.SQLiteClient
{
	/// <summary>
	/// Summary description for SQLiteDbConstants.
	/// </summary>
	public static class SQLiteDbConstants
	{
        /// <summary>
        /// Summary description for DatabaseType.
        /// </summary>
        public enum DatabaseType
        {
            /// <summary>
            /// Summary description for MyDatabase.
            /// </summary>
            MyDatabase,
            /// <summary>
            /// Summary description for Factory_Database.
            /// </summary>
            Factory_Database,
            /// <summary>
            /// Summary description for Other_Database.
            /// </summary>
            Other_Database,
            /// <summary>
            /// Summary description for All_Databases.
            /// </summary>
            All_Databases,
            /// <summary>
            /// Summary description for MicroProject_Database.
            /// </summary>
            MicroProject_Database
        };

        /// <summary>
        /// Summary description for DatabaseOperation.
        /// </summary>
        public enum DatabaseOperation
        {
            /// <summary>
            /// Summary description for Select.
            /// </summary>
            Select,             // 0
            /// <summary>
            /// Summary description for Insert.
            /// </summary>
            Insert,             // 1
            /// <summary>
            /// Summary description for Update.
            /// </summary>
            Update,             // 2
            /// <summary>
            /// Summary description for Delete.
            /// </summary>
            Delete,             // 3
            /// <summary>
            /// Summary description for CheckIntegrity.
            /// </summary>
            CheckIntegrity      // 4
        };

        /// <summary>
        /// Summary description for DatabaseView.
        /// </summary>
        public enum DatabaseView
        {
            /// <summary>
            /// Summary description for M_Brands.
            /// </summary>
            M_Brands,                       // 0
            /// <summary>
            /// Summary description for M_DeviceTypes.
            /// </summary>
            M_DeviceTypes,                  // 1
            /// <summary>
            /// Summary description for M_SetOfCodes.
            /// </summary>
            M_SetOfCodes,                   // 2
            /// <summary>
            /// Summary description for M_CodeLink.
            /// </summary>
            M_CodeLink,                     // 3
            /// <summary>
            /// Summary description for M_Codes.
            /// </summary>
            M_Codes,                        // 4
            /// <summary>
            /// Summary description for F_Brands.
            /// </summary>
            F_Brands,                       // 5
            /// <summary>
            /// Summary description for F_DeviceTypes.
            /// </summary>
            F_DeviceTypes,                  // 6
            /// <summary>
            /// Summary description for F_SetOfCodes.
            /// </summary>
            F_SetOfCodes,                   // 7
            /// <summary>
            /// Summary description for F_CodeLink.
            /// </summary>
            F_CodeLink,                     // 8
            /// <summary>
            /// Summary description for F_Codes.
            /// </summary>
            F_Codes,                        // 9
            /// <summary>
            /// Summary description for AKACodeNames.
            /// </summary>
            AKACodeNames,                   // 10
            /// <summary>
            /// Summary description for V_M_SetOfCodes.
            /// </summary>
            V_M_SetOfCodes,                 // 11
            /// <summary>
            /// Summary description for V_F_SetOfCodes.
            /// </summary>
            V_F_SetOfCodes,                 // 12
            /// <summary>
            /// Summary description for V_O_SetOfCodes.
            /// </summary>
            V_O_SetOfCodes,                 // 13
            /// <summary>
            /// Summary description for O_ProjectInfo.
            /// </summary>
            O_ProjectInfo,                  // 14
            /// <summary>
            /// Summary description for O_Brands.
            /// </summary>
            O_Brands,                       // 15 
            /// <summary>
            /// Summary description for O_DeviceTypes.
            /// </summary>
            O_DeviceTypes,                  // 16
            /// <summary>
            /// Summary description for O_SetOfCodes.
            /// </summary>
            O_SetOfCodes,                   // 17
            /// <summary>
            /// Summary description for O_CodeLink.
            /// </summary>
            O_CodeLink,                     // 18
            /// <summary>
            /// Summary description for O_Codes.
            /// </summary>
            O_Codes,                        // 19
            /// <summary>
            /// Summary description for O_Activity.
            /// </summary>
            O_Activity,                     // 20
            /// <summary>
            /// Summary description for O_Activity_Components_Map.
            /// </summary>
            O_Activity_Components_Map,      // 21
            /// <summary>
            /// Summary description for O_Favorites.
            /// </summary>
            O_Favorites,                    // 22
            /// <summary>
            /// Summary description for O_LinkExtenderInfo.
            /// </summary>
            O_LinkExtenderInfo,             // 23
            /// <summary>
            /// Summary description for O_Macro.
            /// </summary>
            O_Macro,                        // 24
            /// <summary>
            /// Summary description for O_HardKeys_Map.
            /// </summary>
            O_HardKeys_Map,                 // 25
            /// <summary>
            /// Summary description for O_ControlPanelSettings.
            /// </summary>
            O_ControlPanelSettings,         // 26
            /// <summary>
            /// V_M_Components, V_M_Codes and V_M_CodeLink name the M_ tables when rows are written
            /// back through the adapter, which drops the V_ prefix.
            /// </summary>
            V_M_Components,                 // 27
            V_M_Codes,                      // 28
            V_M_CodeLink                    // 29
        };
    }		
}
