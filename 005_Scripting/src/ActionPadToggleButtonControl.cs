/*
 * Presents a runtime content object to scripts as a typed toggle-button control. It covers
 * identity, layout, text styling and separate active and inactive appearance settings. The
 * constructor resolves every named property once and caches its handle. Each accessor after that
 * only casts the handle's Value on get, or assigns it on set. No state is kept in the wrapper, and
 * no member derives from another or validates its input, so related values stay in step only if
 * callers update them together.
 */
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using log4net;

namespace Scripting
{
/// <summary>
/// One instance serves every listed interface, and each interface is answered by the same cached
/// handles.
/// </summary>
public class ActionPadToggleButtonControl : IActionPadToggleButtonControl, IActionPadButtonSettings, IActionPadControl, IActionPadBasic, IActionPadRect, IActionPadTextSettings, IActionPadBackgroundImage, IActionPadImageAlignment, IRuntimeContentObject
{
	/// <summary>
	/// The wrapped object, returned unchanged by the RuntimeContentObject property and by
	/// GetRuntimeContentObject.
	/// </summary>
	private readonly RuntimeContentObject _runtimeContentObject;

	/// <summary>
	/// Each handle is assigned exactly once, in the constructor, and is never replaced, so a
	/// wrapper always reflects the object it was built with.
	/// </summary>
	private readonly RuntimeProperty _propertyIdentifier;
	private readonly RuntimeProperty _propertyDisplayName;
	private readonly RuntimeProperty _propertyToggleOnOff;
	private readonly RuntimeProperty _propertyToggleOnOffV2;
	private readonly RuntimeProperty _propertyButtonText;
	private readonly RuntimeProperty _propertyActiveButtonText;
	private readonly RuntimeProperty _propertyState;
	private readonly RuntimeProperty _propertyFont;
	private readonly RuntimeProperty _propertyFontSize;
	private readonly RuntimeProperty _propertyButtonShape;
	private readonly RuntimeProperty _propertyActiveBackgroundColor;
	private readonly RuntimeProperty _propertyInactiveBackgroundColor;
	private readonly RuntimeProperty _propertyBorderColor;
	private readonly RuntimeProperty _propertyPreview;
	private readonly RuntimeProperty _propertyEnable;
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
	private readonly RuntimeProperty _propertyBoldText;
	private readonly RuntimeProperty _propertyItalicText;
	private readonly RuntimeProperty _propertyActiveTextColor;
	private readonly RuntimeProperty _propertyInactiveTextColor;
	private readonly RuntimeProperty _propertyTextHorizontalAlignment;
	private readonly RuntimeProperty _propertyTextVerticalAlignment;
	private readonly RuntimeProperty _propertyTextLineFormat;
	private readonly RuntimeProperty _propertyTextPadding;
	private readonly RuntimeProperty _propertyToolTip;
	private readonly RuntimeProperty _propertyTextEndEllipsis;
	private readonly RuntimeProperty _propertyActiveBackgroundImage;
	private readonly RuntimeProperty _propertyInactiveBackgroundImage;
	private readonly RuntimeProperty _propertyActiveImageHorizontalAlignment;
	private readonly RuntimeProperty _propertyActiveImageVerticalAlignment;
	private readonly RuntimeProperty _propertyActiveImageArrangement;
	private readonly RuntimeProperty _propertyInactiveImageHorizontalAlignment;
	private readonly RuntimeProperty _propertyInactiveImageVerticalAlignment;
	private readonly RuntimeProperty _propertyInactiveImageArrangement;

	public ActionPadToggleButtonControl(RuntimeContentObject runtimeContentObject)
	{
		_runtimeContentObject = runtimeContentObject;

		// Each of the 43 fields gets exactly one lookup here. If a lookup returns null, the object
		// is still constructed and the failure is deferred until that member is first accessed.
		_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
		_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
		// ToggleOnOff and ToggleOnOffV2 are stored under separate identifiers. Setting one here
		// does not change the other.
		_propertyToggleOnOff = _runtimeContentObject.FindPropertyByIdentifier("ToggleOnOff");
		_propertyToggleOnOffV2 = _runtimeContentObject.FindPropertyByIdentifier("ToggleOnOffV2");
		// The identifier strings often differ from the C# names. For example, ButtonText reads
		// "Text" and ButtonShape reads "Shape", so renaming a member must not change its string.
		_propertyButtonText = _runtimeContentObject.FindPropertyByIdentifier("Text");
		_propertyActiveButtonText = _runtimeContentObject.FindPropertyByIdentifier("ActiveText");
		_propertyState = _runtimeContentObject.FindPropertyByIdentifier("State");
		_propertyFont = _runtimeContentObject.FindPropertyByIdentifier("Font");
		_propertyFontSize = _runtimeContentObject.FindPropertyByIdentifier("FontSize");
		_propertyButtonShape = _runtimeContentObject.FindPropertyByIdentifier("Shape");
		// The background colour members map to "ActiveBackground" and "InactiveBackground",
		// without the word Color.
		_propertyActiveBackgroundColor = _runtimeContentObject.FindPropertyByIdentifier("ActiveBackground");
		_propertyInactiveBackgroundColor = _runtimeContentObject.FindPropertyByIdentifier("InactiveBackground");
		_propertyBorderColor = _runtimeContentObject.FindPropertyByIdentifier("BorderColor");
		_propertyPreview = _runtimeContentObject.FindPropertyByIdentifier("Preview");
		_propertyEnable = _runtimeContentObject.FindPropertyByIdentifier("Enable");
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
		_propertyBoldText = _runtimeContentObject.FindPropertyByIdentifier("Bold");
		_propertyItalicText = _runtimeContentObject.FindPropertyByIdentifier("Italic");
		_propertyActiveTextColor = _runtimeContentObject.FindPropertyByIdentifier("ActiveTextColor");
		_propertyInactiveTextColor = _runtimeContentObject.FindPropertyByIdentifier("InactiveTextColor");
		// Shortened identifiers: TextHorizontalAlignment is "TextAlignH", TextLineFormat is
		// "LineFormat" and TextEndEllipsis is "Ellipsis".
		_propertyTextHorizontalAlignment = _runtimeContentObject.FindPropertyByIdentifier("TextAlignH");
		_propertyTextVerticalAlignment = _runtimeContentObject.FindPropertyByIdentifier("TextAlignV");
		_propertyTextLineFormat = _runtimeContentObject.FindPropertyByIdentifier("LineFormat");
		_propertyTextPadding = _runtimeContentObject.FindPropertyByIdentifier("TextPadding");
		_propertyToolTip = _runtimeContentObject.FindPropertyByIdentifier("ToolTip");
		_propertyTextEndEllipsis = _runtimeContentObject.FindPropertyByIdentifier("Ellipsis");
		_propertyActiveBackgroundImage = _runtimeContentObject.FindPropertyByIdentifier("ActiveBackgroundImage");
		_propertyInactiveBackgroundImage = _runtimeContentObject.FindPropertyByIdentifier("InactiveBackgroundImage");
		// Each image arrangement member maps to a "...Style" identifier. The active and inactive
		// sets are looked up separately and stay independent.
		_propertyActiveImageHorizontalAlignment = _runtimeContentObject.FindPropertyByIdentifier("ActiveBackgroundImageHAlign");
		_propertyActiveImageVerticalAlignment = _runtimeContentObject.FindPropertyByIdentifier("ActiveBackgroundImageVAlign");
		_propertyActiveImageArrangement = _runtimeContentObject.FindPropertyByIdentifier("ActiveBackgroundImageStyle");
		_propertyInactiveImageHorizontalAlignment = _runtimeContentObject.FindPropertyByIdentifier("InactiveBackgroundImageHAlign");
		_propertyInactiveImageVerticalAlignment = _runtimeContentObject.FindPropertyByIdentifier("InactiveBackgroundImageVAlign");
		_propertyInactiveImageArrangement = _runtimeContentObject.FindPropertyByIdentifier("InactiveBackgroundImageStyle");
	}

	public RuntimeContentObject RuntimeContentObject
	{
		get { return _runtimeContentObject; }
	}

	/// <summary>
	/// Identifier and DisplayName are read-only here, as are ParentID, ID and Tag further down.
	/// </summary>
	public string Identifier
	{
		get { return (string)_propertyIdentifier.Value; }
	}
	public string DisplayName
	{
		get { return (string)_propertyDisplayName.Value; }
	}
	public bool ToggleOnOff
	{
		// The bool unbox throws NullReferenceException if Value is null, and InvalidCastException
		// if it holds another type. The int, DateTime and enum members below behave the same way.
		get { return (bool)_propertyToggleOnOff.Value; }
		set { _propertyToggleOnOff.Value = value; }
	}
	public ApToggleState ToggleOnOffV2
	{
		// The tri-state-style ApToggleState is written and read only through this member and has
		// no link to the bool ToggleOnOff.
		get { return (ApToggleState)_propertyToggleOnOffV2.Value; }
		set { _propertyToggleOnOffV2.Value = value; }
	}
	public string ButtonText
	{
		get { return (string)_propertyButtonText.Value; }
		set { _propertyButtonText.Value = value; }
	}
	public string ActiveButtonText
	{
		get { return (string)_propertyActiveButtonText.Value; }
		set { _propertyActiveButtonText.Value = value; }
	}
	public StateActionObject State
	{
		// StateActionObject is a reference cast, so a null Value comes back as null instead of
		// throwing as the value-typed members do.
		get { return (StateActionObject)_propertyState.Value; }
		set { _propertyState.Value = value; }
	}
	public string Font
	{
		get { return (string)_propertyFont.Value; }
		set { _propertyFont.Value = value; }
	}
	public int FontSize
	{
		// The setter passes any int through unchanged, including zero or negative sizes; no range
		// is enforced here.
		get { return (int)_propertyFontSize.Value; }
		set { _propertyFontSize.Value = value; }
	}
	public ApShapeMode ButtonShape
	{
		get { return (ApShapeMode)_propertyButtonShape.Value; }
		set { _propertyButtonShape.Value = value; }
	}
	public Torverex.Scripting.Compatibility.ProPhotoGradient ActiveBackgroundColor
	{
		// The active and inactive gradients are separate values. Changing one leaves the other as
		// it was.
		get { return (Torverex.Scripting.Compatibility.ProPhotoGradient)_propertyActiveBackgroundColor.Value; }
		set { _propertyActiveBackgroundColor.Value = value; }
	}
	public Torverex.Scripting.Compatibility.ProPhotoGradient InactiveBackgroundColor
	{
		get { return (Torverex.Scripting.Compatibility.ProPhotoGradient)_propertyInactiveBackgroundColor.Value; }
		set { _propertyInactiveBackgroundColor.Value = value; }
	}
	public Torverex.Scripting.Compatibility.ProPhotoColor BorderColor
	{
		get { return (Torverex.Scripting.Compatibility.ProPhotoColor)_propertyBorderColor.Value; }
		set { _propertyBorderColor.Value = value; }
	}
	public ApPreviewMode Preview
	{
		get { return (ApPreviewMode)_propertyPreview.Value; }
		set { _propertyPreview.Value = value; }
	}
	public bool Enable
	{
		get { return (bool)_propertyEnable.Value; }
		set { _propertyEnable.Value = value; }
	}
	public RuntimeContentObject ActionPadParent
	{
		// ActionPadParent is assignable, but ParentID has no setter. Assigning a new parent object
		// here does not rewrite the stored ParentID string.
		get { return (RuntimeContentObject)_propertyActionPadParent.Value; }
		set { _propertyActionPadParent.Value = value; }
	}
	public string ParentID
	{
		get { return (string)_propertyParentID.Value; }
	}
	public string ID
	{
		get { return (string)_propertyID.Value; }
	}
	public string Tag
	{
		get { return (string)_propertyTag.Value; }
	}
	public string Settings
	{
		get { return (string)_propertySettings.Value; }
		set { _propertySettings.Value = value; }
	}
	public System.DateTime LastUpdated
	{
		get { return (System.DateTime)_propertyLastUpdated.Value; }
		set { _propertyLastUpdated.Value = value; }
	}
	/// <summary>
	/// Position and Size share the Size2D type, so a value of one can be assigned to the other
	/// without a compile error.
	/// </summary>
	public Torverex.Scripting.Compatibility.Size2D Position
	{
		get { return (Torverex.Scripting.Compatibility.Size2D)_propertyPosition.Value; }
		set { _propertyPosition.Value = value; }
	}
	public Torverex.Scripting.Compatibility.Size2D Size
	{
		get { return (Torverex.Scripting.Compatibility.Size2D)_propertySize.Value; }
		set { _propertySize.Value = value; }
	}
	public bool Visible
	{
		get { return (bool)_propertyVisible.Value; }
		set { _propertyVisible.Value = value; }
	}
	public int ZIndex
	{
		get { return (int)_propertyZIndex.Value; }
		set { _propertyZIndex.Value = value; }
	}
	public bool BoldText
	{
		// BoldText and ItalicText are independent flags, so both can be true at once.
		get { return (bool)_propertyBoldText.Value; }
		set { _propertyBoldText.Value = value; }
	}
	public bool ItalicText
	{
		get { return (bool)_propertyItalicText.Value; }
		set { _propertyItalicText.Value = value; }
	}
	public Torverex.Scripting.Compatibility.ProPhotoColor ActiveTextColor
	{
		get { return (Torverex.Scripting.Compatibility.ProPhotoColor)_propertyActiveTextColor.Value; }
		set { _propertyActiveTextColor.Value = value; }
	}
	public Torverex.Scripting.Compatibility.ProPhotoColor InactiveTextColor
	{
		get { return (Torverex.Scripting.Compatibility.ProPhotoColor)_propertyInactiveTextColor.Value; }
		set { _propertyInactiveTextColor.Value = value; }
	}
	public ApHorizontalAlignmentMode TextHorizontalAlignment
	{
		// The horizontal and vertical alignment enum types are reused by the image alignment
		// members below. Text and image alignment are still stored under different identifiers.
		get { return (ApHorizontalAlignmentMode)_propertyTextHorizontalAlignment.Value; }
		set { _propertyTextHorizontalAlignment.Value = value; }
	}
	public ApVerticalAlignmentMode TextVerticalAlignment
	{
		get { return (ApVerticalAlignmentMode)_propertyTextVerticalAlignment.Value; }
		set { _propertyTextVerticalAlignment.Value = value; }
	}
	public ApLineFormatMode TextLineFormat
	{
		get { return (ApLineFormatMode)_propertyTextLineFormat.Value; }
		set { _propertyTextLineFormat.Value = value; }
	}
	/// <summary>
	/// TextPadding is stored as a Thickness2D, passed through as is, with no check on its
	/// components.
	/// </summary>
	public Torverex.Scripting.Compatibility.Thickness2D TextPadding
	{
		get { return (Torverex.Scripting.Compatibility.Thickness2D)_propertyTextPadding.Value; }
		set { _propertyTextPadding.Value = value; }
	}
	public string ToolTip
	{
		get { return (string)_propertyToolTip.Value; }
		set { _propertyToolTip.Value = value; }
	}
	public bool TextEndEllipsis
	{
		// TextEndEllipsis and TextLineFormat are stored separately. No rule here makes one depend
		// on the other.
		get { return (bool)_propertyTextEndEllipsis.Value; }
		set { _propertyTextEndEllipsis.Value = value; }
	}
	public ApHorizontalAlignmentMode ActiveImageHorizontalAlignment
	{
		// Active image alignment and arrangement form their own set of three values, next to the
		// inactive set that follows. Set both if the two states should look alike.
		get { return (ApHorizontalAlignmentMode)_propertyActiveImageHorizontalAlignment.Value; }
		set { _propertyActiveImageHorizontalAlignment.Value = value; }
	}
	public ApVerticalAlignmentMode ActiveImageVerticalAlignment
	{
		get { return (ApVerticalAlignmentMode)_propertyActiveImageVerticalAlignment.Value; }
		set { _propertyActiveImageVerticalAlignment.Value = value; }
	}
	public ApArrangementMode ActiveImageArrangement
	{
		get { return (ApArrangementMode)_propertyActiveImageArrangement.Value; }
		set { _propertyActiveImageArrangement.Value = value; }
	}
	public ApHorizontalAlignmentMode InactiveImageHorizontalAlignment
	{
		get { return (ApHorizontalAlignmentMode)_propertyInactiveImageHorizontalAlignment.Value; }
		set { _propertyInactiveImageHorizontalAlignment.Value = value; }
	}
	public ApVerticalAlignmentMode InactiveImageVerticalAlignment
	{
		get { return (ApVerticalAlignmentMode)_propertyInactiveImageVerticalAlignment.Value; }
		set { _propertyInactiveImageVerticalAlignment.Value = value; }
	}
	public ApArrangementMode InactiveImageArrangement
	{
		get { return (ApArrangementMode)_propertyInactiveImageArrangement.Value; }
		set { _propertyInactiveImageArrangement.Value = value; }
	}

	public RuntimeContentObject GetRuntimeContentObject()
	{
		// Returns the same instance as the RuntimeContentObject property, for callers that go
		// through the IRuntimeContentObject interface.
		return _runtimeContentObject;
	}

}
}
