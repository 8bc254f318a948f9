using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Torverex.Content.Model
{
    /// <summary>
    /// A method that runtime objects of a content class offer to scripts, workflows and clients.
    /// </summary>
    public sealed class ContentObjectMethodDescriptor
    {
        private readonly ReadOnlyCollection<ContentObjectMethodArgument> _arguments;

        public ContentObjectMethodDescriptor(string name, string description, ContentObjectPropertyType returnType, params ContentObjectMethodArgument[] arguments)
        {
            Name = name;
            Description = description;
            ReturnType = returnType;
            _arguments = new List<ContentObjectMethodArgument>(arguments ?? new ContentObjectMethodArgument[0]).AsReadOnly();
        }

        public string Name { get; }

        public string Description { get; }

        /// <summary>
        /// The type of the result; null for a method without result.
        /// </summary>
        public ContentObjectPropertyType ReturnType { get; }

        public IList<ContentObjectMethodArgument> Arguments
        {
            get { return _arguments; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
