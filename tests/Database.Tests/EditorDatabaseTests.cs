/*
 * Exercises the editor's DatabaseAccess singleton and a project's DatabaseSyncManager against the
 * database the DataService fixture serves, reaching their non-public members by reflection through
 * Call and Get. Each test builds rows from the empty schema tables the access layer returns,
 * passes them on as the editor's views would, and then checks the stored result. It checks either
 * with raw SQL through Sql against the fixture's database file or by reading back through the
 * access layer. All tests share that one database file, so most create their own components and
 * find them by the id or model name they were given. Handlers added to the singleton's change
 * events are removed in finally blocks, so later tests never collect another test's events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using Zentevik.Pronto.Editor;
using Zentevik.Pronto.Editor.DbInterfaces;

namespace Database.Tests
{
    // The editor's database jobs through its DatabaseAccess and DatabaseSyncManager, against the
    // service the fixture runs (one collection, so never in parallel with the other service tests).
    [Collection("data service")]
    public class EditorDatabaseTests
    {
        /// <summary>
        /// Short names for the two database kinds that most access calls take as their first
        /// argument.
        /// </summary>
        const DatabaseAccess.DatabaseType My = DatabaseAccess.DatabaseType.MyDatabase;
        const DatabaseAccess.DatabaseType Factory = DatabaseAccess.DatabaseType.FactoryDatabase;
        readonly DataService service;
        /// <summary>
        /// The one process-wide instance, so its event subscribers and its connection state carry
        /// over from test to test.
        /// </summary>
        readonly DatabaseAccess access = DatabaseAccess.Instance;

        public EditorDatabaseTests(DataService service)
        {
            this.service = service;
        }

        /// <summary>
        /// Runs a query on the fixture's database file; the assertions below read the result as
        /// columns joined by '|' and rows joined by newlines.
        /// </summary>
        static string Sql(string query)
        {
            return DataService.Sql(DataService.DatabaseFile, query);
        }

        // Calls an internal member as the editor's views do; out values come back in args.
        static bool Call(object target, string name, params object[] args)
        {
            // Picks the one method with this name and argument count whose every parameter accepts
            // its argument. A null argument fits any parameter, so out parameters are passed as
            // null placeholders, and by-ref parameters are matched by their element type. Single
            // throws when no overload fits or more than one does, which fails the test instead of
            // calling the wrong member.
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Single(m =>
                m.Name == name && m.GetParameters().Length == args.Length && m.GetParameters().Select((p, i) => args[i] == null ||
                    (p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType).IsInstanceOfType(args[i])).All(fits => fits));
            // Invoke writes out values back into args, which is how callers read them; the cast
            // means Call only suits members returning bool.
            return (bool)method.Invoke(target, args);
        }

        // A DatabaseAccess call that must succeed; returns its last (out) argument.
        T Get<T>(string name, params object[] args)
        {
            // Fails with the member's name as the message when the call returns false.
            Assert.True(Call(access, name, args), name);
            // Relies on the out value being the last parameter, so callers pass null as the final
            // argument.
            return (T)args[args.Length - 1];
        }

        // A new component as MyDatabaseView makes it: brand and type names in the id columns.
        string NewComponent(string model, string comments)
        {
            // An empty table with the M_SetOfCodes columns, so the new row has exactly the shape
            // InsertNewComponent expects.
            DataTable table = Get<DataTable>("GetTableSchema", DatabaseAccess.DatabaseTable.M_SetOfCodes, null);
            DataRow row = table.NewRow();
            // A placeholder id; the id the database assigns comes back in the table
            // InsertNewComponent returns.
            row["SetOfCodesId"] = "-1";
            // Brand and type go in by name, not by number; the join at the start of the create
            // test checks they resolve to the right brand and type rows.
            row["BrandId"] = "Marantz";
            row["TypeId"] = "Receiver";
            row["ModelName"] = model;
            row["ControlType"] = "IR";
            row["IsDelete"] = "0";
            row["IsModel"] = "1";
            row["Comments"] = comments;
            table.Rows.Add(row);
            // The returned table's first row carries the id the insert assigned.
            return Get<DataTable>("InsertNewComponent", table).Rows[0]["SetOfCodesId"].ToString();
        }

        // New IR functions as the function grid adds them.
        void AddFunctions(string id, params string[] names)
        {
            DataTable functions = Get<DataTable>("GetTableSchema", DatabaseAccess.DatabaseTable.V_FunctionsGrid, null);
            // The key is dropped so that several new rows sharing the "-1" placeholder id can be
            // added without a duplicate-key error.
            functions.PrimaryKey = null;
            foreach (string name in names)
            {
                DataRow row = functions.NewRow();
                row["CodeLinkId"] = "-1";
                row["FunctionName"] = name;
                // Each code ends in the name's length as two hex digits, so "Power" gets 05 and
                // "Mute" gets 04, as the create test checks.
                row["IrCode"] = "0000 0067 0000 0001 00" + name.Length.ToString("X2");
                row["Duration"] = "0";
                functions.Rows.Add(row);
            }
            Get<DataTable>("InsertNewFunctions", id, functions);
        }

        DataRow MyComponent(string id)
        {
            // The first row of my database's listing for this one component id.
            return Get<DataTable>("GetComponents", My, id, null).Rows[0];
        }

        [Fact]
        public void BrowsesBothDatabasesAsTheViewsShowThem()
        {
            // The factory database the fixture serves holds three brands; the test without the
            // service checks the same count after the restart.
            Assert.Equal(3, Get<DataTable>("GetAllBrands", Factory, null).Rows.Count);
            Assert.Contains(Get<DataTable>("GetAllDeviceTypes", My, null).Select(), r => r["TypeName"].ToString() == "TV");

            // The factory grid reads model and control type by column position (3 and 4).
            object[] args = { Factory, null, false };
            // The table comes back in the middle argument, ahead of a bool, so Get, which returns
            // the last argument, can't be used here.
            Assert.True(Call(access, "GetAllComponents", args));
            DataTable factory = (DataTable)args[1];
            // The factory listing has no IsModel column, so a grid reading by name would not find
            // it there.
            Assert.False(factory.Columns.Contains("IsModel"));
            // Factory component 3 is the serially controlled amplifier that the copy test also
            // uses.
            DataRow amplifier = factory.Select("SetOfCodesId = 3")[0];
            Assert.Equal("AVR-1000", amplifier[3]);
            Assert.Equal("RS", amplifier[4]);

            // functions come with their codes, sorted by name, and with their aliases
            DataTable functions = Get<DataTable>("GetComponentFunctions", Factory, "1", null);
            Assert.Equal("Channel Up", functions.Rows[0]["FunctionName"]);
            Assert.StartsWith("0000 0067", functions.Rows[1]["IrCode"].ToString());
            // A static lookup, needing no database call.
            Assert.Contains("Vol +", DatabaseSyncManager.GetFunctionAlias("Volume Up"));
        }

        [Fact]
        public void CreatesRenamesAndDuplicatesAComponentWithFunctionsAndCodes()
        {
            List<DatabaseFunctionEventArgs> functionEvents = new List<DatabaseFunctionEventArgs>();
            List<DatabaseComponentEventArgs> componentEvents = new List<DatabaseComponentEventArgs>();
            // Handlers are kept in variables so the same delegates can be removed in finally.
            EventHandler<DatabaseFunctionEventArgs> onFunction = (s, e) => functionEvents.Add(e);
            EventHandler<DatabaseComponentEventArgs> onComponent = (s, e) => componentEvents.Add(e);
            access.DbFunctionChanged += onFunction;
            access.DbComponentChanged += onComponent;
            try
            {
                string id = NewComponent("SR-5", "Living room rack");
                Assert.Equal("Marantz|Receiver|SR-5|Living room rack", Sql("SELECT BrandName, TypeName, ModelName, Comments FROM M_SetOfCodes S, M_Brands B, M_DeviceTypes T " +
                    "WHERE S.BrandId = B.BrandId AND S.TypeId = T.TypeId AND SetOfCodesId = " + id));

                AddFunctions(id, "Power", "Mute");
                // One insert event per added function, both carrying the new component's id.
                Assert.Equal(2, functionEvents.Count(e => e.Insert && e.ComponentId.ToString() == id));
                Assert.Equal("Mute|0000 0067 0000 0001 0004\nPower|0000 0067 0000 0001 0005", Sql(
                    "SELECT FunctionName, IrCode FROM M_CodeLink L, M_Codes C WHERE L.CodeId = C.CodeId AND SetOfCodesId = " + id + " ORDER BY FunctionName"));

                // rename as the grid does: the names go back in the id columns
                DataTable component = Get<DataTable>("GetTableSchema", DatabaseAccess.DatabaseTable.V_M_SetofCodes, null);
                DataRow renamed = component.NewRow();
                renamed["SetOfCodesId"] = id;
                renamed["BrandId"] = "Marantz";
                renamed["TypeId"] = "Receiver";
                renamed["ModelName"] = "SR-6";
                renamed["ControlType"] = "IR";
                renamed["IsDelete"] = "0";
                component.Rows.Add(renamed);
                // The second argument is false here; the conflict test passes true with a full
                // properties row.
                Assert.True(Call(access, "UpdateComponent", component, false));
                Assert.Equal("SR-6", Sql("SELECT ModelName FROM M_SetOfCodes WHERE SetOfCodesId = " + id));
                Assert.Contains(componentEvents, e => e.ModelChanged && e.Model == "SR-6" && e.Brand == "Marantz");

                // DuplicateComponent returns the copy's id in args[1] and its model name in
                // args[2].
                object[] args = { id, null, null };
                Assert.True(Call(access, "DuplicateComponent", args));
                // The copy's name is the original name followed by a space and more text.
                Assert.StartsWith("SR-6 ", (string)args[2]);
                // The copy carries both function links made above.
                Assert.Equal("2", Sql("SELECT COUNT(*) FROM M_CodeLink WHERE SetOfCodesId = " + args[1]));
            }
            finally
            {
                access.DbFunctionChanged -= onFunction;
                access.DbComponentChanged -= onComponent;
            }
        }

        [Fact]
        public void ARenameInTheGridKeepsTheComponentsOtherProperties()
        {
            // the shipped component 1, renamed as MyDatabaseView.UpdateComponent sends it: names in
            // the id columns and no other property
            DataTable component = Get<DataTable>("GetTableSchema", DatabaseAccess.DatabaseTable.V_M_SetofCodes, null);
            DataRow renamed = component.NewRow();
            renamed["SetOfCodesId"] = "1";
            renamed["BrandId"] = "Sony";
            renamed["TypeId"] = "TV";
            renamed["ModelName"] = "Den TV";
            renamed["ControlType"] = "IR";
            renamed["IsDelete"] = "0";
            component.Rows.Add(renamed);
            // Only the names and the fields set above are sent.
            Assert.True(Call(access, "UpdateComponent", component, false));
            // The other columns keep the values the shipped component 1 had, so the update must
            // not clear what the row left unset.
            Assert.Equal("Den TV|1|0.01|0.5|User|2009-05-04|0|1.0", Sql("SELECT ModelName, IsModel, GenericDelay, SpecificDelay, Author, CodeDate, Approved, Version " +
                "FROM M_SetOfCodes WHERE SetOfCodesId = 1"));
        }

        [Fact]
        public void CopiesAFactoryComponentIntoMyDatabase()
        {
            // Copies factory component 3 and returns its new id in my database.
            string id = Get<string>("AddComponentFromFactoryDatabaseToMyDatabase", "3", null);
            DataRow copied = MyComponent(id);
            Assert.Equal("AVR-1000", copied["ModelName"]);
            Assert.Equal("RS", copied["ControlType"]);
            DataTable functions = Get<DataTable>("GetComponentFunctions", My, id, null);
            // The C# literal holds a backslash and an r, so the serial code is expected as stored
            // text, not a carriage return.
            Assert.Equal("PWON\\r", functions.Select("FunctionName = 'Power'")[0]["SerialCode"]);
        }

        [Fact]
        public void MovesToTrashRestoresAndPurges()
        {
            string keep = NewComponent("Trash C", "");
            string purge = NewComponent("Trash D", "");
            List<DatabaseComponentEventArgs> events = new List<DatabaseComponentEventArgs>();
            EventHandler<DatabaseComponentEventArgs> onComponent = (s, e) => events.Add(e);
            access.DbComponentChanged += onComponent;
            try
            {
                // The cast passes the array as one argument; without it the two rows would be
                // spread into params args as two separate arguments.
                Assert.True(Call(access, "DeleteComponentsFromMyDatabase", (object)new[] { MyComponent(keep), MyComponent(purge) }));
                // Both rows are flagged as deleted but still stored.
                Assert.Equal("1|1", Sql("SELECT GROUP_CONCAT(IsDelete, '|') FROM M_SetOfCodes WHERE SetOfCodesId IN (" + keep + ", " + purge + ")"));
                Assert.Contains(events, e => e.ComponentId.ToString() == keep && e.IsDeleted);

                // Cast to object so args is an array holding one null; a bare null would make args
                // itself null, and args.Length would throw.
                DataTable trash = Get<DataTable>("GetComponentsInTrash", (object)null);
                // Rows.Find needs the trash table to carry a primary key on the component id.
                Assert.True(Call(access, "RestoreComponentFromTrash", trash.Rows.Find(keep)));
                Assert.Equal("0", Sql("SELECT IsDelete FROM M_SetOfCodes WHERE SetOfCodesId = " + keep));
                Assert.Contains(events, e => e.ComponentId.ToString() == keep && !e.IsDeleted);

                Assert.True(Call(access, "DeleteComponentFromTrash", trash.Rows.Find(purge)));
                // Deleting from the trash removes the row itself, not just the flag.
                Assert.Equal("0", Sql("SELECT COUNT(*) FROM M_SetOfCodes WHERE SetOfCodesId = " + purge));
            }
            finally
            {
                access.DbComponentChanged -= onComponent;
            }
        }

        [Fact]
        public void OpensAnotherDatabaseAndAddsFromIt()
        {
            // A unique folder, so runs never meet each other's files.
            string folder = Path.Combine(Path.GetTempPath(), "editor-database-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string other = Path.Combine(folder, "other.db");
            DataService.MakeDatabase(other);
            // No WHERE, so every component in the second file gets this name and these comments
            // and is easy to tell from my database's rows.
            DataService.Sql(other, "UPDATE M_SetOfCodes SET ModelName = 'Kitchen TV', Comments = 'Under the cupboard'");

            // Opens the other file; its connection stays open for the add below and is closed in
            // finally.
            DataTable components = Get<DataTable>("GetAllComponentsFromDbFile", other, null);
            try
            {
                Assert.False(components.Columns.Contains("IsModel"));
                Assert.Equal("Kitchen TV", components.Rows[0]["ModelName"]);
                // The id is the component's id in the other file; the returned id is the new one
                // in my database.
                string id = Get<string>("AddComponentFromOtherDatabaseToMyDatabase", components.Rows[0]["SetOfCodesId"].ToString(), null);
                Assert.Equal("Kitchen TV|Under the cupboard", Sql("SELECT ModelName, Comments FROM M_SetOfCodes WHERE SetOfCodesId = " + id));
            }
            finally
            {
                Assert.True(Call(access, "CloseOtherDbConnection"));
            }
        }

        // A new project, active in a new solution as the editor's start makes it.
        static Project NewProject()
        {
            Solution solution;
            // New creates the solution and hands it back through its out parameter.
            SolutionManager.Instance.New(out solution);
            Project project = ProjectFactory.CreateEmptyProject(ProntoType.TSU9600);
            solution.DataManager.AddProject(project);
            // The new project is made the active one, as at the editor's start.
            solution.ActiveProject = project;
            return project;
        }

        // A device of the project that my database does not hold, added as the editor adds one.
        static Device NewProjectDevice(Project project, string model)
        {
            DataManager dataManager = project.DataManager;
            // Device and functions are created through the project's data manager before the
            // command inserts them.
            Device device = dataManager.CreateDevice();
            device.Brand = "Loewe";
            device.DeviceType = "TV";
            device.Model = model;
            device.ControlType = DeviceControlType.IR;
            device.Comments = "Wall mounted";
            IrFunction power = dataManager.CreateIrFunction();
            power.Name = "Power";
            // A code distinct from those AddFunctions makes, so the sync test can recognise it.
            power.IrCode = "0000 0067 0000 0001 0011";
            device.AddFunction(power);
            // Submitted as a command, as the editor does, rather than added to the data manager
            // directly.
            Assert.True(project.CommandManager.SubmitCommand(null, new DeviceInsertCommand(device, dataManager)));
            return device;
        }

        [Fact]
        public void AddsADatabaseComponentToTheProjectAndTakesAProjectDeviceIntoMyDatabase()
        {
            Project project = NewProject();
            DatabaseSyncManager sync = project.DbSyncManager;

            // my database -> project
            string component = NewComponent("NR-7", "Behind the TV");
            AddFunctions(component, "Power");
            // Adds component from my database to the project as a new device.
            Assert.True(sync.AddComponentsFromDbToProject(My, component));
            // The new project has no other device, so index 0 is the one just added.
            Device added = project.DataManager.GetDevices()[0];
            Assert.Equal("NR-7", added.Model);
            Assert.Equal("Behind the TV", added.Comments);
            Collection<IDbFunction> functions;
            ((IDbDevice)added).GetFunctions(out functions);
            Assert.Equal("Power", functions[0].Name);

            // project -> my database, on switching to the database view
            NewProjectDevice(project, "Connect 32");
            // The project device, absent from my database, is written into it; the test then finds
            // it by its model name.
            sync.SyncDatabaseAndProject(true, false);
            string id = Sql("SELECT SetOfCodesId FROM M_SetOfCodes WHERE ModelName = 'Connect 32'");
            Assert.Equal("Wall mounted|Power|0000 0067 0000 0001 0011", Sql("SELECT Comments, FunctionName, IrCode FROM M_SetOfCodes S, M_CodeLink L, M_Codes C " +
                "WHERE S.SetOfCodesId = L.SetOfCodesId AND L.CodeId = C.CodeId AND S.SetOfCodesId = " + id));
            bool inProject, inSync;
            string reason;
            // After the sync the component counts as both in the project and in sync; the reason
            // explains a false result.
            sync.GetComponentStatus(int.Parse(id), out inProject, out inSync, out reason);
            Assert.True(inProject);
            Assert.True(inSync, reason);
        }

        [Fact]
        public void AChangeInMyDatabaseMarksTheProjectOutOfSyncUntilResolved()
        {
            Project project = NewProject();
            DatabaseSyncManager sync = project.DbSyncManager;
            Device device = NewProjectDevice(project, "Art 40");
            sync.SyncDatabaseAndProject(true, false);
            // Found by model name, which this test alone gives.
            int id = int.Parse(Sql("SELECT SetOfCodesId FROM M_SetOfCodes WHERE ModelName = 'Art 40'"));

            // the code of Power is changed in my database, as the function grid sends it
            DataRow power = Get<DataTable>("GetComponentFunctions", My, id.ToString(), null).Rows[0];
            int functionId = int.Parse(power["CodeLinkId"].ToString());
            DataTable changed = Get<DataTable>("GetTableSchema", DatabaseAccess.DatabaseTable.V_FunctionsGrid, null);
            DataRow row = changed.NewRow();
            // Copies every column of the stored function row so that only the code differs.
            foreach (DataColumn column in changed.Columns) row[column] = power[column.ColumnName];
            row["IrCode"] = "0000 0067 0000 0001 0022";
            changed.Rows.Add(row);
            Get<DataTable>("UpdateComponentFunctions", changed);
            bool inProject, inSync;
            string reason;
            // Status for one function of one component; the changed code makes it out of sync with
            // a reason.
            sync.GetComponentFunctionStatus(id, functionId, out inProject, out inSync, out reason);
            Assert.True(inProject);
            Assert.False(inSync);
            Assert.NotEmpty(reason);

            // the conflict dialog's "to project" takes my database's code
            IrDuration duration = DatabaseAccess.InterpretDbStringIRDuration(power["Duration"].ToString());
            // This overload takes the code, a flag, the duration, the component id and the
            // function id, and writes the code into the project's device.
            Assert.True(Call(sync, "UpdateConflictInProject", "0000 0067 0000 0001 0022", false, duration, id, functionId), "code to project");
            Collection<IDbFunction> projectFunctions;
            ((IDbDevice)device).GetFunctions(out projectFunctions);
            Assert.Equal("0000 0067 0000 0001 0022", ((IDbIrFunction)projectFunctions[0]).IrCode);
            sync.GetComponentFunctionStatus(id, functionId, out inProject, out inSync, out reason);
            Assert.True(inSync, reason);

            // and the same for the component's comments
            DataTable component = Get<DataTable>("GetComponentProperties", My, id.ToString(), null);
            component.Rows[0]["BrandId"] = "Loewe";
            component.Rows[0]["TypeId"] = "TV";
            component.Rows[0]["Comments"] = "On the stand";
            Assert.True(Call(access, "UpdateComponent", component, true), "comments to my database");
            sync.GetComponentStatus(id, out inProject, out inSync, out reason);
            Assert.False(inSync);
            // The two-argument overload takes the component id and the comments to copy into the
            // project.
            Assert.True(Call(sync, "UpdateConflictInProject", id, "On the stand"), "comments to project");
            Assert.Equal("On the stand", device.Comments);
            sync.GetComponentStatus(id, out inProject, out inSync, out reason);
            Assert.True(inSync, reason);
        }

        [Fact]
        public void WithoutTheServiceTheEditorGetsNoDatabaseAndGoesOn()
        {
            // The service is restarted in finally, since the other tests in the collection need
            // it.
            service.Stop();
            try
            {
                // A non-public property, so it is read by reflection.
                PropertyInfo connected = typeof(DatabaseAccess).GetProperty("ConnectedToDb", BindingFlags.Instance | BindingFlags.NonPublic);
                Assert.False((bool)connected.GetValue(access));
                // Without the service the call reports failure by returning false rather than
                // throwing.
                Assert.False(Call(access, "GetAllBrands", My, null));
            }
            finally
            {
                service.Start();
            }
            // After the restart the same call works again, with the same three factory brands.
            Assert.Equal(3, Get<DataTable>("GetAllBrands", Factory, null).Rows.Count);
        }

        static T Field<T>(object target, string name)
        {
            // Reads a non-public instance field by name; a wrong name makes GetField return null,
            // and the call then throws.
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        [Fact]
        public void TheComponentPropertiesShowItsCommentsAndWarnWhenTheProjectsDiffer()
        {
            Project project = NewProject();
            string id = NewComponent("CD-9", "Top shelf");
            // The project gets its own copy of the component, holding "Top shelf".
            Assert.True(project.DbSyncManager.AddComponentsFromDbToProject(My, id));

            // the database pane of the editor, with the project open, showing my database
            ViewManager viewManager = new ViewManager();
            // The view manager gets the active solution, so its active project is the one made
            // above.
            typeof(ViewManager).GetProperty("ActiveSolution").SetValue(viewManager, SolutionManager.Instance.ActiveSolution);
            Assert.Same(project, viewManager.ActiveProject);
            DatabasePane pane = new DatabasePane(viewManager);
            pane.Initialize();
            pane.Show();
            try
            {
                object view = Field<object>(pane, "myDatabaseView");
                System.Windows.Forms.DataGridView grid = Field<System.Windows.Forms.DataGridView>(view, "myDbDataGrid");
                // Puts the current cell on this component's row; "" + Value compares the id as
                // text and copes with an empty cell.
                grid.CurrentCell = grid.Rows.Cast<System.Windows.Forms.DataGridViewRow>().Single(r => id == ("" + r.Cells[MyDbColumnHeaders.SetOfCodesID.ToString()].Value))
                    .Cells[MyDbColumnHeaders.ModelName.ToString()];
                // Runs the properties button's click handler as a click would.
                view.GetType().GetMethod("btnMyDBDeviceProp_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { null, EventArgs.Empty });
                System.Windows.Forms.TextBox comments = Field<System.Windows.Forms.TextBox>(view, "txtComments");
                System.Windows.Forms.PictureBox warning = Field<System.Windows.Forms.PictureBox>(view, "imgCommentsWarning");
                Assert.Equal("Top shelf", comments.Text);
                Assert.False(warning.Visible);

                // comments typed that the project's copy does not have show the warning
                comments.Text = "Bottom shelf";
                // The project's copy still says "Top shelf", so differing comments show the
                // warning.
                Assert.True(warning.Visible);
            }
            finally
            {
                // Closes the pane even when an assertion fails.
                pane.Close();
            }
        }
    }
}
