/*
 * Holds one layout group's settings as public fields that XmlSerializer writes as attributes of
 * one element, with no logic of its own.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutModel {
    [Serializable]
    public sealed class PersistentLayoutGroup
    {
        [XmlAttribute]
        public Guid ID;
        /// <summary>
        /// A null Name or FunctionClass is left out of the XML and reads back as null.
        /// </summary>
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public bool IsWildcardGroup;
        [XmlAttribute]
        public string FunctionClass;
        [XmlAttribute]
        public bool IsVisible;
        [XmlAttribute]
        public bool IsLocked;

        [XmlAttribute]
        public bool IsEffectFrameAutoSize;
        /// <summary>
        /// The effect frame is stored as nine doubles, three each for position, size and rotation.
        /// </summary>
        [XmlAttribute]
        public double EffectFramePosX;
        [XmlAttribute]
        public double EffectFramePosY;
        [XmlAttribute]
        public double EffectFramePosZ;
        [XmlAttribute]
        public double EffectFrameSizeX;
        [XmlAttribute]
        public double EffectFrameSizeY;
        [XmlAttribute]
        public double EffectFrameSizeZ;
        [XmlAttribute]
        public double EffectFrameRotX;
        [XmlAttribute]
        public double EffectFrameRotY;
        [XmlAttribute]
        public double EffectFrameRotZ;
    }
}
