/*
 * SoapBody is the Body element of an envelope, and every message class derives from
 * SoapBodyContent. On write, XmlSerializer picks Content's element name from the runtime type of
 * the instance. On read, it picks the type from the element name, and each name is in the
 * TransactionalKeyValueService namespace. A caller builds a message object, calls ToEnvelope, and
 * serializes the resulting SoapEnvelope.
 */
using System;
using System.Xml ;
using System.Xml.Serialization;
using A;

namespace SympholightCore.Http.Soap;

[Serializable]
[XmlType( Namespace = "http://schemas.xmlsoap.org/soap/envelope/" )]
[XmlRoot( IsNullable = false, Namespace = "http://schemas.xmlsoap.org/soap/envelope/", ElementName = "Body" )]
public class SoapBody
{
    /// <summary>
    /// Each XmlElement line pairs one element name with one concrete subclass, so a
    /// SoapGetValuesRequest is written as a GetValues element. A new message class must be listed
    /// here: serializing an unlisted subclass throws InvalidOperationException, and reading its
    /// element leaves Content null.
    /// </summary>
    [XmlElement( "SetValuesResponse",          typeof( SoapSetValuesResponse ),          Namespace = "urn:schemas-upnp-org:service:TransactionalKeyValueService:1" )]
    [XmlElement( "SetValues",                  typeof( SoapSetValuesRequest ),           Namespace = "urn:schemas-upnp-org:service:TransactionalKeyValueService:1" )]
    [XmlElement( "KeyDescriptionResponse",     typeof( SoapGetKeyDescriptionResponse ),  Namespace = "urn:schemas-upnp-org:service:TransactionalKeyValueService:1" )]
    [XmlElement( "GetKeyDescription",          typeof( SoapGetKeyDescriptionRequest ),   Namespace = "urn:schemas-upnp-org:service:TransactionalKeyValueService:1" )]
    [XmlElement( "GetChangedValuesResponse",   typeof( SoapGetChangedValuesResponse ),   Namespace = "urn:schemas-upnp-org:service:TransactionalKeyValueService:1" )]
    [XmlElement( "SubscribeResponse",          typeof( SoapSubscribeResponse ),          Namespace = "urn:schemas-upnp-org:service:TransactionalKeyValueService:1" )]
    [XmlElement( "Subscribe",                  typeof( SoapSubscribeRequest ),           Namespace = "urn:schemas-upnp-org:service:TransactionalKeyValueService:1" )]
    [XmlElement( "UnsubscribeResponse",        typeof( SoapUnsubscribeResponse ),        Namespace = "urn:schemas-upnp-org:service:TransactionalKeyValueService:1" )]
    [XmlElement( "Unsubscribe",                typeof( SoapUnsubscribeRequest ),         Namespace = "urn:schemas-upnp-org:service:TransactionalKeyValueService:1" )]
    [XmlElement( "GetSubscribedValues",        typeof( SoapGetSubscribedValuesRequest ), Namespace = "urn:schemas-upnp-org:service:TransactionalKeyValueService:1" )]
    [XmlElement( "GetValuesResponse",          typeof( SoapGetValuesResponse ),          Namespace = "urn:schemas-upnp-org:service:TransactionalKeyValueService:1" )]
    [XmlElement( "GetChangedValues",           typeof( SoapGetChangedValuesRequest ),    Namespace = "urn:schemas-upnp-org:service:TransactionalKeyValueService:1" )]
    [XmlElement( "GetSubscribedValuesResponse", typeof( SoapGetSubscribedValuesResponse ), Namespace = "urn:schemas-upnp-org:service:TransactionalKeyValueService:1" )]
    [XmlElement( "GetValues",                  typeof( SoapGetValuesRequest ),           Namespace = "urn:schemas-upnp-org:service:TransactionalKeyValueService:1" )]
    public SoapBodyContent Content ;

    /// <summary>
    /// A null Fault, as ToEnvelope leaves it, writes no fault element, and on read this field
    /// receives a fault body in place of Content.
    /// </summary>
    public SoapFault Fault ;
}

public abstract class SoapBodyContent
{
    /// <summary>
    /// This field is written as namespace declarations on the content element itself, for example
    /// GetValues. Its single prefix and namespace pair comes from EncryptedStrings.Get, so the
    /// actual values are not visible here.
    /// </summary>
    [XmlNamespaceDeclarations]
    public XmlSerializerNamespaces Xmlns = new( new [] { new XmlQualifiedName( EncryptedStrings.Get( 327700 ), EncryptedStrings.Get( 327703 ) ) } ) ;


    protected SoapBodyContent() { }

    /// <summary>
    /// The envelope has a null Header, so no Header element is written. The body holds only this
    /// instance as Content, with Fault left null.
    /// </summary>
    public SoapEnvelope ToEnvelope()
    {
        return new SoapEnvelope
               {
                       Header = null,
                       Body   = new SoapBody { Content = this },
               } ;
    }
}
