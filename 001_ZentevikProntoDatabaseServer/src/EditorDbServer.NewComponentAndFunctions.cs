/*
 * Writes components and their functions into MyDatabase for the editor server. It creates
 * component rows along with any brand and device type they name, inserts function (code link) rows
 * for one set of codes, and deletes function rows together with codes that nothing else
 * references. Each method checks that oDbServer exists and acts only for DatabaseType.MyDatabase.
 * It builds DataTable filter strings for the cache tables in oDbServer.oMemoryDb, writes through
 * SQLiteAdapter, and then refills or edits those cache tables to match what was written.
 * CreateNewComponent, CreateFunctionsFromViewInComponent and DeleteFunctionsInComponent take the
 * shared evCriticalOpInPrg event by waiting on it and resetting it, and set it again in finally;
 * CreateFunctionsInComponent instead takes the oSynchMyDbFunctions_I monitor. Names that clash
 * with existing rows get a timestamp suffix, and methods with a catch block log the error, return
 * -100 and call RecycleDbServer.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Zentevik.Pronto.DataAdapter;
using Zentevik.Pronto.SQLiteClient;

namespace Zentevik.Pronto.DatabaseServer
{
    /// <summary>
    /// Server class on editor data
    /// </summary>
    public partial class EditorDbServer : MarshalByRefObject
    {
        #region Public methods 

        /// <summary>
        /// Method to create a new form based on input parameters.
        /// </summary>
        /// <param name="eDbType">DatabaseType Enumerator tells the place where data to insert</param>
        /// <param name="dtNewComponent">Contains the data that are needed to create the inital view of the component</param>
        /// <returns>Status, based on operation</returns> 
        public short CreateNewComponent(DatabaseConstants.DatabaseType eDbType,
            ref DataTable dtNewComponent
            )
        {
            // -10 means there is no server instance to work with; this is checked before anything
            // else, including the database type.
            if (oDbServer == null)
            {
                return -10;
            }

            // Only MyDatabase is written; any other type goes to the else branch and returns 0
            // without touching the data.
            if (eDbType == DatabaseConstants.DatabaseType.MyDatabase)
            {
                // Waiting and then resetting makes the event act as a gate: this call blocks until
                // the holder sets it, then keeps it closed for others until the finally block sets
                // it again. The wait and the reset are two separate calls, not one atomic step.
                if (oDbServer.evCriticalOpInPrg != null)
                {
                    oDbServer.evCriticalOpInPrg.WaitOne();
                    oDbServer.evCriticalOpInPrg.Reset();
                }

                // Starts at 1 and is replaced by the InsertRows result, or by -100 on an
                // exception.
                short shStatus = 1;
                try
                {
                    SQLiteAdapter oDbAdapter = new SQLiteAdapter();
                    // Clone copies only the schema, so these are empty scratch tables shaped like
                    // the cached brand and device type tables, used to insert one new row at a
                    // time.
                    DataTable dtNewBrands = oDbServer.oMemoryDb.dtMyDbBrands.Clone();
                    DataTable dtNewDevTypes = oDbServer.oMemoryDb.dtMyDbDevTypes.Clone();
                    // The capacity allows 64 characters per input row; the builder grows if a
                    // filter is longer.
                    StringBuilder sbQuery = new StringBuilder(64 * dtNewComponent.Rows.Count);

                    // The table name is set to the M_SetOfCodes view name, and this table is what
                    // InsertRows receives at the end.
                    dtNewComponent.TableName = DatabaseConstants.DatabaseView.M_SetOfCodes.ToString();
                    // With no primary key, rows whose ID columns are rewritten below (every
                    // SetOfCodesId becomes "NULL") cannot violate uniqueness.
                    dtNewComponent.PrimaryKey = null;

                    // On input, the brand and type ID columns of each row hold names, not IDs.
                    // This loop swaps them for IDs, creating brands and types that are missing,
                    // and then checks whether the model already exists.
                    for (int intCount = 0; intCount < dtNewComponent.Rows.Count; intCount++)
                    {
                        // ?1 this is to remove the data if residual data is still in the table
                        dtNewBrands.Clear();
                        // Both scratch tables are cleared on every pass, so InsertRows only ever
                        // receives the one row added in that pass.
                        dtNewDevTypes.Clear();

                        // 2step this is to check in the dbMemory if this already exists
                        DataRow[] drFind = oDbServer.oMemoryDb.dtMyDbBrands.Select
                            ("BrandName = '" + oDbServer.EscapeSpecialCharacters(dtNewComponent.Rows[intCount][Constants.DsBrandIdField].ToString()) + "'");

                        // 2. this is to check how many items are there
                        if (drFind != null && drFind.Length > 0)                            // 3. this tells us that there are matches
                        {
                            // A cached brand with this name exists. For example, a name 'Alpha'
                            // cached with BrandId 4 turns the cell from 'Alpha' into '4'; if
                            // several rows share the name, the first match wins.
                            dtNewComponent.Rows[intCount][Constants.DsBrandIdField] =
                                drFind[0][Constants.DsBrandIdField].ToString();

                            // Commits the rewrite so the input row holds no pending change.
                            dtNewComponent.AcceptChanges();
                        }
                        else                                                                // 3. here there are no matches so a new entry
                        {
                            // No cached brand has this name, so one row with "NULL" as its ID and
                            // the name as BrandName is written to the database.
                            DataRow dRow = dtNewBrands.NewRow();                            // which will be inserted
                            dRow[Constants.DsBrandIdField] = "NULL";
                            dRow[Constants.DsBrandNameField] = dtNewComponent.Rows[intCount][Constants.DsBrandIdField].ToString();
                            dtNewBrands.Rows.Add(dRow);
                            // InsertRows writes the single scratch row. The Fill that follows,
                            // filtered on BrandName, loads that row back into the brand cache with
                            // the BrandId the database holds for it.
                            oDbAdapter.InsertRows(ref dtNewBrands);
                            dRow = null;

                            // this is to get the BrandId of the newly generated Row
                            oDbAdapter.Fill("BrandName = '" + oDbServer.EscapeSpecialCharacters(dtNewComponent.Rows[intCount][Constants.DsBrandIdField].ToString()) + "'",
                                ref oDbServer.oMemoryDb.dtMyDbBrands);
                            oDbServer.oMemoryDb.dtMyDbBrands.AcceptChanges();

                            // The new BrandId is read from the last row of the cache, which relies
                            // on the preceding Fill having appended the inserted brand at the end.
                            dRow = oDbServer.oMemoryDb.dtMyDbBrands.Rows[oDbServer.oMemoryDb.dtMyDbBrands.Rows.Count - 1];
                            dtNewComponent.Rows[intCount][Constants.DsBrandIdField] =
                                dRow[Constants.DsBrandIdField].ToString();

                            dtNewComponent.AcceptChanges();
                        }

                        // 2step this is to check in the dbMemory if this already exists
                        drFind = null;
                        // Same lookup as for brands, now mapping the type name held in the TypeId
                        // column to a TypeId through the device type cache.
                        drFind = oDbServer.oMemoryDb.dtMyDbDevTypes.Select
                            ("TypeName = '" + oDbServer.EscapeSpecialCharacters(dtNewComponent.Rows[intCount][Constants.DsTypeIdField].ToString()) + "'");
                        if (drFind != null && drFind.Length > 0)// this tells us that there is a match
                        {
                            dtNewComponent.Rows[intCount][Constants.DsTypeIdField] =
                                drFind[0][Constants.DsTypeIdField].ToString();

                            dtNewComponent.AcceptChanges();
                        }
                        else // here there is that the values is not there so a new entry is made
                        {
                            // The type is missing, so it is inserted through the scratch table,
                            // loaded back with a TypeName filter, and its TypeId taken from the
                            // last cache row, exactly as for brands.
                            DataRow dRow = dtNewDevTypes.NewRow();
                            dRow[Constants.DsTypeIdField] = "NULL";
                            dRow[Constants.DsTypeNameField] = dtNewComponent.Rows[intCount][Constants.DsTypeIdField].ToString();
                            dtNewDevTypes.Rows.Add(dRow);
                            oDbAdapter.InsertRows(ref dtNewDevTypes);
                            dRow = null;

                            // this is to get the TypeId of the newly generated Row
                            oDbAdapter.Fill("TypeName = '" + oDbServer.EscapeSpecialCharacters(dtNewComponent.Rows[intCount][Constants.DsTypeIdField].ToString()) + "'",
                                ref oDbServer.oMemoryDb.dtMyDbDevTypes);
                            oDbServer.oMemoryDb.dtMyDbDevTypes.AcceptChanges();

                            dRow = oDbServer.oMemoryDb.dtMyDbDevTypes.Rows[oDbServer.oMemoryDb.dtMyDbDevTypes.Rows.Count - 1];
                            dtNewComponent.Rows[intCount][Constants.DsTypeIdField] =
                                dRow[Constants.DsTypeIdField].ToString();

                            dtNewComponent.AcceptChanges();
                        }


                        // The filter is rebuilt for each row and matches a component by brand ID,
                        // type ID, model name and control type, e.g. BrandId = '4' AND TypeId =
                        // '9' AND ModelName = 'X1' AND ControlType = 'IR'. The model name goes
                        // through EscapeSpecialCharacters, quotes in the control type are doubled,
                        // and the two IDs are used as they are.
                        sbQuery.Remove(0, sbQuery.Length);
                        sbQuery.Append("BrandId = '");
                        sbQuery.Append(dtNewComponent.Rows[intCount][Constants.DsBrandIdField].ToString());
                        sbQuery.Append("' AND TypeId = '");
                        sbQuery.Append(dtNewComponent.Rows[intCount][Constants.DsTypeIdField].ToString());
                        sbQuery.Append("' AND ModelName = '");
                        sbQuery.Append(oDbServer.EscapeSpecialCharacters(
                            dtNewComponent.Rows[intCount]["ModelName"].ToString()));
                        sbQuery.Append("' AND ControlType = '");
                        sbQuery.Append(
                            dtNewComponent.Rows[intCount][Constants.DsControlTypeField].ToString().Replace("\'", "\'\'"));
                        sbQuery.Append("'");

                        // this is to check in MyDatabase
                        drFind = null;
                        // A clash is looked for in three places in turn: the component cache, then
                        // the component properties cache, and finally the database itself through
                        // a Fill into the properties cache.
                        drFind = oDbServer.oMemoryDb.dtMyDbComponents.Select(sbQuery.ToString());

                        // this is is to search elsewhere in memory of something already in the table
                        if (drFind == null || drFind.Length == 0)
                        {
                            drFind = oDbServer.oMemoryDb.dtMyDbComponentProperties.Select(sbQuery.ToString());
                            // this is to search elsewhere in memory of something already in the table
                            if (drFind == null || drFind.Length == 0)
                            {
                                // Fill brings matching database rows into the properties cache,
                                // and the same filter is then run on the cache to see whether any
                                // arrived.
                                oDbAdapter.Fill(sbQuery.ToString(), ref oDbServer.oMemoryDb.dtMyDbComponentProperties);
                                drFind = oDbServer.oMemoryDb.dtMyDbComponentProperties.Select(sbQuery.ToString());

                                if (drFind != null && drFind.Length > 0)
                                {
                                    // A component found only in the database is also added to the
                                    // component cache. Its brand and type names are looked up by
                                    // ID so the cached row is complete.
                                    DataRow drNew = oDbServer.oMemoryDb.dtMyDbComponents.NewRow();
                                    drNew[Constants.DsSetOfCodesIdField] = drFind[0][Constants.DsSetOfCodesIdField].ToString();
                                    drNew[Constants.DsBrandIdField] = drFind[0][Constants.DsBrandIdField].ToString();
                                    drNew[Constants.DsTypeIdField] = drFind[0][Constants.DsTypeIdField].ToString();
                                    drNew["ModelName"] =
                                        oDbServer.EscapeSpecialCharacters(drFind[0]["ModelName"].ToString());
                                    drNew[Constants.DsControlTypeField] = drFind[0][Constants.DsControlTypeField].ToString();
                                    drNew[Constants.DsIsDeleteField] = "0";

                                    // 3. this is to insert the Branded values
                                    DataRow dRowBrand = oDbServer.oMemoryDb.dtMyDbBrands.Rows.Find(drFind[0][Constants.DsBrandIdField].ToString());

                                    // Rows.Find needs a primary key on the brand cache. When the
                                    // brand is not cached yet, it is filled by BrandId and looked
                                    // up again.
                                    if (dRowBrand == null)
                                    {
                                        oDbAdapter.Fill("BrandId = '" + drFind[0][Constants.DsBrandIdField].ToString() + "'",
                                            ref oDbServer.oMemoryDb.dtMyDbBrands);
                                        dRowBrand = oDbServer.oMemoryDb.dtMyDbBrands.Rows.Find(drFind[0]["BrandId"].ToString());
                                    }

                                    drNew[Constants.DsBrandNameField] = dRowBrand[Constants.DsBrandNameField].ToString();

                                    DataRow dRowDevType = oDbServer.oMemoryDb.dtMyDbDevTypes.Rows.Find(drFind[0][Constants.DsTypeIdField].ToString());

                                    // Same fetch-on-miss step for the device type row.
                                    if (dRowDevType == null)
                                    {
                                        oDbAdapter.Fill("TypeId = '" + drFind[0][Constants.DsTypeIdField].ToString() + "'",
                                            ref oDbServer.oMemoryDb.dtMyDbDevTypes);
                                        dRowDevType = oDbServer.oMemoryDb.dtMyDbDevTypes.Rows.Find(drFind[0]["TypeId"].ToString());
                                    }

                                    drNew[Constants.DsTypeNameField] = dRowDevType[Constants.DsTypeNameField].ToString();
                                    // AcceptChanges right after Add leaves the new cache row
                                    // Unchanged, so it counts as loaded data rather than a pending
                                    // insert.
                                    oDbServer.oMemoryDb.dtMyDbComponents.Rows.Add(drNew);
                                    oDbServer.oMemoryDb.dtMyDbComponents.AcceptChanges();
                                }
                            }
                        }

                        // A match in any of the three places means the model already exists. The
                        // model name then gets a suffix in the format ' dd-MMM-yyyy hh:mm:ss:FFF
                        // tt' and is inserted as a separate component.
                        if (drFind != null && drFind.Length > 0)
                        {
                            // so this loop is for newly added rows in the addDevice menu,
                            // where a model with the same name is already present
                            if (dtNewComponent.Rows[intCount]["ModelName"].ToString().Length > 200)
                            {
                                // A name longer than 200 characters is cut to its first 200 before
                                // the suffix is added, e.g. a 250-character name becomes 200
                                // characters plus the timestamp. The value stored is the
                                // EscapeSpecialCharacters result.
                                dtNewComponent.Rows[intCount]["ModelName"] =
                                    oDbServer.EscapeSpecialCharacters(dtNewComponent.Rows[intCount]["ModelName"].ToString().Substring(0, 200))
                                    + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt");
                            }
                            else
                            {
                                dtNewComponent.Rows[intCount]["ModelName"] =
                                    oDbServer.EscapeSpecialCharacters(dtNewComponent.Rows[intCount]["ModelName"].ToString())
                                    + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt");
                            }

                            dtNewComponent.AcceptChanges();
                        }
                        drFind = null;
                        // Every row's SetOfCodesId is set to "NULL" before the insert, the same
                        // marker used for new brand and type rows; the stored IDs are read back
                        // afterwards.
                        dtNewComponent.Rows[intCount][Constants.DsSetOfCodesIdField] = "NULL";
                    }
                    // All component rows go to the database in one InsertRows call. Its result,
                    // cast to short, becomes the status, and a negative result skips the cache
                    // update.
                    shStatus = (short)oDbAdapter.InsertRows(ref dtNewComponent);
                    if (shStatus >= 0)
                    {
                        sbQuery.Remove(0, sbQuery.Length);

                        // Builds one OR-joined filter with a bracketed group per row, e.g.
                        // (BrandId = '4' AND ... AND ControlType = 'IR') OR (BrandId = '5' AND
                        // ...) OR , so a single Fill pulls every new row into the properties
                        // cache.
                        for (int intCount = 0; intCount < dtNewComponent.Rows.Count; intCount++)
                        {
                            sbQuery.Append("(");
                            sbQuery.Append("BrandId = '");
                            sbQuery.Append(dtNewComponent.Rows[intCount][Constants.DsBrandIdField].ToString());
                            sbQuery.Append("' AND ");
                            sbQuery.Append("TypeId = '");
                            sbQuery.Append(dtNewComponent.Rows[intCount][Constants.DsTypeIdField].ToString());
                            sbQuery.Append("' AND ");
                            sbQuery.Append("ModelName = '");
                            sbQuery.Append(
                                dtNewComponent.Rows[intCount]["ModelName"].ToString().Replace("\'", "\'\'"));
                            sbQuery.Append("' AND ");
                            sbQuery.Append("ControlType = '");
                            sbQuery.Append(
                                dtNewComponent.Rows[intCount][Constants.DsControlTypeField].ToString().Replace("\'", "\'\'"));
                            sbQuery.Append("') OR ");
                        }

                        // Drops the trailing ' OR ' (four characters) left after the last group.
                        sbQuery.Remove(sbQuery.Length - 4, 4);
                        oDbAdapter.Fill(sbQuery.ToString(), ref oDbServer.oMemoryDb.dtMyDbComponentProperties);
                        oDbServer.oMemoryDb.dtMyDbComponentProperties.AcceptChanges();

                        sbQuery.Remove(0, sbQuery.Length);

                        // For each row, the four-column condition is appended to sbQuery and run
                        // against the properties cache to read back the SetOfCodesId the insert
                        // produced.
                        for (int intCount = 0; intCount < dtNewComponent.Rows.Count; intCount++)
                        {
                            sbQuery.Append("BrandId = '");
                            sbQuery.Append(dtNewComponent.Rows[intCount][Constants.DsBrandIdField].ToString());
                            sbQuery.Append("' AND ");
                            sbQuery.Append("TypeId = '");
                            sbQuery.Append(dtNewComponent.Rows[intCount][Constants.DsTypeIdField].ToString());
                            sbQuery.Append("' AND ");
                            sbQuery.Append("ModelName = '");
                            sbQuery.Append(oDbServer.EscapeSpecialCharacters(
                                dtNewComponent.Rows[intCount]["ModelName"].ToString()));
                            sbQuery.Append("' AND ");
                            sbQuery.Append("ControlType = '");
                            sbQuery.Append(
                                dtNewComponent.Rows[intCount][Constants.DsControlTypeField].ToString().Replace("\'", "\'\'"));
                            sbQuery.Append("'");

                            DataRow[] drSetOfCodesId = oDbServer.oMemoryDb.dtMyDbComponentProperties.Select(sbQuery.ToString());
                            if (drSetOfCodesId != null && drSetOfCodesId.Length > 0)
                            {
                                dtNewComponent.Rows[intCount][Constants.DsSetOfCodesIdField] =
                                    drSetOfCodesId[0][Constants.DsSetOfCodesIdField].ToString();
                            }
                            else
                            {
                                // -1 marks a row whose inserted component was not found in the
                                // properties cache.
                                dtNewComponent.Rows[intCount][Constants.DsSetOfCodesIdField] = "-1";
                            }

                            dtNewComponent.AcceptChanges();

                            // Mirrors each new component into the component cache, with brand and
                            // type names taken by ID. Find relies on the brand and type rows
                            // resolved in the first loop still being in those caches.
                            DataRow drNew = oDbServer.oMemoryDb.dtMyDbComponents.NewRow();
                            drNew[Constants.DsSetOfCodesIdField] = dtNewComponent.Rows[intCount][Constants.DsSetOfCodesIdField].ToString();
                            drNew[Constants.DsBrandIdField] = dtNewComponent.Rows[intCount][Constants.DsBrandIdField].ToString();

                            DataRow dRow = oDbServer.oMemoryDb.dtMyDbBrands.Rows.Find(dtNewComponent.Rows[intCount][Constants.DsBrandIdField].ToString());
                            drNew[Constants.DsBrandNameField] = dRow[Constants.DsBrandNameField].ToString();
                            drNew[Constants.DsTypeIdField] = dtNewComponent.Rows[intCount][Constants.DsTypeIdField].ToString();

                            dRow = oDbServer.oMemoryDb.dtMyDbDevTypes.Rows.Find(dtNewComponent.Rows[intCount][Constants.DsTypeIdField].ToString());
                            drNew[Constants.DsTypeNameField] = dRow[Constants.DsTypeNameField].ToString();

                            drNew["ModelName"] =
                                oDbServer.EscapeSpecialCharacters(dtNewComponent.Rows[intCount]["ModelName"].ToString());

                            drNew[Constants.DsControlTypeField] = dtNewComponent.Rows[intCount][Constants.DsControlTypeField].ToString();
                            drNew[Constants.DsIsDeleteField] = "0";

                            oDbServer.oMemoryDb.dtMyDbComponents.Rows.Add(drNew);
                            oDbServer.oMemoryDb.dtMyDbComponents.AcceptChanges();

                            drNew = null;
                        }
                    }

                    // The scratch tables are disposed here only on the success path; the catch
                    // block does not reach this code.
                    if (dtNewBrands != null)
                    {
                        dtNewBrands.Dispose();
                        dtNewBrands = null;
                    }

                    if (dtNewDevTypes != null)
                    {
                        dtNewDevTypes.Dispose();
                        dtNewDevTypes = null;
                    }

                    oDbAdapter = null;
                }
                catch (Exception ex)
                {
                    // On failure the caller's table is disposed. Because it is passed by ref, the
                    // caller's variable is also set to null.
                    if (dtNewComponent != null)
                    {
                        dtNewComponent.Dispose();
                        dtNewComponent = null;
                    }

                    // The message and stack trace go to the event log as an error, the status
                    // becomes -100, and the server is recycled through RecycleDbServer.
                    WriteToEventLog(ex.Message + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                    shStatus = -100;

                    oDbServer.RecycleDbServer();
                }
                finally
                {
                    // Reopens the gate taken at the start, whether the body succeeded or threw.
                    oDbServer.evCriticalOpInPrg.Set();
                }
                return shStatus;
            }
            else
            {
                // Other database types are ignored and reported as 0.
                return 0;
            }
        }

        /// <summary>
        /// Method to create new command in database based on input
        /// parameters.
        /// </summary>
        /// <param name="eDBType">DatabaseType Enumerator tells the place where data to insert</param>
        /// <param name="dtFunctions">DataTable containing the code information from CTArea</param>
        /// <returns>Status, based on operation</returns> 
        public short CreateFunctionsFromViewInComponent(DatabaseConstants.DatabaseType eDBType,
            ref DataTable dtFunctions)
        {
            // Checks run in order before the gate is taken: a missing server gives -10, any type
            // other than MyDatabase gives -3, and an empty table gives -2.
            if (oDbServer == null)
            {
                return -10;
            }

            if (eDBType != DatabaseConstants.DatabaseType.MyDatabase)
            {
                return -3;
            }

            if (dtFunctions.Rows.Count == 0)
            {
                return -2;
            }

            // Same wait-then-reset gate as CreateNewComponent, held across both inner calls.
            if (oDbServer.evCriticalOpInPrg != null)
            {
                oDbServer.evCriticalOpInPrg.WaitOne();
                oDbServer.evCriticalOpInPrg.Reset();
            }

            short shStatus = 1;
            // There is no catch here, so an exception from either call passes to the caller after
            // finally has set the event again.
            try
            {
            // ?v.imp Make sure the important flags are named as they are in database
            oDbServer.oMemoryDb.dtMyDbCodes.Clear();

            // The codes cache is emptied before and after the work, so CreateCodesForFunctions
            // starts from an empty dtMyDbCodes. Seven columns get the extended property Dirty =
            // "-1" for that call and are set back to "0" after it; the properties travel with the
            // table to the callee.
            dtFunctions.Columns[Constants.DsCodeLinkIdField].ExtendedProperties["Dirty"] = "-1";
            dtFunctions.Columns[Constants.DsSetOfCodesIdField].ExtendedProperties["Dirty"] = "-1";
            dtFunctions.Columns[Constants.DsUniversalNameIdField].ExtendedProperties["Dirty"] = "-1";
            dtFunctions.Columns[Constants.DsFunctionNameField].ExtendedProperties["Dirty"] = "-1";
            dtFunctions.Columns[Constants.DsDurationField].ExtendedProperties["Dirty"] = "-1";
            dtFunctions.Columns[Constants.DsRatingsField].ExtendedProperties["Dirty"] = "-1";
            dtFunctions.Columns[Constants.DsRepeatFlagField].ExtendedProperties["Dirty"] = "-1";

            oDbServer.CreateCodesForFunctions(eDBType, ref dtFunctions);
            dtFunctions.Columns[Constants.DsCodeLinkIdField].ExtendedProperties["Dirty"] = "0";
            dtFunctions.Columns[Constants.DsSetOfCodesIdField].ExtendedProperties["Dirty"] = "0";
            dtFunctions.Columns[Constants.DsUniversalNameIdField].ExtendedProperties["Dirty"] = "0";
            dtFunctions.Columns[Constants.DsFunctionNameField].ExtendedProperties["Dirty"] = "0";
            dtFunctions.Columns[Constants.DsDurationField].ExtendedProperties["Dirty"] = "0";
            dtFunctions.Columns[Constants.DsRatingsField].ExtendedProperties["Dirty"] = "0";
            dtFunctions.Columns[Constants.DsRepeatFlagField].ExtendedProperties["Dirty"] = "0";

            // The six code columns are then flagged "-1" for CreateFunctionsInComponent. Unlike
            // the first group they are not reset afterwards, so the caller's table keeps these
            // flags.
            dtFunctions.Columns[Constants.DsSourceField].ExtendedProperties["Dirty"] = "-1";
            dtFunctions.Columns[Constants.DsIrCodeField].ExtendedProperties["Dirty"] = "-1";
            dtFunctions.Columns[Constants.DsSerialCodeField].ExtendedProperties["Dirty"] = "-1";
            dtFunctions.Columns[Constants.DsEthernetCodeField].ExtendedProperties["Dirty"] = "-1";
            dtFunctions.Columns[Constants.DsIsRcsCodeField].ExtendedProperties["Dirty"] = "-1";
            dtFunctions.Columns[Constants.DsSerialCodeTypeField].ExtendedProperties["Dirty"] = "-1";

            // Always targets MyDatabase, which the check above already guarantees for eDBType; the
            // callee's status is returned unchanged.
            shStatus = oDbServer.CreateFunctionsInComponent(DatabaseConstants.DatabaseType.MyDatabase, ref dtFunctions);

            // Clearing again drops whatever the two calls left in the codes cache.
            oDbServer.oMemoryDb.dtMyDbCodes.Clear();
            }
            finally
            {
            // Reopens the gate even when one of the calls throws.
            oDbServer.evCriticalOpInPrg.Set();
            }

            return shStatus;
        }

        /// <summary>
        /// Method to create new command in database based on input
        /// parameters.
        /// </summary>
        /// <param name="eDBType">DatabaseType Enumerator tells the place where data to insert</param>
        /// <param name="dtFunctions">DataTable containing the code information from CTArea</param>
        /// <returns>Status, based on operation</returns> 
        public short CreateFunctionsInComponent(DatabaseConstants.DatabaseType eDBType,
            ref DataTable dtFunctions)
        {
            // Order of checks: no server gives -10, a type other than MyDatabase gives -3 (else
            // branch), no rows gives -2, and a lock not obtained gives -1.
            if (oDbServer == null)
            {
                return -10;
            }

            if (eDBType == DatabaseConstants.DatabaseType.MyDatabase)
            {
                if (dtFunctions.Rows.Count == 0)
                {
                    return -2;
                }

                // Unlike the other methods, this one serialises on the oSynchMyDbFunctions_I
                // monitor and waits at most 3000 ms. The early return on failure comes before the
                // try, so the Monitor.Exit in finally only runs once the lock is held.
                bool lockAcquired = Monitor.TryEnter(oSynchMyDbFunctions_I, 3000);
                if (!lockAcquired)
                {
                    return -1;
                }

                // With no primary key, rows whose CodeLinkId is set to "NULL" below do not clash.
                dtFunctions.PrimaryKey = null;
                short shStatus = 1;
                SQLiteAdapter oDbAdapter = new SQLiteAdapter();
                StringBuilder sbQuery = new StringBuilder(64);
                try
                {
                    // The set of codes is read from the first row only, so every row is treated as
                    // belonging to that one set, e.g. SetOfCodesId = '7'.
                    sbQuery.Append("SetOfCodesId = '");
                    sbQuery.Append(dtFunctions.Rows[0][Constants.DsSetOfCodesIdField].ToString().Replace("'", "''"));
                    sbQuery.Append("'");
                    // The table name routes the insert to the M_CodeLink view.
                    dtFunctions.TableName = SQLiteDbConstants.DatabaseView.M_CodeLink.ToString();

                    DataRow[] drFind;

                    // Cached functions of this set are deleted and committed, which removes them
                    // from the cache. They are then reloaded from the database with the same
                    // filter, so the name checks below compare against current database rows.
                    foreach (DataRow drTemp in oDbServer.oMemoryDb.dtMyDbFunctions.Select(sbQuery.ToString()))
                    {
                        drTemp.Delete();
                    }
                    oDbServer.oMemoryDb.dtMyDbFunctions.AcceptChanges();
                    oDbAdapter.Fill(sbQuery.ToString(), ref oDbServer.oMemoryDb.dtMyDbFunctions);

                    // Maps each row index to its escaped function name within this batch. Because
                    // the index is the key, Add never fails on a repeated name, and ContainsValue
                    // finds repeats by scanning the values.
                    Hashtable hshMap = new Hashtable();
                    // The bare set filter is kept so each per-row lookup can extend it, while
                    // sbQuery grows into the filter used to read the inserted rows back.
                    string strBefore_AfterFill = sbQuery.ToString();
                    sbQuery.Append(" AND (");

                    for (int intCounter = 0; intCounter < dtFunctions.Rows.Count; intCounter++)
                    {
                        // CodeLinkId gets the "NULL" marker before the insert; the stored value is
                        // copied back after it.
                        dtFunctions.Rows[intCounter][DatabaseConstants.DatabaseColumnCodeLinkId] = "NULL";

                        #region Resolve duplicate functionname conflicts
                        // A name already used by an earlier row in this batch gets a timestamp
                        // suffix. The 300 ms sleep spaces successive suffixes so that two renamed
                        // rows do not end up with the same text.
                        if (hshMap.ContainsValue(oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[intCounter][DatabaseConstants.DatabaseColumnFunctionName].ToString())))
                        {
                            Thread.Sleep(300);
                            // A name longer than 200 characters is cut to 200 before the suffix is
                            // added.
                            if (dtFunctions.Rows[intCounter][Constants.DsFunctionNameField].ToString().Length > 200)
                            {
                                dtFunctions.Rows[intCounter][Constants.DsFunctionNameField] =
                                    oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[intCounter][Constants.DsFunctionNameField].ToString().Substring(0, 200))
                                    + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt");
                            }
                            else
                            {
                                dtFunctions.Rows[intCounter][Constants.DsFunctionNameField] =
                                    oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[intCounter][Constants.DsFunctionNameField].ToString())
                                    + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt");
                            }
                            dtFunctions.AcceptChanges();
                        }

                        // The name is recorded after any renaming, so later rows are compared
                        // against final names.
                        hshMap.Add(intCounter, oDbServer.EscapeSpecialCharacters(
                                        dtFunctions.Rows[intCounter][Constants.DsFunctionNameField].ToString()));

                        // Also renames a row whose name already exists in the database for this
                        // set, e.g. 'Power' in set 7 becomes 'Power' plus the timestamp. A row can
                        // be renamed by both checks.
                        drFind = oDbServer.oMemoryDb.dtMyDbFunctions.Select(
                            strBefore_AfterFill
                            + " AND "
                            + Constants.DsFunctionNameField + " = '"
                            + oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[intCounter][Constants.DsFunctionNameField].ToString())
                            + "'");

                        if (drFind != null && drFind.Length > 0)
                        {
                            Thread.Sleep(300);
                            if (dtFunctions.Rows[intCounter][Constants.DsFunctionNameField].ToString().Length > 200)
                            {
                                dtFunctions.Rows[intCounter][Constants.DsFunctionNameField] =
                                    oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[intCounter][Constants.DsFunctionNameField].ToString().Substring(0, 200))
                                    + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt");
                            }
                            else
                            {
                                dtFunctions.Rows[intCounter][Constants.DsFunctionNameField] =
                                    oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[intCounter][Constants.DsFunctionNameField].ToString())
                                    + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt");
                            }
                            dtFunctions.AcceptChanges();
                        }
                        #endregion

                        // Each final name adds FunctionName = '<name>' OR to the readback filter.
                        sbQuery.Append(Constants.DsFunctionNameField);
                        sbQuery.Append(" = '");
                        sbQuery.Append(
                            oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[intCounter][Constants.DsFunctionNameField].ToString()));
                        sbQuery.Append("' OR ");
                    }
                    // Clear out all the names from the hashtable
                    hshMap.Clear();

                    // this is to ensure that no addition is made to the query string
                    if (strBefore_AfterFill.Equals(sbQuery.ToString()))
                    {
                        sbQuery.Remove(sbQuery.Length - 4, 4);
                        sbQuery.Append(")");
                    }
                    else
                    {
                        // Removes the trailing 'OR ' (three characters) and closes the bracket,
                        // e.g. SetOfCodesId = '7' AND (FunctionName = 'Power' OR FunctionName =
                        // 'Mute' ).
                        sbQuery.Remove(sbQuery.Length - 3, 3);
                        sbQuery.Append(")");
                    }

                    // Inserts all rows in one call; only a positive result leads to the readback
                    // below.
                    shStatus = (short)oDbAdapter.InsertRows(ref dtFunctions);

                    // An empty copy of the functions cache schema receives the freshly inserted
                    // rows.
                    DataTable dtCodeLinkClone = oDbServer.oMemoryDb.dtMyDbFunctions.Clone();

                    if (shStatus > 0)
                    {
                        // Each input row gets the CodeLinkId of the inserted row with the same
                        // function name; the first match is used.
                        oDbAdapter.Fill(sbQuery.ToString(), ref dtCodeLinkClone);
                        for (int intCounter = 0; intCounter < dtFunctions.Rows.Count; intCounter++)
                        {
                            if (dtCodeLinkClone.Rows.Count > 0)
                            {
                                drFind =
                                     dtCodeLinkClone.Select(
                                         Constants.DsFunctionNameField
                                         + " = '"
                                         + oDbServer.EscapeSpecialCharacters(dtFunctions.Rows[intCounter][Constants.DsFunctionNameField].ToString())
                                         + "'");

                                if (drFind.Length > 0)
                                {
                                    dtFunctions.Rows[intCounter][DatabaseConstants.DatabaseColumnCodeLinkId] =
                                    drFind[0][DatabaseConstants.DatabaseColumnCodeLinkId].ToString();

                                    dtFunctions.AcceptChanges();
                                }
                            }
                        }
                        if (dtCodeLinkClone.Rows.Count > 0)
                        {
                            // Merge with preserveChanges true adds the new rows to the functions
                            // cache, and AcceptChanges then commits them as loaded data.
                            oDbServer.oMemoryDb.dtMyDbFunctions.Merge(dtCodeLinkClone, true);
                        }

                        oDbServer.oMemoryDb.dtMyDbFunctions.AcceptChanges();
                        dtCodeLinkClone.Dispose();
                        dtCodeLinkClone = null;
                        sbQuery = null;
                        oDbAdapter = null;
                    }
                }
                catch (Exception ex)
                {
                    // Logs the error, recycles the server and returns -100; the lock is still
                    // released in finally.
                    WriteToEventLog(ex.Message + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                    oDbServer.RecycleDbServer();
                    shStatus = -100;
                }
                finally
                {
                    Monitor.Exit(oSynchMyDbFunctions_I);
                }

                return shStatus;
            }
            else
            {
                return -3;
            }
        }

        /// <summary>
        /// Method to delete a function in database based on input
        /// parameters. 
        /// </summary>
        /// <param name="eDBType">Function type</param>
        /// <param name="dtFunctions">Function</param>
        /// <returns>success or failure</returns>
        public short DeleteFunctionsInComponent(DatabaseConstants.DatabaseType eDBType,
            ref DataTable dtFunctions)
        {
            // Checks run before the gate is taken: no server gives -10, a type other than
            // MyDatabase gives 0, and a null or empty table gives -2.
            if (oDbServer == null)
            {
                return -10;
            }

            if (eDBType == DatabaseConstants.DatabaseType.MyDatabase)
            {
                if (dtFunctions == null || dtFunctions.Rows.Count == 0)
                {
                    return -2;
                }

                if (oDbServer.evCriticalOpInPrg != null)
                {
                    oDbServer.evCriticalOpInPrg.WaitOne();
                    oDbServer.evCriticalOpInPrg.Reset();
                }

                // Holds the last DeleteRows result, 0 if none ran, or -100 on an exception.
                short shReturn = 0;
                string strCodeLinkId = String.Empty;
                // Collects every row's CodeId as a quoted, comma-separated list for the SQL IN
                // clause below.
                StringBuilder sbCodeList = new StringBuilder();

                try
                {
                    // Each row is first removed from the caches. Its code link is marked deleted
                    // by CodeLinkId, and its code is marked deleted once no remaining cached code
                    // link refers to it.
                    for (int intCounter = 0; intCounter < dtFunctions.Rows.Count; intCounter++)
                    {
                        strCodeLinkId = dtFunctions.Rows[intCounter][Constants.DsCodeLinkIdField].ToString();

                        // Rows.Find needs the functions cache to have a primary key on CodeLinkId;
                        // a link that is not cached is skipped.
                        DataRow dRow = oDbServer.oMemoryDb.dtMyDbFunctions.Rows.Find(strCodeLinkId);
                        if (dRow != null)
                        {
                            dRow.Delete();
                        }

                        // The same variable now holds the row's CodeId, and its quotes are doubled
                        // before it goes into the list.
                        strCodeLinkId = dtFunctions.Rows[intCounter][Constants.DsCodeIdField].ToString();
                        sbCodeList.Append("'");
                        sbCodeList.Append(strCodeLinkId.Replace("'", "''"));
                        sbCodeList.Append("', ");

                        dRow = oDbServer.oMemoryDb.dtMyDbCodes.Rows.Find(strCodeLinkId);
                        if (dRow != null)
                        {
                            // Select skips rows already marked deleted, so the link deleted above
                            // no longer counts; an empty result means no cached link uses the
                            // code.
                            DataRow[] drRows = oDbServer.oMemoryDb.dtMyDbFunctions.Select
                                (Constants.DsCodeIdField + " = '" + dRow[Constants.DsCodeIdField].ToString() + "'");

                            if (drRows == null || drRows.Length <= 0)
                            {
                                dRow.Delete();
                            }
                        }
                    }

                    // The final ', ' becomes ') ', closing the list, so 'a', 'b', turns into 'a',
                    // 'b') .
                    sbCodeList = sbCodeList.Replace(", ", ") ", sbCodeList.Length - 2, 2);

                    // The result table is named after the M_Codes view, which is the name
                    // DeleteRows receives along with the returned CodeId rows.
                    DataTable dtCodeId = new DataTable(DatabaseConstants.DatabaseView.M_Codes.ToString());
                    // The query returns codes referenced by exactly one code link row in the
                    // database, e.g. SELECT CodeId FROM M_CodeLink WHERE CodeId IN ('12', '15')
                    // GROUP BY CodeId HAVING COUNT(CODEID) = 1. A code shared by two of the rows
                    // being deleted has a count of 2 and is not returned.
                    sbCodeList.Insert(0, "SELECT CodeId FROM M_CodeLink WHERE CodeId IN (");
                    sbCodeList.Append("GROUP BY CodeId HAVING COUNT(CODEID) = 1");
                    string str = sbCodeList.ToString();
                    SQLiteCommand oDbCommand = new SQLiteCommand(ref str);
                    oDbCommand.ExecuteReader(ref dtCodeId);

                    SQLiteAdapter oDbAdapter = new SQLiteAdapter();
                    if (dtCodeId.Rows.Count > 0)
                    {
                        // Codes are deleted before the code links. This result is overwritten by
                        // the next call, so the returned status reflects only the link deletion.
                        shReturn = (short)oDbAdapter.DeleteRows(ref dtCodeId);
                    }

                    dtCodeId.Dispose();
                    dtCodeId = null;

                    shReturn = (short)oDbAdapter.DeleteRows(ref dtFunctions);

                    // On success, the cache deletions made in the loop are committed. On a
                    // negative result they are rolled back with RejectChanges, so the caches show
                    // those rows again.
                    if (shReturn >= 0)
                    {
                        oDbServer.oMemoryDb.dtMyDbFunctions.AcceptChanges();
                        oDbServer.oMemoryDb.dtMyDbCodes.AcceptChanges();
                    }
                    else
                    {
                        oDbServer.oMemoryDb.dtMyDbFunctions.RejectChanges();
                        oDbServer.oMemoryDb.dtMyDbCodes.RejectChanges();
                    }
                    oDbAdapter = null;
                    oDbCommand = null;
                }
                catch (Exception ex)
                {
                    // On failure the caller's table is disposed and its variable set to null
                    // through ref, the error is logged, -100 is returned and the server is
                    // recycled. This block neither accepts nor rejects the cache deletions.
                    if (dtFunctions != null)
                    {
                        dtFunctions.Dispose();
                        dtFunctions = null;
                    }

                    WriteToEventLog(ex.Message + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                    shReturn = -100;
                    oDbServer.RecycleDbServer();
                }
                finally
                {
                    // Reopens the gate on every path out of the try.
                    oDbServer.evCriticalOpInPrg.Set();
                }
                return shReturn;
            }
            else
            {
                // Other database types are ignored and reported as 0.
                return 0;
            }
        }
        #endregion
    }
}
