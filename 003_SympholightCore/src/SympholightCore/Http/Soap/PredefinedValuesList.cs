/*
 * XML list of predefined value sets, each written as a repeated PredefinedValue element under this
 * list's element.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.Http.Soap
{
    [Serializable]
    public class PredefinedValuesList
    {
        [XmlElement(ElementName = "PredefinedValue")]
        public PredefinedValuesElement[] PredefinedValues
        {
            get;
            set;
        }
    }
}
