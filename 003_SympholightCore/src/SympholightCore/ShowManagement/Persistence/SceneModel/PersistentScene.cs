using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.SceneModel
{
    /// <summary>
    /// Represents a Scene configuration.
    /// </summary>
    [Serializable]
    public sealed class PersistentScene
    {
        /// <summary>
        /// A printable name for the scene.
        /// </summary>
        [XmlAttribute]
        public string Name;

        /// <summary>
        /// The group assigned to this scene.
        /// </summary>
        [XmlAttribute]
        public Guid Group;

        /// <summary>
        /// The content assigned to this scene.
        /// </summary>
        [XmlAttribute]
        public Guid Content;

        /// <summary>
        /// The devices a scene touches.
        /// </summary>
        [XmlArray]
        public List<Guid> TouchedDevices;
    }
}
