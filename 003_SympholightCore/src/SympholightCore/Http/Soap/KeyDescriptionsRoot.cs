/*
 * Root wrapper that places the key description list inside a KeyDescriptions element.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.Http.Soap
{
    [Serializable]
    public class KeyDescriptionsRoot
    {
        [XmlElement(ElementName = "KeyDescriptions")]
        public KeyDescriptionsRootElement KeyDescriptions
        {
            get;
            set;
        }
    }
}
