/*
 * Response content for GetSubscribedValues carrying a timestamp and the subscribed key values.
 */
using System;
using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

[Serializable]
public class SoapGetSubscribedValuesResponse : SoapBodyContent
{
    public SoapGetSubscribedValuesResponse() { }

    /// <summary>
    /// The property is named Timestamp, but its element is CurrentTimestamp, unlike the other
    /// responses.
    /// </summary>
    [XmlElement( Namespace = "", ElementName = "CurrentTimestamp" )]
    public string Timestamp { get ; set ; }

    [XmlElement( Namespace = "", ElementName = "Values" )]
    public KeyValuesRoot Values { get ; set ; }
}
