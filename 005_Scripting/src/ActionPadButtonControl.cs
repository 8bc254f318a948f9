using System;
using Torverex.Content;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.Scripting;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    /// <summary>
    /// Action Pad Button Control Object Class.
    /// </summary>
    public class ActionPadButtonControl: IActionPadButtonControl, IRuntimeContentObject
    {
        /// <summary>
        /// This is the one content object this wrapper reads and writes. Every handle below belongs
        /// to it, and the field is never replaced after construction.
        /// </summary>
        private readonly RuntimeContentObject _runtimeContentObject;
        /// <summary>
        /// Each handle stays fixed for the life of the wrapper. Accessors read and write the
        /// handle's Value directly, so a change made by a script shows up at once for anyone else
        /// using the same content object.
        /// </summary>
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyPressOrRelease;
        private readonly RuntimeProperty _propertyGoToSpecialPage;
        private readonly RuntimeProperty _propertyGoToPage;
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


        /// <summary>
        /// Initializes a new instance of the <see cref="ActionPadButtonControl" /> class.
        /// </summary>
        /// <param name="runtimeContentObject">Runtime Content Object.</param>
        public ActionPadButtonControl(RuntimeContentObject runtimeContentObject)
        {
            // Every property handle is looked up once, here, by its exact name, so the getters and
            // setters below never search by name again. A name must match the content object's
            // identifier character for character; renaming a string here changes which value a
            // script sees. A null runtimeContentObject fails on the first lookup on the next line,
            // before any field after it is set.
            _runtimeContentObject = runtimeContentObject;
            // The lookups run in declaration order, one per field. None depends on another, so
            // they can be reordered or extended. Each new field needs both its declaration above
            // and its assignment here.
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyPressOrRelease = _runtimeContentObject.FindPropertyByIdentifier("IsPressed");
            _propertyGoToSpecialPage = _runtimeContentObject.FindPropertyByIdentifier("GoToSpecialPage");
            _propertyGoToPage = _runtimeContentObject.FindPropertyByIdentifier("GoToPage");
            _propertyButtonText = _runtimeContentObject.FindPropertyByIdentifier("Text");
            _propertyActiveButtonText = _runtimeContentObject.FindPropertyByIdentifier("ActiveText");
            _propertyState = _runtimeContentObject.FindPropertyByIdentifier("State");
            _propertyFont = _runtimeContentObject.FindPropertyByIdentifier("Font");
            _propertyFontSize = _runtimeContentObject.FindPropertyByIdentifier("FontSize");
            _propertyButtonShape = _runtimeContentObject.FindPropertyByIdentifier("Shape");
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
            _propertyTextHorizontalAlignment = _runtimeContentObject.FindPropertyByIdentifier("TextAlignH");
            _propertyTextVerticalAlignment = _runtimeContentObject.FindPropertyByIdentifier("TextAlignV");
            _propertyTextLineFormat = _runtimeContentObject.FindPropertyByIdentifier("LineFormat");
            _propertyTextPadding = _runtimeContentObject.FindPropertyByIdentifier("TextPadding");
            _propertyToolTip = _runtimeContentObject.FindPropertyByIdentifier("ToolTip");
            _propertyTextEndEllipsis = _runtimeContentObject.FindPropertyByIdentifier("Ellipsis");
            _propertyActiveBackgroundImage = _runtimeContentObject.FindPropertyByIdentifier("ActiveBackgroundImage");
            _propertyInactiveBackgroundImage = _runtimeContentObject.FindPropertyByIdentifier("InactiveBackgroundImage");
            _propertyActiveImageHorizontalAlignment = _runtimeContentObject.FindPropertyByIdentifier("ActiveBackgroundImageHAlign");
            _propertyActiveImageVerticalAlignment = _runtimeContentObject.FindPropertyByIdentifier("ActiveBackgroundImageVAlign");
            _propertyActiveImageArrangement = _runtimeContentObject.FindPropertyByIdentifier("ActiveBackgroundImageStyle");
            _propertyInactiveImageHorizontalAlignment = _runtimeContentObject.FindPropertyByIdentifier("InactiveBackgroundImageHAlign");
            _propertyInactiveImageVerticalAlignment = _runtimeContentObject.FindPropertyByIdentifier("InactiveBackgroundImageVAlign");
            _propertyInactiveImageArrangement = _runtimeContentObject.FindPropertyByIdentifier("InactiveBackgroundImageStyle");
        }

        /// <summary>
        /// Gets the Runtime Content Object.
        /// </summary>
        /// <value>The runtime content object.</value> 
        public RuntimeContentObject RuntimeContentObject
        {
            // This returns the same instance the wrapper was built with, not a copy. Changes made
            // through it bypass the typed accessors below.
            get { return _runtimeContentObject; }
        }

        /// <summary>
        /// The Action Button Identifier property.
        /// </summary>
        public string Identifier
        {
            // This is read-only in the scripting surface, and no setter is offered. The cast
            // expects the stored value to be a string or null; any other type makes it throw.
            get { return ((string)_propertyIdentifier.Value); }
        }
        
        /// <summary>
        /// The Action Button Display Name property.
        /// </summary>
        public string DisplayName
        {
            // This is read-only like Identifier, and a script cannot rename the button through
            // this wrapper.
            get { return ((string)_propertyDisplayName.Value); }
        }
        
        /// <summary>
        /// The Action Button Press Or Release property.
        /// </summary>
        public bool PressOrRelease
        {
            // Unboxing to bool throws if the stored value is null or is not a bool, so a script
            // reading this sees an exception rather than a default.
            get { return ((bool)_propertyPressOrRelease.Value); }
            // The value is stored as given, with no check, and the setter adds no notification of
            // its own.
            set { _propertyPressOrRelease.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Go To Special Page property.
        /// </summary>
        public string GoToSpecialPage
        {
            get { return ((string)_propertyGoToSpecialPage.Value); }
            set { _propertyGoToSpecialPage.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Go To Page property.
        /// </summary>
        public string GoToPage
        {
            get { return ((string)_propertyGoToPage.Value); }
            set { _propertyGoToPage.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Text property.
        /// </summary>
        public string ButtonText
        {
            get { return ((string)_propertyButtonText.Value); }
            set { _propertyButtonText.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Active Button Text property.
        /// </summary>
        public string ActiveButtonText
        {
            get { return ((string)_propertyActiveButtonText.Value); }
            set { _propertyActiveButtonText.Value = value; }
        }
        
        /// <summary>
        /// The Action Button State property.
        /// </summary>
        public StateActionObject State
        {
            // The stored object is returned as is, not a copy. The cast throws if the underlying
            // value holds a different type.
            get { return ((StateActionObject)_propertyState.Value); }
            set { _propertyState.Value = value; }
        }

        /// <summary>
        /// Gets or sets the Action Button font property.
        /// </summary>
        public string Font
        {
            get { return ((string)_propertyFont.Value); }
            set { _propertyFont.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Font Size property.
        /// </summary>
        public int FontSize
        {
            // Unboxing to int throws on null or on any other boxed numeric type, such as a long or
            // a double, even when the number would fit.
            get { return ((int)_propertyFontSize.Value); }
            // No range check is made here, so zero or negative sizes are passed through unchanged.
            set { _propertyFontSize.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Button Shape property.
        /// </summary>
        public ApShapeMode ButtonShape
        {
            // An enum cast from a boxed value needs the exact enum type or its underlying integer
            // type. Any other type throws.
            get { return ((ApShapeMode)_propertyButtonShape.Value); }
            set { _propertyButtonShape.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Active Background Color property.
        /// </summary>
        public ProPhotoGradient ActiveBackgroundColor
        {
            // Both the active and inactive background colours are gradients, while border and text
            // colours below are single colours. Assigning one kind where the other is expected
            // fails at the cast on the next read.
            get { return ((ProPhotoGradient)_propertyActiveBackgroundColor.Value); }
            set { _propertyActiveBackgroundColor.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Inactive Background Color property.
        /// </summary>
        public ProPhotoGradient InactiveBackgroundColor
        {
            get { return ((ProPhotoGradient)_propertyInactiveBackgroundColor.Value); }
            set { _propertyInactiveBackgroundColor.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Border Color property.
        /// </summary>
        public ProPhotoColor BorderColor
        {
            get { return ((ProPhotoColor)_propertyBorderColor.Value); }
            set { _propertyBorderColor.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Preview property.
        /// </summary>
        public ApPreviewMode Preview
        {
            get { return ((ApPreviewMode)_propertyPreview.Value); }
            set { _propertyPreview.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Enable property.
        /// </summary>
        public bool Enable
        {
            get { return ((bool)_propertyEnable.Value); }
            set { _propertyEnable.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Action Pad Parent property.
        /// </summary>
        public RuntimeContentObject ActionPadParent
        {
            // The parent is exposed as a raw content object, not as a wrapper, and the setter
            // stores whatever object it is given.
            get { return ((RuntimeContentObject)_propertyActionPadParent.Value); }
            set { _propertyActionPadParent.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Parent ID property.
        /// </summary>
        public string ParentID
        {
            // ParentID, ID and Tag are read-only here, so a script can read the button's place in
            // the hierarchy but cannot change it through this class.
            get { return ((string)_propertyParentID.Value); }
        }
        
        /// <summary>
        /// The Action Button ID property.
        /// </summary>
        public string ID
        {
            get { return ((string)_propertyID.Value); }
        }
        
        /// <summary>
        /// The Action Button Tag property.
        /// </summary>
        public string Tag
        {
            get { return ((string)_propertyTag.Value); }
        }
        
        /// <summary>
        /// The Action Button Settings property.
        /// </summary>
        public string Settings
        {
            // The settings are a single string passed through as is. The format is not parsed or
            // checked here.
            get { return ((string)_propertySettings.Value); }
            set { _propertySettings.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Last Updated property.
        /// </summary>
        public DateTime LastUpdated
        {
            // This is an int like FontSize, so the same unboxing rule applies: a boxed long or a
            // null throws on read.
            get { return ((DateTime)_propertyLastUpdated.Value); }
            set { _propertyLastUpdated.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Position property.
        /// </summary>
        public Size2D Position
        {
            // Position uses the same Size2D type as Size. Both are read and written whole, so
            // changing one coordinate means assigning a complete new value.
            get { return ((Size2D)_propertyPosition.Value); }
            set { _propertyPosition.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Size property.
        /// </summary>
        public Size2D Size
        {
            get { return ((Size2D)_propertySize.Value); }
            set { _propertySize.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Visible property.
        /// </summary>
        public bool Visible
        {
            // Visible and Enable are separate stored values, and setting one does not change the
            // other here.
            get { return ((bool)_propertyVisible.Value); }
            set { _propertyVisible.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Z Index property.
        /// </summary>
        public int ZIndex
        {
            // The value is stored without bounds, so any int, including negatives, is accepted.
            get { return ((int)_propertyZIndex.Value); }
            set { _propertyZIndex.Value = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ActionPadButtonControl" /> uses bold text.
        /// </summary>
        /// <remarks><c>true</c> if text bold; otherwise <c>false</c>.</remarks>
        public bool BoldText
        {
            // Bold and italic are independent flags. Both may be true at once, and neither is tied
            // to Font.
            get { return ((bool)_propertyBoldText.Value); }
            set { _propertyBoldText.Value = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ActionPadButtonControl" /> uses italic text.
        /// </summary>
        /// <remarks><c>true</c> if text italic; otherwise <c>false</c>.</remarks>
        public bool ItalicText
        {
            get { return ((bool)_propertyItalicText.Value); }
            set { _propertyItalicText.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Active Text Color property.
        /// </summary>
        public ProPhotoColor ActiveTextColor
        {
            // Active and inactive text colours follow the same active/inactive split as the
            // background colours. Which one applies depends on the button's state outside this
            // class.
            get { return ((ProPhotoColor)_propertyActiveTextColor.Value); }
            set { _propertyActiveTextColor.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Inactive Text Color property.
        /// </summary>
        public ProPhotoColor InactiveTextColor
        {
            get { return ((ProPhotoColor)_propertyInactiveTextColor.Value); }
            set { _propertyInactiveTextColor.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Text Horizontal Alignment property.
        /// </summary>
        public ApHorizontalAlignmentMode TextHorizontalAlignment
        {
            get { return ((ApHorizontalAlignmentMode)_propertyTextHorizontalAlignment.Value); }
            set { _propertyTextHorizontalAlignment.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Text Vertical Alignment property.
        /// </summary>
        public ApVerticalAlignmentMode TextVerticalAlignment
        {
            get { return ((ApVerticalAlignmentMode)_propertyTextVerticalAlignment.Value); }
            set { _propertyTextVerticalAlignment.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Text Line Format property.
        /// </summary>
        public ApLineFormatMode TextLineFormat
        {
            get { return ((ApLineFormatMode)_propertyTextLineFormat.Value); }
            set { _propertyTextLineFormat.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Text Padding property.
        /// </summary>
        public Thickness2D TextPadding
        {
            // This is assigned whole like Position and Size, with no check on negative thickness.
            get { return ((Thickness2D)_propertyTextPadding.Value); }
            set { _propertyTextPadding.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Tool Tip property.
        /// </summary>
        public string ToolTip
        {
            get { return ((string)_propertyToolTip.Value); }
            set { _propertyToolTip.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Text End Ellipsis property.
        /// </summary>
        public bool TextEndEllipsis
        {
            // Unboxing to bool throws if the stored value is null or not a bool.
            get { return ((bool)_propertyTextEndEllipsis.Value); }
            set { _propertyTextEndEllipsis.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Active Image Horizontal Alignment property.
        /// </summary>
        /// <value>The active image horizontal alignment.</value>
        public ApHorizontalAlignmentMode ActiveImageHorizontalAlignment
        {
            // The active and inactive image layouts use three values each (horizontal, vertical,
            // arrangement). Each setter changes only its own value, so a layout change made by a
            // script may need several assignments.
            get { return ((ApHorizontalAlignmentMode)_propertyActiveImageHorizontalAlignment.Value); }
            set { _propertyActiveImageHorizontalAlignment.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Active Image Vertical Alignment property.
        /// </summary>
        /// <value>The active image vertical alignment.</value>
        public ApVerticalAlignmentMode ActiveImageVerticalAlignment
        {
            get { return ((ApVerticalAlignmentMode)_propertyActiveImageVerticalAlignment.Value); }
            set { _propertyActiveImageVerticalAlignment.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Active Image Arrangement property.
        /// </summary>
        /// <value>The active image arrangement.</value>
        public ApArrangementMode ActiveImageArrangement
        {
            get { return ((ApArrangementMode)_propertyActiveImageArrangement.Value); }
            set { _propertyActiveImageArrangement.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Inactive Image Horizontal Alignment property.
        /// </summary>
        /// <value>The inactive image horizontal alignment.</value>
        public ApHorizontalAlignmentMode InactiveImageHorizontalAlignment
        {
            get { return ((ApHorizontalAlignmentMode)_propertyInactiveImageHorizontalAlignment.Value); }
            set { _propertyInactiveImageHorizontalAlignment.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Inactive Image Vertical Alignment property.
        /// </summary>
        /// <value>The inactive image vertical alignment.</value>
        public ApVerticalAlignmentMode InactiveImageVerticalAlignment
        {
            get { return ((ApVerticalAlignmentMode)_propertyInactiveImageVerticalAlignment.Value); }
            set { _propertyInactiveImageVerticalAlignment.Value = value; }
        }
        
        /// <summary>
        /// The Action Button Inactive Image Arrangement property.
        /// </summary>
        /// <value>The inactive image arrangement.</value>
        public ApArrangementMode InactiveImageArrangement
        {
            get { return ((ApArrangementMode)_propertyInactiveImageArrangement.Value); }
            set { _propertyInactiveImageArrangement.Value = value; }
        }

        /// <summary>
        /// Gets the Runtime Content Object.
        /// </summary>
        /// <returns>The Runtime Content Object.</returns>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            // This returns the same instance as the RuntimeContentObject property. Both are kept,
            // one for each interface member that asks for it.
            return _runtimeContentObject;
        }
    }
}
