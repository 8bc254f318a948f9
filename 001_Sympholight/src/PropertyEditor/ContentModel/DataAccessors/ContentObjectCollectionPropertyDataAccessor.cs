/*
 * Wraps a collection property descriptor for the property grid and reports the category and
 * display name given to the constructor; the visibility and expansion flags start false and are
 * only stored here.
 */
using System.ComponentModel;

using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
	public class ContentObjectCollectionPropertyDataAccessor : CollectionPropertyDescriptorDataAccessor
	{
		private bool isVisible;
		private bool isExpanded;
		private readonly string category;
		private readonly string displayName;

		public ContentObjectCollectionPropertyDataAccessor(object target, PropertyDescriptor propertyDescriptor, string category, string displayName) :
			base(target, propertyDescriptor)
		{
			this.category = category;
			this.displayName = displayName;
			// Both flags stay false until a caller sets them.
			this.IsVisible = false;
			this.IsExpanded = false;
		}

		public bool IsVisible
		{
			get
			{
				return this.isVisible;
			}
			set
			{
				this.isVisible = value;
			}
		}

		public bool IsExpanded
		{
			get
			{
				return this.isExpanded;
			}
			set
			{
				this.isExpanded = value;
			}
		}

		/// <summary>
		/// May be null when the caller passed none.
		/// </summary>
		public override string Category
		{
			get
			{
				return this.category;
			}
		}

		public override string DisplayName
		{
			get
			{
				return this.displayName;
			}
		}
	}
}
