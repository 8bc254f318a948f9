/*
 * Removes one referenced object from an object-reference collection property of another object,
 * with undo. Both objects are looked up by id in the design-time content on each call, and every
 * step quietly does nothing if a lookup or the property check fails. Before removing, execution
 * records the element's position and adds a reference to it; undo puts it back at that position,
 * or at the end if the collection has become shorter, and then releases that extra reference.
 */
using System;
using System.Linq;
using Torverex.Content.Model;
namespace Sympholight.Commands.Content
{
	public class ObjectRefCollectionDesignTimePropertyRemoveValueCommand : AbstractCommand
	{
		private readonly DesignTimeContent content;
		private readonly Guid objectId;
		private readonly ObjectRefCollectionPropertyDescriptor descriptor;
		private readonly Guid valueId;
		/// <summary>
		/// -1 means nothing was removed, and undo then does nothing.
		/// </summary>
		private int index = -1;
		public ObjectRefCollectionDesignTimePropertyRemoveValueCommand(DesignTimeContent content, Guid objectId, ObjectRefCollectionPropertyDescriptor descriptor, Guid valueId, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			this.content = content;
			this.objectId = objectId;
			this.descriptor = descriptor;
			this.valueId = valueId;
		}
		protected override void ExecuteCore()
		{
			DesignTimeContentObject contentObject = content.Find(objectId);
			DesignTimeContentObject value = content.Find(valueId);
			if (contentObject == null || value == null)
			{
				return;
			}
			var property = (ObjectRefCollectionDesignTimeProperty)contentObject.GetProperty(descriptor);
			// Returns unless the property exists and its type is an object-reference collection.
			if (!(property?.Description.Type is ObjectRefCollectionPropertyType type))
			{
				return;
			}
			CollectionPropertyValue<DesignTimeContentObject> collection = property.Value;
			if (collection == null)
			{
				return;
			}
			// IndexOf gives -1 when the value is not in the collection, and then nothing is
			// removed.
			index = collection.IndexOf(value);
			if (index >= 0)
			{
				// The extra reference taken here is balanced by the Release at the end of undo.
				property.Value.Elements[index].AddReference();
				property.RemoveCollectionValueAt(index);
			}
		}
		protected override void UnExecuteCore()
		{
			DesignTimeContentObject contentObject = content.Find(objectId);
			DesignTimeContentObject value = content.Find(valueId);
			if (contentObject == null || value == null)
			{
				return;
			}
			var property = (ObjectRefCollectionDesignTimeProperty)contentObject.GetProperty(descriptor);
			if (!(property?.Description.Type is ObjectRefCollectionPropertyType type))
			{
				return;
			}
			CollectionPropertyValue<DesignTimeContentObject> collection = property.Value;
			if (collection == null)
			{
				return;
			}
			if (index < 0)
			{
				return;
			}
			// For example, if index 3 was recorded but the collection now holds 2 elements, the
			// value is appended instead.
			if (index >= 0 && index < collection.Count())
			{
				property.InsertCollectionValue(index, value);
			}
			else
			{
				property.AddCollectionValue(value);
			}
			value.Release();
		}
		/// <summary>
		/// Undo uses the same test: both objects must still exist in the content.
		/// </summary>
		protected override bool CoreCanExecute()
		{
			DesignTimeContentObject contentObject = content.Find(objectId);
			var value = content.Find(valueId);
			if (contentObject == null)
			{
				return false;
			}
			return value != null;
		}
		protected override bool CoreCanUnExecute() => CoreCanExecute();
	}
}
