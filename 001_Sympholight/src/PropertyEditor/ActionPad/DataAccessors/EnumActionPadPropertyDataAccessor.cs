namespace Sympholight.PropertyEditor.ActionPad.DataAccessors
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Sympholight.Commands;
    using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
    using Torverex.Content.Model;


    /// <summary>
    /// Shows an enum property as a list of display strings, using each member's Description
    /// attribute where present, and parses a picked string back to the enum value.
    /// </summary>
    public class EnumActionPadPropertyDataAccessor : ActionPadPropertyDataAccessor
    {
        private readonly IEnumPropertyTypeBase _underlyingPropertyType;
        private readonly DesignTimeProperty _property;
        private readonly Dictionary<string, string> _valueMappings;


        public EnumActionPadPropertyDataAccessor(DesignTimeProperty target, string category, string templateKey, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus)
            : base(target, category, templateKey, undoRedoManager, focus)
        {
            this._property = target;
            // The cast throws if the property type is not an enum property type.
            this._underlyingPropertyType = (IEnumPropertyTypeBase)target.Description.Type;
            this._valueMappings = new Dictionary<string, string>();
            var names = this._underlyingPropertyType.RuntimeValueType.GetEnumNames();
            foreach (var name in names)
            {
                //Check if there is a Description DescriptionAttribute, and use it if exists
                var attrs = this._underlyingPropertyType.RuntimeValueType.GetField(name).GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attrs.Length > 0)
                {
                    foreach(DescriptionAttribute descriptionAttribute in attrs)
                    {
                        // If a member has several Description attributes, the last one read wins.
                        this._valueMappings[name] = descriptionAttribute.Description;
                    }
                }
                else
                {
                    // Members without a Description attribute are shown by their own name.
                    this._valueMappings[name] = name;
                }
            }
        }


        public override IEnumerable StandardValues
        {
            get
            {
                //If we use the names directly, we get convertion issue from string to 'index in the enum' in the reverse path
                return this._valueMappings.Values.ToList();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the property value is limited to only standard values.
        /// </summary>
        public override bool IsLimitedToStandardValues
        {
            get { return true; }
        }

        /// <summary>
        /// Gets or sets the value of the property for a specific <see cref="Target"/> object.
        /// </summary>
        public override object Value
        {
            get
            {
                if (this._property.Value != null)
                {
                    string key;
                    // The mapping is keyed by member name, so a value that is not a named member,
                    // such as a combined flags value, is shown as its raw ToString text.
                    if (this._valueMappings.TryGetValue(this._property.Value.ToString(), out key))
                    {
                        return key;
                    }
                    else
                    {
                        return this._property.Value.ToString();
                    }
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Reverse lookup by display text. If two members share a description, the first
                // match is used. Text with no match gives a null key, and Enum.Parse then throws.
                var valueOfNonLocalized = this._valueMappings.FirstOrDefault(a => a.Value == (string)value).Key;
                var enumValue = System.Enum.Parse(this._underlyingPropertyType.RuntimeValueType, valueOfNonLocalized);
                // The write goes through the property descriptor, so it is recorded as an undoable
                // change when the target is a design-time property.
                this.PropertyDescriptor.SetValue(this.Target, enumValue);
            }
        }

        /// <summary>
        /// Gets an actual type of the <see cref="Value"/> property.
        /// </summary>
        public override Type ValueType
        {
            get { return typeof (IEnumerable<string>); }
        }
    }
}
