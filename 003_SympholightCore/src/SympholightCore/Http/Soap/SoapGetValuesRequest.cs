/*
 * Request content for GetValues, listing the wanted keys in an unqualified Keys element.
 */
using System;
using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

[Serializable]
public class SoapGetValuesRequest : SoapBodyContent
{
    public SoapGetValuesRequest() { }

    [XmlElement( Namespace = "", ElementName = "Keys" )]
    public KeySetRoot Keys { get ; set ; }
}
