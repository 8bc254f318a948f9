namespace SympholightCore.Cooperation.DataSynchronization.Handler.FeatureHandler
{
    /// <summary>
    /// Defines all feature handler types
    /// </summary>
    public enum FeatureHandlerType : ushort
    {
        /// <summary>
        /// Used to distinguish runtime property handler
        /// </summary>
        RuntimeProperty = 1,

        /// <summary>
        /// Used to distinguish workflow runtime port handler
        /// </summary>
        WorkflowRuntimePort = 2,

        /// <summary>
        /// Used to distinguish workflow static scheduler handler
        /// </summary>
        WorkflowStaticScheduler = 3,

        /// <summary>
        /// Used for testing
        /// </summary>
        Test = 4
    }
}
