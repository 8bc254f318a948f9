namespace Scripting
{
    using System;

    using Torverex.Content.ActionPad.Controls.ContentModel;
    using Torverex.Content.Model;

    /// <summary>
    /// Interface for managing ProActionPadPageInformation runtime objects.
    /// </summary>
    /// <remarks>
    /// Object catch and display the current actionpad page number.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadPageInformation :IRuntimeContentObject
    {
        /// <summary>
        /// Gets or sets the PageNumber of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        ApPageInformationMode PageNumber { get; set; }
    }

    /// <summary>
    /// Thin wrapper for the page-information element. Its PageNumber holds a display mode from
    /// ApPageInformationMode, not a numeric page.
    /// </summary>
    public class ActionPadPageInformation : IActionPadPageInformation
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyPageNumber;

        /// <summary>
        /// The three handles are resolved once, and each accessor reuses its handle.
        /// </summary>
        public ActionPadPageInformation(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyPageNumber = _runtimeContentObject.FindPropertyByIdentifier("PageNumber");
        }

        /// <summary>
        /// Gets the associated runtime content object.
        /// </summary>
        public RuntimeContentObject RuntimeContentObject
        {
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
        /// Gets or sets the PageNumber of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        public ApPageInformationMode PageNumber
        {
            // Unboxed directly as the enum; a null or differently typed stored value throws.
            get { return (ApPageInformationMode)_propertyPageNumber.Value; }
            set { _propertyPageNumber.Value = value; }
        }

        /// <summary>
        /// Same object as the RuntimeContentObject property.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
