namespace SympholightCore.Cooperation
{
    /// <summary>
    /// The cooperation module of the render engine: what it set up for cooperative rendering is
    /// torn down by Deinitialize when the cooperation manager resets.
    /// </summary>
    internal class CooperationModule
    {
        /// <summary>
        /// True after Initialize and until Deinitialize.
        /// </summary>
        internal bool IsInitialized { get; private set; }

        internal void Initialize()
        {
            IsInitialized = true;
        }

        internal void Deinitialize()
        {
            IsInitialized = false;
        }
    }
}
