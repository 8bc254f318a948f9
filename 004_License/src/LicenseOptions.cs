using JetBrains.Annotations;

namespace License
{
    /// <summary>
    /// Members are only compared for set membership. No ordering between them is used, so adding
    /// members changes nothing existing.
    /// </summary>
    public enum LicenseOptions
    {
        /// <summary>
        /// Framework base functions. Cannot be added
        /// </summary>
        Basics,

        /// <summary>
        /// User stuff - changeable
        /// </summary>
        SequenceControl,

        /// <summary>
        /// User stuff - changeable
        /// </summary>
        ContentManagement,

        /// <summary>
        /// User stuff - changeable
        /// </summary>
        DeviceManagement,

        /// <summary>
        /// User stuff - changeable
        /// </summary>
        Rdm,

        /// <summary>
        /// User stuff - changeable
        /// </summary>
        Dmx,

        /// <summary>
        /// Special access for developers only
        /// </summary>
        DevelopersOnly,
    }
}
