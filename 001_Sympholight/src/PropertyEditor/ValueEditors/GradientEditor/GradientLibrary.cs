using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Torverex.Scripting.Compatibility;
using Sympholight.PropertyEditor.ValueEditors.Common.Palette;

namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor
{
    /// <summary>
    /// The user's library of named colour gradients, kept like the palette library as an XML file
    /// of gradient elements with one stop element per colour.
    /// </summary>
    public sealed class GradientLibrary : PaletteLibraryBase<Tuple<string, ProPhotoGradient>>
    {
        public static readonly string XML_ELEMENT_GRADIENT_LIBRARY = "GradientLibrary";
        public static readonly string XML_ELEMENT_GRADIENT = "Gradient";
        public static readonly string XML_ELEMENT_STOP = "Stop";

        private static GradientLibrary instance;

        private GradientLibrary()
            : base("GradientLibrary.xml", XML_ELEMENT_GRADIENT_LIBRARY, XML_ELEMENT_GRADIENT, Read, Write)
        {
        }

        public static GradientLibrary Instance => instance ?? (instance = new GradientLibrary());

        /// <summary>
        /// The name under which the library holds an equal gradient, or null.
        /// </summary>
        public string GetName(ProPhotoGradient gradient)
        {
            return Items.FirstOrDefault(item => item.Item2.Equals(gradient))?.Item1;
        }

        private static Tuple<string, ProPhotoGradient> Read(XmlTextReader reader)
        {
            var name = reader.GetAttribute("Name");
            var colors = new List<ProPhotoColor>();
            var positions = new List<float>();
            if (!reader.IsEmptyElement)
            {
                while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Name == XML_ELEMENT_GRADIENT))
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == XML_ELEMENT_STOP)
                    {
                        colors.Add(ProPhotoColor.Parse(reader.GetAttribute("Color"), CultureInfo.InvariantCulture));
                        positions.Add(float.Parse(reader.GetAttribute("Position"), CultureInfo.InvariantCulture));
                    }
                }
            }

            // Moves the reader past this element so the library continues with the next one.
            reader.Read();
            return Tuple.Create(name ?? string.Empty, new ProPhotoGradient(colors.ToArray(), positions.ToArray()));
        }

        private static void Write(Tuple<string, ProPhotoGradient> item, XmlTextWriter writer)
        {
            item.Item2.CopyTo(out ProPhotoColor[] colors, out float[] positions);
            writer.WriteStartElement(XML_ELEMENT_GRADIENT);
            writer.WriteAttributeString("Name", item.Item1);
            for (int i = 0; i < colors.Length; i++)
            {
                writer.WriteStartElement(XML_ELEMENT_STOP);
                writer.WriteAttributeString("Color", colors[i].ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Position", positions[i].ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
