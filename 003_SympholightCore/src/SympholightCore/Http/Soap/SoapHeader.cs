/*
 * SoapHeader keeps every header attribute and child element as raw XML, so header content passes
 * through without typed fields. A null Header writes no Header element.
 */
using System;
using System.Xml ;
using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

[Serializable]
[XmlRoot( IsNullable = false, Namespace = "http://schemas.xmlsoap.org/soap/envelope/", ElementName = "Header" )]
[XmlType( Namespace = "http://schemas.xmlsoap.org/soap/envelope/" )]
public class SoapHeader
{
    [XmlAnyAttribute]
    public XmlAttribute[] Attributes ;

    [XmlAnyElement]
    public XmlElement[] Elements ;
}
