using System;
using System.Collections.Generic;

using System.Xml;
using System.Xml.Serialization;

using Torverex.Devices.Arrangement;

namespace SympholightCore.ShowManagement.Persistence.LayoutModel
{
    [Serializable]
    public sealed class PersistentLayout // Represents a layout in a stored show
    {
        /// <summary>
        /// Field names become the XML names, so renaming a field breaks reading existing show
        /// files.
        /// </summary>
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public Guid ID;
        [XmlAttribute]
        public int Dimensions;

        [XmlAttribute]
        public bool UseCustomGridCellSize = false;
        [XmlAttribute]
        public double GridCellSizeX;
        [XmlAttribute]
        public double GridCellSizeY;

        /// <summary>
        /// Not initialized here, so a list stays null when a show file lacks its element.
        /// </summary>
        [XmlArray, XmlArrayItem("Item")]
        public List<PersistentLayoutItem> Items;

        [XmlArray, XmlArrayItem("Group")]
        public List<PersistentLayoutGroup> Groups;

        [XmlArray, XmlArrayItem("Image")]
        public List<PersistentImage> Images;

        [XmlArray, XmlArrayItem("Label")]
        public List<PersistentLabel> Labels;

        /// <summary>
        /// Written as LayoutRootLayers member names, so renaming those members breaks stored shows.
        /// </summary>
        [XmlAttribute]
        public LayoutRootLayers IsVisible; // Visibility.  This determines if an item can be manipulated as well as seen by end users.

        [XmlAttribute]
        public LayoutRootLayers IsLocked; // Locking.  This determines if an item can be manipulated.
    }
}
