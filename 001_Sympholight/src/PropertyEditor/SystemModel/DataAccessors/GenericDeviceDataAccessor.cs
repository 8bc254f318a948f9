/*
 * Provides a rounding device property row whose read-only state is fixed by a constructor flag
 * instead of coming from the descriptor.
 */
using System.ComponentModel;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;

namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    public class GenericDeviceDataAccessor : RoundingPropertyDataAccessor
    {
        private readonly bool _isReadonly;

        public GenericDeviceDataAccessor(object target, PropertyDescriptor propertyDescriptor, bool isReadonly) : base(target, propertyDescriptor)
        {
            _isReadonly = isReadonly;
        }

        public override bool IsReadOnly { get { return _isReadonly; } }
    }
}
