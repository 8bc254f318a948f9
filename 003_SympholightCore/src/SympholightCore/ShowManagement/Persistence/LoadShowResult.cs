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
        InvalidPatchContent
    }
}
