using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Torverex.Scripting.Compatibility;
using Sympholight.PropertyEditor.ValueEditors.Common.Palette;

namespace Sympholight.PropertyEditor.ValueEditors.HdrIntensityEditor.GradientEditor
{
    /// <summary>
    /// The user's library of named intensity gradients, kept like the palette library as an XML
    /// file of gradient elements with one stop element per intensity.
    /// </summary>
    public sealed class IntensityGradientLibrary : PaletteLibraryBase<Tuple<string, IntensityGradient>>
    {
        public static readonly string XML_ELEMENT_INTENSITY_GRADIENT_LIBRARY = "IntensityGradientLibrary";
        public static readonly string XML_ELEMENT_GRADIENT = "IntensityGradient";
        public static readonly string XML_ELEMENT_STOP = "Stop";

        private static IntensityGradientLibrary instance;

        private IntensityGradientLibrary()
            : base("IntensityGradientLibrary.xml", XML_ELEMENT_INTENSITY_GRADIENT_LIBRARY, XML_ELEMENT_GRADIENT, Read, Write)
        {
        }

        public static IntensityGradientLibrary Instance => instance ?? (instance = new IntensityGradientLibrary());

        /// <summary>
        /// The name under which the library holds an equal gradient, or null.
        /// </summary>
        public string GetName(IntensityGradient gradient)
        {
            return Items.FirstOrDefault(item => item.Item2.Equals(gradient))?.Item1;
        }

        private static Tuple<string, IntensityGradient> Read(XmlTextReader reader)
        {
            var name = reader.GetAttribute("Name");
            var intensities = new List<HdrIntensity>();
            var positions = new List<float>();
            if (!reader.IsEmptyElement)
            {
                while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Name == XML_ELEMENT_GRADIENT))
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == XML_ELEMENT_STOP)
                    {
                        intensities.Add(new HdrIntensity(
                            float.Parse(reader.GetAttribute("I"), CultureInfo.InvariantCulture),
                            float.Parse(reader.GetAttribute("A"), CultureInfo.InvariantCulture)));
                        positions.Add(float.Parse(reader.GetAttribute("Position"), CultureInfo.InvariantCulture));
                    }
                }
            }

            // Moves the reader past this element so the library continues with the next one.
            reader.Read();
            return Tuple.Create(name ?? string.Empty, new IntensityGradient(intensities.ToArray(), positions.ToArray()));
        }

        private static void Write(Tuple<string, IntensityGradient> item, XmlTextWriter writer)
        {
            item.Item2.CopyTo(out HdrIntensity[] intensities, out float[] positions);
            writer.WriteStartElement(XML_ELEMENT_GRADIENT);
            writer.WriteAttributeString("Name", item.Item1);
            for (int i = 0; i < intensities.Length; i++)
            {
                writer.WriteStartElement(XML_ELEMENT_STOP);
                writer.WriteAttributeString("I", intensities[i].I.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("A", intensities[i].A.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Position", positions[i].ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
