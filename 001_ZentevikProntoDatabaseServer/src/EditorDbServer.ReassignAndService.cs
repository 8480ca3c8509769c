/*
 * Rewrites one component of an attached project database so that it mirrors a component of the
 * local component database. The file also holds the singleton, cleanup and detach routines that
 * manage the shared in-memory tables. ReassignMicroComponent reads the local component from cached
 * DataTables, loading them from disk when needed, and compares its functions with the project
 * codes the caller supplies in dtProject. It builds one SQL batch in a StringBuilder, wraps it in
 * ATTACH, BEGIN TRANSACTION, COMMIT and DETACH, and executes it once. GetDatabaseObject creates
 * the static oDbServer instance and its DbInMemory cache, which the other methods read through
 * oDbServer.oMemoryDb; CleanUpOnServiceClose purges flagged rows, disposes that cache and clears
 * the singleton, so the next GetDatabaseObject call rebuilds it.
 */
using System;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Zentevik.Pronto.DatabaseServer;
using Zentevik.Pronto.SQLiteClient;

namespace Zentevik.Pronto.DatabaseServer
{
    public partial class EditorDbServer : MarshalByRefObject
    {
        /// <summary>
        /// Reassigns a component of the project database to a component of the local database,
        /// updating its brand, device type, codes, functions and macros in the project database.
        /// </summary>
        public short ReassignMicroComponent(DatabaseConstants.DatabaseType eDbType, DataTable[] dtProject, string strProjectNamePath, string strPrjSetOfCodesId, string strReAssignSetOfCodesId)
        {
            // Reset for each project code and set once an exact-name or alias match is found; it
            // decides whether the alias search runs and whether the project code is deleted.
            Boolean bFunctionPresent = false;
            // Return codes: -1 when the project component is missing from dtProject[2], -100 when
            // an exception is caught, and otherwise 0 or the value ExecuteNonQuery returns for the
            // whole batch, narrowed to short.
            short shResult = 0;
            // Holds either a literal id taken from dtProject[0] or the text of a scalar subquery.
            // Both forms are spliced without quotes into the final O_SetOfCodes UPDATE.
            string strBrandID = string.Empty;
            string strTypeID = string.Empty;
            string strCmdText = string.Empty;
            // This local adapter is used only to load functions on demand; the
            // component-properties load uses the adapter owned by the in-memory database.
            SQLiteAdapter oSqliteAdapter = new SQLiteAdapter();
            SQLiteCommand oOLEDbCommand = null;
            // drMyComponent first holds the local component row, which supplies BrandName,
            // TypeName and ControlType. It is later reused for the component-properties row.
            DataRow drMyComponent = null, drMyComponentProperties = null, drProjectComponent = null;
            DataTable dtFactoryCodes = null;
            // Every statement of the reassignment is appended here and executed as a single batch
            // at the end, so nothing reaches the project file before that point.
            StringBuilder strCommand = new StringBuilder(128);
            // Clone copies only the schema, so this is an empty scratch table that is cleared and
            // refilled for each alias lookup.
            DataTable dtAkaCodeNamesTable = oDbServer.oMemoryDb.dtAkaCodeNames.Clone();
            try
            {
                // A factory component is first copied into the local database, and the returned id
                // replaces strReAssignSetOfCodesId. From here on, everything works against the
                // local (My) tables only.
                if (eDbType == DatabaseConstants.DatabaseType.Factory_Database)
                {
                    string strComponentsetOfCodesIDCloneToMyDb = string.Empty;
                    AddComponentToMyDatabaseFromFactoryDatabase(strReAssignSetOfCodesId, out strComponentsetOfCodesIDCloneToMyDb);
                    strReAssignSetOfCodesId = strComponentsetOfCodesIDCloneToMyDb;
                }
                // Rows.Find needs a primary key on SetOfCodesId. If drMyComponent comes back null,
                // the later BrandName access throws and the catch returns -100.
                drMyComponent = oDbServer.oMemoryDb.dtMyDbComponents.Rows.Find(strReAssignSetOfCodesId);
                drMyComponentProperties = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Find(strReAssignSetOfCodesId);
                // Properties are read from disk only when they are not cached yet, and the filter
                // selects just this component's row.
                if (drMyComponentProperties == null)
                {
                    oDbServer.oMemoryDb.oSqliteAdapter.Fill("SetOfCodesId = '" + EscapeSpecialCharacters(strReAssignSetOfCodesId) + "'", ref oDbServer.oMemoryDb.dtMyDbComponentProperties);
                }
                // AcceptChanges marks the freshly filled rows as unchanged. The Find is repeated
                // because the first attempt ran before the fill.
                oDbServer.oMemoryDb.dtMyDbComponentProperties.AcceptChanges();
                drMyComponentProperties = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Find(strReAssignSetOfCodesId);
                // Checking and fetching project setofcodes id
                drProjectComponent = dtProject[2].Rows.Find(strPrjSetOfCodesId);
                // The project component must be present in the caller's dtProject[2]. No SQL has
                // been built yet, so returning here leaves the project file untouched.
                if (drProjectComponent == null)
                {
                    return -1;
                }

                //Check which Brand to reassign to
                DataRow[] drBrandReassignTo = dtProject[0].Select("BrandName = '" + EscapeSpecialCharacters(drMyComponent["BrandName"].ToString()) + "'");
                // The brand is matched by name against the project's brands table. When several
                // rows match, the first row's BrandID is used.
                if (drBrandReassignTo.Length <= 0)
                {
                    //Add the brand
                    strCommand.Append("INSERT INTO MCF.");
                    // The VALUES list supplies NULL for the first column and the brand name for
                    // the second, so the column list built from dtProject[0] must name exactly an
                    // id column followed by a name column. NULL lets SQLite assign the new id.
                    strCommand.Append(DatabaseConstants.DatabaseView.O_Brands.ToString());
                    strCommand.Append(" (");
                    for (int Columns = 0; Columns < dtProject[0].Columns.Count; Columns++)
                    {
                        strCommand.Append(dtProject[0].Columns[Columns].ColumnName.ToString());
                        strCommand.Append(", ");
                    }
                    // Removes the trailing ", " left by the column loop: "BrandID, BrandName, "
                    // becomes "BrandID, BrandName".
                    strCommand.Remove(strCommand.Length - 2, 2);
                    strCommand.Append(") VALUES(");
                    strCommand.Append("NULL, '");
                    strCommand.Append(EscapeSpecialCharacters(drMyComponent["BrandName"].ToString()));
                    strCommand.Append("'); ");
                    // The new id is unknown at this point, so a MAX(BrandID) subquery is stored
                    // instead. It is evaluated when the O_SetOfCodes UPDATE runs later in the same
                    // batch, after this INSERT, and yields the new row when that row has the
                    // largest id.
                    strBrandID = "(SELECT MAX(BrandID) FROM MCF." + DatabaseConstants.DatabaseView.O_Brands.ToString() + ")";
                }
                else
                {
                    //Get the brand id
                    strBrandID = drBrandReassignTo[0]["BrandID"].ToString();
                }
                //Check which Device type to reassign to
                DataRow[] drDeviceTypesToReassignTo = dtProject[1].Select("TypeName = '" + EscapeSpecialCharacters(drMyComponent["TypeName"].ToString()) + "'");
                // Same pattern as for brands: an existing device type with the same TypeName
                // supplies its TypeID, and otherwise an INSERT is queued.
                if (drDeviceTypesToReassignTo.Length <= 0)
                {
                    //Add the device type
                    strCommand.Append("INSERT INTO MCF.");
                    // As with brands, dtProject[1] is expected to have an id column followed by a
                    // name column, matching the NULL and the type name in VALUES.
                    strCommand.Append(DatabaseConstants.DatabaseView.O_DeviceTypes.ToString());
                    strCommand.Append(" (");
                    for (int Columns = 0; Columns < dtProject[1].Columns.Count; Columns++)
                    {
                        strCommand.Append(dtProject[1].Columns[Columns].ColumnName.ToString());
                        strCommand.Append(", ");
                    }
                    strCommand.Remove(strCommand.Length - 2, 2);
                    strCommand.Append(") VALUES(");
                    strCommand.Append("NULL, '");
                    strCommand.Append(EscapeSpecialCharacters(drMyComponent["TypeName"].ToString()));
                    strCommand.Append("'); ");
                    // Like the brand subquery, this runs after the device-type INSERT within the
                    // batch, when the set-of-codes UPDATE executes.
                    strTypeID = "(SELECT MAX(TypeID) FROM MCF." + DatabaseConstants.DatabaseView.O_DeviceTypes.ToString() + ")";

                }
                else
                {
                    //Get the device id
                    strTypeID = drDeviceTypesToReassignTo[0]["TypeID"].ToString();
                }
                // Gets the local functions of the component, sorted by FunctionName. An empty
                // result triggers a database load before matching starts.
                DataRow[] drMyFunctions = oDbServer.oMemoryDb.dtMyDbFunctions.Select("SetOfCodesId = '" + EscapeSpecialCharacters(strReAssignSetOfCodesId) + "'", "FunctionName");
                if (drMyFunctions == null || drMyFunctions.Length == 0)
                {
                    // Fill adds the matching rows into the shared cache table, so the Select has
                    // to run again to see them.
                    oSqliteAdapter.Fill("SetOfCodesId = '" + EscapeSpecialCharacters(strReAssignSetOfCodesId) + "'", ref oDbServer.oMemoryDb.dtMyDbFunctions);
                    drMyFunctions = oDbServer.oMemoryDb.dtMyDbFunctions.Select("SetOfCodesId = '" + EscapeSpecialCharacters(strReAssignSetOfCodesId) + "'", "FunctionName");
                }
                // Clone keeps the codes table's schema and primary key, which the later Rows.Find
                // calls on CodeId depend on.
                dtFactoryCodes = oDbServer.oMemoryDb.dtMyDbCodes.Clone();
                // DISTINCT collapses duplicates when several code links of this component point at
                // the same code. M_Codes and M_CodeLink carry no MCF prefix, so they are read from
                // the database of the main connection.
                strCmdText = "SELECT DISTINCT C.* FROM M_Codes C, M_CodeLink L WHERE C.CodeID = L.CodeID AND L.SetOfCodesID = '" + EscapeSpecialCharacters(strReAssignSetOfCodesId) + "' ORDER BY C.CodeID";
                oOLEDbCommand = new SQLiteCommand(ref strCmdText);
                oOLEDbCommand.ExecuteReader(ref dtFactoryCodes);
                oOLEDbCommand = null;

                // Gets the project codes of the component being replaced, one row per code link,
                // each carrying CodeId, CodeLinkId, FunctionName and UniversalNameID.
                DataRow[] drProjectDtCodes = dtProject[3].Select("SetOfCodesId = '" + EscapeSpecialCharacters(strPrjSetOfCodesId) + "'", "FunctionName");

                // Three cases follow. If both sides have functions, they are matched one by one.
                // If the local component has none, every project code is deleted. If the project
                // has none, every local function is inserted. Example: project codes Play, Stop,
                // Power against local Play, Pause: Play is updated in place, Stop and Power are
                // deleted unless an alias links one of them to Pause, and Pause is inserted if it
                // is still unmatched.
                if (drProjectDtCodes != null && drProjectDtCodes.Length > 0 && drMyFunctions != null && drMyFunctions.Length > 0)
                {
                    for (int Codes = 0; Codes < drProjectDtCodes.Length; Codes++)
                    {
                        bFunctionPresent = false;
                        // Search for the same name in the new component if found update the functions
                        drMyFunctions = oDbServer.oMemoryDb.dtMyDbFunctions.Select("SetOfCodesId = '" + EscapeSpecialCharacters(strReAssignSetOfCodesId) + "'", "FunctionName");
                        for (int Functions = 0; Functions < drMyFunctions.Length; Functions++)
                        {
                            // Both names pass through the same quote doubling, so escaping does
                            // not change the result. The comparison ignores case under the current
                            // culture, so "POWER" matches "Power".
                            if (EscapeSpecialCharacters(drProjectDtCodes[Codes]["FunctionName"].ToString()).Equals(EscapeSpecialCharacters(drMyFunctions[Functions]["FunctionName"].ToString()), StringComparison.CurrentCultureIgnoreCase))
                            {
                                bFunctionPresent = true;
                                // Looks up the local code behind the matched function. If it is
                                // missing, only the code link and macros are updated, and the
                                // project code keeps its old data.
                                DataRow drMyCode = dtFactoryCodes.Rows.Find(drMyFunctions[Functions]["CodeId"].ToString());
                                if (drMyCode != null)
                                {
                                    // The existing project rows are updated in place, so they keep
                                    // their CodeId and CodeLinkId, and macros whose Action holds
                                    // this CodeLinkId stay attached.
                                    strCommand.Append("UPDATE MCF." + DatabaseConstants.DatabaseView.O_Codes.ToString());
                                    strCommand.Append(" SET Source = '");
                                    // Source is quote-doubled inline, with the same effect as
                                    // EscapeSpecialCharacters.
                                    strCommand.Append(drMyCode["Source"].ToString().Replace("'", "''"));
                                    strCommand.Append("', IrCode = '");
                                    strCommand.Append(drMyCode["IrCode"].ToString());
                                    strCommand.Append("', SerialCode = '");
                                    strCommand.Append(EscapeSpecialCharacters(drMyCode["SerialCode"].ToString()));
                                    strCommand.Append("', EthernetCode = '");
                                    strCommand.Append(EscapeSpecialCharacters(drMyCode["EthernetCode"].ToString()));
                                    strCommand.Append("', IsRCSCode = '");
                                    strCommand.Append(drMyCode["IsRCSCode"].ToString());
                                    strCommand.Append("', SerialCodeType = '");
                                    strCommand.Append(drMyCode["SerialCodeType"].ToString());
                                    strCommand.Append("' WHERE CodeId = '");
                                    // The WHERE uses the project's CodeId, so the local code's
                                    // data overwrites the project row instead of adding a new one.
                                    strCommand.Append(drProjectDtCodes[Codes]["CodeId"].ToString());
                                    strCommand.Append("'; ");
                                }
                                strCommand.Append("UPDATE MCF." + DatabaseConstants.DatabaseView.O_CodeLink.ToString());
                                strCommand.Append(" SET UniversalNameID = '");
                                // A DBNull UniversalNameID leaves nothing between the quotes, so
                                // an empty string is written.
                                if (drMyFunctions[Functions]["UniversalNameID"] != DBNull.Value)
                                {
                                    strCommand.Append(drMyFunctions[Functions]["UniversalNameID"].ToString());
                                }
                                strCommand.Append("', Duration = '");
                                strCommand.Append(drMyFunctions[Functions]["Duration"].ToString());
                                strCommand.Append("', Ratings = '");
                                strCommand.Append(drMyFunctions[Functions]["Ratings"].ToString());
                                strCommand.Append("', RepeatFlag = '");
                                strCommand.Append(drMyFunctions[Functions]["RepeatFlag"].ToString());
                                strCommand.Append("' WHERE CodeLinkId = '");
                                strCommand.Append(drProjectDtCodes[Codes]["CodeLinkId"].ToString());
                                strCommand.Append("'; ");
                                // Macro actions are typed by control type. When the new
                                // component's control type differs, macros that point at this code
                                // link with the old type are moved to the new type; macros of any
                                // other type are left alone.
                                if (!drMyComponent["ControlType"].ToString().Equals(drProjectComponent["ControlType"].ToString(), StringComparison.CurrentCultureIgnoreCase))
                                {
                                    strCommand.Append("UPDATE MCF.O_Macro SET ActionType = '");
                                    strCommand.Append(drMyComponent["ControlType"].ToString());
                                    strCommand.Append("' WHERE Action = '");
                                    strCommand.Append(drProjectDtCodes[Codes]["CodeLinkId"].ToString());
                                    strCommand.Append("' AND ActionType='");
                                    strCommand.Append(drProjectComponent["ControlType"].ToString());
                                    strCommand.Append("'; ");
                                }
                                // Delete followed by AcceptChanges removes the matched function
                                // from the shared cache, so later passes skip it and it is not
                                // inserted again as a leftover. Only the cache changes; no DELETE
                                // is queued for the local database.
                                drMyFunctions[Functions].Delete();
                                oDbServer.oMemoryDb.dtMyDbFunctions.AcceptChanges();
                                // Stops at the first exact match, so when local names repeat, only
                                // the first in sort order is used.
                                break;
                            }
                        }
                        // If not found search with aka
                        // If found update the functions
                        if (!bFunctionPresent)
                        {
                            // The !bFunctionPresent condition ends this loop after a match,
                            // because the break inside each branch only leaves the alias-table
                            // loop.
                            for (int MyFunctions = 0; MyFunctions < drMyFunctions.Length && !bFunctionPresent; MyFunctions++)
                            {
                                // This branch runs when the project code's UniversalNameID is not
                                // DBNull. Aliases of the project function's name are then compared
                                // with each local function's name.
                                if (drProjectDtCodes[Codes]["UniversalNameID"] != DBNull.Value || drProjectDtCodes[Codes]["UniversalNameID"].ToString() != string.Empty)
                                {
                                    // Empties the scratch table before each lookup, so aliases of
                                    // an earlier name cannot produce a match.
                                    dtAkaCodeNamesTable.Clear();
                                    // Fills the scratch table, whose AKACodeName column is then
                                    // compared case-insensitively.
                                    oDbServer.GetFunctionAliasCodeName(ref dtAkaCodeNamesTable, EscapeSpecialCharacters(drProjectDtCodes[Codes]["FunctionName"].ToString()));
                                    for (int AkaTable = 0; AkaTable < dtAkaCodeNamesTable.Rows.Count; AkaTable++)
                                    {
                                        if (dtAkaCodeNamesTable.Rows[AkaTable]["AKACodeName"].ToString().Equals(EscapeSpecialCharacters(drMyFunctions[MyFunctions]["FunctionName"].ToString()), StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            bFunctionPresent = true;
                                            // The statements queued below are the same as in the
                                            // exact-name case, but they use the alias-matched
                                            // local function at index MyFunctions.
                                            DataRow drMyCode = dtFactoryCodes.Rows.Find(drMyFunctions[MyFunctions]["CodeId"].ToString());
                                            if (drMyCode != null)
                                            {
                                                strCommand.Append("UPDATE MCF." + DatabaseConstants.DatabaseView.O_Codes.ToString());
                                                strCommand.Append(" SET Source = '");
                                                strCommand.Append(drMyCode["Source"].ToString().Replace("'", "''"));
                                                strCommand.Append("', IrCode = '");
                                                strCommand.Append(drMyCode["IrCode"].ToString());
                                                strCommand.Append("', SerialCode = '");
                                                strCommand.Append(EscapeSpecialCharacters(drMyCode["SerialCode"].ToString()));
                                                strCommand.Append("', EthernetCode = '");
                                                strCommand.Append(EscapeSpecialCharacters(drMyCode["EthernetCode"].ToString()));
                                                strCommand.Append("', IsRCSCode = '");
                                                strCommand.Append(drMyCode["IsRCSCode"].ToString());
                                                strCommand.Append("', SerialCodeType = '");
                                                strCommand.Append(drMyCode["SerialCodeType"].ToString());
                                                strCommand.Append("' WHERE CodeId = '");
                                                strCommand.Append(drProjectDtCodes[Codes]["CodeId"].ToString());
                                                strCommand.Append("'; ");
                                            }
                                            strCommand.Append("UPDATE MCF." + DatabaseConstants.DatabaseView.O_CodeLink.ToString());
                                            strCommand.Append(" SET UniversalNameID = '");
                                            if (drMyFunctions[MyFunctions]["UniversalNameID"] != DBNull.Value)
                                            {
                                                strCommand.Append(drMyFunctions[MyFunctions]["UniversalNameID"].ToString());
                                            }
                                            strCommand.Append("', Duration = '");
                                            strCommand.Append(drMyFunctions[MyFunctions]["Duration"].ToString());
                                            strCommand.Append("', Ratings = '");
                                            strCommand.Append(drMyFunctions[MyFunctions]["Ratings"].ToString());
                                            strCommand.Append("', RepeatFlag = '");
                                            strCommand.Append(drMyFunctions[MyFunctions]["RepeatFlag"].ToString());
                                            strCommand.Append("' WHERE CodeLinkId = '");
                                            strCommand.Append(drProjectDtCodes[Codes]["CodeLinkId"].ToString());
                                            strCommand.Append("'; ");
                                            if (!drMyComponent["ControlType"].ToString().Equals(drProjectComponent["ControlType"].ToString(), StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                strCommand.Append("UPDATE MCF.O_Macro SET ActionType = '");
                                                strCommand.Append(drMyComponent["ControlType"].ToString());
                                                strCommand.Append("' WHERE Action = '");
                                                strCommand.Append(drProjectDtCodes[Codes]["CodeLinkId"].ToString());
                                                strCommand.Append("' AND ActionType='");
                                                strCommand.Append(drProjectComponent["ControlType"].ToString());
                                                strCommand.Append("'; ");
                                            }
                                            // Removes the alias-matched function from the cache,
                                            // for the same reason as in the exact-name case.
                                            drMyFunctions[MyFunctions].Delete();
                                            oDbServer.oMemoryDb.dtMyDbFunctions.AcceptChanges();
                                            // Leaves only the alias loop; the enclosing loop stops
                                            // through its !bFunctionPresent condition.
                                            break;
                                        }
                                    }
                                }
                                else if (drMyFunctions[MyFunctions]["UniversalNameID"] != DBNull.Value || drMyFunctions[MyFunctions]["UniversalNameID"].ToString() != string.Empty)
                                {
                                    dtAkaCodeNamesTable.Clear();
                                    // The alias lookup here is keyed on the local function's name
                                    // instead of the project's.
                                    oDbServer.GetFunctionAliasCodeName(ref dtAkaCodeNamesTable, EscapeSpecialCharacters(drMyFunctions[MyFunctions]["FunctionName"].ToString()));
                                    for (int AkaTable = 0; AkaTable < dtAkaCodeNamesTable.Rows.Count; AkaTable++)
                                    {
                                        if (dtAkaCodeNamesTable.Rows[AkaTable]["AKACodeName"].ToString().Equals(EscapeSpecialCharacters(drProjectDtCodes[Codes]["FunctionName"].ToString()), StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            bFunctionPresent = true;
                                            // The statements queued below are the same as in the
                                            // other two match paths.
                                            DataRow drMyCode = dtFactoryCodes.Rows.Find(drMyFunctions[MyFunctions]["CodeId"].ToString());
                                            if (drMyCode != null)
                                            {
                                                strCommand.Append("UPDATE MCF." + DatabaseConstants.DatabaseView.O_Codes.ToString());
                                                strCommand.Append(" SET Source = '");
                                                strCommand.Append(drMyCode["Source"].ToString().Replace("'", "''"));
                                                strCommand.Append("', IrCode = '");
                                                strCommand.Append(drMyCode["IrCode"].ToString());
                                                strCommand.Append("', SerialCode = '");
                                                strCommand.Append(EscapeSpecialCharacters(drMyCode["SerialCode"].ToString()));
                                                strCommand.Append("', EthernetCode = '");
                                                strCommand.Append(EscapeSpecialCharacters(drMyCode["EthernetCode"].ToString()));
                                                strCommand.Append("', IsRCSCode = '");
                                                strCommand.Append(drMyCode["IsRCSCode"].ToString());
                                                strCommand.Append("', SerialCodeType = '");
                                                strCommand.Append(drMyCode["SerialCodeType"].ToString());
                                                strCommand.Append("' WHERE CodeId = '");
                                                strCommand.Append(drProjectDtCodes[Codes]["CodeId"].ToString());
                                                strCommand.Append("'; ");
                                            }
                                            strCommand.Append("UPDATE MCF." + DatabaseConstants.DatabaseView.O_CodeLink.ToString());
                                            strCommand.Append(" SET UniversalNameID = '");
                                            if (drMyFunctions[MyFunctions]["UniversalNameID"] != DBNull.Value)
                                            {
                                                strCommand.Append(drMyFunctions[MyFunctions]["UniversalNameID"].ToString());
                                            }
                                            strCommand.Append("', Duration = '");
                                            strCommand.Append(drMyFunctions[MyFunctions]["Duration"].ToString());
                                            strCommand.Append("', Ratings = '");
                                            strCommand.Append(drMyFunctions[MyFunctions]["Ratings"].ToString());
                                            strCommand.Append("', RepeatFlag = '");
                                            strCommand.Append(drMyFunctions[MyFunctions]["RepeatFlag"].ToString());
                                            strCommand.Append("' WHERE CodeLinkId = '");
                                            strCommand.Append(drProjectDtCodes[Codes]["CodeLinkId"].ToString());
                                            strCommand.Append("'; ");
                                            if (!drMyComponent["ControlType"].ToString().Equals(drProjectComponent["ControlType"].ToString(), StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                strCommand.Append("UPDATE MCF.O_Macro SET ActionType = '");
                                                strCommand.Append(drMyComponent["ControlType"].ToString());
                                                strCommand.Append("' WHERE Action = '");
                                                strCommand.Append(drProjectDtCodes[Codes]["CodeLinkId"].ToString());
                                                strCommand.Append("' AND ActionType='");
                                                strCommand.Append(drProjectComponent["ControlType"].ToString());
                                                strCommand.Append("'; ");
                                            }
                                            // Removes the matched function from the cache, as in
                                            // the other two match paths.
                                            drMyFunctions[MyFunctions].Delete();
                                            oDbServer.oMemoryDb.dtMyDbFunctions.AcceptChanges();
                                            break;
                                        }
                                    }
                                }
                            }
                            // Else delete the functions from the project's codes
                            if (!bFunctionPresent)
                            {
                                strCommand.Append("DELETE FROM MCF.O_Codes WHERE CodeId = '");
                                strCommand.Append(drProjectDtCodes[Codes]["CodeId"].ToString());
                                strCommand.Append("'; ");
                                strCommand.Append("DELETE FROM MCF.O_CodeLink WHERE CodeLinkId = '");
                                strCommand.Append(drProjectDtCodes[Codes]["CodeLinkId"].ToString());
                                strCommand.Append("'; ");
                                strCommand.Append("DELETE FROM MCF.O_Macro WHERE Action = '");
                                strCommand.Append(drProjectDtCodes[Codes]["CodeLinkId"].ToString());
                                strCommand.Append("' AND ActionType = '");
                                strCommand.Append(drProjectComponent["ControlType"].ToString());
                                strCommand.Append("'; ");
                                // Macro rows removed by the SQL are also removed from the caller's
                                // dtProject[5], keeping its rows in step with the file. This table
                                // is not cleared at the end like dtProject[0] to [4].
                                if (dtProject[5] != null && dtProject[5].Rows.Count > 0)
                                {
                                    string strMacroQuery = "ActionType = '" + drProjectComponent["ControlType"].ToString() + "' AND Action = '" + drProjectDtCodes[Codes]["CodeLinkId"].ToString() + "'";
                                    DataRow[] drMacroRow = dtProject[5].Select(strMacroQuery);
                                    if (drMacroRow != null && drMacroRow.Length > 0)
                                    {
                                        for (int j = 0; j < drMacroRow.Length; j++)
                                        {
                                            drMacroRow[j].Delete();
                                            // AcceptChanges after each Delete removes the row at
                                            // once instead of leaving it in the Deleted state.
                                            dtProject[5].AcceptChanges();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // After matching, the cache holds only the unmatched local functions of this
                    // component, and each one is added to the project as a new code.
                    drMyFunctions = null;
                    drMyFunctions = oDbServer.oMemoryDb.dtMyDbFunctions.Select("SetOfCodesId = '" + EscapeSpecialCharacters(strReAssignSetOfCodesId) + "'", "FunctionName");
                    if (drMyFunctions != null && drMyFunctions.Length > 0)
                    {
                        for (int MyFunctionsFound = 0; MyFunctionsFound < drMyFunctions.Length; MyFunctionsFound++)
                        {
                            // INSERT ... SELECT copies the code straight from the local M_Codes,
                            // and NULL gives it a new project CodeId.
                            strCommand.Append("INSERT INTO MCF.O_Codes SELECT NULL, Source, IrCode, SerialCode, EthernetCode, IsRCSCode, SerialCodeType FROM M_Codes WHERE CodeId = '");
                            strCommand.Append(drMyFunctions[MyFunctionsFound]["CodeId"].ToString() + "'; ");
                            // The new code link takes MAX(CodeId) of O_Codes, which resolves to
                            // the code inserted by the statement just before it. Each code insert
                            // and its link insert must therefore stay adjacent and in this order.
                            strCommand.Append("INSERT INTO MCF.O_CodeLink SELECT NULL, ");
                            strCommand.Append("'");
                            strCommand.Append(EscapeSpecialCharacters(strPrjSetOfCodesId));
                            strCommand.Append("', (SELECT MAX(CodeId) FROM MCF.O_Codes), UniversalNameId, ");
                            strCommand.Append("FunctionName, Duration, Ratings, RepeatFlag FROM M_CodeLink WHERE CodeLinkId = '");
                            strCommand.Append(drMyFunctions[MyFunctionsFound]["CodeLinkId"].ToString() + "'; ");
                            // Removing each inserted function from the cache marks it as consumed,
                            // like the matched ones.
                            drMyFunctions[MyFunctionsFound].Delete();
                            oDbServer.oMemoryDb.dtMyDbFunctions.AcceptChanges();
                        }
                    }
                }
                else if (drMyFunctions == null || drMyFunctions.Length <= 0)
                {
                    // With no local functions, every project code of the component is deleted
                    // together with its macros of the old control type.
                    for (int MyProjectDtCodes = 0; MyProjectDtCodes < drProjectDtCodes.Length; MyProjectDtCodes++)
                    {
                        strCommand.Append("DELETE FROM MCF.O_Codes WHERE CodeId = '");
                        strCommand.Append(drProjectDtCodes[MyProjectDtCodes]["CodeId"].ToString());
                        strCommand.Append("'; ");
                        strCommand.Append("DELETE FROM MCF.O_Macro WHERE Action = '");
                        strCommand.Append(drProjectDtCodes[MyProjectDtCodes]["CodeLinkId"].ToString());
                        strCommand.Append("' AND ActionType = '");
                        strCommand.Append(drProjectComponent["ControlType"].ToString());
                        strCommand.Append("'; ");
                        string strMacroQuery = "ActionType = '" + drProjectComponent["ControlType"].ToString() + "' AND Action = '" + drProjectDtCodes[MyProjectDtCodes]["CodeLinkId"].ToString() + "'";
                        // The matching macro rows are also removed from the caller's macro table.
                        DataRow[] drMacroRow = dtProject[5].Select(strMacroQuery);
                        if (drMacroRow != null && drMacroRow.Length > 0)
                        {
                            for (int j = 0; j < drMacroRow.Length; j++)
                            {
                                drMacroRow[j].Delete();
                                dtProject[5].AcceptChanges();
                            }
                        }
                    }
                    // A single statement removes all code links of the project component, instead
                    // of one delete per CodeLinkId.
                    strCommand.Append("DELETE FROM MCF.O_CodeLink WHERE SetOfCodesId = '");
                    strCommand.Append(EscapeSpecialCharacters(strPrjSetOfCodesId));
                    strCommand.Append("'; ");
                }
                else if (drProjectDtCodes == null || drProjectDtCodes.Length <= 0)
                {
                    // Reached when local functions exist but the project component has no codes.
                    // Each function is inserted as a code and link pair, as above; here the cached
                    // rows are not deleted.
                    for (int MyFunctionsFound = 0; MyFunctionsFound < drMyFunctions.Length; MyFunctionsFound++)
                    {
                        strCommand.Append("INSERT INTO MCF.O_Codes SELECT NULL, Source, IrCode, SerialCode, EthernetCode, IsRCSCode, SerialCodeType FROM M_Codes WHERE CodeId = '");
                        strCommand.Append(drMyFunctions[MyFunctionsFound]["CodeId"].ToString() + "'; ");
                        strCommand.Append("INSERT INTO MCF.O_CodeLink SELECT NULL, ");
                        strCommand.Append("'");
                        strCommand.Append(EscapeSpecialCharacters(strPrjSetOfCodesId));
                        strCommand.Append("', (SELECT MAX(CodeId) FROM MCF.O_Codes), UniversalNameId, ");
                        strCommand.Append("FunctionName, Duration, Ratings, RepeatFlag FROM M_CodeLink WHERE CodeLinkId = '");
                        strCommand.Append(drMyFunctions[MyFunctionsFound]["CodeLinkId"].ToString() + "'; ");
                    }
                    shResult = 0;
                }
                // The component-properties row supplies the model name, delays, serial settings
                // and metadata for the project's set-of-codes row. If it is not found, no
                // set-of-codes UPDATE is queued.
                drMyComponent = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Find(strReAssignSetOfCodesId);
                if (drMyComponent != null)
                {
                    // BrandId and TypeId are spliced without quotes, so each takes either a
                    // numeric id or the MAX subquery queued earlier.
                    strCommand.Append("UPDATE MCF.O_SetOfCodes Set BrandId = ");
                    strCommand.Append(strBrandID);
                    strCommand.Append(", TypeId = ");
                    strCommand.Append(strTypeID);
                    string strModelName = EscapeSpecialCharacters(drMyComponent["ModelName"].ToString());
                    DataRow[] drMyComponents;
                    // Checks whether a different project component already has the same brand,
                    // type and model name.
                    drMyComponents = dtProject[2].Select("BrandId = '" + strBrandID + "' AND TypeId = '" + strTypeID + "' AND ModelName = '" + strModelName + "'");
                    if (drMyComponents != null && drMyComponents.Length > 0 && !drMyComponents[0]["SetOfCodesId"].ToString().Equals(strPrjSetOfCodesId))
                    {
                        // A timestamp suffix keeps the model name distinct. "Model" becomes "Model
                        // dd-MMM-yyyy hh-mm-ss-FFF tt", where only the timestamp's colons become
                        // hyphens and FFF drops trailing zeros of the milliseconds.
                        strModelName = EscapeSpecialCharacters(drMyComponent["ModelName"].ToString()) + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt").Replace(":", "-");
                    }
                    strCommand.Append(", ModelName = '");
                    strCommand.Append(strModelName);
                    strCommand.Append("', IsModel = '");
                    strCommand.Append(drMyComponent["IsModel"].ToString());
                    strCommand.Append("', GenericDelay = '");
                    strCommand.Append(drMyComponent["GenericDelay"].ToString());
                    strCommand.Append("', SpecificDelay = '");
                    strCommand.Append(drMyComponent["SpecificDelay"].ToString());
                    strCommand.Append("', StartBits = '");
                    strCommand.Append(drMyComponent["StartBits"].ToString());
                    strCommand.Append("', StopBits = '");
                    strCommand.Append(drMyComponent["StopBits"].ToString());
                    strCommand.Append("', Parity = '");
                    strCommand.Append(drMyComponent["Parity"].ToString());
                    strCommand.Append("', Port = '");
                    strCommand.Append(drMyComponent["Port"].ToString());
                    strCommand.Append("', BaudRate = '");
                    strCommand.Append(drMyComponent["BaudRate"].ToString());
                    strCommand.Append("', Author = '");
                    strCommand.Append(EscapeSpecialCharacters(drMyComponent["Author"].ToString()));
                    strCommand.Append("', CodeDate = '");
                    strCommand.Append(drMyComponent["CodeDate"].ToString());
                    strCommand.Append("', Approved = '");
                    strCommand.Append(drMyComponent["Approved"].ToString());
                    strCommand.Append("', Version = '");
                    strCommand.Append(drMyComponent["Version"].ToString());
                    // IsDelete is reset to '0' on the project's set-of-codes row.
                    strCommand.Append("', IsDelete = '0");
                    strCommand.Append("', ControlType = '");
                    strCommand.Append(drMyComponent["ControlType"].ToString());
                    strCommand.Append("' WHERE SetOfCodesId = '");
                    strCommand.Append(EscapeSpecialCharacters(strPrjSetOfCodesId));
                    strCommand.Append("'; ");
                }
                // Empties the caller's project tables 0 to 4 once all reads from them are
                // finished; the catch block clears them the same way.
                dtProject[0].Clear(); // Cleaning the DataTable set to load the data in the server memory.
                dtProject[0].AcceptChanges();
                dtProject[1].Clear(); // Cleaning the DataTable set to load the data in the server memory.
                dtProject[1].AcceptChanges();
                dtProject[2].Clear(); // Cleaning the DataTable set to load the data in the server memory.
                dtProject[2].AcceptChanges();
                dtProject[3].Clear(); // Cleaning the DataTable set to load the data in the server memory.
                dtProject[3].AcceptChanges();
                dtProject[4].Clear(); // Cleaning the DataTable set to load the data in the server memory.
                dtProject[4].AcceptChanges();
                //If the string is not yet appended with the commands for project database structure update, then return
                if (strCommand.Length > 0)
                {
                    // Each Insert(0) puts its text at the front, so the four calls appear in
                    // reverse. The batch reads: ATTACH DATABASE "path" AS MCF; BEGIN TRANSACTION;
                    // statements; COMMIT; DETACH DATABASE MCF;.
                    strCommand.Insert(0, "BEGIN TRANSACTION; ");
                    strCommand.Insert(0, "\" AS MCF; ");
                    // The path sits inside a double-quoted literal, so each double quote in it is
                    // doubled.
                    strCommand.Insert(0, strProjectNamePath.Replace("\"", "\"\""));
                    strCommand.Insert(0, "ATTACH DATABASE \"");
                    strCommand.Append("COMMIT; DETACH DATABASE MCF; ");
                    strCmdText = strCommand.ToString();
                    oOLEDbCommand = new SQLiteCommand(ref strCmdText);
                    // The whole batch runs in one call, and the returned value, narrowed to short,
                    // becomes the method's result.
                    shResult = (short)oOLEDbCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // On failure the caller's project tables are emptied just as on success.
                dtProject[0].Clear(); // Cleaning the DataTable set to load the data in the server memory.
                dtProject[0].AcceptChanges();
                dtProject[1].Clear(); // Cleaning the DataTable set to load the data in the server memory.
                dtProject[1].AcceptChanges();
                dtProject[2].Clear(); // Cleaning the DataTable set to load the data in the server memory.
                dtProject[2].AcceptChanges();
                dtProject[3].Clear(); // Cleaning the DataTable set to load the data in the server memory.
                dtProject[3].AcceptChanges();
                dtProject[4].Clear(); // Cleaning the DataTable set to load the data in the server memory.
                dtProject[4].AcceptChanges();
                // Detaches the project database in case the failure happened after the ATTACH. The
                // result of this call is overwritten with -100 below.
                strCmdText = "DETACH DATABASE MCF; ";
                oOLEDbCommand = new SQLiteCommand(ref strCmdText);
                shResult = (short)oOLEDbCommand.ExecuteNonQuery();
                WriteToEventLog(ex.Message + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                shResult = -100;
            }
            return shResult;
        }


        /// <summary>
        /// Detaches the other (backup) database and releases its in-memory tables.
        /// </summary>
        /// <returns></returns>
        public short CloseOtherDbConnection()
        {
            // -10 means that no server instance exists.
            if (oDbServer == null)
            {
                return -10;
            }
            short shFuncitonRv = 1;
            // If none of the brands, device-type and component tables of the other database is
            // loaded, there is nothing to release and 1 is returned.
            if (oDbServer.oMemoryDb.dtOtherDbBrands == null && oDbServer.oMemoryDb.dtOtherDbDevTypes == null && oDbServer.oMemoryDb.dtOtherDbComponents == null)
            {
                return 1;
            }
            try
            {
                // Drops the BK_DB attachment before its cached tables are released; the value
                // ExecuteNonQuery returns becomes the result.
                string strCmdText = "DETACH DATABASE BK_DB; ";
                var oCommand = new SQLiteCommand(ref strCmdText);
                shFuncitonRv = (short)oCommand.ExecuteNonQuery();
                strCmdText = string.Empty;
                strOpenedOtherDbFilePath = string.Empty;
                // Each table is disposed and set to null, so a later call finds the three checked
                // tables null and returns 1.
                oDbServer.oMemoryDb.dtOtherDbBrands.Dispose();
                oDbServer.oMemoryDb.dtOtherDbBrands = null;
                oDbServer.oMemoryDb.dtOtherDbDevTypes.Dispose();
                oDbServer.oMemoryDb.dtOtherDbDevTypes = null;
                oDbServer.oMemoryDb.dtOtherDbComponents.Dispose();
                oDbServer.oMemoryDb.dtOtherDbComponents = null;
                oDbServer.oMemoryDb.dtOtherDbComponentProperties.Dispose();
                oDbServer.oMemoryDb.dtOtherDbComponentProperties = null;
                oDbServer.oMemoryDb.dtOtherDbFunctions.Dispose();
                oDbServer.oMemoryDb.dtOtherDbFunctions = null;
                oDbServer.oMemoryDb.dtOtherDbCodes.Dispose();
                oDbServer.oMemoryDb.dtOtherDbCodes = null;
                oDbServer.strOtherDbPath = string.Empty;
            }
            catch (Exception)
            {
                // A failure while detaching or disposing returns -100, and any tables not yet
                // reached stay referenced.
                shFuncitonRv = -100;
            }
            finally
            {
                // Clears the opened path on every exit from the try, including failures.
                strOpenedOtherDbFilePath = string.Empty;
            }
            return shFuncitonRv;
        }

        /// <summary>
        /// Escapes single quotes in the provided string for use in SQL text.
        /// </summary>
        /// <param name="strDataItem">The STR data item.</param>
        /// <returns></returns>
        private string EscapeSpecialCharacters(string strDataItem)
        {
            // Doubles each single quote, so "it's" becomes "it''s" and can sit inside a '...' SQL
            // literal or DataTable filter. A null argument throws.
            strDataItem = strDataItem.Replace("'", "''");
            return strDataItem;
        }
        /// <summary>
        /// This function is used to create the singleton EditorDbServer class instance and hold it till the lifetime of the database in-memory session.
        /// </summary>
        /// <returns>
        /// The EditorDbServer singleton class instance.
        /// This instance will contain the connection object.
        /// </returns>
        public static EditorDbServer GetDatabaseObject()
        {
            try
            {
                // Checking if this object was created, otherwise create a new object    
                if (oDbServer == null)
                {                    
                    // The handle is passed to GetDbConnection and then reset here; this method
                    // keeps no reference to it.
                    IntPtr hdbConnection = IntPtr.Zero;
                    
                    // The database is expected beside the entry executable. For <dir>/Service.exe,
                    // the text up to the last directory separator plus ComponentDatabase.db gives
                    // <dir>/ComponentDatabase.db.
                    string strConnection = System.Reflection.Assembly.GetEntryAssembly().Location;
                    int nIndexOfTrimPosition = strConnection.LastIndexOf(Path.DirectorySeparatorChar);
                    strConnection = strConnection.Substring(0, nIndexOfTrimPosition) + Path.DirectorySeparatorChar + "ComponentDatabase.db";
                    // A missing file is logged and oDbServer stays null, so the caller receives
                    // null.
                    if (!File.Exists(strConnection))
                    {
                        WriteToEventLog(DatabaseConstants.strDatabaseMissing, EventLogEntryType.Error);
                        oDbServer = null;
                    }
                    else
                    {
                        oDbServer = new EditorDbServer();
                    }
                    // The in-memory cache is created once per instance, and the connection is
                    // opened before LoadDataBaseInMemory reads the tables.
                    if (oDbServer != null && oDbServer.oMemoryDb == null)
                    {
                        oDbServer.oMemoryDb = new DbInMemory();
                        SQLiteConnection.GetDbConnection(strConnection, ref hdbConnection);
                        hdbConnection = IntPtr.Zero;
                        // A negative load result discards both the cache and the instance, so the
                        // next call starts again from scratch.
                        if (oDbServer.oMemoryDb.LoadDataBaseInMemory() < 0)
                        {
                            oDbServer.oMemoryDb = null;
                            oDbServer = null;
                            WriteToEventLog("\n\n MMDB Load Failure", EventLogEntryType.Error);
                        }
                    }
                    if (oDbServer != null)
                    {
                        // This critial operations occurs when a shared lock for the database is requested
                        // This happens when a database is to be accessed.
                        if (oDbServer.evCriticalOpInPrg == null)
                        {
                            // Created in the signalled state, so the first wait returns at once;
                            // the event resets itself after each successful wait.
                            oDbServer.evCriticalOpInPrg = new AutoResetEvent(true);
                        }
                        // A version mismatch is only logged as a warning, and the instance is
                        // still returned. The format 0.0# shows 3 as "3.0" and 3.25 as "3.25".
                        if (oDbServer.FactorydbVersion != DESIGNED_FOR_DATABASE_VERSION)
                        {
                            WriteToEventLog(
                                "Database schema version ("
                                + string.Format("{0:0.0#}", oDbServer.FactorydbVersion)
                                + ") does not match the version for which "
                                + strApplicationName
                                + " was compiled for ("
                                + string.Format("{0:0.0#}", DESIGNED_FOR_DATABASE_VERSION)
                                + ").",
                                EventLogEntryType.Warning);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and the singleton is discarded, so this call returns
                // null.
                WriteToEventLog(ex.Message + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                if (oDbServer != null)
                {
                    oDbServer.oMemoryDb = null;
                }
                oDbServer = null;
            }
            // Later calls return the existing instance without reloading anything.
            return oDbServer;
        }

        /// <summary>
        /// Purges the records marked as deleted from the database and releases all in-memory tables when the service closes.
        /// Returns 2 without cleaning up when an editor application is still running.
        /// </summary>
        public short CleanUpOnServiceClose()
        {
            // Component databases are being operated in this session, so skip the cleanup,
            // otherwise the file may not be cleaned on service closure
            Process[] PEProcess = Process.GetProcessesByName("ProntoEdit Professional");
            // If either editor process is running, the method returns 2 and leaves the database
            // file and the cache untouched.
            Process[] KEProcess = Process.GetProcessesByName("ProntoEdit Professional 9400 1.1");
            if (PEProcess.Length > 0 || KEProcess.Length > 0)
            {
                return 2;
            }
            // Clearing all records marked as deleted from the database before exiting the application
            string strCmdText = "BEGIN TRANSACTION; " +
                                  "DELETE FROM M_CODELINK WHERE SETOFCODESID IN " +
                                  "(SELECT SETOFCODESID FROM M_SETOFCODES WHERE ISDELETE = '2'); " +
                                  "DELETE FROM M_SETOFCODES WHERE ISDELETE = '2'; " +
                                  "DELETE FROM M_CODES WHERE CODEID NOT IN (SELECT DISTINCT CODEID FROM M_CODELINK); " +
                                  "COMMIT; ";
            // Order inside the batch matters. Code links of sets flagged ISDELETE '2' go first,
            // then those sets, and only then codes no longer referenced by any link, which now
            // include the codes freed by the first statement.
            SQLiteCommand oDBCommand = new SQLiteCommand(ref strCmdText);
            // The value ExecuteNonQuery returns for the purge batch becomes the method's result.
            short shResult = (short)oDBCommand.ExecuteNonQuery();
            oDBCommand = null;
            // Every cached table and the dataset are disposed and set to null, followed by the
            // singleton itself, so the next GetDatabaseObject call builds a new instance and
            // reloads the cache.
            oDbServer.oMemoryDb.dtMyDbBrands.Dispose();
            oDbServer.oMemoryDb.dtMyDbBrands = null;
            oDbServer.oMemoryDb.dtMyDbDevTypes.Dispose();
            oDbServer.oMemoryDb.dtMyDbDevTypes = null;
            oDbServer.oMemoryDb.dtMyDbComponents.Dispose();
            oDbServer.oMemoryDb.dtMyDbComponents = null;
            oDbServer.oMemoryDb.dtMyDbComponentProperties.Dispose();
            oDbServer.oMemoryDb.dtMyDbComponentProperties = null;
            oDbServer.oMemoryDb.dtMyDbFunctions.Dispose();
            oDbServer.oMemoryDb.dtMyDbFunctions = null;
            oDbServer.oMemoryDb.dtMyDbCodes.Dispose();
            oDbServer.oMemoryDb.dtMyDbCodes = null;
            oDbServer.oMemoryDb.dtAkaCodeNames.Dispose();
            oDbServer.oMemoryDb.dtAkaCodeNames = null;
            oDbServer.oMemoryDb.dtFactoryDbBrands.Dispose();
            oDbServer.oMemoryDb.dtFactoryDbBrands = null;
            oDbServer.oMemoryDb.dtFactoryDbDevTypes.Dispose();
            oDbServer.oMemoryDb.dtFactoryDbDevTypes = null;
            oDbServer.oMemoryDb.dtFactoryDbComponents.Dispose();
            oDbServer.oMemoryDb.dtFactoryDbComponents = null;
            oDbServer.oMemoryDb.dtFactoryDbComponentsProperties.Dispose();
            oDbServer.oMemoryDb.dtFactoryDbComponentsProperties = null;
            oDbServer.oMemoryDb.dtFactoryDbFunctions.Dispose();
            oDbServer.oMemoryDb.dtFactoryDbFunctions = null;
            oDbServer.oMemoryDb.dtFactoryDbCodes.Dispose();
            oDbServer.oMemoryDb.dtFactoryDbCodes = null;
            oDbServer.oMemoryDb.dsDbInMemory.Dispose();
            oDbServer.oMemoryDb.dsDbInMemory = null;
            oDbServer.oMemoryDb = null;
            oDbServer = null;
            return shResult;
        }
    }
}
