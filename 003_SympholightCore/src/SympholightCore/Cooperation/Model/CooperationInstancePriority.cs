namespace SympholightCore.Cooperation.Model
{
    using System;

    /// <summary>
    /// Defines the priority which should be used to resolve conflicts
    /// </summary>
    [Serializable]
    public enum CooperationInstancePriority : uint
    {
        /// <summary>
        /// Disable this instance, if a controller with default or higher priority is available in the show
        /// </summary>
        Default = 100,

        /// <summary>
        /// Disable this instance if another controller exists in the show
        /// </summary>
        Max = uint.MaxValue,

        /// <summary>
        /// Disable all other instances, if this instance exists in the show (even if no HCO is online)
        /// </summary>
        Min = 0
    }
}
