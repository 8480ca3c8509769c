using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Text;
using System.Windows.Forms;

using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Finds out whether a copy of the editor runs under the given name for this user, and hands a
    /// command line path to that copy. The first copy holds a local IPC endpoint named after the
    /// name and the user; a later copy reaches it there, and the first copy receives the path as
    /// WM_COPYDATA in its main window.
    /// </summary>
    public class SingleInstance : IDisposable
    {
        private const int WM_COPYDATA = 74;

        private string portName;
        private IpcChannel channel;
        private bool exists;

        public SingleInstance(string name)
        {
            StringBuilder port = new StringBuilder();
            foreach (char c in name + " " + Environment.UserName)
                port.Append(Char.IsLetterOrDigit(c) ? c : '_');
            portName = port.ToString();

            Hashtable properties = new Hashtable();
            properties["name"] = "SingleInstance " + portName;
            properties["portName"] = portName;
            try
            {
                channel = new IpcChannel(properties, null, null);
                ChannelServices.RegisterChannel(channel, false);
                RemotingServices.Marshal(new Receiver(), portName);
            }
            catch (Exception)
            {
                // The endpoint is held by the running copy.
                channel = null;
                exists = true;
            }
        }

        /// <summary>True when another copy runs under this name.</summary>
        public bool Exists
        {
            get { return exists; }
        }

        /// <summary>
        /// Brings the running copy to the front and gives it the path to open (none when empty).
        /// The running copy's process id goes into the process id file.
        /// </summary>
        public void ActivateExisting(string path, string processIdFile)
        {
            try
            {
                Receiver receiver = (Receiver)Activator.GetObject(typeof(Receiver), "ipc://" + portName + "/" + portName);
                int processId = receiver.Activate(path);
                File.WriteAllText(processIdFile, processId.ToString());
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }
        }

        public void Dispose()
        {
            if (channel != null)
            {
                ChannelServices.UnregisterChannel(channel);
                channel = null;
            }
        }

        /// <summary>The object the running copy offers at its endpoint.</summary>
        public class Receiver : MarshalByRefObject
        {
            public override object InitializeLifetimeService()
            {
                return null;
            }

            public int Activate(string path)
            {
                MainForm form = MainForm.Instance;
                if (form.IsHandleCreated)
                    form.Invoke(new MethodInvoker(delegate { Deliver(form, path); }));
                return Process.GetCurrentProcess().Id;
            }

            private static void Deliver(MainForm form, string path)
            {
                if (form.WindowState == FormWindowState.Minimized)
                    form.WindowState = FormWindowState.Normal;
                form.Activate();
                if (String.IsNullOrEmpty(path))
                    return;

                // Hand the path to the window procedure as WM_COPYDATA, the way a message from
                // another window arrives.
                COPYDATASTRUCT data = new COPYDATASTRUCT();
                data.lpData = Marshal.StringToHGlobalUni(path);
                data.cbData = (path.Length + 1) * 2;
                IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(COPYDATASTRUCT)));
                try
                {
                    Marshal.StructureToPtr(data, lParam, false);
                    object[] args = { Message.Create(form.Handle, WM_COPYDATA, IntPtr.Zero, lParam) };
                    typeof(Form).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
                }
                finally
                {
                    Marshal.FreeHGlobal(lParam);
                    Marshal.FreeHGlobal(data.lpData);
                }
            }
        }
    }
}
