/*
 * Response pair of a plain token string and an encrypted token string, marked for XML
 * serialization.
 */
#region Namespaces
using System;
using System.Xml.Serialization;

#endregion 

namespace Veltalix.Response
{
    [Serializable]
    [XmlRoot]
    [XmlType]
    public class ResponseGCOnlineOrder
    {
        public string TokenForGC { get; set; }

        public string EncryptedResponseToken { get; set; }


    }
}
