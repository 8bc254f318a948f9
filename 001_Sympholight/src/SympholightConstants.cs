namespace Sympholight
{
    /// <summary>
    /// Names shared by the views of the tool.
    /// </summary>
    internal static class SympholightConstants
    {
        /// <summary>
        /// The group the project setup commands are registered under in the command registry
        /// (the group the controller tree commands use).
        /// </summary>
        public const string CommandCategoryProjectSetup = "Setup";
    }
}
