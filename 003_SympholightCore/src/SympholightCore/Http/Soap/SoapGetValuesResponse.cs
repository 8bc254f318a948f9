/*
 * Response content for GetValues: a timestamp string and the requested key values, both
 * unqualified child elements.
 */
using System;
using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

[Serializable]
public class SoapGetValuesResponse : SoapBodyContent
{
    public SoapGetValuesResponse() { }

    [XmlElement( Namespace = "", ElementName = "Timestamp" )]
    public string Timestamp { get ; set ; }

    [XmlElement( Namespace = "", ElementName = "Values" )]
    public KeyValuesRoot Values { get ; set ; }
}
