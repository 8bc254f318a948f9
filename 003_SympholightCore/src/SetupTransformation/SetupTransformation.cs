/*
 * Carries the network settings and result messages for a setup text template: the constructor
 * stores five strings once, and read-only properties hand them back unchanged, so the template
 * sees the same values on every read.
 */
using System.CodeDom.Compiler;
using Microsoft.CSharp;

// the text template's generated base: the tree's T4 runtime base
using SetupTransformationBase = A.TemplateBase;

namespace SetupTransformation {
    partial class SetupTransformation : SetupTransformationBase {
        /// <summary>
        /// These fields are readonly and can only be set in the constructor, so changing any
        /// setting means building a new instance.
        /// </summary>
        private readonly string _enetFilter;
        private readonly string _artnetFilter;
        private readonly string _sacnLocalInterface;
        private readonly string _failureMessage;
        private readonly string _successMessage;

        /// <summary>
        /// All five arguments are required and stored exactly as given, with no null or format
        /// check, so a null or empty value reaches the template as is.
        /// </summary>
        public SetupTransformation(
            string enetFilter,
            string artnetFilter,
            string sacnLocalInterface,
            string failureMessage,
            string successMessage) {
            _enetFilter = enetFilter;
            _artnetFilter = artnetFilter;
            _sacnLocalInterface = sacnLocalInterface;
            _failureMessage = failureMessage;
            _successMessage = successMessage;
        }

        public string EnetFilter {
            get { return _enetFilter; }
        }

        public string ArtNetFilter {
            get { return _artnetFilter; }
        }

        public string SacnLocalInterface {
            get { return _sacnLocalInterface; }
        }

        public string FailureMessage {
            get { return _failureMessage; }
        }

        public string SuccessMessage {
            get { return _successMessage; }
        }
    }
}
