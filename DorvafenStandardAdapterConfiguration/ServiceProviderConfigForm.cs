/*
 * Runs the service-provider configuration step. The user picks a user type, can import a
 * certificate into the Windows store, selects one private certificate and manages a list of entity
 * IDs. The constructor reads the adapter config file to restore the user type, the matching entity
 * IDs and the last used certificate thumbprint, then lists store certificates and applies
 * StartupOptions. Shared state lives in fields: healthIdCode and supportedHealthIdCode follow the
 * radio buttons, entityIds backs the ID list box, and x509Certificate2Collection is indexed in
 * step with lbCertificates. Saving reloads the config, replaces every service-provider entry with
 * one per entity ID, then hides this form and shows ServiceTestForm modally.
 */
namespace Dorvafen.StandardAdapter.Configuration.UI
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;
    using dorvaFen.Adapter.Common.Helpers;
    using System.IO;
    using System.Windows.Forms;
    using Dorvafen.StandardAdapter;
    using System.Xml;
    using System.Xml.XPath;
    using dorvaFen.Adapter.Common.Configuration;

    public partial class ServiceProviderConfigForm : Form
    {
        /// <summary>
        /// Filled from the Windows store in the same order as the lbCertificates items, so a list
        /// box index is used directly as an index into this collection.
        /// </summary>
        private X509Certificate2Collection x509Certificate2Collection;
        /// <summary>
        /// Bound by reference to EntityIdListBox; on save each ID becomes one service-provider
        /// entry.
        /// </summary>
        private List<string> entityIds = new List<string>();
        /// <summary>
        /// Both documents are loaded from the same config path: adapterConfig is reloaded and
        /// edited on save, while dorvaFenAdapterConfig is only read at startup.
        /// </summary>
        private XmlDocument adapterConfig = new XmlDocument();
        private XmlDocument dorvaFenAdapterConfig = new XmlDocument();
        private StartupOptions _startupOptions;
        private const int TIME_OUT = 10000;
        private XmlNode adapterServiceProvidersNode;
        private XmlNode serviceProviderIdentityInformation;
        private XmlNode dorvaFenServiceProviderIdentityInformation;
        private XmlNode dorvaFenServiceProvidersNode;
        string willUseDorvafenConfig = "Yes";
        string _healthIdCodeFromConfig = string.Empty;
        string _supportedHealthIdFromConfig = string.Empty;

        /// <summary>
        /// Thumbprint of the first configured service-provider entry, used to preselect a
        /// certificate when none was imported in this session.
        /// </summary>
        private string thumbprint = "";
        private string storeType = "";
        private string storePath = "";

        /// <summary>
        /// Thumbprint of a certificate imported in this session; when set it takes precedence over
        /// thumbprint for preselection.
        /// </summary>
        string addedCertThumb = string.Empty;
        /// <summary>
        /// Zero means no type is chosen and is saved as an empty attribute, as is a zero
        /// supportedHealthIdCode for the plain Pharmacy and Prescriber types.
        /// </summary>
        int healthIdCode;
        int supportedHealthIdCode;

        public ServiceProviderConfigForm(StartupOptions startupOptions)
        {
            InitializeComponent();

            // Must run before SetInitialHealthCodeType and LoadDorvafenConfigValues, which both
            // read the codes it fills.
            LoadHealthIdentityCodeFromConfig();

            if (!string.IsNullOrEmpty(_healthIdCodeFromConfig))
                healthIdCode = int.Parse(_healthIdCodeFromConfig);

            // The supported code is only taken for MedChart; for other types it stays zero.
            if (healthIdCode == (int)HealthIdCodeType.MedChart && !string.IsNullOrEmpty(_supportedHealthIdFromConfig))
                supportedHealthIdCode = int.Parse(_supportedHealthIdFromConfig);

            // Setting a radio button here raises RdbPharmacy_CheckedChanged, which sets
            // healthIdCode and supportedHealthIdCode from the chosen button: the same codes that
            // selected it.
            SetInitialHealthCodeType();
            // Runs after the radio button is set, so the entity ID filter uses the restored
            // healthIdCode; later radio changes do not reload the list.
            LoadDorvafenConfigValues();
            InitializeForm();

            LogHelper.Configure();
            // Runs last so startup options can select a newly installed certificate and add an ID
            // to lists already loaded from config.
            BindStartupOptions(startupOptions);
        }

        /// <summary>
        /// Checks at most one radio button; if the codes match none of the four combinations (for
        /// example zero when the config had no type), nothing is checked and Next asks for a user
        /// type.
        /// </summary>
        private void SetInitialHealthCodeType()
        {
            if (healthIdCode == (int)HealthIdCodeType.Pharmacy) rdbPharmacy.Checked = true;
            else if (healthIdCode == (int)HealthIdCodeType.Prescriber) rdbPrescriber.Checked = true;
            else if (healthIdCode == (int)HealthIdCodeType.MedChart && supportedHealthIdCode == (int)HealthIdCodeType.Pharmacy) rdbMedchartPharmacy.Checked = true;
            else if (healthIdCode == (int)HealthIdCodeType.MedChart && supportedHealthIdCode == (int)HealthIdCodeType.Prescriber) rdbMedchartPrescriber.Checked = true;
        }

        private void InitializeForm()
        {
            // This runs after LoadDorvafenConfigValues, so the storeType read from config is always
            // replaced with WindowsStore, and that is the value the save writes.
            storeType = CertificateHelper.CertificateStoreType.WindowsStore.ToString();
            try
            {
                x509Certificate2Collection = CertificateHelper.GetPrivateCertificatesFromWindowsStore();
            }
            catch (Exception ex)
            {
                DisplayErrorMessage("There was an error loading the dorvaFen security settings");
                LogHelper.WriteException(ex, "[CONFIG] ");
            }
            // Reads the store again and binds the list box, preselecting the configured thumbprint
            // if it is present.
            GetCertificatesFromWindowStore();
        }

        private void BindStartupOptions(StartupOptions startupOptions)
        {
            _startupOptions = startupOptions;
            chkUpdateCertOnGateway.Checked = _startupOptions.Gateway;

            if (!string.IsNullOrEmpty(_startupOptions.CertificateFilePath)
                && !string.IsNullOrEmpty(_startupOptions.CertificatePassword))
            {
                // Installs from the command-line path and password; the thumbprint is kept so the
                // rebound list selects the new certificate.
                var cert = CertificateHelper.InstallCertificateToWindowsStore(
                    _startupOptions.CertificateFilePath,
                    _startupOptions.CertificatePassword);
                addedCertThumb = cert.Thumbprint;
                GetCertificatesFromWindowStore();
            }

            // The ID is skipped if it is already listed in any letter case (the save writes IDs in
            // upper case), so repeated unattended runs add no duplicates.
            if (!string.IsNullOrEmpty(_startupOptions.EntityId)
                && !entityIds.Exists(id => string.Equals(id, _startupOptions.EntityId, StringComparison.OrdinalIgnoreCase)))
            {
                AddUser(_startupOptions.EntityId);
            }

            // Only self-service mode goes on to choose a type and save without user input.
            if (_startupOptions.Mode != StartupMode.SelfService)
            {
                return;
            }

            // Each assignment can raise RdbPharmacy_CheckedChanged, so the codes follow Type; a
            // Type that is neither value unchecks both plain buttons and leaves a checked MedChart
            // button as it was.
            rdbPharmacy.Checked = _startupOptions.Type == ProviderType.Dispenser;
            rdbPrescriber.Checked = _startupOptions.Type == ProviderType.Prescriber;
            // Called directly with null arguments; the save still needs a user type and a selected
            // certificate, otherwise it shows an error instead of moving on.
            SaveButton_Click(this, null);
        }




        /// <summary>
        /// Used for every load and save failure; the caller logs the exception itself.
        /// </summary>
        private void DisplayErrorMessage(string message)
        {
            ShowMessage(string.Format("{0}" + Environment.NewLine + "Please view the Application Event Log for more detail", message));

        }

        #region config file load and generation methods

        /// <summary>
        /// Only the first element child of validServiceProviders is read, so its type codes stand
        /// for the whole file; an empty attribute leaves the code at zero. A missing file disables
        /// the whole form.
        /// </summary>
        private void LoadHealthIdentityCodeFromConfig()
        {
            try
            {
                string configLocation = AdapterConfigLoader.GetConfigFileLocation();

                if (File.Exists(configLocation))
                {
                    dorvaFenAdapterConfig.Load(configLocation);
                    dorvaFenServiceProvidersNode = dorvaFenAdapterConfig.SelectSingleNode("//validServiceProviders");

                    // If the document has no validServiceProviders node, SelectSingleNode returns
                    // null and this loop throws into the catch below.
                    foreach (var dorvaFenNode in dorvaFenServiceProvidersNode.ChildNodes)
                    {
                        var element = dorvaFenNode as XmlElement;

                        if (element != null)
                        {
                            _healthIdCodeFromConfig = element.GetAttribute("healthIdentityCode");
                            _supportedHealthIdFromConfig = element.GetAttribute("supportedHealthIdentityCodes");
                            break;
                        }
                    }
                }
                else
                {
                    ShowMessage("config file not found at expected location:" + configLocation);
                    Enabled = false;
                }
            }
            catch (Exception e)
            {
                DisplayErrorMessage("There was an error loading the dorvaFen security settings");
                LogHelper.WriteException(e, "[CONFIG] ");
            }
        }

        /// <summary>
        /// Rebuilds the certificate list, showing each certificate's common name and expiry date,
        /// and chooses which item to preselect.
        /// </summary>
        private void BindCertificatesListBox()
        {
            int selectedIndex = -1;
            lbCertificates.Items.Clear();
            foreach (X509Certificate2 cert in x509Certificate2Collection)
            {
                string certSubject = cert.Subject;
                string preFix = "CN=";
                // For example "CN=Example Pharmacy, O=Org, C=AU": "CN=" is at 0, the remainder is
                // "Example Pharmacy, O=Org, C=AU", the comma is at 16, giving "Example Pharmacy".
                int index = certSubject.IndexOf(preFix);

                if (index >= 0)
                {
                    certSubject = certSubject.Substring(index + preFix.Length);
                }

                index = certSubject.IndexOf(",");
                // With no comma, or a comma at position 0, the whole remainder is kept.
                if (index <= 0) index = certSubject.Length;

                certSubject = certSubject.Substring(0, index);

                // A certificate imported in this session wins; only when none was imported is the
                // configured thumbprint matched. If neither matches, selectedIndex stays -1 and
                // nothing is selected.
                if (!String.IsNullOrEmpty(addedCertThumb)
                    && addedCertThumb == cert.Thumbprint)
                {
                    selectedIndex = x509Certificate2Collection.IndexOf(cert);
                }
                else if (String.IsNullOrEmpty(addedCertThumb)
                    && thumbprint == cert.Thumbprint)
                {
                    selectedIndex = x509Certificate2Collection.IndexOf(cert);
                }
                else if (x509Certificate2Collection.Count == 0)
                {
                    selectedIndex = -1;
                }

                // Items are added in collection order, keeping both indexes equal; the expiry from
                // NotAfter is shown as day/month/year, e.g. "Example Pharmacy - 31/12/2030".
                lbCertificates.Items.Add(certSubject + " - " + cert.NotAfter.ToString("dd/MM/yyyy"));
            }
            lbCertificates.Enabled = true;
            lbCertificates.SelectedIndex = selectedIndex;

        }

        /// <summary>
        /// On failure the assignment never happens, so the previous collection and list stay as
        /// they were.
        /// </summary>
        private void GetCertificatesFromWindowStore()
        {
            try
            {
                x509Certificate2Collection = CertificateHelper.GetPrivateCertificatesFromWindowsStore();
                BindCertificatesListBox();
            }
            catch (Exception ex)
            {
                DisplayErrorMessage("There was an error loading the installed certificates");
                LogHelper.WriteException(ex, "[CONFIG] ");
            }
        }

        /// <summary>
        /// With populateListBox true every entry's entityID would also be appended to entityIds;
        /// the save passes false, only to reload adapterConfig and the thumbprint.
        /// </summary>
        private void LoadAdapterConfigValues(bool populateListBox)
        {
            try
            {
                string configLocation = AdapterConfigLoader.GetConfigFileLocation();

                if (File.Exists(configLocation))
                {
                    // Load replaces any earlier content of adapterConfig, so each save starts from
                    // the file as it is on disk.
                    adapterConfig.Load(configLocation);
                    adapterServiceProvidersNode = adapterConfig.SelectSingleNode("//validServiceProviders");

                    if (adapterServiceProvidersNode.ChildNodes.Count > 0 && adapterServiceProvidersNode.ChildNodes[0].NodeType == XmlNodeType.Element)
                    {
                        thumbprint = adapterServiceProvidersNode.ChildNodes[0].Attributes["certificateThumbprint"].Value;
                    }
                }


                if (populateListBox)
                {
                    // This loop runs even when the file was missing, so
                    // adapterServiceProvidersNode is not guaranteed to be set here; the catch
                    // handles any failure.
                    foreach (XmlNode node in adapterServiceProvidersNode.ChildNodes)
                    {
                        entityIds.Add(((XmlElement)node).GetAttribute("entityID"));
                    }
                }

            }
            catch (Exception e)
            {
                DisplayErrorMessage("There was an error loading the Browser Adpater security settings");
                LogHelper.WriteException(e, "[CONFIG] ");
            }
        }

        #endregion


        /// <summary>
        /// A certificate must be chosen before IDs can be added.
        /// </summary>
        private void AddUserButton_Click(object sender, EventArgs e)
        {
            if (lbCertificates.SelectedIndex < 0)
            {
                ShowMessage("Please select a installed windows certificate before adding user.");
                return;
            }

            var adduser = new AddUser();
            if (adduser.ShowDialog() == DialogResult.OK)
            {
                // The dialog text is added as typed; unlike the startup path there is no check
                // against existing IDs here.
                AddUser(adduser.txtEntityId.Text);
            }
        }
        /// <summary>
        /// Shared by the dialog and startup paths; rebinding and SetButton keep the list box and
        /// the Remove and Next buttons in line with the list.
        /// </summary>
        private void AddUser(string entityId)
        {
            entityIds.Add(entityId);

            RefreshListBox();
            SetButton();
        }


        private void ShowMessage(string message)
        {
            MessageBox.Show(message, "Service Provider Configuration");
        }
        private void RemoveUserButton_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected; RemoveAt then throws and the empty
            // catch leaves the list unchanged.
            int removeAt = EntityIdListBox.SelectedIndex;
            try
            {
                entityIds.RemoveAt(removeAt);
            }
            catch
            {
            }
            RefreshListBox();
            SetButton();

        }

        /// <summary>
        /// Clearing DataSource first forces a rebind; a List&lt;string&gt; raises no change events,
        /// so assigning the same instance again would not show edits.
        /// </summary>
        private void RefreshListBox()
        {
            EntityIdListBox.DataSource = null;
            EntityIdListBox.DataSource = entityIds;
        }

        /// <summary>
        /// Requires one of the four user types; otherwise it shows an error and changes nothing.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            if (rdbPharmacy.Checked || rdbPrescriber.Checked || rdbMedchartPrescriber.Checked || rdbMedchartPharmacy.Checked)
            {
                try
                {
                    // Reloads adapterConfig from disk, discarding edits left by an earlier save
                    // attempt in this session.
                    LoadAdapterConfigValues(false);

                    // Relies on list and collection indexes matching; with no selection the index
                    // is -1 and the exception reaches the catch before the document is touched.
                    string certificateThumbprint = x509Certificate2Collection[lbCertificates.SelectedIndex].Thumbprint;
                    // Zero codes become empty strings: Pharmacy saves an empty
                    // supportedHealthIdCodes, while MedChart with Prescriber saves both numbers.
                    string userHealthIdCode = healthIdCode != 0 ? healthIdCode.ToString() : string.Empty;
                    string supportedHealthIdCodes = supportedHealthIdCode != 0 ? supportedHealthIdCode.ToString() : string.Empty;

                    adapterServiceProvidersNode = adapterConfig.SelectSingleNode("//validServiceProviders");
                    serviceProviderIdentityInformation = adapterConfig.SelectSingleNode("//serviceProviderIdentityInformation");

                    // All existing entries are dropped, including any that were not listed because
                    // their healthIdentityCode differed from the chosen type; only the IDs in
                    // entityIds are written back.
                    ConfigurationSettings.RemoveChildren(adapterServiceProvidersNode);

                    // storeType is always the WindowsStore value set in InitializeForm, and
                    // storePath is cleared.
                    serviceProviderIdentityInformation.Attributes["storeType"].Value = storeType;
                    serviceProviderIdentityInformation.Attributes["storePath"].Value = "";


                    // Only the first entry gets "true" and every later one "false"; all entries
                    // share one certificate and one set of type codes, and IDs are upper-cased.
                    string first = "true";
                    foreach (string entityID in entityIds)
                    {
                        ConfigurationSettings.AddUser(adapterServiceProvidersNode, adapterConfig, entityID.ToUpper(),
                            first, certificateThumbprint, userHealthIdCode, supportedHealthIdCodes);
                        first = "false";
                    }


                    // The edited in-memory adapterConfig is passed on to ServiceTestForm.
                    NavigateToServiceTestForm();

                }
                catch (Exception ex)
                {
                    DisplayErrorMessage("There was an error saving your configuration settings");
                    LogHelper.WriteException(ex, "[CONFIG] ");
                }
            }
            else
            {
                MessageBox.Show("Please select dorvaFen user type.",
                    "Service Provider Configuration",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }



        }

        /// <summary>
        /// Hides this form, shows ServiceTestForm modally, and closes this form only after the test
        /// form is dismissed.
        /// </summary>
        private void NavigateToServiceTestForm()
        {
            // Stays null when no certificate is selected.
            X509Certificate2 cert = null;
            if (lbCertificates.SelectedIndex >= 0)
            {
                cert = x509Certificate2Collection[lbCertificates.SelectedIndex];
            }

            Hide();
            new ServiceTestForm(
                adapterConfig,
                chkUpdateCertOnGateway.Checked,
                cert,
                _startupOptions).ShowDialog();
            Close();

        }

        /// <summary>
        /// After a successful import the new thumbprint is recorded before rebinding, so the list
        /// selects that certificate.
        /// </summary>
        private void btnInstallCertificate_Click(object sender, EventArgs e)
        {
            var certificateImport = new CertificateImport();
            if (certificateImport.ShowDialog() == DialogResult.OK)
            {
                addedCertThumb = certificateImport.AddedCertThumbPrint;
                GetCertificatesFromWindowStore();
            }
        }

        /// <summary>
        /// Mirrors the chosen certificate in the Step 4 label; cleared when nothing is selected.
        /// </summary>
        private void lbCertificates_SelectedIndexChanged(object sender, EventArgs e)
        {
            lblSelectedCert.Text = lbCertificates.SelectedItem != null ? lbCertificates.SelectedItem.ToString() : string.Empty;
        }

        /// <summary>
        /// Restores the entity ID list, keeping only entries whose healthIdentityCode text equals
        /// healthIdCode as a decimal string, and reads storeType and the first entry's thumbprint.
        /// </summary>
        private void LoadDorvafenConfigValues()
        {
            try
            {
                string configLocation = AdapterConfigLoader.GetConfigFileLocation();

                if (File.Exists(configLocation))
                {
                    dorvaFenAdapterConfig.Load(configLocation);
                    dorvaFenServiceProvidersNode = dorvaFenAdapterConfig.SelectSingleNode("//validServiceProviders");
                    dorvaFenServiceProviderIdentityInformation = dorvaFenAdapterConfig.SelectSingleNode("//serviceProviderIdentityInformation");
                    storeType = dorvaFenServiceProviderIdentityInformation.Attributes["storeType"].Value;

                    if (dorvaFenServiceProvidersNode.ChildNodes.Count > 0 && dorvaFenServiceProvidersNode.ChildNodes[0].NodeType == XmlNodeType.Element)
                    {
                        thumbprint = dorvaFenServiceProvidersNode.ChildNodes[0].Attributes["certificateThumbprint"].Value;
                    }

                    // Cleared before refilling so a reload does not duplicate IDs.
                    entityIds.Clear();

                    foreach (XmlNode node in dorvaFenServiceProvidersNode.ChildNodes)
                    {
                        if (node.NodeType == XmlNodeType.Element
                            && ((XmlElement)node).GetAttribute("healthIdentityCode") == healthIdCode.ToString())
                            entityIds.Add(((XmlElement)node).GetAttribute("entityID"));
                    }
                }

                // Binding happens even when the file is missing, leaving an empty list and
                // disabled Remove and Next buttons.
                EntityIdListBox.DataSource = entityIds;

                RefreshListBox();
                SetButton();
            }
            catch (Exception e)
            {
                DisplayErrorMessage("There was an error loading the dorvaFen security settings");
                LogHelper.WriteException(e, "[CONFIG] ");
            }
        }

        /// <summary>
        /// Next and Remove are enabled only while at least one entity ID exists, so the button
        /// cannot start a save with an empty list.
        /// </summary>
        private void SetButton()
        {
            if (entityIds.Count > 0)
            {
                RemoveUserButton.Enabled = true;
                SaveButton.Enabled = true;
            }
            else
            {
                RemoveUserButton.Enabled = false;
                SaveButton.Enabled = false;
            }
        }

        /// <summary>
        /// Shared by all four radio buttons and raised both for the button being unchecked and the
        /// one being checked; the first checked button in this order sets the codes, and if none is
        /// checked they keep their values.
        /// </summary>
        private void RdbPharmacy_CheckedChanged(object sender, EventArgs e)
        {
            if (rdbPharmacy.Checked)
            {
                SetHealthCodeIds((int)HealthIdCodeType.Pharmacy);
            }
            else if (rdbPrescriber.Checked)
            {
                SetHealthCodeIds((int)HealthIdCodeType.Prescriber);
            }
            else if (rdbMedchartPrescriber.Checked)
            {
                SetHealthCodeIds((int)HealthIdCodeType.MedChart, (int)HealthIdCodeType.Prescriber);
            }
            else if (rdbMedchartPharmacy.Checked)
            {
                SetHealthCodeIds((int)HealthIdCodeType.MedChart, (int)HealthIdCodeType.Pharmacy);
            }

        }

        /// <summary>
        /// Same flow as the file import, using the PKI copy dialog.
        /// </summary>
        private void btnInstallPkiCertificate_Click(object sender, EventArgs e)
        {
            var certificateImport = new PKICertificateImport();
            if (certificateImport.ShowDialog() == DialogResult.OK)
            {
                addedCertThumb = certificateImport.AddedCertThumbPrint;
                GetCertificatesFromWindowStore();
            }
        }

        /// <summary>
        /// In self-service mode the form stays hidden when shown, because the constructor has
        /// already run the save.
        /// </summary>
        private void ServiceProviderConfigForm_Shown(object sender, EventArgs e)
        {
            if (_startupOptions.Mode == StartupMode.SelfService)
                Hide();
        }

        /// <summary>
        /// The second code defaults to zero, which clears a MedChart supported type when a plain
        /// type is chosen.
        /// </summary>
        private void SetHealthCodeIds(int healthCodeId, int supportedHealthIdCodeId = 0)
        {
            healthIdCode = healthCodeId;
            supportedHealthIdCode = supportedHealthIdCodeId;
        }
    }
}
