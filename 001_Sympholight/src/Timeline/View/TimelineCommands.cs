/*
 * Defines the timeline's routed UI commands as shared static instances and enters many of them in
 * the application's shortcut registry the first time the class is used. The static constructor
 * builds every command first. Each command gets a localized label, a name equal to its property
 * name and this class as its owner. Six editing commands also get a Ctrl key gesture whose display
 * text comes from ShortcutUtils. Registration follows construction and also covers several
 * built-in WPF application and media commands under the global navigation group. Views bind to the
 * getter-only properties, so each command is one object that is never replaced.
 */
using Sympholight.KeyboardShortcutManager;
using System.Windows.Input;

namespace Sympholight.Timeline.View
{
    /// <summary>
    /// Static class, never instantiated: every member is reached through the type name, for example
    /// TimelineCommands.AddStop in a command binding.
    /// </summary>
    public static class TimelineCommands
    {
        /// <summary>
        /// Runs once, before the first access to any static member of this class. The registry
        /// calls below therefore happen lazily: until some code touches TimelineCommands, none of
        /// these shortcuts are registered, including the global media ones.
        /// </summary>
        static TimelineCommands()
        {
            // Each command's Name comes from nameof on its own property, so renaming a property
            // also renames its command and the two stay in step. The label is read once here, so
            // it keeps whatever text the resource returned when this constructor ran.
            AddStop = new RoutedUICommand(Strings.AddStopCommandName, nameof(AddStop), typeof(TimelineCommands));
            DeleteStop = new RoutedUICommand(Strings.DeleteStopCommandName, nameof(DeleteStop), typeof(TimelineCommands));
            MarkStopAsLoopStart = new RoutedUICommand(Strings.MarkStopAsStartCammandName, nameof(MarkStopAsLoopStart), typeof(TimelineCommands));
            MarkStopAsLoopEnd = new RoutedUICommand(Strings.MarkStopAsEndCommandName, nameof(MarkStopAsLoopEnd), typeof(TimelineCommands));
            RemoveLoopStops = new RoutedUICommand(Strings.RemoveLoopStopsCommandName, nameof(RemoveLoopStops), typeof(TimelineCommands));
            InsertMarker = new RoutedUICommand(Strings.InsertMarkerCommandName, nameof(InsertMarker), typeof(TimelineCommands));
            DeleteMarker = new RoutedUICommand(Strings.DeleteMarkerCommandName, nameof(DeleteMarker), typeof(TimelineCommands));

            // A command given an InputGestureCollection fires on that key chord wherever it is
            // bound; for example, Ctrl with L triggers AnchorItemLeft. The KeyGesture's third
            // argument is the text shown beside the command, built from the same key and modifiers
            // as the gesture, so the two cannot disagree.
            AnchorItemLeft = new RoutedUICommand(Strings.AnchorLeftCommandName, nameof(AnchorItemLeft), typeof(TimelineCommands),
                                    new InputGestureCollection { new KeyGesture(Key.L, ModifierKeys.Control, ShortcutUtils.GenerateDisplayString( Key.L, ModifierKeys.Control)) });

            AnchorItemRight = new RoutedUICommand(Strings.AnchorRightCommandName, nameof(AnchorItemRight), typeof(TimelineCommands),
                                    new InputGestureCollection { new KeyGesture(Key.R, ModifierKeys.Control, ShortcutUtils.GenerateDisplayString(Key.R, ModifierKeys.Control)) });

            RemoveItemAnchors = new RoutedUICommand(Strings.RemoveAnchorsCommandName, nameof(RemoveItemAnchors), typeof(TimelineCommands),
                                    new InputGestureCollection { new KeyGesture(Key.U, ModifierKeys.Control, ShortcutUtils.GenerateDisplayString(Key.U, ModifierKeys.Control)) });

            // OemComma and OemPeriod are the comma and period keys, so Ctrl+comma triggers step
            // interpolation and Ctrl+period triggers linear interpolation.
            StepInterpolation = new RoutedUICommand(Strings.StepInterpolationCommandName, nameof(StepInterpolation), typeof(TimelineCommands),
                                    new InputGestureCollection { new KeyGesture(Key.OemComma, ModifierKeys.Control, ShortcutUtils.GenerateDisplayString(Key.OemComma, ModifierKeys.Control)) });

            LinearInterpolation = new RoutedUICommand(Strings.LinearInterpolationCommandName, nameof(LinearInterpolation), typeof(TimelineCommands),
                                    new InputGestureCollection { new KeyGesture(Key.OemPeriod, ModifierKeys.Control, ShortcutUtils.GenerateDisplayString(Key.OemPeriod, ModifierKeys.Control)) });

            // From here on, commands are built without an InputGestureCollection, so they carry no
            // default key chord of their own.
            CreateSequence = new RoutedUICommand(Strings.CreateSequenceCommandName, nameof(CreateSequence), typeof(TimelineCommands));

            DeleteSequence = new RoutedUICommand(Strings.DeleteSequenceCommandName, nameof(DeleteSequence), typeof(TimelineCommands));

            DuplicateSequence = new RoutedUICommand(Strings.DuplicateSequenceCommandName, nameof(DuplicateSequence), typeof(TimelineCommands));

            SaveSequence = new RoutedUICommand(Strings.SaveSequenceCommandName, nameof(SaveSequence), typeof(TimelineCommands));

            PlayEffect = new RoutedUICommand(Strings.PlayEffectCommandName, nameof(PlayEffect), typeof(TimelineCommands));

            CreateEffectTemplate = new RoutedUICommand(Strings.CreateEffectTemplateCommandName, nameof(CreateEffectTemplate), typeof(TimelineCommands),
                                    new InputGestureCollection { new KeyGesture(Key.T, ModifierKeys.Control, ShortcutUtils.GenerateDisplayString(Key.T, ModifierKeys.Control)) });

            ResizeEffectToFixtures = new RoutedUICommand(Strings.ResizeEffectToFixturesCommandName, nameof(ResizeEffectToFixtures), typeof(TimelineCommands));

            ToggleAutoPreviewEffect = new RoutedUICommand(Strings.ToggleAutoPreviewEffectCommandName, nameof(ToggleAutoPreviewEffect), typeof(TimelineCommands));

            ToggleTimelineSnap = new RoutedUICommand(Strings.ToggleTimelineSnapCommandName, nameof(ToggleTimelineSnap), typeof(TimelineCommands));

            ToggleTrackCursor = new RoutedUICommand(Strings.ToggleTrackCursorCommandName, nameof(ToggleTrackCursor), typeof(TimelineCommands));

            ShowTracksForCurrentLayoutOnly = new RoutedUICommand(Strings.ShowTracksForCurrentLayoutOnlyCommandName, nameof(ShowTracksForCurrentLayoutOnly), typeof(TimelineCommands));

            MuteTrack = new RoutedUICommand(Strings.MuteTrack, nameof(MuteTrack), typeof(TimelineCommands));

            SoloTrack = new RoutedUICommand(Strings.SoloTrack, nameof(SoloTrack), typeof(TimelineCommands));

            CreateTrackAbove = new RoutedUICommand(Strings.CreateTrackAbove, nameof(CreateTrackAbove), typeof(TimelineCommands));

            CreateTrackBelow = new RoutedUICommand(Strings.CreateTrackBelow, nameof(CreateTrackBelow), typeof(TimelineCommands));

            DeleteTrack = new RoutedUICommand(Strings.DeleteTrack, nameof(DeleteTrack), typeof(TimelineCommands));

            CreateTrackForGroup = new RoutedUICommand(nameof(CreateTrackForGroup), nameof(CreateTrackForGroup), typeof(TimelineCommands));

            DeleteAllEmptyTracks = new RoutedUICommand(Strings.DeleteAllEmptyTracks, nameof(DeleteAllEmptyTracks), typeof(TimelineCommands));

            // These two labels come from Properties.Resources instead of Strings. They are still
            // read only once, when this constructor runs.
            DeleteEffect = new RoutedUICommand(Properties.Resources.DeleteEffect, nameof(DeleteEffect), typeof(TimelineCommands));

            DeleteKeyframing = new RoutedUICommand(Properties.Resources.DeleteKeyframing, nameof(DeleteKeyframing), typeof(TimelineCommands));


            // Registration must follow construction. Each property is null until its assignment
            // above, so moving any of these calls earlier would pass the registry a null command.
            // Calls without a title use the overload that takes only a group, a key string and a
            // command.
            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(AnchorItemLeft), AnchorItemLeft);
            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(AnchorItemRight), AnchorItemRight);
            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(RemoveItemAnchors), RemoveItemAnchors);
            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(StepInterpolation), StepInterpolation);
            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(LinearInterpolation), LinearInterpolation);
            
            // This overload also passes a title from ShortcutTitles; the key string is still the
            // command's property name.
            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(CreateSequence), CreateSequence, ShortcutTitles.CreateSequence);
            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(DeleteSequence), DeleteSequence, ShortcutTitles.DeleteSequence);
            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(SaveSequence), SaveSequence, ShortcutTitles.SaveSequence);

            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(PlayEffect), PlayEffect, ShortcutTitles.PlayEffect);
            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(CreateEffectTemplate), CreateEffectTemplate, ShortcutTitles.CreateEffectTemplate);
            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(ResizeEffectToFixtures), ResizeEffectToFixtures, ShortcutTitles.CreateEffect_ScopeCurrentLayer);
            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(ResizeEffectToFixtures), ResizeEffectToFixtures, ShortcutTitles.CreateEffect_ScopeByGroup);
            

            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(ToggleTimelineSnap), ToggleTimelineSnap, ShortcutTitles.ToggleTimelineSnap);
            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(ToggleTrackCursor), ToggleTrackCursor, ShortcutTitles.ToggleTrackCursor);
            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(ShowTracksForCurrentLayoutOnly), ShowTracksForCurrentLayoutOnly, ShortcutTitles.ShowTracksForCurrentLayoutOnly);
            // The global navigation entries register WPF's built-in ApplicationCommands and
            // MediaCommands objects, which this class does not own. Their keys come from nameof on
            // those properties, such as "Delete" and "TogglePlayPause". PreviousTrack and
            // NextTrack are entered under frame-snapping titles.
            CommandRegistry.RegisterCommand(ShortcutGroups.GlobalNavigation, nameof(ApplicationCommands.Delete), ApplicationCommands.Delete, ShortcutTitles.Delete);
            CommandRegistry.RegisterCommand(ShortcutGroups.GlobalNavigation, nameof(MediaCommands.TogglePlayPause), MediaCommands.TogglePlayPause, ShortcutTitles.MediaControl_TogglePlayPause);
            CommandRegistry.RegisterCommand(ShortcutGroups.GlobalNavigation, nameof(MediaCommands.Stop), MediaCommands.Stop, ShortcutTitles.MediaControl_Stop);
            CommandRegistry.RegisterCommand(ShortcutGroups.GlobalNavigation, nameof(MediaCommands.PreviousTrack), MediaCommands.PreviousTrack, ShortcutTitles.MediaControl_SnapToPreviousFrame);
            CommandRegistry.RegisterCommand(ShortcutGroups.GlobalNavigation, nameof(MediaCommands.NextTrack), MediaCommands.NextTrack, ShortcutTitles.MediaControl_SnapToNextFrame);

            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(MuteTrack), MuteTrack);
            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(SoloTrack), SoloTrack);

            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(CreateTrackAbove), CreateTrackAbove);

            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(CreateTrackBelow), CreateTrackBelow);

            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(DeleteTrack), DeleteTrack);

            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(CreateTrackForGroup), CreateTrackForGroup);

            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(DeleteAllEmptyTracks), DeleteAllEmptyTracks);

            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(DeleteEffect), DeleteEffect);

            CommandRegistry.RegisterCommand(ShortcutGroups.Timeline, nameof(DeleteKeyframing), DeleteKeyframing);
            

        }

        /// <summary>
        /// Getter-only auto-properties can be assigned only in the static constructor. The stop,
        /// loop and marker commands (AddStop through RemoveLoopStops, InsertMarker, DeleteMarker),
        /// DuplicateSequence and ToggleAutoPreviewEffect are created but not passed to the registry
        /// in this class.
        /// </summary>
        public static RoutedUICommand AddStop { get; }

        public static RoutedUICommand DeleteStop { get; }

        public static RoutedUICommand MarkStopAsLoopStart { get; }        

        public static RoutedUICommand MarkStopAsLoopEnd { get; }        

        public static RoutedUICommand InsertMarker { get; }

        public static RoutedUICommand DeleteMarker { get; }

        public static RoutedUICommand RemoveLoopStops { get; }

        public static RoutedUICommand AnchorItemLeft { get; }

        public static RoutedUICommand AnchorItemRight { get; }

        public static RoutedUICommand RemoveItemAnchors { get; }

        public static RoutedUICommand StepInterpolation { get; }

        public static RoutedUICommand LinearInterpolation { get; }

        public static RoutedUICommand CreateSequence { get; }

        public static RoutedUICommand DeleteSequence { get; }

        public static RoutedUICommand DuplicateSequence { get; }

        public static RoutedUICommand SaveSequence { get; }

        public static RoutedUICommand PlayEffect { get; }

        public static RoutedUICommand CreateEffectTemplate { get; }

        public static RoutedUICommand ResizeEffectToFixtures { get; }

        public static RoutedUICommand ToggleAutoPreviewEffect { get; }

        public static RoutedUICommand ToggleTimelineSnap { get; }

        public static RoutedUICommand ToggleTrackCursor { get; }
        
        public static RoutedUICommand ShowTracksForCurrentLayoutOnly { get; }

        public static RoutedUICommand MuteTrack { get; }

        public static RoutedUICommand SoloTrack { get; }

        public static RoutedUICommand CreateTrackAbove { get; }

        public static RoutedUICommand CreateTrackBelow { get; }

        public static RoutedUICommand DeleteTrack { get; }

        public static RoutedUICommand CreateTrackForGroup { get; }

        public static RoutedUICommand DeleteAllEmptyTracks { get; }

        public static RoutedUICommand DeleteEffect { get; }

        public static RoutedUICommand DeleteKeyframing { get; }

    }
}
