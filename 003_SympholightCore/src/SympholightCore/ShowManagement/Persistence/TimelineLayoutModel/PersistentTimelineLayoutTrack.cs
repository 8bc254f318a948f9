/*
 * Records one timeline track's layout for XML storage: its content, group and own Guids, group
 * layout text, height, and mute, solo and expanded flags as attributes, plus a list of nested
 * layout items.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.TimelineLayoutModel
{
    [Serializable()]
    public sealed class PersistentTimelineLayoutTrack
    {
        [XmlAttribute] public Guid ContentID;
        [XmlAttribute] public Guid GroupID;
        [XmlAttribute] public Guid ID;
        [XmlAttribute] public String GroupLayout;
        [XmlAttribute] public double TrackHeight;
        [XmlAttribute] public bool IsMuted;
        [XmlAttribute] public bool IsSolo;
        [XmlAttribute] public bool IsExpanded;

        /// <summary>
        /// With no name given to XmlArray, the items are written inside an Items wrapper, each as
        /// an Item element.
        /// </summary>
        [XmlArray, XmlArrayItem("Item")]
        public List<PersistentTimelineLayoutItem> Items;
    }
}
