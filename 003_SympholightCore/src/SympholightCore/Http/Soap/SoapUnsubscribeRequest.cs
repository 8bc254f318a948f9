using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

/// <summary>
/// Ends the subscription named by the handle.
/// </summary>
[Serializable]
public class SoapUnsubscribeRequest : SoapBodyContent
{
    public SoapUnsubscribeRequest() { }

    [XmlElement( Namespace = String.Empty, ElementName = "Handle" )]
    public string Handle { get ; set ; }
}
