namespace SympholightCore.ShowManagement.Resources
{
    /// <summary>
    /// Texts used when a show's workflow is loaded.
    /// </summary>
    internal static class Strings
    {
        public const string KeyMainWorkflowTabName = "Main";

        public const string MultilineLogIndentation = "\n    ";

        public const string CheckMissingBlock = "A block of the show could not be loaded; check that its type is still available.";

        public const string ClearingZombieSignalFlag = "Clearing a signal flag that no longer exists from a connection:";

        public static string SignalFlagNotLoaded(object name)
        {
            return string.Format("The signal flag '{0}' has no owning port and was not loaded.", name);
        }

        public static string SignalFlagNotLoaded_IrrelevantOperation(object name)
        {
            return string.Format("The signal flag '{0}' belongs to a block that is not loaded and was not loaded.", name);
        }

        public static string RemovingZombieSignalFlag(object name, object id, object portIdentifier, object blockId, object correctedName, object correctedId, object affected)
        {
            return string.Format("Removing signal flag{0} ({1}) from port {2} of block {3}; it is replaced by{4} ({5}) on {6} port(s).", name, id, portIdentifier, blockId, correctedName, correctedId, affected);
        }

        public static string InvalidSignalFlagReferenceReport(object removed, object total)
        {
            return string.Format("{0} invalid signal flag reference(s) removed from {1} port(s).", removed, total);
        }

        public static string WithIdFormat_BlockDisplayName_Type_ID_()
        {
            return "{0} ({1}, {2})";
        }
    }
}
