/*
 * Body content returned for GetChangedValues, with a timestamp string and the changed key values
 * as unqualified children.
 */
using System;
using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

[Serializable]
public class SoapGetChangedValuesResponse : SoapBodyContent
{
    public SoapGetChangedValuesResponse() { }

    [XmlElement( Namespace = "", ElementName = "Timestamp" )]
    public string Timestamp { get ; set ; }

    [XmlElement( Namespace = "", ElementName = "Values" )]
    public KeyValuesRoot Values { get ; set ; }
}
