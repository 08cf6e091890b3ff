/*
 * Reads management settings from the running executable's own config file, cached in a _config
 * separate from AdapterConfigLoader's. GetScheduleHours turns a comma-separated setting into
 * integers and throws on empty or non-numeric input.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace dorvaFen.Adapter.Common.Configuration
{
    public class ManagementConfigLoader : BaseConfigLoader
    {
        private static System.Configuration.Configuration _config;

        public static System.Configuration.Configuration GetConfig(bool reload = false)
        {
            if (_config == null || reload) {
                // OpenExeConfiguration with ConfigurationUserLevel.None opens the current
                // executable's config, not the mapped adapter file.
                _config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            }
            return _config;
        }

        public static string BindingName
        {
            get { return GetAppSetting(GetConfig(), "Management.BindingName"); }
        }

        public static string ServiceUrl
        {
            get { return GetAppSetting(GetConfig(), "Management.ServiceUrl"); }
        }

        public static string DnsIdentity
        {
            get { return GetAppSetting(GetConfig(), "Management.DnsIdentity"); }
        }

        /// <summary>
        /// For example, "2, 14" gives [2, 14]. Duplicates are kept and values are not
        /// range-checked, so 25 or -1 pass, while a trailing comma yields an empty item that fails
        /// parsing.
        /// </summary>
        public static List<int> GetScheduleHours(string setting)
        {
            List<int> hours = new List<int>();

            string scheduleHours = GetAppSetting(GetConfig(),setting);
            if (string.IsNullOrEmpty(scheduleHours))
            {
                throw new Exception(setting+" in plugins.config cannot be empty or missing");
            }

            foreach (var hourStr in scheduleHours.Split(',').Select(i => i.Trim()))
            {
                int number;
                if (!Int32.TryParse(hourStr, out number))
                {
                    throw new Exception(setting + " in plugins.config contains non numeric value " + hourStr);
                } else
                {
                    hours.Add(number);
                }
            }

            return hours;
        }

        public static void PrepareProgramDataFolder()
        {
            BaseConfigLoader.PrepareProgramDataFolder(EnumConstants.ADAPTER_PROGDATA_FOLDER);
        }
    }
}
