namespace SympholightCore.ShowManagement.Persistence
{
    /// <summary>
    /// Defines the result state of the loading process
    /// </summary>
    public enum LoadShowResult
    {
        /// <summary>
        /// The show file was successfully loaded
        /// </summary>
        Success,

        /// <summary>
        /// The object model of the show file has an incompatible version
        /// </summary>
        ShowVersionMismatch,

        /// <summary>
        /// One of the model objects have an incompatible version
        /// </summary>
        ModelVersionMismatch,

        /// <summary>
        /// The show file contains invalid data and cannot be opened
        /// </summary>
        InvalidContent,

        /// <summary>
        /// The show file can be opened, but will produce unexpected behavior. 
        /// This error can only occur with show files from external developers and can only
        /// be confirmed by the user if there are any problems after loading.
        /// </summary>
        IncompatibleContent,

        /// <summary>
        /// The user canceled the import process
        /// </summary>
        UserCancel,

        /// <summary>
        /// The file does not exist or the user tried to load data from an invalid stream
        /// </summary>
        NotFound,

        /// <summary>
        /// The file is a show file instead of a patch file.
        /// </summary>
        InvalidPatchContent,

        /// <summary>
        /// The file is not a show file or a model in it could not be loaded
        /// </summary>
        InvalidFileFormat,

        /// <summary>
        /// The media library or other data the show refers to could not be loaded
        /// </summary>
        MissingReferencedModelData,

        /// <summary>
        /// The file could not be opened or copied
        /// </summary>
        FailureAccessingStream,

        /// <summary>
        /// Opening the show was cancelled
        /// </summary>
        OperationCancelled,

        /// <summary>
        /// A persistent model has a newer version than its reader or could not be migrated
        /// </summary>
        PatchHasIncompatibleVersion,

        /// <summary>
        /// A patch does not fit the model it is applied to
        /// </summary>
        PatchDataMismatch,

        /// <summary>
        /// The show file format version is newer than the one this program writes
        /// </summary>
        PersistentShowVersionTooNew,

        /// <summary>
        /// The show file was written by a newer program version
        /// </summary>
        IncompatibleShowVersion,

        /// <summary>
        /// Loading failed with an exception (the show upload handler's answer before a result)
        /// </summary>
        Exception,

        /// <summary>
        /// The engine did not respond while the show was loaded
        /// </summary>
        EngineCollision,

        /// <summary>
        /// The licences of the show do not match those of this player
        /// </summary>
        LicensesNotMatch,

        /// <summary>
        /// The running transition did not end in time for the show to be loaded
        /// </summary>
        TransitionWaitTimeout
    }
}
