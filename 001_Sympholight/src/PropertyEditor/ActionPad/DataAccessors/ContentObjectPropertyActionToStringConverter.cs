/*
 * Converts between content object property actions and their display strings for a property grid.
 * The constructor snapshots the actions, GetStandardValues lists their ToString texts as choices,
 * and ConvertFrom turns a chosen text back into the matching action.
 */
namespace Sympholight.PropertyEditor.ActionPad.DataAccessors
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using Torverex.Content.ActionPad.Controls;
    using Torverex.Scripting;


    /// <summary>
    /// Converts an action from a content object property to a string and back.
    /// </summary>
    public class ContentObjectPropertyActionToStringConverter : TypeConverter
    {
        private readonly ReadOnlyCollection<ContentObjectPropertyAction> _actions;
        private readonly ReadOnlyCollection<string> _stringValues;


        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public ContentObjectPropertyActionToStringConverter(IEnumerable<ContentObjectPropertyAction> actions)
        {
            // Copying into a new list fixes the set of actions at construction; null entries are
            // kept here but left out of the string list.
            this._actions = new ReadOnlyCollection<ContentObjectPropertyAction>(new List<ContentObjectPropertyAction>(actions));

            var list = new List<string>();
            foreach (var action in this._actions)
            {
                // Skipping null keeps the choice list free of entries without text, so for actions
                // [A, null, B] the standard values are only the texts of A and B.
                if (action != null) list.Add(action.ToString());
            }
            this._stringValues = new ReadOnlyCollection<string>(list);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var str = value as string;
            // Null entries are skipped so ToString is never called on them; the first action whose
            // text equals the value wins, and a non-string or unmatched value returns null.
            for (var i = 0; i < this._actions.Count; i++)
            {
                var ac = this._actions[i];
                if (ac != null && ac.ToString() == str)
                    return ac;
            }
            return null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value == null)
            {
                return null;
            }

            var action = value as ContentObjectPropertyAction;
            // destinationType is ignored: actions map to their text, strings pass through, and
            // other values give null.
            var str = action == null ? value as string : action.ToString();
            return str;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof (string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(this._stringValues);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
