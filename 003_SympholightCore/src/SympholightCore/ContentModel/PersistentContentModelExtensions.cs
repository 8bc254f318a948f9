using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using SympholightCore.ShowManagement.Persistence.ContentModel;

namespace SympholightCore.ContentModel
{
    /// <summary>
    /// Lookup helpers for persistent content models and their objects.
    /// </summary>
    internal static class PersistentContentModelExtensions
    {
        /// <summary>
        /// Gets all persistent objects of the given type.
        /// </summary>
        public static ReadOnlyCollection<PersistentContentObject> FindObjectsByType(this PersistentContentModel model, string type)
        {
            // Linear scan with ordinal string comparison; returns an empty collection when nothing
            // matches.
            var result = new List<PersistentContentObject>();

            foreach (var contentObject in model.ContentObjects)
            {
                if (contentObject.Type == type)
                {
                    result.Add(contentObject);
                }
            }

            // Read-only view so callers cannot change the result list.
            return result.AsReadOnly();
        }

        /// <summary>
        /// Gets the persistent object with the given ID, or null if there is none.
        /// </summary>
        public static PersistentContentObject FindObject(this PersistentContentModel model, Guid id)
        {
            // Linear scan; returns the first match if IDs repeat.
            foreach (var contentObject in model.ContentObjects)
            {
                if (contentObject.ID == id)
                {
                    return contentObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the persistent property with the given name, or null if there is none.
        /// </summary>
        public static PersistentContentObjectProperty FindProperty(this PersistentContentObject contentObject, string name)
        {
            // Names are compared case-sensitively; the first property with a matching name wins.
            foreach (var property in contentObject.Properties)
            {
                if (property.Name == name)
                {
                    return property;
                }
            }

            return null;
        }
    }
}
