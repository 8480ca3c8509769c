/*
 * Tests service jobs that involve a second database file: opening another database and copying
 * from it, refusing a file of the wrong kind, copying a name with a quote, backup and restore,
 * project files, and the purge done when the service stops. NewFile gives each test its own
 * temporary folder, and MakeDatabase builds the file from the same schema script as the service's
 * own database. Tests that change the service's data file directly stop and restart the service so
 * it reads the file again. They restore the state in finally blocks, because the service and
 * database are shared by the whole collection.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using Xunit;
using Zentevik.Pronto.DatabaseServer;

namespace Database.Tests
{
    // Jobs that work with a second database file: another database, a backup, a project (.mcf).
    [Collection("data service")]
    public class FileTests
    {
        /// <summary>
        /// Kept for the tests that stop and restart the service.
        /// </summary>
        readonly DataService service;
        readonly EditorDbServer server;

        public FileTests(DataService service)
        {
            this.service = service;
            server = service.Server;
        }

        /// <summary>
        /// Queries the service's own database file with sqlite3, bypassing the service.
        /// </summary>
        static string Sql(string query)
        {
            return DataService.Sql(DataService.DatabaseFile, query);
        }

        static string NewFile(string name)
        {
            // A new folder per call keeps files from different tests apart, even though they share
            // names such as other.db.
            string folder = Path.Combine(Path.GetTempPath(), "database-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        [Fact]
        public void OpensAnotherDatabaseAndAddsAComponentFromIt()
        {
            string other = NewFile("other.db");
            DataService.MakeDatabase(other);
            // Every component in the copy is renamed, so the row read back can only have come from
            // the other database.
            DataService.Sql(other, "UPDATE M_SetOfCodes SET ModelName = 'Bedroom TV'");

            Assert.Equal(1, server.OpenOtherDbConnection(other));
            try
            {
                // A second open while one is already open is refused with -100.
                Assert.Equal(-100, server.OpenOtherDbConnection(other));          // one at a time
                byte[] buffer;
                Assert.Equal(1, server.GetAllComponents(DatabaseConstants.DatabaseType.OtherDatabase, DatabaseConstants.ApplicationControlType.EditorCustomWide, out buffer));
                DataRow bedroom = DataService.Table(buffer).Rows[0];
                Assert.Equal("Bedroom TV", bedroom["ModelName"]);

                string id;
                // The new id comes back as a string; the join then shows that brand, type, model
                // and function link were all copied, with | as sqlite3's default column separator.
                Assert.True(server.AddComponentFromOtherDatabase(bedroom["SetOfCodesId"].ToString(), out id) > 0);
                Assert.Equal("Sony|TV|Bedroom TV|Power", Sql(
                    "SELECT BrandName, TypeName, ModelName, FunctionName FROM M_SetOfCodes S, M_Brands B, M_DeviceTypes T, M_CodeLink L " +
                    "WHERE S.BrandId = B.BrandId AND S.TypeId = T.TypeId AND L.SetOfCodesId = S.SetOfCodesId AND S.SetOfCodesId = " + id));
            }
            finally
            {
                // Closing in finally keeps a failing check from leaving the other connection open,
                // which would make later opens return -100.
                Assert.Equal(1, server.CloseOtherDbConnection());
            }
        }

        [Fact]
        public void AFileOfAnotherKindIsRefusedAndTheNextDatabaseOpens()
        {
            string odd = NewFile("other.sqlite");
            DataService.MakeDatabase(odd);
            // The same schema under a .sqlite name is refused with -105, so the file kind follows
            // the name rather than the content; the later .db open succeeds, so the refusal left
            // no connection open.
            Assert.Equal(-105, server.OpenOtherDbConnection(odd));

            string other = NewFile("other.db");
            DataService.MakeDatabase(other);
            Assert.Equal(1, server.OpenOtherDbConnection(other));
            Assert.Equal(1, server.CloseOtherDbConnection());
        }

        [Fact]
        public void CopiesAFactoryComponentWithAnApostropheInItsName()
        {
            // The doubled quote is SQL escaping for an apostrophe; the service is restarted so it
            // reloads the changed data file.
            DataService.Sql(DataService.DatabaseFile, "UPDATE F_SetOfCodes SET ModelName = 'Kid''s TV' WHERE SetOfCodesId = 1");
            service.Stop();
            service.Start();
            try
            {
                string id;
                // The copy must keep the apostrophe both in the file and in what the service
                // returns for the new id.
                Assert.Equal(1, server.AddComponentToMyDatabaseFromFactoryDatabase("1", out id));
                Assert.Equal("Kid's TV", Sql("SELECT ModelName FROM M_SetOfCodes WHERE SetOfCodesId = '" + id + "'"));
                byte[] buffer;
                Assert.Equal(1, server.GetAllComponents(DatabaseConstants.DatabaseType.MyDatabase, DatabaseConstants.ApplicationControlType.EditorCustomWide, out buffer));
                Assert.Equal("Kid's TV", DataService.Table(buffer).Rows.Find(id)["ModelName"]);
            }
            finally
            {
                // Puts back the original name and restarts, so later tests see the factory data as
                // the schema script made it.
                DataService.Sql(DataService.DatabaseFile, "UPDATE F_SetOfCodes SET ModelName = 'KV-28' WHERE SetOfCodesId = 1");
                service.Stop();
                service.Start();
            }
        }

        [Fact]
        public void BacksUpAndRestoresMyDatabase()
        {
            string backup = NewFile("backup.db");
            // Backup and restore count any non-negative result as success.
            Assert.True(server.BackUpDatabase(backup, DatabaseConstants.DatabaseType.MyDatabase) >= 0);
            Assert.Equal("Living Room TV", DataService.Sql(backup, "SELECT ModelName FROM M_SetOfCodes WHERE SetOfCodesId = 1"));
            Assert.Equal("2.1", DataService.Sql(backup, "SELECT ObjValue FROM PSys_Attributes"));

            // Changing only the backup before restoring shows the restore copies that file into
            // both the data file and the service's answers.
            DataService.Sql(backup, "UPDATE M_SetOfCodes SET ModelName = 'Restored TV' WHERE SetOfCodesId = 1");
            Assert.True(server.RestoreDatabase(backup, DatabaseConstants.DatabaseType.MyDatabase) >= 0);
            Assert.Equal("Restored TV", Sql("SELECT ModelName FROM M_SetOfCodes WHERE SetOfCodesId = 1"));
            byte[] buffer;
            Assert.Equal(1, server.GetAllComponents(DatabaseConstants.DatabaseType.MyDatabase, DatabaseConstants.ApplicationControlType.EditorCustomWide, out buffer));
            Assert.Equal("Restored TV", DataService.Table(buffer).Rows.Find("1")["ModelName"]);
        }

        [Fact]
        public void AddsToAndTakesFromAProjectDatabase()
        {
            string project = NewFile("project.mcf");
            DataService.MakeDatabase(project);
            // Five schema copies for the project's component tables plus a hand-made O_Macro table
            // with three columns; the array is passed by ref, so the call may replace its tables.
            DataTable[] tables = new DataTable[6];
            DatabaseConstants.DatabaseView[] views = {
                DatabaseConstants.DatabaseView.M_Brands, DatabaseConstants.DatabaseView.M_DeviceTypes, DatabaseConstants.DatabaseView.M_SetOfCodes,
                DatabaseConstants.DatabaseView.M_CodeLink, DatabaseConstants.DatabaseView.M_Codes };
            for (int i = 0; i < views.Length; i++)
            {
                server.GetTableSchema(views[i], out tables[i]);
                // Clone keeps the columns and keys but none of the rows.
                tables[i] = tables[i].Clone();
            }
            tables[5] = new DataTable("O_Macro");
            tables[5].Columns.Add("MacroId");
            tables[5].Columns.Add("Action");
            tables[5].Columns.Add("ActionType");

            // a factory component goes into the project
            string id;
            // The component gets a new id in the project, whose tables use the O_ prefix; its
            // three functions come along with their codes.
            Assert.True(server.AddComponentToProjectDatabase(DatabaseConstants.DatabaseType.FactoryDatabase, ref tables, "1", project, out id) > 0);
            Assert.Equal("Sony|TV|KV-28", DataService.Sql(project,
                "SELECT BrandName, TypeName, ModelName FROM O_SetOfCodes S, O_Brands B, O_DeviceTypes T WHERE S.BrandId = B.BrandId AND S.TypeId = T.TypeId AND SetOfCodesId = " + id));
            Assert.Equal("3", DataService.Sql(project, "SELECT COUNT(*) FROM O_CodeLink L, O_Codes C WHERE L.CodeId = C.CodeId AND SetOfCodesId = " + id));

            // synchronising takes the project's components that my database lacks
            Hashtable components;
            byte[] conflicts;
            // Synchronising brings KV-28 and its three functions into my database, and the sync
            // must already report complete when the call returns; sqlite3 prints one row per line.
            Assert.True(server.SynchronizeMicroProject(project, out components, out conflicts) >= 0);
            Assert.True(server.IsMicroSynchComplete());
            Assert.Equal("Channel Up\nPower\nVolume Up", Sql(
                "SELECT FunctionName FROM M_SetOfCodes S, M_CodeLink L WHERE S.SetOfCodesId = L.SetOfCodesId AND ModelName = 'KV-28' ORDER BY FunctionName"));
        }

        [Fact]
        public void PurgesComponentsLeftForDeletionWhenTheServiceStops()
        {
            // IsDelete '2' marks the component as left for deletion; its link and code rows use
            // the same id 900, so all three can be counted after the purge.
            Sql("INSERT INTO M_SetOfCodes (SetOfCodesId, BrandId, TypeId, ModelName, IsDelete) VALUES (900, 1, 1, 'Left Over', '2'); " +
                "INSERT INTO M_CodeLink (CodeLinkId, SetOfCodesId, CodeId, FunctionName) VALUES (900, 900, 900, 'Power'); " +
                "INSERT INTO M_Codes (CodeId, IrCode) VALUES (900, '0000');");
            // Stopping lets the service run its stop handling, which must remove all three marked
            // rows while other components such as id 1 stay.
            service.Stop();
            try
            {
                Assert.Equal("0|0|0", Sql("SELECT (SELECT COUNT(*) FROM M_SetOfCodes WHERE SetOfCodesId = 900), " +
                    "(SELECT COUNT(*) FROM M_CodeLink WHERE CodeLinkId = 900), (SELECT COUNT(*) FROM M_Codes WHERE CodeId = 900)"));
                Assert.Equal("1", Sql("SELECT COUNT(*) FROM M_SetOfCodes WHERE SetOfCodesId = 1"));
            }
            finally
            {
                // Restarted in finally so the rest of the collection still has a running service.
                service.Start();
            }
        }
    }
}
