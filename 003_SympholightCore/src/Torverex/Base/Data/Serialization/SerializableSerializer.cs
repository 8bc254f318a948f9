using System;
using System.Reflection;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal;

namespace Torverex.Base.Data.Serialization
{
    /// <summary>
    /// Text form of values that serialize themselves: the value's own Serialize text, read back
    /// through the type's public constructor that takes that text.
    /// </summary>
    public sealed class SerializableSerializer<T> : IValueTypeSerializer<T> where T : ISerializableData
    {
        public static readonly SerializableSerializer<T> Instance = new SerializableSerializer<T>();

        private SerializableSerializer()
        {
        }

        public string GetTextValue(T value)
        {
            return value == null ? null : value.Serialize();
        }

        public bool ParseTextValue(string textValue, bool requiresValue, T fallbackValue, out T value)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                value = fallbackValue;
                return !requiresValue;
            }
            try
            {
                value = (T)Activator.CreateInstance(typeof(T), textValue);
                return true;
            }
            catch (TargetInvocationException)
            {
                // The type's constructor refused the text.
                value = fallbackValue;
                return false;
            }
            catch (MissingMethodException)
            {
                value = fallbackValue;
                return false;
            }
        }
    }
}
