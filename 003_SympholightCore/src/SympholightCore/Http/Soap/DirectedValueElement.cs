/*
 * One XML value entry written entirely as attributes: an index, a text value and a direction
 * string; Index is an int, so it is always written, zero included.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.Http.Soap
{
    [Serializable]
    public class DirectedValueElement
    {
        [XmlAttribute(AttributeName = "index")]
        public int Index
        {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "value")]
        public string Value
        {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "direction")]
        public string Direction
        {
            get;
            set;
        }
    }
}
