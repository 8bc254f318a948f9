/*
 * XML shape of a default value: one Value element wrapping a DefaultValueList.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.Http.Soap
{
    [Serializable]
    public class DefaultValueElement
    {
        [XmlElement(ElementName = "Value")]
        public DefaultValueList Value
        {
            get;
            set;
        }
    }
}
