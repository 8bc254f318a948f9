using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

/// <summary>
/// Handle to pass to GetSubscribedValues and Unsubscribe.
/// </summary>
[Serializable]
public class SoapSubscribeResponse : SoapBodyContent
{
    public SoapSubscribeResponse() { }

    [XmlElement( Namespace = String.Empty, ElementName = "Handle" )]
    public string Handle { get ; set ; }
}
