/*
 * Installer that installation tools find through RunInstaller(true). It registers DPService with
 * automatic start under the LocalSystem account, which is the account Main.OnStart checks for.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;


using System.ServiceProcess;

using System.ServiceProcess;
using System.Management;

namespace DPService
{
    [RunInstaller(true)]
    public class ProjectInstaller:System.Configuration.Install.Installer
    {
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;


        private System.ComponentModel.IContainer components;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {

        }


        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The process installer sets the account and the service installer sets the name,
        /// description and start mode; both are added to Installers so they run together.
        /// </summary>
        private void InitializeComponent()
        {
            serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();

            serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            serviceProcessInstaller1.Password = null;
            serviceProcessInstaller1.Username = null;

            serviceInstaller1.Description = "Gestisce il sistema di protezione";
            serviceInstaller1.DisplayName = "Protection Service";
            serviceInstaller1.ServiceName = "DPService";
            serviceInstaller1.ServicesDependedOn = new string[] { ""};
            serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            serviceInstaller1.AfterInstall += new InstallEventHandler(serviceInstaller1_AfterInstall);

            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
                this.serviceProcessInstaller1,
                this.serviceInstaller1});

        }
        #endregion
    }
}
