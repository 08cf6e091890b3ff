/*
 * Installs a certificate from a PKI store file in two steps. List opens the file with the password
 * and shows each certificate's simple name and expiry date. Install then reloads the selected
 * certificate by its thumbprint, checks for a private key and installs it into the Windows store.
 * The _certificates array and the list box share indices, so Install depends on List having filled
 * both from the same store; Enter triggers List, not Install.
 */
namespace Dorvafen.StandardAdapter.Configuration.UI
{
    using System;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;
    using System.Windows.Forms;
    using dorvaFen.Adapter.Common.Helpers;

    /// <summary>
    /// Installs a service provider certificate, with its private key, from a PKI store file.
    /// </summary>
    public partial class PKICertificateImport : Form
    {
        /// <summary>
        /// Holds the certificates in the same order as the lbCertificates items; it starts empty
        /// and is reset to empty when the store cannot be opened.
        /// </summary>
        private X509Certificate2[] _certificates = new X509Certificate2[0];

        public PKICertificateImport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Thumbprint of the certificate installed by this dialog.
        /// </summary>
        public string AddedCertThumbPrint { get; private set; }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    txtStoreFile.Text = dialog.FileName;
                }
            }
        }

        private void btnList_Click(object sender, EventArgs e)
        {
            // Clears first, so a failed or empty listing leaves no stale entries, and
            // SelectedIndex falls back to -1.
            lbCertificates.Items.Clear();
            if (!File.Exists(txtStoreFile.Text))
            {
                ShowMessage("The PKI store file was not found.");
                return;
            }

            try
            {
                _certificates = CertificateHelper.GetPKICertificates(txtStoreFile.Text, txtPassword.Text);
            }
            catch (Exception ex)
            {
                _certificates = new X509Certificate2[0];
                ShowMessage("The PKI store could not be opened.");
                LogHelper.WriteException(ex, "[CONFIG] ");
            }

            foreach (var certificate in _certificates)
            {
                // Each item reads "<simple name> - dd/MM/yyyy", with the name taken from the
                // subject.
                lbCertificates.Items.Add(certificate.GetNameInfo(X509NameType.SimpleName, false) + " - " + certificate.NotAfter.ToString("dd/MM/yyyy"));
            }
        }

        private void btnInstall_Click(object sender, EventArgs e)
        {
            if (lbCertificates.SelectedIndex < 0)
            {
                ShowMessage("Please select a certificate to install.");
                return;
            }

            try
            {
                // Re-reads the store by the selected thumbprint, using the current file and
                // password text, because the install needs the private key; a null result or a
                // certificate without a key stops here with a message.
                var certificate = CertificateHelper.GetPKICertificate(_certificates[lbCertificates.SelectedIndex].Thumbprint, txtStoreFile.Text, txtPassword.Text);
                if (certificate == null || !certificate.HasPrivateKey)
                {
                    ShowMessage("The private key of the certificate could not be read from the PKI store.");
                    return;
                }
                AddedCertThumbPrint = CertificateHelper.InstallCertificateToWindowsStore(certificate, txtPassword.Text).Thumbprint;
            }
            catch (Exception ex)
            {
                ShowMessage("The certificate could not be installed.");
                LogHelper.WriteException(ex, "[CONFIG] ");
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void ShowMessage(string message)
        {
            MessageBox.Show(message, "Install PKI certificate");
        }
    }
}
