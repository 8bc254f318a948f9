/*
 * Wraps the RuntimeContentObject of a text label control and exposes its text, font, alignment,
 * colours, placement and identity as typed properties. The constructor binds each RuntimeProperty
 * handle once, by a store key that often differs from the C# name. Every getter casts that
 * handle's Value to the declared type, and every setter writes the value back unchanged. The class
 * has no state beyond the object reference and the handles, so reads always show the current
 * stored value.
 */
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    /// <summary>
    /// Label-specific members are read-write; the identity fields Identifier, DisplayName,
    /// ParentID, ID and Tag have only getters.
    /// </summary>
    public class ActionPadLabelControl : IActionPadLabelControl
    {
        #region Properties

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

        /// <summary>
        /// Stored as given; this class does no trimming, wrapping or length checks.
        /// </summary>
        public string Text
        {
            get
            {
                return (string)_propertyText.Value;
            }
            set
            {
                _propertyText.Value = value;
            }
        }

        /// <summary>
        /// A single colour, unlike BackgroundColor, which holds a gradient.
        /// </summary>
        public ProPhotoColor TextColor
        {
            get
            {
                return (ProPhotoColor)_propertyTextColor.Value;
            }
            set
            {
                _propertyTextColor.Value = value;
            }
        }

        /// <summary>
        /// Kept as a string name and not checked against any font list here.
        /// </summary>
        public string Font
        {
            get
            {
                return (string)_propertyFont.Value;
            }
            set
            {
                _propertyFont.Value = value;
            }
        }

        /// <summary>
        /// An int written without range checks, so values such as 0 or negatives are stored as
        /// given.
        /// </summary>
        public int FontSize
        {
            get
            {
                return (int)_propertyFontSize.Value;
            }
            set
            {
                _propertyFontSize.Value = value;
            }
        }

        /// <summary>
        /// Bound to the key "Shape" and cast to ApShapeMode. The fader reads the same key as an
        /// ApSliderShapeMode.
        /// </summary>
        public ApShapeMode Shape
        {
            get
            {
                return (ApShapeMode)_propertyShape.Value;
            }
            set
            {
                _propertyShape.Value = value;
            }
        }

        /// <summary>
        /// Bound to the key "Bold", and ItalicText to "Italic". The two flags are independent and
        /// can both be true.
        /// </summary>
        public bool BoldText
        {
            get
            {
                return (bool)_propertyBoldText.Value;
            }
            set
            {
                _propertyBoldText.Value = value;
            }
        }

        public bool ItalicText
        {
            get
            {
                return (bool)_propertyItalicText.Value;
            }
            set
            {
                _propertyItalicText.Value = value;
            }
        }

        /// <summary>
        /// Bound to "TextAlignH", and the vertical alignment to "TextAlignV". Each axis uses its
        /// own enum type.
        /// </summary>
        public ApHorizontalAlignmentMode TextHorizontalAlignment
        {
            get
            {
                return (ApHorizontalAlignmentMode)_propertyTextHorizontalAlignment.Value;
            }
            set
            {
                _propertyTextHorizontalAlignment.Value = value;
            }
        }

        public ApVerticalAlignmentMode TextVerticalAlignment
        {
            get
            {
                return (ApVerticalAlignmentMode)_propertyTextVerticalAlignment.Value;
            }
            set
            {
                _propertyTextVerticalAlignment.Value = value;
            }
        }

        /// <summary>
        /// Bound to "LineFormat" and cast to ApLineFormatMode.
        /// </summary>
        public ApLineFormatMode TextLineFormat
        {
            get
            {
                return (ApLineFormatMode)_propertyTextLineFormat.Value;
            }
            set
            {
                _propertyTextLineFormat.Value = value;
            }
        }

        /// <summary>
        /// Bound to the key "Ellipsis". It is stored separately from TextLineFormat, and this class
        /// does not relate the two.
        /// </summary>
        public bool TextEndEllipsis
        {
            get
            {
                return (bool)_propertyTextEndEllipsis.Value;
            }
            set
            {
                _propertyTextEndEllipsis.Value = value;
            }
        }

        /// <summary>
        /// The padding is a Thickness2D and is stored as given.
        /// </summary>
        public Thickness2D TextPadding
        {
            get
            {
                return (Thickness2D)_propertyTextPadding.Value;
            }
            set
            {
                _propertyTextPadding.Value = value;
            }
        }

        /// <summary>
        /// Bound to the key "Background" and cast to ProPhotoGradient, so the background is a
        /// gradient even though the property name says colour.
        /// </summary>
        public ProPhotoGradient BackgroundColor
        {
            get
            {
                return (ProPhotoGradient)_propertyBackgroundColor.Value;
            }
            set
            {
                _propertyBackgroundColor.Value = value;
            }
        }

        /// <summary>
        /// A single colour under "BorderColor". Nothing here links it to the background or text
        /// colours.
        /// </summary>
        public ProPhotoColor BorderColor
        {
            get
            {
                return (ProPhotoColor)_propertyBorderColor.Value;
            }
            set
            {
                _propertyBorderColor.Value = value;
            }
        }

        /// <summary>
        /// Holds the parent object under "ApParent". The read-only ParentID string under "ParentId"
        /// is a separate property that this setter does not update.
        /// </summary>
        public RuntimeContentObject ActionPadParent
        {
            get
            {
                return (RuntimeContentObject)_propertyActionPadParent.Value;
            }
            set
            {
                _propertyActionPadParent.Value = value;
            }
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

        /// <summary>
        /// An opaque string; nothing here parses it.
        /// </summary>
        public string Settings
        {
            get
            {
                return (string)_propertySettings.Value;
            }
            set
            {
                _propertySettings.Value = value;
            }
        }

        /// <summary>
        /// Not updated when other properties change; only a direct assignment changes it.
        /// </summary>
        public System.DateTime LastUpdated
        {
            get
            {
                return (System.DateTime)_propertyLastUpdated.Value;
            }
            set
            {
                _propertyLastUpdated.Value = value;
            }
        }

        /// <summary>
        /// Position and Size are both Size2D values, told apart only by the keys "Position" and
        /// "Size".
        /// </summary>
        public Size2D Position
        {
            get
            {
                return (Size2D)_propertyPosition.Value;
            }
            set
            {
                _propertyPosition.Value = value;
            }
        }

        public Size2D Size
        {
            get
            {
                return (Size2D)_propertySize.Value;
            }
            set
            {
                _propertySize.Value = value;
            }
        }

        public bool Visible
        {
            get
            {
                return (bool)_propertyVisible.Value;
            }
            set
            {
                _propertyVisible.Value = value;
            }
        }

        public int ZIndex
        {
            get
            {
                return (int)_propertyZIndex.Value;
            }
            set
            {
                _propertyZIndex.Value = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the same reference as the RuntimeContentObject property.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        #endregion

        #region Internals

        /// <summary>
        /// Set once in the constructor; all handles below were looked up from it.
        /// </summary>
        private readonly RuntimeContentObject _runtimeContentObject;

        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyText;
        private readonly RuntimeProperty _propertyTextColor;
        private readonly RuntimeProperty _propertyFont;
        private readonly RuntimeProperty _propertyFontSize;
        private readonly RuntimeProperty _propertyShape;
        private readonly RuntimeProperty _propertyBoldText;
        private readonly RuntimeProperty _propertyItalicText;
        private readonly RuntimeProperty _propertyTextHorizontalAlignment;
        private readonly RuntimeProperty _propertyTextVerticalAlignment;
        private readonly RuntimeProperty _propertyTextLineFormat;
        private readonly RuntimeProperty _propertyTextEndEllipsis;
        private readonly RuntimeProperty _propertyTextPadding;
        private readonly RuntimeProperty _propertyBackgroundColor;
        private readonly RuntimeProperty _propertyBorderColor;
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

        #endregion

        #region Constructor

        /// <summary>
        /// The field is assigned first because every lookup calls through it. Each handle is bound
        /// once here and never looked up again.
        /// </summary>
        public ActionPadLabelControl(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyText = _runtimeContentObject.FindPropertyByIdentifier("Text");
            _propertyTextColor = _runtimeContentObject.FindPropertyByIdentifier("TextColor");
            _propertyFont = _runtimeContentObject.FindPropertyByIdentifier("Font");
            _propertyFontSize = _runtimeContentObject.FindPropertyByIdentifier("FontSize");
            _propertyShape = _runtimeContentObject.FindPropertyByIdentifier("Shape");
            // The store keys are shorter than the C# names: "Bold", "Italic", "TextAlignH",
            // "TextAlignV", "LineFormat" and "Ellipsis".
            _propertyBoldText = _runtimeContentObject.FindPropertyByIdentifier("Bold");
            _propertyItalicText = _runtimeContentObject.FindPropertyByIdentifier("Italic");
            _propertyTextHorizontalAlignment = _runtimeContentObject.FindPropertyByIdentifier("TextAlignH");
            _propertyTextVerticalAlignment = _runtimeContentObject.FindPropertyByIdentifier("TextAlignV");
            _propertyTextLineFormat = _runtimeContentObject.FindPropertyByIdentifier("LineFormat");
            _propertyTextEndEllipsis = _runtimeContentObject.FindPropertyByIdentifier("Ellipsis");
            _propertyTextPadding = _runtimeContentObject.FindPropertyByIdentifier("TextPadding");
            // "Background" here feeds BackgroundColor.
            _propertyBackgroundColor = _runtimeContentObject.FindPropertyByIdentifier("Background");
            _propertyBorderColor = _runtimeContentObject.FindPropertyByIdentifier("BorderColor");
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

        #endregion

    }
}
