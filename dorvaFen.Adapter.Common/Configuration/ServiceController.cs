using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace dorvaFen.Adapter.Common.Configuration
{
    /// <summary>
    /// A registered Windows service as the registry keeps it under
    /// HKLM\SYSTEM\CurrentControlSet\Services: its display name and the folder of its image.
    /// </summary>
    public class ServiceController
    {
        private const string SERVICES_REGISTRY_KEY = @"SYSTEM\CurrentControlSet\Services";

        public string DisplayName { get; private set; }
        public string ImageDirectory { get; private set; }

        /// <summary>
        /// Every registered service; empty when nothing is registered.
        /// </summary>
        public static ServiceController[] GetServices()
        {
            var services = new List<ServiceController>();
            using (RegistryKey servicesKey = Registry.LocalMachine.OpenSubKey(SERVICES_REGISTRY_KEY))
            {
                if (servicesKey == null)
                {
                    return services.ToArray();
                }

                foreach (string name in servicesKey.GetSubKeyNames())
                {
                    using (RegistryKey serviceKey = servicesKey.OpenSubKey(name))
                    {
                        if (serviceKey == null)
                        {
                            continue;
                        }

                        services.Add(new ServiceController
                        {
                            DisplayName = serviceKey.GetValue("DisplayName") as string,
                            ImageDirectory = GetImageDirectory(serviceKey.GetValue("ImagePath") as string)
                        });
                    }
                }
            }
            return services.ToArray();
        }

        /// <summary>
        /// The folder of the executable in an image path, which may be quoted and followed by
        /// arguments, as in "C:\Program Files\app\svc.exe" -service.
        /// </summary>
        private static string GetImageDirectory(string imagePath)
        {
            if (string.IsNullOrEmpty(imagePath))
            {
                return string.Empty;
            }

            imagePath = imagePath.Trim();
            if (imagePath.StartsWith("\""))
            {
                int end = imagePath.IndexOf('"', 1);
                imagePath = end > 0 ? imagePath.Substring(1, end - 1) : imagePath.Substring(1);
            }
            else
            {
                int exe = imagePath.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                if (exe > 0)
                {
                    imagePath = imagePath.Substring(0, exe + 4);
                }
            }
            return Path.GetDirectoryName(imagePath) ?? string.Empty;
        }
    }
}
