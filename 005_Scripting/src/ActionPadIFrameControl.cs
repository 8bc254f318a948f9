/*
 * Wraps the RuntimeContentObject of an embedded-frame control so scripts can read and write its
 * URL, placement and identity through typed properties. The constructor looks up each
 * RuntimeProperty once by key and keeps the handle. Each accessor then casts or assigns that
 * handle's Value directly, so no value is cached here.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    /// <summary>
    /// The only member specific to this control is URL; the rest is the same identity and layout
    /// set the other action pad wrappers expose.
    /// </summary>
    public class ActionPadIFrameControl : IActionPadIFrameControl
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
        /// Bound to the key "Url". The string is stored as given, with no format check or
        /// normalisation in this class.
        /// </summary>
        public string URL
        {
            get
            {
                return (string)_propertyURL.Value;
            }
            set
            {
                _propertyURL.Value = value;
            }
        }

        /// <summary>
        /// Assigning a parent object writes only "ApParent". The read-only ParentID string under
        /// "ParentId" is a separate property and is not updated here.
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

        /// <summary>
        /// ParentID, ID and Tag have only getters, so scripts can read these identity fields
        /// through this wrapper but not change them.
        /// </summary>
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
        /// Kept as an opaque string and not interpreted here.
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
        /// Not updated by any other setter in this class; it changes only when assigned.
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

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        #endregion

        #region Internals

        /// <summary>
        /// Set once; every handle below comes from this object.
        /// </summary>
        private readonly RuntimeContentObject _runtimeContentObject;

        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyURL;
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
        /// The field must be assigned before the lookups, since each of them calls through it. The
        /// handles are never looked up again afterwards.
        /// </summary>
        public ActionPadIFrameControl(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyURL = _runtimeContentObject.FindPropertyByIdentifier("Url");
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
