/*
 * Drives the plug-in as its host would: Data builds the ImplementationDataObject with fixed
 * attributes and a chosen transaction id, and Submit loads a fresh copy of order.xml, applies one
 * change and calls SubmitOrders through IOrderImpl. Tests that need the supplier start a
 * SupplierEndpoint on the VeltalixSubmitOrdersUri setting's scheme, host and port inside a using
 * block, and dispose it before asserting. The endpoint's console writer is then read as a record
 * of what the supplier received. Tests with no endpoint running expect validation to stop first or
 * the call to fail.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Maritz.MMS.Entities.Order;
using MarsFramework.Entities;
using MarsFramework.Interfaces;
using Supplier;
using Veltalix;
using Xunit;

namespace Veltalix.Tests
{
    public class VeltalixOrderServiceTests
    {
        private static readonly string SupplierPrefix = new Uri(ConfigurationManager.AppSettings["VeltalixSubmitOrdersUri"]).GetLeftPart(UriPartial.Authority) + "/";

        [Fact]
        public void OperationsOtherThanSubmitOrdersAnswerNotImplemented()
        {
            // Every operation is called through the interface with empty options and its own
            // transaction id, and only the status message is compared.
            IOrderImpl service = new VeltalixOrderService();
            BaseSearchResult[] results =
            {
                service.GetOrderStatus(Data(new OrderStatusSearchOptions(), Guid.NewGuid())),
                service.GetOrderStatusExtended(Data(new OrderStatusExtendedSearchOptions(), Guid.NewGuid())),
                service.UpdateOrders(Data(new UpdateOrdersSearchOptions(), Guid.NewGuid())),
                service.UpdatePendingFraudOrder(Data(new UpdatePendingFraudOrderSearchOptions(), Guid.NewGuid())),
                service.CancelOrders(Data(new CancelOrdersSearchOptions(), Guid.NewGuid())),
                service.NotifyOrderFulfillment(Data(new NotifyOrderFulfillmentSearchOptions(), Guid.NewGuid())),
                service.GetOrderLinePricing(Data(new OrderLinePricingSearchOptions(), Guid.NewGuid())),
            };
            Assert.All(results, result => Assert.Equal("NOT_IMPLEMENTED", result.status.StatusMessage));
        }

        [Fact]
        public void SubmitOrdersSendsEachItemAndReturnsTheSupplierConfirmation()
        {
            VeltalixOrderService service = new VeltalixOrderService();
            // Data's options are not used here; only its appData is taken, so the attributes match
            // those each submitted order gets.
            ApplicationData appData = Data(null, Guid.NewGuid()).appData;
            string taxId = service.EncryptTaxIDCPFNumber("98765432100", appData);
            StringWriter supplierConsole = new StringWriter();
            SubmitOrdersSearchResult result, mobileInsteadOfBusiness;
            // Both submissions run while this endpoint listens; disposing it closes the listener
            // before the asserts.
            using (new SupplierEndpoint(SupplierPrefix, supplierConsole))
            {
                // A Mobile number in place of a business one must still succeed, as asserted at
                // 731.
                mobileInsteadOfBusiness = Submit(order => order.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.contactNumbers[0].phoneType = Maritz.MMS.Entities.Participant.PhoneType.Mobile, Guid.NewGuid());
                result = Submit(order => Customization(order, 0, "taxId").parameterValue = taxId, Guid.NewGuid());
            }

            Assert.Equal("SUCCESS", result.status.StatusMessage);
            Assert.Equal("SUCCESS", mobileInsteadOfBusiness.status.StatusMessage);
            string primaryId = result.orderEntryResponses[0].orderStatusInfo.orderStatusDetail.shipToGroupStatuses[0].orderLineStatuses[0].orderItemCustomizations[0].customValue;
            // The endpoint writes one line per request, so the trimmed text ends with the second
            // request's line: status 200 and then the confirmation number the plug-in returned as
            // the first customization's value. If both orders were confirmed here, that is
            // GC00000002, since the count starts per endpoint.
            Assert.EndsWith("-> 200 " + primaryId, supplierConsole.ToString().Trim());
            // This fixes the order and values of each item's elements as the supplier parsed them,
            // and the decrypted CPF number, for both items of order.xml.
            Assert.Contains("CPFNumber 98765432100, items [VendorName=VendorA Catalogue=Main Locale=pt-BR ItemSKU=SKU-100 Points=115 Quantity=1; "
                + "VendorName=VendorB Catalogue=Travel Locale=pt-BR ItemSKU=SKU-200 Points=40015 Quantity=2]", supplierConsole.ToString());
        }

        [Fact]
        public void SubmitOrdersReturnsTheFirstValidationFailureWithoutCallingTheSupplier()
        {
            SubmitOrdersSearchResult missing = Submit(order => order.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.addresses[0].city = null, Guid.NewGuid());
            SubmitOrdersSearchResult tooLong = Submit(order => order.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation.addresses[0].addressLine1 = new string('a', 101), Guid.NewGuid());
            // A decimal comma with a currency suffix must be refused as not a number.
            SubmitOrdersSearchResult notNumeric = Submit(order => Customization(order, 0, "MarketPrice").parameterValue = "49,90 BRL", Guid.NewGuid());

            // Single asserts exactly one detail message, so only the first failure is reported.
            // The text fills in the {RequiredFieldName} template of MISSING_REQUIRED_FIELD.
            Assert.Equal(new[] { "MISSING_REQUIRED_FIELD", "City is required" }, new[] { missing.status.StatusMessage, missing.status.DetailedMessage.Single() });
            Assert.Equal(new[] { "FIELD_TOO_LONG", "AddressLine1 is longer than 100 characters" }, new[] { tooLong.status.StatusMessage, tooLong.status.DetailedMessage.Single() });
            Assert.Equal(new[] { "INVALID_DATA_TYPE", "MarketPrice is not a number" }, new[] { notNumeric.status.StatusMessage, notNumeric.status.DetailedMessage.Single() });
        }

        [Fact]
        public void SubmitOrdersReturnsTheSupplierErrorCode()
        {
            Guid transaction = Guid.NewGuid();
            SubmitOrdersSearchResult withoutLocale, repeated;
            using (new SupplierEndpoint(SupplierPrefix, TextWriter.Null))
            {
                // Removing the second order customization makes the supplier answer 1019, its code
                // for an item without Locale. The supplier's error comes back as
                // MISSING_REQUIRED_FIELD.
                withoutLocale = Submit(order => order.orderEntryRequests[0].orderCustomizations.RemoveAt(1), Guid.NewGuid());
                // The same transaction twice: the first submission is confirmed, and the second
                // draws 0000, the supplier's code for a TokenForGC it already confirmed. So the
                // token the plug-in sends follows the transaction id.
                Submit(order => { }, transaction);
                repeated = Submit(order => { }, transaction);
            }

            Assert.Equal("MISSING_REQUIRED_FIELD", withoutLocale.status.StatusMessage);
            // The supplier's code appears in the single detail message as "ErrorCode: <code>|".
            Assert.Contains("ErrorCode: 1019|", withoutLocale.status.DetailedMessage.Single());
            Assert.Equal("MISSING_REQUIRED_FIELD", repeated.status.StatusMessage);
            Assert.Contains("ErrorCode: 0000|", repeated.status.DetailedMessage.Single());
        }

        [Fact]
        public void SubmitOrdersReportsATaxIdThatDoesNotDecryptAndASupplierThatDoesNotAnswer()
        {
            // No endpoint runs here. A taxId that is not an encrypted value gives PROCESS_FAILURE,
            // while an untouched order gives SUBSYTEM_EXCEPTION because nothing answers.
            Assert.Equal("PROCESS_FAILURE", Submit(order => Customization(order, 0, "taxId").parameterValue = "not encrypted", Guid.NewGuid()).status.StatusMessage);
            Assert.Equal("SUBSYTEM_EXCEPTION", Submit(order => { }, Guid.NewGuid()).status.StatusMessage);
        }

        /// <summary>Submits the sample order of example/order.xml, changed by the test, as the host would.</summary>
        private static SubmitOrdersSearchResult Submit(Action<SubmitOrdersSearchOptions> change, Guid transaction)
        {
            SubmitOrdersSearchOptions order;
            // order.xml is read from the test's base directory, so it must be copied to the output
            // folder. Reading it anew on each call keeps one test's change out of the next
            // submission.
            using (FileStream file = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "order.xml")))
            {
                order = (SubmitOrdersSearchOptions)new XmlSerializer(typeof(SubmitOrdersSearchOptions)).Deserialize(file);
            }
            change(order);
            // A new service instance for each submission.
            return ((IOrderImpl)new VeltalixOrderService()).SubmitOrders(Data(order, transaction));
        }

        private static Maritz.MMS.Entities.Common.NameValueParameter Customization(SubmitOrdersSearchOptions order, int item, string name)
        {
            // Single throws if the item has no customization of that name, or more than one.
            return order.orderEntryRequests[0].inventoryOrderItems[item].itemCustomizations.Single(p => p.parameterName == name);
        }

        /// <summary>
        /// options may be null when only appData is wanted, as at 720. The transaction id goes into
        /// iEvent as its TransactionID.
        /// </summary>
        private static ImplementationDataObject Data(object options, Guid transaction)
        {
            ImplementationDataObject data = new ImplementationDataObject();
            data.MethodData = options;
            data.appData = new ApplicationData();
            data.appData.attributes.Add("ProgramId", "TEST-PROGRAM");
            data.appData.attributes.Add("ClientIdentifier", "TEST-CLIENT");
            data.iEvent = new Maritz.MMS.Entities.Performance.MMSEvent { TransactionID = transaction, EventID = Guid.NewGuid(), ClientName = "Tests" };
            return data;
        }
    }
}
