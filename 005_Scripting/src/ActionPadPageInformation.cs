/*
 * Wraps a runtime content object as a page information element for scripts. The constructor
 * resolves the Identifier, DisplayName and PageNumber properties once, and the accessors read or
 * write their Values with a cast.
 */
namespace Scripting
{
    public class ActionPadPageInformation : IActionPadPageInformation, IRuntimeContentObject
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyPageNumber;

        /// <summary>
        /// Resolves the three handles once. A null argument throws NullReferenceException here.
        /// </summary>
        public ActionPadPageInformation(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyPageNumber = _runtimeContentObject.FindPropertyByIdentifier("PageNumber");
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
        /// Unlike ActionPad's integer PageNumber, this one is an ApPageInformationMode enum,
        /// unboxed on read.
        /// </summary>
        public Torverex.Content.ActionPad.Controls.ContentModel.ApPageInformationMode PageNumber
        {
            get { return ((Torverex.Content.ActionPad.Controls.ContentModel.ApPageInformationMode) (_propertyPageNumber.Value)); }
            set { _propertyPageNumber.Value = value; }
        }

        /// <summary>
        /// Returns the wrapped object exactly as it was passed in.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
