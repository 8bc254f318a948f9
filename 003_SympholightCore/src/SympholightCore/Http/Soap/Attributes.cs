/*
 * Plain data classes that XmlSerializer maps to the nested payloads of the key-value SOAP
 * messages. KeySetRoot wraps a KeySet that lists Key names, and requests use it to say which keys
 * they mean. KeyValuesRoot wraps KeyValues, which holds named KeyValue elements, each with indexed
 * Value entries, and responses and SetValues use it to carry data.
 */
using System;
using System.Xml.Serialization ;

namespace SympholightCore.Http.Soap;

[Serializable]
public class ValueElement
{
    public ValueElement() { }

    [XmlAttribute( AttributeName = "index" )]
    public int Index { get ; set ; }

    [XmlAttribute( AttributeName = "value" )]
    public string Value { get ; set ; }
}

[Serializable]
public class KeySetRoot
{
    public KeySetRoot() { }

    [XmlElement( ElementName = "KeySet" )]
    public KeySetElement KeySet { get ; set ; }
}

[Serializable]
public class KeySetElement
{
    public KeySetElement() { }

    /// <summary>
    /// XmlElement on an array, rather than XmlArray, writes each key as a sibling Key element
    /// directly inside KeySet, and a null array writes no Key elements.
    /// </summary>
    [XmlElement( ElementName = "Key" )]
    public KeySetKey[] Keys { get ; set ; }
}

[Serializable]
public class KeySetKey
{
    public KeySetKey() { }

    [XmlAttribute( AttributeName = "name" )]
    public string Name { get ; set ; }
}

[Serializable]
public class KeyValuesRoot
{
    public KeyValuesRoot() { }

    [XmlElement( ElementName = "KeyValues" )]
    public KeyValuesElement KeyValues { get ; set ; }
}

[Serializable]
public class KeyValuesElement
{
    public KeyValuesElement() { }

    [XmlElement( ElementName = "KeyValue" )]
    public KeyValueElement[] KeyValue { get ; set ; }
}

[Serializable]
public class KeyValueElement
{
    public KeyValueElement() { }

    [XmlAttribute( AttributeName = "name" )]
    public string Name { get ; set ; }

    [XmlElement( ElementName = "Value" )]
    public KeyValueEntry[] Value { get ; set ; }
}

[Serializable]
public class KeyValueEntry
{
    public KeyValueEntry() { }

    /// <summary>
    /// An int attribute is written even when it is 0, and a Value element read without an index
    /// attribute gets 0.
    /// </summary>
    [XmlAttribute( AttributeName = "index" )]
    public int Index { get ; set ; }

    [XmlAttribute( AttributeName = "value" )]
    public string Value { get ; set ; }

    [XmlAttribute( AttributeName = "setCount" )]
    public string SetCount { get ; set ; }

    [XmlAttribute( AttributeName = "clientIdentifier" )]
    public string ClientIdentifier { get ; set ; }
}
