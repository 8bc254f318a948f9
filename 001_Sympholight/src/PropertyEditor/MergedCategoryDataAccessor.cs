/*
 * Category accessor that takes the name and accessors of an existing category and replaces its
 * description with text supplied by the caller.
 */
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;

// ReSharper disable once CheckNamespace
namespace Sympholight.PropertyEditor
{
    internal sealed class MergedCategoryDataAccessor : CategoryDataAccessor
    {
        private readonly string _descriptionText;

        public MergedCategoryDataAccessor(CategoryDataAccessor target, string descriptionText) : base(
            target.DisplayName)
        {
            _descriptionText = descriptionText;
            // Adds the target's accessors to this category's own collection; the target is only
            // read.
            Accessors.AddRange(target.Accessors);
        }

        public override string Description => _descriptionText;
    }
}
