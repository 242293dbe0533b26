/*
 * Validates an order submission, builds and encrypts an order payload, posts it to a remote order
 * endpoint and turns the encrypted reply into an order result. Every other order operation here
 * only returns a NOT_IMPLEMENTED status. A submission goes from the public SubmitOrders wrapper
 * through ValidateSubmitOrdersRequest, BuildSubmitOrdersRequest (which may call an encryption
 * service to decrypt a tax id), wrapXmlwithRequest, the HTTP send step and
 * ProcessSubmitOrdersResponse. Statuses are built from pipe-delimited ErrorFields strings that
 * PopulateStatus and GetStatusCodeFromErrorMessage split into a code, a message template and a
 * status message. The two event fields are shared by all methods, so each operation first copies
 * its caller's event into marsEvent, and InitializeProviderEvent has to run before
 * UpdateProviderEvent.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MarsFramework.Entities;
using System.ServiceModel;
using MarsFramework.Helpers;
using MarsFramework;
using MarsFramework.Interfaces;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Configuration;
using Maritz.MMS.Entities.Common;
using Maritz.MMS.Entities.Participant;
using Maritz.MMS.Entities.Order;
using System.Linq;
using Maritz.MMS.Entities.Performance;
using MarsFramework.Cryptography;
using Veltalix.Response;
using Veltalix.Request;
using Veltalix.Helper;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Script.Serialization;
using System.Net;
using Newtonsoft.Json;
using Maritz.MMS.Entities.Performance.Interfaces;

namespace Veltalix
{
    /// <summary>
    /// Deriving from MarshalByRefObject means a caller in another application domain reaches this
    /// instance through a proxy, so the event fields below live on the instance that does the work.
    /// The public methods that take an ImplementationDataObject are the order operations, and only
    /// submission contacts the remote endpoint.
    /// </summary>
    public class VeltalixOrderService : MarshalByRefObject, IOrderImpl, IDisposable
    {
        /// <summary>
        /// Event passed in by the caller for the operation in progress. Every operation copies its
        /// iEvent here. Provider events take their parent, TransactionID and ClientName from it, so
        /// it must be set before InitializeProviderEvent or BuildSubmitOrdersRequest runs.
        /// </summary>
        Maritz.MMS.Entities.Performance.Interfaces.IEvent marsEvent;
        /// <summary>
        /// Event for the outbound call in progress, either the tax id decryption or the order post.
        /// InitializeProviderEvent replaces it and UpdateProviderEvent stamps its end time and
        /// mode. The decryption event is therefore replaced when the order post opens its own
        /// event.
        /// </summary>
        Maritz.MMS.Entities.Performance.Interfaces.IEvent providerEvent;

        /// <summary>
        /// Submits the order.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public Maritz.MMS.Entities.Order.SubmitOrdersSearchResult SubmitOrders(ImplementationDataObject data)
        {
            Maritz.MMS.Entities.Order.SubmitOrdersSearchResult result = null;
            try
            {
                // MethodData is cast with 'as', so options of a different type arrive as null, and
                // validation then answers with INVALID_REQUEST instead of throwing.
                result = SubmitOrders(data.MethodData as Maritz.MMS.Entities.Order.SubmitOrdersSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                // This catch runs only when the private path throws, and that happens before
                // result is assigned, so a new result object is created to carry the failure
                // status.
                if (result == null)
                {
                    result = new Maritz.MMS.Entities.Order.SubmitOrdersSearchResult();
                }
                // PopulateStatus substitutes these keys into the PROCESS_FAILURE message template.
                // ErrorCode is the numeric prefix of that same template, read through
                // GetStatusCodeFromErrorMessage.
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                keyValues.Add("ExternalServiceCallName", "Veltalix");
                keyValues.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                keyValues.Add("ErrorDescription", "ProcessingError");
                result.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, keyValues, true);
                // The exception is logged against the caller's event and is not rethrown. Callers
                // learn of the failure only through the status on the returned result.
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Maritz.MMS.Entities.Performance.Severity.Error);
                return result;
            }
            return result;
        }

        /// <summary>
        /// Submits the orders.
        /// </summary>
        /// <param name="submitOrdersSearchOptions">The search options.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent">The i event.</param>
        /// <returns></returns>
        private Maritz.MMS.Entities.Order.SubmitOrdersSearchResult SubmitOrders(Maritz.MMS.Entities.Order.SubmitOrdersSearchOptions submitOrdersSearchOptions, ApplicationData appData, Maritz.MMS.Entities.Performance.Interfaces.IEvent iEvent)
        {
            // The result exists from the start, so a failed validation can still return it with
            // only its status set.
            Maritz.MMS.Entities.Order.SubmitOrdersSearchResult submitOrderResponse = InitializeSubmitOrdersResponse();
            // RequestToken is the unencrypted order payload. It is replaced by the built payload
            // once validation passes.
            RequestToken veltalixRequest = new RequestToken();
            try
            {
                // marsEvent has to be stored before the payload is built, because
                // BuildSubmitOrdersRequest reads its TransactionID and both provider-event
                // overloads read its ClientName.
                marsEvent = iEvent;
                // Validation reports through a status instead of throwing. Only a code equal to
                // the SUCCESS code lets the payload be built and sent; any other status is copied
                // onto the result unchanged.
                Maritz.MMS.Entities.Core.ServiceStatus responseStatus = ValidateSubmitOrdersRequest(submitOrdersSearchOptions, appData);
                if (responseStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
                {
                    veltalixRequest = BuildSubmitOrdersRequest(submitOrdersSearchOptions, appData);
                    // The RequestToken is serialized to XML and encrypted into
                    // EncryptedRequestToken. The two plain fields are filled next because the send
                    // step posts them as separate form fields beside the encrypted token.
                    RequestGCOnlineOrder requestGCOnlineOrder = this.wrapXmlwithRequest(veltalixRequest);
                    // TokenForGC carries the caller's transaction id, the same value
                    // BuildSubmitOrdersRequest puts inside the encrypted token, so the outer and
                    // inner identifiers agree.
                    requestGCOnlineOrder.TokenForGC = marsEvent.TransactionID.ToString();
                    // A missing ProjectIdentifier setting becomes an empty string rather than
                    // null, as it does inside the payload.
                    requestGCOnlineOrder.ProjectIdentifier = ConfigurationManager.AppSettings["ProjectIdentifier"] != null ? ConfigurationManager.AppSettings["ProjectIdentifier"] : string.Empty;
                    // Sends the request and converts the reply. Transport, decryption and parsing
                    // failures come back as a status on the result, not as exceptions.
                    submitOrderResponse = this.ProcessSubmitOrdersResponse(requestGCOnlineOrder);
                }
                else
                    submitOrderResponse.status = responseStatus;
            }
            catch
            {
                // A bare throw keeps the original stack trace. The public wrapper turns any
                // exception into a PROCESS_FAILURE status.
                throw;
            }
            return submitOrderResponse;
        }

        /// <summary>
        /// Returns an empty result with no status set. Callers assign the status afterwards.
        /// </summary>
        private Maritz.MMS.Entities.Order.SubmitOrdersSearchResult InitializeSubmitOrdersResponse()
        {
            Maritz.MMS.Entities.Order.SubmitOrdersSearchResult submitOrdersSearchResults = null;

            try
            {

                submitOrdersSearchResults = new Maritz.MMS.Entities.Order.SubmitOrdersSearchResult();
            }
            catch
            {
                throw;
            }

            return submitOrdersSearchResults;
        }


        /// <summary>
        /// Checks only the first order entry, its first inventory item and its first address. It
        /// stops at the first failure and returns that status, so one call reports a single
        /// problem. Customizations are matched by exact, case-sensitive parameter name, and when a
        /// name repeats the first match is used. A SUCCESS status is what lets
        /// BuildSubmitOrdersRequest index these first elements without checking them again.
        /// </summary>
        private Maritz.MMS.Entities.Core.ServiceStatus ValidateSubmitOrdersRequest(Maritz.MMS.Entities.Order.SubmitOrdersSearchOptions submitOrdersSearchOptions, ApplicationData appData)
        {
            Maritz.MMS.Entities.Core.ServiceStatus responseStatus = null;
            try
            {
                //Validation Starts
                //1. Check whethet Request Object/Ordder Required Fields and Participant Required Fields are null or Empty
                if (submitOrdersSearchOptions != null &&
                    (submitOrdersSearchOptions.orderEntryRequests == null ||
                    submitOrdersSearchOptions.orderEntryRequests.Count == 0 ||
                    submitOrdersSearchOptions.orderEntryRequests[0].inventoryOrderItems == null ||
                    submitOrdersSearchOptions.orderEntryRequests[0].inventoryOrderItems.Count == 0 ||
                    submitOrdersSearchOptions.orderEntryRequests[0].inventoryOrderItems[0].itemCustomizations == null ||
                    submitOrdersSearchOptions.orderEntryRequests[0].inventoryOrderItems[0].itemCustomizations.Count == 0))
                {
                    // A non-null request with no order entries, no items or no item customizations
                    // is reported as a missing required field. The key names the collections that
                    // must be present.
                    Dictionary<string, string> keyValues = new Dictionary<string, string>();
                    keyValues.Add("inventoryOrderItems", "Required Data inventoryOrderItems.Count-itemCustomizations-itemCustomizations.Count or orderEntryRequests.Count.");
                    responseStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true);
                    return responseStatus;
                }
                //2. Check whether Request Object is null
                if (submitOrdersSearchOptions == null)
                {
                    // A null request is rejected here. This includes options of another type that
                    // the public wrapper's 'as' cast turned into null.
                    responseStatus = PopulateStatus(ErrorFields.INVALID_REQUEST, null, true);
                    return responseStatus;
                }

                if (
                    (submitOrdersSearchOptions.orderEntryRequests == null ||
                    submitOrdersSearchOptions.orderEntryRequests.Count == 0 ||
                    submitOrdersSearchOptions.orderEntryRequests[0].inventoryOrderItems == null ||
                    submitOrdersSearchOptions.orderEntryRequests[0].inventoryOrderItems.Count == 0 ||
                    submitOrdersSearchOptions.orderEntryRequests[0].inventoryOrderItems[0].itemCustomizations == null ||
                    submitOrdersSearchOptions.orderEntryRequests[0].inventoryOrderItems[0].itemCustomizations.Count == 0))
                {
                    responseStatus = PopulateStatus(ErrorFields.ORDER_REQUIRED, null, true);
                    return responseStatus;
                }

                // Contact information must be present because every address, phone and email check
                // below reads from it.
                if (submitOrdersSearchOptions.orderEntryRequests[0].participantIdentification == null ||
                    submitOrdersSearchOptions.orderEntryRequests[0].participantIdentification.participantInformation == null ||
                    submitOrdersSearchOptions.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation == null)
                {
                    responseStatus = PopulateStatus(ErrorFields.PARTICIPANT_ERROR, null, true);
                    return responseStatus;
                }

                //3. Validate Individual Fields
                ParticipantDemographics contactDetails = submitOrdersSearchOptions.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation;

                //3.a Validation of AddressLine1 field completed
                if (contactDetails.addresses == null || contactDetails.addresses.Count == 0 || contactDetails.addresses[0] == null || (string.IsNullOrEmpty(contactDetails.addresses[0].addressLine1)))
                {
                    // Rejects a missing address list, a null first address or an empty first line.
                    // Only addresses[0] is examined here, and only it is copied into the shipping
                    // information later.
                    responseStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "AddressLine1" } }, true);
                    return responseStatus;
                }
                else if (!(string.IsNullOrEmpty(contactDetails.addresses[0].addressLine1)))
                {
                    if (contactDetails.addresses[0].addressLine1.Length > 100)
                    {
                        responseStatus = PopulateStatus(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string> { { "RequiredFieldName", "AddressLine1" }, { "MaximumLength", "100" } }, true);
                        return responseStatus;
                    }
                }

                //3.b Validation of AddressLine2 field completed
                if (!(string.IsNullOrEmpty(contactDetails.addresses[0].addressLine2)))
                {
                    // Optional lines are measured only when present, so null or empty lines pass.
                    if (contactDetails.addresses[0].addressLine2.Length > 100)
                    {
                        responseStatus = PopulateStatus(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string> { { "RequiredFieldName", "AddressLine2" }, { "MaximumLength", "100" } }, true);
                        return responseStatus;
                    }
                }

                //3.c Validation of AddressLine3 field completed
                if (!(string.IsNullOrEmpty(contactDetails.addresses[0].addressLine3)))
                {
                    if (contactDetails.addresses[0].addressLine3.Length > 100)
                    {
                        responseStatus = PopulateStatus(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string> { { "RequiredFieldName", "AddressLine3" }, { "MaximumLength", "100" } }, true);
                        return responseStatus;
                    }
                }

                //3.d Validation of AddressLine4 field completed
                if (!(string.IsNullOrEmpty(contactDetails.addresses[0].addressLine4)))
                {
                    if (contactDetails.addresses[0].addressLine4.Length > 100)
                    {
                        responseStatus = PopulateStatus(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string> { { "RequiredFieldName", "AddressLine4" }, { "MaximumLength", "100" } }, true);
                        return responseStatus;
                    }
                }

                //3.e Validation of AddressLine5 field completed
                if (!(string.IsNullOrEmpty(contactDetails.addresses[0].addressLine5)))
                {
                    if (contactDetails.addresses[0].addressLine5.Length > 200)
                    {
                        responseStatus = PopulateStatus(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string> { { "RequiredFieldName", "AddressLine5" }, { "MaximumLength", "200" } }, true);
                        return responseStatus;
                    }
                }

                //3.f Validation of AddressLine6 field completed
                if (!(string.IsNullOrEmpty(contactDetails.addresses[0].addressLine6)))
                {
                    if (contactDetails.addresses[0].addressLine6.Length > 200)
                    {
                        responseStatus = PopulateStatus(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string> { { "RequiredFieldName", "AddressLine6" }, { "MaximumLength", "200" } }, true);
                        return responseStatus;
                    }
                }

                //3.g Validation of Phone Number field completed
                foreach (ContactNumber pn in contactDetails.contactNumbers ?? new Collection<ContactNumber>())
                {
                    // A missing contact number list is treated as empty through the
                    // null-coalescing fallback. Each number may have up to 80 characters. A longer
                    // one is reported under its phone type name, such as Home or Mobile, rather
                    // than a fixed field name.
                    if (pn.phoneNumber.Length > 80)
                    {
                        responseStatus = PopulateStatus(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string> { { "RequiredFieldName", pn.phoneType.ToString() }, { "MaximumLength", "80" } }, true);
                        return responseStatus;
                    }
                }

                //3.h Validation of City field completed
                if (string.IsNullOrEmpty(contactDetails.addresses[0].city))
                {
                    // City and postal code are required, but no length limit is applied to them
                    // here.
                    responseStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "City" } }, true);
                    return responseStatus;
                }

                //3.i Validation of StateProvince field completed
                if (!(string.IsNullOrEmpty(contactDetails.addresses[0].stateProvince)))
                {
                    // State or province is optional. When it is given, it may have at most 200
                    // characters.
                    if (contactDetails.addresses[0].stateProvince.Length > 200)
                    {
                        responseStatus = PopulateStatus(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string> { { "RequiredFieldName", "StateProvince" }, { "MaximumLength", "200" } }, true);
                        return responseStatus;
                    }
                }

                //3.j Validation of PostalCode field 
                if (string.IsNullOrEmpty(contactDetails.addresses[0].postalCode))
                {
                    // The postal code content is not checked here; only its presence matters.
                    responseStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "PostalCode" } }, true);
                    return responseStatus;
                }

                //3.k Validation of Email field completed
                if (string.IsNullOrEmpty(contactDetails.emailAddress))
                {
                    // An email address is required, but its format is not checked.
                    responseStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "EmailAddress" } }, true);
                    return responseStatus;
                }


                // Order customizations come from the first order entry and item customizations
                // from its first item; every lookup below reads one of these two collections. An
                // exception thrown by these lookups reaches the public wrapper and is reported as
                // PROCESS_FAILURE.
                Collection<NameValueParameter> orderCustomizations = submitOrdersSearchOptions.orderEntryRequests[0].orderCustomizations;
                Collection<NameValueParameter> itemCustomizations = submitOrdersSearchOptions.orderEntryRequests[0].inventoryOrderItems[0].itemCustomizations;

                //3.l Validation of CampaignCode field completed
                if (string.IsNullOrEmpty(orderCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderProjectNumber")) != null ? orderCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderProjectNumber")).parameterValue : string.Empty))
                {
                    responseStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "OrderProjectNumber" } }, true);
                    return responseStatus;
                }

                //3.m Validation of SubCampaignCode field completed
                if (string.IsNullOrEmpty(orderCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderProjectNumber")) != null ? orderCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderProjectNumber")).parameterValue : string.Empty))
                {
                    // BuildSubmitOrdersRequest derives both CampaignCode and SubCampaignCode from
                    // this one OrderProjectNumber parameter, so its presence covers the
                    // sub-campaign code as well.
                    responseStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "OrderProjectNumber" } }, true);
                    return responseStatus;
                }

                //3.n Validation of VendorName field completed
                if (string.IsNullOrEmpty(itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("SupplierItemId")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("SupplierItemId")).parameterValue : string.Empty))
                {
                    // SupplierItemId is required here for the first item. BuildSubmitOrdersRequest
                    // splits it on '::' into vendor, SKU and catalogue for every item.
                    responseStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "SupplierItemId" } }, true);
                    return responseStatus;
                }

                // OrderedByParticipantToken becomes the UserID in the payload's participant
                // identifier.
                if (string.IsNullOrEmpty(itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderedByParticipantToken")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderedByParticipantToken")).parameterValue : string.Empty))
                {
                    responseStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "OrderedByParticipantToken" } }, true);
                    return responseStatus;
                }

                // ShipToName, the two ordering names and the two-character country code are copied
                // into the shipping information. They come from item customizations, not from the
                // contact details.
                if (string.IsNullOrEmpty(itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ShipToName")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ShipToName")).parameterValue : string.Empty))
                {
                    responseStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "ShipToName" } }, true);
                    return responseStatus;
                }
                if (string.IsNullOrEmpty(itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderedByFirstName")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderedByFirstName")).parameterValue : string.Empty))
                {
                    responseStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "OrderByFirstName" } }, true);
                    return responseStatus;
                }
                if (string.IsNullOrEmpty(itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderedByLastName")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderedByLastName")).parameterValue : string.Empty))
                {
                    responseStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "OrderedByLastName" } }, true);
                    return responseStatus;
                }
                // Only presence is checked; the country code is not checked for length or form.
                if (string.IsNullOrEmpty(itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ShipToCountryCode2Char")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ShipToCountryCode2Char")).parameterValue : string.Empty))
                {
                    responseStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "ShipToCountryCode2Char" } }, true);
                    return responseStatus;
                }
                // The three price parts are required because addUpPoints adds them into each
                // item's Points. Their presence is checked for the first item only, and their
                // numeric form is not checked here.
                if (string.IsNullOrEmpty(itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ItemSellMerchandise")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ItemSellMerchandise")).parameterValue : string.Empty))
                {
                    responseStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "ItemSellMerchandise" } }, true);
                    return responseStatus;
                }
                else if (string.IsNullOrEmpty(itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ItemSellShipping")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ItemSellShipping")).parameterValue : string.Empty))
                {
                    responseStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "ItemSellShipping" } }, true);
                    return responseStatus;
                }
                else if (string.IsNullOrEmpty(itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ItemSellOther")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ItemSellOther")).parameterValue : string.Empty))
                {
                    responseStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "ItemSellOther" } }, true);
                    return responseStatus;
                }
                //3.p Validation of OneFSOrderNumber field completed
                string strOneFSOrderNumber = itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("MaritzTransactionId")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("MaritzTransactionId")).parameterValue : string.Empty;
                // A missing transaction id parameter gives an empty string, which passes this
                // length test and then fails the emptiness test. A 21-character value fails with
                // FIELD_TOO_LONG and MaximumLength 20.
                if (strOneFSOrderNumber.Length > 20)
                {
                    responseStatus = PopulateStatus(ErrorFields.FIELD_TOO_LONG, new Dictionary<string, string> { { "RequiredFieldName", "OneFSOrderNumbe(SourceTranscationID)" }, { "MaximumLength", "20" } }, true);
                    return responseStatus;
                }
                else if (string.IsNullOrEmpty(strOneFSOrderNumber))
                {
                    responseStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, new Dictionary<string, string> { { "RequiredFieldName", "OneFSOrderNumber" } }, true);
                    return responseStatus;
                }
                // marketPrice receives the parsed value. The outcome depends only on whether
                // MarketPrice parses.
                decimal marketPrice;


                //3.r Validation of MarketPrice field completed
                if (!decimal.TryParse(itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("MarketPrice")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("MarketPrice")).parameterValue : string.Empty, out marketPrice))
                {
                    // decimal.TryParse uses the current culture, so the accepted decimal separator
                    // follows the thread's culture. A missing MarketPrice parses as an empty
                    // string and fails with INVALID_DATA_TYPE.
                    responseStatus = PopulateStatus(ErrorFields.INVALID_DATA_TYPE, new Dictionary<string, string> { { "RequiredFieldName", "MarketPrice" } }, true);
                    return responseStatus;
                }

                // With null parameters, the SUCCESS template goes into DetailedMessage unchanged.
                // The caller compares only the status code.
                responseStatus = PopulateStatus(ErrorFields.SUCCESS, null, true);
            }
            catch
            {
                throw;
            }
            return responseStatus;
        }

        /// <summary>
        /// Builds the unencrypted order payload. It assumes ValidateSubmitOrdersRequest returned
        /// SUCCESS, because it indexes the first entry, item, address and participant without null
        /// checks. It also needs marsEvent to be set. Most fields come from the first entry, but
        /// ItemInformation takes one element per inventory item across all entries.
        /// </summary>
        private RequestToken BuildSubmitOrdersRequest(Maritz.MMS.Entities.Order.SubmitOrdersSearchOptions submitOrdersSearchOptions, ApplicationData applicationData)
        {
            RequestToken veltalixSubmitOrdersRequest = null;
            Maritz.MMS.Entities.Core.ServiceStatus responseStatus = null;
            try
            {
                veltalixSubmitOrdersRequest = new RequestToken();

                // With no order entries, the RequestToken is returned as constructed, with none of
                // the fields below set.
                if (submitOrdersSearchOptions != null &&
                    submitOrdersSearchOptions.orderEntryRequests != null &&
                    submitOrdersSearchOptions.orderEntryRequests.Any())
                {
                    Collection<NameValueParameter> itemCustomizations = submitOrdersSearchOptions.orderEntryRequests[0].inventoryOrderItems[0].itemCustomizations;

                    Collection<NameValueParameter> orderCustomizations = submitOrdersSearchOptions.orderEntryRequests[0].orderCustomizations;

                    ParticipantDemographics contactDetails = submitOrdersSearchOptions.orderEntryRequests[0].participantIdentification.participantInformation.contactInformation;

                    //RequestIdentifier
                    veltalixSubmitOrdersRequest.requestIndentifier.ProjectIdentifier =
                        ConfigurationManager.AppSettings["ProjectIdentifier"] != null ? ConfigurationManager.AppSettings["ProjectIdentifier"] : string.Empty;
                    // The token inside the encrypted payload is the caller's transaction id, the
                    // same value SubmitOrders puts on the wrapper.
                    veltalixSubmitOrdersRequest.requestIndentifier.TokenForGC = marsEvent.TransactionID.ToString();

                    //ParticipantIdentifier
                    veltalixSubmitOrdersRequest.participantIdentifier.UserID = itemCustomizations != null && itemCustomizations.Count > 0 ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderedByParticipantToken")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderedByParticipantToken")).parameterValue : string.Empty : string.Empty;
                    veltalixSubmitOrdersRequest.participantIdentifier.CampaignCode = orderCustomizations != null && orderCustomizations.Count > 0 ? orderCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderProjectNumber")) != null ? orderCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderProjectNumber")).parameterValue : string.Empty : string.Empty;
                    // Keeps the last five characters. OrderProjectNumber 'PRJ0012345' has length
                    // 10, and Substring(5) gives '12345'. A value of exactly five characters
                    // becomes Substring(0), which is the same value, and shorter values stay as
                    // they are.
                    if (veltalixSubmitOrdersRequest.participantIdentifier.CampaignCode.Length >= 5) // Trim CampaignCode to last 5 digits
                        veltalixSubmitOrdersRequest.participantIdentifier.CampaignCode = veltalixSubmitOrdersRequest.participantIdentifier.CampaignCode.Substring(veltalixSubmitOrdersRequest.participantIdentifier.CampaignCode.Length - 5);
                    // SubCampaignCode reads the same OrderProjectNumber parameter and is trimmed
                    // the same way, so it ends up equal to CampaignCode.
                    veltalixSubmitOrdersRequest.participantIdentifier.SubCampaignCode = orderCustomizations != null && orderCustomizations.Count > 0 ? orderCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderProjectNumber")) != null ? orderCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderProjectNumber")).parameterValue : string.Empty : string.Empty;
                    if (veltalixSubmitOrdersRequest.participantIdentifier.SubCampaignCode.Length >= 5)
                        veltalixSubmitOrdersRequest.participantIdentifier.SubCampaignCode = veltalixSubmitOrdersRequest.participantIdentifier.SubCampaignCode.Substring(veltalixSubmitOrdersRequest.participantIdentifier.SubCampaignCode.Length - 5);

                    //OrderShippingInformation
                    veltalixSubmitOrdersRequest.orderShippingInformation.CountryCode = itemCustomizations != null && itemCustomizations.Count > 0 ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ShipToCountryCode2Char")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ShipToCountryCode2Char")).parameterValue : string.Empty : string.Empty;
                    veltalixSubmitOrdersRequest.orderShippingInformation.RecepientName = itemCustomizations != null && itemCustomizations.Count > 0 ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ShipToName")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ShipToName")).parameterValue : string.Empty : string.Empty;
                    veltalixSubmitOrdersRequest.orderShippingInformation.FirstName = itemCustomizations != null && itemCustomizations.Count > 0 ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderedByFirstName")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderedByFirstName")).parameterValue : string.Empty : string.Empty;
                    veltalixSubmitOrdersRequest.orderShippingInformation.LastName = itemCustomizations != null && itemCustomizations.Count > 0 ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderedByLastName")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderedByLastName")).parameterValue : string.Empty : string.Empty;
                    // Only the first three lines of the first address are sent, together with
                    // city, state and postal code.
                    veltalixSubmitOrdersRequest.orderShippingInformation.AddressLine1 = contactDetails.addresses[0].addressLine1;
                    veltalixSubmitOrdersRequest.orderShippingInformation.AddressLine2 = contactDetails.addresses[0].addressLine2;
                    veltalixSubmitOrdersRequest.orderShippingInformation.AddressLine3 = contactDetails.addresses[0].addressLine3;
                    veltalixSubmitOrdersRequest.orderShippingInformation.City = contactDetails.addresses[0].city;
                    veltalixSubmitOrdersRequest.orderShippingInformation.StateProvince = contactDetails.addresses[0].stateProvince;
                    veltalixSubmitOrdersRequest.orderShippingInformation.PostalCode = contactDetails.addresses[0].postalCode;
                    // Phones are optional. With no contact numbers, both phone fields keep the
                    // values RequestToken was created with.
                    if (contactDetails.contactNumbers != null && contactDetails.contactNumbers.Count > 0)
                    {
                        // HomeNightPhone takes the first number typed Home.
                        if (contactDetails.contactNumbers.Any(cn => cn.phoneType == Maritz.MMS.Entities.Participant.PhoneType.Home))
                            veltalixSubmitOrdersRequest.orderShippingInformation.HomeNightPhone = contactDetails.contactNumbers.FirstOrDefault(cn => cn.phoneType == Maritz.MMS.Entities.Participant.PhoneType.Home).phoneNumber;
                        // BusinessDayPhone takes the first Business number. When that leaves it
                        // empty, the first Mobile number is used. For example, numbers {Home
                        // '111', Mobile '222'} give HomeNightPhone '111' and BusinessDayPhone
                        // '222'.
                        if (contactDetails.contactNumbers.Any(cn => cn.phoneType == Maritz.MMS.Entities.Participant.PhoneType.Business))
                            veltalixSubmitOrdersRequest.orderShippingInformation.BusinessDayPhone = contactDetails.contactNumbers.FirstOrDefault(cn => cn.phoneType == Maritz.MMS.Entities.Participant.PhoneType.Business).phoneNumber;
                        if (string.IsNullOrEmpty(veltalixSubmitOrdersRequest.orderShippingInformation.BusinessDayPhone))
                        {
                            if (contactDetails.contactNumbers.Any(cn => cn.phoneType == Maritz.MMS.Entities.Participant.PhoneType.Mobile))
                                veltalixSubmitOrdersRequest.orderShippingInformation.BusinessDayPhone = contactDetails.contactNumbers.FirstOrDefault(cn => cn.phoneType == Maritz.MMS.Entities.Participant.PhoneType.Mobile).phoneNumber;
                            if (string.IsNullOrEmpty(veltalixSubmitOrdersRequest.orderShippingInformation.BusinessDayPhone))
                            {
                                if (contactDetails.contactNumbers.Any(cn => cn.phoneType == Maritz.MMS.Entities.Participant.PhoneType.Business))
                                    veltalixSubmitOrdersRequest.orderShippingInformation.BusinessDayPhone = contactDetails.contactNumbers.FirstOrDefault(cn => cn.phoneType == Maritz.MMS.Entities.Participant.PhoneType.Business).phoneNumber;
                            }
                        }
                    }
                    // The email passed validation, so it is non-empty here.
                    veltalixSubmitOrdersRequest.orderShippingInformation.Email = contactDetails.emailAddress;
                    // SupplierMisc1 is optional and is sent as Miscellaneous1, empty when absent.
                    veltalixSubmitOrdersRequest.orderShippingInformation.Miscellaneous1 = itemCustomizations != null && itemCustomizations.Count > 0 ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("SupplierMisc1")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("SupplierMisc1")).parameterValue : string.Empty : string.Empty;
                    // The chained assignment stores the same taxId value in both the shipping
                    // CPFNumber and the participant CPFNumber.
                    veltalixSubmitOrdersRequest.orderShippingInformation.CPFNumber = veltalixSubmitOrdersRequest.participantIdentifier.CPFNumber = itemCustomizations != null && itemCustomizations.Count > 0 ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("taxId")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("taxId")).parameterValue : string.Empty : string.Empty;
                    // Only a non-empty taxId causes the decryption service call. An empty one is
                    // sent as empty in both places.
                    if (!string.IsNullOrEmpty(veltalixSubmitOrdersRequest.orderShippingInformation.CPFNumber))
                    {
                        // Both fields are overwritten with the decrypted value. If the service
                        // fails, DecryptTaxIDCPFNumber throws, the catch below rethrows, and the
                        // public wrapper reports PROCESS_FAILURE.
                        veltalixSubmitOrdersRequest.orderShippingInformation.CPFNumber = veltalixSubmitOrdersRequest.participantIdentifier.CPFNumber = this.DecryptTaxIDCPFNumber(veltalixSubmitOrdersRequest.orderShippingInformation.CPFNumber, applicationData, out responseStatus);
                    }

                    int iterator = 0;
                    // iterator counts items across every order entry, so ItemInformation gets one
                    // entry per inventory item in submission order. Each item takes its supplier
                    // id and points from its own customizations, and its locale from its own
                    // order entry.
                    foreach (OrderEntry orderEntry in submitOrdersSearchOptions.orderEntryRequests)
                    {
                        // Every order entry must have a non-null inventoryOrderItems collection,
                        // and every item must have non-null itemCustomizations, because both are
                        // enumerated here without checks.
                        foreach (BaseOrderItem orderItems in orderEntry.inventoryOrderItems)
                        {
                            if (orderItems.itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("SupplierItemId")) != null)
                            {
                                // SupplierItemId joins vendor, SKU and catalogue with '::'. For
                                // example, 'VendorA::SKU1::CAT9' splits into ['VendorA', 'SKU1',
                                // 'CAT9']. The value must have at least three parts, since tree[1]
                                // and tree[2] are read without a length check.
                                string[] tree = (orderItems.itemCustomizations != null && orderItems.itemCustomizations.Count > 0 ? orderItems.itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("SupplierItemId")) != null ? orderItems.itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("SupplierItemId")).parameterValue : string.Empty : string.Empty).Split(new string[] { "::" }, StringSplitOptions.None);
                                if (tree != null && tree.Any())
                                {
                                    // A new Item is appended and then reached through iterator.
                                    // The list position and iterator stay in step only when every
                                    // item adds an Item here.
                                    veltalixSubmitOrdersRequest.participantOrderDetails.ItemInformation.Add(new Item());
                                    veltalixSubmitOrdersRequest.participantOrderDetails.ItemInformation[iterator].VendorName = tree[0];
                                    veltalixSubmitOrdersRequest.participantOrderDetails.ItemInformation[iterator].ItemSKU = tree[1];
                                    veltalixSubmitOrdersRequest.participantOrderDetails.ItemInformation[iterator].Catalogue = tree[2];
                                }
                            }
                            // Locale comes from OrderLocale on the item's own order entry, and is
                            // an empty string when absent.
                            veltalixSubmitOrdersRequest.participantOrderDetails.ItemInformation[iterator].Locale = orderEntry.orderCustomizations != null && orderEntry.orderCustomizations.Count > 0 ? orderEntry.orderCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderLocale")) != null ? orderEntry.orderCustomizations.FirstOrDefault(p => p.parameterName.Equals("OrderLocale")).parameterValue : string.Empty : string.Empty;
                            // Quantity is copied from the order item as is.
                            veltalixSubmitOrdersRequest.participantOrderDetails.ItemInformation[iterator].Quantity = orderItems.quantity;
                            // Points is the string sum of this item's three price parts from
                            // addUpPoints. Parts that are not whole numbers make addUpPoints
                            // throw, which ends the build.
                            veltalixSubmitOrdersRequest.participantOrderDetails.ItemInformation[iterator].Points = addUpPoints(orderItems.itemCustomizations);
                            iterator++;
                        }
                    }
                    // OneFSOrderNumber uses the transaction id of the first item only, normalized
                    // by FormatTransactionId, so '12345-7' is sent as '12345-07'.
                    veltalixSubmitOrdersRequest.participantOrderDetails.OneFSOrderNumber = FormatTransactionId(itemCustomizations != null && itemCustomizations.Count > 0 ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("MaritzTransactionId")) != null ? itemCustomizations.FirstOrDefault(p => p.parameterName.Equals("MaritzTransactionId")).parameterValue : string.Empty : string.Empty);
                    // The fraud status field is always sent with the fixed value ACCEPT.
                    veltalixSubmitOrdersRequest.participantOrderDetails.AcertifyFraudStatus = "ACCEPT";
                }
            }
            catch (Exception ex)
            {
                // Marks the current provider event as failed and logs against it. The exception
                // then goes back to SubmitOrders, whose public wrapper turns it into
                // PROCESS_FAILURE.
                UpdateProviderEvent(Maritz.MMS.Entities.Performance.Mode.Error);
                responseStatus = PopulateStatus(ErrorFields.SUBSYTEM_EXCEPTION, new Dictionary<string, string> { }, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex, AppDomain.CurrentDomain.FriendlyName, Maritz.MMS.Entities.Performance.Severity.Error);
                throw ex;
            }
            return veltalixSubmitOrdersRequest;
        }

        /// <summary>
        /// Serializes the RequestToken to XML without a declaration or namespace attributes, and
        /// encrypts it with a key from configuration. The AESKey setting holds base64 bytes that
        /// AESEncryptionDecryption decrypts to get the key string. Both AESKey and
        /// ProjectIdentifier must be configured; otherwise aesKey stays null and is passed to
        /// Encrypt as is. Only EncryptedRequestToken is set here, and SubmitOrders fills the two
        /// plain fields.
        /// </summary>
        private RequestGCOnlineOrder wrapXmlwithRequest(RequestToken requestToken)
        {
            string requestWithSensitiveInformation = null;
            string aesKey = null;
            RequestGCOnlineOrder requestGCOnlineOrder = new RequestGCOnlineOrder();
            requestWithSensitiveInformation = SerializeObject(requestToken);
            if (ConfigurationManager.AppSettings["AESKey"] != null && ConfigurationManager.AppSettings["ProjectIdentifier"] != null)
                aesKey = AESEncryptionDecryption.DecryptStringFromBytes_Aes(Convert.FromBase64String(ConfigurationManager.AppSettings["AESKey"] != null ? ConfigurationManager.AppSettings["AESKey"] : string.Empty));
            requestGCOnlineOrder.EncryptedRequestToken = SecurityEncryptionDescryption.Encrypt(requestWithSensitiveInformation, aesKey);
            return requestGCOnlineOrder;

        }

        /// <summary>
        /// Adds the whole-number values of ItemSellMerchandise, ItemSellShipping and ItemSellOther
        /// and returns the total as a string, so '100', '25' and '0' give '125'. A missing part
        /// gives an empty string, which Convert.ToInt32 also rejects with FormatException. Every
        /// exception is rethrown to BuildSubmitOrdersRequest.
        /// </summary>
        private string addUpPoints(Collection<NameValueParameter> orderItemCustomizations)
        {
            int MerchantSkuPrice = 0;
            int shippingPrice = 0;
            int otherPirce = 0;
            try
            {
                // Convert.ToInt32 accepts only whole numbers. A decimal such as "12.50" raises
                // FormatException. Validation only checks that these values are present, so
                // such exceptions surface here and abort building the request.
                MerchantSkuPrice = Convert.ToInt32(orderItemCustomizations != null && orderItemCustomizations.Count > 0 ? orderItemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ItemSellMerchandise")) != null ? orderItemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ItemSellMerchandise")).parameterValue : string.Empty : string.Empty);
                shippingPrice = Convert.ToInt32(orderItemCustomizations != null && orderItemCustomizations.Count > 0 ? orderItemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ItemSellShipping")) != null ? orderItemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ItemSellShipping")).parameterValue : string.Empty : string.Empty);
                otherPirce = Convert.ToInt32(orderItemCustomizations != null && orderItemCustomizations.Count > 0 ? orderItemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ItemSellOther")) != null ? orderItemCustomizations.FirstOrDefault(p => p.parameterName.Equals("ItemSellOther")).parameterValue : string.Empty : string.Empty);
            }
            catch (FormatException fe)
            {
                throw fe;
            }
            catch (OverflowException oe)
            {
                throw oe;
            }
            catch (Exception e)
            {
                throw e;
            }
            return Convert.ToString(MerchantSkuPrice + shippingPrice + otherPirce);
        }

        /// <summary>
        /// Processes the submit orders response.
        /// </summary>
        /// <param name="veltalixRequest">The veltalix request.</param>
        /// <returns></returns>
        private Maritz.MMS.Entities.Order.SubmitOrdersSearchResult ProcessSubmitOrdersResponse(RequestGCOnlineOrder veltalixRequest)
        {
            // Sends the wrapped request and converts the reply. A SUCCESS or FAILOVER_SUCCESS
            // status from the send step leads to decrypting the reply; any other status is copied
            // onto the result unchanged. Exceptions are caught and turned into TIMEOUT or
            // SUBSYTEM_EXCEPTION statuses, so this method returns a result instead of throwing.
            Maritz.MMS.Entities.Order.SubmitOrdersSearchResult submitOrderResponse = null;
            Maritz.MMS.Entities.Core.ServiceStatus responseStatus;
            ResponseGCOnlineOrder responseGCOnlineOrder = null;
            try
            {
                submitOrderResponse = new Maritz.MMS.Entities.Order.SubmitOrdersSearchResult();
                // The send step reports its outcome through responseStatus. On its error paths,
                // the object it returns is the empty ResponseGCOnlineOrder it created at the
                // start, so the status is checked before the body is used.
                responseGCOnlineOrder = InvokeVeltalixForSubmitOrders(veltalixRequest, out responseStatus);

                // An HTTP 302 reply arrives as FAILOVER_SUCCESS. It is decrypted and parsed like a
                // success but keeps its own status on the result.
                if (responseStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS) || responseStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.FAILOVER_SUCCESS))
                {
                    if (responseGCOnlineOrder != null)
                    {
                        // The reply token is decrypted with the same configured key as the
                        // request, again recovered from the base64 AESKey setting. If the setting
                        // is missing, Convert.FromBase64String throws, and the general catch below
                        // reports SUBSYTEM_EXCEPTION.
                        string decryptVeltalixOrderResponse = SecurityEncryptionDescryption.Decrypt(responseGCOnlineOrder.EncryptedResponseToken, AESEncryptionDecryption.DecryptStringFromBytes_Aes(Convert.FromBase64String(ConfigurationManager.AppSettings["AESKey"])));
                        // Decrypted text that is not XML leaves the result without order entries
                        // but with the send step's success status.
                        if (IsValidXML(decryptVeltalixOrderResponse))
                        {
                            XmlDocument orderResponse = new XmlDocument();
                            orderResponse.LoadXml(decryptVeltalixOrderResponse);
                            // The confirmation number is read from
                            // /ResponseToken/OrderConfirmation/GCRedemptionConfirmationNumber. If
                            // that node is absent, SelectSingleNode returns null, reading
                            // InnerText throws, and the result ends with SUBSYTEM_EXCEPTION.
                            string primaryId = orderResponse.SelectSingleNode("/ResponseToken/OrderConfirmation/GCRedemptionConfirmationNumber").InnerText;

                            //Copy to submitOrdersSearchResult                       
                            Collection<Maritz.MMS.Entities.Order.OrderEntryResponse> orderEntryResponses = new Collection<Maritz.MMS.Entities.Order.OrderEntryResponse>();
                            // The result holds one order entry with one ship-to group, one order
                            // line and one customization, PrimaryId, set to the confirmation
                            // number, however many items were sent.
                            Maritz.MMS.Entities.Order.OrderEntryResponse orderEntryResponse = new Maritz.MMS.Entities.Order.OrderEntryResponse();
                            orderEntryResponse.orderStatusInfo = new Maritz.MMS.Entities.Order.OrderStatusInfo();
                            orderEntryResponse.orderStatusInfo.orderStatusDetail = new Maritz.MMS.Entities.Order.OrderEntryOrderStatusDetail();
                            orderEntryResponse.orderStatusInfo.orderStatusDetail.shipToGroupStatuses = new Collection<Maritz.MMS.Entities.Order.ShipToGroupStatus>();
                            Maritz.MMS.Entities.Order.ShipToGroupStatus shipGrpStatus = new Maritz.MMS.Entities.Order.ShipToGroupStatus();
                            shipGrpStatus.orderLineStatuses = new Collection<Maritz.MMS.Entities.Order.OrderEntryOrderLineStatus>();
                            Maritz.MMS.Entities.Order.OrderEntryOrderLineStatus orderEntryOrderLineStatus = new Maritz.MMS.Entities.Order.OrderEntryOrderLineStatus();
                            orderEntryOrderLineStatus.orderItemCustomizations = new Collection<Maritz.MMS.Entities.Order.OrderItemCustomization>();
                            orderEntryOrderLineStatus.orderItemCustomizations.Add(new Maritz.MMS.Entities.Order.OrderItemCustomization
                            {
                                customCode = "PrimaryId",
                                customValue = primaryId
                            });
                            shipGrpStatus.orderLineStatuses.Add(orderEntryOrderLineStatus);
                            orderEntryResponse.orderStatusInfo.orderStatusDetail.shipToGroupStatuses.Add(shipGrpStatus);
                            orderEntryResponses.Add(orderEntryResponse);

                            submitOrderResponse.orderEntryResponses = orderEntryResponses;
                            // A plain success gets a newly built SUCCESS status. A failover
                            // success keeps the status from the send step.
                            if (responseStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
                            {
                                submitOrderResponse.status = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<string, string>(), true);
                            }
                            else
                            {
                                submitOrderResponse.status = responseStatus;
                            }

                        }
                        else
                        {
                            submitOrderResponse.status = responseStatus;
                        }
                    }
                }
                else
                {
                    submitOrderResponse.status = responseStatus;
                }
            }
            catch (TimeoutException ex)
            {
                // A timeout closes the provider event as failed, sets TIMEOUT on the result and
                // logs. The exception is not rethrown.
                UpdateProviderEvent(Maritz.MMS.Entities.Performance.Mode.Error);
                responseStatus = PopulateStatus(ErrorFields.TIMEOUT, new Dictionary<string, string> { }, true);
                if (submitOrderResponse != null)
                    submitOrderResponse.status = responseStatus;
                EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex, AppDomain.CurrentDomain.FriendlyName, Maritz.MMS.Entities.Performance.Severity.Error);
            }
            catch (Exception ex)
            {
                // Any other exception, including one from decryption or XML reading, is recorded
                // the same way with SUBSYTEM_EXCEPTION.
                UpdateProviderEvent(Maritz.MMS.Entities.Performance.Mode.Error);
                responseStatus = PopulateStatus(ErrorFields.SUBSYTEM_EXCEPTION, new Dictionary<string, string> { }, true);
                if (submitOrderResponse != null)
                    submitOrderResponse.status = responseStatus;
                EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex, AppDomain.CurrentDomain.FriendlyName, Maritz.MMS.Entities.Performance.Severity.Error);
            }
            return submitOrderResponse;

        }

        /// <summary>
        /// Validates the XML.
        /// </summary>
        /// <param name="xmlContent">Content of the XML.</param>
        /// <returns></returns>
        private static bool IsValidXML(string xmlContent)
        {
            // Parses into a throwaway document, so callers parse the text again to use it. Any
            // exception during parsing makes the method return false.
            XmlDocument document = new XmlDocument();

            try
            {
                document.LoadXml(xmlContent);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decrypts encrypted the tax identifier CPF number.
        /// </summary>
        /// <param name="strEncryptedTaxIDCPFNumber">The string encrypted tax identifier CPF number.</param>
        /// <param name="applicationData">The application data.</param>
        /// <param name="serviceCallStatus">The service call status.</param>
        /// <returns></returns>
        private string DecryptTaxIDCPFNumber(string strEncryptedTaxIDCPFNumber, ApplicationData applicationData, out Maritz.MMS.Entities.Core.ServiceStatus serviceCallStatus)
        {
            // Calls decryptType on EncryptionServiceClient with the program and client identifiers
            // from applicationData and three BR_ settings from configuration. It first opens a
            // provider event with service code '1FS.decryptType', so marsEvent must already be
            // set. On success it returns the decrypted value with serviceCallStatus SUCCESS. On
            // any failure it sets serviceCallStatus, closes the event as an error, logs and
            // rethrows.
            string strDecryptedCPFNumber = string.Empty;
            serviceCallStatus = new Maritz.MMS.Entities.Core.ServiceStatus();
            try
            {
                // Replaces providerEvent with the decryption event. The order post later opens its
                // own event, and this one is closed by UpdateProviderEvent on either path below.
                InitializeProviderEvent(marsEvent, "1FS", "decryptType");

                EnDecryptRequestPayLoad encryptRequestPayLoad = new EnDecryptRequestPayLoad();
                encryptRequestPayLoad.PartnerIdentifier = applicationData.GetAttributeValueByCd("ProgramId");
                encryptRequestPayLoad.ClientIdentifier = applicationData.GetAttributeValueByCd("ClientIdentifier");

                EncryptRequest request = new EncryptRequest();
                request.SecondaryCredential = ConfigurationManager.AppSettings["BR_SecondaryCredential"];
                request.Type = ConfigurationManager.AppSettings["BR_Type"];
                request.SubType = ConfigurationManager.AppSettings["BR_SubType"];
                request.Value = strEncryptedTaxIDCPFNumber;
                encryptRequestPayLoad.EnDecryptRequest = request;

                // Only the partner and client identifiers are logged, not the value being
                // decrypted.
                EventServiceHelper.MakeLogEntry("CPF Number decryption starts", providerEvent, AppDomain.CurrentDomain.FriendlyName, "PartnerIdentifier: " + encryptRequestPayLoad.PartnerIdentifier + " | ClientIdentifier: " + encryptRequestPayLoad.ClientIdentifier, Maritz.MMS.Entities.Performance.Severity.Information);

                EncryptionServiceClient service = new EncryptionServiceClient();
                encryptTypeResponse res = new encryptTypeResponse(service.decryptType(encryptRequestPayLoad));
                // A reply with Success false is turned into an exception carrying the service's
                // ErrorMessage, so it takes the same error path as a transport failure.
                if (res.EncryptResponsePayLoad.Success)
                {
                    this.UpdateProviderEvent(Mode.Success);
                    serviceCallStatus = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<string, string>(), true);
                    strDecryptedCPFNumber = res.EncryptResponsePayLoad.EnDecryptResponse.Value;
                    // Only the masked value returned by the service is written to the log.
                    EventServiceHelper.MakeLogEntry("CPF Number decryption finished successfully.", providerEvent, AppDomain.CurrentDomain.FriendlyName, "CPF Number masked value: " + res.EncryptResponsePayLoad.EnDecryptResponse.MaskedValue, Maritz.MMS.Entities.Performance.Severity.Information);
                }
                else
                {
                    strDecryptedCPFNumber = res.EncryptResponsePayLoad.ErrorMessage;
                    throw new Exception(strDecryptedCPFNumber);
                }
                return strDecryptedCPFNumber;
            }

            catch (TimeoutException ex)
            {
                // A timeout is recorded with TIMEOUT and the exception message under ErrorMessage,
                // then rethrown, so BuildSubmitOrdersRequest produces no payload.
                UpdateProviderEvent(Mode.Error);
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                keyValues.Add("ErrorMessage", ex.Message);
                serviceCallStatus = PopulateStatus(ErrorFields.TIMEOUT, keyValues, true);
                EventServiceHelper.MakeLogEntry("Error while decrypting CPF Number | Error code 118 | Timeout error", providerEvent, ex, AppDomain.CurrentDomain.FriendlyName, Maritz.MMS.Entities.Performance.Severity.Error);
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other failure, including the Success false case above, is recorded as
                // SUBSYTEM_EXCEPTION and rethrown.
                UpdateProviderEvent(Mode.Error);
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                keyValues.Add("ErrorMessage", ex.Message);
                serviceCallStatus = PopulateStatus(ErrorFields.SUBSYTEM_EXCEPTION, keyValues, true);
                EventServiceHelper.MakeLogEntry("Error while decrypting CPF Number | Error code 500", providerEvent, ex, AppDomain.CurrentDomain.FriendlyName, Maritz.MMS.Entities.Performance.Severity.Error);
                throw ex;
            }
        }

        /// <summary>  
        /// Encrypts the tax identifier CPF number. 
        /// </summary>
        /// <param name="strUnencryptedTaxIDCPFNumber">The string unencrypted tax identifier CPF number.</param>
        /// <param name="applicationData">The application data.</param>
        public string EncryptTaxIDCPFNumber(string strUnencryptedTaxIDCPFNumber, ApplicationData applicationData)
        {
            // Does the reverse of the decryption call using encryptType, with the same payload
            // fields and configuration settings. It opens no provider event and writes no log. A
            // reply with Success false becomes an exception with the service's ErrorMessage, and
            // every exception is rethrown to the caller.
            string strEncryptedCPF = string.Empty;

            try
            {
                EnDecryptRequestPayLoad encryptRequestPayLoad = new EnDecryptRequestPayLoad();
                encryptRequestPayLoad.PartnerIdentifier = applicationData.GetAttributeValueByCd("ProgramId");
                encryptRequestPayLoad.ClientIdentifier = applicationData.GetAttributeValueByCd("ClientIdentifier");

                EncryptRequest request = new EncryptRequest();
                request.SecondaryCredential = ConfigurationManager.AppSettings["BR_SecondaryCredential"];
                request.Type = ConfigurationManager.AppSettings["BR_Type"];
                request.SubType = ConfigurationManager.AppSettings["BR_SubType"];
                request.Value = strUnencryptedTaxIDCPFNumber;
                encryptRequestPayLoad.EnDecryptRequest = request;

                EncryptionServiceClient service = new EncryptionServiceClient();
                encryptTypeResponse res = new encryptTypeResponse(service.encryptType(encryptRequestPayLoad));
                if (res.EncryptResponsePayLoad.Success)
                {
                    strEncryptedCPF = res.EncryptResponsePayLoad.EnDecryptResponse.Value;
                }
                else
                {
                    throw new Exception(res.EncryptResponsePayLoad.ErrorMessage);
                }
                return strEncryptedCPF;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Initializes the provider event.
        /// </summary>
        /// <param name="parentEvent">The parent event.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="operationName">Name of the operation.</param>
        private void InitializeProviderEvent(Maritz.MMS.Entities.Performance.Interfaces.IEvent parentEvent, string provider, string operationName)
        {
            try
            {
                // The service code is provider and operation joined by a dot, so '1FS' and
                // 'decryptType' give '1FS.decryptType'. ClientName is read from marsEvent, which
                // must be set.
                this.providerEvent = InitializeEvent(provider + "." + operationName, this.marsEvent.ClientName, parentEvent);
                // The event is recorded once when opened and again when UpdateProviderEvent closes
                // it.
                EventServiceHelper.CreateEvent(this.providerEvent as Maritz.MMS.Entities.Performance.MMSEvent);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Turns an error reply into one readable line. For XML, the result is 'ErrorCode:
        /// c|ErrorIdentifier: i|ErrorDescription: d', read from /ResponseToken/ErrorDetails, with
        /// an extra note after the code when it is 0000. Any other text is returned unchanged. If
        /// the ErrorCode, ErrorIdentifier or ErrorDescription node is missing, reading InnerText
        /// throws and the exception is rethrown.
        /// </summary>
        private string VeltalixResponseError(string errorResponse)
        {
            string returnStatus = string.Empty;
            XmlNode errorCodeNode;

            Dictionary<string, string> keyValues = new Dictionary<string, string>();

            try
            {
                if (IsValidXML(errorResponse))
                {
                    XmlDocument ResponseToken = new XmlDocument();
                    ResponseToken.LoadXml(errorResponse);

                    errorCodeNode = ResponseToken.SelectSingleNode("/ResponseToken/ErrorDetails/ErrorCode");
                    returnStatus += "ErrorCode: " + errorCodeNode.InnerText + "|";

                    // Codes are grouped by the field they name. For example, 1008, 1029 and 1047
                    // select RequiredFieldName City, while 1057 and any unlisted code fall to the
                    // default group with the name Unkown.
                    switch (errorCodeNode.InnerText)
                    {
                        case "0000": returnStatus += "TransactionID or TokenID could be repeated|"; this.PopulateStatus(ErrorFields.INVALID_TRANSACTIONID, null, false); break;
                        case "8888":
                        case "9999": this.PopulateStatus(ErrorFields.UNKNOWN_ERROR, null, false); break;
                        case "7777": keyValues.Add("RequiredFieldName", "ProjectIdentifierOrTokenForGC"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "2001":
                        case "2002": keyValues.Add("RequiredFieldName", "ProjectIdentifier"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "2005":
                        case "2006":
                        case "5555":
                        case "6666": keyValues.Add("RequiredFieldName", "TokenForGC"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1001":
                        case "1022": keyValues.Add("RequiredFieldName", "UserID"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1002":
                        case "1023":
                        case "1054": keyValues.Add("RequiredFieldName", "CampaignCode"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1003":
                        case "1024": keyValues.Add("RequiredFieldName", "SubCampaignCode"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1004":
                        case "1025":
                        case "1043": keyValues.Add("RequiredFieldName", "RecepientName"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1005":
                        case "1026":
                        case "1044": keyValues.Add("RequiredFieldName", "FirstName"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1006":
                        case "1027":
                        case "1045": keyValues.Add("RequiredFieldName", "LastName"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1007":
                        case "1028":
                        case "1046": keyValues.Add("RequiredFieldName", "AddressLine1"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1008":
                        case "1029":
                        case "1047": keyValues.Add("RequiredFieldName", "City"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1108":
                        case "1129":
                        case "1147": keyValues.Add("RequiredFieldName", "PostalCode"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1011":
                        case "1032":
                        case "1050": keyValues.Add("RequiredFieldName", "BusinessDayPhone"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1012":
                        case "1033":
                        case "1042": keyValues.Add("RequiredFieldName", "Email"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1014":
                        case "1034": keyValues.Add("RequiredFieldName", "OneFSOrderNumber"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1015":
                        case "1035": keyValues.Add("RequiredFieldName", "AcertifyFraudStatus"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1017":
                        case "1037":
                        case "1060": keyValues.Add("RequiredFieldName", "VendorName"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1018":
                        case "1038":
                        case "1055": keyValues.Add("RequiredFieldName", "Catalog"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1019":
                        case "1039": keyValues.Add("RequiredFieldName", "Locale"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1020":
                        case "1040":
                        case "1051":
                        case "1053":
                        case "1061": keyValues.Add("RequiredFieldName", "ItemSKU"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1021":
                        case "1041":
                        case "1052":
                        case "1056": keyValues.Add("RequiredFieldName", "Quantity"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1010":
                        case "1031":
                        case "1049":
                        case "1058": keyValues.Add("RequiredFieldName", "CountryCode"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1030":
                        case "1048": keyValues.Add("RequiredFieldName", "Country"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                        case "1057":
                        default: keyValues.Add("RequiredFieldName", "Unkown"); this.PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, true); break;
                    }

                    // The same node variable is reused for the identifier and the description,
                    // which are appended in that order after the code.
                    errorCodeNode = ResponseToken.SelectSingleNode("/ResponseToken/ErrorDetails/ErrorIdentifier");
                    returnStatus += "ErrorIdentifier: " + errorCodeNode.InnerText + "|";
                    errorCodeNode = ResponseToken.SelectSingleNode("/ResponseToken/ErrorDetails/ErrorDescription");
                    returnStatus += "ErrorDescription: " + errorCodeNode.InnerText;
                }
                else
                {
                    // A non-XML error body, such as plain text, passes through unchanged.
                    returnStatus = errorResponse;
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
            return returnStatus;
        }



        /// <summary>
        /// Invoke Ediredn API.
        /// </summary>
        /// <param name="VeltalixRequest">The Veltalix request.</param>
        /// <param name="serviceCallStatus">The service call status.</param>
        private ResponseGCOnlineOrder InvokeVeltalixForSubmitOrders(RequestGCOnlineOrder VeltalixRequest, out Maritz.MMS.Entities.Core.ServiceStatus serviceCallStatus)
        {
            // Posts the three wrapper fields as form data to the submit-orders URI setting and
            // reports the outcome through serviceCallStatus. A 2xx reply gives SUCCESS and a 302
            // reply gives FAILOVER_SUCCESS, and in both cases the JSON body is deserialized. Other
            // codes are mapped to error statuses that carry the decoded error text. Exceptions are
            // caught, not rethrown.
            serviceCallStatus = new Maritz.MMS.Entities.Core.ServiceStatus();
            string endpointAddress = string.Empty;
            ResponseGCOnlineOrder responseGCOnlineOrder = null;
            try
            {
                // Created before the call, so the caller receives this empty object on the error
                // paths. On success it is replaced by the deserialized body.
                responseGCOnlineOrder = new ResponseGCOnlineOrder();

                // This opens the provider event "Veltalix.SubmitOrder" as a child of the caller's
                // event. The event's end time and mode are set by UpdateProviderEvent.
                InitializeProviderEvent(marsEvent, "SubmitOrder");

                // The logged payload is the serialized wrapper, whose token field is already
                // encrypted.
                EventServiceHelper.MakeLogEntry("Sending SubmitOrders Request to Veltalix", providerEvent, AppDomain.CurrentDomain.FriendlyName, SerializeObject(VeltalixRequest), Maritz.MMS.Entities.Performance.Severity.Information);
                // StartDateTime is reset here so the event's duration covers only the HTTP post,
                // not the event creation and logging above.
                providerEvent.StartDateTime = DateTime.Now;

                // A missing URI setting becomes an empty string rather than null.
                endpointAddress = ConfigurationManager.AppSettings["VeltalixSubmitOrdersUri"] != null ? ConfigurationManager.AppSettings["VeltalixSubmitOrdersUri"] : string.Empty;
                // The endpoint receives ProjectIdentifier and TokenForGC as plain form values; the
                // order itself travels only inside EncryptedRequestToken.
                var httpContent = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "ProjectIdentifier", VeltalixRequest.ProjectIdentifier },
                        { "TokenForGC", VeltalixRequest.TokenForGC },
                        { "EncryptedRequestToken", VeltalixRequest.EncryptedRequestToken }
                   });
                HttpClient client = new HttpClient();
                // .Result blocks the calling thread until the post completes. Exceptions from the
                // task come wrapped in AggregateException and are handled by the general catch
                // below.
                HttpResponseMessage response = client.PostAsync(endpointAddress, httpContent).Result;
                String responseString = string.Empty;
                // 302 Found is accepted alongside 2xx replies, and both are read as a JSON
                // ResponseGCOnlineOrder.
                if (response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.Found)
                {
                    responseString = response.Content.ReadAsStringAsync().Result;
                    responseGCOnlineOrder = JsonConvert.DeserializeObject<ResponseGCOnlineOrder>(responseString);
                    // The provider event is closed as successful before the status is chosen.
                    UpdateProviderEvent(Mode.Success);
                    if (response.IsSuccessStatusCode)
                    {
                        serviceCallStatus = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<string, string>(), true);
                    }
                    else
                    {
                        serviceCallStatus = PopulateStatus(ErrorFields.FAILOVER_SUCCESS, new Dictionary<string, string>(), true);
                    }

                    EventServiceHelper.MakeLogEntry("Received SubmitOrders Response from Veltalix", providerEvent, AppDomain.CurrentDomain.FriendlyName, responseString, Maritz.MMS.Entities.Performance.Severity.Information);

                }
                else
                {
                    string veltalixResponseError = string.Empty;
                    responseString = response.Content.ReadAsStringAsync().Result;
                    // Error bodies may be either JSON with an encrypted token, which is decrypted
                    // first, or plain text. Both forms are turned into a readable error string by
                    // VeltalixResponseError.
                    if (responseString.Contains("EncryptedResponseToken"))
                    {
                        // The JSON error body is read as a flat string dictionary. Its
                        // EncryptedResponseToken is decrypted with the configured key before being
                        // decoded.
                        var result = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(responseString);
                        veltalixResponseError = VeltalixResponseError(SecurityEncryptionDescryption.Decrypt(result["EncryptedResponseToken"], AESEncryptionDecryption.DecryptStringFromBytes_Aes(Convert.FromBase64String(ConfigurationManager.AppSettings["AESKey"]))));
                    }
                    else
                    {
                        veltalixResponseError = VeltalixResponseError(responseString);
                    }

                    // An error reply closes the provider event as failed. The keys hold the
                    // endpoint, the numeric HTTP code, and the reason phrase joined to the decoded
                    // error text with '|'. For example, a 400 reply with reason 'Bad Request'
                    // gives ErrorDescription 'Bad Request|ErrorCode: …'.
                    UpdateProviderEvent(Mode.Error);
                    Dictionary<string, string> keyValues = new Dictionary<string, string>();
                    keyValues.Add("ExternalServiceCallName", endpointAddress);
                    keyValues.Add("ErrorCode", ((int)response.StatusCode).ToString());
                    keyValues.Add("ErrorDescription", response.ReasonPhrase + "|" + veltalixResponseError);
                    // 300, 400 and 401 become INVALID_REQUEST. 406 becomes MISSING_REQUIRED_FIELD
                    // with populateDetailedMessage false, so PopulateStatus writes 'key value'
                    // text from keyValues instead of filling the template. Every other code
                    // becomes SUBSYTEM_EXCEPTION.
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.MultipleChoices:
                        case HttpStatusCode.BadRequest:
                        case HttpStatusCode.Unauthorized:
                            serviceCallStatus = PopulateStatus(ErrorFields.INVALID_REQUEST, keyValues, true);
                            break;
                        case HttpStatusCode.NotAcceptable:
                            serviceCallStatus = PopulateStatus(ErrorFields.MISSING_REQUIRED_FIELD, keyValues, false);
                            break;
                        default:
                            serviceCallStatus = PopulateStatus(ErrorFields.SUBSYTEM_EXCEPTION, keyValues, true);
                            break;
                    }

                    // Only the reason phrase is logged here; the decoded error text travels in the
                    // status.
                    EventServiceHelper.MakeLogEntry("Received SubmitOrders Response from Veltalix", providerEvent, AppDomain.CurrentDomain.FriendlyName, response.ReasonPhrase, Maritz.MMS.Entities.Performance.Severity.Error);
                }
            }
            catch (TimeoutException ex)
            {
                // A timeout closes the event as failed, sets TIMEOUT and logs, without rethrowing.
                UpdateProviderEvent(Mode.Error);
                serviceCallStatus = PopulateStatus(ErrorFields.TIMEOUT, new Dictionary<string, string> { }, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex, AppDomain.CurrentDomain.FriendlyName, Maritz.MMS.Entities.Performance.Severity.Error);
            }
            catch (Exception ex)
            {
                // Any other exception, such as a wrapped HTTP failure or a JSON error, is recorded
                // as SUBSYTEM_EXCEPTION the same way.
                UpdateProviderEvent(Mode.Error);
                serviceCallStatus = PopulateStatus(ErrorFields.SUBSYTEM_EXCEPTION, new Dictionary<string, string> { }, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, ex, AppDomain.CurrentDomain.FriendlyName, Maritz.MMS.Entities.Performance.Severity.Error);
            }
            return responseGCOnlineOrder;
        }

        /// <summary>
        /// Gets the status code from error message.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        /// <returns></returns>
        private long GetStatusCodeFromErrorMessage(string errorMessage)
        {
            // Returns the number before the first '|', so a value such as '7|Field
            // {RequiredFieldName} missing|Rejected' gives 7. A null or blank string gives 0, and
            // so does a non-numeric prefix, because TryParse leaves returnStatus at 0 when it
            // fails.
            long returnStatus = 0;
            try
            {
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    string[] statusArray = errorMessage.Split('|');
                    if (statusArray.Length > 0)
                        long.TryParse(statusArray[0], out returnStatus);
                }
            }
            catch
            {
                throw;
            }
            return returnStatus;
        }

        /// <summary>
        /// Populates the status.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="populateDetailedMessage">if set to <c>true</c> [populate detailed message].</param>
        /// <returns></returns>
        private Maritz.MMS.Entities.Core.ServiceStatus PopulateStatus(string errorMessage, Dictionary<string, string> parameters, bool populateDetailedMessage)
        {
            // Builds a ServiceStatus from a pipe-delimited ErrorFields string made of a code, a
            // message template and a status message. For example, '7|Field {RequiredFieldName}
            // missing|Rejected' with RequiredFieldName=City gives StatusCode 7, DetailedMessage
            // 'Field City missing' and StatusMessage 'Rejected'. The string needs all three parts,
            // because the indexes below are read without checks.
            Maritz.MMS.Entities.Core.ServiceStatus retStatus = null;
            int statusValue = 0;
            string messageInfoParamsReplaced;
            try
            {
                retStatus = new Maritz.MMS.Entities.Core.ServiceStatus();
                retStatus.DetailedMessage = new Collection<string>();
                string[] statusArray = errorMessage.Split('|');
                if (statusArray.Length > 0)
                {
                    // A non-numeric code part gives StatusCode 0.
                    retStatus.StatusCode = int.TryParse(statusArray[0], out statusValue) ? statusValue : 0;
                    if (populateDetailedMessage)
                    {
                        // With populateDetailedMessage true, the second part is the template, and
                        // each key found in it is replaced by its value.
                        messageInfoParamsReplaced = statusArray[1];
                        if (parameters != null)
                        {
                            foreach (KeyValuePair<string, string> keypair in parameters)
                            {
                                // string.Format with '{0}' returns just the key, so the bare name
                                // is replaced and the braces are stripped afterwards:
                                // '{RequiredFieldName}' becomes '{City}' and then 'City'. The
                                // braces are removed inside the loop, so with null or empty
                                // parameters any placeholders keep their braces.
                                messageInfoParamsReplaced = messageInfoParamsReplaced.Replace(string.Format("{0}", keypair.Key), keypair.Value);
                                messageInfoParamsReplaced = messageInfoParamsReplaced.Replace("{", "");
                                messageInfoParamsReplaced = messageInfoParamsReplaced.Replace("}", "");
                            }
                        }
                        retStatus.DetailedMessage.Add(messageInfoParamsReplaced);
                    }
                    else if (!populateDetailedMessage && statusArray.Length > 1 && retStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.MISSING_REQUIRED_FIELD))
                    {
                        // For MISSING_REQUIRED_FIELD without the detailed template, the message is
                        // 'key value' for the last pair enumerated, because each pair overwrites
                        // the previous one. parameters must be non-null on this path.
                        messageInfoParamsReplaced = string.Empty;
                        foreach (KeyValuePair<string, string> keypair in parameters)
                        {
                            messageInfoParamsReplaced = keypair.Key + " " + keypair.Value;
                        }
                        retStatus.DetailedMessage.Add(messageInfoParamsReplaced);
                    }
                    // Both branches end by taking the third part as StatusMessage.
                    retStatus.StatusMessage = statusArray[2];
                }

            }
            catch
            {
                throw;

            }
            return retStatus;

        }

        /// <summary>
        /// Pads a one-character second segment to two characters with a leading zero and keeps only
        /// the first two '-'-separated segments. So '12345-7' gives '12345-07', '12345-7-2' also
        /// gives '12345-07', and '12345-17' is unchanged. Null or empty values, and values with no
        /// dash, are returned as given.
        /// </summary>
        private static string FormatTransactionId(string transactionId)
        {
            if (!string.IsNullOrEmpty(transactionId))
            {
                var tokens = transactionId.Split(new char[] { '-' });
                if (tokens != null && tokens.Length > 1)
                {
                    var part1 = tokens[0];
                    var part2 = tokens[1];
                    // An empty second segment is left empty, so '12345-' comes back as '12345-'.
                    if (!string.IsNullOrEmpty(part2) && part2.Length == 1)
                    {
                        part2 = part2.PadLeft(2, '0');
                    }
                    transactionId = string.Format("{0}-{1}", part1, part2);
                }
            }
            return transactionId;
        }

        /// <summary>
        /// Masks the sensitive information.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        private string MaskSensitiveInfo(string message)
        {
            // Blanks configured elements of an XML message. The SensitiveInfo setting holds
            // ';'-separated entries of the form 'namespace|path|depth|method', for example
            // 'urn:a|Order/Card|3|CLEAR'. The path becomes the XPath '//a:Order/a:Card' in that
            // namespace, and only matches whose ancestor-or-self count equals the depth are
            // processed. Text that is not XML is returned unchanged.
            string SensitiveInfo = string.Empty;
            string[] arrSensitiveInfo = null;
            string[] arrSensitiveInfoEach = null;
            string strNameSpace = string.Empty;
            string strNodePahTo = string.Empty;
            string strMethod = string.Empty;
            string strUnitDepth = string.Empty;
            int unitDepth = 0;
            System.Xml.Linq.XElement element;
            System.Xml.XmlNamespaceManager nsManager;
            string resultMsg = string.Empty;

            try
            {
                if (!string.IsNullOrWhiteSpace(message))
                {
                    try
                    {
                        element = System.Xml.Linq.XElement.Parse(message);
                    }
                    catch
                    {
                        return message;
                    }

                    // The reader is used only for its NameTable, which backs the namespace
                    // manager.
                    System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader(message));

                    if (ConfigurationManager.AppSettings["SensitiveInfo"] != null)
                        SensitiveInfo = ConfigurationManager.AppSettings["SensitiveInfo"];

                    if (!string.IsNullOrWhiteSpace(SensitiveInfo) && reader != null)
                    {
                        nsManager = new System.Xml.XmlNamespaceManager(reader.NameTable);
                        arrSensitiveInfo = SensitiveInfo.Split(';');
                        if (arrSensitiveInfo != null && arrSensitiveInfo.Length > 0)
                        {
                            foreach (string info in arrSensitiveInfo)
                            {
                                arrSensitiveInfoEach = info.Split('|');
                                // Entries with fewer than four parts, or with a depth that does
                                // not parse as an integer, are skipped.
                                if (arrSensitiveInfoEach != null && arrSensitiveInfoEach.Length > 3)
                                {
                                    strNameSpace = arrSensitiveInfoEach[0];
                                    strNodePahTo = arrSensitiveInfoEach[1];
                                    strUnitDepth = arrSensitiveInfoEach[2];
                                    strMethod = arrSensitiveInfoEach[3];

                                    if (int.TryParse(strUnitDepth, out unitDepth))
                                    {
                                        // Every entry uses the prefix 'a'. Replacing '/' with
                                        // '/a:' qualifies each later step of the path, and the
                                        // '//a:' added below qualifies the first step.
                                        nsManager.AddNamespace("a", strNameSpace);
                                        strNodePahTo = strNodePahTo.Replace("/", "/a:");

                                        IEnumerable<System.Xml.Linq.XElement> elementList = element.XPathSelectElements("//a:" + strNodePahTo, nsManager);
                                        if (elementList != null)
                                        {
                                            // Depth counts the element itself plus its ancestors,
                                            // so depth 3 matches an element two levels below the
                                            // root.
                                            foreach (System.Xml.Linq.XElement ele in elementList.Where(xe => xe.AncestorsAndSelf().Count().Equals(unitDepth)))
                                            {
                                                // CLEAR is the only method acted on; any other
                                                // method name leaves the element unchanged.
                                                if (ele != null && strMethod == "CLEAR")
                                                {
                                                    this.Clear(ele);
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        // The masked tree is written back with XElement formatting, so its
                        // whitespace and declaration can differ from the input.
                        resultMsg = element.ToString();
                    }
                }
            }
            catch
            {
            }
            return resultMsg;
        }

        /// <summary>
        /// Clears the specified node.
        /// </summary>
        /// <param name="node">The node.</param>
        private void Clear(System.Xml.Linq.XElement node)
        {
            if (node != null)
            {
                // Setting Value replaces all child content, so nested elements are removed and the
                // element remains with no content.
                node.Value = string.Empty;
            }
        }

        /// <summary>
        /// Serializes the object.
        /// </summary>
        /// <param name="objToSerialize">To serialize.</param>
        /// <returns></returns>
        private static string SerializeObject(Object objToSerialize)
        {
            // Serializes with XmlSerializer for the object's runtime type, so the XML shape
            // follows that type's serialization attributes. A null object gives an empty string.
            System.IO.StringWriter stringWriter = null;
            XmlSerializerNamespaces customNamespace = null;
            string serializedContent = string.Empty;
            try
            {
                if (objToSerialize != null)
                {
                    System.Xml.Serialization.XmlSerializer xmlSerializer = new XmlSerializer(objToSerialize.GetType());
                    customNamespace = new XmlSerializerNamespaces();
                    // Mapping an empty prefix to an empty namespace stops XmlSerializer from
                    // adding the xsi and xsd declarations to the root element.
                    customNamespace.Add(string.Empty, string.Empty);
                    stringWriter = new System.IO.StringWriter();
                    // Serialize the content without NS prefixing
                    xmlSerializer.Serialize(stringWriter, objToSerialize, customNamespace);
                    // Extracts the serialized content without xml headers
                    serializedContent = stringWriter.ToString();
                    // XmlSerializer writing to a StringWriter emits the declaration <?xml
                    // version="1.0" encoding="utf-16"?> and the platform's line break. The cut
                    // lands on the next '<', the root element.
                    serializedContent = serializedContent.Substring(serializedContent.IndexOf('<', 1));
                }
            }
            catch
            {
                throw;
            }
            return serializedContent;
        }

        /// <summary>
        /// Creates a child event of parentEvent with a new EventID, the parent's TransactionID, the
        /// service id looked up from serviceCode, the current start time and Normal mode.
        /// parentEvent must be non-null because its TransactionID is read. The ParentEvent link is
        /// set only when the parent is an MMSEvent, since the 'as' cast gives null otherwise.
        /// </summary>
        private Maritz.MMS.Entities.Performance.Interfaces.IEvent InitializeEvent(string serviceCode, string clientName, Maritz.MMS.Entities.Performance.Interfaces.IEvent parentEvent)
        {
            Maritz.MMS.Entities.Performance.Interfaces.IEvent newEvent = null;
            try
            {
                newEvent = new Maritz.MMS.Entities.Performance.MMSEvent();
                newEvent.ParentEvent = parentEvent as Maritz.MMS.Entities.Performance.MMSEvent;
                newEvent.EventID = System.Guid.NewGuid();
                newEvent.TransactionID = parentEvent.TransactionID;
                newEvent.ServiceID = EventServiceHelper.GetServiceIdFromServiceCode(serviceCode);
                newEvent.ClientName = clientName;
                newEvent.StartDateTime = System.DateTime.Now;
                newEvent.Mode = Maritz.MMS.Entities.Performance.Mode.Normal;
            }
            catch
            {
                throw;
            }
            return newEvent;
        }

        /// <summary>
        /// Initializes the provider event.
        /// </summary>
        /// <param name="parentEvent">The parent event.</param>
        /// <param name="operationName">Name of the operation.</param>
        private void InitializeProviderEvent(Maritz.MMS.Entities.Performance.Interfaces.IEvent parentEvent, string operationName)
        {
            try
            {
                // Fixes the provider part of the service code; otherwise this works like the
                // three-argument overload, including reading ClientName from marsEvent.
                string serviceCode = "Veltalix";
                this.providerEvent = InitializeEvent(serviceCode + "." + operationName, this.marsEvent.ClientName, parentEvent);
                EventServiceHelper.CreateEvent(this.providerEvent as Maritz.MMS.Entities.Performance.MMSEvent);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Updates the provider event.
        /// </summary>
        /// <param name="mode">The mode.</param>
        private void UpdateProviderEvent(Maritz.MMS.Entities.Performance.Mode mode)
        {
            // Stamps the end time and mode on providerEvent and records it again through
            // CreateEvent. InitializeProviderEvent must have run earlier in the same operation;
            // otherwise providerEvent is null or left from an earlier call.
            try
            {
                this.providerEvent.EndDateTime = DateTime.Now;
                this.providerEvent.Mode = mode;
                EventServiceHelper.CreateEvent(this.providerEvent as Maritz.MMS.Entities.Performance.MMSEvent);
            }
            catch
            {
                throw;
            }
        }
        #region IDisposable Members
        /// <summary>
        /// Dispose(bool) only sets this flag; nothing is released.
        /// </summary>
        bool disposed;

        /// <summary>
        /// The finalizer calls Dispose(false), and Dispose() suppresses the finalizer after
        /// running.
        /// </summary>
        ~VeltalixOrderService()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposeManagedResources)
        {
            if (!this.disposed)
            {
                this.disposed = true;
            }
        }
        #endregion


        /// <summary>
        /// Gets the order status.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public Maritz.MMS.Entities.Order.OrderStatusSearchResult GetOrderStatus(ImplementationDataObject data)
        {
            Maritz.MMS.Entities.Order.OrderStatusSearchResult result = null;
            try
            {
                // Follows the same wrapper pattern as SubmitOrders: the options are cast with
                // 'as', and any exception becomes a PROCESS_FAILURE status logged against
                // marsEvent. The private overload returns NOT_IMPLEMENTED.
                result = GetOrderStatus(data.MethodData as Maritz.MMS.Entities.Order.OrderStatusSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                if (result == null)
                {
                    result = new Maritz.MMS.Entities.Order.OrderStatusSearchResult();
                }
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                keyValues.Add("ExternalServiceCallName", "Veltalix");
                keyValues.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                keyValues.Add("ErrorDescription", "ProcessingError");
                result.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, keyValues, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Maritz.MMS.Entities.Performance.Severity.Error);
                return result;
            }
            return result;
        }

        /// <summary>
        /// Gets the order status extended.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public Maritz.MMS.Entities.Order.OrderStatusExtendedSearchResult GetOrderStatusExtended(ImplementationDataObject data)
        {
            Maritz.MMS.Entities.Order.OrderStatusExtendedSearchResult result = null;
            try
            {
                // Wrapper for the extended status query. The private overload returns a
                // NOT_IMPLEMENTED status, and failures become PROCESS_FAILURE.
                result = GetOrderStatusExtended(data.MethodData as Maritz.MMS.Entities.Order.OrderStatusExtendedSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                if (result == null)
                {
                    result = new Maritz.MMS.Entities.Order.OrderStatusExtendedSearchResult();
                }
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                keyValues.Add("ExternalServiceCallName", "Veltalix");
                keyValues.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                keyValues.Add("ErrorDescription", "ProcessingError");
                result.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, keyValues, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Maritz.MMS.Entities.Performance.Severity.Error);
                return result;
            }
            return result;
        }

        /// <summary>
        /// Updates the orders.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public Maritz.MMS.Entities.Order.UpdateOrdersSearchResult UpdateOrders(ImplementationDataObject data)
        {
            Maritz.MMS.Entities.Order.UpdateOrdersSearchResult result = null;
            try
            {
                // Builds the NOT_IMPLEMENTED result directly instead of calling the private
                // overload, and rethrows exceptions instead of converting them into a status.
                marsEvent = data.iEvent;
                result = new Maritz.MMS.Entities.Order.UpdateOrdersSearchResult();
                result.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                EventServiceHelper.MakeLogEntry("UpdateOrdersSearchResult", marsEvent, System.AppDomain.CurrentDomain.FriendlyName, result, Maritz.MMS.Entities.Performance.Severity.Information);
            }
            catch
            {

                throw;
            }
            return result;
        }

        /// <summary>
        /// Updates the pending fraud order.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public Maritz.MMS.Entities.Order.UpdatePendingFraudOrderSearchResult UpdatePendingFraudOrder(ImplementationDataObject data)
        {
            Maritz.MMS.Entities.Order.UpdatePendingFraudOrderSearchResult result = null;
            try
            {
                // Wrapper around the private overload, which returns NOT_IMPLEMENTED. Any
                // exception becomes PROCESS_FAILURE.
                result = UpdatePendingFraudOrder(data.MethodData as Maritz.MMS.Entities.Order.UpdatePendingFraudOrderSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                if (result == null)
                {
                    result = new Maritz.MMS.Entities.Order.UpdatePendingFraudOrderSearchResult();
                }
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                keyValues.Add("ExternalServiceCallName", "Veltalix");
                keyValues.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                keyValues.Add("ErrorDescription", "ProcessingError");
                result.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, keyValues, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Maritz.MMS.Entities.Performance.Severity.Error);
                return result;
            }
            return result;
        }

        /// <summary>
        /// Cancels the orders.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public Maritz.MMS.Entities.Order.CancelOrdersSearchResult CancelOrders(ImplementationDataObject data)
        {
            Maritz.MMS.Entities.Order.CancelOrdersSearchResult result = null;
            try
            {
                // Like UpdateOrders, this builds the NOT_IMPLEMENTED result itself and rethrows
                // exceptions instead of returning a failure status.
                marsEvent = data.iEvent;
                result = new Maritz.MMS.Entities.Order.CancelOrdersSearchResult();
                result.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                EventServiceHelper.MakeLogEntry("GetOrderLinePricingResponse", marsEvent, System.AppDomain.CurrentDomain.FriendlyName, result, Maritz.MMS.Entities.Performance.Severity.Information);
            }
            catch
            {

                throw;
            }
            return result;
        }

        /// <summary>
        /// Notifies the order fulfillment.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public Maritz.MMS.Entities.Order.NotifyOrderFulfillmentSearchResult NotifyOrderFulfillment(ImplementationDataObject data)
        {
            Maritz.MMS.Entities.Order.NotifyOrderFulfillmentSearchResult result = null;
            try
            {
                // Wrapper around the private fulfillment overload, which returns NOT_IMPLEMENTED.
                // Any exception becomes PROCESS_FAILURE.
                result = NotifyOrderFulfillment(data.MethodData as Maritz.MMS.Entities.Order.NotifyOrderFulfillmentSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                if (result == null)
                {
                    result = new Maritz.MMS.Entities.Order.NotifyOrderFulfillmentSearchResult();
                }
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                keyValues.Add("ExternalServiceCallName", "Veltalix");
                keyValues.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                keyValues.Add("ErrorDescription", "ProcessingError");
                result.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, keyValues, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Maritz.MMS.Entities.Performance.Severity.Error);
                return result;
            }
            return result;
        }

        /// <summary>
        /// Gets the order line pricing.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public Maritz.MMS.Entities.Order.OrderLinePricingSearchResult GetOrderLinePricing(ImplementationDataObject data)
        {
            Maritz.MMS.Entities.Order.OrderLinePricingSearchResult result = null;
            try
            {
                // Wrapper around the private pricing overload, which returns NOT_IMPLEMENTED. Any
                // exception becomes PROCESS_FAILURE.
                result = GetOrderLinePricing(data.MethodData as Maritz.MMS.Entities.Order.OrderLinePricingSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                if (result == null)
                {
                    result = new Maritz.MMS.Entities.Order.OrderLinePricingSearchResult();
                }
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                keyValues.Add("ExternalServiceCallName", "Veltalix");
                keyValues.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                keyValues.Add("ErrorDescription", "ProcessingError");
                result.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, keyValues, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Maritz.MMS.Entities.Performance.Severity.Error);
                return result;
            }
            return result;
        }
        #region "Order"

        /// <summary>
        /// Gets the order status.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent"></param>
        /// <returns></returns>
        private Maritz.MMS.Entities.Order.OrderStatusSearchResult GetOrderStatus(Maritz.MMS.Entities.Order.OrderStatusSearchOptions request, ApplicationData appData, Maritz.MMS.Entities.Performance.Interfaces.IEvent iEvent)
        {
            Maritz.MMS.Entities.Order.OrderStatusSearchResult orderStatusResponse = null;
            try
            {
                // Sets marsEvent first so that the log entry below is attached to the caller's
                // event.
                marsEvent = iEvent;
                orderStatusResponse = new Maritz.MMS.Entities.Order.OrderStatusSearchResult();
                // With null parameters, the NOT_IMPLEMENTED template goes into DetailedMessage
                // unchanged.
                orderStatusResponse.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                EventServiceHelper.MakeLogEntry("OrderStatusResponse", marsEvent, System.AppDomain.CurrentDomain.FriendlyName, orderStatusResponse, Maritz.MMS.Entities.Performance.Severity.Information);
            }
            catch
            {

                throw;
            }
            return orderStatusResponse;
        }

        /// <summary>
        /// Gets the order status extended.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent"></param>
        /// <returns></returns>
        private Maritz.MMS.Entities.Order.OrderStatusExtendedSearchResult GetOrderStatusExtended(Maritz.MMS.Entities.Order.OrderStatusExtendedSearchOptions request, ApplicationData appData, Maritz.MMS.Entities.Performance.Interfaces.IEvent iEvent)
        {
            Maritz.MMS.Entities.Order.OrderStatusExtendedSearchResult orderStatusResponse = null;
            try
            {
                // Returns a result carrying only the NOT_IMPLEMENTED status and logs it against
                // the caller's event.
                marsEvent = iEvent;
                orderStatusResponse = new Maritz.MMS.Entities.Order.OrderStatusExtendedSearchResult();
                orderStatusResponse.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                EventServiceHelper.MakeLogEntry("GetOrderStatusExtendedResponse", marsEvent, System.AppDomain.CurrentDomain.FriendlyName, orderStatusResponse, Maritz.MMS.Entities.Performance.Severity.Information);
            }
            catch
            {

                throw;
            }
            return orderStatusResponse;
        }

        /// <summary>
        /// Updates the orders.
        /// </summary>
        /// <param name="searchOptions">The search options.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent"></param>
        /// <returns></returns>
        private Maritz.MMS.Entities.Order.UpdateOrdersSearchResult UpdateOrders(Maritz.MMS.Entities.Order.UpdateOrdersSearchOptions searchOptions, ApplicationData appData, Maritz.MMS.Entities.Performance.Interfaces.IEvent iEvent)
        {
            Maritz.MMS.Entities.Order.UpdateOrdersSearchResult updateOrderResponse = null;
            try
            {
                // Returns a NOT_IMPLEMENTED result and logs it under UpdateOrdersResponse against
                // the caller's event.
                marsEvent = iEvent;
                updateOrderResponse = new Maritz.MMS.Entities.Order.UpdateOrdersSearchResult();
                updateOrderResponse.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                EventServiceHelper.MakeLogEntry("UpdateOrdersResponse", marsEvent, System.AppDomain.CurrentDomain.FriendlyName, updateOrderResponse, Maritz.MMS.Entities.Performance.Severity.Information);
            }
            catch
            {

                throw;
            }
            return updateOrderResponse;
        }

        /// <summary>
        /// Updates the pending fraud order.
        /// </summary>
        /// <param name="searchOptions">The search options.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent"></param>
        /// <returns></returns>
        private Maritz.MMS.Entities.Order.UpdatePendingFraudOrderSearchResult UpdatePendingFraudOrder(Maritz.MMS.Entities.Order.UpdatePendingFraudOrderSearchOptions searchOptions, ApplicationData appData, Maritz.MMS.Entities.Performance.Interfaces.IEvent iEvent)
        {
            Maritz.MMS.Entities.Order.UpdatePendingFraudOrderSearchResult updatePendingFraudOrderResponse = null;
            try
            {
                // Returns a NOT_IMPLEMENTED result for the pending fraud update and logs it
                // against the caller's event.
                marsEvent = iEvent;
                updatePendingFraudOrderResponse = new Maritz.MMS.Entities.Order.UpdatePendingFraudOrderSearchResult();
                updatePendingFraudOrderResponse.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                EventServiceHelper.MakeLogEntry("UpdatePendingFraudOrderResponse", marsEvent, System.AppDomain.CurrentDomain.FriendlyName, updatePendingFraudOrderResponse, Maritz.MMS.Entities.Performance.Severity.Information);
            }
            catch
            {

                throw;
            }
            return updatePendingFraudOrderResponse;
        }

        /// <summary>
        /// Cancels the orders.
        /// </summary>
        /// <param name="searchOptions">The search options.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent"></param>
        /// <returns></returns>
        private Maritz.MMS.Entities.Order.CancelOrdersSearchResult CancelOrders(Maritz.MMS.Entities.Order.CancelOrdersSearchOptions searchOptions, ApplicationData appData, Maritz.MMS.Entities.Performance.Interfaces.IEvent iEvent)
        {
            Maritz.MMS.Entities.Order.CancelOrdersSearchResult cancelOrderResponse = null;
            try
            {
                // Returns a NOT_IMPLEMENTED result and logs it under CancelOrdersResponse against
                // the caller's event.
                marsEvent = iEvent;
                cancelOrderResponse = new Maritz.MMS.Entities.Order.CancelOrdersSearchResult();
                cancelOrderResponse.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                EventServiceHelper.MakeLogEntry("CancelOrdersResponse", marsEvent, System.AppDomain.CurrentDomain.FriendlyName, cancelOrderResponse, Maritz.MMS.Entities.Performance.Severity.Information);
            }
            catch
            {

                throw;
            }
            return cancelOrderResponse;
        }

        /// <summary>
        /// Notifies the order fulfillment.
        /// </summary>
        /// <param name="searchOptions">The search options.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent"></param>
        /// <returns></returns>
        private Maritz.MMS.Entities.Order.NotifyOrderFulfillmentSearchResult NotifyOrderFulfillment(Maritz.MMS.Entities.Order.NotifyOrderFulfillmentSearchOptions searchOptions, ApplicationData appData, Maritz.MMS.Entities.Performance.Interfaces.IEvent iEvent)
        {
            Maritz.MMS.Entities.Order.NotifyOrderFulfillmentSearchResult notifyOrderFulfillmentResponse = null;
            try
            {
                // Returns a NOT_IMPLEMENTED result for fulfillment notification and logs it
                // against the caller's event.
                marsEvent = iEvent;
                notifyOrderFulfillmentResponse = new Maritz.MMS.Entities.Order.NotifyOrderFulfillmentSearchResult();
                notifyOrderFulfillmentResponse.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                EventServiceHelper.MakeLogEntry("NotifyOrderFulfillmentResponse", marsEvent, System.AppDomain.CurrentDomain.FriendlyName, notifyOrderFulfillmentResponse, Maritz.MMS.Entities.Performance.Severity.Information);
            }
            catch
            {

                throw;
            }
            return notifyOrderFulfillmentResponse;
        }


        /// <summary>
        /// Gets the order line pricing.
        /// </summary>
        /// <param name="searchOptions">The search options.</param>
        /// <param name="appData">The application data.</param>
        /// <param name="iEvent"></param>
        /// <returns></returns>
        private Maritz.MMS.Entities.Order.OrderLinePricingSearchResult GetOrderLinePricing(Maritz.MMS.Entities.Order.OrderLinePricingSearchOptions searchOptions, ApplicationData appData, Maritz.MMS.Entities.Performance.Interfaces.IEvent iEvent)
        {
            Maritz.MMS.Entities.Order.OrderLinePricingSearchResult getOrderLinePricingResponse = null;
            try
            {
                // Returns a NOT_IMPLEMENTED result for line pricing and logs it against the
                // caller's event.
                marsEvent = iEvent;
                getOrderLinePricingResponse = new Maritz.MMS.Entities.Order.OrderLinePricingSearchResult();
                getOrderLinePricingResponse.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                EventServiceHelper.MakeLogEntry("GetOrderLinePricingResponse", marsEvent, System.AppDomain.CurrentDomain.FriendlyName, getOrderLinePricingResponse, Maritz.MMS.Entities.Performance.Severity.Information);
            }
            catch
            {

                throw;
            }
            return getOrderLinePricingResponse;
        }

        #endregion
    }
}
