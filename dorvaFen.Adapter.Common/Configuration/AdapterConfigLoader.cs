/*
 * Gives the adapter service typed access to its configuration file and manages that file's
 * lifecycle on disk. GetConfig opens the mapped file next to the adapter service image once and
 * caches it in _config; every property reads through that cached object, so edits on disk are seen
 * only after Reload, ReloadConfigFile or a migration clears the cache. Settings come back as
 * trimmed comma-split lists, booleans compared against "true", or parsed numbers, and two custom
 * sections are cast to their typed classes. PrepareConfigFile, MigrateConfigurationFile,
 * BackupConfigurationFile and RollbackConfigurationFile copy, merge and restore the file itself,
 * using the ".bak" suffix for backup copies.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;
using Dorvafen.DrabeNo.DataContracts.CertificateInformation;
using Dorvafen.DrabeNo.DataContracts.ServiceProviderInformation;

namespace dorvaFen.Adapter.Common.Configuration
{
    public class AdapterConfigLoader : BaseConfigLoader
    {
        /// <summary>
        /// Shared cache for every read in this class; GetConfig fills it when null, and
        /// ReloadConfigFile or a migration replace or clear it.
        /// </summary>
        private static System.Configuration.Configuration _config;
        /// <summary>
        /// Appended to a full file name, so a.config becomes a.config.bak; used by both migration
        /// and backup/rollback.
        /// </summary>
        private const string BackupFileNameSuffix = ".bak";
        public static CertificateInformationConfiguration GetCertificationInformationSection()
        {
            // The "as" cast gives null when the section is absent or of a different type, and both
            // cases end in the exception below.
            var config = GetConfig().GetSection("certificateInformation") as CertificateInformationConfiguration;

            if (config == null)
            {
                throw new ApplicationException("certificateInformation section missing from config " + (_config == null ? "_config is null" : _config.FilePath));
            }

            return config;
        }

        public static ServiceProviderIdentityConfigurationSection GetServiceProviderInformationSection()
        {
            // Same null-on-missing-or-wrong-type rule as the certificateInformation section.
            var config = GetConfig().GetSection("serviceProviderIdentityInformation") as ServiceProviderIdentityConfigurationSection;

            if (config == null)
            {
                throw new ApplicationException("serviceProviderIdentityInformation section missing from programData");
            }

            return config;
        }

        /// <summary>
        /// Each read builds a new list from the cached config. "A, B" gives ["A","B"], but empty
        /// items are kept, so "A,,B" gives ["A","","B"].
        /// </summary>
        public static List<string> MessageTypesForCreatedDateUpdate
        {
            get
            {
                var messageTypes = GetAppSetting(GetConfig(), "DorvafenAdapter.MessageTypesForCreatedDateUpdate");
                if (!string.IsNullOrEmpty(messageTypes))
                {
                    return messageTypes.Split(',').Select(i => i.Trim()).ToList();
                }
                else
                {
                    return new List<string>();
                }
            }
        }

        /// <summary>
        /// Same comma-split and trim rule as MessageTypesForCreatedDateUpdate; an empty or null
        /// setting gives an empty list.
        /// </summary>
        public static List<string> MessageTypesForSCIDValidationException
        {
            get
            {
                var messageTypes = GetAppSetting(GetConfig(), "DorvafenAdapter.MessageTypesForSCIDValidationException");
                if (!string.IsNullOrEmpty(messageTypes))
                {
                    return messageTypes.Split(',').Select(i => i.Trim()).ToList();
                }
                else
                {
                    return new List<string>();
                }
            }
        }

        /// <summary>
        /// Same comma-split and trim rule; an empty or null setting gives an empty list.
        /// </summary>
        public static List<string> MessageTypesForRemapException
        {
            get
            {
                var messageTypes = GetAppSetting(GetConfig(), "DorvafenAdapter.MessageTypesForRemapException");
                if (!string.IsNullOrEmpty(messageTypes))
                {
                    return messageTypes.Split(',').Select(i => i.Trim()).ToList();
                }
                else
                {
                    return new List<string>();
                }
            }
        }

        /// <summary>
        /// Same comma-split and trim rule, read from a StoreAndForward key rather than a
        /// DorvafenAdapter key.
        /// </summary>
        public static List<string> StoreAndForwardMessageTypeExceptions
        {
            get
            {
                var messageTypes = GetAppSetting(GetConfig(), "StoreAndForward.MessageTypeExceptions");
                if (!string.IsNullOrEmpty(messageTypes))
                {
                    return messageTypes.Split(',').Select(i => i.Trim()).ToList();
                }
                else
                {
                    return new List<string>();
                }
            }
        }

        public static string DorvafenGatewayBindingName
        {
            get { return GetAppSetting(GetConfig(), "DorvafenAdapter.DorvafenGatewayBindingName"); }
        }

        public static bool UseLongRunningWcfConnections
        {
            get 
            {
                var result = GetAppSetting(GetConfig(), "FeatureToggle.UseLongRunningWcfConnections");
                // The match is case- and whitespace-insensitive, so " TRUE " is true, while "yes"
                // or "1" is false.
                return result.Trim().ToLower() == "true";
            }
        }

        public static bool StoreAndForwardEnabled
        {
            get 
            {
                var result = GetAppSetting(GetConfig(), "StoreAndForward.Enabled");
                return result.Trim().ToLower() == "true";
            }
        }

        public static bool MessageDebugEnabled
        {
            get
            {
                var result = GetAppSetting( GetConfig(), "MessageDebug.Enabled");
                return result.Trim().ToLower() == "true";
            }
        }

        public static string MessageDebugLocation
        {
            get
            {
                return GetAppSetting( GetConfig(), "MessageDebug.Location");
            }
        }

        public static string StoreAndForwardBindingName
        {
            get { return GetAppSetting(GetConfig(), "StoreAndForward.BindingName"); }
        }

        public static bool ConnectionKeepAlive
        {
            get 
            {
                var result = GetAppSetting(GetConfig(), "Connection.KeepAlive");
                return result.Trim().ToLower() == "true";
            }
        }

        public static double ConnectionResponseLimitInMSeconds
        {
            get 
            {
                // Double.Parse follows the current culture and throws FormatException on text that
                // is not a number; "4000" is passed to GetAppSetting as its third argument.
                return Double.Parse(GetAppSetting(GetConfig(), "Connection.ResponseLimit", "4000"));
            }
        }

        public static int ConnectionPersistenceInMinutes
        {
            get
            {
                // int.Parse throws FormatException on any non-integer value, such as "10.5".
                return int.Parse(GetAppSetting(GetConfig(), "Connection.PersistenceInMinutes", "10"));
            }
        }

        public static int ConnectionKeepAliveIntervalInSeconds
        {
            get
            {
                return int.Parse(GetAppSetting(GetConfig(), "Connection.KeepAliveIntervalInSeconds", "420"));
            }
        }

        public static int ConnectionTimerIntervalInSeconds
        {
            get
            {
                return int.Parse(GetAppSetting(GetConfig(), "Connection.TimerIntervalInSeconds", "60"));
            }
        }

        /// <summary>
        /// Rereads the file from GetConfigFileLocation even when ReloadConfigFile had pointed the
        /// cache at another path.
        /// </summary>
        public static void Reload()
        {
            GetConfig(reload: true);
        }

        public static System.Configuration.Configuration GetConfig(bool reload = false)
        {
            // Opens the file on the first call or when reload is set; otherwise the cached object
            // is returned, including one set by ReloadConfigFile.
            if (_config == null || reload)
                _config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = GetConfigFileLocation() }, ConfigurationUserLevel.None);
            return _config;
        }

        public static string GetConfigFileLocation()
        {
            // Joins the directory that GetServiceImagePath returns for the adapter service with
            // the configured file name.
            return System.IO.Path.Combine(GetServiceImagePath(EnumConstants.DORVAFEN_SERVICE_NAME_ADAPTER), EnumConstants.DORVAFEN_SERVICE_CONFIG_FILE);
        }

        /// <summary>
        /// Acts only when the target file is missing, so an existing config is never overwritten.
        /// If sourcePath has no config either, nothing is copied and no error is raised.
        /// </summary>
        public static void PrepareConfigFile(string sourcePath)
        {
            var targetPath = GetConfigFileLocation();
            var sourceConfig = System.IO.Path.Combine(sourcePath, EnumConstants.DORVAFEN_SERVICE_CONFIG_FILE);
            if (!System.IO.File.Exists(targetPath))
            {
                // Runs before the copy so the target folder exists when File.Copy writes into it.
                PrepareProgramDataFolder(EnumConstants.ADAPTER_PROGDATA_FOLDER);
                if (System.IO.File.Exists(sourceConfig))
                {
                    System.IO.File.Copy(sourceConfig, targetPath);
                }
            }
        }

        /// <summary>
        /// Migrates the existing configuration file by looking in ProgramData\dorvaFenAdapter\Updater folder for the file adapter.backup.config
        /// </summary>
        /// <returns>True if the backup file is found and configuration file is migrated</returns>
        /// <exception cref="Exception">thrown if old config is found but new config is not installed or the programData folder is not accessible</exception>
        public static bool MigrateConfigurationFile()
        {
            // Resolves to CommonApplicationData, then the adapter folder, then the updater folder,
            // then adapter.backup.config.
            var programDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), EnumConstants.ADAPTER_PROGDATA_FOLDER);
            var updaterFolder = Path.Combine(programDataFolder, EnumConstants.UPDATER_PROGDATA_FOLDER);
            return MigrateConfigurationFile(Path.Combine(updaterFolder, "adapter.backup.config"));
        }

        /// <summary>
        /// Returns false with no change when srcFile is absent. Otherwise it merges selected parts
        /// of srcFile into the installed config. Every required-section check runs before the
        /// single Save, so a thrown exception leaves the installed file unchanged.
        /// </summary>
        public static bool MigrateConfigurationFile(string srcFile)
        {
            //if the old config exists then migrate
            if (System.IO.File.Exists(srcFile))
            {
                //if the new configuration is not in place then stop and throw exception
                if (!System.IO.File.Exists(GetConfigFileLocation()))
                {
                    throw new Exception("new config not found in expected location " + GetConfigFileLocation());
                }

                //load both files
                XmlDocument srcDoc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities that the file
                // refers to.
                srcDoc.XmlResolver = null;
                using (var srcReader = System.IO.File.OpenText(srcFile))
                {
                    srcDoc.Load(srcReader);
                }
                XmlDocument destDoc = new XmlDocument();
                destDoc.XmlResolver = null;
                destDoc.Load(GetConfigFileLocation());

                //replace certificateInformation section in dest with source
                var srcNode = srcDoc.SelectSingleNode("//certificateInformation");
                var destNode = destDoc.SelectSingleNode("//certificateInformation");
                if (srcNode == null) throw new Exception("cannot migrate config as no certificateInformation block found in original config");
                if (destNode == null) throw new Exception("cannot migrate config as no certificateInformation block found in new config");
                // ImportNode is needed because a node owned by srcDoc cannot be inserted into
                // destDoc directly.
                var importedNode = destDoc.ImportNode(srcNode, true);
                // ReplaceChild works only when destNode is a direct child of the root element; a
                // deeper match makes it throw.
                destDoc.DocumentElement.ReplaceChild(importedNode, destNode);
                
                //replace serviceProviderIdentityInformation section in dest with source
                srcNode = srcDoc.SelectSingleNode("//serviceProviderIdentityInformation");
                destNode = destDoc.SelectSingleNode("//serviceProviderIdentityInformation");
                if (srcNode == null) throw new Exception("cannot migrate config as no serviceProviderIdentityInformation block found in original config");
                if (destNode == null) throw new Exception("cannot migrate config as no serviceProviderIdentityInformation block found in new config");
                importedNode = destDoc.ImportNode(srcNode, true);
                destDoc.DocumentElement.ReplaceChild(importedNode, destNode);

                //replace storeAndForward section in dest with source
                srcNode = srcDoc.SelectSingleNode("//storeAndForward");
                destNode = destDoc.SelectSingleNode("//storeAndForward");
                if (srcNode == null) throw new Exception("cannot migrate config as no storeAndForward block found in original config");
                if (destNode == null) throw new Exception("cannot migrate config as no storeAndForward block found in new config");
                importedNode = destDoc.ImportNode(srcNode, true);
                destDoc.DocumentElement.ReplaceChild(importedNode, destNode);

                //change type attribute in storeAndForward\providers\add element to the StoreAndForwardFileProvider in the dorvaFen.Adapter.StandardAdapter namespace
                destNode = destDoc.SelectSingleNode("//storeAndForward/providers/add");
                // Rewrites the provider type only when its value contains
                // "dorvafen.drabenoadapter" in any letter case; other provider types are left as
                // migrated.
                if (destNode!=null && destNode.Attributes != null && destNode.Attributes["type"] != null &&
                    destNode.Attributes["type"].Value.ToLower().Contains("dorvafen.drabenoadapter"))
                {
                    destNode.Attributes["type"].Value = "dorvaFen.Adapter.StandardAdapter.StoreAndForward.StoreAndForwardFileProvider, Dorvafen.DrabeNoAdapter.StandardAdapter";
                }

                // replace value of DorvafenAdapter.MessageTypesForSCIDValidationException in dest by source
                srcNode = srcDoc.SelectSingleNode("//appSettings/add[@key='DorvafenAdapter.MessageTypesForSCIDValidationException']");
                destNode = destDoc.SelectSingleNode("//appSettings/add[@key='DorvafenAdapter.MessageTypesForSCIDValidationException']");
                // The source value is copied only when both files have this appSettings entry and
                // the source entry has a value attribute.
                if (srcNode != null && destNode != null && srcNode.Attributes != null && srcNode.Attributes["value"] != null)
                {
                    destNode.Attributes["value"].Value = srcNode.Attributes["value"].Value;
                }

                // replace value of StoreAndForward.MessageTypeExceptions in dest by source
                srcNode = srcDoc.SelectSingleNode("//appSettings/add[@key='StoreAndForward.MessageTypeExceptions']");
                destNode = destDoc.SelectSingleNode("//appSettings/add[@key='StoreAndForward.MessageTypeExceptions']");
                // Copied under the same conditions as the previous appSettings entry.
                if (srcNode != null && destNode != null && srcNode.Attributes != null && srcNode.Attributes["value"] != null)
                {
                    destNode.Attributes["value"].Value = srcNode.Attributes["value"].Value;
                }
                
                // replace system.net section of config (if present) in dest with source
                srcNode = srcDoc.SelectSingleNode("//system.net");
                destNode = destDoc.SelectSingleNode("//system.net");
                // Optional section: when either file lacks system.net, the installed section, if
                // any, stays as it is.
                if (srcNode != null && destNode != null)
                {
                    var sslNode = destDoc.ImportNode(srcNode, true);
                    destDoc.DocumentElement.ReplaceChild(sslNode, destNode);
                }

                //save the dest file, its already in the base file
                destDoc.Save(GetConfigFileLocation());
                
                //rename src out
                string backupDir = Path.GetDirectoryName(srcFile);
                var fileName = Path.GetFileName(srcFile);
                // GetDirectoryName gives null for a root path, and combining with an empty string
                // leaves just the file name.
                if (backupDir == null)
                {
                    backupDir = string.Empty;
                }
                // For example, adapter.backup.config becomes adapter.backup.config.bak in the same
                // folder.
                var backupFile = Path.Combine(backupDir, fileName + BackupFileNameSuffix);
                if (System.IO.File.Exists(backupFile))
                {
                    // File.Move throws when the destination exists, so an older .bak is deleted
                    // first.
                    System.IO.File.Delete(backupFile);
                }
                System.IO.File.Move(srcFile, backupFile);
                
                //force next reload
                _config = null;

                return true;
            }
            return false;
        }

        public static void BackupConfigurationFile() {
            var configFilePath = GetConfigFileLocation();
            var backupFilePath = configFilePath + BackupFileNameSuffix;
            // Overwrites any earlier backup, so only the latest copy is kept.
            System.IO.File.Copy(configFilePath, backupFilePath, true);
        }

        public static void RollbackConfigurationFile() {
            var configFilePath = GetConfigFileLocation();
            // Requires an earlier BackupConfigurationFile; without the .bak file, File.Copy
            // throws.
            System.IO.File.Copy(configFilePath + BackupFileNameSuffix, configFilePath, true);
        }

        public static void ReloadConfigFile(string configPath)
        {
            // Points the shared cache at configPath until Reload or a migration replaces it.
            // GetConfigFileLocation still returns the service path.
            _config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = configPath }, ConfigurationUserLevel.None);
        }
    }
}
