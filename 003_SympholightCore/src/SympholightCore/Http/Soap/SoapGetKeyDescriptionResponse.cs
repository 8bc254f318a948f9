/*
 * Response content for GetKeyDescription; note its element name in SoapBody is
 * KeyDescriptionResponse, not GetKeyDescriptionResponse.
 */
using System;
using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

[Serializable]
public class SoapGetKeyDescriptionResponse : SoapBodyContent
{
    public SoapGetKeyDescriptionResponse() { }

    [XmlElement( Namespace = "", ElementName = "Description" )]
    public KeyDescriptionsRoot Description { get ; set ; }
}
