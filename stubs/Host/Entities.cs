// Stand-in for the host order framework's entities (Maritz.MMS.Entities), which can't be had
// here: only the members that the plug-in, its example and its tests use.
using System;
using System.Collections.ObjectModel;
using Maritz.MMS.Entities.Common;
using Maritz.MMS.Entities.Participant;

namespace Maritz.MMS.Entities.Core
{
    public class ServiceStatus
    {
        public int StatusCode { get; set; }

        public Collection<string> DetailedMessage { get; set; }

        public string StatusMessage { get; set; }
    }
}

namespace Maritz.MMS.Entities.Common
{
    public class NameValueParameter
    {
        public string parameterName { get; set; }

        public string parameterValue { get; set; }
    }
}

namespace Maritz.MMS.Entities.Participant
{
    public enum PhoneType { Home, Business, Mobile }

    public class ContactNumber
    {
        public string phoneNumber { get; set; }

        public PhoneType phoneType { get; set; }
    }

    public class Address
    {
        public string addressLine1 { get; set; }

        public string addressLine2 { get; set; }

        public string addressLine3 { get; set; }

        public string addressLine4 { get; set; }

        public string addressLine5 { get; set; }

        public string addressLine6 { get; set; }

        public string city { get; set; }

        public string stateProvince { get; set; }

        public string postalCode { get; set; }
    }

    public class ParticipantDemographics
    {
        public Collection<Address> addresses { get; set; }

        public Collection<ContactNumber> contactNumbers { get; set; }

        public string emailAddress { get; set; }
    }

    public class ParticipantInformation
    {
        public ParticipantDemographics contactInformation { get; set; }
    }

    public class ParticipantIdentification
    {
        public ParticipantInformation participantInformation { get; set; }
    }
}

namespace Maritz.MMS.Entities.Order
{
    public class BaseOrderItem
    {
        public string quantity { get; set; }

        public Collection<NameValueParameter> itemCustomizations { get; set; }
    }

    public class OrderEntry
    {
        public Collection<BaseOrderItem> inventoryOrderItems { get; set; }

        public Collection<NameValueParameter> orderCustomizations { get; set; }

        public ParticipantIdentification participantIdentification { get; set; }
    }

    public class SubmitOrdersSearchOptions
    {
        public Collection<OrderEntry> orderEntryRequests { get; set; }
    }

    public class OrderStatusSearchOptions { }

    public class OrderStatusExtendedSearchOptions { }

    public class UpdateOrdersSearchOptions { }

    public class UpdatePendingFraudOrderSearchOptions { }

    public class CancelOrdersSearchOptions { }

    public class NotifyOrderFulfillmentSearchOptions { }

    public class OrderLinePricingSearchOptions { }

    public class BaseSearchResult
    {
        public Maritz.MMS.Entities.Core.ServiceStatus status { get; set; }
    }

    public class SubmitOrdersSearchResult : BaseSearchResult
    {
        public Collection<OrderEntryResponse> orderEntryResponses { get; set; }
    }

    public class OrderStatusSearchResult : BaseSearchResult { }

    public class OrderStatusExtendedSearchResult : BaseSearchResult { }

    public class UpdateOrdersSearchResult : BaseSearchResult { }

    public class UpdatePendingFraudOrderSearchResult : BaseSearchResult { }

    public class CancelOrdersSearchResult : BaseSearchResult { }

    public class NotifyOrderFulfillmentSearchResult : BaseSearchResult { }

    public class OrderLinePricingSearchResult : BaseSearchResult { }

    public class OrderEntryResponse
    {
        public OrderStatusInfo orderStatusInfo { get; set; }
    }

    public class OrderStatusInfo
    {
        public OrderEntryOrderStatusDetail orderStatusDetail { get; set; }
    }

    public class OrderEntryOrderStatusDetail
    {
        public Collection<ShipToGroupStatus> shipToGroupStatuses { get; set; }
    }

    public class ShipToGroupStatus
    {
        public Collection<OrderEntryOrderLineStatus> orderLineStatuses { get; set; }
    }

    public class OrderEntryOrderLineStatus
    {
        public Collection<OrderItemCustomization> orderItemCustomizations { get; set; }
    }

    public class OrderItemCustomization
    {
        public string customCode { get; set; }

        public string customValue { get; set; }
    }
}

namespace Maritz.MMS.Entities.Performance
{
    public enum Mode { Normal, Success, Error }

    public enum Severity { Information, Error }

    public class MMSEvent : Interfaces.IEvent
    {
        public Guid TransactionID { get; set; }

        public Guid EventID { get; set; }

        public Interfaces.IEvent ParentEvent { get; set; }

        public int ServiceID { get; set; }

        public string ClientName { get; set; }

        public DateTime StartDateTime { get; set; }

        public DateTime EndDateTime { get; set; }

        public Mode Mode { get; set; }
    }
}

namespace Maritz.MMS.Entities.Performance.Interfaces
{
    public interface IEvent
    {
        Guid TransactionID { get; set; }

        Guid EventID { get; set; }

        IEvent ParentEvent { get; set; }

        int ServiceID { get; set; }

        string ClientName { get; set; }

        DateTime StartDateTime { get; set; }

        DateTime EndDateTime { get; set; }

        Mode Mode { get; set; }
    }
}
