/*
 * A component-model PropertyDescriptor that takes its name, display name and property type from an
 * RDM descriptor and passes everything else to the reflected descriptor it wraps. Name and
 * DisplayName both return the RDM identifier. PropertyType returns the RDM ValueType, which can
 * differ from the wrapped member's own type. Equality and hash code follow the wrapped descriptor,
 * so two wrappers around the same reflected member compare equal even when their RDM descriptors
 * differ.
 */
using Sympholight.PropertyEditor.RdmModel.Properties;
using System;
using System.ComponentModel;

namespace Sympholight.PropertyEditor.RdmModel.DataAccessors
{
    public sealed class RdmEventPropertyDescriptor : PropertyDescriptor
    {
        private readonly PropertyDescriptor _baseInformation;
        private readonly RdmPropertyDescriptorBase _descriptor;

        /// <summary>
        /// The base constructor copies the name and attributes of the reflected descriptor; Name
        /// and DisplayName below then replace that name with the identifier.
        /// </summary>
        public RdmEventPropertyDescriptor(PropertyDescriptor baseDescriptor, RdmPropertyDescriptorBase descriptor) : base(baseDescriptor)
        {
            this._baseInformation = baseDescriptor;
            this._descriptor = descriptor;
        }

        public override string DisplayName
        {
            get
            {
                // Uses the identifier, not the RDM descriptor's DisplayName, so a display name
                // given to the RDM descriptor does not appear through this descriptor.
                return this._descriptor.Identifier;
            }
        }

        public override string Name
        {
            get { return this._descriptor.Identifier; }
        }

        public override Type ComponentType
        {
            get { return this._baseInformation.ComponentType; }
        }

        public override bool IsLocalizable
        {
            get { return this._baseInformation.IsLocalizable; }
        }

        public override bool IsReadOnly
        {
            get { return this._baseInformation.IsReadOnly; }
        }

        /// <summary>
        /// This is the type reported to the grid, while GetValue and SetValue still act on the
        /// wrapped member.
        /// </summary>
        public override Type PropertyType
        {
            get { return this._descriptor.ValueType; }
        }

        /// <summary>
        /// This member is not an override, so only callers typed as this class reach it. Callers
        /// holding a PropertyDescriptor read the base implementation instead.
        /// </summary>
        public DesignerSerializationVisibility SerializationVisibility
        {
            get { return this._baseInformation.SerializationVisibility; }
        }

        public override bool SupportsChangeEvents
        {
            get { return this._baseInformation.SupportsChangeEvents; }
        }

        /// <summary>
        /// Change notifications subscribe on the wrapped member of the component.
        /// </summary>
        public override void AddValueChanged(object component, EventHandler handler)
        {
            this._baseInformation.AddValueChanged(component, handler);
        }

        public override bool CanResetValue(object component)
        {
            return this._baseInformation.CanResetValue(component);
        }

        public override bool Equals(object obj)
        {
            // Compares obj with the wrapped descriptor, so a wrapper also equals the raw reflected
            // descriptor it wraps. GetHashCode uses the same wrapped descriptor, so equal objects
            // keep equal hashes.
            return ReferenceEquals(this, obj) || this._baseInformation.Equals(obj);
        }

        /// <summary>
        /// These three overloads hide the base members rather than override them. Each forwards to
        /// the wrapped descriptor.
        /// </summary>
        public PropertyDescriptorCollection GetChildProperties()
        {
            return this._baseInformation.GetChildProperties();
        }

        public PropertyDescriptorCollection GetChildProperties(Attribute[] filter)
        {
            return this._baseInformation.GetChildProperties(filter);
        }

        public PropertyDescriptorCollection GetChildProperties(object instance)
        {
            return this._baseInformation.GetChildProperties(instance);
        }

        public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
        {
            return this._baseInformation.GetChildProperties(instance, filter);
        }

        public override object GetEditor(Type editorBaseType)
        {
            return this._baseInformation.GetEditor(editorBaseType);
        }

        public override int GetHashCode()
        {
            return this._baseInformation.GetHashCode();
        }

        /// <summary>
        /// With RdmDummyEventDataAccessor, the component passed here is the RDM node, and the value
        /// is read through the reflected member.
        /// </summary>
        public override object GetValue(object component)
        {
            return this._baseInformation.GetValue(component);
        }

        public override void RemoveValueChanged(object component, EventHandler handler)
        {
            this._baseInformation.RemoveValueChanged(component, handler);
        }

        public override void ResetValue(object component)
        {
            this._baseInformation.ResetValue(component);
        }

        public override void SetValue(object component, object value)
        {
            this._baseInformation.SetValue(component, value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return this._baseInformation.ShouldSerializeValue(component);
        }
    }
}
