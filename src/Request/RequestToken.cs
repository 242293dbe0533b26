/*
 * Root object that groups the five request sections into one tree. The constructor creates every
 * section, so a new RequestToken has no null parts and XmlSerializer writes each of them. Because
 * XmlRoot is given no name, the root element takes the class name RequestToken.
 */
#region Namespaces
using System;
using System.Xml.Serialization;

#endregion 

namespace Veltalix.Request
{
    [Serializable]
    [XmlRoot]
    [XmlType]
    public class RequestToken
    {
        public RequestToken()
        {
            requestIndentifier = new RequestIndentifier();
            participantIdentifier = new ParticipantIdentifier();
            orderShippingInformation = new OrderShippingInformation();
            participantOrderDetails = new ParticipantOrderDetails();
            miscellaneous = new Miscellaneous();

        }

        public RequestIndentifier requestIndentifier { get; set; }

        public ParticipantIdentifier participantIdentifier { get; set; }

        public OrderShippingInformation orderShippingInformation { get; set; }

        public ParticipantOrderDetails participantOrderDetails { get; set; }

        public Miscellaneous miscellaneous { get; set; }
    }
}
