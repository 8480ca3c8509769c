using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Remoting.Lifetime;
using System.Diagnostics;

using Zentevik.Pronto.SQLiteClient;

namespace Zentevik.Pronto.DatabaseServer
{
    #region Editor data server for addition / deletion / modification operations

    // Class implementation for an editor data server
    // This server would be explicitly started for all
    // component addition / deletion / modification operation
    // in the pronto editor.
    public partial class EditorDbServer : MarshalByRefObject
    {
        #region Public methods & Property
        
        // Function to select a new component into an already existing, opened project
        public short AddComponentToProjectDatabase(DatabaseConstants.DatabaseType eDbType, ref DataTable[] dtProject,
            string strSetOfCodesID, string strProjectNamePath, out string strNewSetOfCodesID)
        {
            // Local variables
            string strThisBrandID = String.Empty;       // Holder variable for storing the brand id
            string strThisTypeID = String.Empty;        // Holder variable for storing the device type id
            string strDbWhereClause = String.Empty;     // Where clause generated to select the component from the factory / opened project database
            string strPropertyValue = String.Empty;
            String strModelName = String.Empty;         // Holder variable for storing the modelname
            short sRetVal = 1;
            // Single quotes are doubled because the id is placed inside quoted filter and SQL
            // literals below.
            string strSafeSetOfCodesID = (strSetOfCodesID ?? String.Empty).Replace("'", "''");
            // Double quotes are doubled because the path is placed inside the double-quoted ATTACH
            // DATABASE literal.
            string strSafeProjectNamePath = (strProjectNamePath ?? String.Empty).Replace("\"", "\"\"");

            // Version control variables
            DataRow drMyDbSetOfCodes = null, drFactDbSetOfCodes = null;         // Row from SOC table (M_ or F_)
            DataRow[] drMyCodeLinkProperties = null;                            // Row(s) from CodeLink table (M_ or F_)

            // Project variables
            DataRow[] drThisBrand;      // For SELECT operations from the fetched older versions DataTable
            DataRow[] drThisType;       // For SELECT operations from the fetched older versions DataTable
            StringBuilder sbDataStream = new StringBuilder(1024);   // StringBuilder object for building strings containing SQL statements
            StringBuilder sbTempColumns = new StringBuilder(64);    // StringBuilder object for exclusively Hardcoded values in inserts
            StringBuilder sbCodeLinkColumns = new StringBuilder(64);// StringBuilder object for exclusively Hardcoded values in inserts

            // Initialize out string variable
            strNewSetOfCodesID = String.Empty;

            // Check the type of the database
            try
            {
                // Get the SOC & CodeLink tuple in efficient / depricated way
                if (eDbType == DatabaseConstants.DatabaseType.Project_Database)
                {
                    // Fetch the image row for this SOC id
                    drFactDbSetOfCodes = oDbServer.oMemoryDb.dtMyDbComponents.Rows.Find(strSetOfCodesID);
                    drMyDbSetOfCodes = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Find(strSetOfCodesID);

                    // Check if this component is in the in-memory database
                    if (drMyDbSetOfCodes == null)
                    {
                        // Re-fill the in-memory instance for this component
                        oDbServer.oMemoryDb.oSqliteAdapter.Fill("SetOfCodesId = '" + strSafeSetOfCodesID + "'",
                            ref oDbServer.oMemoryDb.dtMyDbComponentProperties);
                    }

                    // AcceptChanges runs here whether or not a refill took place, so the row state
                    // is committed before the lookup that follows.
                    oDbServer.oMemoryDb.dtMyDbComponentProperties.AcceptChanges();       // Commit the row to the in-memory database
                    drMyDbSetOfCodes = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Find(strSetOfCodesID);
                }
                else
                {
                    // Add this component to the my database
                    AddComponentToMyDatabaseFromFactoryDatabase(strSetOfCodesID, out strNewSetOfCodesID);

                    // Fetch the image row for this SOC id
                    drFactDbSetOfCodes = oDbServer.oMemoryDb.dtFactoryDbComponents.Rows.Find(strSetOfCodesID);
                    // The id written to strNewSetOfCodesID by the call above is overwritten near
                    // the end with the id read back from the project.
                    drMyDbSetOfCodes = oDbServer.oMemoryDb.dtFactoryDbComponentsProperties.Rows.Find(strSetOfCodesID);

                    // Check if this component is in the in-memory database
                    if (drMyDbSetOfCodes == null)
                    {
                        // Re-fill the in-memory instance for this component
                        oDbServer.oMemoryDb.oSqliteAdapter.Fill("SetOfCodesId = '" + strSafeSetOfCodesID + "'",
                            ref oDbServer.oMemoryDb.dtFactoryDbComponentsProperties);
                        // In this branch AcceptChanges runs only after a refill.
                        oDbServer.oMemoryDb.dtFactoryDbComponentsProperties.AcceptChanges();        // Commit the row to the in-memory database
                    }

                    drMyDbSetOfCodes = oDbServer.oMemoryDb.dtFactoryDbComponentsProperties.Rows.Find(strSetOfCodesID);
                }

                // SELECT count from Brands where BrandName = 'blah'
                drThisBrand = dtProject[0].Select("BrandName = '" + oDbServer.EscapeSpecialCharacters(drFactDbSetOfCodes["BrandName"].ToString()) + "'");
                // A missing brand is inserted into the attached project, and its id is then
                // referred to through a subquery instead of a known value.
                if (drThisBrand.Length <= 0)
                {
                    // Generate SQL for the insert operation
                    // SQL for insert into
                    sbDataStream.Append("INSERT INTO MCF.");
                    sbDataStream.Append(DatabaseConstants.DatabaseView.O_Brands.ToString());
                    sbDataStream.Append(" (");
                    
                    // SQL for heading
                    for (int iC = 0; iC < dtProject[0].Columns.Count; iC++)
                    {
                        sbDataStream.Append(dtProject[0].Columns[iC].ColumnName.ToString());
                        sbDataStream.Append(", ");
                    }

                    // Remove trailing comma
                    sbDataStream.Remove(sbDataStream.Length - 2, 2);
                    // Only two values follow: NULL for the first column and the brand name for the
                    // second. The statement matches the column list only when the brand table has
                    // exactly those two columns.
                    sbDataStream.Append(") VALUES(");
                    
                    // SQL for values
                    sbDataStream.Append("NULL");
                    sbDataStream.Append(", '");
                    sbDataStream.Append(oDbServer.EscapeSpecialCharacters(drFactDbSetOfCodes["BrandName"].ToString()));
                    sbDataStream.Append("'); ");

                    // This is SQL text, not an id. It is placed unquoted into the later inserts,
                    // so it resolves to the row inserted above in the same script. It only does so
                    // while this insert remains the latest one into the brand table.
                    strThisBrandID = "(SELECT MAX(BrandID) FROM MCF." + DatabaseConstants.DatabaseView.O_Brands.ToString() + ")";
                }
                else
                {
                    strThisBrandID = drThisBrand[0]["BrandID"].ToString();
                }

                // Repeat the same for the devicetype
                // SELECT count from DeviceTypes where DeviceType='blah'
                drThisType = dtProject[1].Select("TypeName = '" + oDbServer.EscapeSpecialCharacters(drFactDbSetOfCodes["TypeName"].ToString()) + "'");
                // Same pattern as the brand: a missing type is inserted with a NULL id and
                // referred to through a MAX(TypeID) subquery.
                if (drThisType.Length <= 0)
                {
                    // Generate SQL for the insert operation
                    // SQL for insert into
                    sbDataStream.Append("INSERT INTO MCF.");
                    sbDataStream.Append(DatabaseConstants.DatabaseView.O_DeviceTypes.ToString());
                    sbDataStream.Append(" (");
                    
                    // SQL for heading
                    for (int iD = 0; iD < dtProject[1].Columns.Count; iD++)
                    {
                        sbDataStream.Append(dtProject[1].Columns[iD].ColumnName.ToString());
                        sbDataStream.Append(", ");
                    }

                    // Remove trailing comma
                    sbDataStream.Remove(sbDataStream.Length - 2, 2);
                    // As with brands, only NULL and the type name are supplied, so the type table
                    // must have exactly two columns.
                    sbDataStream.Append(") VALUES(");
                    
                    // SQL for values
                    sbDataStream.Append("NULL");
                    sbDataStream.Append(", '");
                    sbDataStream.Append(oDbServer.EscapeSpecialCharacters(drFactDbSetOfCodes["TypeName"].ToString()));
                    sbDataStream.Append("'); ");

                    // Store the FUTURE autogenerated (WHERE BrandName = 'Blah') value in this variable
                    strThisTypeID = "(SELECT MAX(TypeID) FROM MCF." + DatabaseConstants.DatabaseView.O_DeviceTypes.ToString() + ")";
                }
                else
                {
                    // Store the value as-is only
                    strThisTypeID = drThisType[0]["TypeID"].ToString();
                }

                // Generate SQL for the set_of_codes table insert instruction
                // SQL for table name
                sbDataStream.Append("INSERT INTO MCF.");
                sbDataStream.Append(DatabaseConstants.DatabaseView.O_SetOfCodes.ToString());
                sbDataStream.Append(" (");

                // SQL for values
                sbTempColumns.Append(") VALUES(");

                // Check condition for database type
                int iDbTypeMaxCount = 0;
                // Project rows copy every column, IsDelete included, and it is forced to '0' in
                // the loop. Factory rows leave out the last column, and IsDelete is appended once
                // after the loop.
                if (eDbType == DatabaseConstants.DatabaseType.Project_Database)
                {
                    iDbTypeMaxCount = dtProject[2].Columns.Count;
                }
                else if (eDbType == DatabaseConstants.DatabaseType.Factory_Database)
                {
                    iDbTypeMaxCount = dtProject[2].Columns.Count - 1;
                }

                // For all the columns in dtSetOfCodes table
                for (int iJ = 0; iJ < iDbTypeMaxCount; iJ++)
                {
                    sbDataStream.Append(drMyDbSetOfCodes.Table.Columns[iJ].ColumnName.ToString());
                    sbDataStream.Append(", ");

                    // Column names are upper-cased, so these matches ignore case.
                    if (drMyDbSetOfCodes.Table.Columns[iJ].ColumnName.ToString().ToUpper() == "ISDELETE")
                    {
                        sbTempColumns.Append("'0', ");
                    }
                    else if (drMyDbSetOfCodes.Table.Columns[iJ].ColumnName.ToString().ToUpper() == "SETOFCODESID")
                    {
                        // NULL lets the project database generate a new SetOfCodesId instead of
                        // reusing the source id.
                        sbTempColumns.Append("NULL, ".ToString());
                    }
                    else if (drMyDbSetOfCodes.Table.Columns[iJ].ColumnName.ToString().ToUpper() == "BRANDID")
                    {
                        sbTempColumns.Append(strThisBrandID);
                        sbTempColumns.Append(", ");
                    }
                    else if (drMyDbSetOfCodes.Table.Columns[iJ].ColumnName.ToString().ToUpper() == "TYPEID")
                    {
                        sbTempColumns.Append(strThisTypeID);
                        sbTempColumns.Append(", ");
                    }
                    else if (drMyDbSetOfCodes.Table.Columns[iJ].ColumnName.ToString().ToUpper() == "MODELNAME")
                    {
                        strModelName = oDbServer.EscapeSpecialCharacters(drMyDbSetOfCodes[iJ].ToString());
                        // Check if the model already exists in the project database
                        // A brand or type that is new to the project cannot have a matching model yet.
                        DataRow[] drRows = (drThisBrand.Length <= 0 || drThisType.Length <= 0) ? null : dtProject[2].Select("BrandId = '"
                            + strThisBrandID
                            + "' AND TypeId = '"
                            + strThisTypeID
                            + "' AND ModelName = '"
                            + strModelName
                            + "'");

                        if (drRows != null && drRows.Length > 0)
                        {
                            // A match with ControlType "pcx" returns 0 before any SQL is run, so
                            // nothing is written to the project.
                            if (drRows[0]["ControlType"].ToString().Equals("pcx", StringComparison.CurrentCultureIgnoreCase))
                            {
                                sRetVal = 0;
                                return sRetVal;
                            }
                            else
                            {
                                // Other duplicates get a timestamp suffix shaped " dd-MMM-yyyy
                                // hh-mm-ss-FFF tt", with colons turned into hyphens. FFF drops
                                // trailing zero digits of the fraction.
                                strModelName = oDbServer.EscapeSpecialCharacters(drMyDbSetOfCodes[iJ].ToString()) + System.DateTime.Now.ToString(" dd-MMM-yyyy hh:mm:ss:FFF tt").Replace(":","-");
                            }
                        }

                        sbTempColumns.Append("'");
                        sbTempColumns.Append(strModelName);
                        sbTempColumns.Append("', ");
                    }
                    else
                    {
                        sbTempColumns.Append("'");
                        // All remaining values are copied as quoted text, with embedded quotes
                        // doubled.
                        sbTempColumns.Append(drMyDbSetOfCodes[iJ].ToString().Replace("'", "''"));
                        sbTempColumns.Append("', ");
                    }
                }

                // For version control, add the isdelete column.
                if (eDbType == DatabaseConstants.DatabaseType.Factory_Database)
                {
                    // Appending the DataColumn writes its name, because DataColumn.ToString
                    // returns the column name.
                    sbDataStream.Append(dtProject[2].Columns["IsDelete"]);
                    sbDataStream.Append(", ");
                    sbTempColumns.Append("'0', ");
                }

                // Removing the trailing comma
                sbDataStream.Remove(sbDataStream.Length - 2, 2);
                // Both builders end with ", " at this point, so two characters are cut from each.
                sbTempColumns.Remove(sbTempColumns.Length - 2, 2);

                // Concatenate the database columns string to the datastream
                sbDataStream.Append(sbTempColumns);

                sbDataStream.Append("); ");
                // The builder is emptied here because it is reused below for the Codes column
                // list.
                sbTempColumns.Remove(0, sbTempColumns.Length);

                // Now perform the same operation for all the CodeLink entries for this component

                // Get the CodeLink(s), CodeId(s) tuples in efficient / depricated way
                if (eDbType == DatabaseConstants.DatabaseType.Project_Database)
                {
                    // Fetch all the rows for this SOC id
                    drMyCodeLinkProperties = oDbServer.oMemoryDb.dtMyDbFunctions.Select("SetOfCodesId = '"
                        + strSafeSetOfCodesID + "'");

                    // Check if this component is in the in-memory database
                    if (drMyCodeLinkProperties.Length <= 0)
                    {
                        // Re-fill the in-memory instance for this component
                        oDbServer.oMemoryDb.oSqliteAdapter.Fill("SetOfCodesId = '" + strSafeSetOfCodesID + "'",
                            ref oDbServer.oMemoryDb.dtMyDbFunctions);
                        // The in-memory table is refilled only when no CodeLink rows are found for
                        // the id, then queried again. An empty result after the refill yields no
                        // code inserts.
                        oDbServer.oMemoryDb.dtMyDbFunctions.AcceptChanges();       // Commit the row to the in-memory database

                        // Fetch all the rows for this SOC id
                        drMyCodeLinkProperties = oDbServer.oMemoryDb.dtMyDbFunctions.Select("SetOfCodesId = '"
                            + strSafeSetOfCodesID + "'");
                    }
                }
                else
                {
                    // Fetch all the rows for this SOC id
                    drMyCodeLinkProperties = oDbServer.oMemoryDb.dtFactoryDbFunctions.Select("SetOfCodesId = '"
                        + strSafeSetOfCodesID + "'");

                    // Check if this component is in the in-memory database
                    if (drMyCodeLinkProperties.Length <= 0)
                    {
                        // Re-fill the in-memory instance for this component
                        oDbServer.oMemoryDb.oSqliteAdapter.Fill("SetOfCodesId = '" + strSafeSetOfCodesID + "'",
                            ref oDbServer.oMemoryDb.dtFactoryDbFunctions);
                        oDbServer.oMemoryDb.dtFactoryDbFunctions.AcceptChanges();        // Commit the row to the in-memory database

                        // Fetch all the rows for this SOC id
                        drMyCodeLinkProperties = oDbServer.oMemoryDb.dtFactoryDbFunctions.Select("SetOfCodesId = '"
                            + strSafeSetOfCodesID + "'");
                    }
                }

                // Generate SQL for the codelink and code tables
                // First, section for unmodified columns. Skipping first column in codes table for name
                for (int iI = 1; iI < dtProject[4].Columns.Count; iI++)
                {
                    sbTempColumns.Append(dtProject[4].Columns[iI].ColumnName.ToString());
                    sbTempColumns.Append(", ");
                }
                // Remove the trailing comma
                sbTempColumns.Remove(sbTempColumns.Length - 2, 2);

                // Second, section for hardcoded columns. Skipping first setofcodeid and first code id in codelink table. They're autogenerated
                for (int iK = 3; iK < dtProject[3].Columns.Count; iK++)
                {
                    sbCodeLinkColumns.Append(dtProject[3].Columns[iK].ColumnName.ToString());
                    sbCodeLinkColumns.Append(", ");
                }
                // Remove the trailing comma
                sbCodeLinkColumns.Remove(sbCodeLinkColumns.Length - 2, 2);

                // Finally, for all the fetched rows in the "where" clause
                for (int iL = 0; iL < drMyCodeLinkProperties.Length; iL++)
                {
                    // SQL for insert into codes table
                    sbDataStream.Append("INSERT INTO MCF.");
                    sbDataStream.Append(DatabaseConstants.DatabaseView.O_Codes.ToString());
                    sbDataStream.Append(" (");
                    // The id column goes first because the SELECT below supplies NULL as its first
                    // value, followed by the same column list.
                    sbDataStream.Append(dtProject[4].Columns[0].ColumnName.ToString());       // codeid first column
                    sbDataStream.Append(", ");
                    sbDataStream.Append(sbTempColumns);

                    sbDataStream.Append(") SELECT ");
                    sbDataStream.Append("NULL, ");
                    sbDataStream.Append(sbTempColumns);

                    sbDataStream.Append(" FROM ");
                    if (eDbType == DatabaseConstants.DatabaseType.Project_Database)
                        sbDataStream.Append(DatabaseConstants.DatabaseView.M_Codes.ToString());
                    else
                        sbDataStream.Append(DatabaseConstants.DatabaseView.F_Codes.ToString());

                    sbDataStream.Append(" WHERE ");
                    sbDataStream.Append(dtProject[4].Columns[0].ColumnName.ToString());       // codeid first column
                    sbDataStream.Append("=");

                    // The CodeId is written unquoted, so it is compared as a number.
                    sbDataStream.Append(drMyCodeLinkProperties[iL][dtProject[4].Columns[0].ColumnName.ToString()].ToString());
                    sbDataStream.Append("; ");

                    // SQL for insert into codelink table
                    sbDataStream.Append("INSERT INTO MCF.");
                    sbDataStream.Append(DatabaseConstants.DatabaseView.O_CodeLink.ToString());
                    sbDataStream.Append(" (");

                    sbDataStream.Append(dtProject[3].Columns[0].ColumnName.ToString());   // codelinkid first column
                    sbDataStream.Append(", ");
                    sbDataStream.Append(dtProject[3].Columns[1].ColumnName.ToString());   // setofcodesid second column
                    sbDataStream.Append(", ");
                    sbDataStream.Append(dtProject[3].Columns[2].ColumnName.ToString());   // codeid third column
                    sbDataStream.Append(", ");
                    sbDataStream.Append(sbCodeLinkColumns);

                    sbDataStream.Append(") SELECT ");
                    sbDataStream.Append("NULL, ");

                    // MAX(SetOfCodesId) resolves to the SetOfCodes row inserted earlier in this
                    // script.
                    sbDataStream.Append("(SELECT MAX(SetOfCodesId) FROM MCF.");
                    sbDataStream.Append(DatabaseConstants.DatabaseView.O_SetOfCodes.ToString());
                    sbDataStream.Append("), ");

                    // MAX(CodeId) is the Codes row inserted just before in this same iteration.
                    // Each Codes insert must therefore stay directly ahead of its CodeLink insert.
                    sbDataStream.Append("(SELECT MAX(CodeId) FROM MCF.");
                    sbDataStream.Append(DatabaseConstants.DatabaseView.O_Codes.ToString());
                    sbDataStream.Append("), ");

                    sbDataStream.Append(sbCodeLinkColumns);

                    sbDataStream.Append(" FROM ");
                    if (eDbType == DatabaseConstants.DatabaseType.Project_Database)
                        sbDataStream.Append(DatabaseConstants.DatabaseView.M_CodeLink.ToString());
                    else
                        sbDataStream.Append(DatabaseConstants.DatabaseView.F_CodeLink.ToString());

                    sbDataStream.Append(" WHERE ");
                    sbDataStream.Append(dtProject[3].Columns["SetOfCodesId"].ColumnName.ToString()); // setofcodesid
                    sbDataStream.Append("='");

                    // The source row is selected by the original SetOfCodesId and CodeLinkId, so
                    // exactly one link row is copied per iteration.
                    sbDataStream.Append(strSafeSetOfCodesID);
                    sbDataStream.Append("' AND CodeLinkId='");
                    sbDataStream.Append(drMyCodeLinkProperties[iL]["CodeLinkId"].ToString());
                    sbDataStream.Append("'; ");
                }

                // Clean both the string builder objects for efficiency
                sbTempColumns.Remove(0, sbTempColumns.Length);
                sbCodeLinkColumns.Remove(0, sbCodeLinkColumns.Length);

                // Check if there is something written.
                if (sbDataStream.Length > 0)
                {
                    // Wrap around a transaction
                    sbDataStream.Insert(0, "BEGIN TRANSACTION; ");
                    
                    // Prepend the AS fragment
                    sbDataStream.Insert(0, "\" AS MCF; ");

                    // Prepend the project database path
                    sbDataStream.Insert(0, strSafeProjectNamePath);

                    // Prepend the ATTACH statement
                    sbDataStream.Insert(0, "ATTACH DATABASE \"");

                    // Finally, append the statement to commit the transaction
                    sbDataStream.Append("COMMIT; ");
                }

                // "Close" the connection to the attached database at the end
                sbDataStream.Append("DETACH DATABASE MCF; ");

                // At this point, submit the query
                string strSqlTransactionStatement = sbDataStream.ToString();
                SQLiteCommand oWriteSqliteCommand = new SQLiteCommand(ref strSqlTransactionStatement);
                // The result is narrowed to short, and it becomes the method's return value on
                // success.
                sRetVal = (short)oWriteSqliteCommand.ExecuteNonQuery();

                // Check for rowcount. If -1, probably because of "attach database" in the first statement.
                if (sRetVal < 0)
                {
                    // Detach the database
                    strSqlTransactionStatement = "DETACH DATABASE MCF; ";
                    oWriteSqliteCommand = new SQLiteCommand(ref strSqlTransactionStatement);
                    oWriteSqliteCommand.ExecuteNonQuery();

                    return sRetVal;
                }
                else
                {
                    oWriteSqliteCommand = null;
                }

                // Clean the string builder
                sbDataStream.Remove(0, sbDataStream.Length);

                // Now, retrieve the changed records from the attached project database
                // Get the layout data from attached database and fire the update event
                DataTable dtSOCAttached = dtProject[2];
                sbDataStream.Append("ATTACH DATABASE \"");
                sbDataStream.Append(strSafeProjectNamePath);
                sbDataStream.Append("\" AS MCF; ");

                // Select command. Including only MY database's columns
                sbDataStream.Append("SELECT ");
                for (int iI = 0; iI < dtProject[2].Columns.Count; iI++)
                {
                    sbDataStream.Append(dtProject[2].Columns[iI].ColumnName + ",");
                }
                // Remove the trailing comma
                sbDataStream.Remove(sbDataStream.Length - 1, 1);

                sbDataStream.Append(" FROM MCF.");
                sbDataStream.Append(DatabaseConstants.DatabaseView.O_SetOfCodes.ToString());
                sbDataStream.Append(" WHERE BrandId = ");
                // Here the id text is unquoted SQL, so the MAX subquery form of a new brand or
                // type resolves against the attached project.
                sbDataStream.Append(strThisBrandID);
                sbDataStream.Append(" AND TypeId = ");
                sbDataStream.Append(strThisTypeID);
                sbDataStream.Append(" AND ModelName = '");
                // This is the possibly timestamped name, so the query finds the row that was just
                // inserted.
                sbDataStream.Append(strModelName);
                sbDataStream.Append("' AND ControlType = '");
                sbDataStream.Append(drFactDbSetOfCodes["ControlType"].ToString().Replace("'", "''"));
                sbDataStream.Append("';");
                sbDataStream.Append(" DETACH DATABASE MCF; ");

                // Submit the query and read back the rows
                strSqlTransactionStatement = sbDataStream.ToString();
                oWriteSqliteCommand = new SQLiteCommand(ref strSqlTransactionStatement);
                // The write above ran as one script with its own attach and detach. This read
                // attaches again and detaches in the same command.
                oWriteSqliteCommand.ExecuteReader(ref dtSOCAttached);

                // Clean both the string builder objects for efficiency
                sbDataStream.Remove(0, sbDataStream.Length);

                // Clean other variables
                strSqlTransactionStatement = string.Empty;
                oWriteSqliteCommand = null;
                dtSOCAttached = null;

                // Set the out string variable
                strNewSetOfCodesID = dtProject[2].Rows[dtProject[2].Rows.Count - 1]["SetOfCodesId"].ToString();

                // Check if the brand already existed or not. If it was non-existent; brandrow variable would have been overridden above.
                if (drThisBrand.Length <= 0)
                {
                    // Now, retrieve the changed records from the attached project database
                    // Get the layout data from attached database and fire the update event
                    DataTable dtBrandAttached = dtProject[0];
                    sbDataStream.Append("ATTACH DATABASE \"");
                    sbDataStream.Append(strSafeProjectNamePath);
                    sbDataStream.Append("\" AS MCF; ");

                    // Select command
                    sbDataStream.Append("SELECT ");
                    for (int iI = 0; iI < dtBrandAttached.Columns.Count; iI++)
                    {
                        sbDataStream.Append(dtBrandAttached.Columns[iI].ColumnName);
                        sbDataStream.Append(",");
                    }
                    // Remove the trailing comma
                    sbDataStream.Remove(sbDataStream.Length - 1, 1);

                    sbDataStream.Append(" FROM MCF.");
                    sbDataStream.Append(dtBrandAttached.TableName);
                    sbDataStream.Append(" WHERE BrandName = '");
                    sbDataStream.Append(oDbServer.EscapeSpecialCharacters(drFactDbSetOfCodes["BrandName"].ToString()));
                    sbDataStream.Append("';");
                    sbDataStream.Append(" DETACH DATABASE MCF; ");

                    // Submit the query and read back the rows
                    strSqlTransactionStatement = sbDataStream.ToString();
                    oWriteSqliteCommand = new SQLiteCommand(ref strSqlTransactionStatement);
                    oWriteSqliteCommand.ExecuteReader(ref dtBrandAttached);

                    // Clean both the string builder objects for efficiency
                    sbDataStream.Remove(0, sbDataStream.Length);

                    // Clean other variables
                    strSqlTransactionStatement = string.Empty;
                    oWriteSqliteCommand = null;
                    dtBrandAttached = null;
                }

                // Check if the type already existed or not. If it was non-existent; typerow variable would have been overridden above.
                if (drThisType.Length <= 0)
                {
                    // Now, retrieve the changed records from the attached project database
                    // Get the layout data from attached database and fire the update event
                    DataTable dtTypeAttached = dtProject[1];
                    sbDataStream.Append("ATTACH DATABASE \"");
                    sbDataStream.Append(strSafeProjectNamePath);
                    sbDataStream.Append("\" AS MCF; ");

                    // Select command
                    sbDataStream.Append("SELECT ");
                    for (int iI = 0; iI < dtTypeAttached.Columns.Count; iI++)
                    {
                        sbDataStream.Append(dtTypeAttached.Columns[iI].ColumnName);
                        sbDataStream.Append(",");
                    }
                    // Remove the trailing comma
                    sbDataStream.Remove(sbDataStream.Length - 1, 1);

                    sbDataStream.Append(" FROM MCF.");
                    sbDataStream.Append(dtTypeAttached.TableName);
                    sbDataStream.Append(" WHERE TypeName = '");
                    sbDataStream.Append(oDbServer.EscapeSpecialCharacters(drFactDbSetOfCodes["TypeName"].ToString()));
                    sbDataStream.Append("';");
                    sbDataStream.Append(" DETACH DATABASE MCF; ");

                    // Submit the query and read back the rows
                    strSqlTransactionStatement = sbDataStream.ToString();
                    oWriteSqliteCommand = new SQLiteCommand(ref strSqlTransactionStatement);
                    oWriteSqliteCommand.ExecuteReader(ref dtTypeAttached);

                    // Clean both the string builder objects for efficiency
                    sbDataStream.Remove(0, sbDataStream.Length);

                    // Clean other variables
                    strSqlTransactionStatement = string.Empty;
                    oWriteSqliteCommand = null;
                    dtTypeAttached = null;
                }
                
                drThisBrand = null;
                drThisType = null;
            }
            catch (Exception exc)
            {
                WriteToEventLog(exc.Message + System.Environment.NewLine + exc.StackTrace, EventLogEntryType.Error);
                // Any exception returns -100 and recycles the database server.
                sRetVal = -100;

                // Recycle the database server and exit
                oDbServer.RecycleDbServer();
            }
            finally
            {
                sbDataStream = null;
                sbTempColumns = null;
                sbCodeLinkColumns = null;
                drMyDbSetOfCodes = null;
                drFactDbSetOfCodes = null;
                drMyCodeLinkProperties = null;
            }

            // The result is the write command's row count on success, 0 for an existing "pcx"
            // model, a negative command result, or -100 after an exception.
            return sRetVal;
        }
        #endregion
    }
    #endregion
}
