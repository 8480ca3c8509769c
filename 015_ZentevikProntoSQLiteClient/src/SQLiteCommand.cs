using System;
using System.Data;
namespace Zentevik.Pronto.SQLiteClient
{
	/// <summary>
	/// Define SQLiteCommand that is used to build the SQLite data queries.  
	/// </summary>
	/// <remarks>
	/// You can query the database into DataTables or run commands that return no result.
	/// </remarks> 
	/// <example>
	/// The followings shows how to read from a SQLite database into a DataTable
	/// <code>     
	///		SQLiteCommand command = new SQLiteCommand(ref sqlString);
	///		DataTable dtBuffer = new DataTable();
	///	
	///		command.ExecuteReader( ref dtBuffer );
	///		
	///		if (dtBuffer != null)
	/// 	{
	///		  DataRow[] drBuffer = dtBuffer.Select("");
	///		  foreach( DataRow dr in drBuffer)
	///		  {
	///			nextObjectID = System.Convert.ToInt64(dr[0]);
	///		  }
	///		}
	/// </code>
	/// </example>
	/// <example>
	/// The following lines create SQLite commands
	/// <code> 
	/// string sql;
	/// SQLiteCommand command;
	/// sql = "insert into table1 (one, two) values ('test', '123')";
	/// command = new SQLiteCommand(ref sql);
	/// int ret = command.ExecuteNonQuery();
	/// </code>
	/// </example>
	public sealed class SQLiteCommand 
	{   
		/// <summary>
		/// Initializes a new instance of the SQLiteCommand class.
		/// </summary>
		public SQLiteCommand()
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the SQLiteCommand class with the text of the query.
		/// </summary>
		/// <param name="commandText">String to be executed as a SQL command statement</param>
		public SQLiteCommand(ref string commandText) 
		{
			// Only the reference is stored. Reassigning the caller's variable afterwards does not
			// change CommandText.
			strCommandTxt = commandText;
		}

		/// <summary>
		/// Gets or sets the statement to be executed.
		/// </summary>
		/// <returns>Returns the command as a String</returns>
		/// <value>The SQL statement to execute</value>
		public string CommandText
		{
			get { return strCommandTxt; }
			set { strCommandTxt = value;}
		} 
		
		/// <summary>
		/// Send SQL command text to the database engine.
		/// </summary>
		/// <returns>Returns the total number of effected row</returns>
		/// <remarks>This function is used for SQL commands that return no result such as
		/// INSERT, DELETE, UPDATE or BEGIN TRANSACTION, COMMIT TRANSACTION. For INSERT and
		/// UPDATE returns the number of inserted or updated rows, but for UPDATE SQLite 
		/// does not count the rows if column data are not changed.
		/// </remarks>
		public int ExecuteNonQuery() 
		{	
			int iRetVal = 0;
			// Each call creates a new implementation object and replaces the one held in the
			// field.
			oSqliteImplement = new SQLiteImplementation();
			// The command text is passed as it stands, whether null or empty, with no checks here.
			iRetVal = oSqliteImplement.ExecuteCommand( strCommandTxt );
			return iRetVal;
		}
		
		/// <summary>
		/// Runs the command text as a query and fills the given DataTable with the result.
		/// </summary>
		/// <param name="dtObject">DataTable to be filled with the retrieved rows</param>
		/// <returns>the number of rows retrieved</returns>
		public int ExecuteReader( ref DataTable dtObject )
		{
			int iRetVal = 0;
			oSqliteImplement = new SQLiteImplementation( );
			// strCommandTxt is passed by ref, so whatever GetTable assigns to it becomes the new
			// CommandText.
			iRetVal = oSqliteImplement.GetTable(ref strCommandTxt, ref dtObject);
			return iRetVal;
		}
		
		/// <summary>
		/// Check if the connected database version is same as client software version, now set to ZERO
		/// </summary>
		/// <returns>Always zero</returns>
		public int CheckDatabase()
		{
			// No check is made, so the result is always 0.
			int iErrorCode = 0;

			return iErrorCode;
		}

		#region Member Variable

		/// <summary>
		/// SQL command string. 
		/// </summary>
		private string strCommandTxt;

		/// <summary>
		/// SQLite implementation class 
		/// </summary>
		private SQLiteImplementation oSqliteImplement;

		#endregion 
	}
}
