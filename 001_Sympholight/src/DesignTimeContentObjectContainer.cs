using System.Collections.Generic;
using Torverex.Content.Model;

namespace Sympholight
{
    /// <summary>
    /// Holds a list of design time content objects.
    /// </summary>
    internal sealed class DesignTimeContentObjectContainer
    {
        private readonly List<DesignTimeContentObject> _items = new List<DesignTimeContentObject>();

        /// <summary>
        /// Gets the contained content objects.
        /// </summary>
        public List<DesignTimeContentObject> Items
        {
            get { return _items; }
        }
    }
}
