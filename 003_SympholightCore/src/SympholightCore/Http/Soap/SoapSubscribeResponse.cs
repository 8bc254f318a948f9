/*
 * Response content for Subscribe, returning the Handle that later subscription calls send back.
 */
using System;
using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

[Serializable]
public class SoapSubscribeResponse : SoapBodyContent
{
    public SoapSubscribeResponse() { }

    [XmlElement( Namespace = "", ElementName = "Handle" )]
    public string Handle { get ; set ; }
}
