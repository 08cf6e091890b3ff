/*
 * Registers a certificate for one entity by sending a serialised ServiceProviderUpdateCertificate
 * through the adapter's outbound client as message type ADM007, with a fresh GUID and the entity
 * ID. The reply payload is deserialised into the same type, and UpdateCertificate throws unless
 * its OperationResult reports Success, so returning normally means the gateway accepted the
 * certificate.
 */
using System;
using Dorvafen.DrabeNo.DataContracts;
using Dorvafen.StandardAdapter.Configuration.UI.StandardAdapterService;

namespace Dorvafen.StandardAdapter.Configuration.UI
{
    /// <summary>
    /// Registers a service provider's certificate with the dorvaFen Gateway, sent through the
    /// running adapter as an ADM007 message.
    /// </summary>
    internal class ClientCertificateUpdater
    {
        private const string UPDATE_CERTIFICATE_MESSAGE_TYPE = "ADM007";

        internal void UpdateCertificate(string entityId, string thumbprint, string base64RawData)
        {
            var request = new ServiceProviderUpdateCertificate
            {
                CertificateThumbprint = thumbprint,
                CertificateRawData = base64RawData,
                EntityId = entityId,
                OperationResult = new OperationResult()
            };

            DorvafenAdapterMessage reply;
            // The client is disposed before the reply is examined; only reply.Payload is used
            // afterwards.
            using (var proxy = new DrabeNoAdapterOutboundClient())
            {
                reply = proxy.SendDorvafenMessageWithSenderId(
                    SerialisationHelper.Serialize<ServiceProviderUpdateCertificate>(request),
                    UPDATE_CERTIFICATE_MESSAGE_TYPE,
                    Guid.NewGuid(),
                    entityId,
                    string.Empty);
            }

            var response = SerialisationHelper.Deserialize<ServiceProviderUpdateCertificate>(reply.Payload);
            if (response.OperationResult == null || response.OperationResult.Status != OperationResultType.Success)
            {
                // Reports the first listed error; when OperationResult is missing or its ErrorList
                // is empty, a placeholder error with code "?" stands in, so the exception text
                // always has a code and a description.
                var error = response.OperationResult != null && response.OperationResult.ErrorList.Count > 0
                    ? response.OperationResult.ErrorList[0]
                    : new OperationError("?", "no operation result in the gateway's reply");
                throw new Exception(string.Format("The dorvaFen Gateway refused the certificate of {0}: {1} - {2}", entityId, error.Code, error.Description));
            }
        }
    }
}
