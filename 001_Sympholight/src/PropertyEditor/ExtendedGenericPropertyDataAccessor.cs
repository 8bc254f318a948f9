/*
 * Rounding property accessor whose category, display name and description are whatever its
 * constructor was given.
 */
using System;
using System.ComponentModel;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;

namespace Sympholight.PropertyEditor
{
    public class ExtendedGenericPropertyDataAccessor : RoundingPropertyDataAccessor
    {
        private readonly string _category;
        private readonly string _description;
        private readonly string _displayName;

        /// <summary>
        /// Leaves all three texts null, so Category, DisplayName and Description return null.
        /// </summary>
        public ExtendedGenericPropertyDataAccessor(object target, string propertyName) : base(target, propertyName)
        {
        }

        public ExtendedGenericPropertyDataAccessor(object target, string propertyName, Attribute[] attributes) : base(
            target, propertyName, attributes)
        {
        }

        public ExtendedGenericPropertyDataAccessor(object target, PropertyDescriptor propertyDescriptor, string category,
            string displayName, string description = null) : base(target, propertyDescriptor)
        {
            _description = description;
            _category = category;
            _displayName = displayName;
        }

        /// <summary>
        /// Child-accessor form: only the description is stored, while category and display name
        /// stay null.
        /// </summary>
        public ExtendedGenericPropertyDataAccessor(IPropertyDataAccessor parent, object target,
            PropertyDescriptor propertyDescriptor, string description = null) : base(
            parent, target, propertyDescriptor)
        {
            _description = description;
        }

        public override string Category => _category;

        public override string DisplayName => _displayName;

        public override string Description => _description;
    }
}
