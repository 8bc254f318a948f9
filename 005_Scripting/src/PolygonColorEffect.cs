/*
 * Wraps one RuntimeContentObject as a typed effect that plays a child effect inside a polygon. The
 * constructor resolves each property handle once by name and keeps it in a readonly field. The
 * members afterwards cast or assign each handle's Value directly, so the shape settings and the
 * child reference live only in the wrapped object. The polygon is described by a side count, a
 * rotation and a flag for filling the exterior. A RatioUsages value and a raw RuntimeContentObject
 * child complete the settings.
 */
namespace Scripting
{
    using Torverex.Content.Model;
    using Torverex.Content.Model.PositionMappedEffects;
    ///<summary>Effect that plays one of its children, restricted to the area of a given polygon.</summary>
    public class PolygonColorEffect : IPolygonColorEffect, IPolygonEffect, IRatioAdaptable, IColor2DRenderEffect, IColor2DEffect, IRenderEffect, IEffect, IRuntimeContentObject
    {
        ///<summary>
        ///RuntimeContentObject
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        ///<summary>
        ///Wrapping property for 'Identifier'. type=System.String
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        ///<summary>
        ///Wrapping property for 'DisplayName'. type=System.String
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        ///<summary>
        ///Wrapping property for 'MappedEffect'. type=Torverex.Content.Model.RuntimeContentObject
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyMappedEffect;
        ///<summary>
        ///Wrapping property for 'Sides'. type=System.Int32
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertySides;
        ///<summary>
        ///Wrapping property for 'Rotation'. type=System.Double
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyRotation;
        ///<summary>
        ///Wrapping property for 'FillExterior'. type=System.Boolean
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyFillExterior;
        ///<summary>
        ///Wrapping property for 'Ratio'. type=Torverex.Content.Model.PositionMappedEffects.RatioUsages
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyRatio;
        /// <summary>
        /// The argument must not be null, because it is dereferenced at once. Each identifier must
        /// match the content model's name exactly, since the handles are found by text.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public PolygonColorEffect(global::Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            // record RuntimeContentObject
            _runtimeContentObject = runtimeContentObject;
            // store references to wrapped properties
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyMappedEffect = _runtimeContentObject.FindPropertyByIdentifier("MappedEffect");
            _propertySides = _runtimeContentObject.FindPropertyByIdentifier("Sides");
            _propertyRotation = _runtimeContentObject.FindPropertyByIdentifier("Rotation");
            _propertyFillExterior = _runtimeContentObject.FindPropertyByIdentifier("FillExterior");
            _propertyRatio = _runtimeContentObject.FindPropertyByIdentifier("Ratio");
        }
        /// <summary>
        /// Returns the reference the constructor received.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        /// <summary>
        /// There is no setter; the identifier and display name are read-only through this wrapper.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        /// <summary>
        /// The child is held as a raw RuntimeContentObject. The setter assigns any reference
        /// without checking the kind of effect.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Torverex.Content.Model.RuntimeContentObject MappedEffect
        {
            get { return (global::Torverex.Content.Model.RuntimeContentObject)_propertyMappedEffect.Value; }
            set { _propertyMappedEffect.Value = value; }
        }
        /// <summary>
        /// The getter's cast needs the stored value to be an int. No range is checked here, so any
        /// int, including zero or a negative number, is passed to the property as given.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int Sides
        {
            get { return (int)_propertySides.Value; }
            set { _propertySides.Value = value; }
        }
        /// <summary>
        /// The getter's cast needs a double. The setter's (double) cast leaves a double unchanged,
        /// and no range or unit is applied here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double Rotation
        {
            get { return (double)_propertyRotation.Value; }
            set { _propertyRotation.Value = (double)value; }
        }
        /// <summary>
        /// The getter's cast needs the stored value to be a bool.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool FillExterior
        {
            get { return (bool)_propertyFillExterior.Value; }
            set { _propertyFillExterior.Value = value; }
        }
        /// <summary>
        /// The getter's cast needs the stored value to be castable to RatioUsages. The setter
        /// stores the enum as given.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public Torverex.Content.Model.PositionMappedEffects.RatioUsages Ratio
        {
            get { return (Torverex.Content.Model.PositionMappedEffects.RatioUsages)_propertyRatio.Value; }
            set { _propertyRatio.Value = value; }
        }
        /// <summary>
        /// Method form of the RuntimeContentObject property; it returns the same reference.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
