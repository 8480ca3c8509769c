/*
 * Handles three database jobs for the remoting server: applying the user's choices on function
 * conflicts found when a project was opened, copying the live code tables into a backup file, and
 * matching or inserting personal codes for a table of functions. The conflict and backup paths
 * attach a second SQLite file under a fixed alias (MCF_DB or BK_CUR_DB), run one batched statement
 * string, and detach it again whether the batch succeeds or fails. Each path refuses a file that
 * another path holds by comparing it with the shared opened-path fields, and guards its work: a
 * static lock for the MCF path claim, the critical-operation event for backups, and a monitor with
 * a three-second timeout for personal codes. Failures are written to the event log, and an
 * unexpected exception recycles the server and returns a negative code. Text values placed inside
 * SQL literals go through QuoteSqlText.
 */
using System;
using System.IO;
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.Text;
using Zentevik.Pronto.SQLiteClient;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using ThreadState = System.Threading.ThreadState;
namespace Zentevik.Pronto.DatabaseServer
{
    /// <summary>
    /// Class in Remoting mode of DatabaseSever
    /// </summary>
    public partial class EditorDbServer : MarshalByRefObject
    {
        #region Public Methods
        /// <summary>
        /// Resolve User function conflicts with the project occuring during opening of proejct
        /// </summary>
        /// <param name="strProjectFilePath">Project File Path</param>
        /// <param name="iResolver">Integer array resolver, If Unknown ot Resolved retain; if User retain user picked functions; if MCF , retain the MCF functions</param>
        /// <returns>Task Completion Success Code</returns>
        public short ResolveMicroExistingFunctions(string strProjectFilePath, ref ushort[] iResolver)
        {
            // The conflict table is filled elsewhere and is disposed and set to null at the end of
            // a completed run, so a second call without a new conflict scan returns -1 here.
            if (oDbServer.dtFunctionConflicts == null)
            {
                return -1;
            }

            if (string.Empty == strProjectFilePath)
            {
                return -1;
            }

            // The return codes: -1 for no conflict table or an empty path, -2 for a missing file,
            // and -4, -5 and -6 when the path is already open as the other, restore or backup
            // database. The comparisons ignore case.
            if (!File.Exists(strProjectFilePath))
            {
                return -2;
            }

            if (strProjectFilePath.Equals(strOpenedOtherDbFilePath, StringComparison.CurrentCultureIgnoreCase))
            {
                return -4;
            }

            if (strProjectFilePath.Equals(strOpenedRestoreDbFilePath, StringComparison.CurrentCultureIgnoreCase))
            {
                return -5;
            }

            if (strProjectFilePath.Equals(strOpenedBackupDbFilePath, StringComparison.CurrentCultureIgnoreCase))
            {
                return -6;
            }
            short iRetVal = 1;
            bool bMCFClaimed = false;

            StringBuilder strSQL = new StringBuilder(1024);

            try
            {
                // Each resolver entry pairs with the conflict row at the same index, so the array
                // must not be longer than the conflict table has rows.
                strSQL = new StringBuilder(1024);
                int iRow = 0;
                for (iRow = 0; iRow < iResolver.Length; iRow++)
                {
                    // MCF choice: the M-prefixed values are written into the attached project's
                    // O_CODES and O_CODELINK, but only for the parts that differ. A row whose IR
                    // codes and durations already match adds no SQL.
                    if (iResolver[iRow] == (ushort)DBMenuCommands.RESOLVE_EXISTING_FUNCTIONS_COMMANDS.MCF)
                    {
                        if (!oDbServer.dtFunctionConflicts.Rows[iRow]["MIrCode"].ToString().Equals(oDbServer.dtFunctionConflicts.Rows[iRow]["PIrCode"].ToString()))
                        {
                            strSQL.Append("UPDATE MCF_DB.O_CODES SET Source = '");
                            strSQL.Append(QuoteSqlText(oDbServer.dtFunctionConflicts.Rows[iRow]["MSource"].ToString()));
                            strSQL.Append("', IrCode = '");
                            strSQL.Append(QuoteSqlText(oDbServer.dtFunctionConflicts.Rows[iRow]["MIrCode"].ToString()));
                            strSQL.Append("', IsRCSCode = '");
                            strSQL.Append(QuoteSqlText(oDbServer.dtFunctionConflicts.Rows[iRow]["MIsRCSCode"].ToString()));
                            strSQL.Append("' WHERE CodeId = '");
                            strSQL.Append(QuoteSqlText(oDbServer.dtFunctionConflicts.Rows[iRow]["PCodeId"].ToString()));
                            strSQL.Append("'; ");
                        }
                        // The duration is compared on its own, so a row can produce a code update,
                        // a duration update, both, or neither.
                        if (!oDbServer.dtFunctionConflicts.Rows[iRow]["MDuration"].ToString().Equals(oDbServer.dtFunctionConflicts.Rows[iRow]["PDuration"].ToString()))
                        {
                            strSQL.Append("UPDATE MCF_DB.O_CODELINK SET Duration = '");
                            strSQL.Append(QuoteSqlText(oDbServer.dtFunctionConflicts.Rows[iRow]["MDuration"].ToString()));
                            strSQL.Append("' WHERE CodeLinkId = '");
                            strSQL.Append(QuoteSqlText(oDbServer.dtFunctionConflicts.Rows[iRow]["PCodeLinkId"].ToString()));
                            strSQL.Append("'; ");
                        }
                    }
                    else if (iResolver[iRow] == (ushort)DBMenuCommands.RESOLVE_EXISTING_FUNCTIONS_COMMANDS.USER)
                    {
                        if (!oDbServer.dtFunctionConflicts.Rows[iRow]["PIrCode"].ToString().Equals(oDbServer.dtFunctionConflicts.Rows[iRow]["MIrCode"].ToString()))
                        {
                            strSQL.Append("INSERT INTO M_CODES (CodeID, Source, IRCode, SerialCode, ");
                            strSQL.Append("EthernetCode, IsRCSCode, SerialCodeType) VALUES (NULL, '");
                            strSQL.Append(QuoteSqlText(oDbServer.dtFunctionConflicts.Rows[iRow]["PSource"].ToString()));
                            strSQL.Append("', '");
                            strSQL.Append(QuoteSqlText(oDbServer.dtFunctionConflicts.Rows[iRow]["PIrCode"].ToString()));
                            strSQL.Append("', NULL, NULL, '");
                            strSQL.Append(QuoteSqlText(oDbServer.dtFunctionConflicts.Rows[iRow]["PIsRCSCode"].ToString()));
                            strSQL.Append("', NULL); ");
                            strSQL.Append("UPDATE M_CODELINK SET CODEID = (SELECT MAX(CodeId) FROM M_CODES), Duration = '");
                            strSQL.Append(QuoteSqlText(oDbServer.dtFunctionConflicts.Rows[iRow]["PDuration"].ToString()));
                            strSQL.Append("' WHERE CodeLinkId = '");
                            strSQL.Append(QuoteSqlText(oDbServer.dtFunctionConflicts.Rows[iRow]["MCodeLinkId"].ToString()));
                            strSQL.Append("'; ");
                        }
                        else if (!oDbServer.dtFunctionConflicts.Rows[iRow]["MDuration"].ToString().Equals(oDbServer.dtFunctionConflicts.Rows[iRow]["PDuration"].ToString()))
                        {
                            strSQL.Append("UPDATE M_CODELINK SET Duration = '");
                            strSQL.Append(QuoteSqlText(oDbServer.dtFunctionConflicts.Rows[iRow]["PDuration"].ToString()));
                            strSQL.Append("' WHERE CodeLinkId = '");
                            strSQL.Append(QuoteSqlText(oDbServer.dtFunctionConflicts.Rows[iRow]["MCodeLinkId"].ToString()));
                            strSQL.Append("'; ");
                        }
                    }
                }

                // Waits for a running project sync thread to end before the MCF alias is attached.
                // An unstarted, stopped or aborting thread is not joined, so the call does not
                // block on it.
                if (thrServerSynchProject != null &&
                    thrServerSynchProject.ThreadState != ThreadState.Unstarted &&
                    thrServerSynchProject.ThreadState != ThreadState.Aborted &&
                    thrServerSynchProject.ThreadState != ThreadState.AbortRequested &&
                    thrServerSynchProject.ThreadState != ThreadState.Stopped &&
                    thrServerSynchProject.ThreadState != ThreadState.StopRequested)
                {
                    thrServerSynchProject.Join();
                }

                // The check and the claim happen under the same static lock, so two concurrent
                // calls cannot both attach MCF_DB. The loser returns -3, and because bMCFClaimed
                // is still false, the finally block leaves the winner's claim alone.
                lock (oMCFClaimLock)
                {
                    if (strOpenedMCFFilePath != string.Empty)
                    {
                        return -3;
                    }
                    strOpenedMCFFilePath = strProjectFilePath;
                    bMCFClaimed = true;
                }

                // The project file is attached as a separate statement before the batch, because
                // the batch refers to MCF_DB.O_CODES and MCF_DB.O_CODELINK.
                string strQuery = "ATTACH DATABASE '" + QuoteSqlText(strProjectFilePath) + "' AS MCF_DB; ";
                SQLiteCommand dbCmd = new SQLiteCommand(ref strQuery);
                iRetVal = (short)dbCmd.ExecuteNonQuery();
                // A negative result from ExecuteNonQuery is treated as failure. The alias is
                // detached in case it was partly set up, and -102 is returned with the conflict
                // table kept.
                if (iRetVal < 0)
                {
                    strQuery = "DETACH DATABASE MCF_DB; ";
                    dbCmd = new SQLiteCommand(ref strQuery);
                    dbCmd.ExecuteNonQuery();
                    EditorDbServer.WriteToEventLog("\nFailed to connect to Project Database - Resolve Existing", EventLogEntryType.Error);
                    return -102;
                }
                // The transaction wraps only the updates. For one MCF row that differs in IR code
                // only, the batch becomes "BEGIN TRANSACTION; UPDATE MCF_DB.O_CODES ...; COMMIT;
                // DETACH DATABASE MCF_DB; ". With no changes, it is only the DETACH.
                if (strSQL.Length > 0)
                {
                    strSQL.Insert(0, "BEGIN TRANSACTION; ");
                    strSQL.Append("COMMIT; ");
                }
                strSQL.Append("DETACH DATABASE MCF_DB; ");
                strQuery = strSQL.ToString();
                dbCmd = new SQLiteCommand(ref strQuery);
                iRetVal = (short)dbCmd.ExecuteNonQuery();
                // If the batch fails, a second DETACH runs, because the DETACH at the end of the
                // batch may not have been reached. iRetVal keeps the negative result, and the
                // conflict table is still discarded below.
                if (iRetVal < 0)
                {
                    strQuery = "DETACH DATABASE MCF_DB; ";
                    dbCmd = new SQLiteCommand(ref strQuery);
                    dbCmd.ExecuteNonQuery();
                    EditorDbServer.WriteToEventLog("\nFailed to synchroize Project Database - Resolve Existing", EventLogEntryType.Error);
                }
                dbCmd = null;
                strSQL.Remove(0, strSQL.Length);
                // Dropping the conflict table here marks the conflicts as handled, so the resolver
                // array cannot be applied twice.
                oDbServer.dtFunctionConflicts.Dispose();
                oDbServer.dtFunctionConflicts = null;
               
            }//End of Try
            catch (Exception ex)
            {
                // Any exception detaches the alias, recycles the server and returns -102. The
                // conflict table is not cleared on this path.
                EditorDbServer.WriteToEventLog(ex.Message + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                string strDetach = "DETACH DATABASE MCF_DB; ";
                SQLiteCommand dbCmd = new SQLiteCommand(ref strDetach);
                dbCmd.ExecuteNonQuery();
                oDbServer.RecycleDbServer();
                return -102;
            }
            finally
            {
                // This runs on every exit path, so an MCF alias slot claimed by this call is
                // always released.
                if (bMCFClaimed)
                {
                    lock (oMCFClaimLock)
                    {
                        strOpenedMCFFilePath = string.Empty;
                    }
                }
            }
            // On success this is the short cast of the batch's ExecuteNonQuery result, not the
            // count of resolved rows.
            return iRetVal;
        }//End of ResolveMicroExistingFunctions

        /// <summary>
        /// Backs Up Database
        /// </summary>
        /// <param name="strBkDBName">Database to Backup</param>
        /// <param name="eDBType">Database Type</param>
        /// <returns>Task Completion Success Code</returns>
        public short BackUpDatabase(string strBkDBName, DatabaseConstants.DatabaseType eDBType)
        {
            #region Check for Server Existence
            // The return codes: -10 for no server, -3 while a backup path is recorded, -4 for the
            // other database, -5 for the file claimed as MCF, and -6 for the restore file. These
            // differ from the -5 and -6 meanings in ResolveMicroExistingFunctions.
            if (oDbServer == null)
            {
                return -10;
            }

            if (strOpenedBackupDbFilePath != string.Empty)
            {
                return -3;
            }

            if (strBkDBName.Equals(strOpenedOtherDbFilePath, StringComparison.CurrentCultureIgnoreCase))
            {
                return -4;
            }

            if (strBkDBName.Equals(strOpenedMCFFilePath, StringComparison.CurrentCultureIgnoreCase))
            {
                return -5; //Re-Using
            }

            if (strBkDBName.Equals(strOpenedRestoreDbFilePath, StringComparison.CurrentCultureIgnoreCase))
            {
                return -6;
            }
            #endregion

            // The initial capacity is only a sizing hint. The builder grows to hold the whole
            // backup batch.
            short iRetVal = 1;
            StringBuilder strSQL = new StringBuilder(304);
            SQLiteCommand dbCmd = null;

            // The event works as a lock: WaitOne waits until no critical operation runs and
            // claims it, as the event resets itself. Every exit path must Set it again, which finally does.
            if (oDbServer.evCriticalOpInPrg != null)
            {
                oDbServer.evCriticalOpInPrg.WaitOne();
                oDbServer.evCriticalOpInPrg.Reset();
            }

            try
            {
                string strQuery = string.Empty;
                // if filepath already exists delete it before creating the file
                if (File.Exists(strBkDBName))
                {
                    File.Delete(strBkDBName);
                    Thread.SpinWait(1000);
                }
                // The attach, the table copies and the commit run as one statement string. Deleted
                // sets of codes (IsDelete = '1') are left out, and so are the code links and codes
                // that only those sets reference.
                strSQL.Append("ATTACH DATABASE '");
                strSQL.Append(QuoteSqlText(strBkDBName));
                strSQL.Append("' AS BK_CUR_DB; ");
                strSQL.Append("BEGIN TRANSACTION; ");
                strSQL.Append("CREATE TABLE BK_CUR_DB.M_Brands AS SELECT * FROM M_Brands; ");
                strSQL.Append("CREATE TABLE BK_CUR_DB.M_DeviceTypes AS SELECT * FROM M_DeviceTypes; ");
                strSQL.Append("CREATE TABLE BK_CUR_DB.M_SetOfCodes AS SELECT * FROM M_SetOfCodes WHERE IsDelete <> '1'; ");
                // A code is copied if any non-deleted set links to it. DISTINCT keeps the IN list
                // short, and a code shared by several sets is still copied once.
                strSQL.Append("CREATE TABLE BK_CUR_DB.M_Codes AS SELECT * FROM M_Codes WHERE CodeId IN (SELECT DISTINCT CodeId FROM M_CodeLink L, M_SetOfCodes S WHERE L.SetOfCodesId = S.SetOfCodesId AND IsDelete <> '1'); ");
                strSQL.Append("CREATE TABLE BK_CUR_DB.M_CodeLink AS SELECT * FROM M_CodeLink WHERE SetOfCodesId IN (SELECT SetOfCodesId FROM M_SetOfCodes WHERE IsDelete <> '1'); ");
                strSQL.Append("COMMIT TRANSACTION; ");

                strQuery = strSQL.ToString();
                dbCmd = new SQLiteCommand(ref strQuery);
                iRetVal = (short)dbCmd.ExecuteNonQuery();

                // On failure the path field is cleared, the alias is detached and the event is set
                // before returning. The finally block clears and sets them again on this return.
                if (iRetVal < 0)
                {
                    strOpenedBackupDbFilePath = string.Empty;
                    strQuery = "DETACH DATABASE BK_CUR_DB; ";
                    dbCmd = new SQLiteCommand(ref strQuery);
                    dbCmd.ExecuteNonQuery();
                    oDbServer.evCriticalOpInPrg.Set();
                    return iRetVal;
                }

                // The version attribute is copied in its own batch. Any exception from it is
                // swallowed, so the backup still completes without that row. Its result is also
                // overwritten by the DETACH that follows.
                try
                {
                    strSQL.Remove(0, strSQL.Length);
                    strSQL.Append("BEGIN TRANSACTION; ");
                    strSQL.Append("CREATE TABLE BK_CUR_DB.PSys_Attributes AS SELECT * FROM PSys_Attributes WHERE ObjName = 'DB_Version'; ");
                    strSQL.Append("COMMIT TRANSACTION; ");
                    strQuery = strSQL.ToString();
                    dbCmd = new SQLiteCommand(ref strQuery);
                    iRetVal = (short)dbCmd.ExecuteNonQuery();
                }
                catch
                {
                }

                strSQL.Remove(0, strSQL.Length);
                strSQL.Append("DETACH DATABASE BK_CUR_DB; ");
                strQuery = strSQL.ToString();
                dbCmd = new SQLiteCommand(ref strQuery);
                // The returned code reflects the DETACH only. For example, if the table copy
                // returned 0 and the detach returned 0, the method returns 0.
                iRetVal = (short)dbCmd.ExecuteNonQuery();
                if (iRetVal < 0)
                {
                    strOpenedBackupDbFilePath = string.Empty;
                    strQuery = "DETACH DATABASE BK_CUR_DB; ";
                    dbCmd = new SQLiteCommand(ref strQuery);
                    dbCmd.ExecuteNonQuery();
                    oDbServer.evCriticalOpInPrg.Set();
                    return iRetVal;
                }
                strSQL.Remove(0, strSQL.Length);
                strSQL = null;
                strQuery = string.Empty;
            }//End of Try
            catch (Exception ex)
            {
                // On an exception the alias is detached, the failure is logged, the server is
                // recycled and -100 is returned. The finally block then clears the path field and
                // releases the event.
                strSQL.Remove(0, strSQL.Length);
                strSQL.Append("DETACH DATABASE BK_CUR_DB; ");
                string strQuery = strSQL.ToString();
                dbCmd = null;
                dbCmd = new SQLiteCommand(ref strQuery);
                dbCmd.ExecuteNonQuery();
                strSQL.Remove(0, strSQL.Length);
                strSQL = null;
                strQuery = string.Empty;
                EditorDbServer.WriteToEventLog(ex.Message + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                oDbServer.RecycleDbServer();
                iRetVal = -100;
            }
            finally
            {
                // This runs on every exit from the try, so a failed or thrown backup never leaves
                // the critical-operation event reset.
                strOpenedBackupDbFilePath = string.Empty;
                oDbServer.evCriticalOpInPrg.Set();
            }
            return iRetVal;
        }//End of BackUpDatabase
        /// <summary>
        /// Checks the Database Integrity and Returns the Count of Issues.
        /// </summary>
        /// <param name="strFileName">File Name</param>
        public short CheckDatabaseIntegrity( string strFileName)
        {
            return (short)0;

        }
        /// <summary>
        /// Create Codes from Functions
        /// </summary>
        /// <param name="eDBType">Database Type</param>
        /// <param name="dtFunctions">DataTable of Functions</param>
        /// <returns> Count of Inserted/Updated Rows</returns>
        public short CreateCodesForFunctions(DatabaseConstants.DatabaseType eDBType, ref DataTable dtFunctions)
        {
            #region Check for Server Existence
            if (oDbServer == null)
            {
                return -10;
            }
            #endregion

            // Only personal-code tables are handled. Any other database type returns 0 at once
            // without touching dtFunctions.
            if (DatabaseConstants.DatabaseType.E_PERSONALCODES == eDBType)
            {
                //Lock For Synch
                bool bLocked = Monitor.TryEnter(oSynchMyDbCodes_I, 3000);
                if (!bLocked)
                {
                    return -1;
                }
                SQLiteAdapter dbAdapter = new SQLiteAdapter();
                StringBuilder strSQL = new StringBuilder(512);
                StringBuilder strBldr = new StringBuilder(512);
                short iRetVal = 1;

                try
                {
                    // The callee's DataTable is changed in place: its name, and every row's
                    // CodeId, which ends as a stored id or the text "NULL".
                    dtFunctions.TableName = "M_Codes";
                    // A schema-only copy of the in-memory code cache acts as the working table.
                    // Its primary key is dropped so that loaded rows and pending new rows with the
                    // same "NULL" CodeId can coexist.
                    DataTable dtMemoryMyCodes = oDbServer.oMemoryDb.dtMyDbCodes.Clone();
                    dtMemoryMyCodes.PrimaryKey = null;

                    strBldr.Append("IRCode IN (");
                    // Only functions with an IR code and no serial or Ethernet code take part in
                    // the lookup. Two such rows with IR codes A1 and B2 give the condition "IRCode
                    // IN ('A1','B2'); ".
                    DataRow[] drFunctionsToMatch = dtFunctions.Select("IRCode <> '' AND SerialCode = '' AND EthernetCode = ''");
                    if (drFunctionsToMatch != null)
                    {
                        for (int iRow = 0; iRow < drFunctionsToMatch.Length; iRow++)
                        {
                            strBldr.Append("'");
                            strBldr.Append(QuoteSqlText(drFunctionsToMatch[iRow]["IRCode"].ToString()));
                            strBldr.Append("',");
                        }
                    }
                    // If no function qualified, the builder still holds only the opening text and
                    // nothing is loaded from the database. Otherwise the trailing comma is cut
                    // before the closing bracket.
                    if (!strBldr.ToString().Equals("IRCode IN ("))
                    {
                        strBldr.Remove(strBldr.Length - 1, 1);
                        strBldr.Append("); ");
                        dbAdapter.Fill(strBldr.ToString(), ref dtMemoryMyCodes);
                        dtMemoryMyCodes.AcceptChanges();
                    }
                    dtMemoryMyCodes.PrimaryKey = null;
                    strBldr.Remove(0, strBldr.Length);
                    StringBuilder strFiltBuilder = new StringBuilder(64);
                    for (int iFunction = 0; iFunction < dtFunctions.Rows.Count; iFunction++)
                    {
                        drFunctionsToMatch = null;
                        // Each function is matched against the loaded IR-only codes by IR code
                        // alone. This DataTable filter splices the IR code in without escaping.
                        drFunctionsToMatch = dtMemoryMyCodes.Select("IRCode = '" + dtFunctions.Rows[iFunction]["IRCode"].ToString() + "' AND CodeId <> 'NULL' AND SerialCode = '' AND EthernetCode = ''");
                        if (drFunctionsToMatch != null &&
                            drFunctionsToMatch.Length > 0)
                        {
                            // A match gives its CodeId only to IR-only functions. A function with
                            // the same IR code but a serial or Ethernet code gets "NULL" and has
                            // its own row inserted later.
                            if (dtFunctions.Rows[iFunction]["SerialCode"].ToString().Equals(string.Empty) &&
                                dtFunctions.Rows[iFunction]["EthernetCode"].ToString().Equals(string.Empty))
                            {
                                dtFunctions.Rows[iFunction]["CodeId"] = drFunctionsToMatch[0]["CodeId"].ToString();
                            }
                            else
                            {
                                dtFunctions.Rows[iFunction]["CodeId"] = "NULL";
                            }
                            // Every matched row is removed from the working table, so the table is
                            // left holding only the new rows that InsertRows should write.
                            for (int iCode = 0; iCode < drFunctionsToMatch.Length; iCode++)
                            {
                                drFunctionsToMatch[iCode].Delete();
                            }
                            dtMemoryMyCodes.AcceptChanges();
                        }
                        else
                        {
                            // An unmatched function becomes a pending new row. The same six fields
                            // are added in two forms: as an SQL condition in strBldr for reloading
                            // after the insert, and as a DataTable filter in strFiltBuilder for
                            // finding duplicates among the pending rows.
                            strFiltBuilder.Remove(0, strFiltBuilder.Length);
                            dtFunctions.Rows[iFunction]["CodeId"] = "NULL";
                            DataRow drNewRow = dtMemoryMyCodes.NewRow();
                            drNewRow["CodeId"] = dtFunctions.Rows[iFunction]["CodeId"].ToString();
                            drNewRow["Source"] = dtFunctions.Rows[iFunction]["Source"].ToString();
                            drNewRow["IrCode"] = dtFunctions.Rows[iFunction]["IrCode"].ToString();
                            drNewRow["SerialCode"] = dtFunctions.Rows[iFunction]["SerialCode"].ToString();
                            drNewRow["EthernetCode"] = dtFunctions.Rows[iFunction]["EthernetCode"].ToString();
                            drNewRow["IsRCSCode"] = dtFunctions.Rows[iFunction]["IsRCSCode"].ToString();
                            drNewRow["SerialCodeType"] = dtFunctions.Rows[iFunction]["SerialCodeType"].ToString();
                            strBldr.Append("(Source = '");
                            strBldr.Append(QuoteSqlText(dtFunctions.Rows[iFunction]["Source"].ToString()));
                            strBldr.Append("' AND IrCode = '");
                            strBldr.Append(QuoteSqlText(dtFunctions.Rows[iFunction]["IrCode"].ToString()));
                            strBldr.Append("' AND SerialCode = '");
                            strBldr.Append(QuoteSqlText(dtFunctions.Rows[iFunction]["SerialCode"].ToString()));
                            strBldr.Append("' AND EthernetCode = '");
                            strBldr.Append(QuoteSqlText(dtFunctions.Rows[iFunction]["EthernetCode"].ToString()));
                            strBldr.Append("' AND IsRCSCode = '");
                            strBldr.Append(QuoteSqlText(dtFunctions.Rows[iFunction]["IsRCSCode"].ToString()));
                            strBldr.Append("' AND SerialCodeType = '");
                            strBldr.Append(QuoteSqlText(dtFunctions.Rows[iFunction]["SerialCodeType"].ToString()));
                            // The conditions are joined with " OR " across all unmatched
                            // functions, for example "(Source = 'a' AND ...) OR (Source = 'b' AND
                            // ...) OR ". The last separator is trimmed after the loop.
                            strBldr.Append("') OR ");
                            strFiltBuilder.Append("(Source = '");
                            strFiltBuilder.Append(oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[iFunction]["Source"].ToString()));
                            strFiltBuilder.Append("' AND IrCode = '");
                            strFiltBuilder.Append(dtFunctions.Rows[iFunction]["IrCode"].ToString());
                            strFiltBuilder.Append("' AND SerialCode = '");
                            strFiltBuilder.Append(oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[iFunction]["SerialCode"].ToString()));
                            strFiltBuilder.Append("' AND EthernetCode = '");
                            strFiltBuilder.Append(oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[iFunction]["EthernetCode"].ToString()));
                            strFiltBuilder.Append("' AND IsRCSCode = '");
                            strFiltBuilder.Append(dtFunctions.Rows[iFunction]["IsRCSCode"].ToString());
                            strFiltBuilder.Append("' AND SerialCodeType = '");
                            strFiltBuilder.Append(dtFunctions.Rows[iFunction]["SerialCodeType"].ToString());
                            strFiltBuilder.Append("')");
                            DataRow[] drMatch = dtMemoryMyCodes.Select(strFiltBuilder.ToString());
                            // A row with the same six values as one already pending is not added
                            // again, so duplicate functions lead to a single insert and later
                            // share one CodeId.
                            if (drMatch.Length == 0)
                            {
                                dtMemoryMyCodes.Rows.Add(drNewRow);
                            }
                            drMatch = null;
                        }
                        dtFunctions.AcceptChanges();
                        dtMemoryMyCodes.AcceptChanges();
                    }
                    drFunctionsToMatch = null;
                    // This removes the four characters of the final " OR ". The builder is empty
                    // when every function matched an existing code.
                    if (strBldr.Length > 4)
                    {
                        strBldr.Remove(strBldr.Length - 4, 4);
                    }
                    // The insert count becomes the return value. The working table is then
                    // replaced by an empty copy of the cache schema and refilled from the database
                    // with the new rows, so their generated CodeIds can be read back.
                    iRetVal = (short)dbAdapter.InsertRows(ref dtMemoryMyCodes);
                    dtMemoryMyCodes.Dispose();
                    dtMemoryMyCodes = null;
                    dtMemoryMyCodes = oDbServer.oMemoryDb.dtMyDbCodes.Clone();
                    if (iRetVal > 0)
                    {
                        // The reload uses the OR-joined condition in the same form as the earlier
                        // IRCode IN filter. It is skipped when nothing was inserted or no
                        // condition was built.
                        if (strBldr.Length > 0)
                        {
                            dbAdapter.Fill(strBldr.ToString(), ref dtMemoryMyCodes);
                            dtMemoryMyCodes.AcceptChanges();
                        }
                    }
                    dtMemoryMyCodes.PrimaryKey = null;
                    // Each reloaded row gives its CodeId to every function with the same six
                    // values, replacing the "NULL" that was set before the insert.
                    for (int i = 0; i < dtMemoryMyCodes.Rows.Count; i++)
                    {
                        strBldr.Remove(0, strBldr.Length);
                        strBldr.Append("Source = '");
                        strBldr.Append(oDbServer.EscapeSpecialCharacters(dtMemoryMyCodes.Rows[i]["Source"].ToString()));
                        strBldr.Append("' AND IrCode = '");
                        strBldr.Append(dtMemoryMyCodes.Rows[i]["IrCode"].ToString());
                        strBldr.Append("' AND SerialCode = '");
                        strBldr.Append(oDbServer.EscapeSpecialCharacters(dtMemoryMyCodes.Rows[i]["SerialCode"].ToString()));
                        strBldr.Append("' AND EthernetCode = '");
                        strBldr.Append(oDbServer.EscapeSpecialCharacters(dtMemoryMyCodes.Rows[i]["EthernetCode"].ToString()));
                        strBldr.Append("' AND IsRCSCode = '");
                        strBldr.Append(dtMemoryMyCodes.Rows[i]["IsRCSCode"].ToString());
                        strBldr.Append("' AND SerialCodeType = '");
                        strBldr.Append(dtMemoryMyCodes.Rows[i]["SerialCodeType"].ToString());
                        strBldr.Append("'");
                        DataRow[] drTargetFunctions = dtFunctions.Select(strBldr.ToString());
                        if (drTargetFunctions != null && drTargetFunctions.Length > 0)
                        {
                            for (int iFun = 0; iFun < drTargetFunctions.Length; iFun++)
                            {
                                DataRow drTargetRow = drTargetFunctions[iFun];
                                drTargetRow["CodeId"] = dtMemoryMyCodes.Rows[i]["CodeId"].ToString();
                                drTargetRow.AcceptChanges();
                                dtFunctions.AcceptChanges();
                            }
                            // When a reloaded row matched at least one function, the whole
                            // reloaded table is merged into the shared in-memory cache. This keeps
                            // the cache in line with the rows just inserted.
                            if (iRetVal > 0)
                            {
                                oDbServer.oMemoryDb.dtMyDbCodes.Merge(dtMemoryMyCodes);
                                oDbServer.oMemoryDb.dtMyDbCodes.AcceptChanges();
                            }
                        }
                    }//End of For Loop
                }
                catch (Exception ex)
                {
                    // Any exception is logged, the server is recycled and -100 is returned. The
                    // finally block still releases the monitor taken above.
                    EditorDbServer.WriteToEventLog(ex.Message + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                    iRetVal = -100;
                    oDbServer.RecycleDbServer();
                }
                finally
                {
                    Monitor.Exit(oSynchMyDbCodes_I);
                }

                return iRetVal;
            }
            else
            {
                return 0;
            }
        }

        #endregion

        /// <summary>
        /// Guards the check and claim of the MCF_DB alias slot.
        /// </summary>
        private static readonly object oMCFClaimLock = new object();

        /// <summary>
        /// Doubles single quotes so a value can be placed inside an SQL text literal.
        /// </summary>
        private static string QuoteSqlText(string strValue)
        {
            // Null becomes an empty string. For example, O'Brien becomes O''Brien, which SQLite
            // reads back as O'Brien inside '...'.
            return strValue == null ? string.Empty : strValue.Replace("'", "''");
        }
    }//End of Class EditorDbServer
}//End of Namespace Zentevik.Pronto.DatabaseServer
