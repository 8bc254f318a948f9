using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;

namespace Scripting {
#if COLOR_PICKER_COPIES // the colour pickers are built from 005's ActionPadColorPicker{,Wheel}Control.cs
	/// <summary>
	/// Colour picker wrapper. It exposes the picker's colour, background, shape, HSV text, layout,
	/// visibility and the colour action it is mapped to. Identifier, DisplayName, ParentID, ID and
	/// Tag have getters only, so scripts cannot rename or re-parent the control through them.
	/// </summary>
	public class ActionPadColorPickerControl : IActionPadColorPickerControl {
		/// <summary>
		/// Each wrapper holds only the content object and the property handles. It keeps no copy of
		/// any value, so every getter reads the current value through the handle.
		/// </summary>
		private readonly RuntimeContentObject _runtimeContentObject;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		private readonly RuntimeProperty _propertyColor;
		private readonly RuntimeProperty _propertyBackground;
		private readonly RuntimeProperty _propertyShape;
		private readonly RuntimeProperty _propertyHsv;
		private readonly RuntimeProperty _propertyActionPadParent;
		private readonly RuntimeProperty _propertyParentID;
		private readonly RuntimeProperty _propertyID;
		private readonly RuntimeProperty _propertyTag;
		private readonly RuntimeProperty _propertySettings;
		private readonly RuntimeProperty _propertyLastUpdated;
		private readonly RuntimeProperty _propertyPosition;
		private readonly RuntimeProperty _propertySize;
		private readonly RuntimeProperty _propertyVisible;
		private readonly RuntimeProperty _propertyZIndex;
		private readonly RuntimeProperty _propertyMappingTo;

		/// <summary>
		/// Every property handle is looked up once, here, by its exact identifier string. Renaming
		/// an identifier on the content side means changing the matching string here too, because
		/// nothing checks the two against each other when this compiles.
		/// </summary>
		public ActionPadColorPickerControl(RuntimeContentObject runtimeContentObject) {
			_runtimeContentObject = runtimeContentObject;
			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			_propertyColor = _runtimeContentObject.FindPropertyByIdentifier("Color");
			_propertyBackground = _runtimeContentObject.FindPropertyByIdentifier("Background");
			_propertyShape = _runtimeContentObject.FindPropertyByIdentifier("Shape");
			_propertyHsv = _runtimeContentObject.FindPropertyByIdentifier("Hsv");
			_propertyActionPadParent = _runtimeContentObject.FindPropertyByIdentifier("ActionPadParent");
			_propertyParentID = _runtimeContentObject.FindPropertyByIdentifier("ParentID");
			_propertyID = _runtimeContentObject.FindPropertyByIdentifier("ID");
			_propertyTag = _runtimeContentObject.FindPropertyByIdentifier("Tag");
			_propertySettings = _runtimeContentObject.FindPropertyByIdentifier("Settings");
			_propertyLastUpdated = _runtimeContentObject.FindPropertyByIdentifier("LastUpdated");
			_propertyPosition = _runtimeContentObject.FindPropertyByIdentifier("Position");
			_propertySize = _runtimeContentObject.FindPropertyByIdentifier("Size");
			_propertyVisible = _runtimeContentObject.FindPropertyByIdentifier("Visible");
			_propertyZIndex = _runtimeContentObject.FindPropertyByIdentifier("ZIndex");
			_propertyMappingTo = _runtimeContentObject.FindPropertyByIdentifier("MappingTo");
		}

		public RuntimeContentObject RuntimeContentObject {
			get { return _runtimeContentObject; }
		}

		public string Identifier {
			// Reference-type casts like this one return null when the stored value is null. They
			// only throw when the stored value has a different type.
			get { return (string)_propertyIdentifier.Value; }
		}

		public string DisplayName {
			get { return (string)_propertyDisplayName.Value; }
		}

		public ProPhotoColor Color {
			get { return (ProPhotoColor)_propertyColor.Value; }
			// The setter passes the value straight to the property handle with no range or null
			// check. Any validation or change notification depends on the handle, not on this
			// wrapper.
			set { _propertyColor.Value = value; }
		}

		public ProPhotoGradient Background {
			get { return (ProPhotoGradient)_propertyBackground.Value; }
			set { _propertyBackground.Value = value; }
		}

		public ApColorPickerShapeMode Shape {
			get { return (ApColorPickerShapeMode)_propertyShape.Value; }
			set { _propertyShape.Value = value; }
		}

		public string Hsv {
			get { return (string)_propertyHsv.Value; }
			set { _propertyHsv.Value = value; }
		}

		/// <summary>
		/// This property can be both read and set, while ParentID below is read-only. Assigning a
		/// new parent here changes only what the ActionPadParent property holds; this wrapper does
		/// not touch ParentID.
		/// </summary>
		public RuntimeContentObject ActionPadParent {
			get { return (RuntimeContentObject)_propertyActionPadParent.Value; }
			set { _propertyActionPadParent.Value = value; }
		}

		public string ParentID {
			get { return (string)_propertyParentID.Value; }
		}

		public string ID {
			get { return (string)_propertyID.Value; }
		}

		public string Tag {
			get { return (string)_propertyTag.Value; }
		}

		public string Settings {
			get { return (string)_propertySettings.Value; }
			set { _propertySettings.Value = value; }
		}

		public int LastUpdated {
			// Unboxing needs the stored object to be exactly an int. A null or a value of any
			// other type makes this getter throw instead of returning a default.
			get { return (int)_propertyLastUpdated.Value; }
			set { _propertyLastUpdated.Value = value; }
		}

		public Size2D Position {
			get { return (Size2D)_propertyPosition.Value; }
			set { _propertyPosition.Value = value; }
		}

		public Size2D Size {
			get { return (Size2D)_propertySize.Value; }
			set { _propertySize.Value = value; }
		}

		public bool Visible {
			// The unboxing cast throws if the stored value is null or is not a bool. A script that
			// checks visibility therefore depends on the content object always holding a real bool
			// here.
			get { return (bool)_propertyVisible.Value; }
			set { _propertyVisible.Value = value; }
		}

		public int ZIndex{
			get { return (int)_propertyZIndex.Value; }
			set { _propertyZIndex.Value = value; }
		}

		public ColorActionObject MappingTo {
			get { return (ColorActionObject)_propertyMappingTo.Value; }
			set { _propertyMappingTo.Value = value; }
		}
		
		/// <summary>
		/// This returns the same object as the RuntimeContentObject property. The two members give
		/// identical results, so callers can use either one.
		/// </summary>
		public RuntimeContentObject GetRuntimeContentObject() {
			return _runtimeContentObject;
		}
	}


	/// <summary>
	/// Wheel variant of the colour picker. It has the same members as ActionPadColorPickerControl
	/// plus ShowPreview, BorderColor and RingWidth, and its constructor looks up the same
	/// identifier strings, so shared identifiers must stay in step across both classes.
	/// </summary>
	public class ActionPadColorPickerWheelControl : IActionPadColorPickerWheelControl {
		private readonly RuntimeContentObject _runtimeContentObject;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		private readonly RuntimeProperty _propertyColor;
		private readonly RuntimeProperty _propertyBackground;
		private readonly RuntimeProperty _propertyShape;
		private readonly RuntimeProperty _propertyHsv;
		private readonly RuntimeProperty _propertyShowPreview;
		private readonly RuntimeProperty _propertyBorderColor;
		private readonly RuntimeProperty _propertyRingWidth;
		private readonly RuntimeProperty _propertyActionPadParent;
		private readonly RuntimeProperty _propertyParentID;
		private readonly RuntimeProperty _propertyID;
		private readonly RuntimeProperty _propertyTag;
		private readonly RuntimeProperty _propertySettings;
		private readonly RuntimeProperty _propertyLastUpdated;
		private readonly RuntimeProperty _propertyPosition;
		private readonly RuntimeProperty _propertySize;
		private readonly RuntimeProperty _propertyVisible;
		private readonly RuntimeProperty _propertyZIndex;
		private readonly RuntimeProperty _propertyMappingTo;

		/// <summary>
		/// The lookups follow the same order as the field list. Order does not matter for
		/// correctness, because each lookup is independent of the others.
		/// </summary>
		public ActionPadColorPickerWheelControl(RuntimeContentObject runtimeContentObject) {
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
			_propertyActionPadParent = _runtimeContentObject.FindPropertyByIdentifier("ActionPadParent");
			_propertyParentID = _runtimeContentObject.FindPropertyByIdentifier("ParentID");
			_propertyID = _runtimeContentObject.FindPropertyByIdentifier("ID");
			_propertyTag = _runtimeContentObject.FindPropertyByIdentifier("Tag");
			_propertySettings = _runtimeContentObject.FindPropertyByIdentifier("Settings");
			_propertyLastUpdated = _runtimeContentObject.FindPropertyByIdentifier("LastUpdated");
			_propertyPosition = _runtimeContentObject.FindPropertyByIdentifier("Position");
			_propertySize = _runtimeContentObject.FindPropertyByIdentifier("Size");
			_propertyVisible = _runtimeContentObject.FindPropertyByIdentifier("Visible");
			_propertyZIndex = _runtimeContentObject.FindPropertyByIdentifier("ZIndex");
			_propertyMappingTo = _runtimeContentObject.FindPropertyByIdentifier("MappingTo");
		}

		public RuntimeContentObject RuntimeContentObject {
			get { return _runtimeContentObject; }
		}

		public string Identifier {
			get { return (string)_propertyIdentifier.Value; }
		}

		public string DisplayName {
			get { return (string)_propertyDisplayName.Value; }
		}

		public ProPhotoColor Color {
			get { return (ProPhotoColor)_propertyColor.Value; }
			set { _propertyColor.Value = value; }
		}

		public ProPhotoGradient Background {
			get { return (ProPhotoGradient)_propertyBackground.Value; }
			set { _propertyBackground.Value = value; }
		}

		public ApColorPickerShapeMode Shape {
			get { return (ApColorPickerShapeMode)_propertyShape.Value; }
			set { _propertyShape.Value = value; }
		}

		public string Hsv {
			get { return (string)_propertyHsv.Value; }
			set { _propertyHsv.Value = value; }
		}

		public bool ShowPreview {
			get { return (bool)_propertyShowPreview.Value; }
			set { _propertyShowPreview.Value = value; }
		}

		public ProPhotoColor BorderColor {
			get { return (ProPhotoColor)_propertyBorderColor.Value; }
			set { _propertyBorderColor.Value = value; }
		}

		public int RingWidth {
			// RingWidth is stored as a boxed int and is read and written without bounds. A zero or
			// negative width reaches the content object unchanged.
			get { return (int)_propertyRingWidth.Value; }
			set { _propertyRingWidth.Value = value; }
		}

		public RuntimeContentObject ActionPadParent {
			get { return (RuntimeContentObject)_propertyActionPadParent.Value; }
			set { _propertyActionPadParent.Value = value; }
		}

		public string ParentID {
			get { return (string)_propertyParentID.Value; }
		}

		public string ID {
			get { return (string)_propertyID.Value; }
		}

		public string Tag {
			get { return (string)_propertyTag.Value; }
		}

		public string Settings {
			get { return (string)_propertySettings.Value; }
			set { _propertySettings.Value = value; }
		}

		public int LastUpdated {
			get { return (int)_propertyLastUpdated.Value; }
			set { _propertyLastUpdated.Value = value; }
		}

		public Size2D Position {
			get { return (Size2D)_propertyPosition.Value; }
			set { _propertyPosition.Value = value; }
		}

		public Size2D Size {
			get { return (Size2D)_propertySize.Value; }
			set { _propertySize.Value = value; }
		}

		public bool Visible {
			get { return (bool)_propertyVisible.Value; }
			set { _propertyVisible.Value = value; }
		}

		public int ZIndex {
			get { return (int)_propertyZIndex.Value; }
			set { _propertyZIndex.Value = value; }
		}

		public ColorActionObject MappingTo {
			get { return (ColorActionObject)_propertyMappingTo.Value; }
			set { _propertyMappingTo.Value = value; }
		}

		public RuntimeContentObject GetRuntimeContentObject() {
			return _runtimeContentObject;
		}
	}
#endif


	/// <summary>
	/// Text entry wrapper. Unlike the colour pickers it has no MappingTo property, so this control
	/// carries no linked colour action. It adds text, font, alignment, colours and input behaviour
	/// settings.
	/// </summary>
	public class ActionPadEditTextControl : IActionPadEditTextControl {
		private readonly RuntimeContentObject _runtimeContentObject;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		private readonly RuntimeProperty _propertyText;
		private readonly RuntimeProperty _propertyGet;
		private readonly RuntimeProperty _propertyClear;
		private readonly RuntimeProperty _propertyBackgroundColor;
		private readonly RuntimeProperty _propertyTextColor;
		private readonly RuntimeProperty _propertyBorderColor;
		private readonly RuntimeProperty _propertyBoldText;
		private readonly RuntimeProperty _propertyItalicText;
		private readonly RuntimeProperty _propertyFont;
		private readonly RuntimeProperty _propertyTextHorizontalAlignment;
		private readonly RuntimeProperty _propertyTextVerticalAlignment;
		private readonly RuntimeProperty _propertyMultiLine;
		private readonly RuntimeProperty _propertyAcceptEnterKey;
		private readonly RuntimeProperty _propertyFontSize;
		private readonly RuntimeProperty _propertyActionPadParent;
		private readonly RuntimeProperty _propertyParentID;
		private readonly RuntimeProperty _propertyID;
		private readonly RuntimeProperty _propertyTag;
		private readonly RuntimeProperty _propertySettings;
		private readonly RuntimeProperty _propertyLastUpdated;
		private readonly RuntimeProperty _propertyPosition;
		private readonly RuntimeProperty _propertySize;
		private readonly RuntimeProperty _propertyVisible;
		private readonly RuntimeProperty _propertyZIndex;

		public ActionPadEditTextControl(RuntimeContentObject runtimeContentObject) {
			_runtimeContentObject = runtimeContentObject;
			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			_propertyText = _runtimeContentObject.FindPropertyByIdentifier("Text");
			// The Get and Clear values are handled as plain ints with no logic attached. Whatever
			// they trigger depends on how the content object reacts when the value changes, not on
			// this wrapper.
			_propertyGet = _runtimeContentObject.FindPropertyByIdentifier("Get");
			_propertyClear = _runtimeContentObject.FindPropertyByIdentifier("Clear");
			_propertyBackgroundColor = _runtimeContentObject.FindPropertyByIdentifier("BackgroundColor");
			_propertyTextColor = _runtimeContentObject.FindPropertyByIdentifier("TextColor");
			_propertyBorderColor = _runtimeContentObject.FindPropertyByIdentifier("BorderColor");
			_propertyBoldText = _runtimeContentObject.FindPropertyByIdentifier("BoldText");
			_propertyItalicText = _runtimeContentObject.FindPropertyByIdentifier("ItalicText");
			_propertyFont = _runtimeContentObject.FindPropertyByIdentifier("Font");
			_propertyTextHorizontalAlignment = _runtimeContentObject.FindPropertyByIdentifier("TextHorizontalAlignment");
			_propertyTextVerticalAlignment = _runtimeContentObject.FindPropertyByIdentifier("TextVerticalAlignment");
			_propertyMultiLine = _runtimeContentObject.FindPropertyByIdentifier("MultiLine");
			_propertyAcceptEnterKey = _runtimeContentObject.FindPropertyByIdentifier("AcceptEnterKey");
			_propertyFontSize = _runtimeContentObject.FindPropertyByIdentifier("FontSize");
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
		}

		public RuntimeContentObject RuntimeContentObject {
			get { return _runtimeContentObject; }
		}

		public string Identifier {
			get { return (string)_propertyIdentifier.Value; }
		}

		public string DisplayName {
			get { return (string)_propertyDisplayName.Value; }
		}

		/// <summary>
		/// Strings are stored as given. A null text is passed through, and reading it back returns
		/// null rather than an empty string.
		/// </summary>
		public string Text {
			get { return (string)_propertyText.Value; }
			set { _propertyText.Value = value; }
		}

		public int Get {
			// The value is unboxed to int, so a stored value of null or of another numeric type
			// such as long throws here.
			get { return (int)_propertyGet.Value; }
			set { _propertyGet.Value = value; }
		}

		public int Clear {
			get { return (int)_propertyClear.Value; }
			set { _propertyClear.Value = value; }
		}

		/// <summary>
		/// Here the background is a gradient type while the text and border colours are single
		/// colours. Assigning a colour where a gradient is expected does not compile, because each
		/// setter takes its own type.
		/// </summary>
		public ProPhotoGradient BackgroundColor {
			get { return (ProPhotoGradient)_propertyBackgroundColor.Value; }
			set { _propertyBackgroundColor.Value = value; }
		}

		public ProPhotoColor TextColor {
			get { return (ProPhotoColor)_propertyTextColor.Value; }
			set { _propertyTextColor.Value = value; }
		}

		public ProPhotoColor BorderColor {
			get { return (ProPhotoColor)_propertyBorderColor.Value; }
			set { _propertyBorderColor.Value = value; }
		}

		public bool BoldText {
			get { return (bool)_propertyBoldText.Value; }
			set { _propertyBoldText.Value = value; }
		}

		public bool ItalicText {
			get { return (bool)_propertyItalicText.Value; }
			set { _propertyItalicText.Value = value; }
		}

		public string Font {
			get { return (string)_propertyFont.Value; }
			set { _propertyFont.Value = value; }
		}

		public ApHorizontalAlignmentMode TextHorizontalAlignment {
			get { return (ApHorizontalAlignmentMode)_propertyTextHorizontalAlignment.Value; }
			set { _propertyTextHorizontalAlignment.Value = value; }
		}

		public ApVerticalAlignmentMode TextVerticalAlignment {
			get { return (ApVerticalAlignmentMode)_propertyTextVerticalAlignment.Value; }
			set { _propertyTextVerticalAlignment.Value = value; }
		}

		public bool MultiLine {
			get { return (bool)_propertyMultiLine.Value; }
			set { _propertyMultiLine.Value = value; }
		}

		public bool AcceptEnterKey {
			get { return (bool)_propertyAcceptEnterKey.Value; }
			set { _propertyAcceptEnterKey.Value = value; }
		}

		public int FontSize {
			// FontSize is an int with no range check, so a size of zero or below is stored as is.
			get { return (int)_propertyFontSize.Value; }
			set { _propertyFontSize.Value = value; }
		}

		public RuntimeContentObject ActionPadParent {
			get { return (RuntimeContentObject)_propertyActionPadParent.Value; }
			set { _propertyActionPadParent.Value = value; }
		}

		public string ParentID {
			get { return (string)_propertyParentID.Value; }
		}

		public string ID {
			get { return (string)_propertyID.Value; }
		}

		public string Tag {
			get { return (string)_propertyTag.Value; }
		}

		public string Settings {
			get { return (string)_propertySettings.Value; }
			set { _propertySettings.Value = value; }
		}

		public System.DateTime LastUpdated {
			get { return (System.DateTime)_propertyLastUpdated.Value; }
			set { _propertyLastUpdated.Value = value; }
		}

		public Size2D Position {
			// Position and Size use the same Size2D type. Swapping the two arguments still
			// compiles, so only the property name tells which one is being set.
			get { return (Size2D)_propertyPosition.Value; }
			set { _propertyPosition.Value = value; }
		}

		public Size2D Size {
			get { return (Size2D)_propertySize.Value; }
			set { _propertySize.Value = value; }
		}

		public bool Visible {
			get { return (bool)_propertyVisible.Value; }
			set { _propertyVisible.Value = value; }
		}

		public int ZIndex {
			// ZIndex is stored as an int without limits. Ordering among sibling controls is
			// decided by whatever reads this value, not by this wrapper.
			get { return (int)_propertyZIndex.Value; }
			set { _propertyZIndex.Value = value; }
		}

		public RuntimeContentObject GetRuntimeContentObject() {
			return _runtimeContentObject;
		}
	}

}
