/*
 * Wraps one RuntimeContentObject holding an RGBW scene so scripts can work with its Values as
 * RgbwColor entries, alongside function positions and sizes. The constructor looks up the five
 * property handles by name once and keeps them. Each getter casts a handle's current Value, and
 * each setter writes straight back to it, so the wrapper holds no data of its own. Identifier and
 * DisplayName cannot be set through this class. The wrapped object is returned both by the
 * RuntimeContentObject property and by GetRuntimeContentObject.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using log4net;

namespace Scripting
{
    public class RgbwScene : IRgbwScene, IContentScene, IRuntimeContentObject
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyValues;
        private readonly RuntimeProperty _propertyFunctionPositions;
        private readonly RuntimeProperty _propertyFunctionSizes;
        public RgbwScene(RuntimeContentObject runtimeContentObject)
        {
            // Has to be stored first, since each lookup below is made through this field.
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyValues = _runtimeContentObject.FindPropertyByIdentifier("Values");
            _propertyFunctionPositions = _runtimeContentObject.FindPropertyByIdentifier("FunctionPositions");
            _propertyFunctionSizes = _runtimeContentObject.FindPropertyByIdentifier("FunctionSizes");
        }
        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        public CollectionPropertyValue<RgbwColor> Values
        {
            // A null stored value is returned as null. A collection of another element type makes
            // the cast throw.
            get { return (CollectionPropertyValue<RgbwColor>)_propertyValues.Value; }
            set { _propertyValues.Value = value; }
        }
        public CollectionPropertyValue<Vector3D> FunctionPositions
        {
            get { return (CollectionPropertyValue<Vector3D>)_propertyFunctionPositions.Value; }
            set { _propertyFunctionPositions.Value = value; }
        }
        public CollectionPropertyValue<Size3D> FunctionSizes
        {
            // Same cast rule as Values, here for collections of Size3D.
            get { return (CollectionPropertyValue<Size3D>)_propertyFunctionSizes.Value; }
            set { _propertyFunctionSizes.Value = value; }
        }
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
