/*
 * The tests share the one DataService fixture: one running data service and one database file made
 * once, so rows written by a test stay for the next. Each test therefore works on its own model
 * names. It then checks the server's return codes and reads the file directly through sqlite3 to
 * see what was stored.
 */
using System;
using System.Data;
using System.Threading;
using Xunit;
using Zentevik.Pronto.DatabaseServer;

namespace Database.Tests
{
    /// <summary>
    /// xUnit builds the DataService once for this collection and hands it to the constructor; tests
    /// in one collection run one after another.
    /// </summary>
    [Collection("data service")]
    public class EditTests
    {
        readonly EditorDbServer server;

        public EditTests(DataService service)
        {
            server = service.Server;
        }

        /// <summary>
        /// sqlite3 prints one line per row with columns joined by "|"; Trim drops the closing
        /// newline, so one row compares as "A|B" and several as "A|B\nC|D".
        /// </summary>
        static string Sql(string query)
        {
            return DataService.Sql(DataService.DatabaseFile, query);
        }

        // A new component as the editor sends it: brand and type by name in the id columns.
        DataTable NewComponent(string brand, string type, string model)
        {
            DataTable component;
            server.GetTableSchema(DatabaseConstants.DatabaseView.M_SetOfCodes, out component);
            // Clone gives an empty table with the schema's columns and constraints, to which the
            // one new row is added.
            component = component.Clone();
            DataRow row = component.NewRow();
            // Every column is filled with an empty string first, so no column stays DBNull; the
            // named columns then get the real values.
            foreach (DataColumn column in component.Columns) row[column] = string.Empty;
            row["BrandId"] = brand;
            row["TypeId"] = type;
            row["ModelName"] = model;
            row["IsModel"] = "1";
            row["IsDelete"] = "0";
            row["ControlType"] = "IR";
            component.Rows.Add(row);
            // The table goes by ref; callers read SetOfCodesId and ModelName from the table that
            // comes back.
            Assert.True(server.CreateNewComponent(DatabaseConstants.DatabaseType.MyDatabase, ref component) > 0);
            return component;
        }

        /// <summary>
        /// Finds the component among all components in MyDatabase by primary key and returns it
        /// alone in a one-row table of the same schema.
        /// </summary>
        DataTable Component(string setOfCodesId)
        {
            byte[] buffer;
            Assert.Equal(1, server.GetAllComponents(DatabaseConstants.DatabaseType.MyDatabase, DatabaseConstants.ApplicationControlType.EditorCustomWide, out buffer));
            DataTable components = DataService.Table(buffer);
            DataTable one = components.Clone();
            one.ImportRow(components.Rows.Find(setOfCodesId));
            return one;
        }

        [Fact]
        public void CreatesDuplicatesAndEditsAComponentWithItsFunctionsAndCodes()
        {
            DataTable created = NewComponent("Marantz", "Projector", "PJ-1");
            string id = created.Rows[0]["SetOfCodesId"].ToString();
            Assert.Equal("Marantz|Projector|PJ-1|0", Sql(
                "SELECT BrandName, TypeName, ModelName, IsDelete FROM M_SetOfCodes S, M_Brands B, M_DeviceTypes T " +
                "WHERE S.BrandId = B.BrandId AND S.TypeId = T.TypeId AND SetOfCodesId = " + id));

            DataTable functions;
            server.GetTableSchema(DatabaseConstants.DatabaseView.V_FunctionGrid, out functions);
            functions = functions.Clone();
            // The cloned view carries the view's primary key; clearing it lets the two new rows be
            // added even if their key columns hold the same values.
            functions.PrimaryKey = null;
            foreach (string name in new[] { "Power", "Input" })
            {
                DataRow row = functions.NewRow();
                foreach (DataColumn column in functions.Columns) row[column] = string.Empty;
                row["SetOfCodesId"] = id;
                row["UniversalNameId"] = "1";
                row["FunctionName"] = name;
                row["Duration"] = "0";
                row["RepeatFlag"] = "0";
                row["Source"] = "User";
                // The last group is the name's length in four hex digits: "Power" and "Input" both
                // have 5 letters, so both codes end in "0005", as the assertion below expects.
                row["IrCode"] = "0000 0067 0000 0001 " + name.Length.ToString("X4");
                row["IsRCSCode"] = "0";
                row["SerialCodeType"] = "0";
                functions.Rows.Add(row);
            }
            Assert.True(server.CreateFunctionsFromViewInComponent(DatabaseConstants.DatabaseType.MyDatabase, ref functions) > 0);
            Assert.Equal("Input|0000 0067 0000 0001 0005\nPower|0000 0067 0000 0001 0005", Sql(
                "SELECT FunctionName, IrCode FROM M_CodeLink L, M_Codes C WHERE L.CodeId = C.CodeId AND SetOfCodesId = " + id + " ORDER BY FunctionName"));

            // edit a function's name and code through the function view
            DataTable changed;
            server.GetTableSchema(DatabaseConstants.DatabaseView.V_FunctionGrid, out changed);
            changed = changed.Clone();
            // Only the Power row is sent, renamed to "Power Toggle" with a code ending "0009"; the
            // Input row must come out unchanged.
            changed.ImportRow(functions.Select("FunctionName = 'Power'")[0]);
            changed.Rows[0]["FunctionName"] = "Power Toggle";
            changed.Rows[0]["IrCode"] = "0000 0067 0000 0001 0009";
            Assert.Equal(1, server.UpdateFunctionsFromViewInComponent(DatabaseConstants.DatabaseType.MyDatabase, ref changed));
            Assert.Equal("Input|0000 0067 0000 0001 0005\nPower Toggle|0000 0067 0000 0001 0009", Sql(
                "SELECT FunctionName, IrCode FROM M_CodeLink L, M_Codes C WHERE L.CodeId = C.CodeId AND SetOfCodesId = " + id + " ORDER BY FunctionName"));

            string copy, copyName;
            // The copy gets a new id and a name that starts with "PJ-1" but differs from it; the
            // count of 2 shows that both function links were copied.
            Assert.True(server.DuplicateComponent(DatabaseConstants.DatabaseType.MyDatabase, id, out copy, out copyName) > 0);
            Assert.StartsWith("PJ-1", copyName);
            Assert.NotEqual("PJ-1", copyName);
            Assert.Equal("2", Sql("SELECT COUNT(*) FROM M_CodeLink WHERE SetOfCodesId = " + copy));

            DataTable edited = Component(copy);
            // As in NewComponent, brand and type go in by name; the check below shows the copy now
            // belongs to brand Sony.
            edited.Rows[0]["BrandId"] = "Sony";
            edited.Rows[0]["TypeId"] = "Projector";
            edited.Rows[0]["ModelName"] = "PJ-2";
            Assert.Equal(1, server.UpdateComponentProperties(DatabaseConstants.DatabaseType.MyDatabase, ref edited));
            Assert.Equal("Sony|PJ-2", Sql("SELECT BrandName, ModelName FROM M_SetOfCodes S, M_Brands B WHERE S.BrandId = B.BrandId AND SetOfCodesId = " + copy));
        }

        [Fact]
        public void ANewComponentWithANameThatExistsGetsAStampedName()
        {
            NewComponent("Denon", "Tuner", "TU-5");
            // The second create with the same brand, type and model is not refused: it returns a
            // name of "TU-5 " followed by more text, and both rows are stored.
            DataTable again = NewComponent("Denon", "Tuner", "TU-5");
            string model = again.Rows[0]["ModelName"].ToString();
            Assert.StartsWith("TU-5 ", model);
            Assert.Equal("2", Sql("SELECT COUNT(*) FROM M_SetOfCodes WHERE ModelName LIKE 'TU-5%'"));
        }

        [Fact]
        public void ComponentsThatClientsAddAtTheSameTimeAreAddedOneAfterTheOther()
        {
            // each client adds the same model of a device type that is not there yet
            DataTable schema;
            server.GetTableSchema(DatabaseConstants.DatabaseView.M_SetOfCodes, out schema);
            short[] results = new short[8];
            Thread[] clients = new Thread[results.Length];
            // The barrier holds all eight threads until each has built its row, so the eight
            // CreateNewComponent calls reach the server together.
            Barrier start = new Barrier(clients.Length);
            for (int i = 0; i < clients.Length; i++)
            {
                int client = i;
                clients[i] = new Thread(() =>
                {
                    // Each thread clones the shared schema into its own table and writes only its
                    // own slot of results.
                    DataTable component = schema.Clone();
                    DataRow row = component.NewRow();
                    foreach (DataColumn column in component.Columns) row[column] = string.Empty;
                    row["BrandId"] = "Denon";
                    row["TypeId"] = "Amplifier";
                    row["ModelName"] = "AV-9";
                    row["IsModel"] = "1";
                    row["IsDelete"] = "0";
                    row["ControlType"] = "IR";
                    component.Rows.Add(row);
                    start.SignalAndWait();
                    results[client] = server.CreateNewComponent(DatabaseConstants.DatabaseType.MyDatabase, ref component);
                });
                clients[i].Start();
            }
            // Each client gets 60 seconds to answer before the test fails.
            foreach (Thread client in clients) Assert.True(client.Join(60000), "a client did not get an answer");
            Assert.All(results, result => Assert.True(result > 0));
            // Amplifier is not yet a device type, yet the eight concurrent creates leave one type
            // row and eight components, "AV-9" plus stamped names that still match "AV-%".
            Assert.Equal("1", Sql("SELECT COUNT(*) FROM M_DeviceTypes WHERE TypeName = 'Amplifier'"));
            Assert.Equal("8", Sql("SELECT COUNT(*) FROM M_SetOfCodes WHERE ModelName LIKE 'AV-%'"));
        }

        [Fact]
        public void MovesToTrashRestoresAndPurges()
        {
            string keep = NewComponent("Sony", "TV", "Trash A").Rows[0]["SetOfCodesId"].ToString();
            string purge = NewComponent("Sony", "TV", "Trash B").Rows[0]["SetOfCodesId"].ToString();
            foreach (string id in new[] { keep, purge })
            {
                DataTable component = Component(id);
                component.Rows[0]["BrandId"] = "Sony";
                component.Rows[0]["TypeId"] = "TV";
                // Setting IsDelete to "1" through UpdateComponentProperties moves the component to
                // the trash, where GetAllComponentsInTrash finds it.
                component.Rows[0]["IsDelete"] = "1";
                Assert.Equal(1, server.UpdateComponentProperties(DatabaseConstants.DatabaseType.MyDatabase, ref component));
            }
            byte[] buffer;
            Assert.Equal(1, server.GetAllComponentsInTrash(DatabaseConstants.DatabaseType.MyDatabase, DatabaseConstants.ApplicationControlType.ALL, out buffer));
            DataTable trash = DataService.Table(buffer);
            Assert.NotNull(trash.Rows.Find(keep));

            DataTable one = trash.Clone();
            one.ImportRow(trash.Rows.Find(keep));
            // Restore puts the component back, with IsDelete "0"; purge deletes the row from
            // M_SetOfCodes.
            Assert.True(server.RestoreDeletedComponent(DatabaseConstants.DatabaseType.MyDatabase, ref one) > 0);
            Assert.Equal("0", Sql("SELECT IsDelete FROM M_SetOfCodes WHERE SetOfCodesId = " + keep));

            one = trash.Clone();
            one.ImportRow(trash.Rows.Find(purge));
            Assert.True(server.PurgeDeletedComponent(DatabaseConstants.DatabaseType.MyDatabase, ref one) > 0);
            Assert.Equal("0", Sql("SELECT COUNT(*) FROM M_SetOfCodes WHERE SetOfCodesId = " + purge));
        }

        [Fact]
        public void CopiesAFactoryComponentIntoMyDatabase()
        {
            string id;
            // The expected brand, type, model and Play code below come from the rows of the
            // database built from the shipped schema.
            Assert.Equal(1, server.AddComponentToMyDatabaseFromFactoryDatabase("2", out id));
            Assert.Equal("Marantz|DVD Player|DVP-3000", Sql(
                "SELECT BrandName, TypeName, ModelName FROM M_SetOfCodes S, M_Brands B, M_DeviceTypes T " +
                "WHERE S.BrandId = B.BrandId AND S.TypeId = T.TypeId AND SetOfCodesId = " + id));
            Assert.Equal("Play|0000 0073 0000 0012 0020 0020 0040 0020 0020 0020 0020 0020 0020 0020 0020 0020 0020 0020 0020 0040 0020 0020 0040 0040 0040 0020 0020 0020 0020 0020 0020 0020 0020 0020 0020 0CC8",
                Sql("SELECT FunctionName, IrCode FROM M_CodeLink L, M_Codes C WHERE L.CodeId = C.CodeId AND SetOfCodesId = " + id + " AND FunctionName = 'Play'"));
        }
    }
}
