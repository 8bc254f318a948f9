using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Torverex.Content.Model
{
    /// <summary>
    /// Describes a class of content objects: its properties and methods and the classes it
    /// derives from. A class without parents derives from <see cref="BaseContentClass.Class"/>,
    /// so every content object has an identifier and a display name.
    /// </summary>
    public class ContentClass
    {
        /// <summary>
        /// The identifier of the color property of the objects a color picker is mapped to (its
        /// action key ends with it).
        /// </summary>
        public const string PropertyActionColorIdentifier = "actionColor";

        private readonly ReadOnlyCollection<ContentClass> _parents;
        private readonly ReadOnlyCollection<ContentObjectPropertyDescriptor> _properties;
        private readonly ReadOnlyCollection<ContentObjectMethodDescriptor> _methods;
        private ReadOnlyCollection<ContentObjectPropertyDescriptor> _inheritedProperties;
        private ReadOnlyCollection<ContentObjectMethodDescriptor> _inheritedMethods;

        public ContentClass(string identifier, string displayName, string description,
            ContentObjectPropertyDescriptor[] properties, ContentObjectMethodDescriptor[] methods)
            : this(identifier, displayName, description, new ContentClass[0], properties, methods)
        {
        }

        public ContentClass(string identifier, string displayName, string description, ContentClass parent,
            ContentObjectPropertyDescriptor[] properties, ContentObjectMethodDescriptor[] methods = null)
            : this(identifier, displayName, description, new[] { parent }, properties, methods)
        {
        }

        public ContentClass(string identifier, string displayName, string description, ContentClass parent1, ContentClass parent2,
            ContentObjectPropertyDescriptor[] properties, ContentObjectMethodDescriptor[] methods)
            : this(identifier, displayName, description, new[] { parent1, parent2 }, properties, methods)
        {
        }

        public ContentClass(string identifier, string displayName, string description, ContentClass[] parents,
            ContentObjectPropertyDescriptor[] properties, ContentObjectMethodDescriptor[] methods)
        {
            Identifier = identifier;
            DisplayName = displayName;
            Description = description;

            var parentList = (parents ?? new ContentClass[0]).Where(p => p != null).ToList();
            // BaseContentClass.Class is null while the base class itself is being built.
            if (parentList.Count == 0 && BaseContentClass.Class != null)
            {
                parentList.Add(BaseContentClass.Class);
            }

            _parents = parentList.AsReadOnly();
            _properties = (properties ?? new ContentObjectPropertyDescriptor[0]).Where(p => p != null).ToList().AsReadOnly();
            _methods = (methods ?? new ContentObjectMethodDescriptor[0]).Where(m => m != null).ToList().AsReadOnly();
        }

        public string Identifier { get; }

        public string DisplayName { get; }

        public string Description { get; }

        public IList<ContentClass> Parents
        {
            get { return _parents; }
        }

        /// <summary>
        /// The properties this class declares itself.
        /// </summary>
        public IList<ContentObjectPropertyDescriptor> Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// The methods this class declares itself.
        /// </summary>
        public IList<ContentObjectMethodDescriptor> Methods
        {
            get { return _methods; }
        }

        /// <summary>
        /// All properties of the class, those of the parents first; a property reached through
        /// two parents is listed once.
        /// </summary>
        public IList<ContentObjectPropertyDescriptor> InheritedProperties
        {
            get
            {
                if (_inheritedProperties == null)
                {
                    var list = new List<ContentObjectPropertyDescriptor>();
                    foreach (var parent in _parents)
                    {
                        foreach (var property in parent.InheritedProperties)
                        {
                            if (!list.Contains(property))
                            {
                                list.Add(property);
                            }
                        }
                    }
                    foreach (var property in _properties)
                    {
                        if (!list.Contains(property))
                        {
                            list.Add(property);
                        }
                    }
                    _inheritedProperties = list.AsReadOnly();
                }
                return _inheritedProperties;
            }
        }

        /// <summary>
        /// All methods of the class, those of the parents first.
        /// </summary>
        public IList<ContentObjectMethodDescriptor> InheritedMethods
        {
            get
            {
                if (_inheritedMethods == null)
                {
                    var list = new List<ContentObjectMethodDescriptor>();
                    foreach (var parent in _parents)
                    {
                        foreach (var method in parent.InheritedMethods)
                        {
                            if (!list.Contains(method))
                            {
                                list.Add(method);
                            }
                        }
                    }
                    foreach (var method in _methods)
                    {
                        if (!list.Contains(method))
                        {
                            list.Add(method);
                        }
                    }
                    _inheritedMethods = list.AsReadOnly();
                }
                return _inheritedMethods;
            }
        }

        public bool HasParents()
        {
            return _parents.Count > 0;
        }

        /// <summary>
        /// True if this is <paramref name="contentClass"/> or derives from it.
        /// </summary>
        public bool IsKindOf(ContentClass contentClass)
        {
            if (contentClass == null)
            {
                return false;
            }
            if (ReferenceEquals(this, contentClass))
            {
                return true;
            }
            foreach (var parent in _parents)
            {
                if (parent.IsKindOf(contentClass))
                {
                    return true;
                }
            }
            return false;
        }

        public ContentObjectPropertyDescriptor FindPropertyByIdentifier(string identifier)
        {
            return InheritedProperties.FirstOrDefault(p => p.Identifier == identifier);
        }

        public ContentObjectMethodDescriptor GetMethodDescriptionByName(string name)
        {
            return InheritedMethods.FirstOrDefault(m => m.Name == name);
        }

        public override string ToString()
        {
            return Identifier;
        }
    }
}
