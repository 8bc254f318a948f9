using System;
using Torverex.Content.Model;

namespace Scripting
{
    /// <summary>
    /// A helper class that takes care of retrieving any RuntimeContentObject the
    /// runtime content contains.
    /// </summary>
    public static class ContentObjectAccessor
    {
        /// <summary>
        /// Set from outside through a write-only property. Until it is set, GetObject returns null
        /// for every identifier.
        /// </summary>
        private static RuntimeContent _runtimeContent;
        /// <summary>
        /// Used to turn an identifier string into an object ID. GetObject needs this reference and
        /// the runtime content together, so both must be set before it returns anything.
        /// </summary>
        private static DesignTimeContent _designTimeContent;

        /// <summary>
        /// The property has only a setter, so other code cannot read the content back from here.
        /// Assigning null makes GetObject return null again.
        /// </summary>
        public static DesignTimeContent DesignTimeContent
        {
            set { _designTimeContent = value; }
        }

        /// <summary>
        /// The property has only a setter. A later assignment replaces the content for every
        /// caller, because the field is static.
        /// </summary>
        public static RuntimeContent RuntimeContent
        {
            set { _runtimeContent = value; }
        }


        /// <summary>
        /// Retrieves the RuntimeContentObject that matches the specified ContentObjectIdentifier.
        /// (As long as it can be found in the RuntimeContent).
        /// </summary>
        /// <param name="identifier">The identifier string used in the design time content.</param>
        /// <returns>The runtime content object. Is null if not found or if the RuntimeContent has not been set.</returns>
        public static Object GetObject(string identifier)
        {
            // The three null checks are ordered so that GetObjectByIdentifier is never called on a
            // missing content object or with an empty identifier.
            if (_runtimeContent == null) return null;

            if (_designTimeContent == null) return null;

            if (String.IsNullOrEmpty(identifier)) return null;

            // The identifier is resolved against the design time content first. Only the ID that
            // comes back is used to look up the runtime instance.
            var designTimeContentObject = _designTimeContent.GetObjectByIdentifier(identifier);

            if (designTimeContentObject == null) return null;

            // The object ID comes from the design time object, so a runtime instance is returned
            // only when both contents hold matching IDs.
            var obj = _runtimeContent.GetInstance(designTimeContentObject.ID, false);

            if (obj == null) return null;

            // Stays null when no wrapping class is found, and in that case the raw runtime object
            // is returned.
            Type subObject = null;

            // Reflection is used so the wrapper namespace always matches this class's own
            // namespace. For example, a type identifier of "ColorScene" gives the name
            // "Scripting.ColorScene".
            var declaringType = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType;
            if (declaringType != null)
            {
                string typeName = String.Format("{0}.{1}", declaringType.Namespace, ScriptClassesInfo.GetWrapperName(obj.Type.Identifier));
                // Type.GetType with a name that has no assembly part searches only the calling
                // assembly and mscorlib. This means a wrapper class has to be defined in the same
                // assembly as this class, or it is not found.
                subObject = Type.GetType(typeName);
            }

            if (subObject == null)
                return obj;

            // A wrapper class needs a public constructor that takes the runtime object as its only
            // argument. If it has none, Activator.CreateInstance throws instead of returning null.
            return Activator.CreateInstance(subObject, new object[] { obj });
        }
    }
}
