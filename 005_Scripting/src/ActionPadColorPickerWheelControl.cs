/*
 * Wraps a runtime content object as a typed color wheel control for scripts. It carries every
 * member of the plain color picker wrapper plus three of its own: ShowPreview, BorderColor and
 * RingWidth. The constructor resolves each property by identifier once. Each accessor then casts
 * the stored Value to its declared type or assigns the new value straight through, so all state
 * lives in the content object. Because it also implements IActionPadAdvanceColorPickerWheel and
 * the shared picker and control interfaces, scripts can treat it either as a generic color picker
 * or as a wheel.
 */
namespace Scripting
{
    /// <summary>
    /// Implements the wheel-specific interface alongside the same picker, control and layout
    /// interfaces as the plain color picker.
    /// </summary>
    public class ActionPadColorPickerWheelControl : IActionPadColorPickerWheelControl, IActionPadBasicColorPicker, IActionPadAdvanceColorPickerWheel, IActionPadControl, IActionPadBasic, IActionPadRect, IActionPadAdvanceColorPicker, IRuntimeContentObject
    {
        /// <summary>
        /// The wrapped object, which every handle below comes from. Only its reference is stored
        /// here.
        /// </summary>
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyColor;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyBackground;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyShape;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyHsv;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyShowPreview;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyBorderColor;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyRingWidth;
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
        /// Resolves all twenty property handles at construction. As in the plain picker, "ApParent"
        /// and "ParentId" are the identifiers behind ActionPadParent and ParentID.
        /// </summary>
        public ActionPadColorPickerWheelControl(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyColor = _runtimeContentObject.FindPropertyByIdentifier("Color");
            _propertyBackground = _runtimeContentObject.FindPropertyByIdentifier("Background");
            _propertyShape = _runtimeContentObject.FindPropertyByIdentifier("Shape");
            _propertyHsv = _runtimeContentObject.FindPropertyByIdentifier("Hsv");
            _propertyShowPreview = _runtimeContentObject.FindPropertyByIdentifier("ShowPreview");
            _propertyBorderColor = _runtimeContentObject.FindPropertyByIdentifier("BorderColor");
            _propertyRingWidth = _runtimeContentObject.FindPropertyByIdentifier("RingWidth");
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
        /// The picked color, stored separately from the gradient in Background and from the Hsv
        /// string.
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

        /// <summary>
        /// Unboxes to the color picker shape enum, so a null stored value throws on read.
        /// </summary>
        public Torverex.Content.ActionPad.Controls.ContentModel.ApColorPickerShapeMode Shape
        {
            get { return ((Torverex.Content.ActionPad.Controls.ContentModel.ApColorPickerShapeMode) (_propertyShape.Value)); }
            set { _propertyShape.Value = value; }
        }

        /// <summary>
        /// Hsv is a plain string pass-through, and nothing here keeps it in step with Color.
        /// </summary>
        public string Hsv
        {
            get { return ((string) (_propertyHsv.Value)); }
            set { _propertyHsv.Value = value; }
        }

        /// <summary>
        /// A wheel-only flag. Unboxing it to bool throws if nothing is stored.
        /// </summary>
        public bool ShowPreview
        {
            get { return ((bool) (_propertyShowPreview.Value)); }
            set { _propertyShowPreview.Value = value; }
        }

        /// <summary>
        /// A wheel-only color of the same type as Color but held under its own identifier.
        /// </summary>
        public Torverex.Scripting.Compatibility.ProPhotoColor BorderColor
        {
            get { return ((Torverex.Scripting.Compatibility.ProPhotoColor) (_propertyBorderColor.Value)); }
            set { _propertyBorderColor.Value = value; }
        }

        /// <summary>
        /// The member IActionPadAdvanceColorPickerWheel declares. It is read by unboxing to int, so
        /// a number must be stored before it is first read.
        /// </summary>
        public int RingWidth
        {
            get { return ((int) (_propertyRingWidth.Value)); }
            set { _propertyRingWidth.Value = value; }
        }

        /// <summary>
        /// Returns the parent as a raw content object, unwrapped.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject ActionPadParent
        {
            get { return ((Torverex.Content.Model.RuntimeContentObject) (_propertyActionPadParent.Value)); }
            set { _propertyActionPadParent.Value = value; }
        }

        /// <summary>
        /// ParentID, ID and Tag have getters only, so this wrapper never writes them.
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
        /// Unboxes to DateTime, so a null Value throws on read.
        /// </summary>
        public System.DateTime LastUpdated
        {
            get { return ((System.DateTime) (_propertyLastUpdated.Value)); }
            set { _propertyLastUpdated.Value = value; }
        }

        /// <summary>
        /// Position and Size both use Size2D and are read and written independently here.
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

        public bool Visible
        {
            get { return ((bool) (_propertyVisible.Value)); }
            set { _propertyVisible.Value = value; }
        }

        /// <summary>
        /// Cast straight to int on read, with no range check on either side.
        /// </summary>
        public int ZIndex
        {
            get { return ((int) (_propertyZIndex.Value)); }
            set { _propertyZIndex.Value = value; }
        }

        /// <summary>
        /// Satisfies IActionPadAdvanceColorPicker. The value is cast on read and assigned as given
        /// on write.
        /// </summary>
        public Torverex.Content.ActionPad.Controls.Data.ColorActionObject MappingTo
        {
            get { return ((Torverex.Content.ActionPad.Controls.Data.ColorActionObject) (_propertyMappingTo.Value)); }
            set { _propertyMappingTo.Value = value; }
        }

        /// <summary>
        /// Returns the same object passed to the constructor, so other wrappers can store this
        /// control as a content object.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
