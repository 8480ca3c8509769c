/*
 * Merges components from a project database, read through the MCF_DB schema, into the main
 * database and keeps the in-memory tables in step. AddComponentFromProjectDatabase walks the
 * project components that have a property row. When a component with the same brand, type, model
 * and control type already exists, it passes both set-of-codes ids to
 * ResolveMicroMissingFunctions, which copies functions missing on either side across. Otherwise it
 * builds one transaction that inserts any missing brand and device type, the component, and its
 * codes and functions, then reads the new rows back into memory. Both methods build SQL text in
 * StringBuilders, run it through SQLiteCommand and use oDbServer.oMemoryDb's tables as column
 * templates and caches.
 */
using System;
using System.Text;
using System.Security;
using System.Data;
using System.Diagnostics;
using Zentevik.Pronto.SQLiteClient;

namespace Zentevik.Pronto.DatabaseServer
{
    public partial class EditorDbServer : MarshalByRefObject
    {
        /// <summary>
        /// Runs the whole merge while holding the critical-operation event. Exceptions raised
        /// during the merge are caught, logged and followed by a DETACH and RecycleDbServer. The
        /// finally block then disposes the working tables, clears strOpenedMCFFilePath and sets the
        /// event so another caller can go ahead.
        /// </summary>
        public void AddComponentFromProjectDatabase()
        {
            // Brand and type ids hold either a literal id taken from memory or the text of a MAX
            // subquery when the row is inserted in the same batch. They are reset at the end of
            // each component that gets inserted.
            string strBrandId = string.Empty;
            string strTypeId = string.Empty;
            string strComponentModel = string.Empty;
            string strSetOfCodesId = string.Empty;
            string strQuery = string.Empty;
            // Used only for the DETACH statements; the per-component statements use oSqliteCmd.
            SQLiteCommand oSqliteCommand = null;
            DataTable dtMcfBrands = null;
            DataTable dtMcfDevTypes = null;
            DataTable dtMcfComponents = null;
            DataTable dtMcfComponentProperties = null;
            DataTable dtMcfFunctions = null;
            DataTable dtMcfTemp = null;

            // Wait until no other critical operation is running; the auto-reset event lets one
            // caller through and closes again, which claims it. The finally block always calls
            // Set to release it.
            if (oDbServer.evCriticalOpInPrg != null)
            {
                oDbServer.evCriticalOpInPrg.WaitOne();
                oDbServer.evCriticalOpInPrg.Reset();
            }

            try
            {
                // Clones copy the structure and constraints of the memory tables but none of their
                // rows. The project rows loaded below therefore stay apart from the main cache,
                // and the primary keys that Rows.Find needs come along.
                dtMcfBrands = oDbServer.oMemoryDb.dtMyDbBrands.Clone();
                dtMcfDevTypes = oDbServer.oMemoryDb.dtMyDbDevTypes.Clone();
                dtMcfComponents = oDbServer.oMemoryDb.dtMyDbComponents.Clone();
                dtMcfComponentProperties = oDbServer.oMemoryDb.dtMyDbComponentProperties.Clone();
                dtMcfFunctions = oDbServer.oMemoryDb.dtMyDbFunctions.Clone();
                dtMcfTemp = oDbServer.oMemoryDb.dtMyDbCodes.Clone();

                // Each clone gets an MCF_DB-qualified name, so SQL built from these TableName
                // values, such as the FROM sources of the INSERT ... SELECT statements, reads from
                // the MCF_DB schema. Components take the V_O_SetOfCodes view and properties take
                // O_SetOfCodes.
                dtMcfTemp.TableName = "MCF_DB." + DatabaseConstants.DatabaseView.O_Codes;
                dtMcfBrands.TableName = "MCF_DB." + DatabaseConstants.DatabaseView.O_Brands;
                dtMcfDevTypes.TableName = "MCF_DB." + DatabaseConstants.DatabaseView.O_DeviceTypes;
                dtMcfComponents.TableName = "MCF_DB." + DatabaseConstants.DatabaseView.V_O_SetOfCodes;
                dtMcfComponentProperties.TableName = "MCF_DB." + DatabaseConstants.DatabaseView.O_SetOfCodes;
                dtMcfFunctions.TableName = "MCF_DB." + DatabaseConstants.DatabaseView.O_CodeLink;

                // Component and property rows are loaded with an empty filter and marked
                // unchanged. Functions are loaded later, one set at a time, inside the loop.
                oDbServer.oMemoryDb.oSqliteAdapter.Fill(string.Empty, ref dtMcfComponents);
                dtMcfComponents.AcceptChanges();
                oDbServer.oMemoryDb.oSqliteAdapter.Fill(string.Empty, ref dtMcfComponentProperties);
                dtMcfComponentProperties.AcceptChanges();

                DataRow oDataRow = null;
                DataRow oDataRowMcf = null;
                DataRow[] drFunctions = null;
                // The builders are reused across iterations and emptied after each use, so text
                // from one statement never leaks into the next. sbQuery holds the batch. sbLeftCol
                // holds first the VALUES list and then the codes column list. sbRightCol holds the
                // functions column list.
                StringBuilder sbQuery = new StringBuilder(1024);
                StringBuilder sbLeftCol = new StringBuilder(64);
                StringBuilder sbRightCol = new StringBuilder(64);
                SQLiteCommand oSqliteCmd = null;

                // A component with no matching property row is skipped entirely.
                for (int i = 0; i < dtMcfComponents.Rows.Count; i++)
                {
                    strSetOfCodesId = dtMcfComponents.Rows[i]["SetOfCodesId"].ToString();
                    oDataRow = dtMcfComponents.Rows[i];
                    // Rows.Find looks up the property row by its primary key, the project's
                    // SetOfCodesId. A null result skips the component.
                    oDataRowMcf = dtMcfComponentProperties.Rows.Find(strSetOfCodesId);

                    if (oDataRowMcf != null)
                    {
                        #region process data row

                        // A component counts as already present when all four names match a row in
                        // the memory component table. Each value is passed through
                        // EscapeSpecialCharacters before it is placed inside quotes in the filter
                        // expression.
                        DataRow[] drMyDbComponent = oDbServer.oMemoryDb.dtMyDbComponents.Select("BrandName = '" + oDbServer.EscapeSpecialCharacters(oDataRow["BrandName"].ToString()) 
                                                                                        + "' AND TypeName = '" + oDbServer.EscapeSpecialCharacters(oDataRow["TypeName"].ToString()) 
                                                                                        + "' AND ModelName = '" + oDbServer.EscapeSpecialCharacters(oDataRow["ModelName"].ToString()) 
                                                                                        + "' AND ControlType = '" + oDbServer.EscapeSpecialCharacters(oDataRow["ControlType"].ToString()) + "'");
                        if (drMyDbComponent != null && drMyDbComponent.Length > 0)
                        {
                            // For an existing component only the functions are reconciled, using
                            // the project id and the id of the first matching memory row. The
                            // return value is not used. No brand, type or component rows are
                            // inserted on this path.
                            oDbServer.ResolveMicroMissingFunctions(strSetOfCodesId, drMyDbComponent[0]["SetOfCodesId"].ToString());
                        }
                        else
                        {
                            DataRow[] drMyDbBrands = oDbServer.oMemoryDb.dtMyDbBrands.Select("BrandName = '" + oDbServer.EscapeSpecialCharacters(oDataRow["BrandName"].ToString()) + "'");
                            // A brand that is missing from memory is inserted in the same batch,
                            // ahead of the component, so that the component insert can refer to
                            // it.
                            if (drMyDbBrands.Length == 0)
                            {
                                #region add brand

                                sbQuery.Append("INSERT INTO ");
                                sbQuery.Append(oDbServer.oMemoryDb.dtMyDbBrands.TableName);
                                sbQuery.Append(" (");

                                for (int j = 0; j < oDbServer.oMemoryDb.dtMyDbBrands.Columns.Count; j++)
                                {
                                    sbQuery.Append(oDbServer.oMemoryDb.dtMyDbBrands.Columns[j].ColumnName.ToString());
                                    sbQuery.Append(", ");
                                }

                                // Strips the trailing comma and space left by the column loop. For
                                // columns A and B the text becomes "INSERT INTO <table> (A, B".
                                sbQuery.Remove(sbQuery.Length - 2, 2);
                                sbQuery.Append(") VALUES(");
                                // The VALUES list gives exactly two values, NULL and then the
                                // escaped brand name, so it matches the column list only when the
                                // brand table has two columns with the id first.
                                sbQuery.Append("NULL, '");
                                sbQuery.Append(oDbServer.EscapeSpecialCharacters(oDataRow["BrandName"].ToString()));
                                sbQuery.Append("'); ");

                                // The new brand's id is not known until the batch runs, so a
                                // MAX(BrandID) subquery takes its place. It is pasted into the
                                // component insert and into the read-back WHERE clause. It
                                // resolves to the brand inserted earlier in the same transaction
                                // as long as that row has the highest id.
                                strBrandId = "(SELECT MAX(BrandID) FROM " + oDbServer.oMemoryDb.dtMyDbBrands.TableName + ")";
                                #endregion
                            }
                            else
                            {
                                // An existing brand's id is a bare literal, such as 7. Because the
                                // other branch wraps its subquery in parentheses, both forms can
                                // be pasted into the same places unquoted.
                                strBrandId = drMyDbBrands[0]["BrandID"].ToString();
                            }

                            DataRow[] drMyDbTypes = oDbServer.oMemoryDb.dtMyDbDevTypes.Select("TypeName = '" + oDbServer.EscapeSpecialCharacters(oDataRow["TypeName"].ToString()) + "'");
                            // Device types follow the brand pattern: insert with a MAX(TypeID)
                            // subquery standing in for the id, or reuse the id found in memory.
                            if (drMyDbTypes.Length == 0)
                            {
                                #region add dev type

                                sbQuery.Append("INSERT INTO ");
                                sbQuery.Append(oDbServer.oMemoryDb.dtMyDbDevTypes.TableName);
                                sbQuery.Append(" (");

                                for (int j = 0; j < oDbServer.oMemoryDb.dtMyDbDevTypes.Columns.Count; j++)
                                {
                                    sbQuery.Append(oDbServer.oMemoryDb.dtMyDbDevTypes.Columns[j].ColumnName.ToString());
                                    sbQuery.Append(", ");
                                }

                                sbQuery.Remove(sbQuery.Length - 2, 2);
                                sbQuery.Append(") VALUES(");
                                sbQuery.Append("NULL, '");
                                sbQuery.Append(oDbServer.EscapeSpecialCharacters(oDataRow["TypeName"].ToString()));
                                sbQuery.Append("'); ");

                                strTypeId = "(SELECT MAX(TypeID) FROM " + oDbServer.oMemoryDb.dtMyDbDevTypes.TableName + ")";
                                #endregion
                            }
                            else
                            {
                                strTypeId = drMyDbTypes[0]["TypeID"].ToString();
                            }

                            // Builds the component insert. Column names go into sbQuery while the
                            // matching values collect in sbLeftCol, which starts with ") VALUES("
                            // so the two can be joined once the loop ends.
                            sbQuery.Append("INSERT INTO ");
                            sbQuery.Append(oDbServer.oMemoryDb.dtMyDbComponentProperties.TableName);
                            sbQuery.Append(" (");
                            sbLeftCol.Append(") VALUES(");

                            // The loop count comes from the memory property table, but names and
                            // values come from the project row's table. Both are clones of the
                            // same table, so their columns line up index for index.
                            for (int j = oDbServer.oMemoryDb.dtMyDbComponentProperties.Columns.Count, iCol = 0; iCol < j; iCol++)
                            {
                                sbQuery.Append(oDataRowMcf.Table.Columns[iCol].ColumnName.ToString());
                                sbQuery.Append(", ");

                                // Column names are compared upper-cased, so any casing of these
                                // five names is caught. Matched columns get special values: model
                                // name from the component row, IsDelete forced to '0', the id
                                // written as NULL, and the brand and type ids from above. Every
                                // other column copies the project property value as a quoted
                                // string.
                                if (oDataRowMcf.Table.Columns[iCol].ColumnName.ToString().ToUpper() == "MODELNAME")
                                {
                                    strComponentModel = oDataRow["ModelName"].ToString();
                                    sbLeftCol.Append("'" + oDbServer.EscapeSpecialCharacters(strComponentModel));
                                    sbLeftCol.Append("', ");
                                }
                                else if (oDataRowMcf.Table.Columns[iCol].ColumnName.ToString().ToUpper() == "ISDELETE")
                                {
                                    sbLeftCol.Append("'0', ");
                                }
                                else if (oDataRowMcf.Table.Columns[iCol].ColumnName.ToString().ToUpper() == "SETOFCODESID")
                                {
                                    // The project's own id is not copied; the row is written with
                                    // NULL here, and the later MAX(SetOfCodesId) subquery refers
                                    // to whatever id the new row receives.
                                    sbLeftCol.Append("NULL, ");
                                }
                                else if (oDataRowMcf.Table.Columns[iCol].ColumnName.ToString().ToUpper() == "BRANDID")
                                {
                                    // strBrandId goes in unquoted because it is either a numeric
                                    // literal or a parenthesised subquery.
                                    sbLeftCol.Append(strBrandId);
                                    sbLeftCol.Append(", ");
                                }
                                else if (oDataRowMcf.Table.Columns[iCol].ColumnName.ToString().ToUpper() == "TYPEID")
                                {
                                    sbLeftCol.Append(strTypeId);
                                    sbLeftCol.Append(", ");
                                }
                                else
                                {
                                    sbLeftCol.Append("'");
                                    sbLeftCol.Append(oDbServer.EscapeSpecialCharacters(oDataRowMcf[iCol].ToString()));
                                    sbLeftCol.Append("', ");
                                }
                            }

                            // Both trailing ", " pairs are dropped before joining. For example,
                            // "(A, B, " and ") VALUES('x', NULL, " become "(A, B) VALUES('x',
                            // NULL); ".
                            sbQuery.Remove(sbQuery.Length - 2, 2);
                            sbLeftCol.Remove(sbLeftCol.Length - 2, 2);

                            sbQuery.Append(sbLeftCol);
                            sbQuery.Append("); ");
                            // Emptied so sbLeftCol can be reused for the codes column list.
                            sbLeftCol.Remove(0, sbLeftCol.Length);

                            // Fill memory database with those codes and functions that haven't been filled previously
                            drFunctions = dtMcfFunctions.Select("SetOfCodesId = '" + oDbServer.EscapeSpecialCharacters(strSetOfCodesId) + "'");
                            // dtMcfFunctions builds up over the whole loop. A set's rows are
                            // fetched from MCF_DB only when none are cached yet, so a set id seen
                            // twice is not loaded twice.
                            if (drFunctions.Length <= 0)
                            {
                                // The fill uses the same expression as the Select, so only this
                                // set's rows are appended.
                                oDbServer.oMemoryDb.oSqliteAdapter.Fill("SetOfCodesId = '" + oDbServer.EscapeSpecialCharacters(strSetOfCodesId) + "'", ref dtMcfFunctions);
                                dtMcfFunctions.AcceptChanges();
                            }

                            // Selected again after the possible fill, so drFunctions holds this
                            // set's rows. If MCF_DB has none, the array is empty and the component
                            // is inserted without codes or functions.
                            drFunctions = dtMcfFunctions.Select("SetOfCodesId = '" + oDbServer.EscapeSpecialCharacters(strSetOfCodesId) + "'");

                            // Append column names and values for the left hand side of sql
                            // Codes
                            for (int j = 1; j < dtMcfTemp.Columns.Count; j++)
                            {
                                sbLeftCol.Append(dtMcfTemp.Columns[j].ColumnName.ToString());
                                sbLeftCol.Append(", ");
                            }

                            sbLeftCol.Remove(sbLeftCol.Length - 2, 2);

                            // Functions
                            for (int j = 3; j < dtMcfFunctions.Columns.Count; j++)
                            {
                                // The first three function columns are left out because the insert
                                // fills them itself: NULL, the newest set-of-codes id and the
                                // newest code id.
                                sbRightCol.Append(dtMcfFunctions.Columns[j].ColumnName.ToString());
                                sbRightCol.Append(", ");
                            }

                            sbRightCol.Remove(sbRightCol.Length - 2, 2);

                            // SQL Query
                            // An INSERT statement may insert more than one row of data, but regardless of the number of rows it adds, it always adds complete rows or no rows at all.
                            // http://www.sqlite.org/atomiccommit.html
                            // Lets take care of atomic commit when we execute the query
                            for (int j = 0; j < drFunctions.Length; j++)
                            {
                                // Two statements are appended for each function row, in this
                                // order: a copy of its code row from MCF_DB, then its function row
                                // linked to MAX(SetOfCodesId) and MAX(CodeId). The code insert
                                // must come first, or MAX(CodeId) would point at the previous
                                // code. Three functions add six statements after the component
                                // insert.
                                sbQuery.Append("INSERT INTO ");
                                sbQuery.Append(oDbServer.oMemoryDb.dtMyDbCodes.TableName);
                                sbQuery.Append(" (");
                                sbQuery.Append(oDbServer.oMemoryDb.dtMyDbCodes.Columns[0].ColumnName.ToString());
                                sbQuery.Append(", ");
                                sbQuery.Append(sbLeftCol);
                                sbQuery.Append(") SELECT ");
                                sbQuery.Append("NULL, ");
                                sbQuery.Append(sbLeftCol);
                                sbQuery.Append(" FROM ");
                                sbQuery.Append(dtMcfTemp.TableName);
                                sbQuery.Append(" WHERE ");
                                sbQuery.Append(dtMcfTemp.Columns[0].ColumnName.ToString());
                                sbQuery.Append("='");
                                // The code to copy is matched by the value the function row holds
                                // under the codes table's first column name, so the functions
                                // table must carry a column with that name.
                                sbQuery.Append(oDbServer.EscapeSpecialCharacters(drFunctions[j][dtMcfTemp.Columns[0].ColumnName].ToString()));
                                sbQuery.Append("'; ");

                                sbQuery.Append("INSERT INTO ");
                                sbQuery.Append(oDbServer.oMemoryDb.dtMyDbFunctions.TableName);
                                sbQuery.Append(" (");
                                sbQuery.Append(oDbServer.oMemoryDb.dtMyDbFunctions.Columns[0].ColumnName.ToString());
                                sbQuery.Append(", ");
                                sbQuery.Append(oDbServer.oMemoryDb.dtMyDbFunctions.Columns[1].ColumnName.ToString());
                                sbQuery.Append(", ");
                                sbQuery.Append(oDbServer.oMemoryDb.dtMyDbFunctions.Columns[2].ColumnName.ToString());
                                sbQuery.Append(", ");
                                sbQuery.Append(sbRightCol);
                                sbQuery.Append(") SELECT ");
                                sbQuery.Append("NULL, ");
                                // MAX(SetOfCodesId) resolves to the component inserted at the
                                // start of this batch, provided its new id is the highest in the
                                // table.
                                sbQuery.Append("(SELECT MAX(SetOfCodesId) FROM ");
                                sbQuery.Append(oDbServer.oMemoryDb.dtMyDbComponentProperties.TableName);
                                sbQuery.Append("), ");
                                sbQuery.Append("(SELECT MAX(CodeId) FROM ");
                                sbQuery.Append(oDbServer.oMemoryDb.dtMyDbCodes.TableName);
                                sbQuery.Append("), ");
                                sbQuery.Append(sbRightCol);
                                sbQuery.Append(" FROM ");
                                sbQuery.Append(dtMcfFunctions.TableName);
                                sbQuery.Append(" WHERE ");
                                sbQuery.Append(dtMcfFunctions.Columns["SetOfCodesId"].ColumnName.ToString());
                                sbQuery.Append("='");
                                sbQuery.Append(oDbServer.EscapeSpecialCharacters(strSetOfCodesId));
                                // CodeLinkId narrows the SELECT to a single function row of the
                                // set, so each INSERT ... SELECT copies exactly one row.
                                sbQuery.Append("' AND CodeLinkId='");
                                sbQuery.Append(oDbServer.EscapeSpecialCharacters(drFunctions[j]["CodeLinkId"].ToString()));
                                sbQuery.Append("'; ");
                            }

                            sbLeftCol.Remove(0, sbLeftCol.Length);
                            sbRightCol.Remove(0, sbRightCol.Length);

                            // Begin a transaction and execute it in the database server
                            if (sbQuery.Length > 0)
                            {
                                // The whole batch runs as one transaction, so the brand, type,
                                // component, codes and functions for this component are committed
                                // together. On this path sbQuery always holds at least the
                                // component insert.
                                sbQuery.Insert(0, "BEGIN TRANSACTION; ");
                                sbQuery.Append("COMMIT; ");
                                strQuery = sbQuery.ToString();
                                oSqliteCmd = new SQLiteCommand(ref strQuery);
                                // If execution throws, control leaves the loop for the catch
                                // block. Components committed in earlier iterations stay in the
                                // database.
                                oSqliteCmd.ExecuteNonQuery();
                                oSqliteCmd = null;
                                sbQuery.Remove(0, sbQuery.Length);
                            }

                            // Get the inserted row from the database server
                            // Append data to the memory database
                            sbQuery.Append("SELECT ");

                            // Reads the new component back through the M_SetOfCodes view. The
                            // WHERE clause uses the same brand and type id text, which may be MAX
                            // subqueries, plus the model name and control type.
                            for (int j = 0; j < oDbServer.oMemoryDb.dtMyDbComponentProperties.Columns.Count; j++)
                            {
                                sbQuery.Append(oDbServer.oMemoryDb.dtMyDbComponentProperties.Columns[j].ColumnName + ",");
                            }

                            // This column list is separated by a bare comma, so only one character
                            // is removed.
                            sbQuery.Remove(sbQuery.Length - 1, 1);
                            sbQuery.Append(" FROM ");
                            sbQuery.Append(DatabaseConstants.DatabaseView.M_SetOfCodes);
                            sbQuery.Append(" WHERE BrandId = ");
                            sbQuery.Append(strBrandId);
                            sbQuery.Append(" AND TypeId = ");
                            sbQuery.Append(strTypeId);
                            sbQuery.Append(" AND ModelName = '");
                            sbQuery.Append(oDbServer.EscapeSpecialCharacters(strComponentModel));
                            sbQuery.Append("' AND ControlType = '");
                            sbQuery.Append(oDbServer.EscapeSpecialCharacters(oDataRow["ControlType"].ToString()));
                            sbQuery.Append("';");

                            strQuery = sbQuery.ToString();
                            oSqliteCmd = new SQLiteCommand(ref strQuery);
                            // ExecuteReader writes the result into the memory property table
                            // passed by reference. The code below treats the last row of that
                            // table as the new component.
                            oSqliteCmd.ExecuteReader(ref oDbServer.oMemoryDb.dtMyDbComponentProperties);
                            sbQuery.Remove(0, sbQuery.Length);
                            strQuery = string.Empty;
                            oSqliteCmd = null;

                            // AcceptChanges marks the read-back rows as unchanged rather than as
                            // pending additions.
                            oDbServer.oMemoryDb.dtMyDbComponentProperties.AcceptChanges();

                            // Input new PDB_Control if it doesn't exist
                            if (oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Count > 0)
                            {
                                // The last property row supplies the new SetOfCodesId and the
                                // brand and type ids. A component row is added to memory only when
                                // that id is not already there, so a repeated read-back does not
                                // create a duplicate.
                                string strNewSetOfCodesId = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows[oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Count - 1]["SetOfCodesId"].ToString();
                                // Rows.Find requires a primary key on the memory component table.
                                DataRow drExist = oDbServer.oMemoryDb.dtMyDbComponents.Rows.Find(strNewSetOfCodesId);

                                if (drExist == null)
                                {
                                    DataRow drPdbControl = oDbServer.oMemoryDb.dtMyDbComponents.NewRow();
                                    drPdbControl["SetOfCodesId"] = strNewSetOfCodesId;
                                    drPdbControl["BrandId"] = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows[oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Count - 1]["BrandId"].ToString();
                                    drPdbControl["BrandName"] = oDataRow["BrandName"].ToString();
                                    drPdbControl["TypeId"] = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows[oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Count - 1]["TypeId"].ToString();
                                    drPdbControl["TypeName"] = oDataRow["TypeName"].ToString();
                                    drPdbControl["ModelName"] = strComponentModel;
                                    drPdbControl["ControlType"] = oDataRow["ControlType"].ToString();
                                    // Names come from the project row and ids from the read-back,
                                    // so the memory row is what the four-name Select above will
                                    // find for a later project component with the same names.
                                    drPdbControl["IsDelete"] = "0";
                                    oDbServer.oMemoryDb.dtMyDbComponents.Rows.Add(drPdbControl);
                                    oDbServer.oMemoryDb.dtMyDbComponents.AcceptChanges();
                                    drPdbControl = null;
                                }
                            }

                            // Update brand database
                            if (drMyDbBrands.Length == 0)
                            {
                                // Brands are read back only when this iteration inserted one. A
                                // later project component with the same brand name then finds it
                                // in memory and does not insert it again.
                                sbQuery.Append("SELECT ");

                                for (int j = 0; j < oDbServer.oMemoryDb.dtMyDbBrands.Columns.Count; j++)
                                {
                                    sbQuery.Append(oDbServer.oMemoryDb.dtMyDbBrands.Columns[j].ColumnName);
                                    sbQuery.Append(",");
                                }

                                sbQuery.Remove(sbQuery.Length - 1, 1);
                                sbQuery.Append(" FROM ");
                                sbQuery.Append(oDbServer.oMemoryDb.dtMyDbBrands.TableName);
                                sbQuery.Append(" WHERE BrandName = '");
                                sbQuery.Append(oDbServer.EscapeSpecialCharacters(oDataRow["BrandName"].ToString()));
                                sbQuery.Append("';");

                                strQuery = sbQuery.ToString();
                                oSqliteCmd = new SQLiteCommand(ref strQuery);
                                oSqliteCmd.ExecuteReader(ref oDbServer.oMemoryDb.dtMyDbBrands);
                                sbQuery.Remove(0, sbQuery.Length);
                                strQuery = string.Empty;
                                oSqliteCmd = null;

                                oDbServer.oMemoryDb.dtMyDbBrands.AcceptChanges();
                            }

                            // Update dev type database
                            if (drMyDbTypes.Length == 0)
                            {
                                // Same refresh for a device type inserted in this iteration.
                                sbQuery.Append("SELECT ");

                                for (int j = 0; j < oDbServer.oMemoryDb.dtMyDbDevTypes.Columns.Count; j++)
                                {
                                    sbQuery.Append(oDbServer.oMemoryDb.dtMyDbDevTypes.Columns[j].ColumnName);
                                    sbQuery.Append(",");
                                }

                                sbQuery.Remove(sbQuery.Length - 1, 1);
                                sbQuery.Append(" FROM ");
                                sbQuery.Append(oDbServer.oMemoryDb.dtMyDbDevTypes.TableName);
                                sbQuery.Append(" WHERE TypeName = '");
                                sbQuery.Append(oDbServer.EscapeSpecialCharacters(oDataRow["TypeName"].ToString()));
                                sbQuery.Append("';");

                                strQuery = sbQuery.ToString();
                                oSqliteCmd = new SQLiteCommand(ref strQuery);
                                oSqliteCmd.ExecuteReader(ref oDbServer.oMemoryDb.dtMyDbDevTypes);
                                sbQuery.Remove(0, sbQuery.Length);
                                strQuery = string.Empty;
                                oSqliteCmd = null;

                                oDbServer.oMemoryDb.dtMyDbDevTypes.AcceptChanges();
                            }

                            // All per-component state is reset so the next iteration starts with
                            // empty builders and ids.
                            drMyDbBrands = null;
                            drMyDbTypes = null;
                            strBrandId = string.Empty;
                            strTypeId = string.Empty;
                            strComponentModel = string.Empty;
                            strSetOfCodesId = string.Empty;
                            oDataRow = null;
                            oDataRowMcf = null;
                            drFunctions = null;
                            sbQuery.Remove(0, sbQuery.Length);
                            sbLeftCol.Remove(0, sbLeftCol.Length);
                            sbRightCol.Remove(0, sbRightCol.Length);
                        }
                        #endregion
                    }
                }

                // After the loop the MCF_DB schema is detached; the catch block does the same when
                // an earlier step fails.
                strQuery = "DETACH DATABASE MCF_DB; ";
                oSqliteCommand = new SQLiteCommand(ref strQuery);
                oSqliteCommand.ExecuteNonQuery();
            }
            catch(Exception oException)
            {
                // Detach database in the event of an exception
                strQuery = "DETACH DATABASE MCF_DB; ";
                oSqliteCommand = new SQLiteCommand(ref strQuery);
                oSqliteCommand.ExecuteNonQuery();

                // The error is logged with its stack trace and RecycleDbServer is called. The
                // catch block does not rethrow.
                WriteToEventLog(oException.Message + Environment.NewLine + oException.StackTrace, EventLogEntryType.Error);
                oDbServer.RecycleDbServer();
            }
            finally
            {
                // Runs on success and on failure, and ends by setting the critical-operation event
                // for other callers.
                dtMcfBrands.Dispose();
                dtMcfDevTypes.Dispose();
                dtMcfComponents.Dispose();
                dtMcfComponentProperties.Dispose();
                dtMcfFunctions.Dispose();
                dtMcfTemp.Dispose();
                dtMcfBrands = null;
                dtMcfDevTypes = null;
                dtMcfComponents = null;
                dtMcfComponentProperties = null;
                dtMcfFunctions = null;
                dtMcfTemp = null;

                // strOpenedMCFFilePath is cleared after every run, whatever the outcome.
                strOpenedMCFFilePath = string.Empty;

                oDbServer.evCriticalOpInPrg.Set();
            }
        }

        /// <summary>
        /// Compares the two sets by FunctionName and copies functions present in one set but not
        /// the other, in both directions. Project-only functions go into the main tables under
        /// strMyDbSetOfCodesId. Memory-only functions go into the MCF_DB tables under
        /// strPrjSetOfCodesId. Both directions are decided from the rows loaded at the start and
        /// then run in one transaction. Returns ExecuteNonQuery's result narrowed to short, 0 when
        /// nothing differs, or -1 after logging an error.
        /// </summary>
        private short ResolveMicroMissingFunctions(string strPrjSetOfCodesId, string strMyDbSetOfCodesId)
        {
            // The cast of the result to short is unchecked by default, so a value above 32767
            // would wrap to a negative number.
            short sNumOfRows = 0;

            DataTable dtMcfSeqOfCodes = null;
            DataTable dtMcfTemp = null;
            DataTable dtMyDbSeqOfCodes = null;
            DataTable dtMyDbTemp = null;
            StringBuilder sbQuery = new StringBuilder(1024);
            StringBuilder sbFilterForQuery = new StringBuilder(64);
            StringBuilder sbLeftCol = new StringBuilder(64);
            StringBuilder sbRightCol = new StringBuilder(64);

            try
            {
                // The two MCF clones are renamed to MCF_DB-qualified tables, while the two memory
                // clones keep the main table names. Each Fill and each generated FROM clause
                // therefore reads from the intended schema.
                dtMcfSeqOfCodes = oDbServer.oMemoryDb.dtMyDbFunctions.Clone();
                dtMcfTemp = oDbServer.oMemoryDb.dtMyDbCodes.Clone();
                dtMyDbSeqOfCodes = oDbServer.oMemoryDb.dtMyDbFunctions.Clone();
                dtMyDbTemp = oDbServer.oMemoryDb.dtMyDbCodes.Clone();

                dtMcfTemp.TableName = "MCF_DB." + DatabaseConstants.DatabaseView.O_Codes;
                dtMcfSeqOfCodes.TableName = "MCF_DB." + DatabaseConstants.DatabaseView.O_CodeLink;

                // Each function table is filled with one set's rows: the project set from MCF_DB
                // and the memory set from the main table.
                oDbServer.oMemoryDb.oSqliteAdapter.Fill("SetOfCodesId = '" + oDbServer.EscapeSpecialCharacters(strPrjSetOfCodesId) + "'", ref dtMcfSeqOfCodes);
                dtMcfSeqOfCodes.AcceptChanges();
                oDbServer.oMemoryDb.oSqliteAdapter.Fill("SetOfCodesId = '" + oDbServer.EscapeSpecialCharacters(strMyDbSetOfCodesId) + "'", ref dtMyDbSeqOfCodes);
                dtMcfSeqOfCodes.AcceptChanges();

                // Prepare filter
                for (int i = 0; i < dtMyDbSeqOfCodes.Rows.Count; i++)
                {
                    // One clause is added per memory function. For example, names A and B give
                    // "FunctionName <> 'A' AND FunctionName <> 'B' AND ".
                    sbFilterForQuery.Append("FunctionName <> '");
                    sbFilterForQuery.Append(oDbServer.EscapeSpecialCharacters(dtMyDbSeqOfCodes.Rows[i]["FunctionName"].ToString()));
                    sbFilterForQuery.Append("' AND ");
                }

                // The filter is non-empty whenever the memory set has rows, so this block runs in
                // both cases. With no memory rows, the project set id alone selects every project
                // function as missing.
                if (sbFilterForQuery.Length >= 4 || dtMyDbSeqOfCodes.Rows.Count == 0)
                {
                    if (dtMyDbSeqOfCodes.Rows.Count != 0)
                    {
                        // Removing the last four characters drops "AND " and leaves a trailing
                        // quote and space. The example above becomes "SetOfCodesId = 'p' AND
                        // FunctionName <> 'A' AND FunctionName <> 'B' ".
                        sbFilterForQuery.Remove(sbFilterForQuery.Length - 4, 4);
                        sbFilterForQuery.Insert(0, "SetOfCodesId = '" + oDbServer.EscapeSpecialCharacters(strPrjSetOfCodesId) + "' AND ");
                    }
                    else
                    {
                        sbFilterForQuery.Insert(0, "SetOfCodesId = '" + oDbServer.EscapeSpecialCharacters(strPrjSetOfCodesId) + "'");
                    }
                    
                    // These are the project functions whose names the memory set lacks.
                    DataRow[] drMissingFunctions = dtMcfSeqOfCodes.Select(sbFilterForQuery.ToString());
                    sbFilterForQuery.Remove(0, sbFilterForQuery.Length);

                    // Append column names and values for the left hand side of sql
                    // Codes
                    for (int j = 1; j < dtMyDbTemp.Columns.Count; j++)
                    {
                        // Column 0 (the code id) is left out because the inserts write NULL for
                        // it.
                        sbLeftCol.Append(dtMyDbTemp.Columns[j].ColumnName.ToString());
                        sbLeftCol.Append(", ");
                    }

                    sbLeftCol.Remove(sbLeftCol.Length - 2, 2);

                    // Functions
                    for (int j = 3; j < dtMyDbSeqOfCodes.Columns.Count; j++)
                    {
                        sbRightCol.Append(dtMyDbSeqOfCodes.Columns[j].ColumnName.ToString());
                        sbRightCol.Append(", ");
                    }

                    sbRightCol.Remove(sbRightCol.Length - 2, 2);

                    // SQL Query
                    // An INSERT statement may insert more than one row of data, but regardless of the number of rows it adds, it always adds complete rows or no rows at all.
                    // http://www.sqlite.org/atomiccommit.html
                    // Lets take care of atomic commit when we execute the query
                    for (int i = 0; i < drMissingFunctions.Length; i++)
                    {
                        // For each missing function, the code is copied from MCF_DB into the main
                        // codes table, then a function row is added under strMyDbSetOfCodesId and
                        // linked to MAX(CodeId). That is the code just copied when its new id is
                        // the highest. The set id is a quoted literal here because the target set
                        // already exists.
                        sbQuery.Append("INSERT INTO ");
                        sbQuery.Append(oDbServer.oMemoryDb.dtMyDbCodes.TableName);
                        sbQuery.Append(" (");
                        sbQuery.Append(oDbServer.oMemoryDb.dtMyDbCodes.Columns[0].ColumnName.ToString());
                        sbQuery.Append(", ");
                        sbQuery.Append(sbLeftCol);
                        sbQuery.Append(") SELECT ");
                        sbQuery.Append("NULL, ");
                        sbQuery.Append(sbLeftCol);
                        sbQuery.Append(" FROM ");
                        sbQuery.Append(dtMcfTemp.TableName);
                        sbQuery.Append(" WHERE ");
                        sbQuery.Append(dtMcfTemp.Columns[0].ColumnName.ToString());
                        sbQuery.Append("='");
                        sbQuery.Append(oDbServer.EscapeSpecialCharacters(drMissingFunctions[i][dtMcfTemp.Columns[0].ColumnName].ToString()));
                        sbQuery.Append("'; ");

                        sbQuery.Append("INSERT INTO ");
                        sbQuery.Append(oDbServer.oMemoryDb.dtMyDbFunctions.TableName);
                        sbQuery.Append(" (");
                        sbQuery.Append(oDbServer.oMemoryDb.dtMyDbFunctions.Columns[0].ColumnName.ToString());
                        sbQuery.Append(", ");
                        sbQuery.Append(oDbServer.oMemoryDb.dtMyDbFunctions.Columns[1].ColumnName.ToString());
                        sbQuery.Append(", ");
                        sbQuery.Append(oDbServer.oMemoryDb.dtMyDbFunctions.Columns[2].ColumnName.ToString());
                        sbQuery.Append(", ");
                        sbQuery.Append(sbRightCol);
                        sbQuery.Append(") SELECT ");
                        sbQuery.Append("NULL, '");
                        sbQuery.Append(oDbServer.EscapeSpecialCharacters(strMyDbSetOfCodesId));
                        sbQuery.Append("', (SELECT MAX(CodeId) FROM ");
                        sbQuery.Append(oDbServer.oMemoryDb.dtMyDbCodes.TableName);
                        sbQuery.Append("), ");
                        sbQuery.Append(sbRightCol);
                        sbQuery.Append(" FROM ");
                        sbQuery.Append(dtMcfSeqOfCodes.TableName);
                        sbQuery.Append(" WHERE ");
                        sbQuery.Append(dtMcfSeqOfCodes.Columns["SetOfCodesId"].ColumnName.ToString());
                        sbQuery.Append("='");
                        sbQuery.Append(oDbServer.EscapeSpecialCharacters(strPrjSetOfCodesId));
                        sbQuery.Append("' AND CodeLinkId='");
                        sbQuery.Append(oDbServer.EscapeSpecialCharacters(drMissingFunctions[i]["CodeLinkId"].ToString()));
                        sbQuery.Append("'; ");
                    }

                    // Emptying the column builders keeps the second pass from appending to them.
                    // sbQuery is kept so both directions end up in one batch.
                    sbLeftCol.Remove(0, sbLeftCol.Length);
                    sbRightCol.Remove(0, sbRightCol.Length);
                }

                sbFilterForQuery.Remove(0, sbFilterForQuery.Length);
                sbLeftCol.Remove(0, sbLeftCol.Length);
                sbRightCol.Remove(0, sbRightCol.Length);

                // Prepare filter
                for (int i = 0; i < dtMcfSeqOfCodes.Rows.Count; i++)
                {
                    // Mirror pass: the filter now lists the project function names. Its rows come
                    // from dtMcfSeqOfCodes as loaded at the start, so the inserts queued by the
                    // first pass do not change it.
                    sbFilterForQuery.Append("FunctionName <> '");
                    sbFilterForQuery.Append(oDbServer.EscapeSpecialCharacters(dtMcfSeqOfCodes.Rows[i]["FunctionName"].ToString()));
                    sbFilterForQuery.Append("' AND ");
                }

                if (sbFilterForQuery.Length >= 4 || dtMcfSeqOfCodes.Rows.Count == 0)
                {
                    if (dtMcfSeqOfCodes.Rows.Count != 0)
                    {
                        sbFilterForQuery.Remove(sbFilterForQuery.Length - 4, 4);
                        sbFilterForQuery.Insert(0, "SetOfCodesId = '" + oDbServer.EscapeSpecialCharacters(strMyDbSetOfCodesId) + "' AND ");
                    }
                    else
                    {
                        sbFilterForQuery.Insert(0, "SetOfCodesId = '" + oDbServer.EscapeSpecialCharacters(strMyDbSetOfCodesId) + "'");
                    }

                    // These are the memory functions whose names are missing from the project set.
                    DataRow[] drMissingFunctions = dtMyDbSeqOfCodes.Select(sbFilterForQuery.ToString());
                    sbFilterForQuery.Remove(0, sbFilterForQuery.Length);

                    // Append column names and values for the left hand side of sql
                    // Codes
                    for (int j = 1; j < dtMyDbTemp.Columns.Count; j++)
                    {
                        sbLeftCol.Append(dtMyDbTemp.Columns[j].ColumnName.ToString());
                        sbLeftCol.Append(", ");
                    }

                    sbLeftCol.Remove(sbLeftCol.Length - 2, 2);

                    // Functions
                    for (int j = 3; j < dtMyDbSeqOfCodes.Columns.Count; j++)
                    {
                        sbRightCol.Append(dtMyDbSeqOfCodes.Columns[j].ColumnName.ToString());
                        sbRightCol.Append(", ");
                    }

                    sbRightCol.Remove(sbRightCol.Length - 2, 2);

                    // SQL Query
                    // An INSERT statement may insert more than one row of data, but regardless of the number of rows it adds, it always adds complete rows or no rows at all.
                    // http://www.sqlite.org/atomiccommit.html
                    // Lets take care of atomic commit when we execute the query
                    for (int i = 0; i < drMissingFunctions.Length; i++)
                    {
                        // Same statement pair in the reverse direction. The code comes from the
                        // main codes table into MCF_DB, and the function row is added to the
                        // MCF_DB function table under strPrjSetOfCodesId, linked to MAX(CodeId) in
                        // MCF_DB.
                        sbQuery.Append("INSERT INTO ");
                        sbQuery.Append(dtMcfTemp.TableName);
                        sbQuery.Append(" (");
                        sbQuery.Append(oDbServer.oMemoryDb.dtMyDbCodes.Columns[0].ColumnName.ToString());
                        sbQuery.Append(", ");
                        sbQuery.Append(sbLeftCol);
                        sbQuery.Append(") SELECT ");
                        sbQuery.Append("NULL, ");
                        sbQuery.Append(sbLeftCol);
                        sbQuery.Append(" FROM ");
                        sbQuery.Append(oDbServer.oMemoryDb.dtMyDbCodes.TableName);
                        sbQuery.Append(" WHERE ");
                        sbQuery.Append(oDbServer.oMemoryDb.dtMyDbCodes.Columns[0].ColumnName.ToString());
                        sbQuery.Append("='");
                        // The code id is read from the memory function row under the main codes
                        // table's first column name.
                        sbQuery.Append(oDbServer.EscapeSpecialCharacters(drMissingFunctions[i][oDbServer.oMemoryDb.dtMyDbCodes.Columns[0].ColumnName].ToString()));
                        sbQuery.Append("'; ");

                        sbQuery.Append("INSERT INTO ");
                        sbQuery.Append(dtMcfSeqOfCodes.TableName);
                        sbQuery.Append(" (");
                        sbQuery.Append(dtMcfSeqOfCodes.Columns[0].ColumnName.ToString());
                        sbQuery.Append(", ");
                        sbQuery.Append(dtMcfSeqOfCodes.Columns[1].ColumnName.ToString());
                        sbQuery.Append(", ");
                        sbQuery.Append(dtMcfSeqOfCodes.Columns[2].ColumnName.ToString());
                        sbQuery.Append(", ");
                        sbQuery.Append(sbRightCol);
                        sbQuery.Append(") SELECT ");
                        sbQuery.Append("NULL, '");
                        sbQuery.Append(oDbServer.EscapeSpecialCharacters(strPrjSetOfCodesId));
                        sbQuery.Append("', (SELECT MAX(CodeId) FROM ");
                        sbQuery.Append(dtMcfTemp.TableName);
                        sbQuery.Append("), ");
                        sbQuery.Append(sbRightCol);
                        sbQuery.Append(" FROM ");
                        // dtMyDbSeqOfCodes kept the main table name, so the function values are
                        // selected from the main table by strMyDbSetOfCodesId and the row's
                        // CodeLinkId.
                        sbQuery.Append(dtMyDbSeqOfCodes.TableName);
                        sbQuery.Append(" WHERE ");
                        sbQuery.Append(dtMyDbSeqOfCodes.Columns["SetOfCodesId"].ColumnName.ToString());
                        sbQuery.Append("='");
                        sbQuery.Append(oDbServer.EscapeSpecialCharacters(strMyDbSetOfCodesId));
                        sbQuery.Append("' AND CodeLinkId='");
                        sbQuery.Append(oDbServer.EscapeSpecialCharacters(drMissingFunctions[i]["CodeLinkId"].ToString()));
                        sbQuery.Append("'; ");
                    }

                    sbLeftCol.Remove(0, sbLeftCol.Length);
                    sbRightCol.Remove(0, sbRightCol.Length);
                }

                // Begin a transaction and execute it in the database server
                if (sbQuery.Length > 0)
                {
                    // Both directions run together in one transaction. An empty batch skips
                    // execution, and the method returns 0.
                    sbQuery.Insert(0, "BEGIN TRANSACTION; ");
                    sbQuery.Append("COMMIT; ");
                    string strQuery = sbQuery.ToString();
                    SQLiteCommand oSqliteCmd = new SQLiteCommand(ref strQuery);
                    sNumOfRows = (short)(oSqliteCmd.ExecuteNonQuery());
                    oSqliteCmd = null;
                    sbQuery.Remove(0, sbQuery.Length);
                }
            }
            catch (Exception oException)
            {
                // On failure the error is logged and -1 is returned.
                WriteToEventLog(oException.Message + Environment.NewLine + oException.StackTrace, EventLogEntryType.Error);
                return -1;
            }
            finally
            {
                // Besides disposing the clones, the finally block clears every row from the memory
                // functions and codes tables after each call, successful or not. Their structure
                // and TableName remain, and the caller still uses them to build SQL.
                dtMcfSeqOfCodes.Dispose();
                dtMcfTemp.Dispose();
                dtMyDbSeqOfCodes.Dispose();
                dtMyDbTemp.Dispose();
                oDbServer.oMemoryDb.dtMyDbFunctions.Clear();
                oDbServer.oMemoryDb.dtMyDbCodes.Clear();
            }

            return sNumOfRows;
        }
    }
}
