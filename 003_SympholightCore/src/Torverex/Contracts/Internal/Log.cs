namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// Names of the log repositories and loggers of the core.
    /// </summary>
    public static class Log
    {
        public const string SympholightCore = "SympholightCore";

        public const string SympholightCorePaths = "SympholightCore.Paths";

        public const string DefaultLoggerName = "Default";

        public static class Categories
        {
            public static class Sympholight
            {
                public static class Plugins
                {
                    public const string InstancesManagement = "Sympholight.Plugins.InstancesManagement";
                }
            }
        }
    }
}
