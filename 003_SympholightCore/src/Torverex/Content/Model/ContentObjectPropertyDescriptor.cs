using System;
using System.Collections.Generic;
using Torverex.Content.Model.Attributes;

namespace Torverex.Content.Model
{
    /// <summary>
    /// Describes one property of a content class: its identifier, names, access, type, initial
    /// value and attributes.
    /// </summary>
    public abstract class ContentObjectPropertyDescriptor
    {
        private ContentObjectPropertyAttribute[] _attributes = new ContentObjectPropertyAttribute[0];

        protected ContentObjectPropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access,
            ContentObjectPropertyType type, string description, string category)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            Identifier = identifier;
            DisplayName = displayName;
            Access = access;
            Type = type;
            Description = description;
            Category = category;
        }

        public string Identifier { get; }

        public string DisplayName { get; }

        public string Description { get; }

        public string Category { get; }

        public ContentObjectPropertyAccess Access { get; }

        public ContentObjectPropertyType Type { get; }

        public bool IsDesignTimeProperty
        {
            get { return (Access & ContentObjectPropertyAccess.DesignTimeRead) != 0; }
        }

        public bool IsRuntimeProperty
        {
            get { return (Access & ContentObjectPropertyAccess.RuntimeRead) != 0; }
        }

        public abstract object GetInitialValue();

        /// <summary>
        /// Adds attributes, replacing one of the same kind, and returns this descriptor so that
        /// class definitions can list it.
        /// </summary>
        public ContentObjectPropertyDescriptor AddAttributes(params ContentObjectPropertyAttribute[] attributes)
        {
            foreach (var attribute in attributes)
            {
                if (attribute.ID >= _attributes.Length)
                {
                    Array.Resize(ref _attributes, attribute.ID + 1);
                }
                _attributes[attribute.ID] = attribute;
            }
            return this;
        }

        public bool HasAttribute(int id)
        {
            return GetAttribute(id) != null;
        }

        public ContentObjectPropertyAttribute GetAttribute(int id)
        {
            return id >= 0 && id < _attributes.Length ? _attributes[id] : null;
        }

        public ContentObjectPropertyAttribute[] GetAttributes()
        {
            var list = new List<ContentObjectPropertyAttribute>();
            foreach (var attribute in _attributes)
            {
                if (attribute != null)
                {
                    list.Add(attribute);
                }
            }
            return list.ToArray();
        }

        internal DesignTimeProperty CreateDesignTimeInstance(DesignTimeContentObject owner)
        {
            return Type.CreateDesignTimeInstance(owner, this);
        }

        internal RuntimeProperty CreateRuntimeInstance(RuntimeContentObject owner)
        {
            return Type.CreateRuntimeInstance(owner, this);
        }

        public override string ToString()
        {
            return Identifier;
        }
    }
}
