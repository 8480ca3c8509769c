using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Text;
using Zentevik.Pronto.SQLiteClient;

namespace Zentevik.Pronto.DatabaseServer
{
    /// <summary>
    /// This class represents the in memory database.
    /// It creates and loads the database in memory, together with the 'Factory' versions
    /// of the tables that are used as a reference for the current database.
    /// </summary>
    public partial class EditorDbServer : MarshalByRefObject
    {
        /// <summary>
        /// The database version this server is designed for, against which the value read from
        /// PSys_Attributes can be compared.
        /// </summary>
        public static readonly float DESIGNED_FOR_DATABASE_VERSION = 2.1F;


        
        
        protected static System.Threading.Thread thrServerSynchProject = null;
        /// <summary>
        /// Holds the working tables, their factory counterparts, the aka names table and the
        /// adapter that fills them. The constructor builds only empty tables; rows are loaded only
        /// by LoadDataBaseInMemory.
        /// </summary>
        protected class DbInMemory
        {
            public DbInMemory()
            {
                this.oSqliteAdapter = new SQLiteAdapter();
                // Tables are created only when the adapter exists. Otherwise every table field
                // stays null.
                if (this.oSqliteAdapter != null)
                {
                    //-------------------------------------------------------------------
                    // create the main container.
                    this.dsDbInMemory = new DataSet("DbInMemory");

                    //-------------------------------------------------------------------
                    // create the MyDb datatable instances. these are the working tables
                    this.dtMyDbBrands = new DataTable(SQLiteDbConstants.DatabaseView.M_Brands.ToString());
                    this.dtMyDbDevTypes = new DataTable(SQLiteDbConstants.DatabaseView.M_DeviceTypes.ToString());
                    this.dtMyDbComponentProperties = new DataTable(SQLiteDbConstants.DatabaseView.M_SetOfCodes.ToString());
                    this.dtMyDbFunctions = new DataTable(SQLiteDbConstants.DatabaseView.M_CodeLink.ToString());
                    this.dtMyDbCodes = new DataTable(SQLiteDbConstants.DatabaseView.M_Codes.ToString());
                    this.dtMyDbComponents = new DataTable(SQLiteDbConstants.DatabaseView.V_M_SetOfCodes.ToString());

                    //-------------------------------------------------------------------
                    // create the original database datatable instances. these are the tables
                    // used for 'revert to factory version' references
                    this.dtFactoryDbBrands = new DataTable(SQLiteDbConstants.DatabaseView.F_Brands.ToString());
                    this.dtFactoryDbDevTypes = new DataTable(SQLiteDbConstants.DatabaseView.F_DeviceTypes.ToString());
                    this.dtFactoryDbComponentsProperties = new DataTable(SQLiteDbConstants.DatabaseView.F_SetOfCodes.ToString());
                    this.dtFactoryDbFunctions = new DataTable(SQLiteDbConstants.DatabaseView.F_CodeLink.ToString());
                    this.dtFactoryDbCodes = new DataTable(SQLiteDbConstants.DatabaseView.F_Codes.ToString());
                    this.dtFactoryDbComponents = new DataTable(SQLiteDbConstants.DatabaseView.V_F_SetOfCodes.ToString());

                    // create the aka names datatable
                    this.dtAkaCodeNames = new DataTable(SQLiteDbConstants.DatabaseView.AKACodeNames.ToString());

                    // The Components tables carry an empty Apply_Filter property. The FK_Tbl_Name
                    // properties chain the working tables Components to Functions and Functions to
                    // Codes by table name. Clone copies these properties, so the cloned templates
                    // keep them too.
                    this.dtMyDbComponents.ExtendedProperties.Add("Apply_Filter", "");
                    this.dtFactoryDbComponents.ExtendedProperties.Add("Apply_Filter", "");
                    this.dtMyDbComponents.ExtendedProperties.Add("FK_Tbl_Name", this.dtMyDbFunctions.TableName);
                    this.dtMyDbFunctions.ExtendedProperties.Add("FK_Tbl_Name", this.dtMyDbCodes.TableName);

                    // 'add' the just created datatables to the dataset
                    this.dsDbInMemory.Tables.Add(this.dtMyDbBrands);
                    this.dsDbInMemory.Tables.Add(this.dtMyDbDevTypes);
                    this.dsDbInMemory.Tables.Add(this.dtMyDbComponents);
                    this.dsDbInMemory.Tables.Add(this.dtMyDbComponentProperties);
                    this.dsDbInMemory.Tables.Add(this.dtMyDbFunctions);
                    this.dsDbInMemory.Tables.Add(this.dtMyDbCodes);

                    this.dsDbInMemory.Tables.Add(this.dtFactoryDbBrands);
                    this.dsDbInMemory.Tables.Add(this.dtFactoryDbDevTypes);
                    this.dsDbInMemory.Tables.Add(this.dtFactoryDbComponents);
                    this.dsDbInMemory.Tables.Add(this.dtFactoryDbComponentsProperties);
                    this.dsDbInMemory.Tables.Add(this.dtFactoryDbFunctions);
                    this.dsDbInMemory.Tables.Add(this.dtFactoryDbCodes);
                    this.dsDbInMemory.Tables.Add(this.dtAkaCodeNames);

                    // Binary remoting format is set on the dataset and on every table so they are
                    // serialized in binary form when passed across remoting to the editors.
                    this.dsDbInMemory.RemotingFormat = SerializationFormat.Binary;
                    this.dtMyDbBrands.RemotingFormat = SerializationFormat.Binary;
                    this.dtMyDbDevTypes.RemotingFormat = SerializationFormat.Binary;
                    this.dtMyDbComponentProperties.RemotingFormat = SerializationFormat.Binary;
                    this.dtMyDbFunctions.RemotingFormat = SerializationFormat.Binary;
                    this.dtMyDbCodes.RemotingFormat = SerializationFormat.Binary;
                    this.dtMyDbComponents.RemotingFormat = SerializationFormat.Binary;
                    this.dtFactoryDbBrands.RemotingFormat = SerializationFormat.Binary;
                    this.dtFactoryDbDevTypes.RemotingFormat = SerializationFormat.Binary;
                    this.dtFactoryDbComponentsProperties.RemotingFormat = SerializationFormat.Binary;
                    this.dtFactoryDbFunctions.RemotingFormat = SerializationFormat.Binary;
                    this.dtFactoryDbCodes.RemotingFormat = SerializationFormat.Binary;
                    this.dtFactoryDbComponents.RemotingFormat = SerializationFormat.Binary;
                    this.dtAkaCodeNames.RemotingFormat = SerializationFormat.Binary;


                }
            }


            ///<summary>
            ///	Load and cache persistence storage
            ///</summary> 
            public short LoadDataBaseInMemory()
            {
                // Returns 1 on success and -100 when any step throws; the error is logged only
                // when debug logging is on.
                short returnCode = 1;
                try
                {
                    //-------------------------------------------------------------------
                    // load the inmemory database
                    this.oSqliteAdapter.Fill(ref this.dsDbInMemory);
                    // Marks every loaded row as Unchanged, so later change tracking reports only
                    // the edits made after loading.
                    this.dsDbInMemory.AcceptChanges();

                    //-------------------------------------------------------------------
                    // create the structures and artefacts that tha ideContext needs when
                    // this is relayed to the editors
                    this.dtClonableMyDbBrands = this.dtMyDbBrands.Clone();
                    this.dtClonableMyDbDevTypes = this.dtMyDbDevTypes.Clone();
                    this.dtClonableMyDbComponents = this.dtMyDbComponents.Clone();
                    this.dtClonableMyDbComponentProperties = this.dtMyDbComponentProperties.Clone();
                    this.dtClonableMyDbFunctions = this.dtMyDbFunctions.Clone();
                    this.dtClonableMyDbCodes = this.dtMyDbCodes.Clone();

                    //-------------------------------------------------------------------
                    // create a function prototype table, do not include the actual
                    // codes table(cloned as function) but add only column names from
                    // codestable since these columns if type information is added to codestable, display intended should get
                    // effected
                    this.dtClonableFunctionView = this.dtMyDbFunctions.Clone();
                    DataTable tmpDataTable = this.dtMyDbCodes.Clone();
                    tmpDataTable.PrimaryKey = null;
                    // A DataColumn can belong to only one table, so each column is first removed
                    // from the temporary codes clone and then added to the function view. The
                    // primary key is cleared beforehand because a column that is part of the key
                    // cannot be removed. CodeId is dropped rather than moved, so the view gains
                    // every codes column except that one.
                    while (tmpDataTable.Columns.Count > 0)
                    {
                        DataColumn dcTmp = tmpDataTable.Columns[0];
                        tmpDataTable.Columns.Remove(dcTmp);
                        if (dcTmp.ColumnName != "CodeId")
                        {
                            this.dtClonableFunctionView.Columns.Add(dcTmp);
                        }
                    }
                    // The view holds no rows, so this only resets change state before it is used
                    // as a template.
                    this.dtClonableFunctionView.AcceptChanges();
                    tmpDataTable.Dispose();
                    tmpDataTable = null;
                }
                catch (Exception ex)
                {
                    EditorDbServer.WriteToEventLog(ex.Message + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                    returnCode = -100;
                }
                return returnCode;
            }

            public DataSet dsDbInMemory;
            ///<summary> 
			/// used to cache device data that  have all been changed 
			/// but have *NOT* been committed (changes are still being edited)
			///</summary> 
			public DataTable dtMyDbBrands;

            ///<summary> 
            ///	used to cache device data that  have all been changed and also committed
            ///</summary> 
            public DataTable dtFactoryDbBrands;

            ///<summary>
            ///	used to cache device data that  have all been changed 
            ///	but have *NOT* been committed (changes are still being edited)
            ///</summary> 
            public DataTable dtMyDbDevTypes;
            ///<summary> 
            ///	used to cache device data that  have all been changed and also committed
            ///</summary> 
            public DataTable dtFactoryDbDevTypes;
            ///<summary> 
            ///	used to cache device data that  have all been changed 
            ///	but have *NOT* been committed (changes are still being edited)
            ///</summary> 
            public DataTable dtMyDbComponents;
            ///<summary> 
            ///	used to cache device data that  have all been changed and also committed
            ///</summary> 
            public DataTable dtFactoryDbComponents;
            ///<summary> 
            ///	used to cache device data that  have all been changed 
            ///	but have *NOT* been committed (changes are still being edited)
            ///</summary> 
            public DataTable dtMyDbComponentProperties;
            ///<summary> 
            ///	used to cache device data that  have all been changed and also committed
            ///</summary> 
            public DataTable dtFactoryDbComponentsProperties;
            ///<summary> 
            ///	used to cache device data that  have all been changed 
            ///	but have *NOT* been committed (changes are still being edited)
            ///</summary> 
            public DataTable dtMyDbFunctions;
            ///<summary> 
            ///	used to cache device data that  have all been changed and also committed
            ///</summary> 
            public DataTable dtFactoryDbFunctions;
            ///<summary> 
            ///	used to cache device data that  have all been changed 
            ///	but have *NOT* been committed (changes are still being edited)
            ///</summary> 
            public DataTable dtMyDbCodes;
            ///<summary> 
            ///	used to cache device data that  have all been changed and also committed
            ///</summary> 
            public DataTable dtFactoryDbCodes;

            ///<summary>
            ///	used by ideContext for making cloned BRAND tables
            ///</summary> 
            public DataTable dtClonableMyDbBrands;

            ///<summary>
            ///	used by ideContext for making cloned DEV_TYPE tables
            ///</summary> 
            public DataTable dtClonableMyDbDevTypes;
            ///<summary>
            ///	used by ideContext for making cloned COMP tables
			///</summary> 
            public DataTable dtClonableMyDbComponents;
            ///<summary> 
            ///	used by ideContext for making cloned COMPROPS tables
            ///</summary> 
            public DataTable dtClonableMyDbComponentProperties;
            ///<summary> 
            ///	used by ideContext for making cloned FN tables
            ///</summary> 
            public DataTable dtClonableMyDbFunctions;
            ///<summary> 
            ///	used by ideContext for making cloned CODE tables
            ///</summary> 
            public DataTable dtClonableMyDbCodes;
            ///<summary> 
            ///	used by ideContext for making cloned FN view(b2p) tables
            ///</summary> 
            public DataTable dtClonableFunctionView;

            /// <summary>
            /// Cache the 'also known as' codes names here
            /// </summary>
            public DataTable dtAkaCodeNames;


            /// <summary>
            /// used to make a diff between user project database and Factory database
            /// </summary>
            public DataTable dtOtherDbBrands;
            public DataTable dtOtherDbDevTypes;
            public DataTable dtOtherDbComponents;
            public DataTable dtOtherDbComponentProperties;
            public DataTable dtOtherDbFunctions;
            public DataTable dtOtherDbCodes;

            public SQLiteAdapter oSqliteAdapter;
        }
        // DbInMemory

        #region - Database functions -
        public bool GetDatabaseVersion(string databaseName, out float version)
        {
            // The out value is 0 on every failure path, so callers must check the return value
            // before using it.
            version = 0.0f;

            // Without oDbServer the version is not queried at all and the method returns false.
            if (oDbServer == null)
            {
                WriteToEventLog("Error while retrieving database version: oDbServer == null.", EventLogEntryType.Error);
                return false;
            }

            if (databaseName == null)
            {
                databaseName = "";
            }
            else if (databaseName != "")
            {
                // Wraps the name as a quoted SQLite identifier with embedded quotes doubled and a
                // trailing dot, so it can prefix the table name. For example, my"db becomes
                // "my""db". and the query reads "my""db".PSys_Attributes. A null or empty name
                // leaves the table unqualified, so the default database is queried.
                databaseName = "\"" + databaseName.Replace("\"", "\"\"") + "\".";
            }

            DataTable dtbDbVersionCheck = null;
            SQLiteCommand oSQLiteCommand;
            bool success = false;

            // base query, looks wiered because we're putting a database name in there.
            string sExecuteSql = "SELECT * FROM " + databaseName + "PSys_Attributes WHERE ObjName = 'DB_Version';";

            try
            {
                dtbDbVersionCheck = new DataTable("DbVersionCheck");
                oSQLiteCommand = new SQLiteCommand(ref sExecuteSql);

                oSQLiteCommand.ExecuteReader(ref dtbDbVersionCheck);
                // Exactly one DB_Version row is required. Zero rows or duplicate rows both return
                // false and leave version at 0.
                if (dtbDbVersionCheck.Rows.Count == 1)
                {
                    // hand the version of the db back through the out parameter
                    version = float.Parse(dtbDbVersionCheck.Rows[0]["ObjValue"].ToString(), CultureInfo.InvariantCulture);
                    success = true;
                }
                else
                {
                    WriteToEventLog(dtbDbVersionCheck.Rows.Count + " rows where returned while retrieving the database version.", EventLogEntryType.Error);
                }
            }
            catch (Exception ex)
            {
                WriteToEventLog("Error getting database version." + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
            }
            finally
            {
                // Cleanup errors are swallowed so they cannot replace the result already decided
                // above.
                try
                {
                    if (dtbDbVersionCheck != null)
                        dtbDbVersionCheck.Dispose();
                    dtbDbVersionCheck = null;
                    oSQLiteCommand = null;
                }
                catch
                {
                }
            }

            return success;
        }


        private short UpdateDatabaseSchema(string databaseName)
        {
            const short DB_OK = 1;
            short dbRet = DB_OK;

            // Unlike GetDatabaseVersion, a null or empty name is rejected here, because every
            // statement below must name the database explicitly.
            if (string.IsNullOrEmpty(databaseName))
            {
                throw new ArgumentException("Argument databaseName has to be a string with a non zero length.");
            }

            // Same quoting as in GetDatabaseVersion but without the trailing dot, which each
            // statement adds itself.
            string quotedDatabaseName = "\"" + databaseName.Replace("\"", "\"\"") + "\"";
            StringBuilder sbQuery = new StringBuilder();
            string sExecuteSql;
            SQLiteCommand oSQLiteCommand;
            DataTable dtbUpdateCheck = new DataTable("DbVersionCheck");

            sbQuery.Remove(0, sbQuery.Length);
            sbQuery.Append("SELECT Name, SQL FROM " + quotedDatabaseName + ".SQLite_Master WHERE ");
            sbQuery.Append("Type='table' AND (Name  LIKE 'M_SetOfCodes' OR ");
            sbQuery.Append("Name  LIKE 'M_CodeLink' OR Name  LIKE 'M_Codes'); ");
            sExecuteSql = sbQuery.ToString();
            oSQLiteCommand = new SQLiteCommand(ref sExecuteSql);

            oSQLiteCommand.ExecuteReader(ref dtbUpdateCheck);

            // The rows are looked up by table name, which relies on dtbUpdateCheck having Name as
            // its primary key after the read.
            DataRow dr = dtbUpdateCheck.Rows.Find("M_SetOfCodes");
            DataRow drCl = dtbUpdateCheck.Rows.Find("M_CodeLink");
            DataRow drC = dtbUpdateCheck.Rows.Find("M_Codes");

            // The upgrade runs only when all three stored CREATE statements are below their comma
            // counts (18, 8 and 7 pieces). If any one table already has more columns, nothing is
            // altered. Counting pieces split on ',' roughly tracks column count, so a table
            // definition with 17 commas splits into 18 pieces and does not qualify.
            if (dr["SQL"].ToString().Split(',').Length < 18 && drCl["SQL"].ToString().Split(',').Length < 8 && drC["SQL"].ToString().Split(',').Length < 7)
            {
                // update old database structures here
                sbQuery.Remove(0, sbQuery.Length);
                // All three ALTER TABLE statements run inside one transaction, so the added
                // columns arrive together and the comma-count check above stays consistent across
                // the three tables.
                sbQuery.Append("BEGIN TRANSACTION; ");
                sbQuery.Append("ALTER TABLE " + quotedDatabaseName + ".M_SetOfCodes ADD COLUMN ControlType VARCHAR(2) DEFAULT 'IR'; ");
                sbQuery.Append("ALTER TABLE " + quotedDatabaseName + ".M_CodeLink ADD COLUMN RepeatFlag CHAR(1) DEFAULT '0' ;");
                sbQuery.Append("ALTER TABLE " + quotedDatabaseName + ".M_Codes ADD COLUMN SerialCodeType CHAR(1) DEFAULT '0' ;");
                sbQuery.Append("COMMIT TRANSACTION; ");
                sExecuteSql = sbQuery.ToString();
                oSQLiteCommand = new SQLiteCommand(ref sExecuteSql);
                // The statement result is narrowed to short; only a negative value is treated as
                // failure and logged.
                dbRet = (short)oSQLiteCommand.ExecuteNonQuery();

                dtbUpdateCheck.Dispose();
                dtbUpdateCheck = null;
                dr = null;
                drCl = null;
                drC = null;

                if (dbRet < 0)
                {
                    WriteToEventLog("Error updating old database schema.", EventLogEntryType.Error);
                    return dbRet;
                }
            }

            return dbRet;
        }

        #endregion

        #region - Utility functions -

        /// <summary>
        /// use EventLog only when the environment variable _PEP_DEBUG is set to "1"
        /// </summary>
        /// <param name="message">string</param>
        /// <param name="type">EventLogEntryType</param>
        private static void WriteToEventLog(string message, EventLogEntryType type)
        {
            try
            {
                string log_debug = Environment.GetEnvironmentVariable("_PEP_DEBUG");
                if (log_debug == "1")
                {
                    // Any failure to write the entry, such as a missing event source or
                    // insufficient rights, is swallowed so logging never throws into callers. With
                    // _PEP_DEBUG unset or not exactly "1", nothing is written.
                    EventLog.WriteEntry(EditorDbServer.strApplicationName, message, type);
                }
            }
            catch
            {
            }
        }




  #endregion
    }
}
