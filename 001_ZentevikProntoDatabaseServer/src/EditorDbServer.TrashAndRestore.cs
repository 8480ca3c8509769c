/*
 * Moves components of the editor's own database into and out of a trash state, and can replace
 * that database with the contents of another file. The three trash methods keep the in-memory
 * copies under oDbServer.oMemoryDb in step with the database through SQLiteAdapter. They keep
 * those cached changes when the adapter result is zero or more and reject them when it is
 * negative. RestoreDatabase attaches a second file as RS_DB, rewrites five tables in one
 * transaction from statements built by BuildInsertStatement, and then rebuilds the server. On
 * their working path all four public methods wait on the shared evCriticalOpInPrg gate and set it
 * again in finally. In each of them an exception is logged and answered with RecycleDbServer,
 * which drops every cached table and creates a fresh server object.
 */
namespace Zentevik.Pronto.DatabaseServer
{
    // Direct reference to the SQLIte Client Class Library here.
    using Zentevik.Pronto.SQLiteClient;
    using System;
    using System.Data;
    using System.Diagnostics;
    using System.Text;

    /// <summary>
    /// EditorDbServer class is used to provide database server for Editor tool.
    /// </summary>
    public partial class EditorDbServer : MarshalByRefObject
    {
        /// <summary>
        /// This method is used for to purge the deleted component and code.
        /// </summary>
        /// <param name="eDBType">
        /// <c>0</c>  On My Database.<c>1</c>  On OTher Database.
        /// </param>
        /// <param name="dtTrash">Components to purge in Datatable format.</param>
        /// <returns>
        /// <c>-10</c> If the database server is not available.
        /// <c>-100</c> On error.
        /// <c>2</c> If the components were only marked as purged because the editor is running.
        /// <c>1</c> If other then My database passed.
        /// </returns>
        public short PurgeDeletedComponent(DatabaseConstants.DatabaseType eDBType, ref DataTable dtTrash)
        {
            if (EditorDbServer.oDbServer == null)
            {
                return -10;
            }

            // Only MyDatabase is handled; any other type skips the gate and falls through to
            // return 1 without touching data.
            if (eDBType == DatabaseConstants.DatabaseType.MyDatabase)
            {
                // evCriticalOpInPrg serves as a gate between critical operations. WaitOne blocks
                // until the event is signalled and, as it resets itself, closes it for anyone else. Each
                // exit path must call Set again, or every later purge, restore and database
                // restore will block forever.
                if (EditorDbServer.oDbServer.evCriticalOpInPrg != null)
                {
                    EditorDbServer.oDbServer.evCriticalOpInPrg.WaitOne();
                    EditorDbServer.oDbServer.evCriticalOpInPrg.Reset();
                }

                short nRetVal = 1;
                try
                {
                    // Tags IsDelete with a Dirty extended property of 1; for the V_M_SetOfCodes
                    // view, BrandName and TypeName are tagged -1 instead. These tags travel with
                    // the table into the adapter calls below, and RestoreDeletedComponent sets the
                    // same ones.
                    dtTrash.Columns["IsDelete"].ExtendedProperties["Dirty"] = "1";
                    if (dtTrash.TableName.Equals(DatabaseConstants.DatabaseView.V_M_SetOfCodes.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        dtTrash.Columns["BrandName"].ExtendedProperties["Dirty"] = "-1";
                        dtTrash.Columns["TypeName"].ExtendedProperties["Dirty"] = "-1";      
                    }

                    SQLiteAdapter oSqliteAdapter = new SQLiteAdapter();
                    // PropertyCollection.Add throws on a key the table already carries, so a table
                    // that had passed through here before would send the call into the catch block
                    // and recycle the server.
                    dtTrash.ExtendedProperties.Add("FK_Col_Name", "SetOfCodesId");

                    // While a process of either of these two names is running, components are not
                    // removed. They are only marked with IsDelete 2 in the passed table and in
                    // both cached tables, and the passed table is saved with UpdateRows. The full
                    // purge below runs only when neither process is found.
                    Process[] processesP = Process.GetProcessesByName("ProntoEdit Professional");
                    Process[] processesRC = Process.GetProcessesByName("ProntoEdit Professional 9400 1.1");
                    if (processesP.Length > 0 || processesRC.Length > 0)
                    {
                        for (int iCount = 0; iCount < dtTrash.Rows.Count; iCount++)
                        {
                            dtTrash.Rows[iCount]["IsDelete"] = "2";
                            // Rows.Find needs a primary key on the cached table; a component that
                            // is not cached there gives null and is skipped.
                            DataRow objDataRow = EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Find(dtTrash.Rows[iCount]["SetOfCodesId"].ToString());
                            if (objDataRow != null)
                            {
                                objDataRow["IsDelete"] = "2";
                            }

                            objDataRow = EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponents.Rows.Find(dtTrash.Rows[iCount]["SetOfCodesId"].ToString());
                            if (objDataRow != null)
                            {
                                objDataRow["IsDelete"] = "2";
                            }

                            // Accepting inside the loop makes IsDelete 2 the current, unchanged
                            // value of each cached row at once, rather than a pending edit.
                            EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponents.AcceptChanges();
                            EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponentProperties.AcceptChanges();
                        }

                        // The passed table's changes are accepted before UpdateRows, as in both
                        // restore methods, so its rows reach the adapter in the Unchanged state
                        // carrying the new IsDelete value.
                        dtTrash.AcceptChanges();
                        nRetVal = (short)oSqliteAdapter.UpdateRows(ref dtTrash);
                        // Callers get 2 whatever UpdateRows returned; returning from inside try
                        // still runs the finally block below.
                        dtTrash.Dispose();
                        EditorDbServer.oDbServer.evCriticalOpInPrg.Set();
                        return 2;
                    }

                    // Collects, per component, the CodeId values of its link rows as a
                    // comma-separated list for the SQL built further down.
                    StringBuilder strbSetOfCodId = new StringBuilder(64);

                    DataRow objCurRow = null;
                    for (int iCount = 0; iCount < dtTrash.Rows.Count; iCount++)
                    {
                        // Emptied at the start of each component so ids never carry over from the
                        // previous one.
                        strbSetOfCodId.Remove(0, strbSetOfCodId.Length);

                        // dtMyDbFunctions holds the link rows between a component and its codes.
                        // If none are cached for this SetOfCodesId, they are loaded from the
                        // database with Fill, with quotes in the id doubled, and selected again. A
                        // component with no links in either place leaves the list empty.
                        DataRow[] drs_CodesInUse = EditorDbServer.oDbServer.oMemoryDb.dtMyDbFunctions.Select("SetOfCodesId = '" + dtTrash.Rows[iCount]["SetOfCodesId"].ToString() + "'");
                        if (drs_CodesInUse.Length <= 0)
                        {
                            oSqliteAdapter.Fill("SetOfCodesId = '" + dtTrash.Rows[iCount]["SetOfCodesId"].ToString().Replace("'", "''") + "'", ref EditorDbServer.oDbServer.oMemoryDb.dtMyDbFunctions);
                            EditorDbServer.oDbServer.oMemoryDb.dtMyDbFunctions.AcceptChanges();
                            drs_CodesInUse = EditorDbServer.oDbServer.oMemoryDb.dtMyDbFunctions.Select("SetOfCodesId = '" + dtTrash.Rows[iCount]["SetOfCodesId"].ToString() + "'");
                        }

                        for (int iInneCount = 0; iInneCount < drs_CodesInUse.GetLength(0); iInneCount++)
                        {
                            // The matching cached code row, if any, is marked deleted; only the
                            // first match is touched.
                            DataRow[] drsAkaCodes = EditorDbServer.oDbServer.oMemoryDb.dtMyDbCodes.Select("CodeId = '" + drs_CodesInUse[iInneCount]["CodeId"].ToString() + "'");
                            if (drsAkaCodes.Length > 0)
                            {
                                drsAkaCodes[0].Delete();
                            }

                            // A DataRow field holds DBNull rather than null, so this check passes
                            // for every link row: each CodeId is appended and the link row is
                            // marked deleted in memory.
                            if (drs_CodesInUse[iInneCount]["CodeId"] != null)
                            {
                                strbSetOfCodId.Append(drs_CodesInUse[iInneCount]["CodeId"].ToString());
                                strbSetOfCodId.Append(", ");
                                drs_CodesInUse[iInneCount].Delete();
                            }
                        }

                        // Trims the trailing separator. Example: codes 5 and 9 give "5, 9, ",
                        // which becomes "5, 9".
                        if (strbSetOfCodId.Length > 2)
                        {
                            strbSetOfCodId.Remove(strbSetOfCodId.Length - 2, 2);
                        }

                        // The component itself is marked deleted in both cached component tables;
                        // Find returns null for one that is not cached, and that table is skipped.
                        objCurRow = EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponents.Rows.Find(dtTrash.Rows[iCount]["SetOfCodesId"]);
                        if (objCurRow != null)
                        {
                            objCurRow.Delete();
                        }

                        objCurRow = EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Find(dtTrash.Rows[iCount]["SetOfCodesId"]);
                        if (objCurRow != null)
                        {
                            objCurRow.Delete();
                        }

                        // Asks the database for codes that have exactly one link row. The links
                        // are so far deleted only in memory, so the database still holds them.
                        // With the list "5, 9", code 5 is kept if only this component links to it,
                        // and 9 is left out if another component links to 9 too. The result, in a
                        // table named M_Codes, is handed to DeleteRows.
                        DataTable dtMCodes = new DataTable(DatabaseConstants.DatabaseView.M_Codes.ToString());
                        strbSetOfCodId.Insert(0, "SELECT DISTINCT CodeId FROM M_CodeLink WHERE CodeId IN (");
                        strbSetOfCodId.Append(") GROUP BY CodeId HAVING COUNT(CODEID) = 1");
                        string strSql = strbSetOfCodId.ToString();
                        SQLiteCommand oSqliteCommand = new SQLiteCommand(ref strSql);
                        oSqliteCommand.ExecuteReader(ref dtMCodes);

                        oSqliteAdapter.DeleteRows(ref dtMCodes);
                        dtMCodes.Dispose();
                        dtMCodes = null;
                    }

                    // The trash table and the cached link table go to DeleteRowsCascade together,
                    // trash first. Its result is added to nRetVal, which starts at 1: a result of
                    // 0 gives 1, and -1 gives 0, which still counts as success. Only -2 or lower
                    // makes the branch below reject the cached changes.
                    DataTable[] pdsResult = new DataTable[2];
                    pdsResult[0] = dtTrash;
                    pdsResult[1] = EditorDbServer.oDbServer.oMemoryDb.dtMyDbFunctions;

                    nRetVal += (short)oSqliteAdapter.DeleteRowsCascade(ref pdsResult);
                    // AcceptChanges removes the rows marked deleted from the four caches for good;
                    // RejectChanges brings them back with their earlier values.
                    if (nRetVal >= 0)
                    {
                        EditorDbServer.oDbServer.oMemoryDb.dtMyDbCodes.AcceptChanges();
                        EditorDbServer.oDbServer.oMemoryDb.dtMyDbFunctions.AcceptChanges();
                        EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponents.AcceptChanges();
                        EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponentProperties.AcceptChanges();
                    }
                    else
                    {
                        EditorDbServer.oDbServer.oMemoryDb.dtMyDbCodes.RejectChanges();
                        EditorDbServer.oDbServer.oMemoryDb.dtMyDbFunctions.RejectChanges();
                        EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponents.RejectChanges();
                        EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponentProperties.RejectChanges();
                    }
                }
                catch (Exception exp)
                {
                    // The caches may be left partly changed by the failed step, so the whole
                    // server object is rebuilt; the caller sees -100.
                    EditorDbServer.WriteToEventLog(exp.Message + Environment.NewLine + exp.StackTrace, EventLogEntryType.Error);
                    nRetVal = -100;
                    EditorDbServer.oDbServer.RecycleDbServer();
                }
                finally
                {
                    // dtTrash is passed by ref, so setting it to null here also clears the
                    // caller's variable; the caller cannot use its table after this call.
                    if (dtTrash != null)
                    {
                        dtTrash.Dispose();
                        dtTrash = null;
                    }

                    // Set is called on whatever oDbServer points to now; after a recycle that is
                    // the new instance, which holds the same event object.
                    EditorDbServer.oDbServer.evCriticalOpInPrg.Set();
                }

                return nRetVal;
            }

            // Any database type other than MyDatabase returns 1 without waiting on the gate.
            return 1;
        }

        /// <summary>
        /// Recycles the DB server.
        /// </summary>
        /// <returns>
        /// An Int16.
        /// </returns>
        private short RecycleDbServer()
        {
            // Returns -10 without a server; otherwise it returns 0 every time, because failures
            // are only logged.
            if (EditorDbServer.oDbServer == null)
            {
                return -10;
            }

            try
            {
                // Disposes and drops every cached table of both the editor's own and the factory
                // database, then the data set itself. An exception partway, for instance from a
                // table that is already null, skips all later steps, including the rebuild.
                EditorDbServer.oDbServer.oMemoryDb.dtMyDbBrands.Dispose();
                EditorDbServer.oDbServer.oMemoryDb.dtMyDbBrands = null;
                EditorDbServer.oDbServer.oMemoryDb.dtMyDbDevTypes.Dispose();
                EditorDbServer.oDbServer.oMemoryDb.dtMyDbDevTypes = null;
                EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponents.Dispose();
                EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponents = null;
                EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponentProperties.Dispose();
                EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponentProperties = null;
                EditorDbServer.oDbServer.oMemoryDb.dtMyDbFunctions.Dispose();
                EditorDbServer.oDbServer.oMemoryDb.dtMyDbFunctions = null;
                EditorDbServer.oDbServer.oMemoryDb.dtMyDbCodes.Dispose();
                EditorDbServer.oDbServer.oMemoryDb.dtMyDbCodes = null;

                EditorDbServer.oDbServer.oMemoryDb.dtAkaCodeNames.Dispose();
                EditorDbServer.oDbServer.oMemoryDb.dtAkaCodeNames = null;


                EditorDbServer.oDbServer.oMemoryDb.dtFactoryDbBrands.Dispose();
                EditorDbServer.oDbServer.oMemoryDb.dtFactoryDbBrands = null;

                EditorDbServer.oDbServer.oMemoryDb.dtFactoryDbDevTypes.Dispose();
                EditorDbServer.oDbServer.oMemoryDb.dtFactoryDbDevTypes = null;

                EditorDbServer.oDbServer.oMemoryDb.dtFactoryDbComponents.Dispose();
                EditorDbServer.oDbServer.oMemoryDb.dtFactoryDbComponents = null;

                EditorDbServer.oDbServer.oMemoryDb.dtFactoryDbComponentsProperties.Dispose();
                EditorDbServer.oDbServer.oMemoryDb.dtFactoryDbComponentsProperties = null;

                EditorDbServer.oDbServer.oMemoryDb.dtFactoryDbFunctions.Dispose();
                EditorDbServer.oDbServer.oMemoryDb.dtFactoryDbFunctions = null;

                EditorDbServer.oDbServer.oMemoryDb.dtFactoryDbCodes.Dispose();
                EditorDbServer.oDbServer.oMemoryDb.dtFactoryDbCodes = null;

                EditorDbServer.oDbServer.oMemoryDb.dsDbInMemory.Dispose();
                EditorDbServer.oDbServer.oMemoryDb.dsDbInMemory = null;

                // The other-database path lives on the instance about to be dropped, so it is
                // copied first; an empty path means no other database was open.
                string strOtherDb = string.Empty;
                if (EditorDbServer.oDbServer.strOtherDbPath != string.Empty)
                {
                    strOtherDb = EditorDbServer.oDbServer.strOtherDbPath;
                }

                // The gate event is carried over to the new instance, so callers already waiting
                // on it are released by the next Set.
                System.Threading.AutoResetEvent oGateEvent = EditorDbServer.oDbServer.evCriticalOpInPrg;
                // oDbServer is cleared before GetDatabaseObject is called; the steps after it act
                // only if oDbServer has been set again.
                EditorDbServer.oDbServer.oMemoryDb = null;
                EditorDbServer.oDbServer = null;

                EditorDbServer.GetDatabaseObject();
                if (EditorDbServer.oDbServer != null && oGateEvent != null)
                {
                    EditorDbServer.oDbServer.evCriticalOpInPrg = oGateEvent;
                }
                // When another database was open, BK_DB is detached and the saved path is reopened
                // on the new instance through OpenOtherDbConnection.
                if (EditorDbServer.oDbServer != null && strOtherDb != string.Empty)
                {
                    string strSql = "DETACH DATABASE BK_DB; ";

                    SQLiteCommand oSqliteCommand = new SQLiteCommand(ref strSql);
                    oSqliteCommand.ExecuteNonQuery();

                    EditorDbServer.oDbServer.OpenOtherDbConnection(strOtherDb);
                }
            }
            catch (Exception exp)
            {
                EditorDbServer.WriteToEventLog(exp.Message + Environment.NewLine + exp.StackTrace, EventLogEntryType.Error);
            }

            return 0;
        }

        /// <summary>
        /// This method is used for to restore all deleted components in my database.
        /// </summary>
        /// <param name="eDBType">
        /// Indictaes on which database(MyDatabase/OtherDatabase) the operation has to be performed.
        /// </param>
        /// <returns>
        /// <c>0</c>  If restore deleted components succeeded.
        /// <c>-100</c>  On error.
        /// <c>1</c> If other then My database passed.
        /// </returns>
        public short RestoreAllDeletedComponents(DatabaseConstants.DatabaseType eDBType)
        {
            if (EditorDbServer.oDbServer == null)
            {
                return -10;
            }

            if (eDBType == DatabaseConstants.DatabaseType.MyDatabase)
            {
                if (EditorDbServer.oDbServer.evCriticalOpInPrg != null)
                {
                    EditorDbServer.oDbServer.evCriticalOpInPrg.WaitOne();
                    EditorDbServer.oDbServer.evCriticalOpInPrg.Reset();
                }

                short nRetVal = 0;

                DataTable dtTrash = null;
                try
                {
                    SQLiteAdapter oSqliteAdapter = new SQLiteAdapter();

                    DataRow objCurRow = null, objPropRow = null;

                    // Takes every cached component with IsDelete 1 as a detached copy. Components
                    // marked 2 by a purge made while the editor ran do not match, so they stay out
                    // of the restore. The filter is set on the shared DefaultView of
                    // dtMyDbComponents.
                    EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponents.DefaultView.RowFilter = "IsDelete='1'";
                    dtTrash = EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponents.DefaultView.ToTable();
                    // ToTable carries no primary key, so the first column is made the key again
                    // under the name PK_ plus the table name; the column tags that follow match
                    // those of the purge.
                    dtTrash.Constraints.Add("PK_" + dtTrash.TableName, dtTrash.Columns[0], true);
                    dtTrash.Columns["IsDelete"].ExtendedProperties["Dirty"] = "1";
                    dtTrash.Columns["BrandName"].ExtendedProperties["Dirty"] = "-1";
                    dtTrash.Columns["TypeName"].ExtendedProperties["Dirty"] = "-1";

                    // Each trashed component is set back to IsDelete 0 in both caches and in the
                    // copy; a component not cached in the properties table is skipped there.
                    for (int iCount = 0; iCount < dtTrash.Rows.Count; iCount++)
                    {
                        objCurRow = EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponents.Rows.Find(dtTrash.Rows[iCount]["SetOfCodesId"]);
                        if (objCurRow != null)
                        {
                            objCurRow["IsDelete"] = "0";
                        }

                        objPropRow = EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Find(dtTrash.Rows[iCount]["SetOfCodesId"]);
                        if (objPropRow != null)
                        {
                            objPropRow["IsDelete"] = "0";
                        }

                        dtTrash.Rows[iCount]["IsDelete"] = "0";
                    }

                    // As in the purge, the copy's changes are accepted before UpdateRows writes
                    // it.
                    dtTrash.AcceptChanges();
                    nRetVal = (short)oSqliteAdapter.UpdateRows(ref dtTrash);
                    // A negative adapter result rolls back the cached IsDelete edits with
                    // RejectChanges; zero or more keeps them.
                    if (nRetVal >= 0)
                    {
                        EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponents.AcceptChanges();
                        EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponentProperties.AcceptChanges();
                    }
                    else
                    {
                        EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponents.RejectChanges();
                        EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponentProperties.RejectChanges();
                    }
                }
                catch (Exception exp)
                {
                    // The cached edits are rolled back before the server is rebuilt, so they are
                    // not left pending should the rebuild stop partway.
                    EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponents.RejectChanges();
                    EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponentProperties.RejectChanges();
                    EditorDbServer.WriteToEventLog(exp.Message + Environment.NewLine + exp.StackTrace, EventLogEntryType.Error);
                    nRetVal = -100;
                    EditorDbServer.oDbServer.RecycleDbServer();
                }
                finally
                {
                    // dtTrash here is a local copy made by ToTable, so disposing it leaves
                    // dtMyDbComponents intact.
                    if (dtTrash != null)
                    {
                        dtTrash.Dispose();
                        dtTrash = null;
                    }

                    EditorDbServer.oDbServer.evCriticalOpInPrg.Set();
                }


                return nRetVal;
            }

            return 1;
        }

        /// <summary>
        /// This method is used for restoring deleted component from Recyle Bin.
        /// </summary>
        /// <param name="eDBType">
        /// Indictaes on which database(MyDatabase/OtherDatabase) the operation has to be performed.
        /// </param>
        /// <param name="dtTrash">componet to restore  in Datatable format</param>
        /// <returns>
        /// 0  If restore deleted component succeeded.
        /// <c>-100</c> On error.
        /// <c>0</c> If other then My database passed.
        /// </returns>
        public short RestoreDeletedComponent(DatabaseConstants.DatabaseType eDBType, ref DataTable dtTrash)
        {
            if (EditorDbServer.oDbServer == null)
            {
                return -10;
            }

            if (eDBType == DatabaseConstants.DatabaseType.MyDatabase)
            {
                if (EditorDbServer.oDbServer.evCriticalOpInPrg != null)
                {
                    EditorDbServer.oDbServer.evCriticalOpInPrg.WaitOne();
                    EditorDbServer.oDbServer.evCriticalOpInPrg.Reset();
                }

                short nRetVal = 1;
                try
                {
                    SQLiteAdapter oSqliteAdapter = new SQLiteAdapter();

                    // Only the first row of the passed table is restored; an empty table throws
                    // here and ends in -100 and a server recycle.
                    string strSetOfCodeId = dtTrash.Rows[0]["SetOfCodesId"].ToString();
                    dtTrash.Rows[0]["IsDelete"] = "0";
                    dtTrash.AcceptChanges();

                    // The component must be cached in dtMyDbComponents: a missing row gives null,
                    // the next line throws, and the outcome is again -100.
                    DataRow objCurRow = EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponents.Rows.Find(strSetOfCodeId);
                    objCurRow["IsDelete"] = "0";

                    dtTrash.Columns["IsDelete"].ExtendedProperties["Dirty"] = "1";
                    if (dtTrash.TableName.Equals(DatabaseConstants.DatabaseView.V_M_SetOfCodes.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        dtTrash.Columns["BrandName"].ExtendedProperties["Dirty"] = "-1";
                        dtTrash.Columns["TypeName"].ExtendedProperties["Dirty"] = "-1";
                    }

                    // The properties row may not be cached yet; it is loaded from the database by
                    // SetOfCodesId with quotes doubled and looked up again. If it is still
                    // missing, the assignment below throws.
                    DataRow objPropRow = EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Find(strSetOfCodeId);
                    if (objPropRow == null)
                    {
                        oSqliteAdapter.Fill("SetOfCodesId = '" + strSetOfCodeId.Replace("'", "''") + "'", ref EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponentProperties);
                        objPropRow = EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Find(strSetOfCodeId);
                    }

                    objPropRow["IsDelete"] = "0";

                    // UpdateRows writes the passed table, and the sign of its result decides
                    // whether the cache edits are kept or rolled back.
                    nRetVal = (short)oSqliteAdapter.UpdateRows(ref dtTrash);
                    if (nRetVal >= 0)
                    {
                        EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponents.AcceptChanges();
                        EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponentProperties.AcceptChanges();
                    }
                    else
                    {
                        EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponents.RejectChanges();
                        EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponentProperties.RejectChanges();
                    }
                }
                catch (Exception exp)
                {
                    EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponents.RejectChanges();
                    EditorDbServer.oDbServer.oMemoryDb.dtMyDbComponentProperties.RejectChanges();
                    nRetVal = -100;
                    EditorDbServer.WriteToEventLog(exp.Message + Environment.NewLine + exp.StackTrace, EventLogEntryType.Error);
                    EditorDbServer.oDbServer.RecycleDbServer();
                }
                finally
                {
                    // As in the purge, the caller's ref variable is set to null.
                    if (dtTrash != null)
                    {
                        dtTrash.Dispose();
                        dtTrash = null;
                    }

                    EditorDbServer.oDbServer.evCriticalOpInPrg.Set();
                }

                return nRetVal;
            }

            // Unlike the other two trash methods, a database type other than MyDatabase returns 0
            // here.
            return 0;
        }

        /// <summary>
        /// Build an INSERT INTO SELECT SQL statement.
        /// </summary>
        /// <returns>
        /// Insert into select SQL string.
        /// </returns>
        ///
        /// <exception cref="T:System.Exception">
        /// Failed to get the source data, or the destination table is unknown.
        /// </exception>
        private string BuildInsertStatement(string fromDatabaseName, string fromTableName, string toTableName)
        {

            // Example: RS_DB and M_Brands give the source name RS_DB.M_Brands; an empty database
            // name leaves the table name unqualified.
            StringBuilder oSbFrom = new StringBuilder(160);

            if (fromDatabaseName != "")
            {
                oSbFrom.Append(fromDatabaseName);
                oSbFrom.Append(".");
            }

            oSbFrom.Append(fromTableName);
            string strFrom = oSbFrom.ToString();

            // The same builder then becomes SELECT * FROM RS_DB.M_Brands; to read the source
            // table. The full source is read, though only its column names are used below; a
            // negative reader result throws.
            oSbFrom.Insert(0, "SELECT * FROM ");
            oSbFrom.Append(";");

            DataTable pDT_Temp = new DataTable();
            string strSql = oSbFrom.ToString();
            SQLiteCommand oSqliteCommand = new SQLiteCommand(ref strSql);
            int nRetVal = oSqliteCommand.ExecuteReader(ref pDT_Temp);
            if (nRetVal < 0)
            {
                throw new Exception("Failed to get the data from the table " + fromTableName + " from database " + fromDatabaseName + ". Aborting.");
            }

            // The cached table for the destination supplies the target column list, with
            // M_SetOfCodes mapped to the properties cache. The caches must therefore still exist
            // when this runs, and any other table name throws.
            DataTable pDT_Destination = new DataTable();
            switch (toTableName)
            {
                case "M_Brands":
                    pDT_Destination = oDbServer.oMemoryDb.dtMyDbBrands;
                    break;
                case "M_DeviceTypes":
                    pDT_Destination = oDbServer.oMemoryDb.dtMyDbDevTypes;
                    break;
                case "M_SetOfCodes":
                    pDT_Destination = oDbServer.oMemoryDb.dtMyDbComponentProperties;
                    break;
                case "M_Codes":
                    pDT_Destination = oDbServer.oMemoryDb.dtMyDbCodes;
                    break;
                case "M_CodeLink":
                    pDT_Destination = oDbServer.oMemoryDb.dtMyDbFunctions;
                    break;
                default:
                    throw new Exception("Table " + toTableName + " can not be found in My Database. Aborting.");
            }

            StringBuilder oSbInsert = new StringBuilder();
            StringBuilder oSbFields = new StringBuilder();

            oSbInsert.Append("INSERT INTO ");
            oSbInsert.Append(toTableName);
            oSbInsert.Append(" (");

            // Only columns present in both the destination cache and the source are copied.
            // Example: cache columns A, B, C and source columns A, C, D give INSERT INTO M_Brands
            // (A, C) SELECT A, C FROM RS_DB.M_Brands.
            foreach (DataColumn dc in pDT_Destination.Columns)
            {
                int columnIndex = pDT_Temp.Columns.IndexOf(dc.ColumnName);
                if (columnIndex != -1)
                {
                    oSbInsert.Append(dc.ColumnName);
                    oSbInsert.Append(", ");

                    oSbFields.Append(dc.ColumnName);
                    oSbFields.Append(", ");
                }
            }

            // Remove the last ", "
            oSbInsert.Remove(oSbInsert.Length - 2, 2);
            // With no shared column both builders are empty, Remove throws
            // ArgumentOutOfRangeException, and the exception reaches the caller.
            oSbFields.Remove(oSbFields.Length - 2, 2);

            oSbInsert.Append(") SELECT ");
            oSbInsert.Append(oSbFields.ToString());

            oSbInsert.Append(" FROM ");
            oSbInsert.Append(strFrom);

            // The filters leave trashed components out. Sets with IsDelete 1 are skipped, codes
            // are kept only if some link ties them to a set outside the trash, and links only if
            // their own set is outside it. Sets marked 2 still pass.
            switch (toTableName)
            {
                case "M_SetOfCodes":
                    oSbInsert.Append(" WHERE IsDelete <> '1'");
                    break;
                case "M_Codes":
                    oSbInsert.Append(" WHERE CodeId IN (SELECT DISTINCT CodeId FROM " + fromDatabaseName + ".M_CodeLink L, " + fromDatabaseName + ".M_SetOfCodes S WHERE L.SetOfCodesId = S.SetOfCodesId AND IsDelete <> '1')");
                    break;
                case "M_CodeLink":
                    oSbInsert.Append(" WHERE SetOfCodesId IN (SELECT SetOfCodesId FROM " + fromDatabaseName + ".M_SetOfCodes WHERE IsDelete <> '1')");
                    break;
            }

            oSbInsert.Append(";");
            return oSbInsert.ToString();
        }

        /// <summary>
        /// Restore Database.
        /// </summary>
        /// <param name="strRestoreDBName">
        /// Name of the string restore database.
        /// </param>
        /// <param name="eDBType">
        /// Type of the database.
        /// </param>
        /// <returns>
        /// <c>-3</c> if Restore database is already opened. 
        /// <c>-4</c> if Restore database and connected other databases are same.
        /// <c>-5</c> if Restore database and MCF source file are same.
        /// <c>-6</c> if Restore database and backup file are same.
        /// <c>-102</c> if Restore database could not be attached.
        /// <c>-100</c> On error.
        /// </returns>
        public short RestoreDatabase(string strRestoreDBName, DatabaseConstants.DatabaseType eDBType)
        {
            if (EditorDbServer.oDbServer == null)
            {
                return -10;
            }

            // A non-empty strOpenedRestoreDbFilePath means a restore is under way on this object,
            // so a second call returns -3 at once instead of waiting at the gate. The path checks
            // that follow compare case-insensitively under the current culture.
            if (strOpenedRestoreDbFilePath != string.Empty)
            {
                return -3;
            }

            if (strRestoreDBName.Equals(strOpenedOtherDbFilePath, StringComparison.CurrentCultureIgnoreCase))
            {
                return -4;
            }

            if (strRestoreDBName.Equals(strOpenedMCFFilePath, StringComparison.CurrentCultureIgnoreCase))
            {
                return -5;
            }

            if (strRestoreDBName.Equals(strOpenedBackupDbFilePath, StringComparison.CurrentCultureIgnoreCase))
            {
                return -6;
            }

            // The early returns above never take the gate, so they need no Set.
            if (EditorDbServer.oDbServer.evCriticalOpInPrg != null)
            {
                EditorDbServer.oDbServer.evCriticalOpInPrg.WaitOne();
                EditorDbServer.oDbServer.evCriticalOpInPrg.Reset();
            }

            short nRetVal = 1;

            StringBuilder oSbSql = new StringBuilder(160);
            string strSql;
            SQLiteCommand oSqliteCommand;

            try
            {
                // The path is recorded before the attach so the -3 check sees it for the whole
                // restore. Double quotes in the path are doubled so it stays inside the quoted
                // name.
                strOpenedRestoreDbFilePath = strRestoreDBName;
                oSbSql.Append("ATTACH DATABASE \"");
                oSbSql.Append(strRestoreDBName.Replace("\"", "\"\""));
                oSbSql.Append("\" AS RS_DB; ");

                strSql = oSbSql.ToString();
                oSqliteCommand = new SQLiteCommand(ref strSql);
                nRetVal = (short)oSqliteCommand.ExecuteNonQuery();
                // On failure, RS_DB is detached in case an earlier attach left it in place, and
                // the attach is tried once more. A second failure clears the path, recycles the
                // server and returns -102; the finally block below still runs.
                if (nRetVal < 0)
                {
                    strSql = "DETACH DATABASE RS_DB; ";

                    oSqliteCommand = new SQLiteCommand(ref strSql);
                    oSqliteCommand.ExecuteNonQuery();

                    strSql = oSbSql.ToString();

                    oSqliteCommand = new SQLiteCommand(ref strSql);
                    nRetVal = (short)oSqliteCommand.ExecuteNonQuery();
                    if (nRetVal < 0)
                    {
                        strOpenedRestoreDbFilePath = string.Empty;
                        EditorDbServer.WriteToEventLog("\n" + "Failed to connect to Other Database.", EventLogEntryType.Error);
                        EditorDbServer.oDbServer.RecycleDbServer();
                        EditorDbServer.oDbServer.evCriticalOpInPrg.Set();
                        return -102;
                    }
                }

                // All five tables are emptied and refilled in one transaction sent as a single
                // command text. Codes and links are deleted first; inserts run brands, device
                // types, sets, codes, then links.
                oSbSql.Remove(0, oSbSql.Length);

                oSbSql.Append("BEGIN TRANSACTION; ");
                oSbSql.Append("DELETE FROM M_Codes; ");
                oSbSql.Append("DELETE FROM M_CodeLink; ");
                oSbSql.Append("DELETE FROM M_SetOfCodes; ");
                oSbSql.Append("DELETE FROM M_Brands; ");
                oSbSql.Append("DELETE FROM M_DeviceTypes; ");

                // BuildInsertStatement takes its column lists from the current caches, so these
                // calls must come before the recycle below, which disposes the caches.
                oSbSql.Append(BuildInsertStatement("RS_DB", "M_Brands", "M_Brands"));
                oSbSql.Append(BuildInsertStatement("RS_DB", "M_DeviceTypes", "M_DeviceTypes"));
                oSbSql.Append(BuildInsertStatement("RS_DB", "M_SetOfCodes", "M_SetOfCodes"));
                oSbSql.Append(BuildInsertStatement("RS_DB", "M_Codes", "M_Codes"));
                oSbSql.Append(BuildInsertStatement("RS_DB", "M_CodeLink", "M_CodeLink"));

                oSbSql.Append("COMMIT TRANSACTION; ");

                strSql = oSbSql.ToString();
                oSqliteCommand = new SQLiteCommand(ref strSql);
                // nRetVal takes the result of this command and is returned as it is, negative or
                // not.
                nRetVal = (short)oSqliteCommand.ExecuteNonQuery();

                // The caches still hold the replaced data, so the server is rebuilt here whatever
                // the command returned.
                EditorDbServer.oDbServer.RecycleDbServer();
            }
            catch (Exception exp)
            {
                nRetVal = -100;
                EditorDbServer.oDbServer.RecycleDbServer();
                EditorDbServer.WriteToEventLog(exp.Message + Environment.NewLine + exp.StackTrace, EventLogEntryType.Error);
            }
            finally
            {
                // Detaching runs in its own try so a failure there is only logged and does not
                // replace the result. The path is cleared and the gate set even when the detach
                // fails.
                try
                {
                    oSbSql.Remove(0, oSbSql.Length);
                    oSbSql.Append("DETACH DATABASE RS_DB; ");

                    strSql = oSbSql.ToString();
                    oSqliteCommand = new SQLiteCommand(ref strSql);
                    oSqliteCommand.ExecuteNonQuery();

                    oSbSql.Remove(0, oSbSql.Length);
                    oSbSql = null;
                    strSql = string.Empty;
                }
                catch (Exception exp)
                {
                    EditorDbServer.WriteToEventLog("Error closing database connection." + Environment.NewLine + exp.Message + Environment.NewLine + exp.StackTrace, EventLogEntryType.Error);
                }

                strOpenedRestoreDbFilePath = string.Empty;
                EditorDbServer.oDbServer.evCriticalOpInPrg.Set();
            }

            return nRetVal;
        }
    }
}
