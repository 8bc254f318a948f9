/*
 * Exposes one element of a ProPhotoColor collection property as its own Value, so a single color
 * can be inspected and edited. A write copies the element list with that index replaced and
 * assigns a new collection value to the property, leaving the old list untouched.
 */
using System;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using ProPhotoColorCollectionDesignTimeProperty = Torverex.Content.Model.CollectionDesignTimePropertyBase<Torverex.Scripting.Compatibility.ProPhotoColor>;

namespace Sympholight.PropertyEditor.ContentModel
{
	public sealed class ProPhotoColorCollectionElementInspectionAdapter
	{
		private readonly ProPhotoColorCollectionDesignTimeProperty property;
		private readonly int index;

		public ProPhotoColorCollectionElementInspectionAdapter(ProPhotoColorCollectionDesignTimeProperty property, int index)
		{
			this.property = property;
			this.index = index;
		}

		public ProPhotoColor Value
		{
			get
			{
				return this.Property.Value.Elements[this.Index];
			}
			set
			{
				// An equal value causes no assignment, so no change reaches the property.
				if (this.Value != value)
				{
					var originalElements = this.Property.Value.Elements;
					var newElements = new ProPhotoColor[originalElements.Count];
					for (int i = 0; i < originalElements.Count; ++i)
					{
						newElements[i] = i == this.Index ? value : originalElements[i];
					}

					this.Property.Value = new CollectionPropertyValue<ProPhotoColor>(newElements);
				}
			}
		}

		public ProPhotoColorCollectionDesignTimeProperty Property
		{
			get
			{
				return this.property;
			}
		}

		public int Index
		{
			get
			{
				return this.index;
			}
		}
	}
}
