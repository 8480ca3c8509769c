using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Xunit;
using Zentevik.Pronto.DatabaseServer;

namespace Database.Tests
{
    // Runs ProntoDataService.exe under mono-service on a database made from the shipped schema and
    // reaches EditorDbServer the way the editor does: an IPC client channel and the ipc:// URI.
    public sealed class DataService : IDisposable
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string DatabaseFile = Path.Combine(Folder, "ComponentDatabase.db");
        readonly string lockFile = Path.Combine(Path.GetTempPath(), "ProntoDataService-test.lock");
        public EditorDbServer Server;

        public DataService()
        {
            Hashtable properties = new Hashtable();
            properties["name"] = "DatabaseTestsClient";
            properties["portName"] = "DatabaseTestsClient";
            ChannelServices.RegisterChannel(new IpcClientChannel(properties, null), false);
            MakeDatabase(DatabaseFile);
            Start();
        }

        // A database file made from the schema that ships with the database server.
        public static void MakeDatabase(string file)
        {
            File.Delete(file);
            Run("sqlite3", "\"" + file + "\" \".read '" + Path.Combine(Folder, "ComponentDatabase.sql") + "'\"");
        }

        public static string Sql(string file, string query)
        {
            return Run("sqlite3", "\"" + file + "\" \"" + query + "\"").Trim();
        }

        static string Run(string program, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(program, arguments);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.WorkingDirectory = Folder;
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        public void Start()
        {
            File.Delete(lockFile);
            Run("mono-service", "-l:" + lockFile + " ProntoDataService.exe");
            Server = (EditorDbServer)Activator.GetObject(typeof(EditorDbServer), "ipc://ProntoServerPort/EditorDbServer");
            // The service answers as soon as its channel is up; the database is in memory once
            // the last template (the function view) is there.
            for (int i = 0; ; i++)
            {
                try
                {
                    DataTable functionView;
                    if (Server.IsDBServiceAlive(1) == 1 && Server.GetTableSchema(DatabaseConstants.DatabaseView.V_FunctionGrid, out functionView) == 0 && functionView != null) return;
                }
                catch (Exception) when (i < 100)
                {
                }
                Assert.True(i < 100, "the data service did not start");
                Thread.Sleep(200);
            }
        }

        // mono-service ends the service on SIGTERM, after calling its OnStop.
        public void Stop()
        {
            string pid = File.ReadAllText(lockFile).Trim();
            Run("kill", pid);
            for (int i = 0; i < 100 && Directory.Exists("/proc/" + pid); i++)
            {
                Thread.Sleep(200);
            }
        }

        public void Dispose()
        {
            Stop();
        }

        public static DataTable Table(byte[] serialized)
        {
            return (DataTable)new BinaryFormatter().Deserialize(new MemoryStream(serialized));
        }
    }

    [CollectionDefinition("data service")]
    public class DataServiceCollection : ICollectionFixture<DataService>
    {
    }
}
