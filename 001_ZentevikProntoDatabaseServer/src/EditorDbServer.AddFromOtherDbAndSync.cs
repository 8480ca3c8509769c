/*
 * Copies one component from the secondary database into the main database, and synchronizes the
 * main database with a project file. AddComponentFromOtherDatabase reads the source component from
 * oDbServer's in-memory tables, filling them through the adapter when a row is not cached. It then
 * builds one SQL batch that inserts the brand and type if needed, the component properties, and
 * every linked code and function row. After running the batch it reads the new rows back into the
 * same in-memory tables. SynchronizeMicroProject attaches a .MCF file as MCF_DB, copies delay
 * values into it, builds a serialized table of conflicting functions and starts a background
 * thread running AddComponentFromProjectDatabase. IsMicroSynchComplete lets callers block until
 * that thread ends. Both write paths share oDbServer's in-memory tables, and the first method also
 * holds the evCriticalOpInPrg event while it runs.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary;
using Zentevik.Pronto.SQLiteClient;

namespace Zentevik.Pronto.DatabaseServer
{
	/// <summary>
    /// Database Manager Class
    /// </summary>
    public partial class EditorDbServer : MarshalByRefObject
    {
        /// <summary>
        /// Returns a status code and, through strNewSetOfCodesID, the id of the new component. On
        /// success the code is the ExecuteNonQuery result of the insert batch cast to short, so it
        /// need not equal DatabaseReturnValue.Success. strNewSetOfCodesID stays empty if the
        /// read-back finds no row.
        /// </summary>
        public short AddComponentFromOtherDatabase(string strSetOfCodesID, out string strNewSetOfCodesID)
        {
            string strBrandID = string.Empty;
            string strTypeID = string.Empty;
            string strComponentName = string.Empty;
            short shRet = (short)DatabaseReturnValue.Success;
            strNewSetOfCodesID = string.Empty;
            // This return happens before the event is waited on, so it leaves evCriticalOpInPrg
            // untouched.
            if (oDbServer == null)
            {
                return (short)DatabaseReturnValue.E_SERVER_CONNECT_ERR;
            }

            // Waits until no other critical operation holds the event, then resets it so later
            // callers block until the finally block calls Set again.
            if (oDbServer.evCriticalOpInPrg != null)
            {
                oDbServer.evCriticalOpInPrg.WaitOne();
                oDbServer.evCriticalOpInPrg.Reset();
            }

            DataRow drOthrdbCompdet = null;
            DataRow drOthrdbcomp = null;
            DataRow[] drOthrdbfunc = null;
            StringBuilder sbSqlCmd = new StringBuilder(1024);
            StringBuilder sbForMyDb = new StringBuilder(64);
            StringBuilder sbForOthDb = new StringBuilder(64);
            SQLiteCommand oDbCmd = null;
            strNewSetOfCodesID = string.Empty;
            try
            {
                // Both lookups use the primary key of the cached tables. drOthrdbcomp supplies the
                // brand, type, model and control type names. If the id is not cached, indexing it
                // later throws, and the catch block turns that into E_SQL_CMD_ERR.
                drOthrdbcomp = oDbServer.oMemoryDb.dtOtherDbComponents.Rows.Find(strSetOfCodesID);
                drOthrdbCompdet = oDbServer.oMemoryDb.dtOtherDbComponentProperties.Rows.Find(strSetOfCodesID);
                // Only the properties table is loaded on demand, filtered to this id, then
                // searched again. AcceptChanges marks the loaded rows as unchanged.
                if (drOthrdbCompdet == null)
                {
                    oDbServer.oMemoryDb.oSqliteAdapter.Fill("SetOfCodesId = '" + strSetOfCodesID.Replace("'", "''") + "'", ref oDbServer.oMemoryDb.dtOtherDbComponentProperties);
                    oDbServer.oMemoryDb.dtOtherDbComponentProperties.AcceptChanges();
                }
                drOthrdbCompdet = oDbServer.oMemoryDb.dtOtherDbComponentProperties.Rows.Find(strSetOfCodesID);
                // Brands are matched by name. If none matches, an INSERT for the brand is queued.
                // The column list covers every column but only two values are supplied, NULL and
                // the name, so the brand table must have exactly two columns.
                DataRow[] drMyFind = oDbServer.oMemoryDb.dtMyDbBrands.Select("BrandName = '" + EscapeSpecialCharacters(drOthrdbcomp["BrandName"].ToString()) + "'");
                int i;
                if (drMyFind.Length <= 0)
                {
                    sbSqlCmd.Append("INSERT INTO ");
                    sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbBrands.TableName);
                    sbSqlCmd.Append(" (");
                    for (i = 0; i < oDbServer.oMemoryDb.dtMyDbBrands.Columns.Count; i++)
                    {
                        sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbBrands.Columns[i].ColumnName.ToString());
                        sbSqlCmd.Append(", ");
                    }
                    // Drops the trailing ", " left by the loop, so "BrandID, BrandName, " becomes
                    // "BrandID, BrandName".
                    sbSqlCmd.Remove(sbSqlCmd.Length - 2, 2);
                    sbSqlCmd.Append(") VALUES(");
                    sbSqlCmd.Append("NULL, '");
                    sbSqlCmd.Append(EscapeSpecialCharacters(drOthrdbcomp["BrandName"].ToString()));
                    sbSqlCmd.Append("'); ");
                    // The new brand's id is not known yet, so a MAX subquery is used. When it runs
                    // inside the same batch, after the brand INSERT, it picks up the newest
                    // BrandID.
                    strBrandID = "(SELECT MAX(BrandID) FROM " + oDbServer.oMemoryDb.dtMyDbBrands.TableName + ")";
                }
                else
                {
                    strBrandID = drMyFind[0]["BrandID"].ToString();
                }
                // Same pattern as the brand step: find the type by name, or queue a two-value
                // INSERT and refer to its id through a MAX(TypeID) subquery.
                DataRow[] drMyTypeFind = oDbServer.oMemoryDb.dtMyDbDevTypes.Select("TypeName = '" + EscapeSpecialCharacters(drOthrdbcomp["TypeName"].ToString()) + "'");
                int j;
                if (drMyTypeFind.Length <= 0)
                {
                    sbSqlCmd.Append("INSERT INTO ");
                    sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbDevTypes.TableName);
                    sbSqlCmd.Append(" (");
                    for (j = 0; j < oDbServer.oMemoryDb.dtMyDbDevTypes.Columns.Count; j++)
                    {
                        sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbDevTypes.Columns[j].ColumnName.ToString());
                        sbSqlCmd.Append(", ");
                    }
                    sbSqlCmd.Remove(sbSqlCmd.Length - 2, 2);
                    sbSqlCmd.Append(") VALUES(");
                    sbSqlCmd.Append("NULL, '");
                    sbSqlCmd.Append(EscapeSpecialCharacters(drOthrdbcomp["TypeName"].ToString()));
                    sbSqlCmd.Append("'); ");
                    strTypeID = "(SELECT MAX(TypeID) FROM " + oDbServer.oMemoryDb.dtMyDbDevTypes.TableName + ")";
                }
                else
                {
                    strTypeID = drMyTypeFind[0]["TypeID"].ToString();
                }
                // Builds the properties INSERT. The column count comes from the main table, but
                // names and values come from the source row, so the first j2 columns of both
                // tables must line up by position. Columns are matched in upper case, so
                // "SetOfCodesId" and "SETOFCODESID" both hit the special cases.
                sbSqlCmd.Append("INSERT INTO ");
                sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbComponentProperties.TableName);
                sbSqlCmd.Append(" (");
                sbForOthDb.Append(") VALUES(");
                int j2 = oDbServer.oMemoryDb.dtMyDbComponentProperties.Columns.Count;
                int i2;
                for (i2 = 0; i2 < j2; i2++)
                {
                    sbSqlCmd.Append(drOthrdbCompdet.Table.Columns[i2].ColumnName.ToString());
                    sbSqlCmd.Append(", ");
                    if (drOthrdbCompdet.Table.Columns[i2].ColumnName.ToString().ToUpper() == "ISDELETE")
                    {
                        // A copied component is always stored as not deleted.
                        sbForOthDb.Append("'0', ");
                        continue;
                    }
                    if (drOthrdbCompdet.Table.Columns[i2].ColumnName.ToString().ToUpper() == "SETOFCODESID")
                    {
                        // NULL lets the database assign a new SetOfCodesId instead of reusing the
                        // source id.
                        sbForOthDb.Append("NULL, ");
                        continue;
                    }
                    if (drOthrdbCompdet.Table.Columns[i2].ColumnName.ToString().ToUpper() == "BRANDID")
                    {
                        // Either a literal id of an existing brand or the MAX subquery from above,
                        // so it is appended without quotes.
                        sbForOthDb.Append(strBrandID); ;
                        sbForOthDb.Append(", ");
                        continue;
                    }
                    if (drOthrdbCompdet.Table.Columns[i2].ColumnName.ToString().ToUpper() == "TYPEID")
                    {
                        sbForOthDb.Append(strTypeID);
                        sbForOthDb.Append(", ");
                        continue;
                    }
                    if (drOthrdbCompdet.Table.Columns[i2].ColumnName.ToString().ToUpper() == "MODELNAME")
                    {
                        // If the main database already has the same brand, type, model and control
                        // type, a time suffix is appended to the model name to tell the copy
                        // apart. Names longer than 200 characters are cut to 200 before the suffix
                        // is added.
                        DataRow[] drFind = oDbServer.oMemoryDb.dtMyDbComponents.Select("BrandName = '" + EscapeSpecialCharacters(drOthrdbcomp["BrandName"].ToString())
                            + "' AND TypeName = '" + EscapeSpecialCharacters(drOthrdbcomp["TypeName"].ToString()) + "' AND ModelName = '" + EscapeSpecialCharacters(drOthrdbcomp["ModelName"].ToString()) + "' AND ControlType = '" + drOthrdbcomp["ControlType"].ToString().Replace("'", "''") + "'");
                        if (drFind != null && drFind.Length > 0)
                        {
                            if (drOthrdbcomp["ModelName"].ToString().Length > 200)
                            {
                                // The format yields a leading space, a 12-hour time with AM/PM and
                                // up to three fraction digits; FFF drops trailing zeros, so the
                                // suffix length can vary.
                                strComponentName = drOthrdbcomp["ModelName"].ToString().Substring(0, 200) + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt");
                            }
                            else
                            {
                                strComponentName = drOthrdbcomp["ModelName"].ToString() + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt");
                            }
                        }
                        else
                        {
                            strComponentName = drOthrdbcomp["ModelName"].ToString();
                        }
                        sbForOthDb.Append("'" + EscapeSpecialCharacters(strComponentName));
                        sbForOthDb.Append("', ");
                        continue;
                    }
                    // Every other column is copied as a quoted string, with single quotes doubled.
                    sbForOthDb.Append("'");
                    sbForOthDb.Append(drOthrdbCompdet[i2].ToString().Replace("'", "''"));
                    sbForOthDb.Append("', ");
                }
                // Trims ", " from both builders, joins the column list with the value list, and
                // clears sbForOthDb for reuse as a codes column list.
                sbSqlCmd.Remove(sbSqlCmd.Length - 2, 2);
                sbForOthDb.Remove(sbForOthDb.Length - 2, 2);
                sbSqlCmd.Append(sbForOthDb);
                sbSqlCmd.Append("); ");
                sbForOthDb.Remove(0, sbForOthDb.Length);
                // Function rows for the source component are loaded on demand, like the
                // properties, and then selected again after the load.
                drOthrdbfunc = oDbServer.oMemoryDb.dtOtherDbFunctions.Select("SetOfCodesId = '" + strSetOfCodesID + "'");
                if (drOthrdbfunc.Length <= 0)
                {
                    oDbServer.oMemoryDb.oSqliteAdapter.Fill("SetOfCodesId = '" + strSetOfCodesID.Replace("'", "''") + "'", ref oDbServer.oMemoryDb.dtOtherDbFunctions);
                    oDbServer.oMemoryDb.dtOtherDbFunctions.AcceptChanges();
                }
                oDbServer.oMemoryDb.dtOtherDbFunctions.AcceptChanges();

                drOthrdbfunc = oDbServer.oMemoryDb.dtOtherDbFunctions.Select("SetOfCodesId = '" + strSetOfCodesID + "'");
                // The codes column list starts at index 1, leaving column 0 to be given NULL,
                // which creates a new key.
                for (int c1 = 1; c1 < oDbServer.oMemoryDb.dtOtherDbCodes.Columns.Count; c1++)
                {
                    sbForOthDb.Append(oDbServer.oMemoryDb.dtOtherDbCodes.Columns[c1].ColumnName.ToString());
                    sbForOthDb.Append(", ");
                }
                sbForOthDb.Remove(sbForOthDb.Length - 2, 2);
                // Function columns start at index 3. The first three columns of the main functions
                // table are named one by one below and get NULL, the new component id and the new
                // code id.
                for (int c2 = 3; c2 < oDbServer.oMemoryDb.dtOtherDbFunctions.Columns.Count; c2++)
                {
                    sbForMyDb.Append(oDbServer.oMemoryDb.dtOtherDbFunctions.Columns[c2].ColumnName.ToString());
                    sbForMyDb.Append(", ");
                }
                sbForMyDb.Remove(sbForMyDb.Length - 2, 2);
                // For each source function, its code row is copied first and then the function
                // row. The function takes MAX(SetOfCodesId) and MAX(CodeId), so it links to the
                // component and code rows inserted just before it in the same batch. Swapping the
                // two inserts would link the function to the previous code.
                for (int i3 = 0; i3 < drOthrdbfunc.Length; i3++)
                {
                    sbSqlCmd.Append("INSERT INTO ");
                    sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbCodes.TableName);
                    sbSqlCmd.Append(" (");
                    sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbCodes.Columns[0].ColumnName.ToString());
                    sbSqlCmd.Append(", ");
                    sbSqlCmd.Append(sbForOthDb);
                    sbSqlCmd.Append(") SELECT ");
                    sbSqlCmd.Append("NULL, ");
                    sbSqlCmd.Append(sbForOthDb);
                    sbSqlCmd.Append(" FROM ");
                    sbSqlCmd.Append(oDbServer.oMemoryDb.dtOtherDbCodes.TableName);
                    sbSqlCmd.Append(" WHERE ");
                    sbSqlCmd.Append(oDbServer.oMemoryDb.dtOtherDbCodes.Columns[0].ColumnName.ToString());
                    sbSqlCmd.Append("='");
                    // The function row holds a column with the same name as the codes key column.
                    // Its value selects the single code row to copy.
                    sbSqlCmd.Append(drOthrdbfunc[i3][oDbServer.oMemoryDb.dtOtherDbCodes.Columns[0].ColumnName].ToString().Replace("'", "''"));
                    sbSqlCmd.Append("'; ");
                    sbSqlCmd.Append("INSERT INTO ");
                    sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbFunctions.TableName);
                    sbSqlCmd.Append(" (");
                    sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbFunctions.Columns[0].ColumnName.ToString());
                    sbSqlCmd.Append(", ");
                    sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbFunctions.Columns[1].ColumnName.ToString());
                    sbSqlCmd.Append(", ");
                    sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbFunctions.Columns[2].ColumnName.ToString());
                    sbSqlCmd.Append(", ");
                    sbSqlCmd.Append(sbForMyDb);
                    sbSqlCmd.Append(") SELECT ");
                    sbSqlCmd.Append("NULL, ");
                    sbSqlCmd.Append("(SELECT MAX(SetOfCodesId) FROM ");
                    sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbComponentProperties.TableName);
                    sbSqlCmd.Append("), ");
                    sbSqlCmd.Append("(SELECT MAX(CodeId) FROM ");
                    sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbCodes.TableName);
                    sbSqlCmd.Append("), ");
                    sbSqlCmd.Append(sbForMyDb);
                    sbSqlCmd.Append(" FROM ");
                    sbSqlCmd.Append(oDbServer.oMemoryDb.dtOtherDbFunctions.TableName);
                    sbSqlCmd.Append(" WHERE ");
                    // Selecting by both the source set id and this row's CodeLinkId copies only
                    // the current function row.
                    sbSqlCmd.Append(oDbServer.oMemoryDb.dtOtherDbFunctions.Columns["SetOfCodesId"].ColumnName.ToString());
                    sbSqlCmd.Append("='");
                    sbSqlCmd.Append(strSetOfCodesID.Replace("'", "''"));
                    sbSqlCmd.Append("' AND CodeLinkId='");
                    sbSqlCmd.Append(drOthrdbfunc[i3]["CodeLinkId"].ToString().Replace("'", "''"));
                    sbSqlCmd.Append("'; ");
                }
                sbForOthDb.Remove(0, sbForOthDb.Length);
                sbForMyDb.Remove(0, sbForMyDb.Length);
                String strQuery = String.Empty;
                // The properties INSERT is always appended, so the batch is never empty here.
                // BEGIN and COMMIT run all queued inserts as one transaction.
                if (sbSqlCmd.Length > 0)
                {
                    sbSqlCmd.Insert(0, "BEGIN TRANSACTION; ");
                    sbSqlCmd.Append("COMMIT; ");
                    strQuery = sbSqlCmd.ToString();
                    oDbCmd = new SQLiteCommand(ref strQuery);
                    shRet = (short)oDbCmd.ExecuteNonQuery();
                    oDbCmd = null;
                    strQuery = String.Empty;
                    sbSqlCmd.Remove(0, sbSqlCmd.Length);
                }
                // Reads the new component back through the M_SetOfCodes view. strBrandID and
                // strTypeID may still be MAX subqueries, which now resolve to the rows inserted
                // above.
                sbSqlCmd.Append("SELECT ");
                for (int i4 = 0; i4 < oDbServer.oMemoryDb.dtMyDbComponentProperties.Columns.Count; i4++)
                {
                    sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbComponentProperties.Columns[i4].ColumnName + ",");
                }
                sbSqlCmd.Remove(sbSqlCmd.Length - 1, 1);
                sbSqlCmd.Append(" FROM ");
                sbSqlCmd.Append(DatabaseConstants.DatabaseView.M_SetOfCodes.ToString());
                sbSqlCmd.Append(" WHERE BrandId = ");
                sbSqlCmd.Append(strBrandID);
                sbSqlCmd.Append(" AND TypeId = ");
                sbSqlCmd.Append(strTypeID);
                sbSqlCmd.Append(" AND ModelName = '");
                sbSqlCmd.Append(EscapeSpecialCharacters(strComponentName));
                sbSqlCmd.Append("' AND ControlType = '");
                sbSqlCmd.Append(drOthrdbcomp["ControlType"].ToString().Replace("'", "''"));
                sbSqlCmd.Append("';");
              
                strQuery = sbSqlCmd.ToString();
                oDbCmd = new SQLiteCommand(ref strQuery);
                // The result is read into the cached properties table, and the last row is taken
                // as the new component. This relies on the reader adding the new row at the end.
                oDbCmd.ExecuteReader(ref oDbServer.oMemoryDb.dtMyDbComponentProperties);
                sbSqlCmd.Remove(0, sbSqlCmd.Length);
                strQuery = String.Empty;
                oDbCmd = null;
                oDbServer.oMemoryDb.dtMyDbComponentProperties.AcceptChanges();
                if (oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Count > 0)
                {
                    strNewSetOfCodesID = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows[oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Count - 1]["SetOfCodesId"].ToString();
                    DataRow drTemp = oDbServer.oMemoryDb.dtMyDbComponents.Rows.Find(strNewSetOfCodesID);
                    // A matching components row is added only if the cache lacks it, built from
                    // the new ids and the source names. AcceptChanges keeps it from looking like a
                    // pending edit.
                    if (drTemp == null)//if not exist->new record
                    {
                        DataRow drComponents = oDbServer.oMemoryDb.dtMyDbComponents.NewRow();
                        drComponents["SetOfCodesId"] = strNewSetOfCodesID;
                        drComponents["BrandId"] = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows[oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Count - 1]["BrandId"].ToString();
                        drComponents["BrandName"] = drOthrdbcomp["BrandName"].ToString();
                        drComponents["TypeId"] = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows[oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Count - 1]["TypeId"].ToString();
                        drComponents["TypeName"] = drOthrdbcomp["TypeName"].ToString();
                        drComponents["ModelName"] = strComponentName;
                        drComponents["ControlType"] = drOthrdbcomp["ControlType"].ToString();
                        drComponents["IsDelete"] = "0";
                        oDbServer.oMemoryDb.dtMyDbComponents.Rows.Add(drComponents);
                        oDbServer.oMemoryDb.dtMyDbComponents.AcceptChanges();
                        drComponents = null;
                    }
                }
                // A newly inserted brand is loaded into the brand cache, so the next copy finds it
                // by name instead of queuing another INSERT.
                if (drMyFind.Length <= 0)//if not exist ->new record
                {
                    sbSqlCmd.Append("SELECT ");
                    for (i = 0; i < oDbServer.oMemoryDb.dtMyDbBrands.Columns.Count; i++)
                    {
                        sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbBrands.Columns[i].ColumnName);
                        sbSqlCmd.Append(",");
                    }
                    sbSqlCmd.Remove(sbSqlCmd.Length - 1, 1);
                    sbSqlCmd.Append(" FROM ");
                    sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbBrands.TableName);
                    sbSqlCmd.Append(" WHERE BrandName = '");
                    sbSqlCmd.Append(EscapeSpecialCharacters(drOthrdbcomp["BrandName"].ToString()));
                    sbSqlCmd.Append("';");
                    strQuery = sbSqlCmd.ToString();
                    oDbCmd = new SQLiteCommand(ref strQuery);
                    oDbCmd.ExecuteReader(ref oDbServer.oMemoryDb.dtMyDbBrands);
                    sbSqlCmd.Remove(0, sbSqlCmd.Length);
                    strQuery = String.Empty;
                    oDbCmd = null;
                    oDbServer.oMemoryDb.dtMyDbBrands.AcceptChanges();
                }
                // Same refresh for a newly inserted type.
                if (drMyTypeFind.Length <= 0)//if not exist->new record
                {
                    sbSqlCmd.Append("SELECT ");
                    for (i = 0; i < oDbServer.oMemoryDb.dtMyDbDevTypes.Columns.Count; i++)
                    {
                        sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbDevTypes.Columns[i].ColumnName);
                        sbSqlCmd.Append(",");
                    }
                    sbSqlCmd.Remove(sbSqlCmd.Length - 1, 1);
                    sbSqlCmd.Append(" FROM ");
                    sbSqlCmd.Append(oDbServer.oMemoryDb.dtMyDbDevTypes.TableName);
                    sbSqlCmd.Append(" WHERE TypeName = '");
                    sbSqlCmd.Append(EscapeSpecialCharacters(drOthrdbcomp["TypeName"].ToString()));
                    sbSqlCmd.Append("';");
                    strQuery = sbSqlCmd.ToString();
                    oDbCmd = new SQLiteCommand(ref strQuery);
                    oDbCmd.ExecuteReader(ref oDbServer.oMemoryDb.dtMyDbDevTypes);
                    sbSqlCmd.Remove(0, sbSqlCmd.Length);
                    strQuery = String.Empty;
                    oDbCmd = null;
                    oDbServer.oMemoryDb.dtMyDbDevTypes.AcceptChanges();
                }
                drMyFind = null;
                drMyTypeFind = null;

            }
            catch (Exception ex)
            {
                // Any failure is logged, reported as E_SQL_CMD_ERR and followed by a recycle of
                // the database server.
                WriteToEventLog(ex.Message + System.Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                shRet = (short)DatabaseReturnValue.E_SQL_CMD_ERR; //Failure code

                oDbServer.RecycleDbServer();
            }
            finally
            {
                // Runs on success and on failure. Set releases the event taken at the start, so
                // waiting callers can proceed.
                sbSqlCmd = null;
                sbForOthDb = null;
                sbForMyDb = null;
                drOthrdbCompdet = null;
                drOthrdbcomp = null;
                drOthrdbfunc = null;
                oDbServer.evCriticalOpInPrg.Set();
            }

            return shRet;
        }

        #region Project synchronization methods

        /// <summary>
        /// Waits until the project synchronization thread has finished
        /// </summary>
        /// <returns>always true</returns>
        public bool IsMicroSynchComplete()
        {
            // Joins only when the thread exists and its state equals none of the listed
            // not-running values. The method returns true in every case, so callers use it as a
            // blocking wait.
            if (thrServerSynchProject != null &&
                thrServerSynchProject.ThreadState != System.Threading.ThreadState.Unstarted && thrServerSynchProject.ThreadState != System.Threading.ThreadState.Aborted &&
                thrServerSynchProject.ThreadState != System.Threading.ThreadState.AbortRequested &&
                thrServerSynchProject.ThreadState != System.Threading.ThreadState.Stopped && thrServerSynchProject.ThreadState != System.Threading.ThreadState.StopRequested)
            {
                thrServerSynchProject.Join();
            }
            return true;
        }
        /// <summary>
        /// Synchronize the database with MC Project
        /// </summary>
        public short SynchronizeMicroProject(string strProjectFilePath, out Hashtable htComponents, out byte[] byConflictTable)
        {
            // The out values are set before any early return, so callers always get an empty
            // Hashtable and a null conflict table on error.
            byConflictTable = null;
            htComponents = new Hashtable();
            if (oDbServer == null)
            {
                return (short)DatabaseReturnValue.E_SERVER_CONNECT_ERR;
            }
            // A null path is not equal to String.Empty. It reaches File.Exists, which returns
            // false, so it yields E_DB_NAME_NONEXIST.
            if (strProjectFilePath == String.Empty)
            {
                return (short)DatabaseReturnValue.E_INVALID_INPUT_VALUE;
            }
            if (!File.Exists(strProjectFilePath))
            {
                return (short)DatabaseReturnValue.E_DB_NAME_NONEXIST;
            }

            short shRetVal = (short)DatabaseReturnValue.Success;
            bool bSynchFailed = false;

            // A sync is refused while an MCF path is recorded as open. It is also refused if the
            // path matches an opened other, restore or backup database, compared
            // case-insensitively in the current culture.
            if (strOpenedMCFFilePath != String.Empty)
            {
                return (short)DatabaseReturnValue.E_MCF_OPENED_ALREADY;
            }
            if (strProjectFilePath.Equals(strOpenedOtherDbFilePath, System.StringComparison.CurrentCultureIgnoreCase))
            {
                return (short)DatabaseReturnValue.E_SKM_OPENED_ALREADY;
            }
            if (strProjectFilePath.Equals(strOpenedRestoreDbFilePath, System.StringComparison.CurrentCultureIgnoreCase))
            {
                return (short)DatabaseReturnValue.E_RESTORE_OPENED_ALREADY;
            }
            if (strProjectFilePath.Equals(strOpenedBackupDbFilePath, System.StringComparison.CurrentCultureIgnoreCase))
            {
                return (short)DatabaseReturnValue.E_BACKUP_OPENED_ALREADY;
            }

            if (thrServerSynchProject != null &&
                thrServerSynchProject.ThreadState != System.Threading.ThreadState.Unstarted && thrServerSynchProject.ThreadState != System.Threading.ThreadState.Aborted &&
                thrServerSynchProject.ThreadState != System.Threading.ThreadState.AbortRequested &&
                thrServerSynchProject.ThreadState != System.Threading.ThreadState.Stopped && thrServerSynchProject.ThreadState != System.Threading.ThreadState.StopRequested)
            {
                // Wait for a synchronization already in progress to finish
                thrServerSynchProject.Join();
            }
            // Clear removes the rows of a previous sync but keeps the table object, so the reader
            // below refills the same instance.
            if (oDbServer.dtFunctionConflicts != null)
            {
                oDbServer.dtFunctionConflicts.Clear();
            }
            else
            {
                oDbServer.dtFunctionConflicts = new DataTable("FunctionConflicts");
            }
            DataTable dtDbScheme = null;
            StringBuilder sbSqlCmd = new StringBuilder(1024);
            StringBuilder sbSqlCmdForOthDb = new StringBuilder(512);

            try
            {
                // Double quotes in the path are doubled so the path can sit inside the quoted
                // ATTACH string. A negative result counts as failure: the alias is detached and
                // E_MCF_FILE_INVALID is returned.
                string cmdText = "ATTACH DATABASE \"" + strProjectFilePath.Replace("\"", "\"\"") + "\" AS MCF_DB; ";
                SQLiteCommand oDbCmdObj = new SQLiteCommand(ref cmdText);
                shRetVal = (short)oDbCmdObj.ExecuteNonQuery();
                if (shRetVal < 0)
                {
                    cmdText = "DETACH DATABASE MCF_DB; ";
                    oDbCmdObj = new SQLiteCommand(ref cmdText);
                    oDbCmdObj.ExecuteNonQuery();
                    strOpenedMCFFilePath = String.Empty;
                    WriteToEventLog("\nFailed to connect to Project Database - Synch - Code = " + shRetVal.ToString(), EventLogEntryType.Error);
                    return (short)DatabaseReturnValue.E_MCF_FILE_INVALID;
                }
                // Clone copies only the schema of the main components table. Renaming it to the
                // view in MCF_DB makes the unfiltered Fill load every project component in that
                // shape.
                dtDbScheme = oDbServer.oMemoryDb.dtMyDbComponents.Clone();

                // The extension check happens after the attach, so a file without .MCF (in any
                // case) is detached again and rejected with E_SYNCH_INVALID_FILE.
                if (strProjectFilePath.ToUpper().EndsWith(".MCF"))
                {
                    dtDbScheme.TableName = "MCF_DB." + DatabaseConstants.DatabaseView.V_O_SetOfCodes.ToString();
                }
                else
                {
                    cmdText = "DETACH DATABASE MCF_DB; ";
                    oDbCmdObj = new SQLiteCommand(ref cmdText);
                    oDbCmdObj.ExecuteNonQuery();
                    strOpenedMCFFilePath = String.Empty;
                    return (short)DatabaseReturnValue.E_SYNCH_INVALID_FILE;
                }

                oDbServer.oMemoryDb.oSqliteAdapter.Fill(String.Empty, ref dtDbScheme);
                dtDbScheme.AcceptChanges();

                // The conflict query pairs main and project function links with the same
                // FunctionName whose Duration or IR code differ. It ends in "AND (", and one
                // clause per matched component pair is ORed inside. nLength records the length
                // before any clause is added.
                sbSqlCmd.Append("SELECT ML.CodeLinkID AS MCodeLinkID, ML.SetOfCodesID AS MSetOfCodesID, ");
                sbSqlCmd.Append("ML.CodeID AS MCodeID, ML.FunctionName AS FunctionName, ML.Duration AS MDuration, ");
                sbSqlCmd.Append("MC.Source AS MSource, MC.IRCode AS MIRCode, MC.IsRCSCode AS MIsRCSCode, ");
                sbSqlCmd.Append("PL.CodeLinkID AS PCodeLinkID, PL.SetOfCodesID AS PSetOfCodesID, ");
                sbSqlCmd.Append("PL.CodeID AS PCodeID, PL.Duration AS PDuration, ");
                sbSqlCmd.Append("PC.Source AS PSource, PC.IRCode AS PIRCode, PC.IsRCSCode AS PIsRCSCode ");
                sbSqlCmd.Append("FROM M_CodeLink ML, M_Codes MC, MCF_DB.O_CodeLink PL, MCF_DB.O_Codes PC ");
                sbSqlCmd.Append("WHERE ML.CodeId = MC.CodeId AND PL.CodeId = PC.CodeId AND ");
                sbSqlCmd.Append("ML.FunctionName = PL.FunctionName AND (ML.Duration <> PL.Duration ");
                sbSqlCmd.Append("OR MC.IrCode <> PC.IrCode) AND (");
                int nLength = sbSqlCmd.Length;
                int i;
                DataRow[] drComponents;
                for (i = 0; i < dtDbScheme.Rows.Count; i++)
                {
                    // Each project component is matched to main components by brand, type and
                    // model, leaving out control type 'PCX'. Only the first match is used.
                    drComponents = oDbServer.oMemoryDb.dtMyDbComponents.Select("BrandName = '"
                        + EscapeSpecialCharacters(dtDbScheme.Rows[i]["BrandName"].ToString()) + "' AND TypeName = '"
                        + EscapeSpecialCharacters(dtDbScheme.Rows[i]["TypeName"].ToString()) + "' AND ModelName = '"
                        + EscapeSpecialCharacters(dtDbScheme.Rows[i]["ModelName"].ToString()) + "' AND ControlType <> 'PCX'");

                    if ((drComponents != null) && (drComponents.Length > 0))
                    {
                        // Queues an UPDATE that copies GenericDelay and SpecificDelay from the
                        // matched main component into the project component.
                        sbSqlCmdForOthDb.Append("UPDATE MCF_DB.O_SetOfCodes SET GenericDelay=");
                        sbSqlCmdForOthDb.Append("(SELECT GenericDelay FROM M_SetOfCodes WHERE SetOfCodesId='");
                        sbSqlCmdForOthDb.Append(drComponents[0]["SetOfCodesId"].ToString().Replace("'", "''"));
                        sbSqlCmdForOthDb.Append("'), SpecificDelay=(SELECT SpecificDelay FROM M_SetOfCodes WHERE SetOfCodesId='");
                        sbSqlCmdForOthDb.Append(drComponents[0]["SetOfCodesId"].ToString().Replace("'", "''"));
                        sbSqlCmdForOthDb.Append("') WHERE SetOfCodesId='");
                        sbSqlCmdForOthDb.Append(dtDbScheme.Rows[i]["SetOfCodesId"].ToString().Replace("'", "''"));
                        sbSqlCmdForOthDb.Append("'; ");

                        // The key check keeps each project component once. Its value reads "Brand
                        // - Type - Model - ControlType".
                        if (!htComponents.ContainsKey(dtDbScheme.Rows[i]["SetOfCodesId"].ToString()))
                        {
                            htComponents.Add(dtDbScheme.Rows[i]["SetOfCodesId"].ToString(),
                                "" + dtDbScheme.Rows[i]["BrandName"].ToString()
                                + " - " + dtDbScheme.Rows[i]["TypeName"].ToString()
                                + " - " + dtDbScheme.Rows[i]["ModelName"].ToString()
                                + " - " + dtDbScheme.Rows[i]["ControlType"].ToString());
                        }
                        // Adds one pair clause, e.g. "(ML.SetOfCodesId = 'a' AND PL.SetOfCodesId =
                        // 'b') OR ", which limits conflicts to that main and project pair.
                        sbSqlCmd.Append("(ML.SetOfCodesId = '");
                        sbSqlCmd.Append(drComponents[0]["SetOfCodesId"].ToString().Replace("'", "''"));
                        sbSqlCmd.Append("' AND PL.SetOfCodesId = '");
                        sbSqlCmd.Append(dtDbScheme.Rows[i]["SetOfCodesId"].ToString().Replace("'", "''"));
                        sbSqlCmd.Append("') OR ");
                    }
                }

                // All delay updates run as one transaction. A negative result marks the sync as
                // failed, but the conflict query and the background thread still run.
                if (sbSqlCmdForOthDb.Length > 0)
                {
                    sbSqlCmdForOthDb.Insert(0, "BEGIN TRANSACTION; ");
                    sbSqlCmdForOthDb.Append("COMMIT; ");

                    cmdText = sbSqlCmdForOthDb.ToString();
                    oDbCmdObj = new SQLiteCommand(ref cmdText);

                    shRetVal = (short)oDbCmdObj.ExecuteNonQuery();
                    bSynchFailed = shRetVal < 0;
                    cmdText = String.Empty;
                }

                // Runs only if at least one clause was added. Removing three characters drops the
                // final "OR ", and "); " closes the group, so "...'b') OR " becomes "...'b')); ".
                // With no matches, byConflictTable stays null.
                if (sbSqlCmd.Length > nLength)
                {
                    sbSqlCmd.Remove(sbSqlCmd.Length - 3, 3);
                    sbSqlCmd.Append("); ");

                    cmdText = sbSqlCmd.ToString();
                    oDbCmdObj = new SQLiteCommand(ref cmdText);

                    // retrieve the comparison table
                    shRetVal = (short)oDbCmdObj.ExecuteReader(ref oDbServer.dtFunctionConflicts);
                    // The filled conflict table is serialized with BinaryFormatter into a byte
                    // array for the caller. The stream is disposed whether or not serialization
                    // throws.
                    if (shRetVal >= 0)
                    {
                        MemoryStream ms = new MemoryStream();
                        try
                        {
                            BinaryFormatter bfm = new BinaryFormatter();
                            bfm.Serialize(ms, oDbServer.dtFunctionConflicts);
                            byConflictTable = ms.ToArray();
                        }
                        finally
                        {
                            if (ms != null)
                            {
                                ms.Dispose();
                            }
                        }
                    }

                }

                // The copy of project components runs on a background thread with AboveNormal
                // priority, after this method has returned. MCF_DB is left attached on this path.
                // Callers wait for the thread with IsMicroSynchComplete.
                thrServerSynchProject = new Thread(new ThreadStart(oDbServer.AddComponentFromProjectDatabase));
                thrServerSynchProject.IsBackground = true;
                thrServerSynchProject.Priority = ThreadPriority.AboveNormal;
                thrServerSynchProject.Start();
            }
            catch (Exception ex)
            {
                WriteToEventLog(ex.Message + System.Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                bSynchFailed = true;
            }

            // Returns E_SQL_CMD_ERR if the delay update failed or an exception was caught, and 0
            // otherwise. A negative result from the conflict read alone does not change the
            // result.
            return bSynchFailed ? (short)DatabaseReturnValue.E_SQL_CMD_ERR : (short)0;
        }

        #endregion
    }
}
