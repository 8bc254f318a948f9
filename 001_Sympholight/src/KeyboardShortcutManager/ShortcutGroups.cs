namespace Sympholight.KeyboardShortcutManager
{
    /// <summary>
    /// The categories commands are registered under in the <see cref="CommandRegistry"/>.
    /// </summary>
    public static class ShortcutGroups
    {
        public const string Timeline = nameof(Timeline);

        public const string GlobalNavigation = nameof(GlobalNavigation);
    }
}
