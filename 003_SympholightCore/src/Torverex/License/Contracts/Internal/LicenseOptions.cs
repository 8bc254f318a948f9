namespace Torverex.License.Contracts.Internal
{
    using Options = global::License.LicenseOptions;

    /// <summary>
    /// The licence options of the web API's controllers, under the names they use. Each is one of
    /// the options of <see cref="global::License.LicenseOptions"/>, the one that covers what the
    /// controller does, so <see cref="global::License.LicenseManager"/> decides them by the same
    /// rules; where that was not plain, the stricter option was taken.
    /// </summary>
    public enum LicenseOptions
    {
        /// <summary>
        /// The default option: the framework's base functions (system information).
        /// </summary>
        None = Options.Basics,

        /// <summary>
        /// Available under every licence that grants anything (workflow values).
        /// </summary>
        All = Options.Basics,

        /// <summary>
        /// Sequences and their cues.
        /// </summary>
        AddonLicense = Options.SequenceControl,

        /// <summary>
        /// Mutex groups.
        /// </summary>
        Torverex = Options.SequenceControl,

        /// <summary>
        /// The grand master.
        /// </summary>
        Profiles = Options.SequenceControl,

        /// <summary>
        /// Effects and their media.
        /// </summary>
        Standard = Options.ContentManagement,

        /// <summary>
        /// The media library.
        /// </summary>
        MediaLibrary = Options.ContentManagement,

        /// <summary>
        /// File uploads.
        /// </summary>
        SizeControl = Options.ContentManagement,

        /// <summary>
        /// The controllers of the project.
        /// </summary>
        Professional = Options.ContentManagement,

        /// <summary>
        /// The full event log.
        /// </summary>
        FullEventLog = Options.ContentManagement,

        /// <summary>
        /// Direct access to the user storage: developers only, never granted through REST.
        /// </summary>
        Development = Options.DevelopersOnly,
    }
}
