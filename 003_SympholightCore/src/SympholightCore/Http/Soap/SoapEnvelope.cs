/*
 * SoapEnvelope is the root object handed to XmlSerializer, and its Body and Header are children in
 * the SOAP envelope namespace. Xmlns adds an empty prefix pair plus one pair from
 * EncryptedStrings.Get.
 */
using System;
using System.Xml ;
using System.Xml.Serialization ;
using A;

namespace SympholightCore.Http.Soap;

[Serializable]
[XmlRoot( IsNullable = false, Namespace = "http://schemas.xmlsoap.org/soap/envelope/", ElementName = "Envelope" )]
[XmlType( Namespace = "http://schemas.xmlsoap.org/soap/envelope/" )]
public class SoapEnvelope
{
    public SoapBody Body ;

    public SoapHeader Header ;

    [XmlNamespaceDeclarations]
    public XmlSerializerNamespaces Xmlns = new( new [] { new XmlQualifiedName( String.Empty, String.Empty ), new XmlQualifiedName( EncryptedStrings.Get( 81543 ), EncryptedStrings.Get( 327822 ) ) } ) ;
}
