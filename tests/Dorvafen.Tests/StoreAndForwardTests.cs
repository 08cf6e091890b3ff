/*
 * Drives the store-and-forward service end to end. Each test starts it and the gateway, then stops
 * the gateway so that AdapterCore's send fails with a ServiceFault and the message is written
 * under the Messages folder of the store root. The tests then restart the gateway and poll the
 * folders and the concatenated log files until the forward timer has sent, skipped or rejected the
 * stored file. Gateway state, app settings and extra files on the shared AdapterEnvironment are
 * put back in Dispose or in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.StandardAdapter;
using dorvaFen.Adapter.StandardAdapter.Helpers;
using Dorvafen.DrabeNo.DataContracts;
using Dorvafen.DrabeNoAdapter;
using Xunit;

namespace Dorvafen.Tests
{
    /// <summary>
    /// The store-and-forward host as its service starts it (provider from the storeAndForward
    /// section, WCF host, forward timer), fed by the adapter when the gateway is down.
    /// </summary>
    [Collection("Adapter")]
    public class StoreAndForwardTests : IDisposable
    {
        private readonly AdapterEnvironment _environment;
        private readonly AdapterCore _adapter;
        private readonly string _storePath;

        public StoreAndForwardTests(AdapterEnvironment environment)
        {
            _environment = environment;
            // Both services must be running before AdapterCore is created.
            _environment.StartStoreAndForward();
            _environment.StartGateway();
            _adapter = new AdapterCore(true);
            _storePath = Path.Combine(_environment.Root, "StoreAndForward");
        }

        public void Dispose()
        {
            // Most tests stop the gateway, so it is restarted here to leave it up for the next
            // test.
            _environment.StartGateway();
        }

        private string[] StoredFiles(string folder, string scid)
        {
            // Stored file names carry the SCID between underscores; the pattern matches only files
            // of that SCID.
            return Directory.GetFiles(Path.Combine(_storePath, folder), "*_" + scid + "_*.xml");
        }

        private string Log()
        {
            string logs = Path.Combine(_storePath, "Logs");
            // All log files are read and joined on every call, so a check sees entries from any
            // log file.
            return string.Concat(Directory.GetFiles(logs).Select(File.ReadAllText));
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls at most 150 times, 100 ms apart (about 15 seconds), and returns quietly on
            // timeout; the assertions that follow are what fail.
            for (int i = 0; i < 150 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
        }

        private FaultException<ServiceFault> SendWithGatewayDown(string scid)
        {
            _environment.StopGateway();
            return Assert.Throws<FaultException<ServiceFault>>(() => _adapter.SendDorvafenMessage(Messages.Prescription(scid), "DORVAFEN001", Guid.Empty, "GATEWAY"));
        }

        [Fact]
        public void HostServesItsStorePathsOverWcf()
        {
            var client = new ServiceClient<IStoreAndForward>("StoreAndForward");

            // Each path is the store root plus the folder name, ending in a directory separator.
            Assert.Equal(Path.Combine(_storePath, "Messages") + Path.DirectorySeparatorChar, client.Proxy.GetMessageStorePath());
            Assert.Equal(Path.Combine(_storePath, "Errors") + Path.DirectorySeparatorChar, client.Proxy.GetErrorStorePath());
            Assert.Equal(Path.Combine(_storePath, "Logs") + Path.DirectorySeparatorChar, client.Proxy.GetLogStorePath());
            client.Close();
        }

        [Fact]
        public void UnsentMessageIsStoredAndForwardedOnceTheGatewayIsBack()
        {
            string scid = _adapter.GenerateSCID();

            // E99016 is the fault returned when the send failed and the message was stored.
            Assert.Equal(ErrorCodes.E99016, SendWithGatewayDown(scid).Detail.Code);

            string stored = Assert.Single(StoredFiles("Messages", scid));
            WaitFor(() => Log().Contains("<Scid>" + scid + "</Scid>"));
            Assert.Contains("<Scid>" + scid + "</Scid>", Log());
            Assert.Contains("<ActivityType>Stored</ActivityType>", Log());
            // While the gateway is still down the forward timer keeps the stored file, and it must
            // still exist after 1.5 seconds.
            Thread.Sleep(1500);
            Assert.True(File.Exists(stored));

            _environment.StartGateway();
            WaitFor(() => !File.Exists(stored) && Log().Contains("<ActivityType>SendCompleted</ActivityType>"));

            Assert.False(File.Exists(stored));
            // The gateway writes each accepted message as "<SCID>.xml".
            Assert.True(File.Exists(Path.Combine(_environment.Gateway.MessageStorePath, scid + ".xml")));
            Assert.Contains("<ActivityType>SendCompleted</ActivityType>", Log());
        }

        [Fact]
        public void MessageOfASenderThatCannotBePingedDoesNotHoldBackTheRest()
        {
            string scid = _adapter.GenerateSCID();
            SendWithGatewayDown(scid);
            string stored = Assert.Single(StoredFiles("Messages", scid));

            // An older stored message of a sender this adapter does not serve.
            string foreign = stored.Replace(scid, "299999" + scid.Substring(6));
            // The sender's OrganisationID is changed. The modification time is set a minute back
            // so this file is older than the adapter's own.
            File.WriteAllText(foreign, File.ReadAllText(stored).Replace("OrganisationID>12345<", "OrganisationID>99999<"));
            File.SetLastWriteTime(foreign, DateTime.Now.AddMinutes(-1));
            try
            {
                _environment.StartGateway();
                WaitFor(() => !File.Exists(stored));

                Assert.False(File.Exists(stored));
                Assert.True(File.Exists(foreign));
            }
            finally
            {
                File.Delete(foreign);
            }
        }

        [Fact]
        public void StoredMessageTheGatewayRefusesEndsInErrors()
        {
            string scid = _adapter.GenerateSCID();
            // The first send succeeds while the gateway is up, so the later stored copy with the
            // same SCID is refused as a duplicate and moved to Errors.
            _adapter.SendDorvafenMessage(Messages.Prescription(scid), "DORVAFEN001", Guid.Empty, "GATEWAY");
            SendWithGatewayDown(scid);

            _environment.StartGateway();
            WaitFor(() => StoredFiles("Errors", scid).Length == 1 && Log().Contains(Dorvafen.Gateway.Stub.GatewayService.DuplicateScidCode));

            Assert.Empty(StoredFiles("Messages", scid));
            Assert.Single(StoredFiles("Errors", scid));
            Assert.Contains(Dorvafen.Gateway.Stub.GatewayService.DuplicateScidCode, Log());
        }

        [Fact]
        public void MessageTypesListedAsExceptionsAreNotStored()
        {
            // DORVAFEN001 is the message type these sends use, so listing it makes the adapter
            // answer E99033 instead of storing the message.
            _environment.SetAppSetting("StoreAndForward.MessageTypeExceptions", "ADM007, DORVAFEN001");
            try
            {
                string scid = _adapter.GenerateSCID();

                Assert.Equal(ErrorCodes.E99033, SendWithGatewayDown(scid).Detail.Code);
                Assert.Empty(StoredFiles("Messages", scid));
            }
            finally
            {
                // Cleared in finally so the other tests store messages again.
                _environment.SetAppSetting("StoreAndForward.MessageTypeExceptions", "");
            }
        }
    }
}
