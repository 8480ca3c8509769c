/*
 * Provides one write operation and several read operations for remote callers. All of them work on
 * the in-memory tables held by oDbServer.oMemoryDb. DuplicateComponent builds a single SQLite
 * script that copies a component's set-of-codes row and its code-link rows, runs it, then reloads
 * the new row and mirrors it into the in-memory components table. It holds the shared
 * evCriticalOpInPrg event while it works. The Get methods either hand back an in-memory table or
 * set a DefaultView.RowFilter, copy the filtered rows and serialize them with BinaryFormatter into
 * a byte array. Most methods return DBServerInitFailed when oDbServer is null, and on an exception
 * they log it, return Exception and call RecycleDbServer.
 */
using System;
using System.Text;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.Serialization.Formatters.Binary;
using Zentevik.Pronto.SQLiteClient;
using Zentevik.Pronto.DatabaseServices;

namespace Zentevik.Pronto.DatabaseServer
{
    public partial class EditorDbServer : System.MarshalByRefObject
    {
        /// <summary>
        /// Copies one component in the user database under a new key and a new name. The results
        /// come back through the out parameters, and the short holds the command result or an error
        /// code. Only My_Database is handled; any other type skips all work and returns 0 with both
        /// outputs empty.
        /// </summary>
        public short DuplicateComponent(DatabaseConstants.DatabaseType eDBType, string strSetOfCodesID, out string strNewSetOfCodesId, out string strDuplicateModelName)
        {
            short nReturnValue = 0;
            strDuplicateModelName = string.Empty;
            strNewSetOfCodesId = string.Empty;
            // A null oDbServer returns DBServerInitFailed before either out value is used, though
            // both are already set to empty strings.
            if (oDbServer != null)
            {
                if (eDBType == DatabaseConstants.DatabaseType.My_Database)
                {
                    if (oDbServer.evCriticalOpInPrg != null)
                    {
                        // Waits for any other critical operation to finish; the wait resets the
                        // event so others wait on this one. The finally block always sets it again, so
                        // every path out of the try releases it.
                        oDbServer.evCriticalOpInPrg.WaitOne();
                        oDbServer.evCriticalOpInPrg.Reset();
                    }

                    DataRow drCompProps = null;
                    DataRow dr = null;
                    DataRow[] drSetOfCodes = null;

                    StringBuilder oQuery = new StringBuilder(1024);
                    StringBuilder oValues = new StringBuilder(64);
                    StringBuilder oColList = new StringBuilder(64);

                    try
                    {
                        // The id is normalised for use inside SQL text, so " 0042 " becomes "42".
                        // A value that is not a whole number throws a FormatException, which the
                        // catch turns into the Exception code. The in-memory Find calls below
                        // still use the caller's original string.
                        string strSetOfCodesIdValue = long.Parse(strSetOfCodesID, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);

                        // dr is the component row and is read only at the end, for BrandName and
                        // TypeName. drCompProps supplies every column value copied into the new
                        // set-of-codes row.
                        dr = oDbServer.oMemoryDb.dtMyDbComponents.Rows.Find(strSetOfCodesID);
                        drCompProps = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Find(strSetOfCodesID);

                        // The properties are loaded from SQLite only when the in-memory table does
                        // not hold them yet. The lookup is then repeated, so drCompProps points at
                        // the freshly filled row.
                        if (drCompProps == null)
                        {
                            oDbServer.oMemoryDb.oSqliteAdapter.Fill("SetOfCodesId = " + strSetOfCodesIdValue, ref oDbServer.oMemoryDb.dtMyDbComponentProperties);
                            oDbServer.oMemoryDb.dtMyDbComponentProperties.AcceptChanges();
                        }
                        drCompProps = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Find(strSetOfCodesID);

                        // The set-of-codes insert and every code-link insert are wrapped in one
                        // transaction inside one script, so they commit together.
                        oQuery.Append("BEGIN TRANSACTION; ");
                        oQuery.Append("INSERT INTO ");
                        oQuery.Append(DatabaseConstants.DatabaseView.M_SetOfCodes.ToString());
                        oQuery.Append(" (");
                        oValues.Append(") VALUES(");

                        // Column names come from the M_SetOfCodes schema, but values come from
                        // drCompProps at the same index. The two tables must list their columns in
                        // the same order for each value to land in its own column.
                        for (int nIndex = 0; nIndex < oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_SetOfCodes.ToString()].Columns.Count; nIndex++)
                        {
                            oQuery.Append(oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_SetOfCodes.ToString()].Columns[nIndex].ColumnName.ToString());
                            oQuery.Append(", ");

                            // Sending NULL for the key lets the database assign a new
                            // SetOfCodesId. The code-link inserts below then find that id through
                            // MAX(SetOfCodesId).
                            if (drCompProps.Table.Columns[nIndex].ColumnName.ToString().ToUpper() == "SETOFCODESID")
                            {
                                oValues.Append("NULL, ");
                            }
                            else if (drCompProps.Table.Columns[nIndex].ColumnName.ToString().ToUpper() == "MODELNAME")
                            {
                                oValues.Append("'");
                                // A name longer than 200 characters keeps only its first 200. The
                                // current local time, down to fractions of a second, is then
                                // appended after a space. A 250-character name therefore becomes
                                // 200 characters plus the time stamp, and a short name is kept
                                // whole with the stamp appended.
                                if (drCompProps[nIndex].ToString().Length > 200)
                                {
                                    strDuplicateModelName = drCompProps[nIndex].ToString().Substring(0, 200) + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt");
                                }
                                else
                                {
                                    strDuplicateModelName = drCompProps[nIndex].ToString() + DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt");
                                }
                                // Single quotes are doubled so a name such as O'Neil stays inside
                                // the SQL string literal. The same escaping is applied to every
                                // copied value.
                                oValues.Append(strDuplicateModelName.Replace("'", "''"));
                                oValues.Append("', ");
                            }
                            else
                            {
                                oValues.Append("'");
                                oValues.Append(drCompProps[nIndex].ToString().Replace("'", "''"));
                                oValues.Append("', ");
                            }
                        }

                        // Both builders end with ", " after the last column. Cutting two
                        // characters turns "(a, b, " into "(a, b" and "VALUES(NULL, 'x', " into
                        // "VALUES(NULL, 'x'". Appending the values and "); " then closes the
                        // statement.
                        oQuery.Remove(oQuery.Length - 2, 2);
                        oValues.Remove(oValues.Length - 2, 2);
                        oQuery.Append(oValues);
                        oQuery.Append("); ");

                        oValues.Remove(0, oValues.Length);

                        // The function rows give the CodeLinkId of each code link to copy. The
                        // filter compares SetOfCodesId as a quoted string using the normalised id.
                        drSetOfCodes = oDbServer.oMemoryDb.dtMyDbFunctions.Select("SetOfCodesId = '" + strSetOfCodesIdValue + "'");

                        // When nothing is cached, the rows are filled from SQLite and selected
                        // again. A component with no code links still yields an empty array, and
                        // the insert loop below then adds nothing.
                        if (drSetOfCodes.Length <= 0)
                        {
                            oDbServer.oMemoryDb.oSqliteAdapter.Fill("SetOfCodesId = " + strSetOfCodesIdValue, ref oDbServer.oMemoryDb.dtMyDbFunctions);
                            oDbServer.oMemoryDb.dtMyDbFunctions.AcceptChanges();
                        }

                        drSetOfCodes = oDbServer.oMemoryDb.dtMyDbFunctions.Select("SetOfCodesId = '" + strSetOfCodesIdValue + "'");

                        // The copy list starts at column 2 because columns 0 and 1 are written
                        // separately in each insert. Column 0 gets NULL for a new key, and column
                        // 1 gets the new set id.
                        for (int nIndex = 2; nIndex < oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_CodeLink.ToString()].Columns.Count; nIndex++)
                        {
                            oColList.Append(oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_CodeLink.ToString()].Columns[nIndex].ColumnName.ToString());
                            oColList.Append(", ");
                        }
                        oColList.Remove(oColList.Length - 2, 2);

                        // Each code link becomes an INSERT ... SELECT. It reads the source row
                        // straight from the database table and writes it back with a fresh key and
                        // the new set id, keeping all other columns.
                        for (int nIndex = 0; nIndex < drSetOfCodes.Length; nIndex++)
                        {
                            oQuery.Append("INSERT INTO ");
                            oQuery.Append(DatabaseConstants.DatabaseView.M_CodeLink.ToString());
                            oQuery.Append(" (");
                            oQuery.Append(oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_CodeLink.ToString()].Columns[0].ColumnName.ToString());
                            oQuery.Append(", ");
                            oQuery.Append(oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_CodeLink.ToString()].Columns[1].ColumnName.ToString());
                            oQuery.Append(", ");
                            oQuery.Append(oColList);
                            oQuery.Append(") SELECT ");
                            oQuery.Append("NULL, ");

                            // This subquery runs inside the same script, after the set-of-codes
                            // insert. It yields the id just created, as long as that new key is
                            // the largest in the table.
                            oQuery.Append("(SELECT MAX(SetOfCodesId) FROM ");
                            oQuery.Append(DatabaseConstants.DatabaseView.M_SetOfCodes.ToString());
                            oQuery.Append("), ");

                            oQuery.Append(oColList);
                            oQuery.Append(" FROM ");
                            if (eDBType == DatabaseConstants.DatabaseType.My_Database)
                            {
                                oQuery.Append(DatabaseConstants.DatabaseView.M_CodeLink.ToString());
                            }
                            else
                            {
                                oQuery.Append(DatabaseConstants.DatabaseView.F_CodeLink.ToString());
                            }
                            // The WHERE clause narrows the SELECT to the one source link row,
                            // matched by the original set id and this CodeLinkId.
                            oQuery.Append(" WHERE ");
                            oQuery.Append(oDbServer.oMemoryDb.dsDbInMemory.Tables[DatabaseConstants.DatabaseView.M_CodeLink.ToString()].Columns["SetOfCodesId"].ColumnName.ToString());
                            oQuery.Append("='");
                            oQuery.Append(strSetOfCodesIdValue);
                            oQuery.Append("' AND CodeLinkId='");
                            oQuery.Append(drSetOfCodes[nIndex]["CodeLinkId"].ToString().Replace("'", "''"));
                            oQuery.Append("'; ");

                        }
                        oValues.Remove(0, oValues.Length);
                        oColList.Remove(0, oColList.Length);

                        oQuery.Append("COMMIT; ");

                        // The full script, from BEGIN TRANSACTION to COMMIT, is sent as one
                        // command. Its result is narrowed to short and becomes the method's return
                        // value.
                        string sql = oQuery.ToString();
                        SQLiteCommand oCommand = new SQLiteCommand(ref sql);
                        nReturnValue = (short)oCommand.ExecuteNonQuery();
                        oCommand = null;

                        // The builder is reused as a row filter. It finds the new set-of-codes row
                        // by the copied brand, type and control type plus the time-stamped name,
                        // which the original row does not share.
                        oQuery.Remove(0, oQuery.Length);
                        oQuery.Append("BrandId = '");
                        oQuery.Append(drCompProps["BrandId"].ToString().Replace("'", "''"));
                        oQuery.Append("' AND TypeId = '");
                        oQuery.Append(drCompProps["TypeId"].ToString().Replace("'", "''"));
                        oQuery.Append("' AND ModelName = '");
                        oQuery.Append(strDuplicateModelName.Replace("'", "''"));
                        oQuery.Append("' AND ControlType = '");
                        oQuery.Append(drCompProps["ControlType"].ToString().Replace("'", "''"));
                        oQuery.Append("'");

                        // The new row is loaded into the in-memory properties table. The last row
                        // of that table is then taken as the new one, which relies on Fill
                        // appending the matching row at the end.
                        oDbServer.oMemoryDb.oSqliteAdapter.Fill(oQuery.ToString(), ref oDbServer.oMemoryDb.dtMyDbComponentProperties);
                        oDbServer.oMemoryDb.dtMyDbComponentProperties.AcceptChanges();

                        strNewSetOfCodesId = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows[oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Count - 1]["SetOfCodesId"].ToString();

                        // A matching row is added to the in-memory components table so readers see
                        // the copy without a reload. IsDelete "0" lets the row pass the "IsDelete
                        // <> '1'" filters in GetAllComponents and keeps it out of the trash view.
                        DataRow drNew = oDbServer.oMemoryDb.dtMyDbComponents.NewRow();

                        drNew["SetOfCodesId"] = strNewSetOfCodesId;
                        drNew["BrandId"] = drCompProps["BrandId"].ToString();
                        drNew["BrandName"] = dr["BrandName"].ToString();
                        drNew["TypeId"] = drCompProps["TypeID"].ToString();
                        drNew["TypeName"] = dr["TypeName"].ToString();
                        drNew["ModelName"] = strDuplicateModelName;
                        drNew["ControlType"] = drCompProps["ControlType"].ToString();
                        drNew["IsDelete"] = "0";

                        oDbServer.oMemoryDb.dtMyDbComponents.Rows.Add(drNew);

                        drNew = null;
                    }
                    catch (Exception oException)
                    {
                        WriteToEventLog(oException.Message + Environment.NewLine + oException.StackTrace, EventLogEntryType.Error);
                        nReturnValue = (int)DatabaseServerReturnValues.Exception;

                        // Any failure, including a bad id or a failed script, logs the message and
                        // stack trace. It then resets the server through RecycleDbServer before
                        // the Exception code is returned.
                        oDbServer.RecycleDbServer();
                    }
                    finally
                    {
                        oQuery = null;
                        oValues = null;
                        oColList = null;
                        drCompProps = null;
                        dr = null;
                        drSetOfCodes = null;
                        // Setting the event in finally lets the next waiting critical operation
                        // proceed even after an exception.
                        oDbServer.evCriticalOpInPrg.Set();
                    }

                    return nReturnValue;
                }
            }
            else
            {
                return (int)DatabaseServerReturnValues.DBServerInitFailed;
            }

            // Reached only when eDBType is not My_Database. The outputs stay empty and 0 is
            // returned without touching the database or the event.
            strNewSetOfCodesId = string.Empty;
            return 0;

        }

        /// <summary>
        /// Returns the caller's value unchanged. A caller can compare it with what it sent to
        /// confirm the service answers, even when oDbServer is null.
        /// </summary>
        public short IsDBServiceAlive(short sAck)
        {
            return sAck;
        }

        /// <summary>
        /// Returns the brand table for the user or factory database. Any other database type gives
        /// a null table with success code 1.
        /// </summary>
        public short GetAllBrands(DatabaseConstants.DatabaseType eDbType, out DataTable dtBrands)
        {
            if (oDbServer == null)
            {
                dtBrands = null;
                return (int)DatabaseServerReturnValues.DBServerInitFailed;
            }

            short nReturnValue = 1;

            try
            {
                if (eDbType == DatabaseConstants.DatabaseType.My_Database)
                {
                    // The in-memory table itself is assigned, not a filtered copy.
                    dtBrands = oDbServer.oMemoryDb.dtMyDbBrands;
                }
                else if (eDbType == DatabaseConstants.DatabaseType.Factory_Database)
                {
                    dtBrands = oDbServer.oMemoryDb.dtFactoryDbBrands;
                }
                else
                {
                    dtBrands = null;
                }
            }
            catch (Exception oException)
            {
                dtBrands = null;
                nReturnValue = (int)DatabaseServerReturnValues.Exception;
                WriteToEventLog(oException.Message + Environment.NewLine + oException.StackTrace, EventLogEntryType.Error);

                oDbServer.RecycleDbServer();
            }

            return nReturnValue;
        }

        /// <summary>
        /// Works like GetAllBrands but on the device-type tables, with the same null and error
        /// handling.
        /// </summary>
        public short GetAllDeviceTypes(DatabaseConstants.DatabaseType eDbType, out DataTable dtDeviceTypes)
        {
            if (oDbServer == null)
            {
                dtDeviceTypes = null;
                return (int)DatabaseServerReturnValues.DBServerInitFailed;
            }

            short nReturnValue = 1;

            try
            {
                if (eDbType == DatabaseConstants.DatabaseType.My_Database)
                {
                    dtDeviceTypes = oDbServer.oMemoryDb.dtMyDbDevTypes;
                }
                else if (eDbType == DatabaseConstants.DatabaseType.Factory_Database)
                {
                    dtDeviceTypes = oDbServer.oMemoryDb.dtFactoryDbDevTypes;
                }
                else
                {
                    dtDeviceTypes = null;
                }
            }
            catch (Exception oException)
            {
                dtDeviceTypes = null;
                nReturnValue = (int)DatabaseServerReturnValues.Exception;
                WriteToEventLog(oException.Message + Environment.NewLine + oException.StackTrace, EventLogEntryType.Error);

                oDbServer.RecycleDbServer();
            }

            return nReturnValue;
        }

        /// <summary>
        /// Serializes the component list for one database as BinaryFormatter bytes. For the user
        /// and factory databases, the rows are first filtered by the requested control type.
        /// </summary>
        public short GetAllComponents(DatabaseConstants.DatabaseType eDbType, DatabaseConstants.ApplicationControlType eApplicationComponentType, out byte[] byComponentView)
        {
            if (oDbServer == null)
            {
                byComponentView = null;
                return (int)DatabaseServerReturnValues.DBServerInitFailed;
            }

            short nReturnValue = 1;

            try
            {
                if (eDbType == DatabaseConstants.DatabaseType.My_Database)
                {

                    if (eApplicationComponentType == DatabaseConstants.ApplicationControlType.ALL)
                    {
                        using (MemoryStream oMemoryStream = new MemoryStream())
                        {
                            // The RowFilter is set on the shared table's DefaultView and stays in
                            // place after this call. Every branch sets its own filter before
                            // copying, so an earlier filter does not carry over. Under ALL, a row
                            // with IsDelete '0' and ControlType 'RS' is dropped, while the final
                            // else branch keeps it.
                            oDbServer.oMemoryDb.dtMyDbComponents.DefaultView.RowFilter = "IsDelete <> '1' AND ControlType <> 'RS'";
                            // ToTable copies only the rows the view shows into a new table. The
                            // copy lacks the source table's constraints.
                            DataTable temp = oDbServer.oMemoryDb.dtMyDbComponents.DefaultView.ToTable();
                            // The flag true makes column 0 the primary key of the copy, so the
                            // receiver can look rows up by key.
                            temp.Constraints.Add("PK_" + temp.TableName, temp.Columns[0], true);
                            BinaryFormatter oBinaryFormatter = new BinaryFormatter();
                            oBinaryFormatter.Serialize(oMemoryStream, temp);
                            byComponentView = oMemoryStream.ToArray();
                            temp.Dispose();
                            temp = null;
                        }
                    }
                    else if (eApplicationComponentType == DatabaseConstants.ApplicationControlType.IR_AND_RS_MODELS)
                    {
                        using (MemoryStream oMemoryStream = new MemoryStream())
                        {
                            // Model rows only (ISMODEL '1'), excluding PCX and deleted rows.
                            oDbServer.oMemoryDb.dtMyDbComponents.DefaultView.RowFilter = "IsDelete <> '1' AND ControlType <> 'PCX' AND ISMODEL='1'";
                            DataTable temp = oDbServer.oMemoryDb.dtMyDbComponents.DefaultView.ToTable();
                            temp.Constraints.Add("PK_" + temp.TableName, temp.Columns[0], true);
                            BinaryFormatter oBinaryFormatter = new BinaryFormatter();
                            oBinaryFormatter.Serialize(oMemoryStream, temp);
                            byComponentView = oMemoryStream.ToArray();
                            temp.Dispose();
                            temp = null;
                        }
                    }
                    else
                    {
                        using (MemoryStream oMemoryStream = new MemoryStream())
                        {
                            // Every other control type gets all rows that are not deleted and not
                            // PCX, whether or not they are models.
                            oDbServer.oMemoryDb.dtMyDbComponents.DefaultView.RowFilter = "IsDelete <> '1' AND ControlType <> 'PCX'";
                            DataTable temp = oDbServer.oMemoryDb.dtMyDbComponents.DefaultView.ToTable();
                            temp.Constraints.Add("PK_" + temp.TableName, temp.Columns[0], true);
                            BinaryFormatter oBinaryFormatter = new BinaryFormatter();
                            oBinaryFormatter.Serialize(oMemoryStream, temp);
                            byComponentView = oMemoryStream.ToArray();
                            temp.Dispose();
                            temp = null;
                        }
                    }

                }
                else if (eDbType == DatabaseConstants.DatabaseType.Factory_Database)
                {
                    if (eApplicationComponentType == DatabaseConstants.ApplicationControlType.ALL)
                    {
                        using (MemoryStream oMemoryStream = new MemoryStream())
                        {
                            // Factory rows have no IsDelete test here; ALL only drops RS rows.
                            oDbServer.oMemoryDb.dtFactoryDbComponents.DefaultView.RowFilter = "ControlType <> 'RS'";
                            DataTable temp = oDbServer.oMemoryDb.dtFactoryDbComponents.DefaultView.ToTable();
                            temp.Constraints.Add("PK_" + temp.TableName, temp.Columns[0], true);
                            BinaryFormatter oBinaryFormatter = new BinaryFormatter();
                            oBinaryFormatter.Serialize(oMemoryStream, temp);
                            byComponentView = oMemoryStream.ToArray();
                            temp.Dispose();
                            temp = null;
                        }
                    }
                    else if (eApplicationComponentType == DatabaseConstants.ApplicationControlType.IR_AND_RS_MODELS)
                    {
                        using (MemoryStream oMemoryStream = new MemoryStream())
                        {
                            // Only models are kept, with no control-type test, so RS and PCX
                            // models both pass.
                            oDbServer.oMemoryDb.dtFactoryDbComponents.DefaultView.RowFilter = "ISMODEL = '1'";
                            DataTable temp = oDbServer.oMemoryDb.dtFactoryDbComponents.DefaultView.ToTable();
                            temp.Constraints.Add("PK_" + temp.TableName, temp.Columns[0], true);
                            BinaryFormatter oBinaryFormatter = new BinaryFormatter();
                            oBinaryFormatter.Serialize(oMemoryStream, temp);
                            byComponentView = oMemoryStream.ToArray();
                            temp.Dispose();
                            temp = null;
                        }
                    }
                    else if (eApplicationComponentType == DatabaseConstants.ApplicationControlType.IR_AND_RS_NOT_PCX)
                    {
                        using (MemoryStream oMemoryStream = new MemoryStream())
                        {
                            // Models that are not PCX.
                            oDbServer.oMemoryDb.dtFactoryDbComponents.DefaultView.RowFilter = "ControlType <> 'PCX' AND ISMODEL = '1'";
                            DataTable temp = oDbServer.oMemoryDb.dtFactoryDbComponents.DefaultView.ToTable();
                            temp.Constraints.Add("PK_" + temp.TableName, temp.Columns[0], true);
                            BinaryFormatter oBinaryFormatter = new BinaryFormatter();
                            oBinaryFormatter.Serialize(oMemoryStream, temp);
                            byComponentView = oMemoryStream.ToArray();
                            temp.Dispose();
                            temp = null;
                        }
                    }
                    else if (eApplicationComponentType == DatabaseConstants.ApplicationControlType.ALL_IR_AND_RS_NOT_PCX)
                    {
                        using (MemoryStream oMemoryStream = new MemoryStream())
                        {
                            // All non-PCX rows, models or not.
                            oDbServer.oMemoryDb.dtFactoryDbComponents.DefaultView.RowFilter = "ControlType <> 'PCX'";
                            DataTable temp = oDbServer.oMemoryDb.dtFactoryDbComponents.DefaultView.ToTable();
                            temp.Constraints.Add("PK_" + temp.TableName, temp.Columns[0], true);
                            BinaryFormatter oBinaryFormatter = new BinaryFormatter();
                            oBinaryFormatter.Serialize(oMemoryStream, temp);
                            byComponentView = oMemoryStream.ToArray();
                            temp.Dispose();
                            temp = null;
                        }
                    }
                    else
                    {
                        // Any other control type serializes the whole factory table without
                        // copying it into a filtered view.
                        using (MemoryStream oMemoryStream = new MemoryStream())
                        {
                            BinaryFormatter oBinaryFormatter = new BinaryFormatter();
                            oBinaryFormatter.Serialize(oMemoryStream, oDbServer.oMemoryDb.dtFactoryDbComponents);
                            byComponentView = oMemoryStream.ToArray();
                        }
                    }
                }
                else if (eDbType == DatabaseConstants.DatabaseType.Other_Database)
                {
                    // The other database is always sent whole, whatever control type was asked
                    // for.
                    using (MemoryStream oMemoryStream = new MemoryStream())
                    {
                        BinaryFormatter oBinaryFormatter = new BinaryFormatter();
                        oBinaryFormatter.Serialize(oMemoryStream, oDbServer.oMemoryDb.dtOtherDbComponents);
                        byComponentView = oMemoryStream.ToArray();
                    }
                }
                else
                {
                    // An unknown database type gives a null array but still returns 1.
                    byComponentView = null;
                }
            }
            catch (Exception oException)
            {
                byComponentView = null;
                nReturnValue = (int)DatabaseServerReturnValues.Exception;
                WriteToEventLog(oException.Message + Environment.NewLine + oException.StackTrace, EventLogEntryType.Error);

                oDbServer.RecycleDbServer();
            }

            return nReturnValue;
        }

        /// <summary>
        /// Serializes the deleted components, those with IsDelete '1', of the user database. Other
        /// database types get a null array with code 1.
        /// </summary>
        public short GetAllComponentsInTrash(DatabaseConstants.DatabaseType eDBType, DatabaseConstants.ApplicationControlType eApplicationComponentType, out byte[] byComponentTrashView)
        {
            if (oDbServer == null)
            {
                byComponentTrashView = null;
                return (int)DatabaseServerReturnValues.DBServerInitFailed;
            }

            short nReturnValue = 1;

            try
            {
                if (eDBType == DatabaseConstants.DatabaseType.My_Database)
                {

                    if (eApplicationComponentType == DatabaseConstants.ApplicationControlType.ALL)
                    {
                        using (MemoryStream oMemoryStream = new MemoryStream())
                        {
                            // Under ALL, the trash view drops RS rows. Every other control type
                            // drops PCX rows instead, as the next branch shows.
                            oDbServer.oMemoryDb.dtMyDbComponents.DefaultView.RowFilter = "IsDelete = '1' AND ControlType <> 'RS'";
                            DataTable temp = oDbServer.oMemoryDb.dtMyDbComponents.DefaultView.ToTable();
                            temp.Constraints.Add("PK_" + temp.TableName, temp.Columns[0], true);
                            BinaryFormatter oBinaryFormatter = new BinaryFormatter();
                            oBinaryFormatter.Serialize(oMemoryStream, temp);
                            byComponentTrashView = oMemoryStream.ToArray();
                            temp.Dispose();
                            temp = null;
                        }
                    }
                    else
                    {
                        using (MemoryStream oMemoryStream = new MemoryStream())
                        {
                            oDbServer.oMemoryDb.dtMyDbComponents.DefaultView.RowFilter = "IsDelete = '1' AND ControlType <> 'PCX'";
                            DataTable temp = oDbServer.oMemoryDb.dtMyDbComponents.DefaultView.ToTable();
                            temp.Constraints.Add("PK_" + temp.TableName, temp.Columns[0], true);
                            BinaryFormatter oBinaryFormatter = new BinaryFormatter();
                            oBinaryFormatter.Serialize(oMemoryStream, temp);
                            byComponentTrashView = oMemoryStream.ToArray();
                            temp.Dispose();
                            temp = null;
                        }
                    }

                }
                else
                {
                    byComponentTrashView = null;
                }
            }
            catch (Exception oException)
            {
                byComponentTrashView = null;
                nReturnValue = (int)DatabaseServerReturnValues.Exception;
                WriteToEventLog(oException.Message + Environment.NewLine + oException.StackTrace, EventLogEntryType.Error);

                oDbServer.RecycleDbServer();
            }

            return nReturnValue;
        }

        /// <summary>
        /// Hands back the full alias table with no filtering.
        /// </summary>
        public short GetAllAliasCodeNames(out DataTable dtFunctionAliases)
        {
            short nReturnValue = 1;

            try
            {
                // This null check sits inside the try, so it returns DBServerInitFailed before
                // reaching oDbServer.
                if (oDbServer == null)
                {
                    dtFunctionAliases = null;
                    return (int)DatabaseServerReturnValues.DBServerInitFailed;
                }
                else
                {
                    dtFunctionAliases = oDbServer.oMemoryDb.dtAkaCodeNames;
                }
            }
            catch (Exception oException)
            {
                dtFunctionAliases = null;
                nReturnValue = (int)DatabaseServerReturnValues.Exception;
                WriteToEventLog(oException.Message + Environment.NewLine + oException.StackTrace, EventLogEntryType.Error);

                oDbServer.RecycleDbServer();
            }

            return nReturnValue;
        }

        /// <summary>
        /// Adds every alias that shares a UniversalNameId with the given name into the caller's
        /// table. An empty name instead replaces the caller's reference with the whole alias table.
        /// </summary>
        public short GetFunctionAliasCodeName(ref DataTable dtFunctionAliases, string strFunctionName)
        {
            // A null oDbServer returns before dtFunctionAliases is touched, so the caller's table
            // stays as passed.
            if (oDbServer == null)
            {
                return (int)DatabaseServerReturnValues.DBServerInitFailed;
            }


            DataRow[] drTemps = null;
            short nReturnValue = 1;

            try
            {
                if (strFunctionName != string.Empty)
                {
                    StringBuilder oQuery = new StringBuilder(64);

                    // EscapeSpecialCharacters prepares the name for the DataTable filter
                    // expression. An exact match on AKACodeName finds the starting rows.
                    oQuery.Append("AKACodeName = '");
                    oQuery.Append(oDbServer.EscapeSpecialCharacters(strFunctionName));
                    oQuery.Append("'");
                    drTemps = oDbServer.oMemoryDb.dtAkaCodeNames.Select(oQuery.ToString());
                    oQuery.Remove(0, oQuery.Length);

                    // With no match, the caller's table is left unchanged and 1 is still returned.
                    if (drTemps.Length > 0)
                    {
                        for (int nIndex = 0; nIndex < drTemps.Length; nIndex++)
                        {
                            // Each match adds one "UniversalNameId = 'x' OR " term. Two matches
                            // with ids 3 and 7 give "UniversalNameId = '3' OR UniversalNameId =
                            // '7' OR ", and cutting the last four characters removes the trailing
                            // " OR ". A repeated id only repeats a term, and Select still returns
                            // each row once.
                            oQuery.Append("UniversalNameId = '");
                            oQuery.Append(drTemps[nIndex]["UniversalNameId"].ToString());
                            oQuery.Append("' OR ");
                        }

                        oQuery.Remove(oQuery.Length - 4, 4);
                        drTemps = null;
                        // The second select returns every alias row in those groups, including the
                        // rows matched by name.
                        drTemps = oDbServer.oMemoryDb.dtAkaCodeNames.Select(oQuery.ToString());

                        for (int nIndex = 0; nIndex < drTemps.Length; nIndex++)
                        {
                            // Rows are copied by ItemArray into the caller's table and appended
                            // after any rows already there. The caller's table needs the alias
                            // table's column layout, and a null table throws into the catch.
                            DataRow dr = dtFunctionAliases.NewRow();
                            dr.ItemArray = drTemps[nIndex].ItemArray;
                            dtFunctionAliases.Rows.Add(dr);
                        }
                    }
                }
                else
                {
                    // An empty name makes the ref parameter point at the shared alias table
                    // itself.
                    dtFunctionAliases = oDbServer.oMemoryDb.dtAkaCodeNames;
                }
            }
            catch (Exception oException)
            {
                nReturnValue = (int)DatabaseServerReturnValues.Exception;
                WriteToEventLog(oException.Message + Environment.NewLine + oException.StackTrace, EventLogEntryType.Error);

                oDbServer.RecycleDbServer();
            }

            return nReturnValue;
        }
    }
}
