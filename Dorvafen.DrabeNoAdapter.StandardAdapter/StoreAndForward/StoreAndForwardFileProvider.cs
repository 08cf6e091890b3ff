/*
 * Implements store and forward with files. Outgoing messages are serialized into XML files in a
 * Messages folder, and a periodic ForwardMessages pass resends them when the gateway answers
 * pings. For each file, the pass parses identifiers from the filename, deserializes the message,
 * pings with the sender id and sends through the shared AdapterCore. ArchiveFile then deletes sent
 * files, moves rejected ones to Errors, or leaves the rest for the next pass. Each outcome is
 * appended to a daily XML activity log, and a static retry table limits resends of files older
 * than 72 hours.
 */
namespace dorvaFen.Adapter.StandardAdapter.StoreAndForward
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.Xml;
    using dorvaFen.Adapter.Common;
    using dorvaFen.Adapter.Common.Helpers;
    using dorvaFen.Adapter.StandardAdapter.Helpers;
    using Dorvafen.DrabeNo.DataContracts;
    using Dorvafen.DrabeNoAdapter;

    public class StoreAndForwardFileProvider : StoreAndForwardProvider
    {
        /// <summary>
        /// Outcome of one forwarding attempt: Complete deletes the file, Error moves it to the
        /// error folder, and UnChanged leaves it to be tried again on the next pass.
        /// </summary>
        private enum ArchiveMethod { Complete, Error, UnChanged }
        /// <summary>
        /// Failed-attempt counts per conversation id, recorded only for messages older than 72
        /// hours; static, so shared by all instances and replaced by each Initialize call.
        /// </summary>
        private static Dictionary<Guid, int> _retryTracker;

        private const string FileFilter = "*.xml";

        /// <summary>
        /// Cap on tracked conversations; once it is reached no new entries are added, and an
        /// untracked conversation keeps being treated as a first late attempt.
        /// </summary>
        private const int MaxTrackSize = 20000;

        private const string LogPfx = "[SF] ";

        /// <summary>
        /// Used both to ping the gateway and to resend stored messages.
        /// </summary>
        private AdapterCore _core;

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name, config);
            // Both settings are required; a missing or empty value stops initialization with a
            // configuration error.
            if (string.IsNullOrEmpty(config["messageStorePath"]))
            {
                throw new ConfigurationErrorsException("messageStorePath must be set to the appropriate value");
            }

            if (string.IsNullOrEmpty(config["intervalInSeconds"]))
            {
                throw new ConfigurationErrorsException("intervalInSeconds must be set to the appropriate value");
            }

            this.BasePath = Path.GetFullPath(config["messageStorePath"]);
            // A value that is not an integer makes Convert throw; the service host uses this
            // number as its forwarding interval.
            this.IntervalInSeconds = Convert.ToInt32(config["intervalInSeconds"]);

            // Must follow the BasePath assignment, because every store path is derived from it.
            InitialiseDirectories();

            _retryTracker = new Dictionary<Guid, int>();

            _core = new AdapterCore(true);
        }

        private void InitialiseDirectories()
        {
            if (!Directory.Exists(this.BasePath))
            {
                Directory.CreateDirectory(this.BasePath);
            }
            if (!Directory.Exists(this.MessageStorePath))
            {
                Directory.CreateDirectory(this.MessageStorePath);
            }
            if (!Directory.Exists(this.LogStorePath))
            {
                Directory.CreateDirectory(this.LogStorePath);
            }
            if (!Directory.Exists(this.ErrorStorePath))
            {
                Directory.CreateDirectory(this.ErrorStorePath);
            }
        }

        public override void LogActivity(string prescriptionScid, string prescriptionGuid, ActivityType activityType, string filename, string errorMessage)
        {
            // LogFilePath changes with the local day, so entries go to a new file each day; the
            // whole document is loaded and saved again for every entry.
            XmlDocument doc = IOHelper.GetLogFile(LogFilePath);

            XmlElement entry = doc.CreateElement("Activity");

            XmlElement scid = doc.CreateElement("Scid");
            XmlElement guid = doc.CreateElement("Guid");
            XmlElement type = doc.CreateElement("ActivityType");
            XmlElement file = doc.CreateElement("Filename");
            XmlElement date = doc.CreateElement("Date");

            scid.InnerText = prescriptionScid;
            guid.InnerText = prescriptionGuid;
            type.InnerXml = activityType.ToString();
            file.InnerText = filename;
            date.InnerXml = DateTime.Now.ToString();

            entry.AppendChild(scid);
            entry.AppendChild(guid);
            entry.AppendChild(type);
            entry.AppendChild(file);
            entry.AppendChild(date);

            // Only failed sends get an Error element; for other activity types errorMessage is
            // ignored.
            if (activityType == ActivityType.SendFailed)
            {
                XmlElement err = doc.CreateElement("Error");
                err.InnerText = errorMessage;
                entry.AppendChild(err);
            }

            doc.DocumentElement.AppendChild(entry);
            doc.Save(LogFilePath);
        }

        public override void StoreMessage(DorvafenAdapterMessage message, string messageType, string conversationId, string destinationId)
        {
            var document = new XmlDocument();
            // The payload must be well-formed XML, otherwise LoadXml throws and nothing is stored.
            document.LoadXml(message.Payload);

            //Find SCID and GUID in the body of the message
            var uidNode = document.SelectSingleNode(".//*[local-name()='SCID']");
            
            // Matching on local-name() ignores namespaces; the first SCID element anywhere in the
            // payload is used, or an empty string when there is none.
            string scid = uidNode != null ? uidNode.InnerText : string.Empty;

            uidNode = document.SelectSingleNode(".//*[local-name()='GUID']");
            Guid guid;
            if (uidNode != null)
            {
                // GUID text that is not in a GUID format throws here; a missing element stores
                // Guid.Empty instead.
                guid = new Guid(uidNode.InnerText);
            }
            else
            {
                guid = Guid.Empty;
            }

            string msgSerialized = SerializationHelper.SerializeMessage(message);

            string filename = IOHelper.GetFilename(this.MessageStorePath, messageType, scid, guid, conversationId, destinationId);
            // Rejects any generated filename that resolves outside the Messages folder, for
            // example one whose identifier text contains .. segments.
            if (!IsInsideMessageStore(filename))
            {
                throw new InvalidFileNameException("message filename is outside the message store.");
            }
            // A file of the same name is left as is, so storing the same message twice writes and
            // logs it only once.
            if (!File.Exists(filename))
            {
                File.WriteAllText(filename, msgSerialized);
                LogActivity(scid, guid.ToString(), ActivityType.Stored, filename, null);
            }
        }

        public override bool IsDorvafenGatewayAvailable(string senderNo)
        {
            List<PingResult> pingResults = new List<PingResult>();
            bool running = true;
            try
            {
                // The gateway counts as available only when at least two ping results come back
                // and all of them succeed; one success with one failure, or a single success, both
                // give false.
                pingResults.AddRange(_core.PingWithSenderId(senderNo));
                foreach (var result in pingResults)
                {
                    //if at least one ping fails then gateway is not available, therefore running false
                    if (!result.IsSuccessful)
                    {
                        running = false;
                    }
                }
                if (pingResults.Count < 2)
                {
                    running = false;
                }
            }
            catch (Exception ex)
            {
                // A ping exception is logged and reported as unavailable instead of being thrown.
                LogHelper.WriteException(ex, LogPfx + @"Ping failed " + senderNo);
                running = false;
            }
            return running;
        }

        public override void ForwardMessages()
        {
            DorvafenAdapterMessage msg;
            string[] parts;
            string prescriptionGuid = string.Empty;
            string prescriptionScid = string.Empty;
            Guid conversationId = Guid.Empty;
            string errorMessage = string.Empty;

            // Nothing happens when the Messages folder is missing or holds no .xml files.
            if (IsMessageStoreAvailable() && IsMessagesToForward())
            {
                // ToList fixes the file set at the start of the pass, oldest creation time first;
                // files stored during the pass wait for the next one.
                foreach (var file in GetStoredMessages().ToList())
                {
                    var archiveMethod = ArchiveMethod.UnChanged;
                    // Local time, converted to UTC at each use so it can be compared with the
                    // file's UTC write time.
                    var attemptSendUtc = DateTime.Now;
                    // Nothing of the previous file carries over to this one.
                    prescriptionScid = prescriptionGuid = errorMessage = string.Empty;
                    conversationId = Guid.Empty;
                    try
                    {
                        LogHelper.WriteInfo(LogPfx + "processing: " + file.Name);
                        // Both checks throw IOException on failure, which the general catch
                        // handles by leaving the file in place and counting a retry.
                        DemandIOPermissions();
                        DemandIOPermissions(file);

                        // Filename fields used: index 1 is the SCID, index 2 the prescription GUID
                        // and index 3 the conversation id; fewer than four fields sends the file
                        // to the error folder.
                        parts = IOHelper.GetFilenameParameters(file.Name);
                        if (parts == null || parts.Length < 4)
                        {
                            throw new InvalidFileNameException("invalid message filename specification.  " + file.Name);
                        }
                        try
                        {
                            // The prescription GUID is parsed only as a check.
                            new Guid(parts[2]);
                            conversationId = new Guid(parts[3]);
                        }
                        catch (Exception)
                        {
                            throw new InvalidFileNameException("guids in filename invalid.");
                        }
                        // send and outbound message
                        prescriptionScid = parts[1];
                        prescriptionGuid = parts[2];
                        msg = SerializationHelper.DeserializeMessage(File.ReadAllText(file.FullName));
                        // An empty conversation id is treated as an error, and the file moves to
                        // the error folder without any send.
                        if (conversationId == Guid.Empty)
                        {
                            archiveMethod = ArchiveMethod.Error;
                            errorMessage = "conversation Guid has empty guid.";
                        }
                        else if (msg != null)
                        {
                            //Check if the gateway is available by pinging the gateway
                            if (IsDorvafenGatewayAvailable(msg.Header.Sender.OrganisationID))
                            {
                                LogHelper.WriteInfo(LogPfx + "ping active: " + file.Name + " " + msg.Header.Sender.OrganisationID);

                                // The file's last write time serves as its creation time for the
                                // 72-hour age check.
                                if (RetryResendMessage(conversationId, attemptSendUtc.ToUniversalTime(), file.LastWriteTimeUtc))
                                {
                                    // When the send throws, the lines after it are skipped and the
                                    // catch blocks below decide what happens to the file.
                                    _core.SendDorvafenMessageWithSenderId(msg.Payload, msg.Header.MessageType, new Guid(msg.Header.ConversationID), msg.Header.Sender.OrganisationID, msg.Header.Receiver.OrganisationID);
                                    archiveMethod = ArchiveMethod.Complete;
                                    LogHelper.WriteInfo(LogPfx + "resend ok: " + file.Name);
                                }
                                else
                                {
                                    archiveMethod = ArchiveMethod.Error;
                                    errorMessage = "message too old or exceeded retry limit.";
                                    LogHelper.WriteInfo(LogPfx + "not resending due to limit exceeded: " + file.Name);
                                }
                                // Reached both after a send and after giving up, so the count
                                // starts afresh if the conversation id appears again.
                                RemoveRetryCount(conversationId);
                            }
                            else
                            {
                                archiveMethod = ArchiveMethod.UnChanged;
                                LogHelper.WriteInfo(LogPfx + "nothing done. leaving unchanged: " + file.Name);
                                // continue still runs the finally block, so the file is logged as
                                // SendFailed with an empty error and left for the next pass.
                                continue;
                            }
                        }
                        else
                        {
                            archiveMethod = ArchiveMethod.Error;
                            errorMessage = "deserialised message is null.";
                            LogHelper.WriteInfo(LogPfx + errorMessage + " removing file: " + file.Name);
                        }
                    }
                    catch (InvalidFileNameException ex)
                    {
                        errorMessage = ex.Message + @"|" + ex.Source;
                        archiveMethod = ArchiveMethod.Error;
                        LogHelper.WriteException(ex, LogPfx + file.Name);
                    }
                    catch (FaultException<ServiceFault> ex)
                    {
                        // E00001 faults count as a retryable failure: the count is raised and the
                        // exception rethrown, so the finally logs the file as unchanged and the
                        // rest of this pass is abandoned.
                        if (ex.Detail.Code == Common.ErrorCodes.E00001)
                        {
                            IncrementRetryCount(conversationId, attemptSendUtc.ToUniversalTime(), file.LastWriteTimeUtc);
                            throw;
                        }
                        // Any other service fault moves the file to the error folder and drops its
                        // retry count.
                        errorMessage = ex.Message + @"|" + ex.Source + @"|" + ex.Detail;
                        RemoveRetryCount(conversationId);
                        archiveMethod = ArchiveMethod.Error;
                        LogHelper.WriteException(ex, LogPfx + file.Name);
                    }
                    catch (Exception ex)
                    {
                        errorMessage = ex.Message + @"|" + ex.Source;

                        // if a service.faultexception<servicefault>, then archive the message as an error. server has received this.
                        if(ex.GetType() == typeof(FaultException<ServiceFault>))
                        {
                            RemoveRetryCount(conversationId);
                            archiveMethod = ArchiveMethod.Error;
                        }
                        else
                        {
                            // Any other exception, such as an IO, deserialization or communication
                            // failure, leaves the file for the next pass and raises its retry
                            // count when the file is older than 72 hours.
                            IncrementRetryCount(conversationId, attemptSendUtc.ToUniversalTime(), file.LastWriteTimeUtc);
                            archiveMethod = ArchiveMethod.UnChanged;
                        }

                        LogHelper.WriteException(ex, LogPfx + file.Name);
                    }
                    finally
                    {
                        // Runs for every file that enters the try block, including the continue
                        // and rethrow paths; an exception from ArchiveFile itself leaves the loop.
                        ArchiveFile(prescriptionScid, prescriptionGuid, file, archiveMethod, errorMessage);
                    }
                }
            }
        }

        /// <summary>
        /// use to checker whether resend again
        /// </summary>
        /// <param name="conversationGuid"></param>
        /// <param name="attemptSendUtc"></param>
        /// <param name="fileCreatedUtc"></param>
        /// <returns></returns>
        private bool RetryResendMessage(Guid conversationGuid, DateTime attemptSendUtc, DateTime fileCreatedUtc)
        {
            // Try and resend a message.  It has not turned 72 hours old
            if((attemptSendUtc - fileCreatedUtc).TotalHours < 72)
            {
                return true;
            }
            else
            {
                // message is more then 72 hours.  An hour passed automatically.

                // if decided to post, try a max of 5 more times 
                if (!_retryTracker.ContainsKey(conversationGuid))
                {
                    // this is the first time trying to send this message
                    return true;
                }
                else if (_retryTracker[conversationGuid] < 5)
                {
                    // can still retry to post
                    return true;
                }
                else
                {
                    // cannot post. return false
                }
            }
            // Example: a file last written 80 hours ago is sent while untracked and again at
            // counts 1 to 4, each failure adding one; after five failed late sends the count is 5
            // and the file goes to the error folder.
            return false;
        }

        private void IncrementRetryCount(Guid conversationGuid, DateTime attemptSendUtc, DateTime fileCreatedUtc)
        {
            // Failures within the first 72 hours are not counted, so the five-attempt limit starts
            // only once a message is that old.
            if ((attemptSendUtc - fileCreatedUtc).TotalHours >= 72)
            {
                // message is more then 72 hours.  An hour passed automatically.

                if (!_retryTracker.ContainsKey(conversationGuid))
                {
                    if (_retryTracker.Count < MaxTrackSize)
                    {
                        // this is the first time an unsuccessful attempt
                        _retryTracker[conversationGuid] = 1;
                    }
                }
                else
                {
                    // record second and further unsuccessful attempt
                    _retryTracker[conversationGuid]++;
                }
            }
        }

        private void RemoveRetryCount(Guid conversationGuid)
        {
            // remove the key if it exists
            if (_retryTracker.ContainsKey(conversationGuid))
            {
                _retryTracker.Remove(conversationGuid);
            }
        }

        private void ArchiveFile(string scid, string guid, FileInfo file, ArchiveMethod archiveMethod, string errorMessage)
        {
            switch (archiveMethod)
            {
                case StoreAndForwardFileProvider.ArchiveMethod.UnChanged:
                    // The file stays in Messages; only a SendFailed entry is logged.
                    this.LogActivity(scid, guid, ActivityType.SendFailed, file.FullName, errorMessage);
                    break;
                case StoreAndForwardFileProvider.ArchiveMethod.Error:
                    string errFilename = Path.Combine(this.ErrorStorePath, file.Name);
                    // An existing file of the same name in the error folder is replaced, because
                    // MoveTo fails when the target exists.
                    if (File.Exists(errFilename)) File.Delete(errFilename);
                    file.MoveTo(errFilename);
                    // After MoveTo the FileInfo points to the new location, so the log records the
                    // error-folder path.
                    this.LogActivity(scid, guid, ActivityType.SendFailed, file.FullName, errorMessage);
                    break;
                case StoreAndForwardFileProvider.ArchiveMethod.Complete: 
                    file.Delete();
                    // Logs the original path, which the FileInfo still holds after Delete.
                    this.LogActivity(scid, guid, ActivityType.SendCompleted, file.FullName, null);
                    break;
                default:
                    break;
            }
        }

        public override bool IsMessagesToForward()
        {
            var filenames = Directory.GetFiles(MessageStorePath, FileFilter);

            return filenames.Length > 0;
        }

        private IEnumerable<FileInfo> GetStoredMessages()
        {
            var filenames = Directory.GetFiles(this.MessageStorePath, FileFilter, SearchOption.TopDirectoryOnly);
            var files = new List<FileInfo>();
            foreach (String s in filenames)
                files.Add(new FileInfo(s));

            return files.OrderBy(f => f.CreationTime);
        }

        private bool IsMessageStoreAvailable()
        {
            return Directory.Exists(this.MessageStorePath);
        }

        private bool IsInsideMessageStore(string path)
        {
            // The root is made to end with a separator, so a sibling such as Messages2 does not
            // pass a prefix test against Messages; the comparison ignores case.
            string root = Path.GetFullPath(this.MessageStorePath);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void DemandIOPermissions(FileInfo file)
        {
            // A read-only message file is rejected with the E99025 IOException before any send is
            // tried.
            if (file.IsReadOnly)
            {
                throw new IOException(ErrorCodes.E99025 + " - " + ErrorMessages.E99025);
            }
        }

        /// <summary>
        /// Probes each store folder for write access before every file; the first folder that fails
        /// stops the remaining checks.
        /// </summary>
        private void DemandIOPermissions()
        {
            DemandIOPermission(BasePath);
            DemandIOPermission(MessageStorePath);
            DemandIOPermission(ErrorStorePath);
            DemandIOPermission(LogStorePath);
        }

        private void DemandIOPermission(string directory)
        {
            // The probe file has a .txt extension, so it does not match the *.xml filter used to
            // find messages.
            var file = Path.Combine(directory, String.Format("{0}.txt", DateTime.Now.ToString("ddMMMMyyyy_HHmmtt")));
            try
            {
                var f = File.CreateText(file);
                f.WriteLine("Test");
                f.Close();
                File.Delete(file);
            }
            catch (Exception e)
            {
                // A failure to create, write or delete the probe becomes an E99025 IOException,
                // with the original exception kept as the inner exception.
                throw new IOException(ErrorCodes.E99025 + " - " + ErrorMessages.E99025, e);
            }
        }
    }

    /// <summary>
    /// Marks filename and path problems so ForwardMessages moves the file to the error folder
    /// instead of retrying it.
    /// </summary>
    internal class InvalidFileNameException : Exception
    {
        public InvalidFileNameException()
            : base()
        {
        }

        public InvalidFileNameException(string message)
            : base(message)
        {
        }
    }
}
