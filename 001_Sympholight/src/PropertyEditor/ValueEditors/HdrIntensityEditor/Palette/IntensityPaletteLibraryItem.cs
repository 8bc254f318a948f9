using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using Torverex.Scripting.Compatibility;

namespace Sympholight.PropertyEditor.ValueEditors.HdrIntensityEditor.Palette
{
    /// <summary>
    /// A named intensity of the <see cref="IntensityPaletteLibrary"/>, as a colour of the palette
    /// library is a named colour.
    /// </summary>
    public class IntensityPaletteLibraryItem : INotifyPropertyChanged
    {
        public static readonly string XML_ELEMENT_INTENSITY_PALETTE_LIBRARY_ITEM = "IntensityPaletteLibraryIntensity";
        public static readonly string XML_ATTRIBUTE_NAME = "Name";
        public static readonly string XML_ATTRIBUTE_BRIGHTNESS = "Brightness";
        public static readonly string XML_ATTRIBUTE_FACTOR = "Factor";

        private string _name;

        public IntensityPaletteLibraryItem(HdrIntensity intensity)
            : this(Strings.NewIntensityPaletteIdentifier, intensity)
        {
        }

        public IntensityPaletteLibraryItem(string name, HdrIntensity intensity)
        {
            _name = name;
            Intensity = intensity;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return _name; }
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                _name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
            }
        }

        public HdrIntensity Intensity { get; }

        public void WriteElement(XmlTextWriter writer)
        {
            writer.WriteStartElement(XML_ELEMENT_INTENSITY_PALETTE_LIBRARY_ITEM);
            writer.WriteAttributeString(XML_ATTRIBUTE_NAME, Name);
            writer.WriteAttributeString(XML_ATTRIBUTE_BRIGHTNESS, Intensity.I.ToString("R", CultureInfo.InvariantCulture));
            writer.WriteAttributeString(XML_ATTRIBUTE_FACTOR, Intensity.A.ToString("R", CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads an item from its element and moves the reader past it.
        /// </summary>
        public static IntensityPaletteLibraryItem CreateFromXML(XmlTextReader reader)
        {
            var name = reader.GetAttribute(XML_ATTRIBUTE_NAME);
            var brightness = float.Parse(reader.GetAttribute(XML_ATTRIBUTE_BRIGHTNESS), CultureInfo.InvariantCulture);
            var factorText = reader.GetAttribute(XML_ATTRIBUTE_FACTOR);
            var factor = factorText == null ? 1f : float.Parse(factorText, CultureInfo.InvariantCulture);
            var intensity = new HdrIntensity(brightness, factor);

            var item = name == null ? new IntensityPaletteLibraryItem(intensity) : new IntensityPaletteLibraryItem(name, intensity);
            reader.Skip();
            return item;
        }
    }
}
