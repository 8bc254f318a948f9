/*
 * Wraps one RuntimeContentObject holding an intensity scene and exposes its data to scripts as
 * typed properties. Values holds HdrIntensity entries, next to collections of function positions
 * and sizes. Handles to the named properties are fetched once by the constructor. Getters cast
 * each handle's current Value, and setters assign to it directly, so every change lands on the
 * wrapped object at once. Identifier and DisplayName are read-only here, and both
 * RuntimeContentObject and GetRuntimeContentObject return the wrapped object itself.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using log4net;

namespace Scripting
{
    public class IntensityScene : IIntensityScene, IContentScene, IRuntimeContentObject
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyValues;
        private readonly RuntimeProperty _propertyFunctionPositions;
        private readonly RuntimeProperty _propertyFunctionSizes;
        public IntensityScene(RuntimeContentObject runtimeContentObject)
        {
            // Must come before the lookups, which all go through this field.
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
        public CollectionPropertyValue<HdrIntensity> Values
        {
            // Null passes through the cast as null. A stored collection of any other element type
            // makes the cast throw.
            get { return (CollectionPropertyValue<HdrIntensity>)_propertyValues.Value; }
            set { _propertyValues.Value = value; }
        }
        public CollectionPropertyValue<Vector3D> FunctionPositions
        {
            // Same cast rule as Values, here for collections of Vector3D.
            get { return (CollectionPropertyValue<Vector3D>)_propertyFunctionPositions.Value; }
            set { _propertyFunctionPositions.Value = value; }
        }
        public CollectionPropertyValue<Size3D> FunctionSizes
        {
            get { return (CollectionPropertyValue<Size3D>)_propertyFunctionSizes.Value; }
            set { _propertyFunctionSizes.Value = value; }
        }
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
