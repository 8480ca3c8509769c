/*
 * Runs the SQLite client against a small temporary database, covering plain statements, reads into
 * DataTables, metadata-driven fills of a DataSet, an attached database, and writing rows back.
 * MakeDatabase is called first in every test and creates the database only once, because the
 * client keeps one connection for the process. Later SQLiteCommand and SQLiteAdapter objects are
 * never handed a connection; they work on that same one. The Schema string holds both the metadata
 * tables that tell the adapter what to load and the data the asserts count on, so changing a row
 * there means re-checking the counts in the tests below.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using Xunit;
using Zentevik.Pronto.SQLiteClient;

namespace SQLiteClient.Tests
{
    // The client keeps one connection and one metadata set per process, so every test here works
    // on the one small database that the first test to run makes.
    public class SQLiteClientTests
    {
        /// <summary>
        /// Gate guards made, so that only the first caller creates and fills the file and the rest
        /// return early.
        /// </summary>
        static readonly object Gate = new object();
        static bool made;

        /// <summary>
        /// Member row 6 is the only one with bucket entries, and it is the row the V_M_SetOfCodes
        /// fill uses to add BrandName and TypeName. Code 3's NULL IrCode is what the
        /// NULL-reads-as-empty check reads. Sets 3 and 4 each have two code links, which the
        /// fill-by-key and cascade tests count on.
        /// </summary>
        const string Schema =
            "CREATE TABLE PSys_Attributes (ObjName TEXT PRIMARY KEY, ObjValue TEXT); " +
            "CREATE TABLE PSys_MetaDataObjects (ObjId INTEGER PRIMARY KEY, ObjName TEXT, ObjType TEXT, LoadObj TEXT, LoadOrder INTEGER); " +
            "CREATE TABLE PSys_MetaDataMembers (RowId INTEGER PRIMARY KEY, ObjId INTEGER, ObjColumn TEXT, LoadColumn TEXT, " +
            "ObjBucket1 TEXT DEFAULT '', ObjBucket2 TEXT DEFAULT '', BuckTblIndex1 TEXT DEFAULT '', BuckTblIndex2 TEXT DEFAULT ''); " +
            "CREATE TABLE M_Brands (BrandId INTEGER PRIMARY KEY, BrandName TEXT); " +
            "CREATE TABLE M_DeviceTypes (TypeId INTEGER PRIMARY KEY, TypeName TEXT); " +
            "CREATE TABLE M_SetOfCodes (SetOfCodesId INTEGER PRIMARY KEY, BrandId INTEGER, TypeId INTEGER, ModelName TEXT); " +
            "CREATE TABLE M_CodeLink (CodeLinkId INTEGER PRIMARY KEY, SetOfCodesId INTEGER, CodeId INTEGER, FunctionName TEXT); " +
            "CREATE TABLE M_Codes (CodeId INTEGER PRIMARY KEY, IrCode TEXT); " +
            "INSERT INTO PSys_Attributes VALUES ('DB_Version', '2.1'); " +
            "INSERT INTO PSys_MetaDataObjects VALUES (1, 'M_Brands', 'Table', '1', 1), (2, 'M_DeviceTypes', 'Table', '1', 2), " +
            "(3, 'M_SetOfCodes', 'Table', '1', 3), (4, 'M_CodeLink', 'Table', '1', 4), (5, 'M_Codes', 'Table', '1', 5); " +
            "INSERT INTO PSys_MetaDataMembers (RowId, ObjId, ObjColumn, LoadColumn) VALUES (1, 1, 'BrandId', '1'), (2, 1, 'BrandName', '1'), " +
            "(3, 2, 'TypeId', '1'), (4, 2, 'TypeName', '1'), (5, 3, 'SetOfCodesId', '1'), (7, 3, 'TypeId', '1'), (8, 3, 'ModelName', '1'), " +
            "(9, 4, 'CodeLinkId', '1'), (10, 4, 'SetOfCodesId', '1'), (11, 4, 'CodeId', '1'), (12, 4, 'FunctionName', '1'), " +
            "(13, 5, 'CodeId', '1'), (14, 5, 'IrCode', '1'); " +
            "INSERT INTO PSys_MetaDataMembers VALUES (6, 3, 'BrandId', '1', 'BrandId', 'TypeId', '1', '2'); " +
            "INSERT INTO M_Brands VALUES (1, 'Sony'), (2, 'Marantz'), (3, 'Denon'); " +
            "INSERT INTO M_DeviceTypes VALUES (1, 'TV'), (2, 'DVD Player'); " +
            "INSERT INTO M_SetOfCodes VALUES (1, 1, 1, 'KV-28'), (2, 2, 2, 'DVP-3000'), (3, 2, 1, 'Old Set'), (4, 1, 2, 'Spare Set'); " +
            "INSERT INTO M_CodeLink VALUES (1, 1, 1, 'Power'), (2, 3, 2, 'Power'), (3, 3, 3, 'Mute'), (4, 4, 4, 'Power'), (5, 4, 5, 'Mute'); " +
            "INSERT INTO M_Codes VALUES (1, '0000 0067'), (2, '0000 0073'), (3, NULL), (4, '0000 0001'), (5, '0000 0002'); ";

        static void MakeDatabase()
        {
            lock (Gate)
            {
                if (made) return;
                // A new GUID in the file name keeps each run from opening a database left over
                // from an earlier run.
                string file = Path.Combine(Path.GetTempPath(), "sqliteclient-" + Guid.NewGuid().ToString("N") + ".db");
                IntPtr handle = IntPtr.Zero;
                // A result of 0 with a non-zero handle means the connection is open; the commands
                // that follow use it without being given the handle.
                Assert.Equal(0, SQLiteConnection.GetDbConnection(file, ref handle));
                Assert.NotEqual(IntPtr.Zero, handle);
                string sql = Schema;
                // The whole schema, DDL and inserts together, goes through one non-query call.
                Assert.True(new SQLiteCommand(ref sql).ExecuteNonQuery() >= 0);
                made = true;
            }
        }

        static DataTable Query(string sql)
        {
            DataTable table = new DataTable("Result");
            // The reader fills the table passed by ref; its return value is ignored here, so
            // callers check rows and not status.
            new SQLiteCommand(ref sql).ExecuteReader(ref table);
            return table;
        }

        [Fact]
        public void OpensAFileRunsSqlAndReadsAQueryIntoATable()
        {
            MakeDatabase();
            string sql = "UPDATE M_Brands SET BrandName = BrandName WHERE BrandId IN (1, 2)";
            // The self-assignment changes nothing, but the two rows that match are still counted,
            // so the call returns 2.
            Assert.Equal(2, new SQLiteCommand(ref sql).ExecuteNonQuery());

            DataTable codes = Query("SELECT CodeId, IrCode FROM M_Codes WHERE CodeId <= 3 ORDER BY CodeId");
            Assert.Equal(3, codes.Rows.Count);
            Assert.Equal("0000 0067", codes.Rows[0]["IrCode"]);
            Assert.Equal(string.Empty, codes.Rows[2]["IrCode"]);            // NULL reads as empty text
            // Find with the text "2" works because the reader makes the first column the table's
            // primary key.
            Assert.NotNull(codes.Rows.Find("2"));                           // first column is the key
            // Columns read from the database are marked Dirty "0", so they are not sent back by
            // UpdateRows until someone marks them.
            Assert.Equal("0", codes.Columns[1].ExtendedProperties["Dirty"]);

            string bad = "INSERT INTO NoSuchTable VALUES (1)";
            // A statement that fails returns -10 and not an exception.
            Assert.Equal(-10, new SQLiteCommand(ref bad).ExecuteNonQuery());

            // an empty result leaves the table without columns; the adapter then asks the metadata
            DataTable empty = new DataTable();
            string none = "SELECT * FROM M_Codes WHERE 1 = 0";
            // An empty result returns -2 and leaves the table with no columns.
            Assert.Equal(-2, new SQLiteCommand(ref none).ExecuteReader(ref empty));
        }

        [Fact]
        public void AStatementThatFailsInABatchLeavesNothingOfTheBatch()
        {
            MakeDatabase();
            // The second insert clashes with brand 1's primary key, so the call returns -10 and
            // the Pioneer row from the same transaction must not be left behind.
            string batch = "BEGIN TRANSACTION; INSERT INTO M_Brands VALUES (10, 'Pioneer'); INSERT INTO M_Brands VALUES (1, 'Sony'); COMMIT; ";
            Assert.Equal(-10, new SQLiteCommand(ref batch).ExecuteNonQuery());
            Assert.Empty(Query("SELECT * FROM M_Brands WHERE BrandId = 10").Rows);
        }

        [Fact]
        public void FillsADataSetByTableNamesThroughTheMetaData()
        {
            MakeDatabase();
            DataSet data = new DataSet();
            data.Tables.Add("M_Brands");
            data.Tables.Add("V_M_SetOfCodes");
            data.Tables.Add("M_CodeLink");
            data.Tables.Add("Unknown");
            // An unknown table name does not make the fill fail; that table is just left without
            // columns.
            Assert.Equal(0, new SQLiteAdapter().Fill(ref data));

            Assert.Equal(3, data.Tables["M_Brands"].Rows.Count);
            DataTable components = data.Tables["V_M_SetOfCodes"];
            // A view table gets the set's own columns first, then the looked-up names.
            Assert.Equal(new[] { "SetOfCodesId", "BrandId", "TypeId", "ModelName", "BrandName", "TypeName" },
                new[] { components.Columns[0].ColumnName, components.Columns[1].ColumnName, components.Columns[2].ColumnName,
                        components.Columns[3].ColumnName, components.Columns[4].ColumnName, components.Columns[5].ColumnName });
            // Set 3 has BrandId 2 and TypeId 1, which resolve to Marantz and TV.
            DataRow oldSet = components.Rows.Find("3");
            Assert.Equal("Marantz", oldSet["BrandName"]);
            Assert.Equal("TV", oldSet["TypeName"]);
            // Large tables are given only their schema and are filled by key later.
            Assert.Equal(0, data.Tables["M_CodeLink"].Rows.Count);
            Assert.Equal(4, data.Tables["M_CodeLink"].Columns.Count);
            Assert.Empty(data.Tables["Unknown"].Columns);

            DataTable links = data.Tables["M_CodeLink"];
            // Filling by a WHERE clause loads only the matching links: set 3 owns links 2 and 3,
            // so there are two rows.
            Assert.Equal(0, new SQLiteAdapter().Fill("SetOfCodesId = 3", ref links));
            Assert.Equal(2, links.Rows.Count);

            StringBuilder select = new StringBuilder();
            // F_Codes has no row in the metadata tables made above, and preparing its select
            // returns -1.
            Assert.Equal(-1, SQLiteMetaData.GetMetaDataObject().PrepareSelectSqlQuery(SQLiteDbConstants.DatabaseView.F_Codes, ref select));
            DataTable codes = new DataTable("M_Codes");
            Assert.Equal(1, SQLiteMetaData.GetMetaDataObject().GetTableSchema(SQLiteDbConstants.DatabaseView.M_Codes, ref codes));
            // Asking again for the schema of a table that already has its columns returns -2
            // instead of adding them twice.
            Assert.Equal(-2, SQLiteMetaData.GetMetaDataObject().GetTableSchema(SQLiteDbConstants.DatabaseView.M_Codes, ref codes));
        }

        [Fact]
        public void FillsATableOfAnAttachedDatabaseByItsPrefixedName()
        {
            MakeDatabase();
            string other = Path.Combine(Path.GetTempPath(), "sqliteclient-" + Guid.NewGuid().ToString("N") + ".db");
            // Attaches a second file under the alias BK_DB on the shared connection and gives it
            // its own M_CodeLink table holding two rows.
            string sql = "ATTACH DATABASE '" + other + "' AS BK_DB; " +
                "CREATE TABLE BK_DB.M_CodeLink (CodeLinkId INTEGER PRIMARY KEY, SetOfCodesId INTEGER, CodeId INTEGER, FunctionName TEXT); " +
                "INSERT INTO BK_DB.M_CodeLink VALUES (1, 1, 1, 'PROGRAM_UP'), (2, 1, 2, 'Power'); ";
            Assert.True(new SQLiteCommand(ref sql).ExecuteNonQuery() >= 0);
            try
            {
                // only the table name is mapped to the attached database, not the clause's text
                DataTable links = new DataTable("BK_DB.M_CodeLink");
                Assert.Equal(0, new SQLiteAdapter().Fill("FunctionName = 'PROGRAM_UP'", ref links));
                Assert.Equal("BK_DB.M_CodeLink", links.TableName);
                Assert.Single(links.Rows);
                // Values come back as text, so the key is compared as "1" and not as a number.
                Assert.Equal("1", links.Rows[0]["CodeLinkId"]);
            }
            finally
            {
                // Detaching in finally means a failed assert still leaves the shared connection
                // without the BK_DB alias for later tests.
                string detach = "DETACH DATABASE BK_DB; ";
                new SQLiteCommand(ref detach).ExecuteNonQuery();
            }
        }

        [Fact]
        public void WritesChangedRowsBackFromTheDirtyFlags()
        {
            MakeDatabase();
            SQLiteAdapter adapter = new SQLiteAdapter();

            // insert: "NULL" goes out unquoted so SQLite gives the id
            DataTable types = new DataTable("M_DeviceTypes");
            SQLiteMetaData.GetMetaDataObject().GetTableSchema(SQLiteDbConstants.DatabaseView.M_DeviceTypes, ref types);
            // With the key removed, the two rows that both hold "NULL" in the key column can be
            // added without a clash.
            types.PrimaryKey = null;
            types.Rows.Add("NULL", "Amplifier");
            types.Rows.Add("NULL", "Projector");
            // InsertRows returns 1 for the whole table, not one per row; the real check is that
            // the count grows from 2 to 4.
            Assert.Equal(1, adapter.InsertRows(ref types));
            Assert.Equal(4, Query("SELECT * FROM M_DeviceTypes").Rows.Count);

            // update: Dirty "1" columns are set, Dirty "0" columns with a value form the WHERE
            DataTable brands = new DataTable("M_Brands");
            adapter.Fill("BrandId = 3", ref brands);
            brands.Rows[0]["BrandName"] = "Denon Electronics";
            // Only columns marked Dirty "1" go into the SET part; BrandId stays "0" and, holding a
            // value, becomes the WHERE.
            brands.Columns["BrandName"].ExtendedProperties["Dirty"] = "1";
            Assert.Equal(1, adapter.UpdateRows(ref brands));
            Assert.Equal("Denon Electronics", Query("SELECT BrandName FROM M_Brands WHERE BrandId = 3").Rows[0][0]);
            brands.Columns["BrandName"].ExtendedProperties["Dirty"] = "0";
            // With no column marked, there is no statement to send and the result is 0.
            Assert.Equal(0, adapter.UpdateRows(ref brands));                // nothing marked: nothing sent

            // delete: every non-empty column not marked -1 must match
            DataTable gone = new DataTable("M_DeviceTypes");
            adapter.Fill("TypeName = 'Projector'", ref gone);
            // The row filled by name carries the id SQLite gave it on insert, and every one of its
            // columns must match for the delete.
            Assert.Equal(1, adapter.DeleteRows(ref gone));
            Assert.Empty(Query("SELECT * FROM M_DeviceTypes WHERE TypeName = 'Projector'").Rows);

            // cascade: the codes of the component's links, then the links, then the component
            DataTable set = new DataTable("M_SetOfCodes");
            adapter.Fill("SetOfCodesId = 4", ref set);
            // FK_Col_Name tells the cascade which column leads to the next table: set 4 leads to
            // links 4 and 5 by SetOfCodesId, and they lead to codes 4 and 5 by CodeId.
            set.ExtendedProperties["FK_Col_Name"] = "SetOfCodesId";
            DataTable link = new DataTable("M_CodeLink");
            link.ExtendedProperties["FK_Col_Name"] = "CodeId";
            DataTable code = new DataTable("M_Codes");
            DataTable[] chain = { set, link, code };
            Assert.True(adapter.DeleteRowsCascade(ref chain) >= 0);
            Assert.Empty(Query("SELECT * FROM M_SetOfCodes WHERE SetOfCodesId = 4").Rows);
            Assert.Empty(Query("SELECT * FROM M_CodeLink WHERE SetOfCodesId = 4").Rows);
            Assert.Empty(Query("SELECT * FROM M_Codes WHERE CodeId > 3").Rows);
            // Of the five links, only the two of set 4 are gone.
            Assert.Equal(3, Query("SELECT * FROM M_CodeLink").Rows.Count);
        }
    }
}
