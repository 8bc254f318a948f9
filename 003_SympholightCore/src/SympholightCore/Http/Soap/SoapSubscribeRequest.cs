/*
 * Request content for Subscribe, listing the keys to watch in an unqualified Keys element.
 */
using System;
using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

[Serializable]
public class SoapSubscribeRequest : SoapBodyContent
{
    public SoapSubscribeRequest() { }

    [XmlElement( Namespace = "", ElementName = "Keys" )]
    public KeySetRoot Keys { get ; set ; }
}
