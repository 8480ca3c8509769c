/*
 * Applies edited function rows to the local database, hands out schema templates of the in-memory
 * tables, and attaches a second SQLite file under the alias BK_DB. Each method works through the
 * shared oDbServer and its oMemoryDb tables, and returns -10 when oDbServer is null. The function
 * update waits on the evCriticalOpInPrg event, resets it, and sets it again in its finally block,
 * so it is held back while that event is unsignalled. Failures are written to the event log, a
 * negative code is returned, and RecycleDbServer is called.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Resources;

namespace Zentevik.Pronto.DatabaseServer
{
	#region Database Server
	
	public partial class EditorDbServer : MarshalByRefObject 
	{
		#region Public_Methods

		/// <summary>
		/// Returns -10 with no server, -3 for any type but MyDatabase, -2 for an empty table, -100
		/// on an exception, and otherwise the result of UpdateComponentFunctions.
		/// </summary>
		public short UpdateFunctionsFromViewInComponent(DatabaseConstants.DatabaseType eDBType, ref DataTable dtFunctions)
		{
			if(oDbServer == null)
				return -10;  
			if(eDBType != DatabaseConstants.DatabaseType.MyDatabase)
				return -3;		
			
			if(dtFunctions.Rows.Count == 0)
				return -2;

			if(oDbServer.evCriticalOpInPrg != null)
			{
				// Waiting and then resetting closes the gate for other callers until the finally
				// block signals it again.
				oDbServer.evCriticalOpInPrg.WaitOne();
				oDbServer.evCriticalOpInPrg.Reset();
			}
			short iRet = 1;
			try
			{
				// Empties the cached code rows so the codes update below begins from an empty
				// table.
				oDbServer.oMemoryDb.dtMyDbCodes.Clear();
				#region Set_ExtendedProperties
				// The same table is passed to two update calls, and each call gets its own set of
				// Dirty markers: these seven columns are set to "-1" for the codes pass.
				dtFunctions.Columns["CodeLinkId"].ExtendedProperties["Dirty"] = "-1";
				dtFunctions.Columns["SetOfCodesId"].ExtendedProperties["Dirty"] = "-1";
				dtFunctions.Columns["UniversalNameId"].ExtendedProperties["Dirty"] = "-1";
				dtFunctions.Columns["FunctionName"].ExtendedProperties["Dirty"] = "-1";
				dtFunctions.Columns["Duration"].ExtendedProperties["Dirty"] = "-1";
				dtFunctions.Columns["Ratings"].ExtendedProperties["Dirty"] = "-1";
				dtFunctions.Columns["RepeatFlag"].ExtendedProperties["Dirty"] = "-1";
				#endregion

				oDbServer.UpdateCodesForFunctions(eDBType, ref dtFunctions);
		
				#region Set_ExtendedProperties
				// Before the functions pass, the link ids become "0", the function fields become
				// "1", and the six code columns become "-1". Those code columns are not touched
				// before the first pass, so they keep whatever markers they already had.
				dtFunctions.Columns["CodeLinkId"].ExtendedProperties["Dirty"] = "0";
				dtFunctions.Columns["SetOfCodesId"].ExtendedProperties["Dirty"] = "0";
				dtFunctions.Columns["UniversalNameId"].ExtendedProperties["Dirty"] = "1";
				dtFunctions.Columns["FunctionName"].ExtendedProperties["Dirty"] = "1";
				dtFunctions.Columns["Duration"].ExtendedProperties["Dirty"] = "1";
				dtFunctions.Columns["Ratings"].ExtendedProperties["Dirty"] = "1";
				dtFunctions.Columns["RepeatFlag"].ExtendedProperties["Dirty"] = "1";
				dtFunctions.Columns["Source"].ExtendedProperties["Dirty"] = "-1";
				dtFunctions.Columns["IRCode"].ExtendedProperties["Dirty"] = "-1";
				dtFunctions.Columns["SerialCode"].ExtendedProperties["Dirty"] = "-1";
				dtFunctions.Columns["EthernetCode"].ExtendedProperties["Dirty"] = "-1";
				dtFunctions.Columns["IsRCSCode"].ExtendedProperties["Dirty"] = "-1";
				dtFunctions.Columns["SerialCodeType"].ExtendedProperties["Dirty"] = "-1";
				#endregion
		
				// This result becomes the method's return value; both caches are emptied after it.
				iRet = oDbServer.UpdateComponentFunctions(eDBType, ref dtFunctions);
				oDbServer.oMemoryDb.dtMyDbCodes.Clear();
				oDbServer.oMemoryDb.dtMyDbFunctions.Clear();
			}
			catch(Exception e)
			{ 
				// On failure only the code cache is emptied here, while the success path also
				// empties the function cache.
				oDbServer.oMemoryDb.dtMyDbCodes.Clear();
				WriteToEventLog(e.Message + Environment.NewLine + e.StackTrace, EventLogEntryType.Error);
				iRet = -100;

				oDbServer.RecycleDbServer();
			}
			finally
			{
				// Runs on success and on failure, so callers waiting on the event are released
				// even after an exception.
				if(oDbServer.evCriticalOpInPrg != null)
					oDbServer.evCriticalOpInPrg.Set();
			}
			return iRet;
		}

		/// <summary>
		/// Hands back the shared template table itself, not a copy. A view with no mapping gives a
		/// null dtClone but still returns 0.
		/// </summary>
		public short GetTableSchema(DatabaseConstants.DatabaseView eDbType, out DataTable dtClone)
		{
			if(oDbServer == null)
			{
				dtClone = null;
				return -10;
			}
			if(eDbType == DatabaseConstants.DatabaseView.M_Brands)
				dtClone = oDbServer.oMemoryDb.dtClonableMyDbBrands;
			else if(eDbType == DatabaseConstants.DatabaseView.M_DeviceTypes)
				dtClone = oDbServer.oMemoryDb.dtClonableMyDbDevTypes;
			else if(eDbType == DatabaseConstants.DatabaseView.V_M_SetOfCodes)
				dtClone = oDbServer.oMemoryDb.dtClonableMyDbComponents;
			else if(eDbType == DatabaseConstants.DatabaseView.M_SetOfCodes)
				dtClone = oDbServer.oMemoryDb.dtClonableMyDbComponentProperties;
			else if(eDbType == DatabaseConstants.DatabaseView.M_CodeLink)
				dtClone = oDbServer.oMemoryDb.dtClonableMyDbFunctions;
			else if(eDbType == DatabaseConstants.DatabaseView.M_Codes)
				dtClone = oDbServer.oMemoryDb.dtClonableMyDbCodes;
			else if(eDbType == DatabaseConstants.DatabaseView.V_FunctionsGrid)
				dtClone = oDbServer.oMemoryDb.dtClonableFunctionView;
			else
				dtClone = null;
			return 0;
		}


		/// <summary>
		/// Returns -1 for an empty path, -2 for a missing file, -100 if other-db tables already
		/// exist, -3 to -7 for path conflicts, -102 if the attach fails twice, -105 for an unknown
		/// extension, and -101 on an exception.
		/// </summary>
		public short OpenOtherDbConnection(string strOtherDatabasePath)
		{
			if(oDbServer == null)
				return -10;
			if(strOtherDatabasePath == string.Empty)
				return -1;
			
			if(System.IO.File.Exists(strOtherDatabasePath) == false )
				return -2;

			// If any of these three tables is non-null, another database is treated as already
			// open.
			if(oDbServer.oMemoryDb.dtOtherDbComponents != null ||  
				oDbServer.oMemoryDb.dtOtherDbBrands != null||
				oDbServer.oMemoryDb.dtOtherDbDevTypes != null)
				return -100;
			
			
			short iRet = 1;
			System.Text.StringBuilder strSQL;
			string strForSQL;
			SQLiteClient.SQLiteCommand objCmd;
            try
			{
				// A path that is already recorded rejects the call. The checks that follow compare
				// the path, ignoring case under the current culture, with the open backup, restore
				// and MCF files.
				if(strOpenedOtherDbFilePath != string.Empty)
					return -3;

				if(strOtherDatabasePath.Equals(strOpenedOtherDbFilePath, System.StringComparison.CurrentCultureIgnoreCase))
					return -4;

				if(strOtherDatabasePath.Equals(strOpenedBackupDbFilePath, System.StringComparison.CurrentCultureIgnoreCase))
					return -5;

				if(strOtherDatabasePath.Equals(strOpenedRestoreDbFilePath, System.StringComparison.CurrentCultureIgnoreCase))
					return -6;

				if(strOtherDatabasePath.Equals(strOpenedMCFFilePath, System.StringComparison.CurrentCultureIgnoreCase))
					return -7;

				strSQL = new System.Text.StringBuilder();
				// Any double quote inside the path is doubled so that the path stays one quoted
				// SQL literal; a path a"b is written as "a""b".
				strSQL.Append("ATTACH DATABASE \"");
				strSQL.Append(strOtherDatabasePath.Replace("\"", "\"\""));
				strSQL.Append("\" AS BK_DB; ");
				strForSQL = strSQL.ToString();
				objCmd = new SQLiteClient.SQLiteCommand(ref strForSQL);
                // A negative result leads to a detach and one retry. A second failure detaches
                // again, clears the recorded path, recycles the server and returns -102.
                iRet = (short)objCmd.ExecuteNonQuery();
				if(iRet < 0)
				{
					strForSQL =  "DETACH DATABASE BK_DB; ";
					objCmd = new SQLiteClient.SQLiteCommand(ref strForSQL);
					objCmd.ExecuteNonQuery();

					strForSQL = strSQL.ToString();
					objCmd = new SQLiteClient.SQLiteCommand(ref strForSQL);
					iRet = (short)objCmd.ExecuteNonQuery();
					if(iRet < 0)
					{
						strForSQL =  "DETACH DATABASE BK_DB; ";
						objCmd = new SQLiteClient.SQLiteCommand(ref strForSQL);
						objCmd.ExecuteNonQuery();
						if(iRet < 0)
						{
							strOpenedOtherDbFilePath = string.Empty;
							WriteToEventLog("\nFailed to connect to Other Database.", EventLogEntryType.Error);					
							oDbServer.RecycleDbServer();

							return -102;
						}
					}
				}

				// The path is recorded before the schema update. A negative result from that
				// update is returned unchanged.
				strOpenedOtherDbFilePath = strOtherDatabasePath;

				iRet = UpdateDatabaseSchema("BK_DB");
				if(iRet < 0)
					return iRet;

				#region DataSet_Creation
                strSQL.Remove(0, strSQL.Length);
				strSQL = null;
				strForSQL = string.Empty;
				oDbServer.strOtherDbPath = strOtherDatabasePath; 
				// DataTable.Clone copies only the columns and constraints, so each other-db table
				// starts with the local layout and no rows.
				oDbServer.oMemoryDb.dtOtherDbBrands = oDbServer.oMemoryDb.dtMyDbBrands.Clone();
				oDbServer.oMemoryDb.dtOtherDbDevTypes = oDbServer.oMemoryDb.dtMyDbDevTypes.Clone();
				oDbServer.oMemoryDb.dtOtherDbComponents = oDbServer.oMemoryDb.dtMyDbComponents.Clone();
				oDbServer.oMemoryDb.dtOtherDbComponentProperties = oDbServer.oMemoryDb.dtMyDbComponentProperties.Clone();
				oDbServer.oMemoryDb.dtOtherDbFunctions= oDbServer.oMemoryDb.dtMyDbFunctions.Clone();
				oDbServer.oMemoryDb.dtOtherDbCodes= oDbServer.oMemoryDb.dtMyDbCodes.Clone(); 
				#endregion
				
				#region Assign dabase for table

				// The extension is compared in upper case. For .MCF the tables take the O_ view
				// names; for .DB each local name is kept with a prefix, so a clone named X becomes
				// BK_DB.X.
				if(strOtherDatabasePath.ToUpper().EndsWith(".MCF"))
				{
                    oDbServer.oMemoryDb.dtOtherDbCodes.TableName = "BK_DB." + DatabaseConstants.DatabaseView.O_Codes.ToString();
					oDbServer.oMemoryDb.dtOtherDbBrands.TableName = "BK_DB." + DatabaseConstants.DatabaseView.O_Brands.ToString();
					oDbServer.oMemoryDb.dtOtherDbDevTypes.TableName = "BK_DB." + DatabaseConstants.DatabaseView.O_DeviceTypes.ToString();
					oDbServer.oMemoryDb.dtOtherDbComponents.TableName = "BK_DB." + DatabaseConstants.DatabaseView.V_O_SetOfCodes.ToString();
					oDbServer.oMemoryDb.dtOtherDbComponentProperties.TableName = "BK_DB." + DatabaseConstants.DatabaseView.O_SetOfCodes.ToString();
					oDbServer.oMemoryDb.dtOtherDbFunctions.TableName = "BK_DB." + DatabaseConstants.DatabaseView.O_CodeLink.ToString();
				}
				else if (strOtherDatabasePath.ToUpper().EndsWith(".DB"))
				{
					oDbServer.oMemoryDb.dtOtherDbCodes.TableName = oDbServer.oMemoryDb.dtOtherDbCodes.TableName.Insert(0, "BK_DB.");
					oDbServer.oMemoryDb.dtOtherDbBrands.TableName = oDbServer.oMemoryDb.dtOtherDbBrands.TableName.Insert(0, "BK_DB.");
					oDbServer.oMemoryDb.dtOtherDbDevTypes.TableName = oDbServer.oMemoryDb.dtOtherDbDevTypes.TableName.Insert(0, "BK_DB.");
					oDbServer.oMemoryDb.dtOtherDbComponents.TableName = oDbServer.oMemoryDb.dtOtherDbComponents.TableName.Insert(0, "BK_DB.");
					oDbServer.oMemoryDb.dtOtherDbComponentProperties.TableName = oDbServer.oMemoryDb.dtOtherDbComponentProperties.TableName.Insert(0, "BK_DB.");
					oDbServer.oMemoryDb.dtOtherDbFunctions.TableName = oDbServer.oMemoryDb.dtOtherDbFunctions.TableName.Insert(0, "BK_DB.");
				}
				else
				{
					// Any other extension undoes the attach, drops the six clones and clears the
					// recorded path.
					strForSQL = "DETACH DATABASE BK_DB; ";
					objCmd = new SQLiteClient.SQLiteCommand(ref strForSQL);
					objCmd.ExecuteNonQuery();
					oDbServer.oMemoryDb.dtOtherDbBrands = null;
					oDbServer.oMemoryDb.dtOtherDbDevTypes = null;
					oDbServer.oMemoryDb.dtOtherDbComponents = null;
					oDbServer.oMemoryDb.dtOtherDbComponentProperties = null;
					oDbServer.oMemoryDb.dtOtherDbFunctions = null;
					oDbServer.oMemoryDb.dtOtherDbCodes = null;
					strOpenedOtherDbFilePath = string.Empty;
					return -105;
				}
				#endregion

				// Only the components table is filled at this point. AcceptChanges gives the
				// loaded rows the Unchanged state instead of Added.
				oDbServer.oMemoryDb.oSqliteAdapter.Fill(string.Empty, ref oDbServer.oMemoryDb.dtOtherDbComponents);
				oDbServer.oMemoryDb.dtOtherDbComponents.AcceptChanges();
            }
			catch(Exception e)
			{
				// The catch detaches BK_DB and clears the recorded path before it logs the error
				// and recycles the server.
				strForSQL = "DETACH DATABASE BK_DB; ";
				objCmd = new SQLiteClient.SQLiteCommand(ref strForSQL);
				objCmd.ExecuteNonQuery();
				strOpenedOtherDbFilePath = string.Empty;

				WriteToEventLog(e.Message + Environment.NewLine + e.StackTrace, EventLogEntryType.Error);
                iRet = -101;

				oDbServer.RecycleDbServer();
			}
            // On success this holds the non-negative result of UpdateDatabaseSchema, because iRet
            // is not assigned after that call.
            return iRet;
		}
        #endregion Public_Methods
    }
	#endregion Database Server

}
