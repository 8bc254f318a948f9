namespace Sympholight.KeyboardShortcutManager
{
    /// <summary>
    /// The resource keys of the shortcut titles passed to
    /// <see cref="CommandRegistry.RegisterCommand(string, string, System.Windows.Input.RoutedUICommand, string)"/>;
    /// each key is the name of its title.
    /// </summary>
    public static class ShortcutTitles
    {
        public const string CreateSequence = nameof(CreateSequence);

        public const string DeleteSequence = nameof(DeleteSequence);

        public const string SaveSequence = nameof(SaveSequence);

        public const string PlayEffect = nameof(PlayEffect);

        public const string CreateEffectTemplate = nameof(CreateEffectTemplate);

        public const string CreateEffect_ScopeCurrentLayer = nameof(CreateEffect_ScopeCurrentLayer);

        public const string CreateEffect_ScopeByGroup = nameof(CreateEffect_ScopeByGroup);

        public const string ToggleTimelineSnap = nameof(ToggleTimelineSnap);

        public const string ToggleTrackCursor = nameof(ToggleTrackCursor);

        public const string ShowTracksForCurrentLayoutOnly = nameof(ShowTracksForCurrentLayoutOnly);

        public const string Delete = nameof(Delete);

        public const string MediaControl_TogglePlayPause = nameof(MediaControl_TogglePlayPause);

        public const string MediaControl_Stop = nameof(MediaControl_Stop);

        public const string MediaControl_SnapToPreviousFrame = nameof(MediaControl_SnapToPreviousFrame);

        public const string MediaControl_SnapToNextFrame = nameof(MediaControl_SnapToNextFrame);
    }
}
