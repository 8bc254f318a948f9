using System.Linq;
using System.Reflection;

namespace Torverex.Base.Utils
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Sets every public property of the target that can be read and written to the
        /// source's value (the properties of the target's own class when the source is of it,
        /// else those of T). A null source leaves the target as it is.
        /// </summary>
        public static void CopyPropertiesFrom<T>(this T target, T source)
            where T : class
        {
            if (source == null || target == null)
            {
                return;
            }

            var type = target.GetType().IsInstanceOfType(source) ? target.GetType() : typeof(T);
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                                         .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                property.SetValue(target, property.GetValue(source));
            }
        }
    }
}
