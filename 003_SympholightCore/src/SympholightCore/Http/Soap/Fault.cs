/*
 * SoapFault maps the faultcode, faultstring, faultactor and detail children of a SOAP fault. Its
 * detail either holds a typed UPnPError or keeps unrecognised children as raw XML elements.
 */
using System;
using System.Xml ;
using System.Xml.Schema;
using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

[Serializable]
[XmlType( Namespace = "http://schemas.xmlsoap.org/soap/envelope/" )]
[XmlRoot( IsNullable = false, Namespace = "http://schemas.xmlsoap.org/soap/envelope/", ElementName = "Fault" )]
public class SoapFault
{
    /// <summary>
    /// Unqualified form writes and reads these children with no namespace, as SOAP fault children
    /// appear on the wire.
    /// </summary>
    [XmlElement( Form = XmlSchemaForm.Unqualified, ElementName = "detail" )]
    public SoapFaultDetails Details ;

    [XmlElement( Form = XmlSchemaForm.Unqualified, ElementName = "faultactor", DataType = "anyURI" )]
    public string FaultActor ;

    [XmlElement( Form = XmlSchemaForm.Unqualified, ElementName = "faultcode" )]
    public string FaultCode ;

    [XmlElement( Form = XmlSchemaForm.Unqualified, ElementName = "faultstring" )]
    public string FaultString ;
}

[Serializable]
[XmlType( Namespace = "http://schemas.xmlsoap.org/soap/envelope/" )]
[XmlRoot( IsNullable = false, Namespace = "http://schemas.xmlsoap.org/soap/envelope/", ElementName = "detail" )]
public class SoapFaultDetails
{
    /// <summary>
    /// Only a UPnPError element in the UPnP control namespace is turned into an object here. Any
    /// other detail child falls to UnspecifiedContent.
    /// </summary>
    [XmlElement( "UPnPError", typeof( UpnPError ), Namespace = "urn:schemas-upnp-org:control-1-0" )]
    public SoapFaultDetailsContent Content ;

    /// <summary>
    /// Raw elements keep unknown detail content available to callers, so it is not silently dropped
    /// during deserialization.
    /// </summary>
    [XmlAnyElement]
    public XmlElement[] UnspecifiedContent ;
}

public abstract class SoapFaultDetailsContent
{
    protected SoapFaultDetailsContent() { }
}
