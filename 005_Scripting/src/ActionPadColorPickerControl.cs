/*
 * Wraps a runtime content object as a typed color picker control for scripts. The constructor
 * resolves each named property once, and every accessor then casts that property's Value to, or
 * assigns it from, the declared type: a color, a background gradient, a shape mode, an Hsv string,
 * the parent, the position and size, visibility, the z-order and an action mapping. One class
 * implements a whole set of small interfaces, so code holding any of them reaches the same
 * underlying object. The wrapper keeps no values of its own, so a write is visible immediately
 * through the content object.
 */
namespace Scripting
{
    /// <summary>
    /// Implements every listed interface with the properties below. Most of those interfaces
    /// declare a single member here, such as Hsv, ZIndex, ActionPadParent or MappingTo.
    /// </summary>
    public class ActionPadColorPickerControl : IActionPadColorPickerControl, IActionPadBasicColorPicker, IActionPadControl, IActionPadBasic, IActionPadRect, IActionPadAdvanceColorPicker, IRuntimeContentObject
    {
        /// <summary>
        /// The wrapped object. The property handles below are all taken from it, and
        /// GetRuntimeContentObject returns it as is.
        /// </summary>
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyColor;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyBackground;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyShape;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyHsv;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyActionPadParent;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyParentID;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyID;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyTag;
        private readonly Torverex.Content.Model.RuntimeProperty _propertySettings;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyLastUpdated;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyPosition;
        private readonly Torverex.Content.Model.RuntimeProperty _propertySize;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyVisible;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyZIndex;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyMappingTo;

        /// <summary>
        /// Looks up each property once. Two content identifiers differ from the member names:
        /// "ApParent" backs ActionPadParent and "ParentId" backs ParentID, so any change to these
        /// lookups must use the stored identifiers.
        /// </summary>
        public ActionPadColorPickerControl(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyColor = _runtimeContentObject.FindPropertyByIdentifier("Color");
            _propertyBackground = _runtimeContentObject.FindPropertyByIdentifier("Background");
            _propertyShape = _runtimeContentObject.FindPropertyByIdentifier("Shape");
            _propertyHsv = _runtimeContentObject.FindPropertyByIdentifier("Hsv");
            _propertyActionPadParent = _runtimeContentObject.FindPropertyByIdentifier("ApParent");
            _propertyParentID = _runtimeContentObject.FindPropertyByIdentifier("ParentId");
            _propertyID = _runtimeContentObject.FindPropertyByIdentifier("Id");
            _propertyTag = _runtimeContentObject.FindPropertyByIdentifier("Tag");
            _propertySettings = _runtimeContentObject.FindPropertyByIdentifier("Settings");
            _propertyLastUpdated = _runtimeContentObject.FindPropertyByIdentifier("LastUpdated");
            _propertyPosition = _runtimeContentObject.FindPropertyByIdentifier("Position");
            _propertySize = _runtimeContentObject.FindPropertyByIdentifier("Size");
            _propertyVisible = _runtimeContentObject.FindPropertyByIdentifier("Visible");
            _propertyZIndex = _runtimeContentObject.FindPropertyByIdentifier("ZIndex");
            _propertyMappingTo = _runtimeContentObject.FindPropertyByIdentifier("MappingTo");
        }

        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return ((string) (_propertyIdentifier.Value)); }
        }

        public string DisplayName
        {
            get { return ((string) (_propertyDisplayName.Value)); }
        }

        /// <summary>
        /// Color holds a single color, while Background holds a gradient. They are separate stored
        /// properties with different types.
        /// </summary>
        public Torverex.Scripting.Compatibility.ProPhotoColor Color
        {
            get { return ((Torverex.Scripting.Compatibility.ProPhotoColor) (_propertyColor.Value)); }
            set { _propertyColor.Value = value; }
        }

        public Torverex.Scripting.Compatibility.ProPhotoGradient Background
        {
            get { return ((Torverex.Scripting.Compatibility.ProPhotoGradient) (_propertyBackground.Value)); }
            set { _propertyBackground.Value = value; }
        }

        public Torverex.Content.ActionPad.Controls.ContentModel.ApColorPickerShapeMode Shape
        {
            get { return ((Torverex.Content.ActionPad.Controls.ContentModel.ApColorPickerShapeMode) (_propertyShape.Value)); }
            set { _propertyShape.Value = value; }
        }

        /// <summary>
        /// Kept as a string with no parsing or validation in this wrapper, and not computed from
        /// Color.
        /// </summary>
        public string Hsv
        {
            get { return ((string) (_propertyHsv.Value)); }
            set { _propertyHsv.Value = value; }
        }

        /// <summary>
        /// Returns the parent as a raw content object, not a wrapper. For typed access, pass it to
        /// the matching wrapper class's constructor.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject ActionPadParent
        {
            get { return ((Torverex.Content.Model.RuntimeContentObject) (_propertyActionPadParent.Value)); }
            set { _propertyActionPadParent.Value = value; }
        }

        /// <summary>
        /// ParentID, ID and Tag have no setter here, so scripts can only read them through this
        /// class.
        /// </summary>
        public string ParentID
        {
            get { return ((string) (_propertyParentID.Value)); }
        }

        public string ID
        {
            get { return ((string) (_propertyID.Value)); }
        }

        public string Tag
        {
            get { return ((string) (_propertyTag.Value)); }
        }

        public string Settings
        {
            get { return ((string) (_propertySettings.Value)); }
            set { _propertySettings.Value = value; }
        }

        /// <summary>
        /// Unboxes to DateTime, so a null Value throws NullReferenceException. The setter satisfies
        /// the read-write LastUpdated on IActionPadBasic.
        /// </summary>
        public System.DateTime LastUpdated
        {
            get { return ((System.DateTime) (_propertyLastUpdated.Value)); }
            set { _propertyLastUpdated.Value = value; }
        }

        /// <summary>
        /// Position and Size share the Size2D type but are stored under different identifiers.
        /// </summary>
        public Torverex.Scripting.Compatibility.Size2D Position
        {
            get { return ((Torverex.Scripting.Compatibility.Size2D) (_propertyPosition.Value)); }
            set { _propertyPosition.Value = value; }
        }

        public Torverex.Scripting.Compatibility.Size2D Size
        {
            get { return ((Torverex.Scripting.Compatibility.Size2D) (_propertySize.Value)); }
            set { _propertySize.Value = value; }
        }

        /// <summary>
        /// Unboxing to bool requires a non-null stored value.
        /// </summary>
        public bool Visible
        {
            get { return ((bool) (_propertyVisible.Value)); }
            set { _propertyVisible.Value = value; }
        }

        /// <summary>
        /// The member IActionPadRect declares. Reading it unboxes to int, so a null Value throws.
        /// </summary>
        public int ZIndex
        {
            get { return ((int) (_propertyZIndex.Value)); }
            set { _propertyZIndex.Value = value; }
        }

        /// <summary>
        /// The member IActionPadAdvanceColorPicker declares. This wrapper only casts it on read and
        /// assigns it on write.
        /// </summary>
        public Torverex.Content.ActionPad.Controls.Data.ColorActionObject MappingTo
        {
            get { return ((Torverex.Content.ActionPad.Controls.Data.ColorActionObject) (_propertyMappingTo.Value)); }
            set { _propertyMappingTo.Value = value; }
        }

        /// <summary>
        /// Returns the constructor's argument itself, which lets an ActionPad's Items setter unwrap
        /// this control.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
