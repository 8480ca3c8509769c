/*
 * Copies one component, identified by its set-of-codes ID, from the factory database into the
 * user's database. It reads the factory rows from the DbInMemory cache, loading them from SQLite
 * when they are absent. It then builds one SQL batch that adds any missing brand and device type,
 * a new set-of-codes row, and one code row plus one code link row per function. The batch runs in
 * a single transaction, and afterwards the cached user tables are reloaded so they show the new
 * rows. The work goes through the static instance oDbServer and is serialized with other critical
 * operations by the evCriticalOpInPrg event. The result is the cast ExecuteNonQuery result, 0 when
 * a matching PCX component already exists, or -100 after any exception.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using Zentevik.Pronto.SQLiteClient;

namespace Zentevik.Pronto.DatabaseServer
{
    [Serializable]
    public partial class EditorDbServer : System.MarshalByRefObject
    {
        #region Private Members

        /// <summary>
        /// Cache of factory and user tables, plus the SQLite adapter used to top them up; the
        /// method below reaches it through oDbServer, not through this.
        /// </summary>
        private DbInMemory oMemoryDb = null;
        /// <summary>
        /// Static instance that the method below works on; the constructor is private, so instances
        /// can only come from inside the class.
        /// </summary>
        private static EditorDbServer oDbServer = null;

        private string strOtherDbPath = string.Empty;

        // For synchronizing methods of this class
        private readonly object oSynchMyDbFunctions_I = new object();
        private readonly object oSynchMyDbFunctions_U = new object();

        private readonly object oSynchMyDbCodes_I = new object();
        private readonly object oSynchMyDbCodes_U = new object();

        private DataTable dtFunctionConflicts = null;

        /// <summary>
        /// Gate for critical operations: callers wait on it before working and set it again when
        /// done; while it is null no gating happens.
        /// </summary>
        private System.Threading.AutoResetEvent evCriticalOpInPrg;

        private string strOpenedOtherDbFilePath = string.Empty;
        private string strOpenedBackupDbFilePath = string.Empty;
        private string strOpenedRestoreDbFilePath = string.Empty;
        private string strOpenedMCFFilePath = string.Empty;
        private static string strApplicationName = string.Empty;

        /// <summary>
        /// Cached factory database version; null means it has not been read yet.
        /// </summary>
        private float? fdbVersion = null;

        private EditorDbServer()
        {
            // The field is static, so each new instance writes the same value over it.
            strApplicationName = "Pronto Data Server";
        }
        #endregion

        #region Properties
        /// <summary>
        /// On the first read, calls GetDatabaseVersion and stores its output in fdbVersion; later
        /// reads return the stored value without a database call.
        /// </summary>
        public float FactorydbVersion
        {
            get
            {
                if (fdbVersion == null)
                {
                    float dbVersion;
                    GetDatabaseVersion("", out dbVersion);
                    fdbVersion = dbVersion;
                }
                // The cast cannot fail here, because the branch above fills the field whenever it
                // was null.
                return (float)fdbVersion;
            }
        }
        #endregion

        #region Public Operations

        /// <summary>
        /// Returns 0 without writing anything if the user database already holds a PCX component
        /// with the same brand, type, model and control type; otherwise the new ID is passed back
        /// through strNewSetOfCodesID, and stays empty if the reload finds no new row.
        /// </summary>
        public short AddComponentToMyDatabaseFromFactoryDatabase(string strSetOfCodesID, out string strNewSetOfCodesID)
        {
            string strBrandID = string.Empty;
            string strDevTypeID = string.Empty;
            string strBrandName = string.Empty;
            string strTypeName = string.Empty;
            string strModelName = string.Empty;
            string strControlType = string.Empty;

            // Stays 1 only if the method fails to reach the batch execution without throwing,
            // which the code below does not allow; normally it is replaced by the execution result
            // or -100.
            short hResult = 1;
            DataRow drFactoryCompProp = null;
            DataRow drRequiredComp = null;
            DataRow[] drFunction = null;
            DataRow[] drArrSelect = null;

            // Reused in turn: first as a DataTable filter, then as the whole SQL batch, then as
            // the reload filter, with a Remove between each use.
            StringBuilder sbSql = new StringBuilder(1024);

            // Holds the VALUES list for the set-of-codes insert, then the copied M_Codes column
            // list; sbTempColNameT holds the copied M_CodeLink column list.
            StringBuilder sbTempColName = new StringBuilder(64);
            StringBuilder sbTempColNameT = new StringBuilder(64);
            strNewSetOfCodesID = string.Empty;
            if (oDbServer.evCriticalOpInPrg != null)
            {
                // The lock lets only one thread at a time sit in WaitOne, and the event stays
                // unsignalled until the finally block calls Set.
                lock (oDbServer.evCriticalOpInPrg)
                {
                    oDbServer.evCriticalOpInPrg.WaitOne();
                    oDbServer.evCriticalOpInPrg.Reset();
                }
            }
            try
            {
                strNewSetOfCodesID = string.Empty;
                // Normalizes the ID so that Rows.Find and the SQL filters below see plain digits:
                // for example " 0042" becomes "42". Non-numeric input throws here and ends in the
                // catch with -100.
                strSetOfCodesID = long.Parse(strSetOfCodesID, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);

                #region->Find Factory database component data
                // Primary-key lookup in the cached factory components; if the ID is unknown, the
                // row is null and the next indexer access throws, giving -100.
                drRequiredComp = oDbServer.oMemoryDb.dtFactoryDbComponents.Rows.Find(strSetOfCodesID);
                // Builds a filter matching a user component with the same brand, type, model and
                // control type; drArrSelect keeps the match for the model-name rename further
                // down.
                sbSql.Append("BrandName = '");
                sbSql.Append(oDbServer.EscapeSpecialCharacters(drRequiredComp["BrandName"].ToString()));
                sbSql.Append("' AND TypeName = '");
                sbSql.Append(oDbServer.EscapeSpecialCharacters(drRequiredComp["TypeName"].ToString()));
                sbSql.Append("' AND ModelName = '");
                sbSql.Append(oDbServer.EscapeSpecialCharacters(drRequiredComp["ModelName"].ToString()));
                sbSql.Append("' AND ControlType = '");
                sbSql.Append(drRequiredComp["ControlType"]);
                sbSql.Append("'");

                // The escaped brand, type and model are kept as locals; strModelName is reused in
                // the reload filter and may be replaced by a timestamped name.
                strBrandName = oDbServer.EscapeSpecialCharacters(drRequiredComp["BrandName"].ToString());
                strTypeName = oDbServer.EscapeSpecialCharacters(drRequiredComp["TypeName"].ToString());
                strModelName = oDbServer.EscapeSpecialCharacters(drRequiredComp["ModelName"].ToString());
                strControlType = drRequiredComp["ControlType"].ToString();

                //Check if the component is loked from the factory database
                drArrSelect = oDbServer.oMemoryDb.dtMyDbComponents.Select(sbSql.ToString());
                if ((drArrSelect != null) && (drArrSelect.Length > 0))
                {
                    // A matching PCX component ends the call with 0 before any SQL is built; the
                    // finally block still releases the gate.
                    if (drArrSelect[0]["ControlType"].ToString().Equals("PCX", StringComparison.CurrentCultureIgnoreCase))
                    {
                        sbSql.Remove(0, sbSql.Length);
                        return 0;
                    }
                }
                sbSql.Remove(0, sbSql.Length);

                // The property row is loaded lazily: if it is not cached, Fill adds it from SQLite
                // with a SetOfCodesId filter, and the row is looked up again afterwards.
                drFactoryCompProp = oDbServer.oMemoryDb.dtFactoryDbComponentsProperties.Rows.Find(strSetOfCodesID);
                if (drFactoryCompProp == null)
                {
                    oDbServer.oMemoryDb.oSqliteAdapter.Fill("SetOfCodesId = " + strSetOfCodesID, ref oDbServer.oMemoryDb.dtFactoryDbComponentsProperties);
                }

                // AcceptChanges marks the filled rows as unchanged. The second Find returns null
                // if SQLite had no row, and the column access below then throws into the catch.
                oDbServer.oMemoryDb.dtFactoryDbComponentsProperties.AcceptChanges();
                
                drFactoryCompProp = oDbServer.oMemoryDb.dtFactoryDbComponentsProperties.Rows.Find(strSetOfCodesID);
                #endregion

                #region->Find/Create Brand Info
                // Looks up the brand by its escaped name in the cached M_Brands table; an empty
                // result means the brand must be created in the same batch.
                DataRow[] drSelect = oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_Brands.ToString()].Select("BrandName = '" + oDbServer.EscapeSpecialCharacters(drRequiredComp["BrandName"].ToString()) + "'");
                if (drSelect.Length <= 0)
                {
                    // The INSERT names every cached M_Brands column but supplies only NULL for the
                    // first column and the name for the second, so it fits only a two-column table
                    // whose first column is filled automatically from NULL.
                    sbSql.Append("INSERT INTO ");
                    sbSql.Append(DatabaseConstants.DatabaseView.M_Brands.ToString());
                    sbSql.Append(" (");
                    for (int iCnt = 0; iCnt < oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_Brands.ToString()].Columns.Count; iCnt++)
                    {
                        sbSql.Append(oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_Brands.ToString()].Columns[iCnt].ColumnName.ToString());
                        sbSql.Append(", ");
                    }
                    sbSql.Remove(sbSql.Length - 2, 2);
                    sbSql.Append(") VALUES(");
                    sbSql.Append("NULL, '");
                    sbSql.Append(oDbServer.EscapeSpecialCharacters(drRequiredComp["BrandName"].ToString()));
                    sbSql.Append("'); ");
                    // The brand ID becomes a subquery instead of a literal. Because this INSERT
                    // runs earlier in the same batch, the MAX resolves to the highest BrandID,
                    // which is taken to be the row just added.
                    strBrandID = "(SELECT MAX(BrandID) FROM " + DatabaseConstants.DatabaseView.M_Brands.ToString() + ")";
                }
                else
                {
                    // For an existing brand, its cached ID is used as a literal.
                    strBrandID = drSelect[0]["BrandID"].ToString();
                }
                #endregion

                #region->Find/Create Device Type Info
                // Same find-or-create steps as for the brand, applied to the device type, with the
                // ID taken from TypeID.
                DataRow[] drSelect1 = oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_DeviceTypes.ToString()].Select("TypeName = '" + oDbServer.EscapeSpecialCharacters(drRequiredComp["TypeName"].ToString()) + "'");
                if (drSelect1.Length <= 0)
                {
                    sbSql.Append("INSERT INTO ");
                    sbSql.Append(DatabaseConstants.DatabaseView.M_DeviceTypes.ToString());
                    sbSql.Append(" (");
                    for (int iCnt = 0; iCnt < oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_DeviceTypes.ToString()].Columns.Count; iCnt++)
                    {
                        sbSql.Append(oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_DeviceTypes.ToString()].Columns[iCnt].ColumnName.ToString());
                        sbSql.Append(", ");
                    }
                    sbSql.Remove(sbSql.Length - 2, 2);
                    sbSql.Append(") VALUES(");
                    sbSql.Append("NULL, '");
                    sbSql.Append(oDbServer.EscapeSpecialCharacters(drRequiredComp["TypeName"].ToString()));
                    sbSql.Append("'); ");
                    strDevTypeID = "(SELECT MAX(TypeID) FROM " + DatabaseConstants.DatabaseView.M_DeviceTypes.ToString() + ")";
                }
                else
                {
                    strDevTypeID = drSelect1[0]["TypeID"].ToString();
                }
                #endregion

                #region->Copy comp prop from factory to my database
                // Column names come from the F_SetOfCodes table, while values come by index from
                // the factory property row's table, so both must list their columns in the same
                // order.
                sbSql.Append("INSERT INTO ");
                sbSql.Append(DatabaseConstants.DatabaseView.M_SetOfCodes.ToString());
                sbSql.Append(" (");
                sbTempColName.Append(") VALUES(");

                int iColumnCount = 0;
                iColumnCount = oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.F_SetOfCodes.ToString()].Columns.Count;

                for (int iCnt = 0; iCnt < iColumnCount; iCnt++)
                {
                    sbSql.Append(oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.F_SetOfCodes.ToString()].Columns[iCnt].ColumnName.ToString());
                    sbSql.Append(", ");

                    // SetOfCodesId gets NULL so that the user database assigns a new key; BrandId
                    // and TypeId get either a literal ID or the MAX subquery built above.
                    if (drFactoryCompProp.Table.Columns[iCnt].ColumnName.ToString().ToUpper() == "SETOFCODESID")
                    {
                        sbTempColName.Append("NULL, ");
                    }
                    else if (drFactoryCompProp.Table.Columns[iCnt].ColumnName.ToString().ToUpper() == "BRANDID")
                    {
                        sbTempColName.Append(strBrandID);
                        sbTempColName.Append(", ");
                    }
                    else if (drFactoryCompProp.Table.Columns[iCnt].ColumnName.ToString().ToUpper() == "TYPEID")
                    {
                        sbTempColName.Append(strDevTypeID);
                        sbTempColName.Append(", ");
                    }
                    else if (drFactoryCompProp.Table.Columns[iCnt].ColumnName.ToString().ToUpper() == "MODELNAME" && drArrSelect != null && drArrSelect.Length > 0)
                    {
                        strModelName = oDbServer.EscapeSpecialCharacters(drArrSelect[0]["ModelName"].ToString()) + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt").Replace(":", "-");
                        sbTempColName.Append("'");
                        sbTempColName.Append(strModelName);
                        sbTempColName.Append("', ");
                        // Clearing the match means any later ModelName column falls through to the
                        // plain copy in the else branch.
                        drArrSelect = null;
                    }
                    else
                    {
                        // Every other column is copied as an escaped, quoted text literal,
                        // whatever its type.
                        sbTempColName.Append("'");
                        sbTempColName.Append(oDbServer.EscapeSpecialCharacters(drFactoryCompProp[iCnt].ToString()));
                        sbTempColName.Append("', ");
                    }
                }
                // IsDelete is added after the copied columns with the value '0', so M_SetOfCodes
                // has this one column more than F_SetOfCodes.
                sbSql.Append("IsDelete");
                sbTempColName.Append("'0'); ");
                sbSql.Append(sbTempColName);
                sbTempColName.Remove(0, sbTempColName.Length);
                #endregion

                #region->Copy Function Data
                // Functions of the component are cached lazily in the same way as the properties:
                // a Fill on an empty match, AcceptChanges, then a fresh Select.
                drFunction = oDbServer.oMemoryDb.dtFactoryDbFunctions.Select("SetOfCodesId = '" + strSetOfCodesID + "'");
                if (drFunction == null || drFunction.Length <= 0)
                {
                    oDbServer.oMemoryDb.oSqliteAdapter.Fill("SetOfCodesId = " + strSetOfCodesID, ref oDbServer.oMemoryDb.dtFactoryDbFunctions);
                }

                oDbServer.oMemoryDb.dtFactoryDbFunctions.AcceptChanges();

                drFunction = oDbServer.oMemoryDb.dtFactoryDbFunctions.Select("SetOfCodesId = '" + strSetOfCodesID + "'");

                #region->Get a string of Cols.(TEMP)
                // Starts at column 1 to skip the key, which gets NULL in the INSERT. The bound
                // comes from dtMyDbCodes while the names come from the M_Codes dataset table, so
                // their column counts must agree.
                for (int iCnt = 1; iCnt < oDbServer.oMemoryDb.dtMyDbCodes.Columns.Count; iCnt++)
                {
                    sbTempColName.Append(oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_Codes.ToString()].Columns[iCnt].ColumnName.ToString());
                    sbTempColName.Append(", ");
                }
                sbTempColName.Remove(sbTempColName.Length - 2, 2);

                // Starts at column 3, because the first three M_CodeLink columns are filled
                // explicitly with NULL, the newest set ID and the newest code ID.
                for (int iCnt = 3; iCnt < oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_CodeLink.ToString()].Columns.Count; iCnt++)
                {
                    sbTempColNameT.Append(oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_CodeLink.ToString()].Columns[iCnt].ColumnName.ToString());
                    sbTempColNameT.Append(", ");
                }
                sbTempColNameT.Remove(sbTempColNameT.Length - 2, 2);
                #endregion

                // For each function, one F_Codes row is copied into M_Codes, with the key taken
                // from the function row's value for the first M_Codes column. The matching
                // F_CodeLink row is then copied into M_CodeLink. The code INSERT must come before
                // its link INSERT, because MAX(CodeId) has to pick up the code that was just
                // added.
                for (int iCntR = 0; iCntR < drFunction.Length; iCntR++)
                {
                    sbSql.Append("INSERT INTO ");
                    sbSql.Append(DatabaseConstants.DatabaseView.M_Codes.ToString());
                    sbSql.Append(" (");
                    sbSql.Append(oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_Codes.ToString()].Columns[0].ColumnName.ToString());
                    sbSql.Append(", ");
                    sbSql.Append(sbTempColName);
                    sbSql.Append(") SELECT ");
                    sbSql.Append("NULL, ");
                    sbSql.Append(sbTempColName);
                    sbSql.Append(" FROM ");
                    sbSql.Append(DatabaseConstants.DatabaseView.F_Codes.ToString());
                    sbSql.Append(" WHERE ");
                    sbSql.Append(oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_Codes.ToString()].Columns[0].ColumnName.ToString());
                    sbSql.Append("=");
                    sbSql.Append(drFunction[iCntR][oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_Codes.ToString()].Columns[0].ColumnName.ToString()].ToString());
                    sbSql.Append("; ");

                    sbSql.Append("INSERT INTO ");
                    sbSql.Append(DatabaseConstants.DatabaseView.M_CodeLink.ToString());
                    sbSql.Append(" (");
                    sbSql.Append(oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_CodeLink.ToString()].Columns[0].ColumnName.ToString());
                    sbSql.Append(", ");
                    sbSql.Append(oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_CodeLink.ToString()].Columns[1].ColumnName.ToString());
                    sbSql.Append(", ");
                    sbSql.Append(oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_CodeLink.ToString()].Columns[2].ColumnName.ToString());
                    sbSql.Append(", ");
                    sbSql.Append(sbTempColNameT);
                    sbSql.Append(") SELECT ");
                    sbSql.Append("NULL, ");
                    // MAX(SetOfCodesId) refers to the set-of-codes row inserted earlier in this
                    // batch, and MAX(CodeId) to the code inserted just before in this iteration.
                    sbSql.Append("(SELECT MAX(SetOfCodesId) FROM ");
                    sbSql.Append(DatabaseConstants.DatabaseView.M_SetOfCodes.ToString());
                    sbSql.Append("), (SELECT MAX(CodeId) FROM ");
                    sbSql.Append(DatabaseConstants.DatabaseView.M_Codes.ToString());
                    sbSql.Append("), ");
                    sbSql.Append(sbTempColNameT);
                    sbSql.Append(" FROM ");
                    sbSql.Append(DatabaseConstants.DatabaseView.F_CodeLink.ToString());
                    sbSql.Append(" WHERE ");
                    // The source code link is picked by the factory set ID and the function row's
                    // CodeLinkId, both as quoted strings.
                    sbSql.Append(oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_CodeLink.ToString()].Columns["SetOfCodesId"].ColumnName.ToString());
                    sbSql.Append("='");
                    sbSql.Append(strSetOfCodesID);
                    sbSql.Append("' AND CodeLinkId='");
                    sbSql.Append(drFunction[iCntR]["CodeLinkId"].ToString());
                    sbSql.Append("'; ");
                }
                sbTempColName.Remove(0, sbTempColName.Length);
                sbTempColNameT.Remove(0, sbTempColNameT.Length);
                #endregion

                // Always true at this point, because the set-of-codes INSERT is appended on every
                // path that gets this far; the whole batch goes to SQLite in one ExecuteNonQuery
                // call.
                if (sbSql.Length > 0)
                {
                    //INSERTs must be performed within a transaction.
                    sbSql.Insert(0, "BEGIN TRANSACTION; ");
                    sbSql.Append("COMMIT; ");

                    string sSql = sbSql.ToString();
                    SQLiteCommand oSqliteCommand = new SQLiteCommand(ref sSql);
                    // The command's return value, cast to short, becomes the method's result.
                    hResult = (short)oSqliteCommand.ExecuteNonQuery();
                    oSqliteCommand = null;
                    sbSql.Remove(0, sbSql.Length);
                }
                #region->Copy comp/comp prop from my got database to memory database
                // Reload filter for the new set-of-codes row. strBrandID and strDevTypeID may
                // still be MAX subqueries, so the filter is written in SQL and evaluated by the
                // adapter's Fill, not by DataTable.Select.
                sbSql.Append("BrandId");
                sbSql.Append(" = ");
                sbSql.Append(strBrandID);
                sbSql.Append(" AND ");
                sbSql.Append("TypeId");
                sbSql.Append(" = ");
                sbSql.Append(strDevTypeID);
                sbSql.Append(" AND ");
                sbSql.Append("ModelName");
                sbSql.Append(" = '");
                sbSql.Append(strModelName);
                sbSql.Append("' AND ");
                sbSql.Append("ControlType");
                sbSql.Append(" = '");
                sbSql.Append(strControlType);
                sbSql.Append("'");

                // The row count taken before the Fill shows whether the reload added a row; if it
                // did, the last row is taken as the new component.
                int iPropRowCount = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Count;
                oDbServer.oMemoryDb.oSqliteAdapter.Fill(sbSql.ToString(), ref oDbServer.oMemoryDb.dtMyDbComponentProperties);
                oDbServer.oMemoryDb.dtMyDbComponentProperties.AcceptChanges();

                if (oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Count > iPropRowCount)
                {
                    strNewSetOfCodesID = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows[oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Count - 1]["SetOfCodesId"].ToString();
                    sbSql.Remove(0, sbSql.Length);

                    // Adds the new component to the cached user components when it is not already
                    // there. IDs and model name come from the reloaded property row, and the brand
                    // and type names come from the factory row.
                    DataRow drData = oDbServer.oMemoryDb.dtMyDbComponents.Rows.Find(strNewSetOfCodesID);

                    if (drData == null)
                    {
                        DataRow drNewComponent = oDbServer.oMemoryDb.dtMyDbComponents.NewRow();
                        drNewComponent["SetOfCodesId"] = strNewSetOfCodesID;
                        drNewComponent["BrandId"] = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows[oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Count - 1]["BrandId"].ToString();
                        drNewComponent["BrandName"] = drRequiredComp["BrandName"].ToString();
                        drNewComponent["TypeId"] = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows[oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Count - 1]["TypeId"].ToString();
                        drNewComponent["TypeName"] = drRequiredComp["TypeName"].ToString();
                        drNewComponent["ModelName"] = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows[oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Count - 1]["ModelName"].ToString();
                        drNewComponent["ControlType"] = strControlType;
                        drNewComponent["IsDelete"] = "0";

                        oDbServer.oMemoryDb.dtMyDbComponents.Rows.Add(drNewComponent);

                        // AcceptChanges keeps the added cache row from counting as a pending
                        // change.
                        oDbServer.oMemoryDb.dtMyDbComponents.AcceptChanges();
                        drNewComponent = null;
                    }
                }
                #endregion

                #region->Copy Brand from my got database to memory database
                // Brands and types created by the batch are pulled into the user caches by name;
                // strBrandName and strTypeName are reused here as filter strings.
                if (drSelect.Length <= 0)
                {
                    strBrandName = "BrandName = '" + oDbServer.EscapeSpecialCharacters(drRequiredComp["BrandName"].ToString()) + "'";
                    oDbServer.oMemoryDb.oSqliteAdapter.Fill(strBrandName, ref oDbServer.oMemoryDb.dtMyDbBrands);
                    oDbServer.oMemoryDb.dtMyDbBrands.AcceptChanges();
                }
                if (drSelect1.Length <= 0)
                {
                    strTypeName = "TypeName = '" + oDbServer.EscapeSpecialCharacters(drRequiredComp["TypeName"].ToString()) + "'";
                    oDbServer.oMemoryDb.oSqliteAdapter.Fill(strTypeName, ref oDbServer.oMemoryDb.dtMyDbDevTypes);
                    oDbServer.oMemoryDb.dtMyDbDevTypes.AcceptChanges();
                }
                #endregion

                drSelect = null;
                drSelect1 = null;
            }
            catch (Exception exc)
            {
                // Any failure in the steps above, including bad IDs and missing rows, is logged
                // with its stack trace, turns the result into -100 and recycles the server.
                WriteToEventLog(exc.Message + Environment.NewLine + exc.StackTrace, System.Diagnostics.EventLogEntryType.Error);
                hResult = -100;
                oDbServer.RecycleDbServer();
            }
            finally
            {
                sbSql = null;
                sbTempColName = null;
                sbTempColNameT = null;
                drFactoryCompProp = null;
                drRequiredComp = null;
                drFunction = null;
                drArrSelect = null;
                // Runs on every exit, including the early return of 0, so the next caller waiting
                // at the gate can proceed.
                if (oDbServer.evCriticalOpInPrg != null)
                    oDbServer.evCriticalOpInPrg.Set();
            }
            return hResult;
        }
        #endregion
    }
}
