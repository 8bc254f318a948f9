/*
 * Holds one text label of a layout for XmlSerializer. Placement, alignment, colors, font settings
 * and the Preview and Locked flags are written as attributes, while Text and Comment become child
 * elements. The alignment, color and font values are kept as plain strings.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutModel
{
    /// <summary>
    /// Represents a single persistant compound view element with a label.
    /// </summary>
    [Serializable]
    public sealed class PersistentLabel : IPersistentLayoutElement
    {
        /// <summary>
        /// Not serialized, so a loaded label has Guid.Empty here.
        /// </summary>
        [XmlIgnore]
        public Guid Id;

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
        public string HorizontalAlignment;

        [XmlAttribute]
        public string VerticalAlignment;

        [XmlAttribute]
        public string ForegroundColor;

        [XmlAttribute]
        public string BackgroundColor;

        [XmlAttribute]
        public string Font;

        /// <summary>
        /// FontSize is the only font setting stored as a number rather than text.
        /// </summary>
        [XmlAttribute]
        public double FontSize;

        [XmlAttribute]
        public string FontStretch;

        [XmlAttribute]
        public string FontStyle;

        [XmlAttribute]
        public string FontWeight;

        [XmlAttribute]
        public bool Preview;

        [XmlAttribute]
        public bool Locked;

        public String Text;

        public String Comment;
    }
}
