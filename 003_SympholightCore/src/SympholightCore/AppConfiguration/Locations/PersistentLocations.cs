namespace SympholightCore.AppConfiguration.Locations;

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Torverex.Contracts.Internal.Astronomy;

/// <summary>
/// Persistent storage container for <see cref="Location"/>s in user locations library XML files.
/// </summary>
[Serializable]
public sealed class PersistentLocation
{
    /// <summary>
    /// The name of the location; This is an arbitrary text to describe the location.
    /// </summary>
    [XmlAttribute]
    public string Name;
    /// <summary>
    /// The country for the location; This is an arbitrary text.
    /// </summary>
    [XmlAttribute]
    public string Country;
    /// <summary>
    /// The degrees of the locaiton; The latitude offset is calculated using this and <see cref="LatitudeMinutes"/>
    /// </summary>
    [XmlAttribute]
    public uint LatitudeDegrees;
    /// <summary>
    /// The minutes of the locaiton; The latitude offset is calculated using this and <see cref="LatitudeDegrees"/>
    /// </summary>
    [XmlAttribute]
    public uint LatitudeMinutes;
    /// <summary>
    /// The sign of the location; This determines whether this is located north or south of the equator.
    /// </summary>
    [XmlAttribute]
    public LatitudeSign LocationLatitudeSign;
    /// <summary>
    /// The degrees of the locaiton; The longitude offset is calculated using this and <see cref="LongitudeMinutes"/>
    /// </summary>
    [XmlAttribute]
    public uint LongitudeDegrees;
    /// <summary>
    /// The minutes of the locaiton; The longitude offset is calculated using this and <see cref="LongitudeDegrees"/>
    /// </summary>
    [XmlAttribute]
    public uint LongitudeMinutes;
    /// <summary>
    /// The sign of the location; This determines whether this is located east or west of the prime meridian.
    /// </summary>
    [XmlAttribute]
    public LongitudeSign LocationLongitudeSign;
    /// <summary>
    /// The time zone standard time display name of the location; This usually relates to the currently adopted
    /// timezone rules when the user last configured this location. This is not the clock-independent local UTC offset.
    /// </summary>
    [XmlAttribute]
    public string StandardName;
    /// <summary>
    /// The time zone display name of the location; This is an location-arbitrary name of the timezone in effect.
    /// </summary>
    [XmlAttribute]
    public string DisplayName;
    /// <summary>
    /// The time zone daylight saving time display name of the location; This relates to the currently adopted
    /// timezone rules when the user last configured this location. This is not the clock-independent local UTC offset.
    /// </summary>
    [XmlAttribute]
    public string DaylightName;
}

/// <summary>
/// Persistent storage top container for <see cref="Location"/>s in user locations library XML files.
/// </summary>
[Serializable]
[XmlRoot("LocationLibrary")]
public sealed class PersistentLocations
{
    /// <summary>
    /// The <see cref="PersistentLocation"/> instances in persistent storage format.
    /// </summary>
    [XmlArray]
    [XmlArrayItem("Location")]
    public List<PersistentLocation> Locations;
    /// <summary>
    /// Reads a <see cref="PersistentLocations"/> instance from a <see cref="Stream"/> containing it's XML representation.
    /// </summary>
    /// <param name="xmlStream">The instance to read the object's XML representation from.</param>
    /// <returns>The created <see cref="PersistentLocations"/> instance.</returns>
    public static PersistentLocations FromXml(Stream xmlStream)
    {
        // Shares the reader setup with the time zone container: CheckCharacters is off so that
        // stray characters in free text names do not reject the whole library.
        var xmlSerializer = new XmlSerializer(typeof(PersistentLocations));
        using var textReader = XmlReader.Create(xmlStream, new XmlReaderSettings { CheckCharacters = false });
        // Throws InvalidOperationException on malformed XML or a root other than
        // "LocationLibrary"; LocationLibrary catches this for both the embedded and the user file.
        return (PersistentLocations)xmlSerializer.Deserialize(textReader);
    }

    /// <summary>
    /// Serializes the XML representation of this instance to the specified <see cref="Stream"/>.
    /// </summary>
    /// <param name="xmlStream">The stream to serialize the object's XML representation to.</param>
    public void SaveToXml(Stream xmlStream)
    {
        // The same type is used for the embedded system list and the user file, so a change to the
        // attribute names here breaks reading both.
        var xmlSerializer = new XmlSerializer(typeof(PersistentLocations));
        // Serialize writes to the stream without closing it; the caller owns and disposes the
        // stream.
        xmlSerializer.Serialize(xmlStream, this);
    }
}
