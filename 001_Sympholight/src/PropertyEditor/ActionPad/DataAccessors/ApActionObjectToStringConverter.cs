/*
 * Converts between action objects and their display strings for a property grid. The constructor
 * snapshots the given actions and their ToString texts, GetStandardValues offers those texts as
 * the choice list, and ConvertFrom maps a chosen text back to its action by comparing ToString
 * results.
 */
namespace Sympholight.PropertyEditor.ActionPad.DataAccessors
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using Torverex.Content.ActionPad.Controls.Data;
    using Torverex.Scripting;


    public class ApActionObjectToStringConverter : TypeConverter
    {
        private readonly ReadOnlyCollection<ApActionObject> _listActions;
        private readonly ReadOnlyCollection<string> _stringValues;


        public ApActionObjectToStringConverter(IEnumerable<ApActionObject> listAction)
        {
            // The sequence is copied into a new list once, so later changes to the source sequence
            // do not change the choices.
            this._listActions = new ReadOnlyCollection<ApActionObject>(new List<ApActionObject>(listAction));

            var list = new List<string>();
            foreach (var action in this._listActions)
            {
                list.Add(action.ToString());
            }
            this._stringValues = new ReadOnlyCollection<string>(list);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var str = value as string;
            // This is a linear search: if two actions share the same text, the first in
            // constructor order wins, and an unmatched or non-string value yields null.
            foreach (var ac in this._listActions)
            {
                if (ac.ToString() == str)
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

            var action = value as ApActionObject;
            // destinationType is not consulted: an action becomes its text, a string passes
            // through unchanged, and any other value yields null.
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
