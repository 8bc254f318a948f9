using System;
using System.Globalization;
using System.Reflection;

namespace Torverex.Content.Model
{
    /// <summary>
    /// A property type whose value is the same at design time and at runtime and is stored as one
    /// text. Without explicit conversions, numbers are stored in the invariant culture and the
    /// value types of the scripting API (all fields public) as their fields separated by ';'.
    /// </summary>
    public class ValueTypePropertyType<T> : ContentObjectPropertyType<T, T>
    {
        public delegate bool TryParseHandler(string text, out T value);

        private readonly Func<T, string> _format;
        private readonly TryParseHandler _parse;

        public ValueTypePropertyType(string name)
            : this(name, null, null)
        {
        }

        public ValueTypePropertyType(string name, Func<T, string> format, TryParseHandler parse)
            : base(name)
        {
            _format = format ?? DefaultFormat;
            _parse = parse ?? DefaultParse;
        }

        public override T ToRuntimeValue(T value, RuntimeContent content)
        {
            return value;
        }

        public override bool SaveValue(T value, IPersistentContentObjectProperty target)
        {
            target.Value = value == null ? null : _format(value);
            return true;
        }

        public override bool LoadValue(IPersistentContentObjectProperty source, out T value, out bool pending)
        {
            pending = false;
            if (source.Value == null)
            {
                value = default(T);
                return !typeof(T).IsValueType;
            }
            return _parse(source.Value, out value);
        }

        public string Format(T value)
        {
            return _format(value);
        }

        public bool TryParse(string text, out T value)
        {
            return _parse(text, out value);
        }

        private static string DefaultFormat(T value)
        {
            object boxed = value;
            if (boxed is IFormattable && (typeof(T).IsPrimitive || typeof(T).IsEnum))
            {
                return typeof(T).IsEnum ? boxed.ToString() : ((IFormattable)boxed).ToString(typeof(T) == typeof(float) || typeof(T) == typeof(double) ? "R" : null, CultureInfo.InvariantCulture);
            }
            if (typeof(T).IsPrimitive || typeof(T) == typeof(string) || typeof(T) == typeof(Guid))
            {
                return Convert.ToString(boxed, CultureInfo.InvariantCulture);
            }

            var fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance);
            var parts = new string[fields.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                var field = fields[i].GetValue(boxed);
                parts[i] = field is float || field is double
                    ? ((IFormattable)field).ToString("R", CultureInfo.InvariantCulture)
                    : Convert.ToString(field, CultureInfo.InvariantCulture);
            }
            return string.Join(";", parts);
        }

        private static bool DefaultParse(string text, out T value)
        {
            value = default(T);
            try
            {
                if (typeof(T) == typeof(string))
                {
                    value = (T)(object)text;
                    return true;
                }
                if (typeof(T).IsEnum)
                {
                    value = (T)Enum.Parse(typeof(T), text);
                    return true;
                }
                if (typeof(T) == typeof(Guid))
                {
                    value = (T)(object)Guid.Parse(text);
                    return true;
                }
                if (typeof(T).IsPrimitive)
                {
                    value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                    return true;
                }

                var fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance);
                var parts = text.Split(';');
                if (parts.Length != fields.Length)
                {
                    return false;
                }
                object boxed = Activator.CreateInstance(typeof(T));
                for (int i = 0; i < fields.Length; i++)
                {
                    fields[i].SetValue(boxed, Convert.ChangeType(parts[i], fields[i].FieldType, CultureInfo.InvariantCulture));
                }
                value = (T)boxed;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (InvalidCastException)
            {
                return false;
            }
        }
    }
}
