/*
 * Merged property accessor over several per-object accessors that adds IsExpanded and IsVisible,
 * both fixed at true.
 */
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;

namespace Sympholight.PropertyEditor
{
    public class CustomMergedPropertyDataAccessor : MergedPropertyDataAccessor
    {
        public CustomMergedPropertyDataAccessor(IList<IPropertyDataAccessor> propertyDataAccessors) : base(
            propertyDataAccessors)
        {
        }

        public bool IsExpanded => true;

        public bool IsVisible => true;
    }
}
