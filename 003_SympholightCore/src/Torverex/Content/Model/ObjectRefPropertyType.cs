using System;
using System.Globalization;

namespace Torverex.Content.Model
{
    /// <summary>
    /// The type of a property that refers to another content object of a given class. The
    /// design-time value is the object, the runtime value its runtime instance; the file holds
    /// the object's ID.
    /// </summary>
    public class ObjectRefPropertyType : ContentObjectPropertyType<DesignTimeContentObject, RuntimeContentObject>
    {
        public ObjectRefPropertyType(ContentClass contentClass)
            : base(contentClass == null ? "ObjectRef" : contentClass.Identifier)
        {
            ContentClass = contentClass;
        }

        public ContentClass ContentClass { get; }

        public override RuntimeContentObject ToRuntimeValue(DesignTimeContentObject value, RuntimeContent content)
        {
            return value == null || content == null ? null : content.EnforceInstance(value);
        }

        public override bool SaveValue(DesignTimeContentObject value, IPersistentContentObjectProperty target)
        {
            target.Value = value == null ? null : value.ID.ToString("D", CultureInfo.InvariantCulture);
            return true;
        }

        public override bool LoadValue(IPersistentContentObjectProperty source, out DesignTimeContentObject value, out bool pending)
        {
            value = null;
            Guid id;
            if (string.IsNullOrEmpty(source.Value))
            {
                pending = false;
                return true;
            }
            pending = true;
            return Guid.TryParse(source.Value, out id);
        }

        public override bool ResolveValue(IPersistentContentObjectProperty source, DesignTimeContent content, out DesignTimeContentObject value)
        {
            value = null;
            Guid id;
            if (string.IsNullOrEmpty(source.Value))
            {
                return true;
            }
            if (!Guid.TryParse(source.Value, out id))
            {
                return false;
            }
            value = content.Find(id);
            return value != null;
        }

        internal override void OnValueReplaced(DesignTimeContentObject oldValue, DesignTimeContentObject newValue)
        {
            if (newValue != null)
            {
                newValue.AddReference();
            }
            if (oldValue != null)
            {
                oldValue.Release();
            }
        }

        internal override DesignTimeProperty CreateDesignTimeInstance(DesignTimeContentObject owner, ContentObjectPropertyDescriptor description)
        {
            return new ObjectRefDesignTimeProperty(owner, description);
        }
    }
}
