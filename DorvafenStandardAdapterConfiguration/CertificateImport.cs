/*
 * Lets the user pick a .pfx or .p12 file and its password, then installs that certificate into the
 * Windows store through CertificateHelper. On success the dialog closes with DialogResult.OK and
 * exposes the new thumbprint in AddedCertThumbPrint. A missing file or a CryptographicException
 * keeps the dialog open with a message, so the caller should read the thumbprint only after an OK
 * result.
 */
namespace Dorvafen.StandardAdapter.Configuration.UI
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Windows.Forms;
    using dorvaFen.Adapter.Common.Helpers;

    /// <summary>
    /// Installs a service provider certificate with its private key from a .pfx/.p12 file.
    /// </summary>
    public partial class CertificateImport : Form
    {
        public CertificateImport()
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
                dialog.Filter = "Certificate files (*.pfx;*.p12)|*.pfx;*.p12";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    txtCertificateFile.Text = dialog.FileName;
                }
            }
        }

        private void btnInstall_Click(object sender, EventArgs e)
        {
            // Checks the path first, so a wrong path gets its own message and never reaches the
            // certificate helper.
            if (!File.Exists(txtCertificateFile.Text))
            {
                ShowMessage("The certificate file was not found.");
                return;
            }

            try
            {
                AddedCertThumbPrint = CertificateHelper.InstallCertificateToWindowsStore(txtCertificateFile.Text, txtPassword.Text).Thumbprint;
            }
            catch (CryptographicException ex)
            {
                // A CryptographicException is shown as a password problem and logged with the
                // [CONFIG] prefix, and AddedCertThumbPrint is not assigned.
                ShowMessage("The certificate could not be opened. Please check the password.");
                LogHelper.WriteException(ex, "[CONFIG] ");
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void ShowMessage(string message)
        {
            MessageBox.Show(message, "Install certificate");
        }
    }
}
