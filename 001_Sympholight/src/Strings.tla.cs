namespace Sympholight {
    /// <summary>
    ///   The timeline clone editor's texts (creating a sequence, exchanging a sequence) and the
    ///   name prefix of a template saved from the timeline and the label of an imported gradient, looked
    ///   up by name as the other entries are.
    /// </summary>
    public partial class Strings {
        public static string SequenceManager_CreateSequenceAt {
            get {
                return ResourceManager.GetString("SequenceManager_CreateSequenceAt", resourceCulture);
            }
        }

        public static string SequenceManager_PositionDescription {
            get {
                return ResourceManager.GetString("SequenceManager_PositionDescription", resourceCulture);
            }
        }

        public static string SequenceManager_CreateSequenceError {
            get {
                return ResourceManager.GetString("SequenceManager_CreateSequenceError", resourceCulture);
            }
        }

        public static string SequenceManager_ExchangeSequence {
            get {
                return ResourceManager.GetString("SequenceManager_ExchangeSequence", resourceCulture);
            }
        }

        public static string SequenceManager_ExchangeSequenceFromController {
            get {
                return ResourceManager.GetString("SequenceManager_ExchangeSequenceFromController", resourceCulture);
            }
        }

        public static string SequenceManager_ExchangeSequenceFromControllerError {
            get {
                return ResourceManager.GetString("SequenceManager_ExchangeSequenceFromControllerError", resourceCulture);
            }
        }

        public static string SympholightDefaultTemplatePrefix {
            get {
                return ResourceManager.GetString("SympholightDefaultTemplatePrefix", resourceCulture);
            }
        }

        public static string ColorStopsLabel {
            get {
                return ResourceManager.GetString("ColorStopsLabel", resourceCulture);
            }
        }
    }
}
