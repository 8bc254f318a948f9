namespace SympholightCore.AppConfiguration.Timezones;

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// The serialization container for time zone transition rules.
/// </summary>
[Serializable]
public sealed class PersistentAdjustmentRule
{
    [XmlAttribute]
    public string DateStart;
    [XmlAttribute]
    public string DateEnd;
    [XmlAttribute]
    public int DaylightDelta;
    public PersistentTransitionTime DaylightTransitionStart;
    public PersistentTransitionTime DaylightTransitionEnd;
}

/// <summary>
/// The serialization container for time zone transition times.
/// </summary>
[Serializable]
public sealed class PersistentTransitionTime
{
    [XmlAttribute]
    public int Day;
    [XmlAttribute]
    public DayOfWeek DayOfWeek;
    [XmlAttribute]
    public bool IsFixedDateRule;
    [XmlAttribute]
    public int Month;
    [XmlAttribute]
    public string TimeOfDay;
    [XmlAttribute]
    public int Week;
}

/// <summary>
/// The serialization container for a time zone.
/// </summary>
[Serializable]
public sealed class PersistentTimeZone
{
    [XmlAttribute]
    public string Id;
    [XmlAttribute]
    public int BaseUtcOffset;
    [XmlAttribute]
    public string DisplayName;
    [XmlAttribute]
    public string StandardDisplayName;
    [XmlAttribute]
    public string DaylightDisplayName;
    [XmlAttribute]
    public string IanaId;
    [XmlArray]
    [XmlArrayItem("AdjustmentRule")]
    public List<PersistentAdjustmentRule> AdjustmentRules;
}

/// <summary>
/// The serialization container for time zones; Besides UTC.
/// </summary>
[Serializable]
[XmlRoot("Timezones")]
public sealed class PersistentTimeZones
{
    /// <summary>
    /// <see cref="PersistentTimeZone"/> instances contained within this container.
    /// </summary>
    [XmlArray]
    [XmlArrayItem("Timezone")]
    public List<PersistentTimeZone> TimeZones;
    /// <summary>
    /// Reads a <see cref="PersistentTimeZones"/> object from a <see cref="Stream"/> containing it's XML representation.
    /// </summary>
    /// <param name="xmlStream">The stream containing the object's XML representation.</param>
    /// <returns>The <see cref="PersistentTimeZones"/> instance read from the stream.</returns>
    public static PersistentTimeZones FromXml(Stream xmlStream)
    {
        // XmlSerializer builds or looks up a serialization assembly for this type; the constructor
        // taking only a type is cached by the framework, so creating it per call does not leak
        // assemblies.
        var xmlSerializer = new XmlSerializer(typeof(PersistentTimeZones));
        // CheckCharacters is off so that characters outside the XML range in names or ids do not
        // abort the read; the reader is disposed here but the caller's stream stays open only if
        // the reader was created without closing it.
        using var textReader = XmlReader.Create(xmlStream, new XmlReaderSettings { CheckCharacters = false });
        // A stream whose root element is not "Timezones" makes Deserialize throw
        // InvalidOperationException; callers must be ready for that.
        return (PersistentTimeZones)xmlSerializer.Deserialize(textReader);
    }

    /// <summary>
    /// Writes the XML representation of this instance to a <see cref="Stream"/>.
    /// </summary>
    /// <param name="xmlStream">The stream to write the object's XML representation into.</param>
    public void SaveToXml(Stream xmlStream)
    {
        // Writing uses the default writer settings, so characters the reader tolerates can still
        // make this throw.
        var xmlSerializer = new XmlSerializer(typeof(PersistentTimeZones));
        // Missing lists are written as absent elements and read back as null, not as empty lists.
        xmlSerializer.Serialize(xmlStream, this);
    }
}
