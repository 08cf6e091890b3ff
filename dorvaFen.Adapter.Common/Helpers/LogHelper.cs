/*
 * Static wrapper that sends info, warning, error and exception messages to a single log4net logger
 * named AdapterLogger. Configure loads the log4net settings from the application's configuration
 * file, and log4net writes nothing until it has been configured. LogIncomingMessage bypasses the
 * logger and writes raw content straight to a file.
 */
using System;
using System.IO;

using System.Security.Cryptography;
using System.Security;
using System.Security.Cryptography.X509Certificates;

using log4net;

namespace dorvaFen.Adapter.Common.Helpers
{
    public class LogHelper
    {
        static private readonly ILog _adapterLog = LogManager.GetLogger("AdapterLogger");

        public static void Configure()
        {
            log4net.Config.XmlConfigurator.Configure();
        }

        public static void WriteInfo(string msg)
        {
            _adapterLog.Info(msg);
        }

        public static void WriteError(string msg)
        {
            _adapterLog.Error(msg);
        }

        public static void WriteWarning(string msg)
        {
            _adapterLog.Warn(msg);
        }

        public static void WriteException(Exception ex)
        {
            _adapterLog.Error(ex.Message, ex);
        }

        public static void WriteException(Exception ex, string extraInfo)
        {
            _adapterLog.Error(extraInfo, ex);
        }

        public static void WriteTiming(string operation, string subject, TimeSpan ts)
        {
            // For example, operation "Decrypt", subject "message" and 1.234 s give "Decrypt -
            // message in: 00:00:01.2340000".
            _adapterLog.Info(string.Format("{0} - {1} in: {2}", operation, subject, ts));
        }

        public static void LogIncomingMessage(string content, string fullFilename)
        {
            // StreamWriter with only a path overwrites any existing file and writes UTF-8.
            using (StreamWriter sw = new StreamWriter(fullFilename))
            {
                sw.Write(content);
            }
        }
    }
}
