/*
 * Installs a Windows service that runs as LocalSystem and starts automatically, then starts it as
 * soon as installation commits. When the service starts, it opens a secured IPC remoting channel
 * and publishes a singleton remote object type. When it stops, it asks the object returned by the
 * static GetDatabaseObject to clean up. The name used in the commit handler has to match the
 * ServiceName set in InitializeComponent, or the controller will not find the service.
 */
namespace ProntoDataService
{
    using System.Collections;
    using Zentevik.Pronto.ProntoDataService;
    using System.ServiceProcess;
    using System.ComponentModel;
    using System.Configuration.Install;

    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;

        private ServiceInstaller ProntoDataServiceInstaller;

        private ServiceProcessInstaller ProntoDataServiceProcessInstaller;

        public ProjectInstaller()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs once the install has succeeded, so the newly registered service can be started
        /// right away. WaitForStatus has no timeout here, so setup blocks until the service reports
        /// Running.
        /// </summary>
        private void ProntoDataServiceInstaller_Committing(object sender, InstallEventArgs e)
        {
            ServiceController controller = new ServiceController("ProntoDataService");
            controller.Start();
            controller.WaitForStatus(ServiceControllerStatus.Running);
            controller.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the process installer and the service installer, then adds both to Installers.
        /// With the LocalSystem account, the null user name and password mean no credentials are
        /// asked for.
        /// </summary>
        private void InitializeComponent()
        {
            this.ProntoDataServiceProcessInstaller = new ServiceProcessInstaller();
            this.ProntoDataServiceInstaller = new ServiceInstaller();
            this.ProntoDataServiceProcessInstaller.Account = ServiceAccount.LocalSystem;
            this.ProntoDataServiceProcessInstaller.Password = null;
            this.ProntoDataServiceProcessInstaller.Username = null;
            this.ProntoDataServiceInstaller.DisplayName = "Pronto Data Server";
            this.ProntoDataServiceInstaller.ServiceName = "ProntoDataService";
            this.ProntoDataServiceInstaller.StartType = ServiceStartMode.Automatic;
            this.ProntoDataServiceInstaller.Committing += new InstallEventHandler(this.ProntoDataServiceInstaller_Committing);
            this.Installers.AddRange(new Installer[] {
                this.ProntoDataServiceProcessInstaller,
                this.ProntoDataServiceInstaller});
        }
    }
}

namespace Zentevik.Pronto.ProntoDataService
{
    using System.ComponentModel;
    using System.ServiceProcess;

    public class ProntoDataServer : ServiceBase
    {
        private IContainer components;

        public ProntoDataServer()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Pronto Data Server";
        }

        protected override void OnStart(string[] args)
        {
            // These properties configure the IpcServerChannel. portName is the pipe name that
            // clients connect to. With secure set to true, callers must authenticate.
            System.Collections.IDictionary properties = new System.Collections.Hashtable();
            properties["name"] = "ProntoDataServer";
            properties["portName"] = "ProntoServerPort";
            properties["impersonate"] = false;
            properties["includeVersions"] = false;
            properties["strictBinding"] = false;
            properties["secure"] = true;
            // Translating the well-known SID gives the account name in the machine's own language.
            // authorizedGroup therefore names Authenticated Users on any locale.
            System.Security.Principal.SecurityIdentifier securityIdentifier = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.AuthenticatedUserSid, null);
            string authorizedUsersGroup = securityIdentifier.Translate(typeof(System.Security.Principal.NTAccount)).ToString();
            properties["authorizedGroup"] = authorizedUsersGroup;
            System.Security.AccessControl.DiscretionaryAcl accessList = new System.Security.AccessControl.DiscretionaryAcl(false, false, 3);
            accessList.AddAccess(System.Security.AccessControl.AccessControlType.Allow, securityIdentifier, -1, System.Security.AccessControl.InheritanceFlags.None, System.Security.AccessControl.PropagationFlags.None);
            System.Security.AccessControl.CommonSecurityDescriptor securityDescriptor = new System.Security.AccessControl.CommonSecurityDescriptor(false, false, System.Security.AccessControl.ControlFlags.DiscretionaryAclPresent | System.Security.AccessControl.ControlFlags.GroupDefaulted | System.Security.AccessControl.ControlFlags.OwnerDefaulted, null, null, null, accessList);
            System.Runtime.Remoting.Channels.Ipc.IpcServerChannel channel = new System.Runtime.Remoting.Channels.Ipc.IpcServerChannel(properties, null);
            System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(channel, false);
            // In Singleton mode, one EditorDbServer instance serves every client call on this
            // channel.
            System.Runtime.Remoting.RemotingConfiguration.RegisterWellKnownServiceType(typeof(Zentevik.Pronto.DatabaseServer.EditorDbServer), "EditorDbServer", System.Runtime.Remoting.WellKnownObjectMode.Singleton);
            // Called once at start. The returned object is not kept.
            Zentevik.Pronto.DatabaseServer.EditorDbServer.GetDatabaseObject();
        }

        protected override void OnStop()
        {
            // Gets the object through the same static accessor used in OnStart.
            Zentevik.Pronto.DatabaseServer.EditorDbServer serverobj = Zentevik.Pronto.DatabaseServer.EditorDbServer.GetDatabaseObject();
            serverobj.CleanUpOnServiceClose();
        }
    }
}
