/*
 * Request content for SetValues: the keys and indexed values to write, in an unqualified Values
 * element.
 */
using System;
using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

[Serializable]
public class SoapSetValuesRequest : SoapBodyContent
{
    public SoapSetValuesRequest() { }

    [XmlElement( Namespace = "", ElementName = "Values" )]
    public KeyValuesRoot Values { get ; set ; }
}
