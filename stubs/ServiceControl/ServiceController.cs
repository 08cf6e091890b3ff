// Stand-in for the Windows service control manager (a host this machine lacks; Mono's own
// ServiceController throws NotImplementedException). Services are registered as Windows keeps
// them, under HKLM\SYSTEM\CurrentControlSet\Services\<name> with DisplayName and ImagePath, and
// run as "mono-service -l:LOCK -d:FOLDER -n:NAME IMAGEPATH"; a service is running while the
// process whose id is in its lock file lives (starting for its first seconds). Only what the
// configuration tool calls is here.
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4
    }

    public class ServiceController : IDisposable
    {
        public const string ServicesKey = @"SYSTEM\CurrentControlSet\Services";
        private const string MonoServiceRunner = "/usr/lib/mono/4.5/mono-service.exe";
        private static readonly TimeSpan StartTime = TimeSpan.FromSeconds(5);

        private readonly string _serviceName;

        public ServiceController(string name)
        {
            _serviceName = name;
        }

        public ServiceControllerStatus Status
        {
            get
            {
                ImagePath();
                if (ProcessId() == 0)
                {
                    return ServiceControllerStatus.Stopped;
                }
                // mono-service writes the lock before the service's OnStart has run, which can't be
                // seen from outside: the first seconds count as starting.
                return DateTime.Now - File.GetLastWriteTime(LockFile) < StartTime ? ServiceControllerStatus.StartPending : ServiceControllerStatus.Running;
            }
        }

        /// <summary>
        /// The lock file mono-service keeps the service's process id in.
        /// </summary>
        private string LockFile
        {
            get
            {
                var name = new string(_serviceName.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
                return Path.Combine(Path.GetTempPath(), name + ".lock");
            }
        }

        /// <summary>
        /// Registers a service as "sc create" does.
        /// </summary>
        public static void Create(string name, string imagePath, string displayName)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ServicesKey + "\\" + name))
            {
                key.SetValue("DisplayName", displayName);
                key.SetValue("ImagePath", imagePath);
            }
        }

        public void Start()
        {
            string imagePath = ImagePath();
            if (ProcessId() > 0)
            {
                throw new InvalidOperationException("Service " + _serviceName + " is already running.");
            }
            File.Delete(LockFile);

            // The runner behind the mono-service script, which cannot pass a name with spaces;
            // it stays in the foreground, so it is left running as the service's process.
            var startInfo = new ProcessStartInfo("mono", string.Format("{0} -l:\"{1}\" -d:\"{2}\" \"-n:{3}\" \"{4}\"", MonoServiceRunner, LockFile, Path.GetDirectoryName(imagePath), _serviceName, imagePath))
            {
                UseShellExecute = false
            };
            Process.Start(startInfo).Dispose();
        }

        /// <summary>
        /// Signals the service's process to stop (mono-service then calls OnStop) and waits for it
        /// to end.
        /// </summary>
        public void Stop()
        {
            ImagePath();
            int pid = ProcessId();
            if (pid <= 0)
            {
                throw new InvalidOperationException("Service " + _serviceName + " is not running.");
            }
            using (Process kill = Process.Start(new ProcessStartInfo("kill", "-TERM " + pid) { UseShellExecute = false }))
            {
                kill.WaitForExit();
            }
            WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            var waited = Stopwatch.StartNew();
            while (Status != desiredStatus)
            {
                if (waited.Elapsed > timeout)
                {
                    throw new TimeoutException("Service " + _serviceName + " did not reach " + desiredStatus + ".");
                }
                Thread.Sleep(250);
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The registered image; an unregistered name throws, as Windows does.
        /// </summary>
        private string ImagePath()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ServicesKey + "\\" + _serviceName))
            {
                var imagePath = key == null ? null : key.GetValue("ImagePath") as string;
                if (string.IsNullOrEmpty(imagePath))
                {
                    throw new InvalidOperationException("Service " + _serviceName + " was not found on computer '.'.");
                }
                return imagePath;
            }
        }

        /// <summary>
        /// The id in the lock file while that process lives, else 0.
        /// </summary>
        private int ProcessId()
        {
            int pid;
            if (File.Exists(LockFile) && int.TryParse(File.ReadAllText(LockFile).Trim(), out pid) && Directory.Exists("/proc/" + pid))
            {
                return pid;
            }
            return 0;
        }
    }
}
