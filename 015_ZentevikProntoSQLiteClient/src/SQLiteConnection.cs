using System;

namespace Zentevik.Pronto.SQLiteClient
{
	/// <summary>
	/// Summary description for SQLiteConnection.
	/// </summary>
	public class SQLiteConnection
	{
        private SQLiteConnection() { }

        private SQLiteConnection(String strConnectionString)
        {
            strDbFileNamePath = strConnectionString;
        }
        
        /// <summary>
        /// Returns the one shared handle. The connection string is used only on the first call,
        /// when no handle is open yet; later calls may pass an empty string and get the existing
        /// handle. An empty first string returns -10 without opening anything.
        /// </summary>
        public static int GetDbConnection(String strConnectionString, ref IntPtr dbHandle)
        {
            int iRetVal = 0;

            if (oSQLiteConnection == null)
            {
                if (strConnectionString.Trim() == string.Empty)
                {
                    return -10;
                }

                oSQLiteConnection = new SQLiteConnection(strConnectionString);
                iRetVal = SQLiteInterOp.SqliteOpen(strConnectionString, out dbSQLiteHandle);
            }
            dbHandle = dbSQLiteHandle;        
        
            return iRetVal;        
        }

        public static int DisposeConnection()
        {
            int iRetVal = 0;

            // The handle field is kept after closing, so the next GetDbConnection call opens a new
            // one only because the instance is cleared here.
            iRetVal = SQLiteInterOp.SqliteClose(dbSQLiteHandle);
            oSQLiteConnection = null;

            return iRetVal;
        }

        private static SQLiteConnection oSQLiteConnection = null;
        private static IntPtr dbSQLiteHandle = IntPtr.Zero;
        private String strDbFileNamePath = String.Empty;
    }
}
