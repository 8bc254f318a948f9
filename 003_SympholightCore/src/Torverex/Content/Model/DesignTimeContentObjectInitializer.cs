using System.Collections.Generic;

namespace Torverex.Content.Model
{
    /// <summary>
    /// Gives new design-time objects initial property values beyond those of their descriptors.
    /// </summary>
    public abstract class DesignTimeContentObjectInitializer
    {
        private readonly List<KeyValuePair<string, DesignTimeContentObjectPropertyInitializer>> _propertyInitializers = new List<KeyValuePair<string, DesignTimeContentObjectPropertyInitializer>>();

        public void AddPropertyInitializer(string propertyIdentifier, DesignTimeContentObjectPropertyInitializer initializer)
        {
            _propertyInitializers.Add(new KeyValuePair<string, DesignTimeContentObjectPropertyInitializer>(propertyIdentifier, initializer));
        }

        /// <summary>
        /// True if this initializer is meant for <paramref name="contentObject"/>.
        /// </summary>
        public abstract bool AppliesTo(DesignTimeContentObject contentObject);

        internal void Initialize(DesignTimeContentObject contentObject)
        {
            foreach (var entry in _propertyInitializers)
            {
                var property = contentObject.FindPropertyByIdentifier(entry.Key);
                if (property != null)
                {
                    entry.Value.Initialize(property);
                }
            }
        }
    }
}
