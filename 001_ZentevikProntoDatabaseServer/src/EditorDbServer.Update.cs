/*
 * Saves edits from the editor's function, component-property and component-function grids into the
 * My_DB SQLite store, and keeps the in-memory caches in oDbServer.oMemoryDb in step with what is
 * written. Each method first compares incoming rows with the cached rows and writes changed values
 * into the cache. It records per-column "Dirty" markers in the columns' ExtendedProperties ("1"
 * changed, "0" unchanged, "-1" left out), then passes the table to SQLiteAdapter.UpdateRows. The
 * code and function updates are each serialised by their own monitor with a 3-second timeout, and
 * property updates by the evCriticalOpInPrg event. Any exception is logged, turned into
 * Update_DBCReadError and followed by RecycleDbServer.
 */
using System;
using System.Collections;
using System.Data;
using Zentevik.Pronto.SQLiteClient;
using System.Text;
using System.Diagnostics;
using System.Threading;

namespace Zentevik.Pronto.DatabaseServer
{
    public partial class EditorDbServer: MarshalByRefObject
    {
        /// <summary>
        /// This method will update all the functions that are influenced by a change in the list of Codes 
        /// </summary>
        public short UpdateCodesForFunctions(DatabaseConstants.DatabaseType eDBType, ref DataTable dtFunctions)
        {
            // Without a loaded database server nothing can be read or cached, so the call fails at
            // once with Update_DBServerNotLoaded.
            if (oDbServer == null) return (short)OperationStatus.Update_DBServerNotLoaded;
            // Only My_DB is handled; any other database type falls through to the final return of
            // 0 without touching data.
            if (eDBType == DatabaseConstants.DatabaseType.My_DB)
            {
                // Waits at most 3000 ms for the codes update lock; on timeout the method returns
                // Update_ThreadsBlockedTimeOut before any table is changed, and the lock is never
                // held.
                bool objectLocked = Monitor.TryEnter(this.oSynchMyDbCodes_U, 3000);
                if (!objectLocked)
                {
                    return (int)OperationStatus.Update_ThreadsBlockedTimeOut;
                }
                SQLiteAdapter SQLMyDBAdapter = new SQLiteAdapter();
                StringBuilder whereCondition = new StringBuilder(64);
                StringBuilder addCodesCondition = new StringBuilder(64);
                short swRC = (short)OperationStatus.Success;
                DataTable dtNewAdditions = null;
                DataTable dtExistingFunctionCodes = null;
                Hashtable functNameHashTable = new Hashtable();
                try
                {
                    // The table is renamed before dtNewAdditions is cloned from it, so both tables
                    // carry the V_M_Codes name when they reach UpdateRows and InsertRows.
                    dtFunctions.TableName = SQLiteDbConstants.DatabaseView.V_M_Codes.ToString();
                    // Builds one OR-chain over every incoming CodeId, e.g. rows "5" and "9" give
                    // "CodeId = '5' OR CodeId = '9' OR ". The same text later reloads the codes
                    // cache, so it must cover every row, including rows that are moved out below.
                    for (int i = 0; i < dtFunctions.Rows.Count; i++)
                    {
                        whereCondition.Append("CodeId = '");
                        whereCondition.Append(oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[i]["CodeId"].ToString()));
                        whereCondition.Append("' OR ");
                    }
                    // Drops the trailing "OR " and leaves one space before the GROUP BY. With no
                    // incoming rows the length is 0, Remove throws, and the catch reports
                    // Update_DBCReadError.
                    whereCondition.Remove(whereCondition.Length - 3, 3);
                    // Finds which of the incoming codes are referenced by more than one row of
                    // M_CODELINK, i.e. codes shared by several functions.
                    string selectStatement = "SELECT CodeId FROM M_CODELINK WHERE " + whereCondition.ToString() + " GROUP BY CodeId HAVING COUNT(CodeId) > 1 ";
                    // A schema copy of the codes cache, with its key removed, receives the shared
                    // CodeIds.
                    dtExistingFunctionCodes = oDbServer.oMemoryDb.dtMyDbCodes.Clone();
                    dtExistingFunctionCodes.PrimaryKey = null;
                    SQLiteCommand sqlCommandObj = new SQLiteCommand(ref selectStatement);
                    sqlCommandObj.ExecuteReader(ref dtExistingFunctionCodes);

                    // Schema-only copy of the incoming table; it collects every row that must be
                    // inserted as a new code instead of updated.
                    dtNewAdditions = dtFunctions.Clone();
                    // Check and update function rows for new code
                    DataRow[] tempRows = dtFunctions.Select("CodeId LIKE '-%'");
                    // Rows whose CodeId text starts with a minus sign are treated as new codes.
                    // Each is moved from dtFunctions into dtNewAdditions and adds one bracketed
                    // Source/IRCode/SerialCode/EthernetCode/IsRCSCode/SerialCodeType term to
                    // addCodesCondition.
                    for (int i = 0; i < tempRows.Length; i++)
                    {
                        // The id is replaced with the text "NULL" before the copy is imported, so
                        // the inserted row carries "NULL" and not the temporary negative id.
                        tempRows[i]["CodeId"] = "NULL";
                        dtNewAdditions.ImportRow(tempRows[i]);
                        dtNewAdditions.AcceptChanges();
                        addCodesCondition.Append("(Source = '");
                        addCodesCondition.Append(oDbServer.EscapeSpecialCharacters(tempRows[i]["Source"].ToString()));
                        addCodesCondition.Append("' AND IRCode = '");
                        addCodesCondition.Append(tempRows[i]["IRCode"].ToString());
                        addCodesCondition.Append("' AND SerialCode = '");
                        addCodesCondition.Append(oDbServer.EscapeSpecialCharacters(tempRows[i]["SerialCode"].ToString()));
                        addCodesCondition.Append("' AND EthernetCode = '");
                        addCodesCondition.Append(oDbServer.EscapeSpecialCharacters(tempRows[i]["EthernetCode"].ToString()));
                        addCodesCondition.Append("' AND IsRCSCode = '");
                        addCodesCondition.Append(tempRows[i]["IsRCSCode"].ToString());
                        addCodesCondition.Append("' AND SerialCodeType = '");
                        addCodesCondition.Append(tempRows[i]["SerialCodeType"].ToString());
                        addCodesCondition.Append("') OR ");
                        // The row is read and copied before it is deleted. After Delete and
                        // AcceptChanges it is detached from dtFunctions and can no longer be read,
                        // so this order must be kept.
                        tempRows[i].Delete();
                        dtFunctions.AcceptChanges();
                    }
                    // Every incoming row that points at a code shared by more than one link is
                    // moved out the same way. It is inserted as a fresh code, and the shared
                    // stored code row is left out of the update.
                    for (int i = 0; i < dtExistingFunctionCodes.Rows.Count; i++)
                    {
                        tempRows = dtFunctions.Select("CodeId = '" + dtExistingFunctionCodes.Rows[i]["CodeId"].ToString() + "'");
                        for (int j = 0; j < tempRows.Length; j++)
                        {
                            tempRows[j]["CodeId"] = "NULL";
                            dtNewAdditions.ImportRow(tempRows[j]);
                            dtNewAdditions.AcceptChanges();
                            addCodesCondition.Append("(Source = '");
                            addCodesCondition.Append(oDbServer.EscapeSpecialCharacters(tempRows[j]["Source"].ToString()));
                            addCodesCondition.Append("' AND IRCode = '");
                            addCodesCondition.Append(tempRows[j]["IRCode"].ToString());
                            addCodesCondition.Append("' AND SerialCode = '");
                            addCodesCondition.Append(oDbServer.EscapeSpecialCharacters(tempRows[j]["SerialCode"].ToString()));
                            addCodesCondition.Append("' AND EthernetCode = '");
                            addCodesCondition.Append(oDbServer.EscapeSpecialCharacters(tempRows[j]["EthernetCode"].ToString()));
                            addCodesCondition.Append("' AND IsRCSCode = '");
                            addCodesCondition.Append(tempRows[j]["IsRCSCode"].ToString());
                            addCodesCondition.Append("' AND SerialCodeType = '");
                            addCodesCondition.Append(tempRows[j]["SerialCodeType"].ToString());
                            addCodesCondition.Append("') OR ");
                            tempRows[j].Delete();
                            dtFunctions.AcceptChanges();
                        }
                    }
                    tempRows = null;
                    tempRows = dtFunctions.Select("CodeId NOT LIKE '-%'");
                    if (tempRows != null && tempRows.Length > 0 && functNameHashTable.Count > 0)
                    {
                        for (int i = 0; i < tempRows.Length; i++)
                        {
                            if (functNameHashTable.ContainsKey(tempRows[i]["CodeId"].ToString()))
                            {
                                string functName = functNameHashTable[tempRows[i]["CodeId"].ToString()].ToString();
                                if (!functName.Equals(tempRows[i]["IrCode"].ToString(), StringComparison.CurrentCultureIgnoreCase))
                                {
                                    tempRows[i]["CodeId"] = "NULL";
                                    dtNewAdditions.ImportRow(tempRows[i]);
                                    dtNewAdditions.AcceptChanges();
                                    addCodesCondition.Append("(Source = '");
                                    addCodesCondition.Append(oDbServer.EscapeSpecialCharacters(tempRows[i]["Source"].ToString()));
                                    addCodesCondition.Append("' AND IRCode = '");
                                    addCodesCondition.Append(tempRows[i]["IRCode"].ToString());
                                    addCodesCondition.Append("' AND SerialCode = '");
                                    addCodesCondition.Append(oDbServer.EscapeSpecialCharacters(tempRows[i]["SerialCode"].ToString()));
                                    addCodesCondition.Append("' AND EthernetCode = '");
                                    addCodesCondition.Append(oDbServer.EscapeSpecialCharacters(tempRows[i]["EthernetCode"].ToString()));
                                    addCodesCondition.Append("' AND IsRCSCode = '");
                                    addCodesCondition.Append(tempRows[i]["IsRCSCode"].ToString());
                                    addCodesCondition.Append("' AND SerialCodeType = '");
                                    addCodesCondition.Append(tempRows[i]["SerialCodeType"].ToString());
                                    addCodesCondition.Append("') OR ");
                                    tempRows[i].Delete();
                                    dtFunctions.AcceptChanges();
                                }
                            }
                            else
                            {
                                functNameHashTable.Add(dtFunctions.Rows[i]["CodeId"].ToString(), dtFunctions.Rows[i]["IrCode"].ToString());
                            }

                        }
                    }
                    functNameHashTable.Clear();
                    functNameHashTable = null;

                    // Strips the final ") OR " tail down to ")". From here on the condition is
                    // only tested for being non-empty, which is the signal that dtNewAdditions has
                    // rows to insert.
                    if (addCodesCondition.Length > 4)
                        addCodesCondition.Remove(addCodesCondition.Length - 4, 4);
                    // update codes
                    oDbServer.oMemoryDb.dtMyDbCodes.Clear();
                    oDbServer.oMemoryDb.dtMyDbFunctions.AcceptChanges();
                    SQLMyDBAdapter.Fill(whereCondition.ToString(), ref oDbServer.oMemoryDb.dtMyDbCodes);
                    // Only rows still in dtFunctions are compared. Rows moved to dtNewAdditions
                    // were removed and are not updated here.
                    for (int i = 0; i < dtFunctions.Rows.Count; i++)
                    {
                        DataRow dr = oDbServer.oMemoryDb.dtMyDbCodes.Rows.Find(dtFunctions.Rows[i]["CodeId"].ToString());
                        if (dr != null)
                        {
                            int liDBIndex = 0;
                            int liDST = 0;
                            // dtFunctions columns map onto cache columns by position, skipping any
                            // column marked "-1". Example: incoming columns A, B(-1), C compare A
                            // with dr[0] and C with dr[1]. A column with no marker reads as ""
                            // through Convert.ToString and is included.
                            for (; liDBIndex < dtFunctions.Columns.Count; liDBIndex++)
                            {
                                if (Convert.ToString(dtFunctions.Columns[liDBIndex].ExtendedProperties["Dirty"]) != "-1")
                                {
                                    // Values are compared as strings. A difference marks the whole
                                    // column "1" for the update and writes the new text into the
                                    // cached row.
                                    if (dr[liDST].ToString() != dtFunctions.Rows[i][liDBIndex].ToString())
                                    {
                                        if (!dtFunctions.Columns[liDBIndex].ExtendedProperties.Contains("Dirty"))
                                        {
                                            dtFunctions.Columns[liDBIndex].ExtendedProperties.Add("Dirty", "1");
                                        }
                                        else
                                        {
                                            dtFunctions.Columns[liDBIndex].ExtendedProperties["Dirty"] = "1";
                                        }
                                        dr[liDST] = dtFunctions.Rows[i][liDBIndex].ToString();
                                    }
                                    else if (!dtFunctions.Columns[liDBIndex].ExtendedProperties.Contains("Dirty"))
                                    {
                                        dtFunctions.Columns[liDBIndex].ExtendedProperties.Add("Dirty", "0");
                                    }
                                    else if ((dtFunctions.Columns[liDBIndex].ExtendedProperties["Dirty"].ToString() != "-1") && (dtFunctions.Columns[liDBIndex].ExtendedProperties["Dirty"].ToString() != "1"))
                                    {
                                        dtFunctions.Columns[liDBIndex].ExtendedProperties["Dirty"] = "0";
                                    }
                                    // The destination index advances only for included columns;
                                    // this keeps the positional mapping aligned when "-1" columns
                                    // are skipped.
                                    liDST++;
                                }
                            }
                            // The cached row is accepted immediately, so a later RejectChanges
                            // cannot restore its previous values.
                            dr.AcceptChanges();
                        }
                    }
                    // The key column is always marked unchanged, so it is never reported as an
                    // edited value even if the string comparison differed.
                    if (dtFunctions.Columns["CodeId"].ExtendedProperties.Contains("Dirty"))
                    {
                        dtFunctions.Columns["CodeId"].ExtendedProperties["Dirty"] = "0";
                    }
                    else
                    {
                        dtFunctions.Columns["CodeId"].ExtendedProperties.Add("Dirty", "0");
                    }
                    // UpdateRows is skipped when every incoming row was moved to dtNewAdditions.
                    // swRC then keeps Success.
                    if (dtFunctions.Rows.Count > 0)
                        swRC = (short)SQLMyDBAdapter.UpdateRows(ref dtFunctions);

                    // A negative status from the adapter counts as failure throughout; the cache
                    // changes are accepted only on a non-negative result.
                    if (swRC >= 0)
                    {
                        oDbServer.oMemoryDb.dtMyDbCodes.AcceptChanges();
                    }
                    // New and split-off codes are inserted only when the update succeeded and at
                    // least one row was collected.
                    if (swRC >= 0 && addCodesCondition.Length > 0)
                        swRC = (short)SQLMyDBAdapter.InsertRows(ref dtNewAdditions);
                    // After a successful insert the codes cache is emptied, and the inserted rows,
                    // still carrying CodeId "NULL", are merged back into the caller's table passed
                    // by ref.
                    if (swRC >= 0 && addCodesCondition.Length > 0)
                    {
                        oDbServer.oMemoryDb.dtMyDbCodes.Clear();
                        dtFunctions.Merge(dtNewAdditions);
                        dtFunctions.AcceptChanges();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including the empty-input case, is logged to the event log,
                    // reported as Update_DBCReadError and followed by a recycle of the database
                    // server.
                    swRC = (short)OperationStatus.Update_DBCReadError;
                    WriteToEventLog(ex.Message + System.Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                    oDbServer.RecycleDbServer();
                }
                finally
                {
                    // The helper tables are disposed on every path. dtFunctions is owned by the
                    // caller and is left alone.
                    if (dtExistingFunctionCodes != null)
                    {
                        dtExistingFunctionCodes.Dispose();
                        dtExistingFunctionCodes = null;
                    }
                    if (dtNewAdditions != null)
                    {
                        dtNewAdditions.Dispose();
                        dtNewAdditions = null;
                    }

                    // Releases the lock taken by TryEnter; this runs only when the lock was
                    // obtained, because the timeout path returns earlier.
                    Monitor.Exit(oSynchMyDbCodes_U);
                }
                return swRC;
            }
            return 0;
        }
        /// <summary>
        /// This method will update the component properties of the selected component, if there are any changes. 
        /// </summary>
        public short UpdateComponentProperties(DatabaseConstants.DatabaseType eDBType, ref DataTable dtProperties)
        {
            // Same guard as the other update methods: no server gives Update_DBServerNotLoaded,
            // and a non-My_DB type returns Success unchanged.
            if (oDbServer == null) return (short)OperationStatus.Update_DBServerNotLoaded;
            if (eDBType == DatabaseConstants.DatabaseType.My_DB)
            {
                // Waits until the event is signalled, then resets it, so other callers waiting on
                // it block until the finally block sets it again.
                if (oDbServer.evCriticalOpInPrg != null)
                {
                    oDbServer.evCriticalOpInPrg.WaitOne();
                    oDbServer.evCriticalOpInPrg.Reset();
                }
                SQLiteAdapter sqlMyDB = new SQLiteAdapter();
                StringBuilder whereCondition = new StringBuilder(64);
                // Empty copies of the brand and device-type schemas are reused, one row at a time,
                // to insert names that are not yet stored.
                DataTable dtBrands = oDbServer.oMemoryDb.dtMyDbBrands.Clone();
                DataTable dtDevTypes = oDbServer.oMemoryDb.dtMyDbDevTypes.Clone();
                DataRow[] DataRows = null;
                DataRow drObj = null;
                DataRow drMyDbComponentsRow = null;
                short swRC = (short)OperationStatus.Success;
                try
                {
                    // On input, the BrandId and TypeId cells hold names, not ids. Each row
                    // resolves them to ids, updates the cached component row, checks for a
                    // duplicate model, and copies changed columns into the caches.
                    for (int i = 0; i < dtProperties.Rows.Count; i++)
                    {

                        // Clear dtBrands & dtDevTypes
                        dtBrands.Clear();
                        dtDevTypes.Clear();

                        string strSetOfCodesId = dtProperties.Rows[i]["SetOfCodesId"].ToString();
                        // The cached component row must exist. If Find returns null, the next line
                        // throws and the whole call ends in the catch with Update_DBCReadError.
                        drMyDbComponentsRow = oDbServer.oMemoryDb.dtMyDbComponents.Rows.Find(strSetOfCodesId);
                        drMyDbComponentsRow["BrandName"] = dtProperties.Rows[i]["BrandId"].ToString();
                        // Brand names are matched exactly in the cache. When one matches, its id
                        // replaces the name in both the incoming row and the cached component row.
                        DataRows = oDbServer.oMemoryDb.dtMyDbBrands.Select("BrandName = '" + oDbServer.EscapeSpecialCharacters(dtProperties.Rows[i]["BrandId"].ToString()) + "'");
                        if (DataRows != null && DataRows.Length > 0)
                        {
                            dtProperties.Rows[i]["BrandId"] = DataRows[0]["BrandId"].ToString();
                            dtProperties.AcceptChanges();
                            drMyDbComponentsRow["BrandId"] = dtProperties.Rows[i]["BrandId"].ToString();
                            drMyDbComponentsRow.AcceptChanges();
                        }
                        else
                        {
                            // An unknown brand is inserted with BrandId "NULL", then reloaded by
                            // name into the brand cache so the stored id can be read back.
                            drObj = dtBrands.NewRow();
                            drObj["BrandId"] = "NULL";
                            drObj["BrandName"] = dtProperties.Rows[i]["BrandId"].ToString();
                            dtBrands.Rows.Add(drObj);
                            sqlMyDB.InsertRows(ref dtBrands);
                            drObj = null;

                            sqlMyDB.Fill("BrandName = '" + oDbServer.EscapeSpecialCharacters(dtProperties.Rows[i]["BrandId"].ToString()) + "'", ref oDbServer.oMemoryDb.dtMyDbBrands);
                            oDbServer.oMemoryDb.dtMyDbBrands.AcceptChanges();
                            // The id is taken from the last row of the brand cache, which relies
                            // on Fill appending the newly loaded brand at the end.
                            drObj = oDbServer.oMemoryDb.dtMyDbBrands.Rows[oDbServer.oMemoryDb.dtMyDbBrands.Rows.Count - 1];
                            dtProperties.Rows[i]["BrandId"] = drObj["BrandId"].ToString();
                            dtProperties.AcceptChanges();
                            drMyDbComponentsRow["BrandId"] = dtProperties.Rows[i]["BrandId"].ToString();
                            drMyDbComponentsRow.AcceptChanges();
                        }
                        DataRows = null;
                        // Device types follow the same path as brands: match by TypeName in the
                        // cache, or insert with TypeId "NULL", reload by name and take the last
                        // row's id.
                        DataRows = oDbServer.oMemoryDb.dtMyDbDevTypes.Select("TypeName = '" + oDbServer.EscapeSpecialCharacters(dtProperties.Rows[i]["TypeId"].ToString()) + "'");
                        drMyDbComponentsRow["TypeName"] = dtProperties.Rows[i]["TypeId"].ToString();
                        if (DataRows != null && DataRows.Length > 0)
                        {
                            dtProperties.Rows[i]["TypeId"] = DataRows[0]["TypeId"].ToString();
                            dtProperties.AcceptChanges();
                            drMyDbComponentsRow["TypeId"] = dtProperties.Rows[i]["TypeId"].ToString();
                            drMyDbComponentsRow.AcceptChanges();
                        }
                        else
                        {
                            drObj = dtDevTypes.NewRow();
                            drObj["TypeId"] = "NULL";
                            drObj["TypeName"] = dtProperties.Rows[i]["TypeId"].ToString();
                            dtDevTypes.Rows.Add(drObj);
                            sqlMyDB.InsertRows(ref dtDevTypes);
                            drObj = null;
                            sqlMyDB.Fill("TypeName = '" + oDbServer.EscapeSpecialCharacters(dtProperties.Rows[i]["TypeId"].ToString()) + "'", ref oDbServer.oMemoryDb.dtMyDbDevTypes);
                            oDbServer.oMemoryDb.dtMyDbDevTypes.AcceptChanges();
                            drObj = oDbServer.oMemoryDb.dtMyDbDevTypes.Rows[oDbServer.oMemoryDb.dtMyDbDevTypes.Rows.Count - 1];
                            dtProperties.Rows[i]["TypeId"] = drObj["TypeId"].ToString();
                            dtProperties.AcceptChanges();
                            drMyDbComponentsRow["TypeId"] = dtProperties.Rows[i]["TypeId"].ToString();
                            drMyDbComponentsRow.AcceptChanges();
                        }

                        // The property row is looked up in the cache first and loaded from the
                        // database by SetOfCodesId only when it is missing.
                        drObj = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Find(strSetOfCodesId);
                        if (drObj == null)
                        {
                            sqlMyDB.Fill("SetOfCodesId = '" + oDbServer.EscapeSpecialCharacters(strSetOfCodesId) + "'", ref oDbServer.oMemoryDb.dtMyDbComponentProperties);
                            oDbServer.oMemoryDb.dtMyDbComponentProperties.AcceptChanges();
                            drObj = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Find(strSetOfCodesId);
                        }
                        // duplicate set of code check
                        whereCondition.Remove(0, whereCondition.Length);
                        // A duplicate is another set of codes with the same resolved BrandId,
                        // TypeId, ModelName and ControlType. The current SetOfCodesId is excluded
                        // so a row never matches itself.
                        whereCondition.Append("BrandId = '");
                        whereCondition.Append(dtProperties.Rows[i]["BrandId"].ToString());
                        whereCondition.Append("' AND TypeId = '");
                        whereCondition.Append(dtProperties.Rows[i]["TypeId"].ToString());
                        whereCondition.Append("' AND ModelName = '");
                        whereCondition.Append(oDbServer.EscapeSpecialCharacters(dtProperties.Rows[i]["ModelName"].ToString()));
                        whereCondition.Append("' AND ControlType = '");
                        whereCondition.Append(dtProperties.Rows[i]["ControlType"].ToString());
                        whereCondition.Append("' AND SetOfCodesId <> '");
                        whereCondition.Append(strSetOfCodesId);
                        whereCondition.Append("'");

                        DataRows = null;
                        // The property cache is searched first; the component cache is consulted
                        // only when the property cache has no match.
                        DataRows = oDbServer.oMemoryDb.dtMyDbComponentProperties.Select(whereCondition.ToString());
                        if (DataRows == null || DataRows.Length <= 0)
                        {
                            DataRows = oDbServer.oMemoryDb.dtMyDbComponents.Select(whereCondition.ToString());
                        }
                        if (DataRows != null && DataRows.Length > 0)
                        {
                            // A duplicate ModelName is kept unique by appending a space and the
                            // current time down to fractions of a second. Names over 200
                            // characters are cut to their first 200 before the suffix is added.
                            if (dtProperties.Rows[i]["ModelName"].ToString().Length > 200)
                            {
                                dtProperties.Rows[i]["ModelName"] = oDbServer.EscapeSpecialCharacters(dtProperties.Rows[i]["ModelName"].ToString().Substring(0, 200)) + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt");
                            }
                            else
                            {
                                dtProperties.Rows[i]["ModelName"] = oDbServer.EscapeSpecialCharacters(dtProperties.Rows[i]["ModelName"].ToString()) + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt");
                            }
                            dtProperties.AcceptChanges();
                        }

                        // The editor's component rows (V_M_SetOfCodes) and its property rows
                        // (M_SetOfCodes, from GetComponentProperties) both hold the component
                        // columns first, in table order. A component row from the grid fills only the
                        // grid's columns, so its blank cells keep the stored values.
                        if (dtProperties.TableName == SQLiteDbConstants.DatabaseView.V_M_SetOfCodes.ToString() || dtProperties.TableName == SQLiteDbConstants.DatabaseView.M_SetOfCodes.ToString())
                        {
                            // Column 0 is skipped and the rest are compared by position against
                            // the cached property row, so dtProperties must share that column
                            // order up to the cache's column count.
                            for (int j = 1; j < oDbServer.oMemoryDb.dtMyDbComponentProperties.Columns.Count; j++)
                            {
                                // A changed value is copied when the incoming cell is non-empty.
                                // For M_SetOfCodes, an empty incoming cell also overwrites the
                                // stored value, so a cleared field is saved.
                                if (drObj[j].ToString() != dtProperties.Rows[i][j].ToString() && (dtProperties.Rows[i][j].ToString().Length > 0 || dtProperties.TableName == SQLiteDbConstants.DatabaseView.M_SetOfCodes.ToString()))
                                {
                                    if (dtProperties.Columns[j].ExtendedProperties.Contains("Dirty"))
                                    {
                                        dtProperties.Columns[j].ExtendedProperties["Dirty"] = "1";
                                    }
                                    else
                                    {
                                        dtProperties.Columns[j].ExtendedProperties.Add("Dirty", "1");
                                    }
                                    drObj[j] = dtProperties.Rows[i][j].ToString();
                                }
                            }
                            drObj.AcceptChanges();
                            drObj = null;
                        }
                        else if (dtProperties.TableName == SQLiteDbConstants.DatabaseView.V_M_Components.ToString())
                        {
                            // For component-grid rows, changes go into the cached component row
                            // and into the property row's column of the same name. BrandName and
                            // TypeName are excluded here because they hold names, not ids.
                            for (int j = 1; j < oDbServer.oMemoryDb.dtMyDbComponents.Columns.Count; j++)
                            {
                                if (drMyDbComponentsRow[j].ToString() != dtProperties.Rows[i][j].ToString() && 
                                    !dtProperties.Columns[j].ColumnName.Equals("BrandName",StringComparison.CurrentCultureIgnoreCase)
                                    && !dtProperties.Columns[j].ColumnName.Equals("TypeName",StringComparison.CurrentCultureIgnoreCase))
                                {
                                    if (dtProperties.Columns[j].ExtendedProperties.Contains("Dirty"))
                                    {
                                        dtProperties.Columns[j].ExtendedProperties["Dirty"] = "1";
                                    }
                                    else
                                    {
                                        dtProperties.Columns[j].ExtendedProperties.Add("Dirty", "1");
                                    }
                                    drMyDbComponentsRow[j] = dtProperties.Rows[i][j].ToString();
                                    // The property column is addressed by the component column's
                                    // name, so every component column copied here must also exist
                                    // in the property cache.
                                    drObj[drMyDbComponentsRow.Table.Columns[j].ColumnName] = dtProperties.Rows[i][j].ToString();
                                }
                            }
                            // Ensure BrandId and TypeId are also contained in dtMyDbComponentProperties table
                            drObj["BrandId"] = drMyDbComponentsRow["BrandId"].ToString();
                            drObj["TypeId"] = drMyDbComponentsRow["TypeId"].ToString();

                            drMyDbComponentsRow.AcceptChanges();
                            drObj.AcceptChanges();
                        }
                        // These three fields are refreshed in the cached component row for every
                        // input table name, after any ModelName suffix has been added.
                        drMyDbComponentsRow["ModelName"] = dtProperties.Rows[i]["ModelName"].ToString();
                        drMyDbComponentsRow["ControlType"] = dtProperties.Rows[i]["ControlType"].ToString();
                        drMyDbComponentsRow["IsDelete"] = dtProperties.Rows[i]["IsDelete"].ToString();
                        drMyDbComponentsRow.AcceptChanges();
                    }
                    // For the component grid, the name columns are excluded from the write with
                    // "-1", and the resolved BrandId and TypeId are always written with "1".
                    if (dtProperties.TableName.Equals(DatabaseConstants.DatabaseView.V_M_SetOfCodes.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (dtProperties.Columns["BrandName"].ExtendedProperties.Contains("Dirty"))
                        {
                            dtProperties.Columns["BrandName"].ExtendedProperties["Dirty"] = "-1";
                        }
                        else
                        {
                            dtProperties.Columns["BrandName"].ExtendedProperties.Add("Dirty", "-1");
                        }
                        if (dtProperties.Columns["TypeName"].ExtendedProperties.Contains("Dirty"))
                        {
                            dtProperties.Columns["TypeName"].ExtendedProperties["Dirty"] = "-1";
                        }
                        else
                        {
                            dtProperties.Columns["TypeName"].ExtendedProperties.Add("Dirty", "-1");
                        }
                        if (dtProperties.Columns["BrandId"].ExtendedProperties.Contains("Dirty"))
                        {
                            dtProperties.Columns["BrandId"].ExtendedProperties["Dirty"] = "1";
                        }
                        else
                        {
                            dtProperties.Columns["BrandId"].ExtendedProperties.Add("Dirty", "1");
                        }
                        if (dtProperties.Columns["TypeId"].ExtendedProperties.Contains("Dirty"))
                        {
                            dtProperties.Columns["TypeId"].ExtendedProperties["Dirty"] = "1";
                        }
                        else
                        {
                            dtProperties.Columns["TypeId"].ExtendedProperties.Add("Dirty", "1");
                        }
                    }
                    // Whatever name the table arrived with, it reaches UpdateRows as
                    // V_M_SetOfCodes, with its key column marked unchanged.
                    dtProperties.TableName = SQLiteDbConstants.DatabaseView.V_M_SetOfCodes.ToString();
                    if (dtProperties.Columns["SetOfCodesId"].ExtendedProperties.Contains("Dirty"))
                    {
                        dtProperties.Columns["SetOfCodesId"].ExtendedProperties["Dirty"] = "0";
                    }
                    else
                    {
                        dtProperties.Columns["SetOfCodesId"].ExtendedProperties.Add("Dirty", "0");
                    }
                    dtProperties.AcceptChanges();
                    // The brand and type helper tables are no longer needed once all names are
                    // resolved, so they are released before the write.
                    if (dtBrands != null)
                    {
                        dtBrands.Dispose();
                        dtBrands = null;
                    }
                    if (dtDevTypes != null)
                    {
                        dtDevTypes.Dispose();
                        dtDevTypes = null;
                    }
                    swRC = (short)sqlMyDB.UpdateRows(ref dtProperties);
                    // On success both caches are accepted; on a negative status RejectChanges is
                    // called on both.
                    if (swRC >= 0)
                    {
                        oDbServer.oMemoryDb.dtMyDbComponentProperties.AcceptChanges();
                        oDbServer.oMemoryDb.dtMyDbComponents.AcceptChanges();
                    }
                    else
                    {
                        oDbServer.oMemoryDb.dtMyDbComponentProperties.RejectChanges();
                        oDbServer.oMemoryDb.dtMyDbComponents.RejectChanges();
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged, reported as Update_DBCReadError and followed by a recycle
                    // of the database server.
                    swRC = (short)OperationStatus.Update_DBCReadError;
                    WriteToEventLog(ex.Message + System.Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                    oDbServer.RecycleDbServer();
                }
                finally
                {
                    // Signals the event again so the next property update or other waiting
                    // operation can proceed.
                    oDbServer.evCriticalOpInPrg.Set();
                }
                return swRC;
            }
            return (int)OperationStatus.Success;
        }
        /// <summary>
        /// This method will update the component functions of the selected set of codes. Each function will be checked of uniqueness. 
        /// </summary>
        public short UpdateComponentFunctions(DatabaseConstants.DatabaseType eDBType, ref DataTable dtFunctions)
        {
            if (oDbServer == null) return (short)OperationStatus.Update_DBServerNotLoaded;
            if (eDBType == DatabaseConstants.DatabaseType.My_DB)
            {
                // Uses a separate lock from the codes update. On a 3000 ms timeout it returns
                // Update_ThreadsBlockedTimeOut before any change.
                bool objectLocked = Monitor.TryEnter(this.oSynchMyDbFunctions_U, 3000);
                if (!objectLocked)
                {
                    return (int)OperationStatus.Update_ThreadsBlockedTimeOut;
                }
                SQLiteAdapter sqlMyDB = new SQLiteAdapter();

                StringBuilder whereCondition = new StringBuilder(64);
                short swRC = (short)OperationStatus.Success;
                try
                {
                    Hashtable functNameHashTable = new Hashtable();
                    // The table is renamed so UpdateRows receives it as the code-link view.
                    dtFunctions.TableName = SQLiteDbConstants.DatabaseView.V_M_CodeLink.ToString();
                    for (int i = 0; i < dtFunctions.Rows.Count; i++)
                    {
                        // The condition builder is reused for each row and holds only the current
                        // row's code lookup.
                        if (whereCondition.Length > 0)
                        {
                            whereCondition.Remove(0, whereCondition.Length);
                        }
                        string strCodeLinkId = dtFunctions.Rows[i]["CodeLinkId"].ToString();
                        // When the link is not cached, the function cache is cleared and reloaded
                        // for a whole set of codes before the second lookup.
                        DataRow dataRow = oDbServer.oMemoryDb.dtMyDbFunctions.Rows.Find(strCodeLinkId);
                        if (dataRow == null)
                        {
                            oDbServer.oMemoryDb.dtMyDbFunctions.Clear();
                            // The reload always uses the first row's SetOfCodesId, so a batch is
                            // expected to hold functions of one set.
                            sqlMyDB.Fill("SetOfCodesId = '" + oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[0]["SetOfCodesId"].ToString()) + "'", ref oDbServer.oMemoryDb.dtMyDbFunctions);
                            dataRow = oDbServer.oMemoryDb.dtMyDbFunctions.Rows.Find(strCodeLinkId);
                        }

                        // The hashtable holds the escaped names already accepted in this batch. A
                        // repeat within the batch gets the timestamp suffix without checking the
                        // cache.
                        if (functNameHashTable.ContainsValue(oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[i]["FunctionName"].ToString())))
                        {
                            if (dtFunctions.Rows[i]["FunctionName"].ToString().Length > 200)
                            {
                                dtFunctions.Rows[i]["FunctionName"] = oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[i]["FunctionName"].ToString().Substring(0, 200)) + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt");
                            }
                            else
                            {
                                dtFunctions.Rows[i]["FunctionName"] = oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[i]["FunctionName"].ToString()) + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt");
                            }
                            dtFunctions.AcceptChanges();
                        }
                        else
                        {
                            // Otherwise the name is checked against cached functions of the same
                            // set with a different CodeLinkId, and a clash gets the same suffix.
                            string selectCondition = "SetOfCodesId='" + dtFunctions.Rows[i]["SetOfCodesId"].ToString() + "' AND FunctionName='" +
                                    oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[i]["FunctionName"].ToString()) + "' AND CodeLinkId<>'" +
                                    dtFunctions.Rows[i]["CodeLinkId"].ToString() + "'";
                            DataRow[] drArray = oDbServer.oMemoryDb.dtMyDbFunctions.Select(selectCondition);
                            if (drArray.Length > 0)
                            {
                                if (dtFunctions.Rows[i]["FunctionName"].ToString().Length > 200)
                                {
                                    dtFunctions.Rows[i]["FunctionName"] = oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[i]["FunctionName"].ToString().Substring(0, 200)) + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt");
                                }
                                else
                                {
                                    dtFunctions.Rows[i]["FunctionName"] = oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[i]["FunctionName"].ToString()) + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt");
                                }
                            }
                            dtFunctions.AcceptChanges();
                        }
                        // Keys are row indexes and values are the final escaped names, so each
                        // later row is checked against every name used before it.
                        functNameHashTable.Add(i, oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[i]["FunctionName"].ToString()));
                        
                        // Columns are compared by position over the cache's column count. A
                        // changed column is marked "1" and written into the cached row; an
                        // unchanged one is set to "0" unless it is already "1" or "-1".
                        for (int j = 0; j < oDbServer.oMemoryDb.dtMyDbFunctions.Columns.Count; j++)
                        {
                            if (dataRow[j].ToString() != dtFunctions.Rows[i][j].ToString())
                            {
                                dtFunctions.Columns[j].ExtendedProperties["Dirty"] = "1";
                                dataRow[j] = dtFunctions.Rows[i][j].ToString();
                            }
                            else if (!dtFunctions.Columns[j].ExtendedProperties.Contains("Dirty"))
                            {
                                dtFunctions.Columns[j].ExtendedProperties.Add("Dirty", "0");
                            }
                            else if ((dtFunctions.Columns[j].ExtendedProperties["Dirty"].ToString() != "-1") &&
                                (dtFunctions.Columns[j].ExtendedProperties["Dirty"].ToString() != "1"))
                            {
                                dtFunctions.Columns[j].ExtendedProperties["Dirty"] = "0";
                            }
                        }
                        dataRow.AcceptChanges();
                        // The link key is always marked unchanged before the write.
                        if (dtFunctions.Columns["CodeLinkId"].ExtendedProperties.Contains("Dirty"))
                        {
                            dtFunctions.Columns["CodeLinkId"].ExtendedProperties["Dirty"] = "0";
                        }
                        else
                        {
                            dtFunctions.Columns["CodeLinkId"].ExtendedProperties.Add("Dirty", "0");
                        }

                        // A CodeId of "NULL" marks a code just inserted by
                        // UpdateCodesForFunctions. Its real id is looked up by the code's content
                        // fields, which requires the Source column and the others to be present.
                        if (dtFunctions.Rows[i]["CodeId"].ToString().Equals("NULL") && dtFunctions.Columns.Contains("Source"))
                        {
                            whereCondition.Append("Source = '");
                            whereCondition.Append(oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[i]["Source"].ToString()));
                            whereCondition.Append("' AND IRCode = '");
                            whereCondition.Append(oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[i]["IRCode"].ToString()));
                            whereCondition.Append("' AND SerialCode = '");
                            whereCondition.Append(oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[i]["SerialCode"].ToString()));
                            whereCondition.Append("' AND EthernetCode = '");
                            whereCondition.Append(oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[i]["EthernetCode"].ToString()));
                            whereCondition.Append("' AND IsRCSCode = '");
                            whereCondition.Append(oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[i]["IsRCSCode"].ToString()));
                            whereCondition.Append("' AND SerialCodeType = '");
                            whereCondition.Append(oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[i]["SerialCodeType"].ToString()));
                            whereCondition.Append("'");
                            // The codes cache is searched first, and the database is read with the
                            // same condition only when nothing is found.
                            DataRow[] drCode = oDbServer.oMemoryDb.dtMyDbCodes.Select(whereCondition.ToString());
                            if (drCode == null || drCode.Length <= 0)
                            {
                                sqlMyDB.Fill(whereCondition.ToString(), ref oDbServer.oMemoryDb.dtMyDbCodes);
                                drCode = oDbServer.oMemoryDb.dtMyDbCodes.Select(whereCondition.ToString());
                            }
                            // The first matching code supplies the id. If none is found even after
                            // the reload, indexing throws and the call ends with
                            // Update_DBCReadError.
                            dtFunctions.Rows[i]["CodeId"] = drCode[0]["CodeId"].ToString();
                            dtFunctions.AcceptChanges();
                            dataRow = oDbServer.oMemoryDb.dtMyDbFunctions.Rows.Find(dtFunctions.Rows[i]["CodeId"].ToString());
                            if (dataRow != null)
                            {
                                dataRow = oDbServer.oMemoryDb.dtMyDbFunctions.Rows.Find(dtFunctions.Rows[i]["CodeId"].ToString());
                                if (dataRow != null)
                                {
                                    dataRow["CodeId"] = drCode[0]["CodeId"].ToString();
                                }
                            }
                        }
                    }
                    functNameHashTable.Clear();
                    // One UpdateRows call writes the whole batch after every row has been resolved
                    // and marked.
                    swRC = (short)sqlMyDB.UpdateRows(ref dtFunctions);
                    // A non-negative status accepts the function cache changes; a negative one
                    // calls RejectChanges on that cache.
                    if (swRC >= 0)
                    {
                        oDbServer.oMemoryDb.dtMyDbFunctions.AcceptChanges();
                    }
                    else
                    {
                        oDbServer.oMemoryDb.dtMyDbFunctions.RejectChanges();
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged, reported as Update_DBCReadError and followed by a
                    // recycle of the database server.
                    WriteToEventLog(ex.Message + System.Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                    swRC = (short)OperationStatus.Update_DBCReadError;
                    oDbServer.RecycleDbServer();
                }
                finally
                {
                    // Releases the functions lock; the timeout path returns before the try block,
                    // so it only runs when the lock was taken.
                    Monitor.Exit(oSynchMyDbFunctions_U);
                }
                return swRC;
            }
            return (int)OperationStatus.Success;

        }
    }
}
