/*
 * Supports a file-based message store. The XML activity log, with an Activities root element, is
 * created on first use and then loaded. Stored message file names are built from, and split back
 * into, underscore-separated fields.
 */
using System.IO;
using System.Xml;

namespace Dorvafen.DrabeNoAdapter
{
    static class IOHelper
    {
        /// <summary>
        /// Create Log File
        /// </summary>
        private static void CreateLogFile(string logFilePath)
        {
            XmlDocument newDoc = new XmlDocument();
            XmlDeclaration xmlDeclaration = newDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement xmlParentElement = newDoc.CreateElement("Activities");

            newDoc.InsertBefore(xmlDeclaration, newDoc.DocumentElement);
            newDoc.AppendChild(xmlParentElement);
            newDoc.Save(logFilePath);
        }

        /// <summary>
        /// Get Log File
        /// </summary>
        internal static XmlDocument GetLogFile(string logFilePath)
        {
            XmlDocument logFile = new XmlDocument();

            if (!File.Exists(logFilePath))
            {
                CreateLogFile(logFilePath);
            }

            logFile.Load(logFilePath);
            return logFile;
        }

        /// <summary>
        /// Get Filename
        /// </summary>
        internal static string GetFilename(string messageStorePath, string messageType, string prescriptionScid, System.Guid prescriptionGuid, string conversationId, string destinationId)
        {
            // Example: type A, SCID S, GUID G, conversation C and destination D give
            // A_S_G_C_D.xml. An underscore inside any field shifts the positions that
            // GetFilenameParameters reads.
            string filename = string.Format("{0}_{1}_{2}_{3}_{4}.xml", messageType, prescriptionScid, prescriptionGuid.ToString(), conversationId, destinationId);

            return Path.Combine(messageStorePath, filename);
        }

        internal static string[] GetFilenameParameters(string fullFilename)
        {
            try
            {
                string filename = new FileInfo(fullFilename).Name;
                string[] filenameParameters = filename.Split('_');
                // Parsing the third segment as a GUID only checks the name's shape. A name with
                // fewer than three segments, or a non-GUID there, makes the method return null.
                string prescriptionGuid = new System.Guid(filenameParameters[2]).ToString();

                return filenameParameters;
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
