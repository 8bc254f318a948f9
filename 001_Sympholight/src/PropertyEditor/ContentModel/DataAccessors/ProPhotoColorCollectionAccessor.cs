using System;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using ProPhotoColorCollectionDesignTimeProperty = Torverex.Content.Model.CollectionDesignTimePropertyBase<Torverex.Scripting.Compatibility.ProPhotoColor>;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
	/// <summary>
	/// The row of a colour collection property. It is read-only; its colours are edited in the
	/// child rows the data factory makes for its value.
	/// </summary>
	public sealed class ProPhotoColorCollectionAccessor : PropertyDataAccessorBase
	{
		private readonly ProPhotoColorCollectionDesignTimeProperty property;

		public ProPhotoColorCollectionAccessor(ProPhotoColorCollectionDesignTimeProperty property)
		{
			this.property = property;
		}

		public override object Target => this.property;

		public override string DisplayName => this.property.Description.DisplayName;

		public override string Category => this.property.Description.Category;

		public override string Description => this.property.Description.Description;

		public override bool IsReadOnly => true;

		public override Type ValueType => typeof(InspectableProPhotoColorCollectionProperty);

		protected override object ValueInternal
		{
			get => new InspectableProPhotoColorCollectionProperty(this.property);
			set => throw new InvalidOperationException();
		}
	}
}
