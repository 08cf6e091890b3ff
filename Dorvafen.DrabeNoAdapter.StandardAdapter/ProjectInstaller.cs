/*
 * Registers two automatically started Windows services that run as LocalSystem and, when
 * installation commits, imports an encryption certificate and launches the configuration program.
 * The Committed handler needs a .pfx or .p12 file and password.txt in a fixed folder. It installs
 * the first certificate with that password, writes the thumbprint into the adapter configuration
 * file and deletes the password file. A missing piece or an exception is only written to the event
 * log, so installation still completes. Commit runs the base commit first, which raises Committed,
 * and then starts the configuration executable.
 */
namespace dorvaFen.Adapter.StandardAdapter
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Configuration.Install;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceProcess;
    using System.Xml;
    using dorvaFen.Adapter.Common.Helpers;
    using dorvaFen.Adapter.Common.Configuration;

    [System.ComponentModel.RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        // Service Registries
        private const string SERVICES_REGISTRY_KEY = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\";
        private const string DORVAFEN_ADAPTER_SERVICE = "dorvaFen Standard Adapter Service";
        private const Int32 STORE_NAME = 6;

        public ProjectInstaller()
        {
            InitializeComponent();
            this.Committed += new InstallEventHandler(ProjectInstaller_Committed);
        }

        private void ProjectInstaller_Committed(object sender, InstallEventArgs e)
        {
            try
            {
                string certFolderLocation = @"C:\dorvafen\certificate";
                string password = string.Empty;

                string passwordFile = Path.Combine(certFolderLocation, "password.txt");

                if (Directory.Exists(certFolderLocation) && File.Exists(passwordFile))
                {
                    // GetFiles returns full paths, which Path.Combine below returns unchanged
                    // because they are rooted; the extension match is case-sensitive.
                    IEnumerable<string> certsFiles = Directory.GetFiles(certFolderLocation).Where(s => s.EndsWith(".pfx") || s.EndsWith(".p12"));
                    password = File.ReadAllText(passwordFile);
                    if (certsFiles.Count() > 0)
                    {
                        // When several certificate files exist, only the first one in directory
                        // listing order is installed.
                        X509Certificate2 dorvafenCertificate = CertificateHelper.InstallCertificateToWindowsStore(Path.Combine(certFolderLocation, certsFiles.First()), password);

                        SaveConfigurationEncryptionThumbprint(dorvafenCertificate.Thumbprint);

                        //Delete password.txt for security reasons
                        File.Delete(Path.Combine(certFolderLocation, "password.txt"));
                    }
                    else
                    {
                        EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Encryption certificate file does not exist.", EventLogEntryType.Error);
                    }
                }
                else
                {
                    EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Certificate folder and Password file do not exist.", EventLogEntryType.Error);
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining steps but is not rethrown, so a failed
                // certificate import does not roll back the install.
                EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, ex.Message, EventLogEntryType.Error);
            }
        }

        public override void Commit(IDictionary savedState)
        {
            // Raises Committed, so the certificate handler has finished before the configuration
            // program is started.
            base.Commit(savedState);

            // The program path is built by plain concatenation, so targetdir has to end with a
            // directory separator.
            string targetDirPath = Context.Parameters["targetdir"];

            // Action to launch configuration
            Process.Start(string.Format(@"{0}dorvaFen configuration.exe", targetDirPath));
        }

        /// <summary>
        /// this method will save the thumbprint of the certificate into the adapter service configuration file
        /// </summary>
        /// <param name="thumbprint"></param>
        private void SaveConfigurationEncryptionThumbprint(string thumbprint)
        {
            string location = AdapterConfigLoader.GetConfigFileLocation();
            // When the configuration file is absent, the thumbprint is not saved and nothing is
            // logged.
            if (File.Exists(location))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(location);
                // Only the first child of the certificates element is updated, and it is marked as
                // the default certificate.
                XmlNode node = doc.SelectSingleNode("//certificateInformation/certificates");
                XmlNode item = node.ChildNodes[0];

                item.Attributes["thumbprint"].Value = thumbprint;
                item.Attributes["isDefault"].Value = "true";

                doc.Save(location);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            serviceInstaller2 = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            serviceProcessInstaller1.Password = null;
            serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            serviceInstaller1.Description = "Provides connectivity with the dorvaFen Gateway to perform service operations.";
            serviceInstaller1.DisplayName = "Dorvafen Standard Adapter Service";
            serviceInstaller1.ServiceName = "Dorvafen Standard Adapter Service";
            serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // serviceInstaller2
            // 
            serviceInstaller2.Description = "Stores outgoing dorvaFen messages locally to be later forwarded to the dorvaFen Gateway when connection becomes available.";
            serviceInstaller2.DisplayName = "Dorvafen Standard Adapter Store & Forward Service";
            serviceInstaller2.ServiceName = "Dorvafen Standard Adapter Store & Forward Service";
            serviceInstaller2.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            Installers.AddRange(new System.Configuration.Install.Installer[] {
            serviceProcessInstaller1,
            serviceInstaller1,
            serviceInstaller2});
        }

        private System.ComponentModel.IContainer components;
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;
        /// <summary>
        /// Its service name matches the one StoreAndForwardServiceHost sets for itself.
        /// </summary>
        private System.ServiceProcess.ServiceInstaller serviceInstaller2;
        #endregion
    }
}
