/*
 * Plain property classes that describe one order request: the items ordered, the participant, the
 * shipping address, and the identifiers sent with the encrypted token. RequestToken creates one of
 * each and nests them, and every value, including Points and Quantity, is kept as a string.
 */
namespace Veltalix.Request
{
    public class Item
    {
        public string OneFSOrderLineNumber { get; set; }

        public string VendorName { get; set; }

        public string Catalogue { get; set; }

        public string Category { get; set; }

        public string Subcategory { get; set; }

        public string Locale { get; set; }

        public string ItemSKU { get; set; }

        public string Points { get; set; }

        public string Quantity { get; set; }
    }

    public class ItemInformation
    {
        public ItemInformation()
        {
            // The collection is created here, so callers can add items without a null check.
            item = new System.Collections.ObjectModel.Collection<Item>();
        }

        /// <summary>
        /// With XmlSerializer, each element of this collection is written under the element name
        /// Veltalix.Request.Item.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem("Veltalix.Request.Item")]
        public System.Collections.ObjectModel.Collection<Item> item { get; set; }
    }

    public class ParticipantIdentifier
    {
        public string UserID { get; set; }

        public string CampaignCode { get; set; }

        public string SubCampaignCode { get; set; }

        public string CPFNumber { get; set; }
    }

    public class ParticipantOrderDetails
    {
        public ParticipantOrderDetails()
        {
            // This property holds Item objects directly rather than the ItemInformation class, and
            // it starts as an empty collection.
            ItemInformation = new System.Collections.ObjectModel.Collection<Veltalix.Request.Item>();
        }

        public string OneFSOrderNumber { get; set; }

        public string AcertifyFraudStatus { get; set; }

        /// <summary>
        /// The public setter lets a caller replace the collection with null after construction.
        /// </summary>
        public System.Collections.ObjectModel.Collection<Item> ItemInformation { get; set; }
    }

    public class RequestGCOnlineOrder
    {
        public string ProjectIdentifier { get; set; }

        public string TokenForGC { get; set; }

        public string EncryptedRequestToken { get; set; }
    }

    /// <summary>
    /// It has the same three properties as RequestGCOnlineOrder, and RequestToken uses this class.
    /// </summary>
    public class RequestIndentifier
    {
        public string ProjectIdentifier { get; set; }

        public string TokenForGC { get; set; }

        public string EncryptedRequestToken { get; set; }
    }

    public class OrderShippingInformation
    {
        public string CountryCode { get; set; }

        public string RecepientName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string AddressLine3 { get; set; }

        public string City { get; set; }

        public string StateProvince { get; set; }

        public string PostalCode { get; set; }

        public string HomeNightPhone { get; set; }

        public string BusinessDayPhone { get; set; }

        public string Email { get; set; }

        public string Miscellaneous1 { get; set; }

        public string CPFNumber { get; set; }
    }

    /// <summary>
    /// It has no members, so it serializes as an empty element.
    /// </summary>
    public class Miscellaneous
    {
    }
}
