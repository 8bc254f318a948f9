/*
 * XML list of default values, each written as a repeated ValueElement child element.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.Http.Soap
{
    [Serializable]
    public class DefaultValueList
    {
        [XmlElement(ElementName = "ValueElement")]
        public ValueElement[] ValueElement
        {
            get;
            set;
        }
    }
}
