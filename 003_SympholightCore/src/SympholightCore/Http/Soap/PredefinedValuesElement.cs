/*
 * One predefined value set: an index attribute, always written because it is an int, plus any
 * number of repeated ValueElement children that carry directed values.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.Http.Soap
{
    [Serializable]
    public class PredefinedValuesElement
    {
        [XmlAttribute(AttributeName = "index")]
        public int Index
        {
            get;
            set;
        }

        [XmlElement(ElementName = "ValueElement")]
        public DirectedValueElement[] ValueElement
        {
            get;
            set;
        }
    }
}
