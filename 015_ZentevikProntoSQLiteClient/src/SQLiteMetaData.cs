/*
 * Loads three metadata tables (PSys_Attributes, PSys_MetaDataObjects and PSys_MetaDataMembers)
 * once into a shared DataSet. It then uses them to build SELECT text and empty DataTable schemas
 * for each DatabaseView. GetMetaDataObject creates the single instance and runs LoadSchema through
 * SQLiteImplementation.GetTable, so the database connection must already be open.
 * PrepareSelectSqlQuery and GetTableSchema find the view's object row by name and choose its
 * member rows by LoadColumn. For views that have bucket columns they add columns from two related
 * objects per bucket row. Both methods read the static instance, so GetMetaDataObject must have
 * succeeded first.
 */
using System;
using System.Data;
using System.Text;

namespace Zentevik.Pronto.SQLiteClient
{
	/// <summary>
	/// Summary description for SQLiteMetaData.
	/// </summary>
	public class SQLiteMetaData
	{
		private SQLiteMetaData() {}

        public static SQLiteMetaData GetMetaDataObject()
        {
            if(oSQLiteMetaData == null)
            {   
                oSQLiteMetaData = new SQLiteMetaData();
                oSQLiteMetaData.dsDbSchema = new DataSet("MetaData");
                // If loading fails, the partly filled instance is discarded and null is returned,
                // so a later call starts over.
                if(oSQLiteMetaData.LoadSchema() < 0)
                {
                    oSQLiteMetaData = null;
                    return null;
                }
            }
            return oSQLiteMetaData;
        }

        private short LoadSchema()
        {
            short sRetVal = 1;
    
            DataTable dtAttributes = new DataTable("PSys_Attributes");
            String strQuery = "SELECT ObjName, ObjValue FROM PSys_Attributes";
            SQLiteImplementation oSQLiteObj = new SQLiteImplementation();
            // GetTable returns 0 on success, so a negative value, including -2 for an empty
            // result, stops the load.
            sRetVal = (short)oSQLiteObj.GetTable(ref strQuery, ref dtAttributes);
            if(sRetVal < 0)
            {
                return sRetVal;
            }
            // add to the dataset for later use
            oSQLiteMetaData.dsDbSchema.Tables.Add(dtAttributes);
            oSQLiteMetaData.dsDbSchema.Tables["PSys_Attributes"].Columns["ObjName"].ReadOnly = true;
            oSQLiteMetaData.dsDbSchema.Tables["PSys_Attributes"].Columns["ObjValue"].ReadOnly = true;
            dtAttributes = null;
            strQuery = null;

            DataTable dtMetaObject = new DataTable("PSys_MetaDataObjects");
            // The rows stay in LoadOrder. The query code later reads Rows[BuckTblIndex - 1], which
            // treats an index as a 1-based position in this order.
            strQuery = "SELECT ObjId, ObjName, LoadObj FROM PSys_MetaDataObjects WHERE ObjType = 'Table' ORDER BY LoadOrder";
            sRetVal = (short)oSQLiteObj.GetTable(ref strQuery, ref dtMetaObject);
            if(sRetVal < 0)
            {
                return sRetVal;
            }

            //add to the dataset
            oSQLiteMetaData.dsDbSchema.Tables.Add(dtMetaObject);
            oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataObjects"].Columns["ObjId"].ReadOnly = true;
            oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataObjects"].Columns["ObjName"].ReadOnly = true;
            oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataObjects"].Columns["LoadObj"].ReadOnly = true;
            dtMetaObject = null;
            strQuery = null;

            DataTable dtMetaMembers = new DataTable("PSys_MetaDataMembers");
            strQuery = "SELECT RowId, ObjId, ObjColumn, LoadColumn, ObjBucket1, ObjBucket2, BuckTblIndex1, BuckTblIndex2 " + 
                "FROM PSys_MetaDataMembers ORDER BY ObjId, RowId";
            // RowId is added first as Int16 so that "RowId ASC" sorts numerically. Because
            // GetTable fills by position, RowId must also be the first result column; GetTable
            // then adds the other seven columns by name.
            dtMetaMembers.Columns.Add("RowId", System.Type.GetType("System.Int16"));
            sRetVal = (short)oSQLiteObj.GetTable(ref strQuery, ref dtMetaMembers);
            if(sRetVal < 0)
            {
                return sRetVal;
            }

            //add to the dataset
            oSQLiteMetaData.dsDbSchema.Tables.Add(dtMetaMembers);
            oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Columns["RowId"].ReadOnly = true;
            oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Columns["ObjId"].ReadOnly = true;
            oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Columns["ObjColumn"].ReadOnly = true;
            oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Columns["LoadColumn"].ReadOnly = true;
            oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Columns["ObjBucket1"].ReadOnly = true;
            oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Columns["ObjBucket2"].ReadOnly = true;
            oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Columns["BuckTblIndex1"].ReadOnly = true;
            oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Columns["BuckTblIndex2"].ReadOnly = true;
            dtMetaMembers = null;
            strQuery = null;

            oSQLiteObj = null;

            // The result is the last GetTable code, which is 0 when all three loads succeed.
            return sRetVal;
        }
        
        public short PrepareSelectSqlQuery(SQLiteDbConstants.DatabaseView eDbView, ref StringBuilder sbSqlQry)
        {
            DataRow[] drMetaObjects = null;
            DataRow[] drMetaMembers = null;
            DataRow[] drBucketCols = null;

            // The V_ prefix is removed so that, for example, V_M_Codes reads the metadata of
            // M_Codes.
            String strObjName = eDbView.ToString();            
            if (eDbView.ToString().StartsWith("V_") == true)
            {
                strObjName = eDbView.ToString().Substring(2);
            }

			drMetaObjects = oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataObjects"].Select("ObjName = '"+strObjName+"'");
			if(drMetaObjects.Length <= 0)
			{
                return -1;
			}


			// LoadColumn is a text column, so the bounds compare strings; the rows are kept in
			// RowId order to fix the column order.
			drMetaMembers = oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Select("LoadColumn >= '1' AND LoadColumn <= '2' AND ObjId = '"+drMetaObjects[0]["ObjId"]+"'", "RowId ASC");
			// Bucket columns are the members that name a second lookup column in ObjBucket2.
			drBucketCols = oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Select("ObjBucket2 <> '' AND LoadColumn >= '1' AND LoadColumn <= '2' AND ObjId = '"+drMetaObjects[0]["ObjId"]+"'", "RowId ASC");
			sbSqlQry.Append("SELECT ");
			// A plain single-table select is built when there are no bucket columns or when every
			// loaded member is one. For members Id and Name of M_Codes this gives "SELECT Id, Name
			// FROM M_Codes".
			if((drBucketCols.Length == 0) || (drMetaMembers.Length == drBucketCols.Length))
			{
			    int i = 0;
			    // Every column but the last is followed by a comma, and the last column is
			    // appended after the loop.
			    for (i = 0; i < drMetaMembers.Length - 1; i++)
				{
					sbSqlQry.Append(drMetaMembers[i]["ObjColumn"]);
					sbSqlQry.Append(", ");
				}
				sbSqlQry.Append(drMetaMembers[i]["ObjColumn"]);
				sbSqlQry.Append(" FROM ");
				sbSqlQry.Append(strObjName);
			}
			else
			{
			    int i = 0;
				StringBuilder sbFrom = new StringBuilder();
				StringBuilder sbWhere = new StringBuilder();

				for(i = 0; i < drMetaMembers.Length - 1; i++)
				{
					sbSqlQry.Append("A.");
					sbSqlQry.Append(drMetaMembers[i]["ObjColumn"]);
					sbSqlQry.Append(", ");
				}
				sbSqlQry.Append("A.");
				sbSqlQry.Append(drMetaMembers[i]["ObjColumn"]);

				sbFrom.Append(" FROM ");
				sbFrom.Append(strObjName);
				sbFrom.Append(" A, ");
				sbWhere.Append(" WHERE ");

				// Each bucket row i joins two lookup objects under the aliases "A1"+i and "A2"+i.
				// For one bucket row the text is "SELECT A.x, A10.y, A20.z FROM T A, L1 A10, L2
				// A20 WHERE A10.k1 = A.k1 AND A20.k2 = A.k2".
				for(i = 0; i < drBucketCols.Length; i++)
				{
					String strAlias1 = "A1"+i;
					String strAlias2 = "A2"+i;

					// for Lookup1
					drMetaMembers = oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Select("LoadColumn >= '1' AND LoadColumn <= '2' AND ObjId = '"+drBucketCols[i]["BuckTblIndex1"]+"'", "RowId ASC");
					int j = 0;
					for(j = 0; j < drMetaMembers.Length; j++)
					{
						// Every lookup member except the bucket key is added to the select list;
						// the key becomes a join condition against A instead.
						if(drBucketCols[i]["ObjBucket1"].ToString() != drMetaMembers[j]["ObjColumn"].ToString())
						{
							sbSqlQry.Append(", ");
							sbSqlQry.Append(strAlias1+".");
							sbSqlQry.Append(drMetaMembers[j]["ObjColumn"]);
						}
						else
						{
							sbWhere.Append(strAlias1+"."+drBucketCols[i]["ObjBucket1"]);
							sbWhere.Append(" = A."+drBucketCols[i]["ObjBucket1"]+" AND ");
						}
					}
					// BuckTblIndex1 is used as a 1-based row position in the LoadOrder-sorted
					// object table to get the joined object's name.
					sbFrom.Append(oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataObjects"].Rows[int.Parse(drBucketCols[i]["BuckTblIndex1"].ToString())-1]["ObjName"]);
					sbFrom.Append(" "+strAlias1+", ");
    

					// for Lookup2
					drMetaMembers = oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Select("LoadColumn >= '1' AND LoadColumn <= '2' AND ObjId = '"+drBucketCols[i]["BuckTblIndex2"]+"'", "RowId ASC");
					for(j = 0; j < drMetaMembers.Length; j++)
					{
						if(drBucketCols[i]["ObjBucket2"].ToString() != drMetaMembers[j]["ObjColumn"].ToString())
						{
							sbSqlQry.Append(", ");
							sbSqlQry.Append(strAlias2+".");
							sbSqlQry.Append(drMetaMembers[j]["ObjColumn"]);
						}
						else
						{
							sbWhere.Append(strAlias2+"."+drBucketCols[i]["ObjBucket2"]);
							sbWhere.Append(" = A."+drBucketCols[i]["ObjBucket2"]);
						}
					}
					sbFrom.Append(oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataObjects"].Rows[int.Parse(drBucketCols[i]["BuckTblIndex2"].ToString())-1]["ObjName"]);
					sbFrom.Append(" "+strAlias2);
					// The comma and the AND are added only between bucket rows, so the FROM and
					// WHERE lists do not end in a separator.
					if(i < drBucketCols.Length - 1)
					{
						sbFrom.Append(", ");
						sbWhere.Append(" AND ");
					}
				}

				sbSqlQry.Append(sbFrom);
				sbSqlQry.Append(sbWhere);

				drMetaObjects = null;
				drMetaMembers = null;
				drBucketCols = null;
			}

            return 1;
        }
        /// <summary>
        /// This overload takes every member with LoadColumn up to '2', adds no joins, and appends
        /// the caller's clause unchanged after WHERE.
        /// </summary>
        public short PrepareSelectSqlQuery(SQLiteDbConstants.DatabaseView eDbView, ref StringBuilder sbSqlQry, String strPkIdClause)
        {
            DataRow[] drMetaObjects = null;
            DataRow[] drMetaMembers = null;            

            String strObjName = eDbView.ToString();
            if (eDbView.ToString().StartsWith("V_") == true)
            {
                strObjName = eDbView.ToString().Substring(2);
            }

			drMetaObjects = oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataObjects"].Select("ObjName = '"+strObjName+"'");
			if(drMetaObjects.Length <= 0)
			{
                return -1;
			}

			drMetaMembers = oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Select("LoadColumn <= '2' AND ObjId = '"+drMetaObjects[0]["ObjId"]+"'", "RowId ASC");
			sbSqlQry.Append("SELECT ");
			
        	int i = 0;
			for(i = 0; i < drMetaMembers.Length - 1; i++)
			{
				sbSqlQry.Append(drMetaMembers[i]["ObjColumn"]);
				sbSqlQry.Append(", ");
			}
			sbSqlQry.Append(drMetaMembers[i]["ObjColumn"]);
			sbSqlQry.Append(" FROM ");
			sbSqlQry.Append(strObjName);
			// An empty clause leaves the query unfiltered.
			if(strPkIdClause.Length > 0)
			{
				sbSqlQry.Append(" WHERE ");
				sbSqlQry.Append(strPkIdClause);
			}

			drMetaObjects = null;
			drMetaMembers = null;
			
            return 1;
        }

		/// <summary>
		/// Adds string columns to an empty table in the same order that PrepareSelectSqlQuery
		/// selects them for the view. It returns -1 for a null table, -2 if the table already has
		/// columns, -3 for an unknown plain object and -1 for an unknown V_ object. Otherwise it
		/// makes the first column the primary key and returns 1.
		/// </summary>
		public short GetTableSchema(SQLiteDbConstants.DatabaseView eDbView, ref DataTable dtTableObj)
        {
            DataRow[] drMetaObjects = null;
            DataRow[] drMetaMembers = null;
            DataRow[] drBucketCols = null;
            
			if(dtTableObj == null)
			{
                return -1;
			}

			if(dtTableObj.Columns.Count > 0)
			{
                return -2;
			}

			if(eDbView.ToString().StartsWith("V_") == false)
			{
                String strObjName = eDbView.ToString();

				drMetaObjects = oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataObjects"].Select("ObjName = '"+strObjName+"'");
				if(drMetaObjects.Length <= 0)
				{
                    return -3;
				}

				drMetaMembers = oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Select("LoadColumn <= '2' AND ObjId = '"+drMetaObjects[0]["ObjId"]+"'", "RowId ASC");
				for(int i = 0; i < drMetaMembers.Length; i++)
				{
					// Only this branch marks columns with Dirty = "0", the same marker GetTable
					// sets on the columns it creates.
					dtTableObj.Columns.Add(drMetaMembers[i]["ObjColumn"].ToString(), System.Type.GetType("System.String"));
					dtTableObj.Columns[i].ExtendedProperties.Add("Dirty", "0");
				}
			}
			else
			{
                String strObjName = eDbView.ToString().Substring(2);
                
				drMetaObjects = oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataObjects"].Select("ObjName = '"+strObjName+"'");
				if(drMetaObjects.Length <= 0)
				{
                    return -1;
				}

				drMetaMembers = oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Select("LoadColumn >= '1' AND LoadColumn <= '2' AND ObjId = '"+drMetaObjects[0]["ObjId"]+"'", "RowId ASC");
				drBucketCols = oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Select("ObjBucket2 <> '' AND LoadColumn >= '1' AND LoadColumn <= '2' AND ObjId = '"+drMetaObjects[0]["ObjId"]+"'", "RowId ASC");
				// The branch test matches the query builder, so the order is the base members
				// first, then the non-key columns of lookup 1 and then of lookup 2 for each bucket
				// row.
				if((drBucketCols.Length == 0) || (drMetaMembers.Length == drBucketCols.Length))
				{
					for(int i = 0; i < drMetaMembers.Length; i++)
					{
						dtTableObj.Columns.Add(drMetaMembers[i]["ObjColumn"].ToString(), System.Type.GetType("System.String"));
					}
				}
				else
				{
					for(int i = 0; i < drMetaMembers.Length; i++)
					{
						dtTableObj.Columns.Add(drMetaMembers[i]["ObjColumn"].ToString(), System.Type.GetType("System.String"));
					}

					for(int i = 0; i < drBucketCols.Length; i++)
					{
						drMetaMembers = oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Select("LoadColumn >= '1' AND LoadColumn <= '2' AND ObjId = '"+drBucketCols[i]["BuckTblIndex1"]+"'", "RowId ASC");
						int j = 0;
						for(j = 0; j < drMetaMembers.Length; j++)
						{
							if(drBucketCols[i]["ObjBucket1"].ToString() != drMetaMembers[j]["ObjColumn"].ToString())
                            {
								dtTableObj.Columns.Add(drMetaMembers[j]["ObjColumn"].ToString(), System.Type.GetType("System.String"));
							}
						}

						drMetaMembers = oSQLiteMetaData.dsDbSchema.Tables["PSys_MetaDataMembers"].Select("LoadColumn >= '1' AND LoadColumn <= '2' AND ObjId = '"+drBucketCols[i]["BuckTblIndex2"]+"'", "RowId ASC");
						for(j = 0; j < drMetaMembers.Length; j++)
						{
							if(drBucketCols[i]["ObjBucket2"].ToString() != drMetaMembers[j]["ObjColumn"].ToString())
							{
								dtTableObj.Columns.Add(drMetaMembers[j]["ObjColumn"].ToString(), System.Type.GetType("System.String"));
							}
						}
					}
					drMetaObjects = null;
					drMetaMembers = null;
					drBucketCols = null;
				}
			}

			// The key is named "PK_" plus the table name, which GetTable checks for before adding
			// its own key.
			dtTableObj.Constraints.Add("PK_"+dtTableObj.TableName, dtTableObj.Columns[0], true);

            return 1;
        }
        #region member_variables
        /// <summary>
        /// Holds the single instance created by GetMetaDataObject; it stays null until a load
        /// succeeds.
        /// </summary>
        private static SQLiteMetaData oSQLiteMetaData = null;
        /// <summary>
        /// Holds the three metadata tables in the DataSet named "MetaData", with every loaded
        /// column set to read-only.
        /// </summary>
        private DataSet dsDbSchema = null;
        #endregion member_variables
	}
}
