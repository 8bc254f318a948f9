/*
 * Treats two property accessors as equal when both are null, or when their value name and value
 * type match with == and their categories are equal under current-culture comparison. The hash is
 * built from name and type only, so accessors that compare equal always get the same hash even
 * though category is left out.
 */
using System;
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;

namespace Sympholight.Sidebar.PatchObjects.Groups
{
    internal sealed class Comparer : IEqualityComparer<IPropertyDataAccessor>
    {
        public bool Equals(IPropertyDataAccessor x, IPropertyDataAccessor y)
        {
            if (x == null && y == null)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            if (x.ValueName == y.ValueName && x.ValueType == y.ValueType)
            {
                return string.Equals(x.Category, y.Category, StringComparison.CurrentCulture);
            }

            return false;
        }

        public int GetHashCode(IPropertyDataAccessor dataAccessor)
        {
            if (dataAccessor == null)
            {
                // Unlike Equals, which accepts nulls, hashing requires an accessor.
                throw new ArgumentNullException("IPropertyDataAccessor");
            }
            var name = dataAccessor.ValueName;
            var type = dataAccessor.ValueType;

            if (name == null && null == type)
            {
                return 0;
            }
            if (name == null)
            {
                return type.GetHashCode();
            }
            if (null == type)
            {
                return name.GetHashCode();
            }

            // Shift and addition bind tighter than XOR, so this computes ((h << 16) + h) ^
            // typeHash.
            return (name.GetHashCode() << 16) + name.GetHashCode() ^ type.GetHashCode();
        }
    }
}
