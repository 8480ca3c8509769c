/*
 * Binds the sqlite3 C entry points exported by NativeDB.dll and wraps each in a method that
 * returns the native result code. The execute and get-table wrappers turn the native error-text
 * pointer into a managed string, which is null when there is no error, and then hand the pointer
 * back to sqlite3_free. Memory from SqliteGetTable stays native until it is passed to
 * SqliteFreeTable.
 */
using System;
using System.Runtime.InteropServices;

namespace Zentevik.Pronto.SQLiteClient
{

	/// <summary>
	/// Summary description for SQLiteInterOp.
	/// </summary>
	internal static class SQLiteInterOp
	{
		#region constant value declation
		/// <summary>
		/// All entry points are resolved from this library the first time each one is called.
		/// </summary>
		const string Sqlite_Dll = "NativeDB.dll";
        #endregion constant value declation
        
		#region DLLImport_Methods
        [DllImport(Sqlite_Dll, EntryPoint = "sqlite3_open")]
        extern static int sqlite3_open(String strFileName, out IntPtr dbHandle);

        [DllImport(Sqlite_Dll, EntryPoint = "sqlite3_close")]
        extern static int sqlite3_close(IntPtr dbHandle);

        [DllImport(Sqlite_Dll, EntryPoint = "sqlite3_exec")]
        extern static int sqlite3_exec(IntPtr dbHandle, string strSql, IntPtr pvCallback, IntPtr pvParam, out IntPtr pErrMsg);

        [DllImport(Sqlite_Dll, EntryPoint = "sqlite3_get_table")]
        extern static int sqlite3_get_table(IntPtr dbHandle, string strSql, ref IntPtr strArrResult, out int nRows, out int nColumns, out IntPtr pErrMsg);

        [DllImport(Sqlite_Dll, EntryPoint = "sqlite3_free_table")]
        extern static void sqlite3_free_table(IntPtr strArrResult);

        /// <summary>
        /// Error texts come from the library's own allocator and go back to it here.
        /// </summary>
        [DllImport(Sqlite_Dll, EntryPoint = "sqlite3_free")]
        extern static void sqlite3_free(IntPtr pErrMsg);

        [DllImport(Sqlite_Dll, EntryPoint = "sqlite3_changes")]
        extern static int sqlite3_changes(IntPtr dbHandle);

		#endregion DLLImport_Methods

		#region Class_Methods
		#region SQLiteOpen()
        internal static int SqliteOpen(String strFileName, out IntPtr dbHandle)
        {
            int iRetVal = sqlite3_open(strFileName, out dbHandle);

            return iRetVal;
        }
		#endregion SQLiteOpen()

		#region SQLiteClose()
        internal static int SqliteClose(IntPtr dbHandle)
        {
            int iRetVal = sqlite3_close(dbHandle);

            return iRetVal;
        }
		#endregion SQLiteClose()

		#region SQLiteExecute()
        internal static int SqliteExecute(IntPtr dbHandle, String strSql, IntPtr pvCallback, IntPtr pvParam, out string strErrMsg)
        {
            IntPtr pErrMsg;
            int iRetVal = sqlite3_exec(dbHandle, strSql, pvCallback, pvParam, out pErrMsg);
            // The text must be copied before sqlite3_free releases it; reversing these two lines
            // would read freed memory.
            strErrMsg = Marshal.PtrToStringAnsi(pErrMsg);
            sqlite3_free(pErrMsg);

            return iRetVal;
        }
		#endregion SQLiteExecute()

		#region SQLiteGetTable()
        internal static int SqliteGetTable(IntPtr dbHandle, String strSql, ref IntPtr strArrResult, out int nRows, out int nColumns, out string strErrMsg)
        {
            IntPtr pErrMsg;
            // On success strArrResult points to (nRows+1)*nColumns string pointers, with the
            // column names first.
            int iRetVal = sqlite3_get_table(dbHandle, strSql, ref strArrResult, out nRows, out nColumns, out pErrMsg);
            strErrMsg = Marshal.PtrToStringAnsi(pErrMsg);
            sqlite3_free(pErrMsg);

            return iRetVal;
        }
		#endregion SQLiteGetTable()

		#region SQLiteFreeTable()
        internal static void SqliteFreeTable(ref IntPtr strArrResult)
        {
            // Although the pointer is passed by ref it is not reset here; callers set it to
            // IntPtr.Zero themselves after freeing.
            sqlite3_free_table(strArrResult);
        }

		#endregion SQLiteFreeTable()

		#region SQLiteChanges()
        internal static int SqliteChanges(IntPtr dbHandle)
        {
            // Returns the number of rows changed by the most recent INSERT, UPDATE or DELETE on
            // this connection.
            int iRetVal = sqlite3_changes(dbHandle);
            return iRetVal;
        }
		#endregion SQLiteChanges()

		#endregion Class_Methods

	}
}
