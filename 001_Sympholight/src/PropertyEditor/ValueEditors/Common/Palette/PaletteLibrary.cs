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

namespace Sympholight.PropertyEditor.ValueEditors.Common.Palette
{
    /// <summary>
    /// The user's library of named palette colours, kept in the user's data folder as an XML file of
    /// <see cref="PaletteLibraryItem"/> elements.
    /// </summary>
    public sealed class PaletteLibrary
    {
        public static readonly string XML_ELEMENT_PALETTE_LIBRARY = "PaletteLibrary";

        private const string FileName = "PaletteLibrary.xml";

        private static readonly ILog Log = LogManager.GetLogger(typeof(PaletteLibrary));

        private static PaletteLibrary instance;

        private readonly List<PaletteLibraryItem> items = new List<PaletteLibraryItem>();

        private readonly string path;

        private PaletteLibrary(string path)
        {
            this.path = path;
            Items = new ReadOnlyCollection<PaletteLibraryItem>(items);
            Load();
        }

        public static PaletteLibrary Instance => instance ?? (instance = new PaletteLibrary(GetLibraryPath()));

        public ReadOnlyCollection<PaletteLibraryItem> Items { get; }

        public void Add(PaletteLibraryItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            items.Add(item);
        }

        public void Remove(PaletteLibraryItem item)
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
                    writer.WriteStartElement(XML_ELEMENT_PALETTE_LIBRARY);
                    foreach (var item in items)
                        item.WriteElement(writer);
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Log.Error("Cannot save the palette library to " + path, e);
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
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == PaletteLibraryItem.XML_ELEMENT_PALETTE_LIBRARY_ITEM)
                            items.Add(PaletteLibraryItem.CreateFromXML(reader));
                        else
                            reader.Read();
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is XmlException || e is FormatException || e is UnauthorizedAccessException)
            {
                // A damaged file leaves the library with the colours read so far.
                Log.Error("Cannot load the palette library from " + path, e);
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
