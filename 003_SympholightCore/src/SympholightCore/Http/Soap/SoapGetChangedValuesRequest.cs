/*
 * Body content for GetChangedValues, naming the keys to query plus a timestamp string. The empty
 * Namespace writes both children unqualified.
 */
using System;
using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

[Serializable]
public class SoapGetChangedValuesRequest : SoapBodyContent
{
    public SoapGetChangedValuesRequest() { }

    [XmlElement( Namespace = "", ElementName = "Timestamp" )]
    public string Timestamp { get ; set ; }

    [XmlElement( Namespace = "", ElementName = "Keys" )]
    public KeySetRoot Keys { get ; set ; }
}
