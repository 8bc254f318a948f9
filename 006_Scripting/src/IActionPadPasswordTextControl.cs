namespace Scripting
{
    using System;
    using System.Linq;
    using Torverex.Content.Model;
    using Torverex.Scripting.Compatibility;

    /// <summary>
    /// Interface for managing UpadPasswordTextControl runtime objects.
    /// </summary>
    /// <remarks>
    /// Actionpad's password boxes.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadPasswordTextControl : IActionPadControl, IActionPadBasic, IRuntimeContentObject, IActionPadRect
    {
        /// <summary>
        /// Gets or sets the placeholder of the password box.
        /// </summary>
        /// <remarks>
        /// It's an example of text displayed on the password box when it is empty. Upon focus, the placeholder disappears.
        /// </remarks>
        string Placeholder { get; set; }
    }

    /// <summary>
    /// Script-facing wrapper for one password box. It holds no state of its own: every property
    /// reads or writes the matching runtime property of the wrapped content object, so a change
    /// made here is seen at once by anything else bound to that object.
    /// </summary>
    public class ActionPadPasswordTextControl : IActionPadPasswordTextControl
    {

        /// <summary>
        /// The wrapped object is fixed for the life of this wrapper. Every cached property handle
        /// below belongs to it.
        /// </summary>
        private readonly RuntimeContentObject _runtimeContentObject;

        /// <summary>
        /// Each property handle is looked up once, in the constructor, and reused by every get and
        /// set. A later change of which properties the content object exposes is not picked up by
        /// an existing wrapper.
        /// </summary>
        private readonly RuntimeProperty _propertyIdentifier;

        private readonly RuntimeProperty _propertyDisplayName;

        private readonly RuntimeProperty _propertyPassword;

        private readonly RuntimeProperty _propertyClear;

        private readonly RuntimeProperty _propertyGet;

        private readonly RuntimeProperty _propertyAcceptEnterKey;

        private readonly RuntimeProperty _propertyShowEyeIcon;

        private readonly RuntimeProperty _propertyPattern;

        private readonly RuntimeProperty _propertyPatternWarning;

        private readonly RuntimeProperty _propertyFill;

        private readonly RuntimeProperty _propertyMinLength;

        private readonly RuntimeProperty _propertyMaxLength;

        private readonly RuntimeProperty _propertyPlaceholder;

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

        /// <summary>
        /// Each lookup uses the exact property identifier string. Renaming a property in the
        /// content model without changing the matching string here breaks that one accessor, not
        /// the others.
        /// </summary>
        public ActionPadPasswordTextControl(RuntimeContentObject runtimeContentObject)
        {
            // Must be assigned first, because every following lookup goes through this field.
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");

            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

            _propertyPassword = _runtimeContentObject.FindPropertyByIdentifier("Password");

            _propertyClear = _runtimeContentObject.FindPropertyByIdentifier("Clear");

            _propertyGet = _runtimeContentObject.FindPropertyByIdentifier("Get");

            _propertyAcceptEnterKey = _runtimeContentObject.FindPropertyByIdentifier("AcceptEnterKey");

            _propertyShowEyeIcon = _runtimeContentObject.FindPropertyByIdentifier("ShowEyeIcon");

            _propertyPattern = _runtimeContentObject.FindPropertyByIdentifier("Pattern");

            _propertyPatternWarning = _runtimeContentObject.FindPropertyByIdentifier("PatternWarning");

            _propertyFill = _runtimeContentObject.FindPropertyByIdentifier("Fill");

            _propertyMinLength = _runtimeContentObject.FindPropertyByIdentifier("MinLength");

            _propertyMaxLength = _runtimeContentObject.FindPropertyByIdentifier("MaxLength");

            _propertyPlaceholder = _runtimeContentObject.FindPropertyByIdentifier("Placeholder");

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

        /// <summary>
        /// Gets the associated runtime content object.
        /// </summary>
        public RuntimeContentObject RuntimeContentObject
        {
            // Returns the same instance as GetRuntimeContentObject; both exist so callers can use
            // either the property or the method form.
            get { return _runtimeContentObject; }
        }

        /// <summary>
        /// Gets the Identifier of the content instance. 
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public string Identifier
        {
            // A reference cast, so an unset value comes back as null rather than throwing. An
            // object of any other type throws InvalidCastException.
            get { return (string)_propertyIdentifier.Value; }
        }
        /// <summary>
        /// Gets the DisplayName of the content instance. 
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        /// <summary>
        /// Gets or sets the Password of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public string Password
        {
            // Reads and writes the stored password text as is; nothing here masks, trims or checks
            // it against Pattern, MinLength or MaxLength.
            get { return (string)_propertyPassword.Value; }
            set { _propertyPassword.Value = value; }
        }

        /// <summary>
        /// Gets or sets the Clear Flag of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public int Clear
        {
            // Unboxing cast: a null or non-int stored value throws here rather than returning 0.
            get { return (int)_propertyClear.Value; }
            set { _propertyClear.Value = value; }
        }
        /// <summary>
        /// Gets or sets the GetFlag of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public int Get
        {
            // Same unboxing rule as Clear: the stored value must be a boxed int.
            get { return (int)_propertyGet.Value; }
            set { _propertyGet.Value = value; }
        }
        /// <summary>
        /// Gets or sets the AcceptEnterKey flag of the password control.
        /// </summary>
        /// <remarks>
        /// This property is used in front-end applications to update automatically TSL "Password" tag when the "Enter" key of the keyboard is pressed while the password control has the focus.
        /// </remarks>
        public bool AcceptEnterKey
        {
            // Unboxing to bool throws if the stored value is null or of another type, so a script
            // cannot read an unset flag as false.
            get { return (bool)_propertyAcceptEnterKey.Value; }
            set { _propertyAcceptEnterKey.Value = value; }
        }

        /// <summary>
        /// Gets or sets the show eye icon flag of the password control.
        /// </summary>
        /// <remarks>
        /// This property, if ture, means the eye icon with display at the right end of the password control used to shown/hide password.
        /// </remarks>
        public bool ShowEyeIcon
        {
            get { return (bool)_propertyShowEyeIcon.Value; }
            set { _propertyShowEyeIcon.Value = value; }
        }

        /// <summary>
        /// Gets or sets the pattern of the Password text box.
        /// </summary>
        /// <remarks>
        /// The pattern given must follow Microsoft .Net RegEx class grammar. It should be an attribute of the object rather than a property as Model design constraints (primarily in Model checks) did not allowed the patternInfo and patternWarning to be changed by lowering new properties them as attributes.
        /// ----
        /// To check .Net grammar see http://msdn.microsoft.com/en-us/library/az24scfc.aspx
        /// ----
        /// An example of a requirement to enter a lowercase alpha character and then at least one digit is given below.
        /// 
        /// .Pattern = "[a-z][0-9]+";
        /// 
        /// The pattern, in this example, will be given an error status in an HTML5 compliant browser if anything other than the pattern of a lowercase alpha followed by one or more additional characters is entered into the password box.
        /// </remarks>
        public string Pattern
        {
            // Stored as a plain string; nothing in this wrapper compiles or validates the
            // expression, so a malformed pattern is accepted on set.
            get { return (string)_propertyPattern.Value; }
            set { _propertyPattern.Value = value; }
        }

        /// <summary>
        /// Gets or sets the pattern warning of the Password text box.
        /// </summary>
        /// <remarks>
        /// The pattern warning can be set as follows with pattern information taken from https://developer.mozilla.org/en-US/docs/HTML/HTML5/Constraint_validation
        /// 
        /// .PatternWarning = @"Pattern Hint: The expected pattern here is as follows: A pattern may be described using a subset of JavaScript's regular expression language.";
        /// 
        /// In the pattern description given the \n would represent a new line delimiter. This warning would be spawned based on an improper result for the PatternInfo requirements above.
        /// </remarks>
        public string PatternWarning
        {
            get { return (string)_propertyPatternWarning.Value; }
            set { _propertyPatternWarning.Value = value; }
        }

        /// <summary>
        /// Gets or sets the fill of the Password text box.
        /// </summary>
        /// <remarks>
        /// This property, if true, indicates the filling of the Password textbox with text be mandatory. This property is currently used by front-end applications.
        /// </remarks>
        public bool Fill
        {
            // Like the other flags, requires a boxed bool in the live property.
            get { return (bool)_propertyFill.Value; }
            set { _propertyFill.Value = value; }
        }

        /// <summary>
        /// Gets or sets the minimum length of the password.
        /// </summary>
        /// <remarks>
        /// This property could be used to check the validity of the text set by the user in the password box. The check should be fired on condition defined by the script developer.
        /// ---
        /// In addition, the minimum length could also be checked by leveraging the .Pattern = @"[a-zA-Z]+{4,}" attribute.
        /// </remarks>
        public int MinLength
        {
            // No check here that MinLength stays at or below MaxLength, or that either is
            // non-negative; any int is passed through.
            get { return (int)_propertyMinLength.Value; }
            set { _propertyMinLength.Value = value; }
        }

        /// <summary>
        /// Gets or sets the maximum length of the password.
        /// </summary>
        /// <remarks>
        /// In addition, the maximum length could also be checked by leveraging the .Pattern = @"[a-zA-Z]{4,12}" attribute.
        /// </remarks>
        public int MaxLength
        {
            // Stored independently of MinLength; a script setting both should set them in a
            // consistent order itself.
            get { return (int)_propertyMaxLength.Value; }
            set { _propertyMaxLength.Value = value; }
        }

        /// <summary>
        /// Gets or sets the place holder of the password editbox.
        /// </summary>
        /// <remarks>
        /// The place holder is an hint text that is usually displayed by the password box when it is empty. This place holder property might be used by front-end applications.
        /// </remarks>
        public string Placeholder
        {
            get { return (string)_propertyPlaceholder.Value; }
            set { _propertyPlaceholder.Value = value; }
        }
        /// <summary>
        /// Gets or sets the ActionPadParent of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public RuntimeContentObject ActionPadParent
        {
            // Holds the parent as a raw runtime object, not as a wrapper; a script must wrap it
            // again to use typed members.
            get { return (RuntimeContentObject)_propertyActionPadParent.Value; }
            set { _propertyActionPadParent.Value = value; }
        }
        /// <summary>
        /// Gets the ParentID of the content instance. 
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public string ParentID
        {
            // Read-only here; it can only change through the content object itself.
            get { return (string)_propertyParentID.Value; }
        }
        /// <summary>
        /// Gets the ID of the content instance. 
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public string ID
        {
            get { return (string)_propertyID.Value; }
        }
        /// <summary>
        /// Gets the Tag of the content instance. 
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public string Tag
        {
            get { return (string)_propertyTag.Value; }
        }
        /// <summary>
        /// Gets or sets the Settings of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public string Settings
        {
            get { return (string)_propertySettings.Value; }
            set { _propertySettings.Value = value; }
        }
        /// <summary>
        /// Gets or sets the LastUpdated of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public System.DateTime LastUpdated
        {
            // Unboxed as int; a missing value throws rather than reading as zero.
            get { return (System.DateTime)_propertyLastUpdated.Value; }
            set { _propertyLastUpdated.Value = value; }
        }
        /// <summary>
        /// Gets or sets the Position of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public Size2D Position
        {
            // Position reuses the Size2D type for its coordinates.
            get { return (Size2D)_propertyPosition.Value; }
            set { _propertyPosition.Value = value; }
        }
        /// <summary>
        /// Gets or sets the ControlSize of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public Size2D Size
        {
            get { return (Size2D)_propertySize.Value; }
            set { _propertySize.Value = value; }
        }
        /// <summary>
        /// Gets or sets the Visible of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public bool Visible
        {
            get { return (bool)_propertyVisible.Value; }
            set { _propertyVisible.Value = value; }
        }
        /// <summary>
        /// Gets or sets the ZIndex of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public int ZIndex
        {
            // An int, so unboxing a null or a value of another numeric type throws.
            get { return (int)_propertyZIndex.Value; }
            set { _propertyZIndex.Value = value; }
        }

        /// <summary>
        /// Lets other wrappers, such as the ActionPad Items setter, unwrap this control back to its
        /// runtime object.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
