using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml;
using Autofac;
using log4net;
using Torverex.Base;
using Torverex.Contracts.Internal;

namespace Sympholight.PropertyEditor.ValueEditors.HdrIntensityEditor.Palette
{
    /// <summary>
    /// The user's library of named intensities (the intensity palette), kept in the user's data
    /// folder as an XML file of <see cref="IntensityPaletteLibraryItem"/> elements.
    /// </summary>
    public sealed class IntensityPaletteLibrary
    {
        public static readonly string XML_ELEMENT_INTENSITY_PALETTE_LIBRARY = "IntensityPaletteLibrary";

        private const string FileName = "IntensityPaletteLibrary.xml";

        private static readonly ILog Log = LogManager.GetLogger(typeof(IntensityPaletteLibrary));

        private static IntensityPaletteLibrary instance;

        private readonly List<IntensityPaletteLibraryItem> items = new List<IntensityPaletteLibraryItem>();

        private readonly string path;

        private IntensityPaletteLibrary(string path)
        {
            this.path = path;
            Items = new ReadOnlyCollection<IntensityPaletteLibraryItem>(items);
            Load();
        }

        public static IntensityPaletteLibrary Instance => instance ?? (instance = new IntensityPaletteLibrary(GetLibraryPath()));

        public ReadOnlyCollection<IntensityPaletteLibraryItem> Items { get; }

        public void Add(IntensityPaletteLibraryItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            items.Add(item);
        }

        public void Remove(IntensityPaletteLibraryItem item)
        {
            items.Remove(item);
        }

        /// <summary>
        /// Writes the library to its file; a library without a file (no data folder) is not saved.
        /// </summary>
        public void Save()
        {
            if (path == null)
                return;

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var writer = new XmlTextWriter(path, Encoding.UTF8) { Formatting = Formatting.Indented })
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(XML_ELEMENT_INTENSITY_PALETTE_LIBRARY);
                    foreach (var item in items)
                        item.WriteElement(writer);
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Log.Error("Cannot save the intensity palette library to " + path, e);
            }
        }

        private void Load()
        {
            if (path == null || !File.Exists(path))
                return;

            try
            {
                using (var reader = new XmlTextReader(path))
                {
                    while (!reader.EOF)
                    {
                        // CreateFromXML moves the reader past the element it reads.
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == IntensityPaletteLibraryItem.XML_ELEMENT_INTENSITY_PALETTE_LIBRARY_ITEM)
                            items.Add(IntensityPaletteLibraryItem.CreateFromXML(reader));
                        else
                            reader.Read();
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is XmlException || e is FormatException || e is UnauthorizedAccessException)
            {
                // A damaged file leaves the library with the intensities read so far.
                Log.Error("Cannot load the intensity palette library from " + path, e);
            }
        }

        private static string GetLibraryPath()
        {
            var scope = IoC.MainLifetimeScope;
            if (scope != null && scope.TryResolve(out IPathHelper pathHelper))
                return pathHelper.GetPath(RootPathKind.Data, VersionedPath.Writable, FileName);
            return null;
        }
    }
}
