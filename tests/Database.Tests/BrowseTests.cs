/*
 * Checks the read-only lookups of the running data service against the collection's shared test
 * database: liveness, brand and type lists, components, aliases, search, and per-component
 * properties, functions and codes. The constructor only takes the shared server proxy, so every
 * test here talks to the same service. Results come back either as DataTable out parameters or as
 * serialized buffers that DataService.Table turns into tables, and the lookups return 1 when they
 * succeed.
 */
using System.Data;
using Xunit;
using Zentevik.Pronto.DatabaseServer;

namespace Database.Tests
{
    [Collection("data service")]
    public class BrowseTests
    {
        readonly EditorDbServer server;

        public BrowseTests(DataService service)
        {
            server = service.Server;
        }

        [Fact]
        public void AnswersAndBrowsesBrandsTypesComponentsAndAliases()
        {
            // IsDBServiceAlive gives back its argument, so 5 in and 5 out shows the proxy reaches
            // the service.
            Assert.Equal(5, server.IsDBServiceAlive(5));

            DataTable brands;
            Assert.Equal(1, server.GetAllBrands(DatabaseConstants.DatabaseType.FactoryDatabase, out brands));
            Assert.Equal(3, brands.Rows.Count);
            DataTable types;
            Assert.Equal(1, server.GetAllDeviceTypes(DatabaseConstants.DatabaseType.MyDatabase, out types));
            // Rows.Find searches by primary key, so the returned tables must keep their keys; ids
            // are looked up as strings.
            Assert.Equal("TV", types.Rows.Find("1")["TypeName"]);

            byte[] buffer;
            Assert.Equal(1, server.GetAllComponents(DatabaseConstants.DatabaseType.FactoryDatabase, DatabaseConstants.ApplicationControlType.ALL, out buffer));
            DataTable components = DataService.Table(buffer);
            Assert.Equal(2, components.Rows.Count);                         // the RS amplifier is left out
            Assert.Equal("Marantz", components.Rows.Find("2")["BrandName"]);
            Assert.Equal("DVD Player", components.Rows.Find("2")["TypeName"]);

            DataTable aliases;
            Assert.Equal(1, server.GetAllAliasCodeNames(out aliases));
            // Clone copies only the schema; the call fills it with every alias that shares the
            // named function, two rows here.
            DataTable sameFunction = aliases.Clone();
            Assert.Equal(1, server.GetFunctionAliasCodeName(ref sameFunction, "Vol +"));
            Assert.Equal(2, sameFunction.Rows.Count);
            Assert.Equal("Volume Up", sameFunction.Rows[0]["AKACodeName"]);

            // Lower-case words match a type and a brand, so the search ignores case and narrows
            // the result to one model.
            Assert.Equal(1, server.SearchForComponents(DatabaseConstants.DatabaseType.FactoryDatabase, out buffer, "dvd mara", ""));
            DataTable found = DataService.Table(buffer);
            Assert.Single(found.Rows);
            Assert.Equal("DVP-3000", found.Rows[0]["ModelName"]);
        }

        [Fact]
        public void ReadsComponentPropertiesFunctionsAndCodes()
        {
            byte[] buffer;
            Assert.Equal(1, server.GetComponentProperties(DatabaseConstants.DatabaseType.FactoryDatabase, out buffer, "3"));
            DataRow amplifier = DataService.Table(buffer).Rows[0];
            Assert.Equal("AVR-1000", amplifier["ModelName"]);
            Assert.Equal("9600", amplifier["BaudRate"]);

            Assert.Equal(1, server.GetComponentFunctions(DatabaseConstants.DatabaseType.FactoryDatabase, out buffer, "1"));
            DataTable functions = DataService.Table(buffer);
            Assert.Equal(3, functions.Rows.Count);
            Assert.Equal("Power", functions.Rows[0]["FunctionName"]);

            // Code ids go in as one comma-separated string; the backslash-r in the expected value
            // is literal text stored in the database.
            Assert.Equal(1, server.GetCodeDetails(DatabaseConstants.DatabaseType.FactoryDatabase, out buffer, "6, 7"));
            DataTable codes = DataService.Table(buffer);
            Assert.Equal(2, codes.Rows.Count);
            Assert.Equal("MVUP\\r", codes.Rows.Find("7")["SerialCode"]);
        }
    }
}
