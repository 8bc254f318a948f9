namespace A
{
    /// <summary>
    /// Suffix appended to the description of a switch/case output port when it is built; the
    /// design-time block trims the trailing underscores again to show the case text.
    /// </summary>
    internal static class SwitchCaseSuffix
    {
        public const string unique = "_";
    }
}
