using System.Collections.Generic;
using Torverex.Content.Model;

namespace Sympholight.Editor
{
    /// <summary>
    /// The effect types the authoring tool can create: the main window registers each effect type
    /// once at the start (most effects in a 1D, a 2D and a 3D variant).
    /// </summary>
    public class EffectFactory
    {
        private readonly List<ContentObjectType> types = new List<ContentObjectType>();

        public void Register(ContentObjectType type)
        {
            types.Add(type);
        }

        /// <summary>
        /// The registered effect types, in the order they were registered.
        /// </summary>
        public IList<ContentObjectType> Types
        {
            get { return types.AsReadOnly(); }
        }
    }
}
