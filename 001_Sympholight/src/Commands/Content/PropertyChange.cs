/*
 * Describes one property assignment on a content object that can be applied and reverted. The
 * property is found through a descriptor when one is given, otherwise through a string identifier.
 * For object-reference properties the new and old values are remembered by ID and looked up in the
 * content at apply and revert time, rather than by the instance held here. Both methods return
 * false after assigning a plain value, and true after an object-reference assignment or when no
 * property is found.
 */
using Torverex.Content.Model;
using System;
namespace Sympholight.Commands.Content
{
	public abstract class PropertyChange
	{
		public abstract bool Execute(DesignTimeContent content, DesignTimeContentObject contentObject);
		public abstract bool Unexecute(DesignTimeContent content, DesignTimeContentObject contentObject);
	}
	public class PropertyChange<TDesignTimeValueType, TRuntimeValueType> : PropertyChange
	{
		/// <summary>
		/// Null when the identifier constructor is used; the identifier is then the lookup key.
		/// </summary>
		private readonly ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor;
		private readonly string propertyIdentifier;
		private readonly TDesignTimeValueType value;
		/// <summary>
		/// Stays Guid.Empty unless the value is a DesignTimeContentObject, and Execute then assigns
		/// the value directly.
		/// </summary>
		private readonly Guid designTimeValueObjectID;
		private TDesignTimeValueType oldValue;
		private Guid oldValueObjectID;
		public PropertyChange(ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor, TDesignTimeValueType value)
		{
			this.descriptor = descriptor;
			this.value = value;
			var designTimeValueObject = value as DesignTimeContentObject;
			if (designTimeValueObject != null)
			{
				designTimeValueObjectID = designTimeValueObject.ID;
			}
		}
		public PropertyChange(string propertyIdentifier, TDesignTimeValueType value)
		{
			this.propertyIdentifier = propertyIdentifier;
			this.value = value;
			var designTimeValueObject = value as DesignTimeContentObject;
			if (designTimeValueObject != null)
			{
				designTimeValueObjectID = designTimeValueObject.ID;
			}
		}
		public override bool Execute(DesignTimeContent content, DesignTimeContentObject contentObject)
		{
			bool contentChanged = true;
			// The as cast gives null if the property is not of this value type; nothing changes,
			// and the method returns true.
			DesignTimeProperty<TDesignTimeValueType> designTimeProperty = (descriptor != null ? contentObject.GetProperty(descriptor) : contentObject.FindPropertyByIdentifier(propertyIdentifier)) as DesignTimeProperty<TDesignTimeValueType>;
			if (designTimeProperty != null)
			{
				// The previous value is saved for Unexecute; for object references its ID is also
				// kept so it can be looked up again.
				oldValue = designTimeProperty.Value;
				if (designTimeProperty.Description.Type is ObjectRefPropertyType && designTimeProperty.Value != null)
				{
					if (designTimeProperty.Value is DesignTimeContentObject designTimeContentObject)
					{
						oldValueObjectID = designTimeContentObject.ID;
					}
				}
				// The new object is looked up by ID in the given content and assigned through the
				// non-generic property.
				if (designTimeProperty.Description.Type is ObjectRefPropertyType && designTimeValueObjectID != Guid.Empty)
				{
					DesignTimeContentObject designTimeValueObject = content.Find(designTimeValueObjectID);
					((DesignTimeProperty)designTimeProperty).Value = designTimeValueObject;
					contentChanged = true;
				}
				else
				{
					designTimeProperty.Value = value;
					contentChanged = false;
				}
			}
			return contentChanged;
		}
		public override bool Unexecute(DesignTimeContent content, DesignTimeContentObject contentObject)
		{
			bool contentChanged = true;
			// Looked up again on each call; nothing is cached from Execute.
			DesignTimeProperty designTimeProperty = (descriptor != null ? contentObject.GetProperty(descriptor) : contentObject.FindPropertyByIdentifier(propertyIdentifier));
			if (designTimeProperty != null)
			{
				// The ID is empty when the old reference was null or Execute never set it, so the
				// saved oldValue is assigned instead.
				if (designTimeProperty.Description.Type is ObjectRefPropertyType && oldValueObjectID != Guid.Empty)
				{
					DesignTimeContentObject designTimeObjectValue = content.Find(oldValueObjectID);
					((DesignTimeProperty<DesignTimeContentObject>)designTimeProperty).Value = designTimeObjectValue;
					contentChanged = true;
				}
				else
				{
					((DesignTimeProperty<TDesignTimeValueType>)designTimeProperty).Value = oldValue;
					contentChanged = false;
				}
			}
			return contentChanged;
		}
	}
}
