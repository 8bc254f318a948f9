/*
 * Holds one image element of a layout for XmlSerializer. The name, position, size, pan, tilt and
 * roll and the Preview and Locked flags are written as attributes, while Comment and ImageData
 * become child elements.
 */
using System;
using System.Xml.Serialization;
using Torverex.Devices.Rdm.Enum;

namespace SympholightCore.ShowManagement.Persistence.LayoutModel
{
    /// <summary>
    /// Represents a single persistent compound view element with an image.
    /// </summary>
    [Serializable]
    public sealed class PersistentImage : IPersistentLayoutElement
    {
        /// <summary>
        /// Excluded from the XML, so after loading, Id stays Guid.Empty.
        /// </summary>
        [XmlIgnore]
        public Guid Id;

        [XmlAttribute]
        public string Name;

        [XmlAttribute]
        public Double PosX;

        [XmlAttribute]
        public Double PosY;

        [XmlAttribute]
        public Double PosZ;

        [XmlAttribute]
        public Double Width;

        [XmlAttribute]
        public Double Height;

        [XmlAttribute]
        public Double Pan;

        [XmlAttribute]
        public Double Tilt;

        [XmlAttribute]
        public Double Roll;

        [XmlAttribute]
        public bool Preview;

        [XmlAttribute]
        public bool Locked;

        public String Comment;

        public String ImageData;
    }
}
