namespace SympholightCore.AppConfiguration
{
    /// <summary>
    /// Describes the result of a runtime control task
    /// </summary>
    public enum RuntimeControlResult
    {
        /// <summary>
        /// Continue as usual
        /// </summary>
        ContinueAsUsual,

        /// <summary>
        /// Call front-end
        /// </summary>
        CallFrontend,

        /// <summary>
        /// Stop instance
        /// </summary>
        StopInstance
    }
}
