/*
 * Collects device, engine and logging settings plus optional result messages for an update text
 * template. The constructor normalizes the device name and stores the rest as given, and read-only
 * properties expose each value. Several properties have names that differ from their fields, for
 * example EngineFps returns _fps and AutoRestoreShow returns _autoRestore.
 */
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System;

// the text template's generated base: the tree's T4 runtime base
using UpdateTransformationBase = A.TemplateBase;

namespace UpdateTransformation {
    partial class UpdateTransformation : UpdateTransformationBase {
        private readonly string _deviceName;
        private readonly string _fps;
        private readonly bool _autoRestore;
        private readonly bool _nodeReplacement;
        private readonly string _maximumLogFileAge;
        private readonly bool _logDebugToFile;
        private readonly bool _ebusLogging;
        private readonly string _failureMessage;
        private readonly string _successMessage;

        public UpdateTransformation(
            string deviceName,
            string fps,
            bool autoRestore,
            bool nodeReplacement,
            string maximumLogFileAge,
            bool logDebugToFile,
            bool ebusLogging,
            string failureMessage = null,
            string successMessage = null) {
            // Each backslash becomes a forward slash, so Stage\Left is stored as Stage/Left; a
            // null deviceName throws here because Replace is called on it.
            _deviceName = deviceName.Replace("\\", "/");
            // The frame rate is kept as text and never parsed here, so a value like 30 or a
            // non-numeric string passes through unchanged.
            _fps = fps;
            _autoRestore = autoRestore;
            _nodeReplacement = nodeReplacement;
            // This value is also kept as a string, with no parsing or range check.
            _maximumLogFileAge = maximumLogFileAge;
            _logDebugToFile = logDebugToFile;
            _ebusLogging = ebusLogging;
            _failureMessage = failureMessage;
            _successMessage = successMessage;
        }

        public string DeviceName {
            get { return _deviceName; }
        }

        public string EngineFps {
            get { return _fps; }
        }

        public bool AutoRestoreShow {
            get { return _autoRestore; }
        }

        public bool AutomaticNodeReplacementMode {
            get { return _nodeReplacement; }
        }

        public string MaximumLogFileAge {
            get { return _maximumLogFileAge; }
        }

        public bool LogDebugToFile {
            get { return _logDebugToFile; }
        }

        public bool IsEbusLoggingEnabled {
            get { return _ebusLogging; }
        }

        public string FailureMessage {
            get { return _failureMessage; }
        }

        public string SuccessMessage {
            get { return _successMessage; }
        }
    }
}
