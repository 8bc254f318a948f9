namespace Sympholight.PropertyEditor.ActionPad.DataAccessors
{
    using System;
    using System.ComponentModel;
    using log4net;
    using Sympholight.Commands;
    using Sympholight.Commands.Content;


    /// <summary>
    /// Wraps a base property descriptor so that names, type and converter come from a design-time
    /// property description, while writes and resets on design-time properties go through the
    /// undo/redo command manager.
    /// </summary>
    public class ActionPadPropertyDescriptor : PropertyDescriptor
    {
        private readonly PropertyDescriptor _descriptor;
        private readonly Torverex.Content.Model.DesignTimeProperty _property;
        private readonly ICommandManager _undoRedoManager;
        private readonly CommandManager.FocusDelegate _focus;


        /// <summary>
        /// Passing the base descriptor to the base constructor copies its name and attributes; the
        /// overrides below then replace name, display name and type with values taken from the
        /// description.
        /// </summary>
        public ActionPadPropertyDescriptor(PropertyDescriptor baseDescriptor, Torverex.Content.Model.DesignTimeProperty property, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus) : base(baseDescriptor)
        {
            this._descriptor = baseDescriptor;
            this._property = property;
            this._undoRedoManager = undoRedoManager;
            this._focus = focus;
        }

        /// <summary>
        /// Gets the name that can be displayed in a window, such as a Properties window.
        /// </summary>
        public override string DisplayName
        {
            get { return this._property.Description.DisplayName; }
        }

        /// <summary>
        /// Gets the name of the member.
        /// </summary>
        public override string Name
        {
            get { return this._property.Description.Identifier; }
        }

        /// <summary>
        /// Gets the type of the component this property is bound to.
        /// </summary>
        public override Type ComponentType
        {
            get { return this._descriptor.ComponentType; }
        }

        /// <summary>
        /// Gets a type converter for this property.
        /// </summary>
        public override TypeConverter Converter
        {
            // The converter is looked up from the design-time value type, not from the wrapped
            // descriptor, so it stays consistent with PropertyType.
            get { return TypeDescriptor.GetConverter(this._property.Description.Type.DesignTimeValueType); }
        }

        /// <summary>
        /// Gets a value indicating whether this property should be localized.
        /// </summary>
        public override bool IsLocalizable
        {
            get { return this._descriptor.IsLocalizable; }
        }

        /// <summary>
        /// Gets a value indicating whether the property is read-only.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return this._descriptor.IsReadOnly; }
        }

        /// <summary>
        /// Gets the type of the property.
        /// </summary>
        public override Type PropertyType
        {
            get { return this._property.Description.Type.DesignTimeValueType; }
        }


        /// <summary>
        /// Gets the serialization visibility.
        /// </summary>
        public DesignerSerializationVisibility SerializationVisibility
        {
            get { return this._descriptor.SerializationVisibility; }
        }

        /// <summary>
        /// Gets a value indicating whether the change events for the property are supported.
        /// </summary>
        public override bool SupportsChangeEvents
        {
            get { return this._descriptor.SupportsChangeEvents; }
        }

        /// <summary>
        /// Adds the event handlers for the change-notified event.
        /// </summary>
        /// <param name="component">The component this property is bound to.</param>
        /// <param name="handler">The change event handler to add.</param>
        public override void AddValueChanged(object component, EventHandler handler)
        {
            this._descriptor.AddValueChanged(component, handler);
        }

        /// <summary>
        /// Returns whether the specified component has a value resettable
        /// using the <see cref="PropertyDescriptor.ResetValue"/> method.
        /// </summary>
        /// <param name="component">The component this property is bound to.</param>
        /// <returns><c>true</c> if the component's value can be reset; otherwise, <c>false</c>.</returns>
        public override bool CanResetValue(object component)
        {
            return this._descriptor.CanResetValue(component);
        }

        /// <summary>
        /// Returns a value indicating whether the specified object equals the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// <c>true</c> if the objects are equal; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Equality and hashing follow the wrapped descriptor, so a wrapper and the descriptor
            // it wraps compare equal, and two wrappers around the same descriptor do too.
            return ReferenceEquals(this, obj) || this._descriptor.Equals(obj);
        }

        /// <summary>
        /// Returns the child properties of this property.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.ComponentModel.PropertyDescriptorCollection"/> containing the child properties.
        /// </returns>
        public PropertyDescriptorCollection GetChildProperties()
        {
            return this._descriptor.GetChildProperties();
        }

        /// <summary>
        /// Returns the child properties of this property that match a specified collection of attributes.
        /// </summary>
        /// <param name="filter">An array of attributes to match against.<br/></param>
        /// <returns>
        /// A <see cref="T:System.ComponentModel.PropertyDescriptorCollection"/> containing the child properties.
        /// </returns>
        public PropertyDescriptorCollection GetChildProperties(Attribute[] filter)
        {
            return this._descriptor.GetChildProperties(filter);
        }

        /// <summary>
        /// Returns the child properties of this property for a specified component.
        /// </summary>
        /// <param name="instance">A component to get the child properties for.</param>
        /// <returns>
        /// A <see cref="T:System.ComponentModel.PropertyDescriptorCollection"/> containing the child properties.
        /// </returns>
        public PropertyDescriptorCollection GetChildProperties(object instance)
        {
            return this._descriptor.GetChildProperties(instance);
        }

        /// <summary>
        /// Returns the child properties of this property using a specified component and collection of attributes.
        /// </summary>
        /// <param name="instance">A component to get the child properties for.</param>
        /// <param name="filter">An array of attributes to match against.</param>
        /// <returns>
        /// A <see cref="T:System.ComponentModel.PropertyDescriptorCollection"/> containing the child properties.
        /// </returns>
        public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
        {
            return this._descriptor.GetChildProperties(instance, filter);
        }

        /// <summary>
        /// Gets an editor of the specified type.
        /// </summary>
        /// <param name="editorBaseType">The base type of the editor to get.</param>
        /// <returns>
        /// An instance of the requested editor type, or <c>null</c> if an editor cannot be found.
        /// </returns>
        public override object GetEditor(Type editorBaseType)
        {
            return this._descriptor.GetEditor(editorBaseType);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            return this._descriptor.GetHashCode();
        }

        /// <summary>
        /// Gets the current value of the property on a component.
        /// </summary>
        /// <param name="component">The component with the property for which to retrieve the value.</param>
        /// <returns>
        /// The value of the property for the given component.
        /// </returns>
        public override object GetValue(object component)
        {
            return this._descriptor.GetValue(component);
        }

        /// <summary>
        /// Removes the event handlers for the property using <see cref="PropertyDescriptor.AddValueChanged"/>.
        /// </summary>
        /// <param name="component">The component this property is bound to.</param>
        /// <param name="handler">The change event handler to remove.</param>
        public override void RemoveValueChanged(object component, EventHandler handler)
        {
            this._descriptor.RemoveValueChanged(component, handler);
        }

        /// <summary>
        /// Resets the value for this property of the component to the default value.
        /// </summary>
        /// <param name="component">The component to reset the value.</param>
        public override void ResetValue(object component)
        {
            // Only a design-time property component takes the undoable path; any other component
            // is reset directly by the wrapped descriptor.
            var dtc = component as Torverex.Content.Model.DesignTimeProperty;
            if (dtc != null)
            {
                try
                {
                    // The reset value is the type's default: a zero-initialized instance for value
                    // types (for example 0 for an int, false for a bool), otherwise null.
                    var obj = dtc.Description.Type.DesignTimeValueType.IsValueType
                        ? Activator.CreateInstance(dtc.Description.Type.DesignTimeValueType)
                        : null;

                    // The reset is recorded as a single command outside a transaction, which is
                    // why it is not committed or rolled back here.
                    this._undoRedoManager.RecordCommand(new ChangeContentObjectPropertyCommand(dtc.OwnerObject.Owner, dtc.OwnerObject.ID, dtc.Description.Identifier, obj, this._focus));
                }
                catch (Exception e)
                {
                    // Any failure while building or recording the reset is logged and swallowed,
                    // so the grid keeps working and the value stays unchanged.
                    LogManager.GetLogger(typeof(ActionPadPropertyDescriptor)).Error(string.Empty, e);
                }
            }
            else
            {
                this._descriptor.ResetValue(component);
            }
        }

        /// <summary>
        /// Sets the value of the component to a different value based on a <see cref="Torverex.Content.Model.DesignTimeProperty"/> instance.
        /// </summary>
        /// <param name="component">The component with the property value that is to be set.</param>
        /// <param name="value">The new value.</param>
        public override void SetValue(object component, object value)
        {
            // Only a design-time property component takes the undoable path; any other component
            // is written directly by the wrapped descriptor.
            var dtc = component as Torverex.Content.Model.DesignTimeProperty;
            if (dtc != null)
            {
                // The change is wrapped in a transaction so it shows up as one undo step under the
                // change-property description.
                var transaction = this._undoRedoManager.CreateTransaction("ActionPad", "ActionPad_Command_Description_ChangeProperty");
                var contentobj = dtc.OwnerObject.Owner;
                try
                {
                    this._undoRedoManager.RecordCommand(new ChangeContentObjectPropertyCommand(contentobj, dtc.OwnerObject.ID, dtc.Description.Identifier, value, this._focus));
                    // Commit only after the command is recorded; if anything throws, the
                    // transaction is rolled back and the exception is not passed on.
                    transaction.Commit();
                }
                catch (Exception)
                {
                    transaction.Rollback();
                }
            }
            else
            {
                this._descriptor.SetValue(component, value);
            }
        }

        /// <summary>
        /// Returns whether the value of this property can persist.
        /// </summary>
        /// <param name="component">The component with the property to be examined for persistence.</param>
        /// <returns>
        /// <c>true</c> if the property should be persisted; otherwise, <c>false</c>.
        /// </returns>
        public override bool ShouldSerializeValue(object component)
        {
            return this._descriptor.ShouldSerializeValue(component);
        }
    }
}
