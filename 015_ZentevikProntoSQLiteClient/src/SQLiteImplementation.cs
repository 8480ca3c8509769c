/*
 * Runs SQL on the shared handle from SQLiteConnection. ExecuteCommand runs statements and returns
 * a changed-row count. GetTable runs a query and copies the native string table into a DataTable
 * of string columns. Each method asks for the handle with an empty path, so GetDbConnection must
 * already have opened the database; its return code is overwritten without being checked. GetTable
 * frees the native result memory before a normal return.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;

namespace Zentevik.Pronto.SQLiteClient
{
	/// <summary>
	/// Summary description for SQLiteImplementation.
	/// </summary>
	internal class SQLiteImplementation
	{
		public SQLiteImplementation()
		{
		}

        public int ExecuteCommand(String strQuery)
        {
            int iRetVal = 0;

            IntPtr dbHandle = IntPtr.Zero;

            iRetVal = SQLiteConnection.GetDbConnection(String.Empty, ref dbHandle);

            string strErrMsg = String.Empty;
            try
            {
                // If the first attempt throws, the statement is sent once more; an exception on
                // that second attempt propagates to the caller.
                iRetVal = SQLiteInterOp.SqliteExecute(dbHandle, strQuery, IntPtr.Zero, IntPtr.Zero, out strErrMsg);
            }
            catch (Exception /*objException*/)
            {
                iRetVal = SQLiteInterOp.SqliteExecute(dbHandle, strQuery, IntPtr.Zero, IntPtr.Zero, out strErrMsg);
            }

            // Any error text counts as failure: a ROLLBACK is sent to end an open transaction and
            // -10 is returned instead of the native code.
            if ((strErrMsg != null) && (strErrMsg.Length > 0))
            {
                strQuery = String.Empty;
                strQuery = "ROLLBACK; ";
                SQLiteInterOp.SqliteExecute(dbHandle, strQuery, IntPtr.Zero, IntPtr.Zero, out strErrMsg);
                iRetVal = -10;
            }
            else
            {
                // The count comes from sqlite3_changes on the same shared handle, so it reflects
                // this statement only if no other statement ran in between.
                iRetVal = GetRowsAffected();
            }

            dbHandle = IntPtr.Zero;

            return iRetVal;
        }

        /// <summary>
        /// Appends rows to dtObject. Columns are created from the header row only where the table
        /// has fewer columns than the result, and values are always assigned by position. Returns
        /// the native result code, or -2 when the result has neither rows nor columns.
        /// </summary>
        public int GetTable(ref String strQuery, ref DataTable dtObject)
        {        
            int iRetVal = -1;
            int nRows, nColumns;
            String strErrMsg = String.Empty;

            IntPtr pointerToArray = IntPtr.Zero;
            IntPtr dbHandle = IntPtr.Zero;

            DataRow dr = null;

            iRetVal = SQLiteConnection.GetDbConnection(String.Empty, ref dbHandle);

            try
            {
                iRetVal = SQLiteInterOp.SqliteGetTable(dbHandle, strQuery, ref pointerToArray, out nRows, out nColumns, out strErrMsg);
            }
            catch (Exception /*exObj*/)
            {
                // Any partial result from the failed call is released before the single retry.
                SQLiteInterOp.SqliteFreeTable(ref pointerToArray);
                pointerToArray = IntPtr.Zero;
                iRetVal = SQLiteInterOp.SqliteGetTable(dbHandle, strQuery, ref pointerToArray, out nRows, out nColumns, out strErrMsg);
            }
            if ((nRows <= 0) && (nColumns <= 0))
			{
				SQLiteInterOp.SqliteFreeTable(ref pointerToArray);
				return -2;
			}
            // The native array starts with a header row of column names, followed by the data
            // rows. With 2 data rows and 3 columns it holds (2+1)*3 = 9 pointers, and
            // objArray[i*nColumns+j] is row i, column j, where row 0 is the header.
            nRows++;

            IntPtr[] objArray = new IntPtr[nRows * nColumns];
            Marshal.Copy(pointerToArray, objArray, 0, nRows * nColumns);
            for (int i = 0; i < nRows; i++)
            {
                if (i > 0)
                {
                    dr = dtObject.NewRow();
                }

                for (int j = 0; j < nColumns; j++)
                {
                    if (i > 0)
                    {
                        dr[j] = Marshal.PtrToStringAnsi(objArray[i * nColumns + j]);
                        // A SQL NULL gives a null string, which the row stores as DBNull; it is
                        // replaced with an empty string so every cell is text.
                        if (dr[j] == System.DBNull.Value)
                        {
                            dr[j] = string.Empty;
                        }
                    }
                    else
                    {
                        // The header names are used only for positions the table lacks. For a
                        // table with 1 existing column and 8 result columns, columns 1 to 7 are
                        // added by name and column 0 keeps its own name.
                        if (dtObject.Columns.Count < nColumns)
                        {   // for new table and first row
                            if (j >= dtObject.Columns.Count)
                            {
                                dtObject.Columns.Add(Marshal.PtrToStringAnsi(objArray[j]), System.Type.GetType("System.String"));
                                dtObject.Columns[j].ExtendedProperties.Add("Dirty", "0");
                            }
                        }
                    }
                }

                if (i > 0)
                {
                    dtObject.Rows.Add(dr);
                }
            }

            try
            {
                if (dtObject.Constraints.Contains("PK_" + dtObject.TableName) == false)
                {    
                    // The first column becomes the primary key. If duplicate values make this
                    // fail, the exception is swallowed and the table is returned without a key.
                    dtObject.Constraints.Add("PK_" + dtObject.TableName, dtObject.Columns[0], true);
                }
            }
            catch (Exception /*exObj*/)
            {

            }

            SQLiteInterOp.SqliteFreeTable(ref pointerToArray);
            pointerToArray = IntPtr.Zero;

            dbHandle = IntPtr.Zero;

            return iRetVal;
        }

        public int GetRowsAffected()
        {
            int iRetVal = 0;
            IntPtr dbHandle = IntPtr.Zero;

            iRetVal = SQLiteConnection.GetDbConnection(String.Empty, ref dbHandle);
            iRetVal = SQLiteInterOp.SqliteChanges(dbHandle);

			// Counts of 32767 or more are reported as 1.
			if (iRetVal >= 32767) 
				iRetVal = 1;

			return iRetVal;
		}
	}
}
