using System.Collections.Generic;

namespace Torverex.Content.Model
{
    /// <summary>
    /// One stored property of a content object in a show file: a single value, or lists of keys
    /// and values for collections.
    /// </summary>
    public interface IPersistentContentObjectProperty
    {
        string Name { get; set; }

        string Value { get; set; }

        List<string> Keys { get; set; }

        List<string> Values { get; set; }
    }
}
