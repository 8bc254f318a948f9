/*
 * Wraps one RuntimeContentObject as a typed effect that fades through a ProPhotoGradient at a set
 * rate. The constructor resolves four property handles once by name. Every member then reads or
 * writes its handle's Value directly, so the gradient and the rate are held only by the wrapped
 * object. The two settings are independent properties, so changing one leaves the other unchanged.
 */
namespace Scripting
{
    using Torverex.Content.Model;
    using Torverex.Scripting.Compatibility;
    ///<summary>Effect that fades among three-channel colors in a gradient at a specified rate.</summary>
    public class SolidColorFadeEffect3D : ISolidColorFadeEffect3D, IColor3DRenderEffect, IColor3DEffect, IRenderEffect, IEffect, IRuntimeContentObject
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
        ///Wrapping property for 'Colors'. type=Torverex.Scripting.Compatibility.ProPhotoGradient
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyColors;
        ///<summary>
        ///Wrapping property for 'CyclesPerSecond'. type=System.Double
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyCyclesPerSecond;
        /// <summary>
        /// The argument must not be null, because it is dereferenced immediately. Each identifier
        /// must match the content model's property name exactly, since lookup is by text.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public SolidColorFadeEffect3D(global::Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            // record RuntimeContentObject
            _runtimeContentObject = runtimeContentObject;
            // store references to wrapped properties
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyColors = _runtimeContentObject.FindPropertyByIdentifier("Colors");
            _propertyCyclesPerSecond = _runtimeContentObject.FindPropertyByIdentifier("CyclesPerSecond");
        }
        /// <summary>
        /// Returns the reference given to the constructor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        /// <summary>
        /// There is no setter; the identifier and display name can only be read here.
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
        /// The getter's cast needs the stored value to be castable to ProPhotoGradient. The setter
        /// stores the reference as given, without any check.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public Torverex.Scripting.Compatibility.ProPhotoGradient Colors
        {
            get { return (Torverex.Scripting.Compatibility.ProPhotoGradient)_propertyColors.Value; }
            set { _propertyColors.Value = value; }
        }
        /// <summary>
        /// The getter's cast needs a double. The setter's (double) cast leaves the value unchanged,
        /// and no range is checked here, so zero or a negative rate is passed on as given.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double CyclesPerSecond
        {
            get { return (double)_propertyCyclesPerSecond.Value; }
            set { _propertyCyclesPerSecond.Value = (double)value; }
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
