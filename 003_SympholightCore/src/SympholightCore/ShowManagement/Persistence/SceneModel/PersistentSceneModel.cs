/*
 * Keeps all scenes for saving and loading, under the fixed model key SceneModel.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.SceneModel
{
    /// <summary>
    /// A representation of a scene and its belongings for saving and loading.
    /// </summary>
    [Serializable]
    public sealed class PersistentSceneModel : PersistentModel
    {
        /// <summary>
        /// With no name given, XmlArray wraps each Scene element in an element named Scenes.
        /// </summary>
        [XmlArrayItem("Scene")]
        [XmlArray]
        public List<PersistentScene> Scenes;

        public override string ModelDescription
        {
            get
            {
                return "SceneModel";
            }
        }
    }
}
