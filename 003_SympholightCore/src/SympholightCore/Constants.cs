namespace SympholightCore
{
    /// <summary>
    /// Names the program uses for files, types and members it looks up.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Prefix of the program's temporary files.
        /// </summary>
        public const string HS_APPLICATION_TEMP_NAME = "Sympholight";

        /// <summary>
        /// The log repository of the usage log (what is loaded and used).
        /// </summary>
        public const string UsageLoggerName = "Usage";

        /// <summary>
        /// The program's general logger, the one the ActionPad web handlers log to.
        /// </summary>
        public const string SympholightLogger = "Sympholight";

        /// <summary>
        /// Separates class, object id and property in an ActionPad settings request
        /// ("Slider;{id};Settings"), as WebTouch answers them.
        /// </summary>
        public const string SEPARATOR = ";";

        /// <summary>
        /// The assembly user scripts are compiled against, next to the program.
        /// </summary>
        public const string GENERATED_ASSEMBLY_NAME = "Scripting.dll";

        /// <summary>
        /// The repackaged scripting assembly written by --CreateScriptingAssembly.
        /// </summary>
        public const string GENERATED_ASSEMBLY_NAME_NEW = "Scripting.new.dll";

        public const string GENERATED_ASSEMBLY_NAME_FORMAT_TEMP = HS_APPLICATION_TEMP_NAME + "_Scripting_{0}.dll";

        public const string GENERATED_ASSEMBLY_NAME_FORMAT_TEMP_RENAMED = HS_APPLICATION_TEMP_NAME + "_Scripting_{0}.renamed.dll";

        public const string SCRIPTING_ASSEMBLY_NAMESPACE_DEPRECATED = "Scripting";

        public const string SCRIPTING_ASSEMBLY_NAMESPACE_MELLEVIO_API = "Torverex.MelleVio.Api";

        /// <summary>
        /// The type of the scripting assembly that is given the content (its write-only
        /// properties named below).
        /// </summary>
        public const string THE_ANCESTOR_TO_GOD_TYPE = "Scripting.ContentObjectAccessor";

        public const string DYNALIGHT_SCRIPTING_API_RUNTIMECONTENT = "RuntimeContent";

        public const string DYNALIGHT_SCRIPTING_API_DESIGNTIMECONTENT = "DesignTimeContent";

        /// <summary>
        /// The type of the scripting assembly that is given the loggers (its properties named below).
        /// </summary>
        public const string LOGGING_ASCENDANT_TO_GOD_TYPE = "Scripting.Logger";

        public const string HASIR_SCRIPT_API_GENERIC_MELDERIX_LOGGER = "Logbook";

        public const string HASIR_SCRIPT_API_EXECUTION_MELDERIX_LOGGER = "Notifier";

        /// <summary>
        /// The log4net repository the workflow logs to (the same as the workflow engine's).
        /// </summary>
        public static readonly string TorverexLoggingRepositoryName = A.OPS.K(4360);

        /// <summary>
        /// Logger of the design-time workflow model.
        /// </summary>
        public static readonly string DataWarehouseRepositoryLogger = A.OPS.K(4373);

        /// <summary>
        /// Logger for messages meant for the user.
        /// </summary>
        public const string NotifyLogger = "Notify";

        /// <summary>
        /// What an ActionPad button writes into its GoToSpecialPage property for the page the pad
        /// shows next (previous, home, jump, clear); DEFAULT_PAGE separates the pad's name from the
        /// page number in GoToPage. The browser page that reads them is not in this source tree,
        /// so these values are this tree's own.
        /// </summary>
        public const string SPEICAL_PAGE_DEFAULT_PREV = "prev";
        public const string SPEICAL_PAGE_DEFAULT_HOME = "home";
        public const string SPEICAL_PAGE_JUMP = "jump";
        public const string SPEICAL_PAGE_DEFAULT_CLEAR = "clear";
        public const string SPEICAL_PAGE_DEFAULT_PAGE = SEPARATOR;
    }
}
