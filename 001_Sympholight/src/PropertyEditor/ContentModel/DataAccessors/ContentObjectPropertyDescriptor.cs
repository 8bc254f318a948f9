/*
 * Stands in for the reflected Value descriptor of a design-time property so that property grid
 * edits become undoable commands. Most members forward to the wrapped descriptor, while name,
 * display name, type and converter come from the property's description. When the component is a
 * DesignTimeProperty, SetValue and ResetValue record change commands on the command manager
 * instead of writing directly. Any other component falls back to the wrapped descriptor. SetValue
 * also discards a content object that the new value replaces, together with the keyframings that
 * target it, inside the same transaction.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using log4net;
using Sympholight.Commands;
using Sympholight.Commands.Content;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
	public class ContentObjectPropertyDescriptor : PropertyDescriptor
	{
		private readonly PropertyDescriptor baseDescriptor;
		private readonly DesignTimeProperty property;
		private readonly ICommandManager undoRedoManager;
		private readonly Torverex.Content.Model.RuntimeContent runtimeContent;
		private readonly Sympholight.Commands.CommandManager.FocusDelegate focus;

		public ContentObjectPropertyDescriptor(PropertyDescriptor baseDescriptor, DesignTimeProperty property, RuntimeContent runtimeContent, ICommandManager undoRedoManager, Sympholight.Commands.CommandManager.FocusDelegate focus)
			: base(baseDescriptor)
		{
			this.baseDescriptor = baseDescriptor;
			this.property = property;
			this.runtimeContent = runtimeContent;
			this.undoRedoManager = undoRedoManager;
			this.focus = focus;
		}

		public override void AddValueChanged(object component, EventHandler handler)
		{
			baseDescriptor.AddValueChanged(component, handler);
		}

		public override bool CanResetValue(object component)
		{
			return baseDescriptor.CanResetValue(component);
		}

		/// <summary>
		/// Equal to itself or to anything the wrapped descriptor equals; the hash comes from the
		/// wrapped descriptor so such pairs hash alike.
		/// </summary>
		public override bool Equals(object obj)
		{
			return ReferenceEquals(this, obj) || baseDescriptor.Equals(obj);
		}

		/// <summary>
		/// These three overloads and SerializationVisibility hide rather than override the base
		/// members, so they run only when called through this type; calls through a
		/// PropertyDescriptor reference use the base versions.
		/// </summary>
		public PropertyDescriptorCollection GetChildProperties()
		{
			return baseDescriptor.GetChildProperties();
		}

		public PropertyDescriptorCollection GetChildProperties(Attribute[] filter)
		{
			return baseDescriptor.GetChildProperties(filter);
		}

		public PropertyDescriptorCollection GetChildProperties(object instance)
		{
			return baseDescriptor.GetChildProperties(instance);
		}

		public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
		{
			return baseDescriptor.GetChildProperties(instance, filter);
		}

		public override object GetEditor(Type editorBaseType)
		{
			return baseDescriptor.GetEditor(editorBaseType);
		}

		public override int GetHashCode()
		{
			return baseDescriptor.GetHashCode();
		}

		public override object GetValue(object component)
		{
			return baseDescriptor.GetValue(component);
		}

		public override void RemoveValueChanged(object component, EventHandler handler)
		{
			baseDescriptor.RemoveValueChanged(component, handler);
		}

		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "component", Justification = "WONTFIX: Keep the signatures of overrides. Just ignore parameters if they are not used. Rationale: Code will fail when in production since these PropertyDescriptors will also return the default property values anyway.")]
		public override void ResetValue(object component)
		{
			var prop = component as DesignTimeProperty;
			if (prop != null)
			{
				// Resets to the type's default rather than the initial value, for example 0 for an
				// int or false for a bool, and null for reference types.
				object defaultValue = prop.Description.Type.DesignTimeValueType.IsValueType ? Activator.CreateInstance(prop.Description.Type.DesignTimeValueType) : null;
				try
				{
					// A failure is logged and not rethrown.
					this.undoRedoManager.RecordCommand(new ChangeContentObjectPropertyCommand(prop.OwnerObject.Owner, prop.OwnerObject.ID, prop.Description.Identifier, defaultValue, this.focus));
				}
				catch (Exception exc)
				{
					var logger = LogManager.GetLogger("Content", "Content");
					logger.Error(@"Failed to reset value.", exc);
				}
			}
			else
				baseDescriptor.ResetValue(component);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "WONTFIX: Keep the signatures of overrides. Annotation does not consider ! test above. Rationale: Fix when warnings are tackled.")]
		public override void SetValue(object component, object value)
		{
			var prop = component as DesignTimeProperty;
			if (prop != null)
			{
				// The transaction groups the value change with the keyframing removals so one undo
				// reverts them all; any exception rolls it back and is not rethrown.
				var transaction = this.undoRedoManager.CreateTransaction("Objekt value changed", "Change content object value");
				var content = prop.OwnerObject.Owner;
				try
				{
					// This reads the value before the change command is recorded.
					var valueObj = prop.Value as DesignTimeContentObject;
					this.undoRedoManager.RecordCommand(new ChangeContentObjectPropertyCommand(content, prop.OwnerObject.ID, prop.Description.Identifier, value, this.focus));
					// A content object held as the old value is deleted along with its keyframings
					// once the new value is recorded.
					if (valueObj != null)
					{
						DeleteKeyframings(content, valueObj);
					}

					transaction.Commit();
				}
				catch (Exception)
				{
					transaction.Rollback();
				}
			}
			else
				baseDescriptor.SetValue(component, value);
		}

		/// <summary>
		/// Records removal of every keyframing that targets the given object. Each one is first
		/// taken out of the Animations list of the animator containing it and then released. After
		/// all of them, the object itself is released.
		/// </summary>
		private void DeleteKeyframings(DesignTimeContent content, DesignTimeContentObject propertyOwner)
		{
			var keyframingobjs = content.GetElementsByClass(PropertyKeyframing.Class);
			DesignTimeContentObject parentAnimation = null;
			foreach (var keyframingobj in keyframingobjs)
			{
				// Keyframings are matched by the ID of their Target object.
				if (keyframingobj.GetPropertyValue(PropertyKeyframing.PropertyTarget).ID == propertyOwner.ID)
				{
					// The animator is looked up for each matching keyframing.
					parentAnimation = null;
					if (parentAnimation == null)
					{
						// Animators are scanned until the first one whose Animations list contains
						// this keyframing.
						var parentAnimations = content.GetElementsByClass(PropertyAnimator.Class);
						foreach (var curAn in parentAnimations)
						{
							if (curAn.GetPropertyValue(PropertyAnimator.PropertyAnimations).Contains(keyframingobj))
							{
								parentAnimation = curAn;
								break;
							}
						}
					}

					this.undoRedoManager.RecordCommand(new ObjectRefCollectionDesignTimePropertyRemoveValueCommand(content, parentAnimation.ID, PropertyAnimator.PropertyAnimations, keyframingobj.ID, this.focus));
					this.undoRedoManager.RecordCommand(new ReleaseDesignTimeObjectCommand(content, this.runtimeContent, keyframingobj.ID, this.focus));
				}
			}
			// Runs even when no keyframing matched.
			this.undoRedoManager.RecordCommand(new ReleaseDesignTimeObjectCommand(content, this.runtimeContent, propertyOwner.ID, this.focus));
		}

		public override string DisplayName
		{
			get { return this.property.Description.DisplayName; }
		}

		public override string Name
		{
			get { return this.property.Description.Identifier; }
		}

		public override bool ShouldSerializeValue(object component)
		{
			return baseDescriptor.ShouldSerializeValue(component);
		}

		public override Type ComponentType
		{
			get { return baseDescriptor.ComponentType; }
		}

		public override TypeConverter Converter
		{
			// Built from the design-time value type, not taken from the wrapped descriptor, so it
			// matches PropertyType below.
			get { return TypeDescriptor.GetConverter(this.property.Description.Type.DesignTimeValueType); }
		}

		public override bool IsLocalizable
		{
			get { return baseDescriptor.IsLocalizable; }
		}

		public override bool IsReadOnly
		{
			get { return baseDescriptor.IsReadOnly; }
		}

		public override Type PropertyType
		{
			get { return this.property.Description.Type.DesignTimeValueType; }
		}

		public DesignerSerializationVisibility SerializationVisibility
		{
			get { return baseDescriptor.SerializationVisibility; }
		}

		public override bool SupportsChangeEvents
		{
			get { return baseDescriptor.SupportsChangeEvents; }
		}
	}
}
