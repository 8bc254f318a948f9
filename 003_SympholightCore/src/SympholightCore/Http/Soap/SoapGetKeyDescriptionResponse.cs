using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

/// <summary>
/// Reply listing key descriptions in a Description element.
/// </summary>
[Serializable]
public class SoapGetKeyDescriptionResponse : SoapBodyContent
{
    public SoapGetKeyDescriptionResponse() { }

    [XmlElement( Namespace = String.Empty, ElementName = "Description" )]
    public KeyDescriptionsRoot Description { get ; set ; }
}
