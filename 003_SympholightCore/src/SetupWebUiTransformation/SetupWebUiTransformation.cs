/*
 * Holds optional failure and success messages for a web UI setup text template, set once in the
 * constructor and read back through two read-only properties.
 */
using System.CodeDom.Compiler;
using Microsoft.CSharp;

// the text template's generated base: the tree's T4 runtime base
using SetupWebUiTransformationBase = A.TemplateBase;

namespace SetupWebUiTransformation {
    partial class SetupWebUiTransformation : SetupWebUiTransformationBase {
        private readonly string _failureMessage;
        private readonly string _successMessage;

        /// <summary>
        /// Both parameters default to null, so a call with no arguments leaves both messages null.
        /// </summary>
        public SetupWebUiTransformation(
            string failureMessage = null,
            string successMessage = null) {
            _failureMessage = failureMessage;
            _successMessage = successMessage;
        }

        public string FailureMessage {
            get { return _failureMessage; }
        }

        public string SuccessMessage {
            get { return _successMessage; }
        }
    }
}
