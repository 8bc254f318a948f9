/*
 * XML description of one key: name, type, bounds, direction, length, template and occurrence
 * counts as attributes, plus optional predefined-values and default-value elements.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.Http.Soap
{
    [Serializable]
    public class KeyDescriptionElement
    {
        [XmlAttribute(AttributeName = "direction")]
        public string Direction;

        [XmlAttribute(AttributeName = "max")]
        public string Max;

        [XmlAttribute(AttributeName = "min")]
        public string Min;

        [XmlAttribute(AttributeName = "name")]
        public string Name;

        [XmlAttribute(AttributeName = "stringLength")]
        public int StringLength;

        [XmlAttribute(AttributeName = "template")]
        public string Template;

        [XmlAttribute(AttributeName = "type")]
        public string Type;

        /// <summary>
        /// Both occurrence counts start at 1 and, being ints, are always written, as is
        /// StringLength; null string attributes such as Template or a missing Min are omitted
        /// instead.
        /// </summary>
        [XmlAttribute(AttributeName = "maxOccurence")]
        public int MaxOccurence = 1;

        [XmlAttribute(AttributeName = "minOccurence")]
        public int MinOccurence = 1;

        [XmlElement(ElementName = "PredefinedValues")]
        public PredefinedValuesList PredefinedValues
        {
            get;
            set;
        }

        [XmlElement(ElementName = "DefaultValue")]
        public DefaultValueElement DefaultValue
        {
            get;
            set;
        }
    }
}
