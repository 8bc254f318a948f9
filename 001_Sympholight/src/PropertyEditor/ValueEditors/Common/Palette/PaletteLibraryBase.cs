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
    /// A user's library of named palette entries (colours or intensities), kept in the user's data
    /// folder as an XML file of item elements.
    /// </summary>
    public abstract class PaletteLibraryBase<TItem> where TItem : class
    {
        private readonly ILog log;
        private readonly List<TItem> items = new List<TItem>();
        private readonly string path;
        private readonly string rootElement;
        private readonly string itemElement;
        private readonly Func<XmlTextReader, TItem> read;
        private readonly Action<TItem, XmlTextWriter> write;

        protected PaletteLibraryBase(string fileName, string rootElement, string itemElement, Func<XmlTextReader, TItem> read, Action<TItem, XmlTextWriter> write)
        {
            log = LogManager.GetLogger(GetType());
            path = GetLibraryPath(fileName);
            this.rootElement = rootElement;
            this.itemElement = itemElement;
            this.read = read;
            this.write = write;
            Items = new ReadOnlyCollection<TItem>(items);
            Load();
        }

        public ReadOnlyCollection<TItem> Items { get; }

        public void Add(TItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            items.Add(item);
        }

        public void Remove(TItem item)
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
                    writer.WriteStartElement(rootElement);
                    foreach (var item in items)
                        write(item, writer);
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                log.Error("Cannot save the library to " + path, e);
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
                        // The item reader moves the reader past the element it reads.
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == itemElement)
                            items.Add(read(reader));
                        else
                            reader.Read();
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is XmlException || e is FormatException || e is UnauthorizedAccessException)
            {
                // A damaged file leaves the library with the items read so far.
                log.Error("Cannot load the library from " + path, e);
            }
        }

        private static string GetLibraryPath(string fileName)
        {
            var scope = IoC.MainLifetimeScope;
            if (scope != null && scope.TryResolve(out IPathHelper pathHelper))
                return pathHelper.GetPath(RootPathKind.Data, VersionedPath.Writable, fileName);
            return null;
        }
    }
}
