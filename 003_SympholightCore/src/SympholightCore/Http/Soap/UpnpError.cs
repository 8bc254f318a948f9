/*
 * UpnPError is the typed content of a SOAP fault's detail, read from a UPnPError element in the
 * UPnP control namespace. It exposes an integer error code and a description, both as unqualified
 * child elements.
 */
using System;
using System.Xml.Schema ;
using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

[Serializable]
[XmlType( Namespace = "urn:schemas-upnp-org:control-1-0" )]
[XmlRoot( IsNullable = false, Namespace = "urn:schemas-upnp-org:control-1-0", ElementName = "UPnPError" )]
public class UpnPError : SoapFaultDetailsContent
{
    /// <summary>
    /// Being an int, errorCode is written even when it is 0, and it reads as 0 if the element is
    /// absent.
    /// </summary>
    [XmlElement( Form = XmlSchemaForm.Unqualified, ElementName = "errorCode" )]
    public int ErrorCode { get ; set ; }

    [XmlElement( Form = XmlSchemaForm.Unqualified, ElementName = "errorDescription" )]
    public string ErrorDescription { get ; set ; }

    /// <summary>
    /// A null Xmlns adds no extra namespace declarations to the UPnPError element.
    /// </summary>
    [XmlNamespaceDeclarations]
    public XmlSerializerNamespaces Xmlns ;
}
