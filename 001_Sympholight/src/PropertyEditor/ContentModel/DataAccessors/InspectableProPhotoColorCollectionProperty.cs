using ProPhotoColorCollectionDesignTimeProperty = Torverex.Content.Model.CollectionDesignTimePropertyBase<Torverex.Scripting.Compatibility.ProPhotoColor>;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
	/// <summary>
	/// The value of a colour collection's row: the content object data factory gives it one row per
	/// colour of the collection.
	/// </summary>
	public sealed class InspectableProPhotoColorCollectionProperty
	{
		public InspectableProPhotoColorCollectionProperty(ProPhotoColorCollectionDesignTimeProperty property)
		{
			this.Property = property;
		}

		public ProPhotoColorCollectionDesignTimeProperty Property { get; }
	}
}
