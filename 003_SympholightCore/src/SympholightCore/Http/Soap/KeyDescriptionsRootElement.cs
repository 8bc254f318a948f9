/*
 * Holds the key descriptions, each serialized as a repeated KeyDescription element with no
 * separate wrapping array element.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.Http.Soap
{
    [Serializable]
    public class KeyDescriptionsRootElement
    {
        [XmlElement(ElementName = "KeyDescription")]
        public KeyDescriptionElement[] KeyDescription
        {
            get;
            set;
        }
    }
}
