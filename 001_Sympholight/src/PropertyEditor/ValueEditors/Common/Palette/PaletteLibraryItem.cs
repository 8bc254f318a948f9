using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml;
using Torverex.Scripting.Compatibility;
using Sympholight.Common.Utils;

namespace Sympholight.PropertyEditor.ValueEditors.Common.Palette
{
    /// <summary>
    /// Represents an item in a <see cref="PaletteLibrary"/>. An item has a <see cref="Name"/>
    /// and a <see cref="Color"/>.
    /// </summary>
    [Serializable]
    public class PaletteLibraryItem : INotifyPropertyChanged, ISerializable
    {
        private ProPhotoColor _color;
        private string _name;

        /// <summary>
        /// Initializes a new instance of <see cref="PaletteLibraryItem"/> to the specified
        /// <paramref name="color"/>.
        /// </summary>
        public PaletteLibraryItem(ProPhotoColor color)
        {
            // Items created without a name get a localized placeholder; the field is set directly,
            // so no change notification is raised during construction.
            _name = Strings.NewPaletteColorIdentifier;
            Color = color;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="PaletteLibraryItem"/> to the specified
        /// <paramref name="name"/> and <paramref name="color"/>.
        /// </summary>
        public PaletteLibraryItem(string name, ProPhotoColor color)
        {
            // Set through the field, so a null name is accepted here although the Name setter
            // rejects it.
            _name = name;
            Color = color;
        }

        /// <summary>
        /// Used in GetObjectData/Serializaton Ctor
        /// </summary>
        protected PaletteLibraryItem(SerializationInfo info, StreamingContext context)
        {
            // Going through the Name setter throws ArgumentNullException if the stored name is
            // null; GetObjectData writes an empty string instead of null to avoid that.
            Name = info.GetString("Name");
            Color = (ProPhotoColor)info.GetValue("Color", typeof(ProPhotoColor));
        }

        /// <summary>
        /// These names define the XML format; changing them makes existing stored palettes
        /// unreadable.
        /// </summary>
        public static readonly string XML_ELEMENT_PALETTE_LIBRARY_ITEM = "PaletteLibraryColor";
        public static readonly string XML_ATTRIBUTE_NAME = "Name";
        public static readonly string XML_ATTRIBUTE_COLOR = "Color";

        /// <summary>
        /// Gets or sets the <see cref="String"/> that represents the name of this
        /// <see cref="PaletteLibraryItem"/>.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is a null reference.</exception>
        public string Name
        {
            get { return _name; }
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Gets the <see cref="ProPhotoColor"/> that represents the color of this <see cref="PaletteLibraryItem"/>.
        /// </summary>
        public ProPhotoColor Color
        {
            get { return _color; }
            // Only constructors set the colour, so an item keeps its colour for its lifetime; only
            // the name can change.
            private set
            {
                _color = value;
                RaisePropertyChanged(nameof(Color));
            }
        }

        /// <summary>
        /// Handlers are not serialized, so a deserialized item starts with no subscribers.
        /// </summary>
        [field:NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #region implementation of ISerializable

        /// <summary>Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo" /> with the data needed to serialize the target object.</summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext" />) for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", Name ?? string.Empty);
            info.AddValue("Color", Color);
        }

        #endregion implementation of ISerializable

        #region implementation of services

        /// <summary>
        /// Writes this item to the given <see cref="XmlTextWriter"/>.
        /// </summary>
        public void WriteElement(XmlTextWriter writer)
        {
            writer.WriteStartElement(XML_ELEMENT_PALETTE_LIBRARY_ITEM);
            writer.WriteAttributeString(XML_ATTRIBUTE_NAME, Name);
            // Invariant culture keeps the stored text independent of the user's locale, matching
            // the invariant parse in CreateFromXML.
            writer.WriteAttributeString(XML_ATTRIBUTE_COLOR, Color.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads an <see cref="PaletteLibraryItem"/> object from the given <see cref="XmlTextReader"/>.
        /// </summary>
        /// <returns>The <see cref="PaletteLibraryItem"/>.</returns>
        public static PaletteLibraryItem CreateFromXML(XmlTextReader reader)
        {
            var name = reader.GetAttribute(XML_ATTRIBUTE_NAME);
            // The Color attribute is parsed with invariant culture, matching what WriteElement
            // writes.
            var color = ProPhotoColor.Parse(reader.GetAttribute(XML_ATTRIBUTE_COLOR), CultureInfo.InvariantCulture);

            // A missing Name attribute yields the localized placeholder name rather than null.
            PaletteLibraryItem p = name == null ? new PaletteLibraryItem(color) : new PaletteLibraryItem(name, color);

            // Moves the reader past this element so the caller can continue with the next sibling.
            reader.Skip();
            return p;
        }

        #endregion implementation of services

        private void RaisePropertyChanged(string propertyName)
        {
            // The check avoids invoking the event when nobody is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
