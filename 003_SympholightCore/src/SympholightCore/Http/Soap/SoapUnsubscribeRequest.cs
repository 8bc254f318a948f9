/*
 * Request content for Unsubscribe, sending the Handle of the subscription to end as an unqualified
 * string.
 */
using System;
using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

[Serializable]
public class SoapUnsubscribeRequest : SoapBodyContent
{
    public SoapUnsubscribeRequest() { }

    [XmlElement( Namespace = "", ElementName = "Handle" )]
    public string Handle { get ; set ; }
}
