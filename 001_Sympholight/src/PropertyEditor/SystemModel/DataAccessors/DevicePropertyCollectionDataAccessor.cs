/*
 * Describes a collection-valued device property for the property grid. It supplies fixed display
 * name, category and description text and reports the value type as ICollection, while value reads
 * and writes go through the base accessor.
 */
using System;
using System.Collections;
using System.ComponentModel;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;

namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    public class DevicePropertyCollectionDataAccessor : CollectionPropertyDescriptorDataAccessor
    {
        public DevicePropertyCollectionDataAccessor(object target, PropertyDescriptor desc, String displayName, String category, String description) : base(target, desc)
        {
            _displayName = displayName;
            _category = category;
            // Rows start hidden, and a caller must set IsVisible to true to show them.
            IsVisible = false;
            _description = description;
        }

        public bool IsVisible { get; set; }

        /// <summary>
        /// This is always false, so the row starts collapsed.
        /// </summary>
        public bool IsExpanded { get { return false; } }

        public override string DisplayName { get { return _displayName; } }

        public override string Category { get { return _category; } }

        public override object Value { get { return base.Value; } set { base.Value = value; } }

        public override string Description { get { return _description; } }

        protected override Type ValueTypeInternal { get { return typeof(ICollection); } }

        #region Private Member Declaration

        private readonly string _displayName;

        private readonly string _category;

        private readonly string _description;

        #endregion
    }
}
