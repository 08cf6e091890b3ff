/*
 * Static helpers for subclasses that load settings from a config file kept in the machine-wide
 * application data folder, under CommonApplicationData\subFolder\fileName.
 * GetProgramDataConfiguration builds that path with GetProgramDataFilePath and opens it as a
 * mapped exe configuration. GetAppSetting then reads values from the file's appSettings section
 * through GetAppSettingsSection. PrepareProgramDataFolder creates the same folder, and
 * GetServiceImagePath looks up an installed Windows service by display name.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net.Security;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security.AccessControl;
using System.Security.Principal;

namespace dorvaFen.Adapter.Common.Configuration
{
    public abstract class BaseConfigLoader
    {
        protected static System.Configuration.Configuration GetProgramDataConfiguration(string subFolder, string fileName)
        {
            ExeConfigurationFileMap configFileMap = new ExeConfigurationFileMap { ExeConfigFilename = GetProgramDataFilePath(subFolder, fileName) };
            // ConfigurationUserLevel.None opens only the mapped file itself, with no per-user
            // roaming or local layer merged over it.
            return ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);
        }

        protected static AppSettingsSection GetAppSettingsSection(System.Configuration.Configuration config)
        {
            var section = config.GetSection("appSettings") as AppSettingsSection;

            if (section == null)
            {
                // Every GetAppSetting call passes through here, so a file without appSettings
                // fails any lookup, even one that has a default.
                throw new ApplicationException("appSettings section missing from config " + config.FilePath);
            }

            return section;
        }

        protected static string GetAppSetting(System.Configuration.Configuration config, string setting)
        {
            return GetAppSetting(config, setting, null);
        }

        protected static string GetAppSetting(System.Configuration.Configuration config, string setting, string defaultvalue)
        {
            var section = GetAppSettingsSection(config);

            var keyValueConfigurationElement = section.Settings[setting];

            // A null default marks the setting as required. GetAppSetting(config, "Port") throws
            // when Port is absent, while GetAppSetting(config, "Port", "8080") returns "8080". A
            // key that is present returns its stored value whatever default is given.
            if ((keyValueConfigurationElement == null) && (defaultvalue == null))
            {
                throw new Exception("setting value is null for " + setting );
            }

            if (keyValueConfigurationElement == null)
                return defaultvalue;

            return keyValueConfigurationElement.Value;
        }

        protected static string GetProgramDataFilePath(string subFolder, string fileName)
        {
            // The same folder-plus-file layout is used by PrepareProgramDataFolder, so a folder
            // prepared there holds the file this path points to.
            return System.IO.Path.Combine(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), subFolder), fileName);
        }

        // create the application data folder for the service
        protected static void PrepareProgramDataFolder(string subFolder)
        {
            string programData = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), subFolder);
            if (!System.IO.Directory.Exists(programData))
            {
                System.IO.Directory.CreateDirectory(programData);
            }
        }

        protected static string GetServiceImagePath(string serviceName)
        {
            ServiceController[] services = ServiceController.GetServices();
            // Find the first service whose display name contains the given name.
            var serv = services.FirstOrDefault(s => s.DisplayName != null && s.DisplayName.ToLower().Contains(serviceName.ToLower()));
            // Both names are lower-cased before Contains, so the match ignores case. A name that
            // matches no display name yields an empty string rather than null.
            if (serv != null)
            {
                return serv.ImageDirectory;
            }
            return string.Empty;
        }
    }
}
