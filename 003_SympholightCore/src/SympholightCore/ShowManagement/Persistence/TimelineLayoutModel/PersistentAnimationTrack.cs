/*
 * Stores an animation track's content and parent Guids and its height, each serialized as an XML
 * attribute.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.TimelineLayoutModel
{
    [Serializable()]
    public sealed class PersistentAnimationTrack
    {
        [XmlAttribute] public Guid ContentID;
        [XmlAttribute] public Guid ParentID;
        [XmlAttribute] public double TrackHeight;
    }
}
