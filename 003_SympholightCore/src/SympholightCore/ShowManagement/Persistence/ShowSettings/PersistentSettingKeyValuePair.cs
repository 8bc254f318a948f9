/*
 * One show setting, written as an XML element with Identifier and Value as attributes.
 */
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.ShowSettings
{
    [System.Serializable]
    public sealed class PersistentSettingKeyValuePair
    {
        [XmlAttribute]
        public string Identifier;
        [XmlAttribute]
        public string Value;
    }
}
