/*
 * Lets scripts read and write a fader control's settings through typed .NET properties backed by a
 * RuntimeContentObject. The constructor looks up each RuntimeProperty once by its string key and
 * keeps the handles in readonly fields. After that, each getter casts its handle's Value to the
 * declared type and each setter writes the given value straight back. The class holds no copy of
 * any value, only the object reference and the handles, so every read reflects what the underlying
 * property holds at that moment. The handles are never looked up again after construction.
 */
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    /// <summary>
    /// Members fall into two groups: the fader's own settings, which are read-write, and identity
    /// fields, which have only getters and so can be changed only on the underlying object.
    /// </summary>
    public class ActionPadFaderControl : IActionPadFaderControl
    {
        #region Properties

        /// <summary>
        /// Returns the same reference as GetRuntimeContentObject, for callers that need members of
        /// the content object that this wrapper does not surface.
        /// </summary>
        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        /// <summary>
        /// Identifier and DisplayName have no setter here, so scripts using this wrapper can read
        /// them but cannot rename the control.
        /// </summary>
        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }

        /// <summary>
        /// Stored exactly as given, with no clamping to the range and no snapping to the step. For
        /// example, with RangeMinimum 0, RangeMaximum 100 and RangeStep 5, setting 103 writes 103.
        /// </summary>
        public double FaderValue
        {
            get
            {
                return (double)_propertyFaderValue.Value;
            }
            set
            {
                _propertyFaderValue.Value = value;
            }
        }

        /// <summary>
        /// Bound to the key "MaxValue", not "RangeMaximum". C# names and store keys differ across
        /// this class, so renaming a property is local, but editing a key string in the constructor
        /// rebinds that property to different data.
        /// </summary>
        public double RangeMaximum
        {
            get
            {
                return (double)_propertyRangeMaximum.Value;
            }
            set
            {
                _propertyRangeMaximum.Value = value;
            }
        }

        /// <summary>
        /// Bound to "MinValue" and not checked against RangeMaximum. Each write is independent, so
        /// setting a minimum above the current maximum is stored as is.
        /// </summary>
        public double RangeMinimum
        {
            get
            {
                return (double)_propertyRangeMinimum.Value;
            }
            set
            {
                _propertyRangeMinimum.Value = value;
            }
        }

        /// <summary>
        /// Bound to "StepValue". The step is only stored here; this class never applies it to
        /// FaderValue.
        /// </summary>
        public double RangeStep
        {
            get
            {
                return (double)_propertyRangeStep.Value;
            }
            set
            {
                _propertyRangeStep.Value = value;
            }
        }

        /// <summary>
        /// The store holds the orientation as an ApSliderOrientationMode, and the getter casts it
        /// back to that enum.
        /// </summary>
        public ApSliderOrientationMode Orientation
        {
            get
            {
                return (ApSliderOrientationMode)_propertyOrientation.Value;
            }
            set
            {
                _propertyOrientation.Value = value;
            }
        }

        /// <summary>
        /// TrackBarBackground and TrackBarHighlight hold gradients, under keys spelled
        /// "TrackbarBackground" and "TrackbarHighlight" with a lowercase b, while ThumbColor holds
        /// a single ProPhotoColor.
        /// </summary>
        public ProPhotoGradient TrackBarBackground
        {
            get
            {
                return (ProPhotoGradient)_propertyTrackBarBackground.Value;
            }
            set
            {
                _propertyTrackBarBackground.Value = value;
            }
        }

        public ProPhotoGradient TrackBarHighlight
        {
            get
            {
                return (ProPhotoGradient)_propertyTrackBarHighlight.Value;
            }
            set
            {
                _propertyTrackBarHighlight.Value = value;
            }
        }

        public ProPhotoColor ThumbColor
        {
            get
            {
                return (ProPhotoColor)_propertyThumbColor.Value;
            }
            set
            {
                _propertyThumbColor.Value = value;
            }
        }

        /// <summary>
        /// Bound to the key "Shape". The label control reads that same key as an ApShapeMode, so
        /// the enum type for this key depends on which control kind wraps the object.
        /// </summary>
        public ApSliderShapeMode SliderShape
        {
            get
            {
                return (ApSliderShapeMode)_propertySliderShape.Value;
            }
            set
            {
                _propertySliderShape.Value = value;
            }
        }

        public int TrackWidth
        {
            get
            {
                return (int)_propertyTrackWidth.Value;
            }
            set
            {
                _propertyTrackWidth.Value = value;
            }
        }

        /// <summary>
        /// Bound to "TrackbarVisible". This flag is separate from Visible, which covers the whole
        /// control.
        /// </summary>
        public bool ShowTrackBar
        {
            get
            {
                return (bool)_propertyShowTrackBar.Value;
            }
            set
            {
                _propertyShowTrackBar.Value = value;
            }
        }

        /// <summary>
        /// Holds the parent object itself under "ApParent". The read-only ParentID is a separate
        /// string under "ParentId", and assigning a parent here writes only "ApParent".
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

        /// <summary>
        /// Read-only like the other identity fields.
        /// </summary>
        public string Tag
        {
            get { return (string)_propertyTag.Value; }
        }

        /// <summary>
        /// Passed through as an opaque string; nothing in this class parses or validates it.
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
        /// Changes only when assigned directly. Writing any other property of this wrapper does not
        /// touch it.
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
        /// Position and Size share the Size2D type; which one a value means depends only on the key
        /// it is bound to, "Position" or "Size".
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

        /// <summary>
        /// A plain int, written without range checks.
        /// </summary>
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
        /// Method form of the RuntimeContentObject property; both return the reference captured by
        /// the constructor.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        #endregion

        #region Internals

        /// <summary>
        /// Set once in the constructor. Every handle below was looked up from this object, so the
        /// wrapper always refers to exactly one content object.
        /// </summary>
        private readonly RuntimeContentObject _runtimeContentObject;

        /// <summary>
        /// One handle per store key. Each is resolved once in the constructor and then used
        /// directly by its getter and setter.
        /// </summary>
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyFaderValue;
        private readonly RuntimeProperty _propertyRangeMaximum;
        private readonly RuntimeProperty _propertyRangeMinimum;
        private readonly RuntimeProperty _propertyRangeStep;
        private readonly RuntimeProperty _propertyOrientation;
        private readonly RuntimeProperty _propertyBackgroundImage;
        private readonly RuntimeProperty _propertyTrackBarBackground;
        private readonly RuntimeProperty _propertyTrackBarHighlight;
        private readonly RuntimeProperty _propertyThumbImage;
        private readonly RuntimeProperty _propertyThumbColor;
        private readonly RuntimeProperty _propertySliderShape;
        private readonly RuntimeProperty _propertyTrackWidth;
        private readonly RuntimeProperty _propertyShowTrackBar;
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
        /// The object is assigned to the field first because every lookup below goes through that
        /// field. Each FindPropertyByIdentifier call binds one handle to one key.
        /// </summary>
        public ActionPadFaderControl(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyFaderValue = _runtimeContentObject.FindPropertyByIdentifier("FaderValue");
            // The range keys are "MaxValue", "MinValue" and "StepValue", not the C# property
            // names.
            _propertyRangeMaximum = _runtimeContentObject.FindPropertyByIdentifier("MaxValue");
            _propertyRangeMinimum = _runtimeContentObject.FindPropertyByIdentifier("MinValue");
            _propertyRangeStep = _runtimeContentObject.FindPropertyByIdentifier("StepValue");
            _propertyOrientation = _runtimeContentObject.FindPropertyByIdentifier("Orientation");
            _propertyBackgroundImage = _runtimeContentObject.FindPropertyByIdentifier("Background");
            _propertyTrackBarBackground = _runtimeContentObject.FindPropertyByIdentifier("TrackbarBackground");
            _propertyTrackBarHighlight = _runtimeContentObject.FindPropertyByIdentifier("TrackbarHighlight");
            _propertyThumbImage = _runtimeContentObject.FindPropertyByIdentifier("ThumbImage");
            _propertyThumbColor = _runtimeContentObject.FindPropertyByIdentifier("ThumbColor");
            _propertySliderShape = _runtimeContentObject.FindPropertyByIdentifier("Shape");
            _propertyTrackWidth = _runtimeContentObject.FindPropertyByIdentifier("TrackWidth");
            // The trackbar flag's key is "TrackbarVisible", not "ShowTrackBar".
            _propertyShowTrackBar = _runtimeContentObject.FindPropertyByIdentifier("TrackbarVisible");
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
