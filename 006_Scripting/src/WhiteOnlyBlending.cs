using Torverex.Content.Model;
using Scripting;

namespace Scripting
{
    /// Summary:
    ///     White only (CCT based) RGBW Blend mode.
    public class WhiteOnlyBlending : IRgbwBlendMode, ITransformEffect, IEffect, IRuntimeContentObject
    {
        /// Summary:
        ///     The RuntimeContentObject instance that is backing this ITransformEffect instance.
        private readonly RuntimeContentObject _runtimeContentObject;

        /// Summary:
        ///     The 'Identifier' RuntimeProperty retrieved from the RuntimeContentObject.
        private readonly RuntimeProperty _propertyIdentifier;

        /// Summary:
        ///     The 'DisplayName' RuntimeProperty retrieved from the RuntimeContentObject.
        private readonly RuntimeProperty _propertyDisplayName;

        /// Summary:
        ///     Stores the RuntimeContentObject and retrieves its Identifier and DisplayName properties.
        public WhiteOnlyBlending(RuntimeContentObject runtimeContentObject)
        {
            // Every member of this class reads through the object stored here, so the same
            // instance is returned by both the property and GetRuntimeContentObject.
            _runtimeContentObject = runtimeContentObject;

            // The property is looked up once here and cached, so later reads of Identifier and
            // DisplayName do no further lookups. Both lookups dereference runtimeContentObject, so
            // a null argument fails here rather than later.
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");

            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
        }

        /// Summary:
        ///     The backing RuntimeContentObject.
        public RuntimeContentObject RuntimeContentObject
        {
            get
            {
                return _runtimeContentObject;
            }
        }

        /// Summary:
        ///     Identifier.
        /// 
        /// Returns:
        ///     Value of the Identifier property.
        public string Identifier
        {
            get
            {
                // The cast assumes the stored value is a string. A null value passes through as
                // null, while any other type throws InvalidCastException.
                return (string)_propertyIdentifier.Value;
            }
        }

        /// Summary:
        ///     Display name.
        /// 
        /// Returns:
        ///     Value of the DisplayName property.
        public string DisplayName
        {
            get
            {
                return (string)_propertyDisplayName.Value;
            }
        }

        /// Summary:
        ///     Returns the backing RuntimeContentObject.
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
