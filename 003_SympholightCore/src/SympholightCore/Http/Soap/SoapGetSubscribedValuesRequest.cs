/*
 * Request content for GetSubscribedValues, sending a subscription Handle, as returned by
 * Subscribe, and a timestamp as unqualified strings.
 */
using System;
using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

[Serializable]
public class SoapGetSubscribedValuesRequest : SoapBodyContent
{
    public SoapGetSubscribedValuesRequest() { }

    [XmlElement( Namespace = "", ElementName = "Handle" )]
    public string Handle { get ; set ; }

    [XmlElement( Namespace = "", ElementName = "Timestamp" )]
    public string Timestamp { get ; set ; }
}
