/*
 * Describes one item placed on a timeline layout, for XML storage. It holds ids for its content,
 * itself, its fade-in and fade-out, and the template it is based on, plus anchoring flags, start,
 * length, offset, four orientation angles, and its track lists. Each scalar field is written as an
 * attribute of the item element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.TimelineLayoutModel
{
    [System.Serializable]
    public sealed class PersistentTimelineLayoutItem
    {
        [XmlAttribute]
        public System.Guid ContentID;

        [XmlAttribute]
        public System.Guid ID;

        [XmlAttribute]
        public bool IsAnchoredLeft;

        [XmlAttribute]
        public bool IsAnchoredRight;

        [XmlAttribute]
        public System.Guid FadeInID;
        [XmlAttribute]
        public System.Guid FadeOutID;
        [XmlAttribute]
        public long Length;
        [XmlAttribute]
        public long Start;
        [XmlAttribute]
        public double Angle;
        [XmlAttribute]
        public double Pan;
        [XmlAttribute]
        public double Tilt;
        [XmlAttribute]
        public double Roll;
        [XmlAttribute]
        public long Offset;

        /// <summary>
        /// Stored as a Tracks element with one Track child per entry. Animation tracks below follow
        /// the same pattern under Animations and Animation.
        /// </summary>
        [XmlArray("Tracks"), XmlArrayItem("Track")]
        public List<PersistentTimelineLayoutTrack> Tracks;

        [XmlArray("Animations"), XmlArrayItem("Animation")]
        public List<PersistentAnimationTrack> AnimationTracks;

        [XmlAttribute]
        public System.Guid BasedOnTemplate;
    }
}
