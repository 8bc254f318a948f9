/*
 * Wraps one RuntimeContentObject as a typed solid color effect whose single setting is a
 * ProPhotoColor. The constructor resolves three property handles once by name. Afterwards, the
 * Value member reads or writes the color through its handle, and nothing is cached in this class.
 */
namespace Scripting
{
    using Torverex.Content.Model;
    using Torverex.Scripting.Compatibility;
    ///<summary>Effect that produces a solid three-channel color.</summary>
    public class SolidColor3DEffect : ISolidColor3DEffect, ISolidChannelValueEffect, IColor3DRenderEffect, IColor3DEffect, IRenderEffect, IEffect, IRuntimeContentObject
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
        ///Wrapping property for 'Value'. type=Torverex.Scripting.Compatibility.ProPhotoColor
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyValue;
        /// <summary>
        /// The argument must not be null, because it is dereferenced at once. The identifier
        /// strings must match the content model's property names exactly.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public SolidColor3DEffect(global::Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            // record RuntimeContentObject
            _runtimeContentObject = runtimeContentObject;
            // store references to wrapped properties
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyValue = _runtimeContentObject.FindPropertyByIdentifier("Value");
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
        /// There is no setter; the identifier and display name are read-only through this class.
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
        /// This member's name matches the handle's own Value: the getter reads the handle's Value
        /// and casts it to ProPhotoColor, so the stored value must be castable to that type. The
        /// setter stores the color as given.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public Torverex.Scripting.Compatibility.ProPhotoColor Value
        {
            get { return (Torverex.Scripting.Compatibility.ProPhotoColor)_propertyValue.Value; }
            set { _propertyValue.Value = value; }
        }
        /// <summary>
        /// Returns the same reference as the RuntimeContentObject property.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
