using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;

namespace Sympholight
{
    /// <summary>
    /// Writes edits made on copies of content objects back to the objects they were copied from.
    /// </summary>
    internal static class DesignTimeContentHelper
    {
        /// <summary>
        /// The object <paramref name="copy"/> stands for (its value in <paramref name="copyToOriginal"/>)
        /// takes the copy's property values; objects the copy refers to, alone or in lists, are
        /// replaced by the objects they stand for, when the map has them.
        /// </summary>
        public static void UpdateObjectProperties(ref Dictionary<DesignTimeContentObject, DesignTimeContentObject> copyToOriginal, DesignTimeContentObject copy)
        {
            if (!copyToOriginal.TryGetValue(copy, out var original) || original == null)
            {
                return;
            }

            var map = copyToOriginal;
            for (var i = 0; i < copy.Properties.Count; i++)
            {
                var value = copy.Properties[i].Value;
                if (value is DesignTimeContentObject reference)
                {
                    value = map.TryGetValue(reference, out var mapped) ? mapped : reference;
                }
                else if (value is CollectionPropertyValue<DesignTimeContentObject> references)
                {
                    value = new CollectionPropertyValue<DesignTimeContentObject>(references.Select(r => r != null && map.TryGetValue(r, out var mapped) ? mapped : r).ToList());
                }

                if (!Equals(original.Properties[i].Value, value))
                {
                    original.Properties[i].Value = value;
                }
            }
        }
    }
}
