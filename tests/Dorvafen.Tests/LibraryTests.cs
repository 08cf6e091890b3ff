/*
 * Unit tests for the shared adapter libraries, each calling library code directly. They cover the
 * validation messages of data contracts, the defaults of certificate settings, the parsing of
 * schedule hours and app settings, and the static credential store. They also cover SCID check
 * characters and SCID validation by message type, random sequences, and encrypting a message and
 * decrypting it again. ScidTests and AdapterConfigLoaderTests run in the Adapter collection, and
 * AdapterConfigLoaderTests uses the shared AdapterEnvironment to change app settings between
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Common.Helpers;
using dorvaFen.Adapter.Comms.Helpers;
using Dorvafen.DrabeNo.DataContracts;
using Dorvafen.DrabeNo.DataContracts.Security;
using Xunit;

namespace Dorvafen.Tests
{
    public class ContractValidationTests
    {
        [Fact]
        public void ServiceProviderSystemReportsEachBrokenRuleWithItsTemplate()
        {
            // A name from the constructor, a company and a type are enough to make a system valid.
            Assert.True(new ServiceProviderSystem(1, "Vendor") { Company = "Co", ProviderType = ServiceProviderType.Dispenser }.Validate().IsValid);

            // The default constructor leaves name and type unset, and an empty company fails just
            // as a missing one does.
            var results = new ServiceProviderSystem { Company = "" }.Validate();

            Assert.False(results.IsValid);
            // Messages are sorted so the check does not depend on the order in which rules report;
            // the texts, spelling included, must match the templates exactly.
            Assert.Equal(
                new[] { "Vendor System Company Name is required and must be no longer than 150 characaters.", "Vendor System Name is required and must be no longer than 150 characaters.", "Vendor System Type is required." },
                results.Select(r => r.Message).OrderBy(m => m));
        }

        [Fact]
        public void ReleaseGroupDescriptionIsLimitedInLength()
        {
            Assert.True(new Dorvafen.DrabeNo.DataContracts.AutoUpdate.AutoUpdateReleaseGroup { Description = "Spring release" }.Validate().IsValid);
            // 300 characters is past the limit, while "Spring release" is within it.
            Assert.False(new Dorvafen.DrabeNo.DataContracts.AutoUpdate.AutoUpdateReleaseGroup { Description = new string('x', 300) }.Validate().IsValid);
        }

        [Fact]
        public void CertificateSettingsWithoutASectionTakeTheirDefaults()
        {
            // There is no section for these settings here, so each value is its default.
            var settings = Dorvafen.DrabeNo.DataContracts.CertificateInformation.CertificateInformationConfiguration.Settings;

            Assert.Equal(8, settings.IntervalInHours);
            Assert.Equal("LocalMachine", settings.StoreLocation);
            Assert.Equal("TrustedPeople", settings.StoreName);
        }

        [Fact]
        public void ServiceProviderChecksItsContactOnlyOnceItselfIsValid()
        {
            // Every other property is set, but ProviderNo has 14 characters, one over the limit of
            // 13 named in the message.
            var provider = new ServiceProvider { Name = "user", ProviderNo = "12345678901234", ProviderSystem = new ServiceProviderSystem(), ProviderGroup = new ServiceProviderGroup(), ProviderType = ServiceProviderType.Prescriber, ProviderContact = new ServiceProviderContact() };
            // The empty contact would fail its own rules, yet only the ProviderNo message comes
            // back: the contact is checked only once the provider itself passes.
            Assert.Equal(new[] { "User Number is optional but if provided, must be no longer than 13 characaters." }, provider.Validate().Select(r => r.Message));

            provider.ProviderNo = null;
            // With the provider now valid, the contact's missing name is reported.
            Assert.Contains(provider.Validate(), r => r.Message == "Contact Name is required and must be no longer than 200 characters.");
        }
    }

    public class ManagementConfigLoaderTests
    {
        [Fact]
        public void ScheduleHoursAreParsedInOrderAndBadListsThrow()
        {
            // UpdateHours yields 2 and 14 in that order.
            Assert.Equal(new List<int> { 2, 14 }, ManagementConfigLoader.GetScheduleHours("Management.UpdateHours"));
            // Assert.Throws requires the exact type, so these keys must raise a plain Exception
            // and not a subclass.
            Assert.Throws<Exception>(() => ManagementConfigLoader.GetScheduleHours("Management.BadHours"));
            Assert.Throws<Exception>(() => ManagementConfigLoader.GetScheduleHours("Management.NoHours"));
        }
    }

    public class DorvafenCredentialStoreTests
    {
        [Fact]
        public void CredentialsAreFoundByEntityOrThumbprintUntilRemoved()
        {
            // The store is static and shared across the test run, so the test removes what it
            // adds.
            var credential = new DorvafenCredential { EntityNumber = "ABC12", CertificateThumbprint = "AA11" };
            DorvafenCredentialStore.AddDorvafenCredential(credential);

            // Both lookups ignore letter case: lower-case input finds the upper-case entity number
            // and thumbprint.
            Assert.Same(credential, DorvafenCredentialStore.FindDorvafenCredentialByEntityNumber("abc12"));
            Assert.Same(credential, DorvafenCredentialStore.FindDorvafenCredentialByThumbPrint("aa11"));
            // Adding the same credential a second time is refused.
            Assert.Throws<ApplicationException>(() => DorvafenCredentialStore.AddDorvafenCredential(credential));

            // Removing by entity number also clears the thumbprint lookup.
            DorvafenCredentialStore.RemoveDorvafenCredential("ABC12");

            Assert.Null(DorvafenCredentialStore.FindDorvafenCredentialByEntityNumber("ABC12"));
            Assert.Null(DorvafenCredentialStore.FindDorvafenCredentialByThumbPrint("AA11"));
            // Removing an entity that is not stored throws instead of being ignored.
            Assert.Throws<ApplicationException>(() => DorvafenCredentialStore.RemoveDorvafenCredential("ABC12"));
        }
    }

    [Collection("Adapter")]
    public class ScidTests
    {
        private static string Scid(string healthCode, string entityId)
        {
            // Health code, entity ID and a fixed 11-letter tail; with a one-character code and a
            // five-digit entity the body has 17 characters, so the check character lands at index
            // 17.
            string body = healthCode + entityId + "BCDFGHJKMNP";
            return body + MessageBuilder.GetCheckSum(body.ToCharArray());
        }

        private static string ValidationCode(string scid, string messageType, string healthIdCode, params string[] supported)
        {
            List<OperationError> errors;
            // The expected entity ID is always 12345, and the returned flag must agree with
            // whether any errors were recorded.
            bool valid = MessageBuilder.ValidateSCID(scid, messageType, "12345", healthIdCode, supported, out errors);
            Assert.Equal(valid, errors.Count == 0);
            // Only the first error code is returned, or null when the SCID is valid.
            return valid ? null : errors[0].Code;
        }

        [Fact]
        public void CheckSumWeighsEachCharacterByPositionModuloEleven()
        {
            // "58" expects the letter A, so a check character can be a letter as well as a digit.
            Assert.Equal("5", MessageBuilder.GetCheckSum("12".ToCharArray()));
            Assert.Equal("1", MessageBuilder.GetCheckSum("A1".ToCharArray()));
            Assert.Equal("A", MessageBuilder.GetCheckSum("58".ToCharArray()));
        }

        [Fact]
        public void Dorvafen001ScidsAreCheckedForHealthCodeEntityLengthAndCheckSum()
        {
            Assert.Null(ValidationCode(Scid("2", "12345"), "DORVAFEN001", "2"));
            // Health code 1 passes when it is among the supported codes, even though the
            // provider's own code is 2.
            Assert.Null(ValidationCode(Scid("1", "12345"), "DORVAFEN001", "2", "1"));
            // Code 3 fails for DORVAFEN001 with E99011, even when it is the provider's own code.
            Assert.Equal(ErrorCodes.E99011, ValidationCode(Scid("3", "12345"), "DORVAFEN001", "3"));
            // An entity other than 12345 gives E99012.
            Assert.Equal(ErrorCodes.E99012, ValidationCode(Scid("2", "54321"), "DORVAFEN001", "2"));
            // One extra character makes the SCID 19 long, and it fails on length with E99013.
            Assert.Equal(ErrorCodes.E99013, ValidationCode(Scid("2", "12345") + "X", "DORVAFEN001", "2"));
            string scid = Scid("2", "12345");
            // Replaces the check character at index 17 with a different one (1 if it was 0,
            // otherwise 0), keeping the length at 18, so only E99014 applies.
            Assert.Equal(ErrorCodes.E99014, ValidationCode(scid.Substring(0, 17) + (scid[17] == '0' ? "1" : "0"), "DORVAFEN001", "2"));
        }

        [Fact]
        public void Dorvafen101ScidsNeedHealthCodeThree()
        {
            // DORVAFEN101 needs the SCID's code to be 3 and 3 to be supported; the provider's own
            // code 2 does not matter.
            Assert.Null(ValidationCode(Scid("3", "12345"), "DORVAFEN101", "2", "3"));
            Assert.Equal(ErrorCodes.E99011, ValidationCode(Scid("2", "12345"), "DORVAFEN101", "2", "3"));
            // Without 3 among the supported codes, a correct code-3 SCID is refused.
            Assert.Equal(ErrorCodes.E99011, ValidationCode(Scid("3", "12345"), "DORVAFEN101", "2"));
            // A four-character SCID fails on length.
            Assert.Equal(ErrorCodes.E99013, ValidationCode("3123", "DORVAFEN101", "2", "3"));

            var errors = new List<OperationError>();
            // Called directly on the short SCID "31", the validation returns false and records
            // exactly one error, E99012.
            Assert.False(new dorvaFen.Adapter.Comms.Helpers.Validations.MedchartScid101Validation(errors, "12345", "2", new[] { "3" }, "31").Validate());
            Assert.Equal(ErrorCodes.E99012, Assert.Single(errors).Code);
        }

        [Fact]
        public void RandomSequencesDoNotRepeat()
        {
            var sequences = new HashSet<string>();
            // 300000 draws; HashSet.Add returns false on a repeat, which fails the assertion.
            for (int i = 0; i < 300000; i++)
            {
                Assert.True(sequences.Add(MessageBuilder.GenerateRandomSequence()));
            }
        }
    }

    public class EncryptionHelperTests
    {
        [Fact]
        public void EncryptedItemsDecryptToTheOriginalContent()
        {
            // The same certificate encrypts here and, through the dictionary below, decrypts.
            var certificate = new X509Certificate2(AdapterEnvironment.DataFile("gateway.pfx"), AdapterEnvironment.Password, X509KeyStorageFlags.Exportable);
            var message = new XmlDocument();
            // Text beyond ASCII, and an item without content (which is left unencrypted).
            message.LoadXml(Messages.Prescription("SCID1").Replace("Amoxicillin", "Amoxicilline crème").Replace("</Items>", "<Item><Sequence>2</Sequence></Item></Items>"));
            // Inner XML of Content before encryption, which the decrypted message must reproduce.
            string content = message.SelectSingleNode("//*[local-name()='Content']").InnerXml;

            // The third argument is written to CertificateVersion and later serves as the key for
            // finding the decrypting certificate.
            XmlDocument encrypted = EncryptionHelper.EncryptMessage(message, certificate, "7");

            // The prescribed item no longer appears in clear text.
            Assert.DoesNotContain("PrescribedItem", encrypted.OuterXml);
            Assert.Equal("7", encrypted.SelectSingleNode("//*[local-name()='CertificateVersion']").InnerText);
            XmlDocument decrypted = EncryptionHelper.DecryptMessage(encrypted, new Dictionary<string, X509Certificate2> { { "7", certificate } });
            // Equal inner XML shows that the non-ASCII text and the empty item survive the round
            // trip.
            Assert.Equal(content, decrypted.SelectSingleNode("//*[local-name()='Content']").InnerXml);
        }
    }

    [Collection("Adapter")]
    public class AdapterConfigLoaderTests
    {
        private readonly AdapterEnvironment _environment;

        public AdapterConfigLoaderTests(AdapterEnvironment environment)
        {
            _environment = environment;
        }

        [Fact]
        public void MessageTypeListsAreTrimmedAndEmptyWhenUnset()
        {
            // Entries are split on commas and trimmed of surrounding spaces.
            _environment.SetAppSetting("DorvafenAdapter.MessageTypesForRemapException", " ADM007 , MDU001");
            Assert.Equal(new List<string> { "ADM007", "MDU001" }, AdapterConfigLoader.MessageTypesForRemapException);

            _environment.SetAppSetting("DorvafenAdapter.MessageTypesForRemapException", "");
            // An empty setting gives an empty list, not null and not a list holding one empty
            // entry.
            Assert.Empty(AdapterConfigLoader.MessageTypesForRemapException);
        }

        [Fact]
        public void SwitchesAndNumbersFallBackToTheirDefaults()
        {
            // True is read regardless of case and surrounding spaces; any other text, such as
            // "yes", reads as false.
            _environment.SetAppSetting("FeatureToggle.UseLongRunningWcfConnections", " TRUE ");
            Assert.True(AdapterConfigLoader.UseLongRunningWcfConnections);
            _environment.SetAppSetting("FeatureToggle.UseLongRunningWcfConnections", "yes");
            Assert.False(AdapterConfigLoader.UseLongRunningWcfConnections);
            // Each setting is put back after its check because the environment is shared across
            // the Adapter collection.
            _environment.SetAppSetting("FeatureToggle.UseLongRunningWcfConnections", "false");

            _environment.SetAppSetting("Connection.ResponseLimit", null);
            // A missing response limit falls back to 4000.
            Assert.Equal(4000, AdapterConfigLoader.ConnectionResponseLimitInMSeconds);
            _environment.SetAppSetting("Connection.ResponseLimit", "4000");

            _environment.SetAppSetting("StoreAndForward.BindingName", null);
            // A missing binding name has no default, and reading it throws a plain Exception.
            Assert.Throws<Exception>(() => AdapterConfigLoader.StoreAndForwardBindingName);
            _environment.SetAppSetting("StoreAndForward.BindingName", "StoreAndForward");
        }
    }
}
