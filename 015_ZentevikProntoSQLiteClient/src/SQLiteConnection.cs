/*
 * Keeps one process-wide native database handle in static fields. GetDbConnection opens the handle
 * on the first call that passes a non-blank path, and afterwards returns the same handle whatever
 * string is passed. DisposeConnection closes the handle. Callers in this assembly pass
 * String.Empty, so a call with the real path has to come first.
 */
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
        
        public static int GetDbConnection(String strConnectionString, ref IntPtr dbHandle)
        {
            int iRetVal = 0;

            // The path is used only while no instance exists; once the database is open, later
            // calls ignore the string and return the cached handle with 0.
            if (oSQLiteConnection == null)
            {
                if (strConnectionString.Trim() == string.Empty)
                {
                    dbHandle = dbSQLiteHandle;
                    // With nothing open and a blank path, nothing is opened and the caller gets
                    // whatever the handle field holds; a null path throws at Trim.
                    return -10;
                }

                oSQLiteConnection = new SQLiteConnection(strConnectionString);
                iRetVal = SQLiteInterOp.SqliteOpen(strConnectionString, out dbSQLiteHandle);
                if (iRetVal != 0)
                {
                    // After an open failure the instance is dropped so the next call tries again,
                    // but the handle sqlite3_open wrote is still copied out with the nonzero code.
                    oSQLiteConnection = null;
                }
            }
            dbHandle = dbSQLiteHandle;        
        
            return iRetVal;        
        }

        public static int DisposeConnection()
        {
            int iRetVal = 0;

            // The handle field is cleared once closed, and the next GetDbConnection call opens a new
            // one because the instance is cleared here.
            if (dbSQLiteHandle != IntPtr.Zero)
            {
                iRetVal = SQLiteInterOp.SqliteClose(dbSQLiteHandle);
                if (iRetVal == 0)
                {
                    // If the close fails the handle is kept, so a later DisposeConnection can
                    // retry; the instance is still cleared below.
                    dbSQLiteHandle = IntPtr.Zero;
                }
            }
            oSQLiteConnection = null;

            return iRetVal;
        }

        private static SQLiteConnection oSQLiteConnection = null;
        private static IntPtr dbSQLiteHandle = IntPtr.Zero;
        private String strDbFileNamePath = String.Empty;
    }
}
