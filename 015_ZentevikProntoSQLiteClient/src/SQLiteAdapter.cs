using System;
using System.Text;
using Zentevik.Pronto.SQLiteClient;

namespace Zentevik.Pronto.SQLiteClient
{
	/// <summary>
	/// This class implements the BundleR Adapter class intefaces
	/// </summary>
	public class SQLiteAdapter
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public SQLiteAdapter()
		{}
		/// <summary>
		/// This API is used to Retrieve all the tables in a DataSet
		/// </summary>
		/// <param name="dataSetObj">DataSet object to the populated with records for each DataTable</param>
		/// <returns>Zero when the tables were processed, -1 if the meta data could not be obtained</returns>
		public int Fill(ref System.Data.DataSet dataSetObj)
		{
			int ret = 0;
			string strSQLCommandText = null;
			SQLiteImplementation oSqliteImplement = new SQLiteImplementation();
			SQLiteMetaData oSqlMetaData = 
				SQLiteMetaData.GetMetaDataObject();

			// Check if there was some internal initialization failure 
			// for the Binded DB
			if(oSqlMetaData == null)
			{
				return -1;
			}

			SQLiteDbConstants.DatabaseView dbViewEnumName = (SQLiteDbConstants.DatabaseView)9999;
			// Fill each table one by one
			for(int i = 0; i < dataSetObj.Tables.Count; i++)
			{
				StringBuilder sqlCommand = 
					new StringBuilder(80);
				if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.M_Brands.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.M_Brands, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.M_Brands;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.M_DeviceTypes.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.M_DeviceTypes, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.M_DeviceTypes;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.M_SetOfCodes.ToString())
				{
					System.Data.DataTable dtSetOfCodes =  dataSetObj.Tables[i];
					oSqlMetaData.GetTableSchema(
						SQLiteDbConstants.DatabaseView.M_SetOfCodes, ref dtSetOfCodes);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.M_SetOfCodes;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.M_CodeLink.ToString())
				{
					System.Data.DataTable dtCodeLink =  dataSetObj.Tables[i];
					oSqlMetaData.GetTableSchema(
						SQLiteDbConstants.DatabaseView.M_CodeLink, ref dtCodeLink);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.M_CodeLink;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.M_Codes.ToString())
				{
					System.Data.DataTable dtMasterCodes =  dataSetObj.Tables[i];
					oSqlMetaData.GetTableSchema(
						SQLiteDbConstants.DatabaseView.M_Codes, ref dtMasterCodes);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.M_Codes;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.F_Brands.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.F_Brands, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.F_Brands;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.F_DeviceTypes.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.F_DeviceTypes, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.F_DeviceTypes;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.F_SetOfCodes.ToString())
				{
					System.Data.DataTable dtSetOfCodes =  dataSetObj.Tables[i];
					oSqlMetaData.GetTableSchema(
						SQLiteDbConstants.DatabaseView.F_SetOfCodes, ref dtSetOfCodes);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.F_SetOfCodes;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.F_CodeLink.ToString())
				{
					System.Data.DataTable dtCodeLink =  dataSetObj.Tables[i];
					oSqlMetaData.GetTableSchema(
						SQLiteDbConstants.DatabaseView.F_CodeLink, ref dtCodeLink);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.F_CodeLink;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.F_Codes.ToString())
				{
					System.Data.DataTable dtMasterCodes =  dataSetObj.Tables[i];
					oSqlMetaData.GetTableSchema(
						SQLiteDbConstants.DatabaseView.F_Codes, ref dtMasterCodes);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.F_Codes;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.V_M_SetOfCodes.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.V_M_SetOfCodes, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.V_M_SetOfCodes;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.V_F_SetOfCodes.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.V_F_SetOfCodes, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.V_F_SetOfCodes;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.AKACodeNames.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.AKACodeNames, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.AKACodeNames;
				}
				// Do the query for each view = table
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.O_ProjectInfo.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.O_ProjectInfo, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.O_ProjectInfo;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.O_Brands.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.O_Brands, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.O_Brands;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.O_DeviceTypes.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.O_DeviceTypes, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.O_DeviceTypes;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.O_SetOfCodes.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.O_SetOfCodes, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.O_SetOfCodes;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.O_CodeLink.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.O_CodeLink, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.O_CodeLink;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.O_Codes.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.O_Codes, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.O_Codes;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.O_Activity.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.O_Activity, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.O_Activity;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.O_Activity_Components_Map.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.O_Activity_Components_Map, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.O_Activity_Components_Map;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.O_Favorites.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.O_Favorites, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.O_Favorites;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.O_LinkExtenderInfo.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.O_LinkExtenderInfo, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.O_LinkExtenderInfo;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.O_ControlPanelSettings.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.O_ControlPanelSettings, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.O_ControlPanelSettings;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.O_Macro.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.O_Macro, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.O_Macro;
				}
				else if(dataSetObj.Tables[i].TableName == SQLiteDbConstants.DatabaseView.O_HardKeys_Map.ToString())
				{
					oSqlMetaData.PrepareSelectSqlQuery(
						SQLiteDbConstants.DatabaseView.O_HardKeys_Map, ref sqlCommand);
					dbViewEnumName = SQLiteDbConstants.DatabaseView.O_HardKeys_Map;
				}
				
				// Proceed only if DataTable references some proper table from Database
				if(sqlCommand.Length != 0)
				{
					strSQLCommandText = sqlCommand.ToString();
					System.Data.DataTable dtView = dataSetObj.Tables[i];
					int tblRetVal = oSqliteImplement.GetTable(
						ref strSQLCommandText, ref dtView);

					if(tblRetVal == -2)
					{
						oSqlMetaData.GetTableSchema(dbViewEnumName, ref dtView);
					}

					dtView = null;
					sqlCommand = null;
					strSQLCommandText = null;
				}

			}
			// retVal value of 0 means all table operations were successfull
			return ret;
		}	
	
		/// <summary>
		/// This api will accept a datatable object which would contain the name of 
		/// Table to be queried, a clause based on PrimaryKey ID for
		/// selecting data to be returned from the given table. The method will
		/// populate the schema of the DataTable and then iterate through all the
		/// the tables and populate rows of the iterated tables if present inside
		/// the DataTable.
		/// </summary>
		/// <param name="strPkIdClause">The clause which will specify the condition
		/// the fields needs to be compared with. The clause should be prefixed with
		/// one space. For example, " WHERE fieldname = 'fieldvalue'". If it is
		/// specified as empty string, all the rows in table will be given back</param>
		/// <param name="dataTableObj">The DataTable object which will have the Table
		/// and other iterated tables rows populated through this method</param>
		/// <returns>Data retrieved is in dataTableObj; zero is returned, or -1 if the
		/// meta data could not be obtained</returns>
		public int Fill(
			string strPkIdClause,
			ref System.Data.DataTable dataTableObj)
		{
			int ret = 0;
			string strSQLCommandText = null;
			SQLiteImplementation oSqliteImplement = null;
			SQLiteMetaData oSqlMetaData = 
				SQLiteMetaData.GetMetaDataObject();

			// Check if there was some internal initialization failure 
			// for the Binded DB
			if(oSqlMetaData == null)
			{
				return -1;
			}
			
			StringBuilder sqlCommand = 
				new StringBuilder(80);
			SQLiteDbConstants.DatabaseView dbViewEnumName = (SQLiteDbConstants.DatabaseView)9999;
			// For Pronto GUI use 'BK_DB' 
			// for Pronto SET use 'MCF_DB'
			// When View's are created MCF_DB will not be required
			// but syntax will pass because View's will be
			// prefixed with 'MAIN' and if we say 'MAIN.View_name'
			// the SQlite will compain saying 'MAIN' is not a 
			// Valid database name. Hence for View's and Master Tables
			// the connection string should be 'Data Source=';
			string tempTblName = string.Empty;
			if(dataTableObj.TableName.StartsWith("BK_DB.V_O_"))
			{
				tempTblName = dataTableObj.TableName;
				dataTableObj.TableName = dataTableObj.TableName.Replace(
					"BK_DB.V_O_", 
					"V_M_");
			}
			else if(dataTableObj.TableName.StartsWith("BK_DB.O_"))
			{
				tempTblName = dataTableObj.TableName;
				dataTableObj.TableName = dataTableObj.TableName.Replace(
					"BK_DB.O_", 
					"M_");
			}
			else if(dataTableObj.TableName.StartsWith("BK_DB.V_M_"))
			{
				tempTblName = dataTableObj.TableName;
				dataTableObj.TableName = dataTableObj.TableName.Replace(
					"BK_DB.V_M_", 
					"V_M_");
			}
			else if(dataTableObj.TableName.StartsWith("BK_DB.M_"))
			{
				tempTblName = dataTableObj.TableName;
				dataTableObj.TableName = dataTableObj.TableName.Replace(
					"BK_DB.M_", 
					"M_");
			}
			else if(dataTableObj.TableName.StartsWith("MCF_DB.V_O_"))
			{
				tempTblName = dataTableObj.TableName;
				dataTableObj.TableName = dataTableObj.TableName.Replace(
					"MCF_DB.V_O_", 
					"V_M_");
			}
			else if(dataTableObj.TableName.StartsWith("MCF_DB.O_"))
			{
				tempTblName = dataTableObj.TableName;
				dataTableObj.TableName = dataTableObj.TableName.Replace(
					"MCF_DB.O_", 
					"M_");
			}

			int tableRetVal = 0;
			if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.M_Brands.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.M_Brands, 
					ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.M_Brands;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.M_DeviceTypes.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.M_DeviceTypes, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.M_DeviceTypes;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.M_SetOfCodes.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.M_SetOfCodes, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.M_SetOfCodes;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.M_CodeLink.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.M_CodeLink, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.M_CodeLink;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.M_Codes.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.M_Codes, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.M_Codes;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.F_Brands.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.F_Brands, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.F_Brands;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.F_DeviceTypes.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.F_DeviceTypes, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.F_DeviceTypes;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.F_SetOfCodes.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.F_SetOfCodes, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.F_SetOfCodes;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.F_CodeLink.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.F_CodeLink, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.F_CodeLink;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.F_Codes.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.F_Codes, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.F_Codes;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.AKACodeNames.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.AKACodeNames, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.AKACodeNames;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.V_M_SetOfCodes.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.V_M_SetOfCodes, ref sqlCommand);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.V_M_SetOfCodes;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.V_F_SetOfCodes.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.V_F_SetOfCodes, ref sqlCommand);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.V_F_SetOfCodes;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.V_O_SetOfCodes.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.V_O_SetOfCodes, ref sqlCommand);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.V_O_SetOfCodes;
			}
			// Do the query for each view = table
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.O_ProjectInfo.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.O_ProjectInfo, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.O_ProjectInfo;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.O_Brands.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.O_Brands, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.O_Brands;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.O_DeviceTypes.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(SQLiteDbConstants.DatabaseView.O_DeviceTypes, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.O_DeviceTypes;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.O_SetOfCodes.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.O_SetOfCodes, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.O_SetOfCodes;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.O_CodeLink.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.O_CodeLink, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.O_CodeLink;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.O_Codes.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.O_Codes, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.O_Codes;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.O_Activity.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.O_Activity, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.O_Activity;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.O_Activity_Components_Map.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.O_Activity_Components_Map, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.O_Activity_Components_Map;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.O_Favorites.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.O_Favorites, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.O_Favorites;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.O_LinkExtenderInfo.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.O_LinkExtenderInfo, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.O_LinkExtenderInfo;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.O_ControlPanelSettings.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.O_ControlPanelSettings, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.O_ControlPanelSettings;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.O_Macro.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.O_Macro, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.O_Macro;
			}
			else if(dataTableObj.TableName == SQLiteDbConstants.DatabaseView.O_HardKeys_Map.ToString())
			{
				oSqlMetaData.PrepareSelectSqlQuery(
					SQLiteDbConstants.DatabaseView.O_HardKeys_Map, ref sqlCommand, strPkIdClause);
				dbViewEnumName = SQLiteDbConstants.DatabaseView.O_HardKeys_Map;
			}
				
			
			// Map the query back to the database the original table name refers to
			if(tempTblName.StartsWith("BK_DB.V_O_") || tempTblName.StartsWith("BK_DB.O_"))
			{
				sqlCommand.Replace(" FROM M_", " FROM BK_DB.O_");
			}
			else if(tempTblName.StartsWith("BK_DB.V_M_") || tempTblName.StartsWith("BK_DB.M_"))
			{
				sqlCommand.Replace(" FROM M_", " FROM BK_DB.M_");
			}
			else if(tempTblName.StartsWith("MCF_DB.V_O_") || tempTblName.StartsWith("MCF_DB.O_"))
			{
				sqlCommand.Replace(" FROM M_", 
					" FROM MCF_DB.O_");
			}
			
			oSqliteImplement = new SQLiteImplementation();
			strSQLCommandText = sqlCommand.ToString();
			tableRetVal = oSqliteImplement.GetTable(ref strSQLCommandText, ref dataTableObj);

			if(tableRetVal == -2)
			{
				oSqlMetaData.GetTableSchema(dbViewEnumName, ref dataTableObj);
			}
			
			// Reset table name to original
			if(tempTblName.Length > 0)
			{
				dataTableObj.TableName = tempTblName;
				tempTblName = string.Empty;
			}
			oSqliteImplement = null;
			sqlCommand = null;
			strSQLCommandText = null;
			return ret;
		}

			
		/// <summary>
		/// UpdatePk API : Today it is performing a generic update, should change at Version 2.0
		/// of provisioning package with further significant changes
		/// </summary>
		/// <param name="dataTableObj">Contains the results to be updated</param>
		/// <returns>Number of rows updated</returns>
		public int UpdateRows(ref System.Data.DataTable dataTableObj) 
		{
			int retNumRows = 0;
			int lengthOfCommandText = 0;
			string strTableName = string.Empty;
			// Iterate through each row in the DataTable
			StringBuilder updncommand = 
				new StringBuilder(80 * 
				dataTableObj.Rows.Count);
			for(int i = 0; i < dataTableObj.Rows.Count ; i++)
			{
				int nfldCmdLen = 0;
				updncommand.Append("UPDATE ");
				if(dataTableObj.TableName.StartsWith("V_"))
				{
					strTableName = dataTableObj.TableName.Remove(0, 2);
				}
				else
				{
					strTableName = dataTableObj.TableName;
				}
				updncommand.Append(strTableName);
				updncommand.Append(" "); 
				updncommand.Append("SET ");
				nfldCmdLen = updncommand.Length;
				// For each row accomodate SQLWhereClause text also in the memory
				StringBuilder whereClause = new StringBuilder(48); // Default length can be 48
				whereClause.Append("WHERE ");
				for(int j = 0; j < dataTableObj.Columns.Count; j++)
				{
					if(dataTableObj.Columns[j].ExtendedProperties.Contains("Dirty") == true)
					{
						if(dataTableObj.Columns[j].ExtendedProperties["Dirty"].ToString() == "1")
						{
							updncommand.Append(dataTableObj.Columns[j].ColumnName);
							updncommand.Append(" = '");
							updncommand.Append(
								dataTableObj.Rows[i][j].ToString().Replace("'", "''"));
							updncommand.Append("', ");
						}
						else if(dataTableObj.Columns[j].ExtendedProperties["Dirty"].ToString() == "0"
							&& dataTableObj.Rows[i][j].ToString() != string.Empty)
						{
							whereClause.Append(dataTableObj.Columns[j].ColumnName);
							whereClause.Append(" = '");
							whereClause.Append(
								dataTableObj.Rows[i][j].ToString().Replace("'", "''"));
							whereClause.Append("' AND ");
						}
					}
				}
				// Check if this row was new modified row or the primary key row was new
				if(nfldCmdLen == updncommand.Length)
				{
					// All the values were primary keys, might be a new row added and called for
					// Update. Ingore this, hence remove all the characters added for this row
					// and keep the commands of the previous rows
					updncommand.Remove(lengthOfCommandText, updncommand.Length - lengthOfCommandText);
				}
				else
				{
					// Remove the extra field, trailing commas and space at end
					updncommand.Replace("', ", "' ", 
						updncommand.Length - 3, 3);
					whereClause.Replace("' AND ", "'; ", 
						whereClause.Length - 6, 6);
					updncommand.Append(whereClause);
					// Change the lengthOfCommandText for next iteration
					lengthOfCommandText = updncommand.Length; 
					whereClause = null;
				}
			}
			// Proceed only if there are some rows updated one
			if(updncommand.Length > 0)
			{
				// Add Begin Transaction in the beginning of statement
				updncommand.Insert(0, "BEGIN TRANSACTION; ");
				// Add End Transaction after completing the query
				updncommand.Append("COMMIT; ");
				SQLiteImplementation sqlImplement = new SQLiteImplementation();
				string updVarCommand = updncommand.ToString();
				retNumRows = sqlImplement.ExecuteCommand(updVarCommand);
				sqlImplement = null;
				updncommand = null;
				updVarCommand = null;
			}
			return retNumRows;
		}

		/// <summary>
		/// This API would be used for deletion of rows from a table based on a
		/// DataTable input which will contain the 'TableName' and 'RowData'. 
		/// </summary>
		/// <param name="dataTableObj">In-parameter - Contains the results to be deleted</param>
		/// 
		///<remarks> There should be an assumption that all the columns of the Table defined
		/// should be binded to the DataTable, hence on 'IUpdateable' event would
		/// be trapped by the Adpater class. The Event raised would be
		/// 'UpdatingRowEventHandler' with 'UpdateOperationType' = DELETE</remarks>
		/// 
		/// <returns>Number of rows Deleted</returns>
		public int DeleteRows(ref System.Data.DataTable dataTableObj)
		{
			// Return buffer
			int retNumRows = 0;

			StringBuilder deletedCommand = new StringBuilder(80);
			// Instance of Implementation class 
			SQLiteImplementation oSqliteImplement = null;

			// Temp buffer for mapping View to Actual Table Name
			string strTableName = string.Empty;

			// Add Begin Transaction at the start of builder, at the end of the routine append commit.
			deletedCommand.Append("BEGIN TRANSACTION; ");
			for(int i = 0; i < dataTableObj.Rows.Count; i++)
			{
				// for each row add 'DELETE FROM' <TableName> and 'WHERE' as leading string
				deletedCommand.Append("DELETE FROM ");	
				// Map Tablename to View name
				if(dataTableObj.TableName.StartsWith("V_"))
				{
					strTableName = dataTableObj.TableName.Remove(0, 2);
				}
				else
				{
					strTableName = dataTableObj.TableName;
				}
				deletedCommand.Append(strTableName);
				deletedCommand.Append(" "); 
				deletedCommand.Append("WHERE ");
				// Iterate through the column collection that should be present in the Data Table and
				// for each column value that is returned once that was retrieved for a specific row.
				for(int j = 0; j < dataTableObj.Columns.Count ; j++)
				{	
					if(dataTableObj.Rows[i][j].ToString() != ""
						&& dataTableObj.Columns[j].ExtendedProperties["Dirty"].ToString() != "-1")
					{
						deletedCommand.Append(dataTableObj.Columns[j].ColumnName);
						deletedCommand.Append(" = '");
						deletedCommand.Append(
							dataTableObj.Rows[i][j].ToString().Replace("'", "''"));
						deletedCommand.Append("' AND ");
					}	
				}
				// Remove the last extra ' AND ' clause for every row that was processed
				deletedCommand.Remove(deletedCommand.Length - 5, 5);
				// Add a command termination character after each command is constructed for each row.
				deletedCommand.Append("; ");
			}

			// Add a End Transaction command at the end of StringBuilder buffer
			deletedCommand.Append(" COMMIT;");

			oSqliteImplement = new SQLiteImplementation();
			string deletedVarCommand = deletedCommand.ToString();
			retNumRows = oSqliteImplement.ExecuteCommand(deletedVarCommand);
			oSqliteImplement = null;
			deletedCommand = null;
			deletedVarCommand = null;
			return retNumRows;
		}

		/// <summary>
		/// This API would be used for deletion of rows from a table, this api will also 
		/// delete rows from Tables which are references of 'parentkeyid'(deletetable)
		/// based on a DataTable array input which will contain the 'TableName','RowData'
		/// and 'FK_ColName'. This is a cascaded delete api.
		/// Included a dependency on 'ExtendedProperties' of the DataTable to carry the specified
		/// information, 'FK_Col_Name' between the inter dependent tables.
		/// </summary>
		/// <param name="dataTableObjArray">In-parameter - Contains the results to be 
		/// deleted along with other reference tables for results that need to be
		/// deleted</param>
		/// 
		///<remarks> There should be an assumption that all the columns of the Table defined
		/// should be binded to the DataTable.
		/// FIRST DataTable Object should map Parent/main table that needs to be deleted.
		/// </remarks>
		/// 
		/// <returns>Number of rows Deleted</returns>
		public int DeleteRowsCascade(ref System.Data.DataTable[] dataTableObjArray)
		{
			// Return buffer
			int retNumRows = 0;

			StringBuilder deletedCommand = new StringBuilder(80);
			// Instance of Implementation class 
			SQLiteImplementation oSqliteImplement = null;

			// Temp buffer for mapping View to Actual Table Name
			string strTableName = string.Empty;

			// Add Begin Transaction at the start of builder, at the end of the routine append commit.
			deletedCommand.Append("BEGIN TRANSACTION; ");
			// Iterate through each row of the main table i.e. arrayelement = 0
			for(int i = 0; i < dataTableObjArray[0].Rows.Count; i++)
			{
				// Now visit each table starting with last element of array
				// A precondition for 1st type of deleteion is, we would be deleting
				// rows from both parent and child tables Too.
				// The reason why a loop needs to be run trice is because let say we
				// have 3 tables interlinked i.e. If_Brands -> If_Devices -> If_Codes
				// We need to delete from If_Codes a sub-select on If_Devices, further
				// we need to iterate through that sub-select and Query 'IF_Brands' and
				// do the same thing. i.e. we need to follow the Hierarchail manner
				// in deletetion, this is one limitation in SQLite or other DB's which
				// does not support 'CASCADE deletion'
				for(int j = (dataTableObjArray.Length - 1); j > 0 ; j--)
				{
					// for each row add 'DELETE FROM' <TableName> and 'WHERE' as leading string
					deletedCommand.Append("DELETE FROM ");	
					// Map Tablename to View name
					if(dataTableObjArray[j].TableName.StartsWith("V_"))
					{
						strTableName = dataTableObjArray[j].TableName.Remove(0, 2);
					}
					else
					{
						strTableName = dataTableObjArray[j].TableName;
					}
					deletedCommand.Append(strTableName);
					deletedCommand.Append(" WHERE ");

					// This formation goes like "WHERE index_id = 4 IN (SELECT index_id FROM
					// index_at WHERE index_part IN (SELECT index_part FROM index_rt WHERE
					// rel_pair_id = 21 );"
					// Now we do the query formation stepwise, first step as shown below
					// the 'index_id = 4' to be replaced by ExtendedProperties of the DataTable

					deletedCommand.Append(dataTableObjArray[j-1].ExtendedProperties["FK_Col_Name"].ToString());

					// Now we iterate for inner Sub-Selects, with j'th element we need to do 
					// a reverse lookup in SQL, i.e. column of j'th element should be used
					// in the 'SELECT' of j-1'th element
					for(int k = (j-1); k > 0; k--)
					{
						deletedCommand.Append(" IN (SELECT ");
						deletedCommand.Append(dataTableObjArray[k].ExtendedProperties["FK_Col_Name"].ToString());
						deletedCommand.Append(" FROM ");
						// Now use the table name in which sub-Select is based on
						if(dataTableObjArray[k].TableName.StartsWith("V_"))
						{
							strTableName = dataTableObjArray[k].TableName.Remove(0, 2);
						}
						else
						{
							strTableName = dataTableObjArray[k].TableName;
						}
						deletedCommand.Append(strTableName);
						deletedCommand.Append(" WHERE ");
						// Use the 'FK_ColName' of previous tables here.
						deletedCommand.Append(dataTableObjArray[k-1].ExtendedProperties["FK_Col_Name"].ToString());
					}
					// At the end need to specify the column value for the separation of delete
					// value. This is applicable only for 1st row of TableObject[0]
					if(dataTableObjArray[0].Rows[i][0].ToString() != "")
					{
						deletedCommand.Append(" = '");
						deletedCommand.Append(
							dataTableObjArray[0].Rows[i][0].ToString().Replace("'", "''"));
						deletedCommand.Append("' AND ");
					}
					// Remove the last extra ' AND ' clause for every row that was processed
					deletedCommand.Remove(deletedCommand.Length - 5, 5);
					// Gnerated command with array of tables will go as...
					// DELETE FROM IF_Codes WHERE index_id IN (SELECT index_id FROM
					// IF_DevTypes WHERE index_dt IN (SELECT index_dt FROM IF_brands
					// WHERE index_brn = '4' ) );

					// Close each of the inner sub-selects
					for(int l = (j-1); l > 0; l--)
					{
						deletedCommand.Append(") ");
					}
					// Add a command termination character after each command is constructed for each row.
					deletedCommand.Append("; ");
				}
				// For 'The main table' build the target delete query seperately
				deletedCommand.Append("DELETE FROM ");	
				// Map Tablename to View name
				if(dataTableObjArray[0].TableName.StartsWith("V_"))
				{
					strTableName = dataTableObjArray[0].TableName.Remove(0, 2);
				}
				else
				{
					strTableName = dataTableObjArray[0].TableName;
				}
				deletedCommand.Append(strTableName);
				deletedCommand.Append(" "); 
				deletedCommand.Append("WHERE ");
				// Iterate through the column collection that should be present in the Data Table and
				// for each column value that is returned once that was retrieved for a specific row
				// *** THIS IS THE LEGACY EXECUTION OF ROW REMOVAL WHERE DIRTY' FLAG PLAYS A ROLE ****
				for(int j = 0; j < dataTableObjArray[0].Columns.Count ; j++)
				{	
					if(dataTableObjArray[0].Rows[i][j].ToString() != ""
						&& dataTableObjArray[0].Columns[j].ExtendedProperties["Dirty"].ToString() != "-1")
					{
						deletedCommand.Append(dataTableObjArray[0].Columns[j].ColumnName);
						deletedCommand.Append(" = '");
						deletedCommand.Append(
							dataTableObjArray[0].Rows[i][j].ToString().Replace("'", "''"));
						deletedCommand.Append("' AND ");
					}	
				}
				// Remove the last extra ' AND ' clause for every row that was processed
				deletedCommand.Remove(deletedCommand.Length - 5, 5);
				// Add a command termination character after each command is constructed for each row.
				deletedCommand.Append("; ");
			}

			// Add a End Transaction command at the end of StringBuilder buffer
			deletedCommand.Append(" COMMIT;");

			oSqliteImplement = new SQLiteImplementation();
			string deletedVarCommand = deletedCommand.ToString();
			retNumRows = oSqliteImplement.ExecuteCommand(deletedVarCommand);
			oSqliteImplement = null;
			deletedCommand = null;
			deletedVarCommand = null;
			return retNumRows;
		}

		/// <summary>
		/// This API would be used for insertion of rows into a table from a 
		/// DataTable which will contain the 'TableName', 'Columns'and 'RowData' 
		/// to be updated into.
		/// </summary>
		/// <param name="dataTableObj">In-parameter - Contains the results to be inserted</param>
		///  
		///<remarks> Since we don't actually know the schema of the corresponding 
		/// highest child view or table, the row values alone will be written. We should
		/// assume at this point of time that, the ordering of values would be consistent
		/// and based on columns list that was being provided</remarks>
		///
		/// <returns>Number of rows Inserted, -1 if there was nothing to insert</returns>
		public int InsertRows(ref System.Data.DataTable dataTableObj)
		{
			string strTableName = string.Empty;
			StringBuilder insertCommand = new StringBuilder(80 *  dataTableObj.Rows.Count);
			StringBuilder valuesCommand = new StringBuilder(32 * dataTableObj.Rows.Count);

			// Add Begin Transaction at the start of builder, at the end of the routine append commit.
			insertCommand.Append("BEGIN TRANSACTION; ");

			for(int i = 0; i < dataTableObj.Rows.Count ; i++)
			{
				// for each row add 'INSERT INTO' <TableName> and 'VALUES' as leading string
				insertCommand.Append("INSERT INTO ");	
				// Map Tablename to View name
				if(dataTableObj.TableName.StartsWith("V_"))
				{
					strTableName = dataTableObj.TableName.Remove(0, 2);
				}
				else
				{
					strTableName = dataTableObj.TableName;
				}
				insertCommand.Append(strTableName);
				insertCommand.Append(" (");

				// for each row add 'VALUES' one as separate trailing String copy of which is also saved and
				// once Complete set of command is construct a merge of the two StringBuilder string instances
				// will take place
				valuesCommand.Append(" VALUES(");
				
				// Iterate through each column in the DataTable
				for(int j = 0; j < dataTableObj.Columns.Count ; j++)
				{
					// InValid colum should not be written back to Database
					if(dataTableObj.Columns[j].ExtendedProperties["Dirty"].ToString() != "-1")
					{
						insertCommand.Append(dataTableObj.Columns[j].ColumnName);
						insertCommand.Append(", ");

						// Just taking a case of NULL values
						if(dataTableObj.Rows[i][j].ToString() != "NULL")
						{
							valuesCommand.Append("'");
							valuesCommand.Append(
								dataTableObj.Rows[i][j].ToString().Replace("'", "''"));
							valuesCommand.Append("', ");
						}
						else
						{
							valuesCommand.Append(dataTableObj.Rows[i][j].ToString());
							valuesCommand.Append(", ");
						}
					}
				}

				// Finally Both the StringBuilders for Table Query and Value Query would be added.
				// Remove the extra field, trailing commas and space at end
				insertCommand.Replace(", ", ")", insertCommand.Length - 2, 2);
				// Remove the extra ',' and space at the End of Strings, before merging Two command text
				// i.e. processed result of Table Query and Value Query
				valuesCommand.Remove(valuesCommand.Length - 2, 2);
				valuesCommand.Append("); ");
				insertCommand.Append(valuesCommand);

				// at the end of for loop if(i+1)'th row is present, just removed the second stage query
				// built in StringBuilder because that should be build again with new column values
				if((i+1) < dataTableObj.Rows.Count)
				{
					valuesCommand.Remove(0, valuesCommand.Length);
				}
			}
			// Add a End Transaction command 
			insertCommand.Append("COMMIT; ");
			
			// Populate the variable, only if there is anything to execute
			int retNumRows = -1;
			if(valuesCommand.Length > 0)
			{
				// Agree that we are deleting valuesCommand string only after using it
				// that was for performance gain, so that single memory buffer can be 
				// used throught the loop
				valuesCommand.Remove(0, valuesCommand.Length);
				SQLiteImplementation oSqliteImplement = new SQLiteImplementation();

				string insertVarCommand = insertCommand.ToString();
				retNumRows = oSqliteImplement.ExecuteCommand(insertVarCommand);
				oSqliteImplement = null;	
				insertVarCommand = null;
			}
			insertCommand = null;
			valuesCommand = null;
				
			return retNumRows;
		}
	}
}
