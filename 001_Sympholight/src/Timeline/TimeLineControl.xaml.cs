/*
 * Hosts the sequence timeline and connects it to the sequence editor, the preview player, the
 * sequence list and the layout editor. The constructor wires timeline events. Init must run next,
 * because it supplies the editor, player, command manager and sequence list that nearly every
 * other member dereferences. Selection changes on the shared TimelineSelection drive the flags
 * that gate effect preview, resize and template commands, and they also switch the current layout
 * through recorded commands. The sequence list and the editor keep each other in step through a
 * pair of handlers. Sequence loads, duplications and resizes go through the command manager so
 * they can be undone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.Model.Sequencer;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal.Content;
using Torverex.Devices.Arrangement;
using Sympholight.Annotations;
using Sympholight.Commands;
using Sympholight.Commands.Layouts;
using Sympholight.Commands.Timeline;
using Sympholight.ContentTab;
using Sympholight.EffectTemplateLibrary.ViewModel;
using Sympholight.Editor;
using Sympholight.MessageBoxThemed;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Commands;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;
using Sympholight.Timeline.ViewModel;
using SympholightCore.Arrangement;
using DesignTimeContentObject = Torverex.Content.Model.DesignTimeContentObject;

namespace Sympholight.Timeline
{
    public partial class TimeLineControl : INotifyPropertyChanged
    {
        #region private member variables

        /// <summary>
        /// Shared logger used when a resize, a duplication or a layout switch throws; those errors
        /// are logged and not rethrown.
        /// </summary>
        private static readonly log4net.ILog _notify = log4net.LogManager.GetLogger("Timeline", "TimelineControl");
        /// <summary>
        /// Defaults to the saved setting. A change runs HandleThumbnailsEnabledChanged, which
        /// passes the value to the timeline editor and writes it back to the settings.
        /// </summary>
        public static readonly DependencyProperty AreThumbnailsEnabledProperty = DependencyProperty.Register("AreThumbnailsEnabled", typeof(bool), typeof(TimeLineControl), new FrameworkPropertyMetadata(Properties.Settings.Default.AreThumbnailsEnabled, HandleThumbnailsEnabledChanged));
        /// <summary>
        /// Defaults to the saved setting, and each change is pushed to the timeline editor's
        /// HideTracksForOtherLayouts flag.
        /// </summary>
        public static readonly DependencyProperty HideTracksFromOtherLayoutsProperty = DependencyProperty.Register("HideTracksFromOtherLayouts", typeof(bool), typeof(TimeLineControl), new FrameworkPropertyMetadata(Properties.Settings.Default.Timeline_HideForeignTracks, HandleHideTracksChanged));
        /// <summary>
        /// The two playing flags are copied from the player after each toggle, effect preview and
        /// stop, and the can-execute handlers read them.
        /// </summary>
        public static readonly DependencyProperty IsEffectPlayingProperty = DependencyProperty.Register("IsEffectPlaying", typeof(bool), typeof(TimeLineControl), new PropertyMetadata(false));
        public static readonly DependencyProperty IsSequencePlayingProperty = DependencyProperty.Register("IsSequencePlaying", typeof(bool), typeof(TimeLineControl), new PropertyMetadata(false));
        public static readonly DependencyProperty StatusBarCursorPositionProperty = DependencyProperty.Register("StatusBarCursorPosition", typeof(string), typeof(TimeLineControl));

        /// <summary>
        /// These callbacks are assigned by the host and called with null-conditional invocation, so
        /// leaving them unset is harmless.
        /// </summary>
        public Action<DesignTimeContentObject> BindEffectRect;
        public Action<IItemContent> CreateEffectTemplate;
        public Action UnbindEffectRect;

        /// <summary>
        /// True only while exactly one timeline item is selected. It gates both the create-template
        /// command and the timeline's own CanExecuteCreateEffectTemplate delegate.
        /// </summary>
        private bool _canResizeEffectInTimeline;
        /// <summary>
        /// Set together with the resize flag from the selection count, and read by
        /// PlayEffectCmdCanExecute.
        /// </summary>
        private bool _canEffectBeExecuted;
        /// <summary>
        /// True when the last selected item is a 2D or 3D channel group effect; it enables the One
        /// scope of the resize command.
        /// </summary>
        private bool _isOneEffectSelected;
        private TimelineCloneEditor _editor;
        private CopyCommand _copyCommand;
        private CutCommand _cutCommand;
        private TimeLineEditor _timelineEditor;
        private LayoutEditor _layoutEditor;
        private MediaManager _mediaManager;
        private A.SequenceListController _sequences;
        private TimeLinePersistence _sequenceTabViewModel;
        private NextCueCommand _nextCueCommand;
        private PasteCommand _pasteCommand;
        private PreviewPlayer _player;
        private bool _isPreviewEffectExecutedAutomatically;
        private PreviousCueCommand _previousCueCommand;
        /// <summary>
        /// Written when a cursor drag starts and read when it ends, so playback resumes only if it
        /// was actually running before the drag.
        /// </summary>
        private bool _wasPlayingBeforeResize;
        private SelectionManager _layoutSelectionManager;
        private ICommandManager _commandManager;

        #endregion

        /// <summary>
        /// Event wiring that needs only the XAML parts happens here; everything that depends on the
        /// editor or player waits for Init.
        /// </summary>
        public TimeLineControl()
        {
            InitializeComponent();
            // The toggle buttons start from the timeline's current state, and
            // EffectTimelinePropertyChanged keeps them in step afterwards.
            _toggleTimelineSnapButton.IsChecked = _timeline.EnableSnapping;
            _toggleTrackCursorButton.IsChecked = _timeline.TrackCursor;
            TimelineSelection.Instance.SelectionChanged += OnTimelinesSelectionChanged;
            _timeline.SetCursor += SetCursorForTimelinePosition;
            _timeline.CursorManipulationStarted += PauseTimelinesAndStopCursorMovementIfAppropriate;
            _timeline.CursorManipulationFinished += StopTimelinesAndContinueCursorMovementIfAppropriate;
            _timeline.ItemEvent += EffectItemEvent;
            _timeline.PropertyChanged += EffectTimelinePropertyChanged;
            _timeline.ResizedEffectToFixtures += EffectTimelineOnResizedEffectToFixtures;
            _timeline.CreatedEffectTemplate += EffectTimelineOnCreatedEffectTemplate;
            // A lambda is used so the timeline reads the flag at call time and sees later
            // selection changes.
            _timeline.CanExecuteCreateEffectTemplate = () => _canResizeEffectInTimeline;
            
            // handledEventsToo is true, so HandleDropEvent runs even when a child element has
            // already marked the drop as handled.
            this.AddHandler(DropEvent, new DragEventHandler(HandleDropEvent), true);
        }
        
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Bool, ob die Thumbnails eingeschaltet sind
        /// </summary>
        public bool AreThumbnailsEnabled
        {
            get { return (bool)GetValue(AreThumbnailsEnabledProperty); }
            set { SetValue(AreThumbnailsEnabledProperty, value); }
        }

        /// <summary>
        /// The command properties raise PropertyChanged because Init creates their instances after
        /// the XAML bindings exist.
        /// </summary>
        public CopyCommand CopyCommand
        {
            get { return _copyCommand; }
            private set
            {
                _copyCommand = value;
                OnPropertyChanged("CopyCommand");
            }
        }

        public CutCommand CutCommand
        {
            get { return _cutCommand; }
            private set
            {
                _cutCommand = value;
                OnPropertyChanged("CutCommand");
            }
        }

        /// <summary>
        /// Gets or sets if tracks from other layouts should be hidden.
        /// </summary>
        public bool HideTracksFromOtherLayouts
        {
            get { return (bool) GetValue(HideTracksFromOtherLayoutsProperty); }
            set { SetValue(HideTracksFromOtherLayoutsProperty, value); }
        }

        public bool IsEffectPlaying
        {
            get { return (bool)GetValue(IsEffectPlayingProperty); }
            set { SetValue(IsEffectPlayingProperty, value); }
        }

        public bool IsSequencePlaying
        {
            get { return (bool)GetValue(IsSequencePlayingProperty); }
            set { SetValue(IsSequencePlayingProperty, value); }
        }

        public NextCueCommand NextCueCommand
        {
            get { return _nextCueCommand; }
            private set
            {
                _nextCueCommand = value;
                OnPropertyChanged("NextCueCommand");
            }

        }

        public PasteCommand PasteCommand
        {
            get { return _pasteCommand; }
            private set
            {
                _pasteCommand = value;
                OnPropertyChanged("PasteCommand");
            }
        }

        public PreviousCueCommand PreviousCueCommand
        {
            get { return _previousCueCommand; }
            private set
            {
                _previousCueCommand = value;
                OnPropertyChanged("PreviousCueCommand");
            }
        }

        public string StatusBarCursorPosition
        {
            get { return (string) GetValue(StatusBarCursorPositionProperty); }
            set { SetValue(StatusBarCursorPositionProperty, value); }
        }

        /// <summary>
        ///     Initialisiert den <see cref="TimeLineControl" />-Steuerelement mit den Referenzen zu den Objekten
        /// </summary>
        /// <param name="tabViewModel">Das View-Model des Sequencer-Tabs</param>
        /// <param name="layoutEditor">Layout, für Farben der Tracks (Gruppen)</param>
        /// <param name="mediaLibraryDataProvider">MediaLibrary mit allen Medieninfos</param>
        /// <param name="sequenceCollection">Alle Sequenzen</param>
        /// <param name="commandManager">Referenz auf das Command-Manager-Objekt</param>
        internal void Init(TimeLinePersistence tabViewModel, TimelineCloneEditor editor, A.TimelineViewModel timeLineViewModel, LayoutEditor layoutEditor, SelectionManager layoutSelectionManager, A.SequenceListController sequenceCollection, MediaManager mediaLibraryDataProvider, ICommandManager commandManager, Sympholight.Commands.CommandManager.FocusDelegate tabSelector)
        {
            _editor = editor;
            _layoutEditor = layoutEditor;
            _layoutSelectionManager = layoutSelectionManager;
            _commandManager = commandManager;
            _mediaManager = mediaLibraryDataProvider;
            _sequences = sequenceCollection;

            _player = editor.Player;
            // PlayerStopped may fire off the UI thread; OnPlayerStopped marshals to the
            // dispatcher.
            _player.PlayerStopped += OnPlayerStopped;
            NextCueCommand = new NextCueCommand(_player);
            PreviousCueCommand = new PreviousCueCommand(_player);

            _timeline.DataContext = timeLineViewModel;
            _timelineEditor = tabViewModel.Editor;
            _sequenceTabViewModel = tabViewModel;
            _sequenceCollection.ItemsSource = _sequences.SequenceCollectionView;
            // These two subscriptions form a loop. An editor change selects the sequence in the
            // list, and the resulting list change returns early because the selection now equals
            // OriginalSequence.
            _sequences.SelectedSequenceChanged += OnSelectedSequenceChanged;
            _editor.EditedSequenceChanged += OnEditedSequenceChanged;

            CopyCommand = new CopyCommand(_editor.CopyPasteManager);
            CutCommand = new CutCommand(_editor.CopyPasteManager);
            PasteCommand = new PasteCommand(_editor.CopyPasteManager);
            TimelineCommandHelper.TabSelector = tabSelector;

            // Detached again in DeinitTimelineEditor.
            Properties.Settings.Default.PropertyChanged += SettingsPropertyChanged;
        }

        /// <summary>
        ///     Löscht Referenzen bzw. Daten
        /// </summary>
        public void Clear()
        {
            // Resets clipboard state and the editor, then clears the dirty flag so the emptied
            // timeline is not treated as unsaved.
            _editor.CopyPasteManager.Reset();
            _timelineEditor.Clear();
            _sequenceTabViewModel.IsDirty = false;
        }

        public void DeinitTimelineEditor()
        {
            Properties.Settings.Default.PropertyChanged -= SettingsPropertyChanged;
        }

        public IItemContent GetSelectedItem()
        {
            // Returns an item only for a single selection; for zero or several items the result is
            // null.
            if (_timeline.Selection.Items.Count == 1)
                return _timeline.Selection.Items[0];
            return null;
        }

        /// <summary>
        ///     Lädt die letzte Sequenz erneut von der Datenbank.
        /// </summary>
        public void ReLoad()
        {
            // Hands the editor's OriginalSequence back to SetEditedSequence, so the sequence is
            // rebuilt from that object.
            Load(_editor.OriginalSequence); 
        }

        public void SetDefaultFadeTimesForEffects(long time)
        {
            // These setters forward defaults to the timeline editor, which applies them to items
            // it creates later.
            _timelineEditor.DefaultFadeTimesForEffects = time;
        }

        public void SetDefaultFadeTimesForMedia(long time)
        {
            _timelineEditor.DefaultFadeTimesForMedia = time;
        }

        public void SetDefaultFadingEnabledForEffects(bool isEnabled)
        {
            _timelineEditor.DefaultFadingEnabledForEffects = isEnabled;
        }

        public void SetDefaultFadingEnabledForMedia(bool isEnabled)
        {
            _timelineEditor.DefaultFadingEnabledForMedia = isEnabled;
        }

        public void SetDefaultTrackHeight(double height)
        {
            _timelineEditor.SetStandardTrackHeight(height);
        }
        
        /// <summary>
        ///     The sequence list follows the sequence opened in the editor (by a load, its undo, a new or duplicated sequence).
        /// </summary>
        private void OnEditedSequenceChanged(object sender, EventArgs e)
        {
            // Selecting here raises SelectedSequenceChanged, but OnSelectedSequenceChanged stops
            // at its equality check, so no second load is recorded.
            _sequences.SelectSequence(_editor.OriginalSequence);
        }

        /// <summary>
        ///     Opens the sequence picked in the sequence list, as an undoable load, after saving the edits.
        /// </summary>
        private void OnSelectedSequenceChanged(object sender, EventArgs e)
        {
            var sequence = _sequences.SelectedSequence;
            // The CommandIsExecuting check stops an undo or redo of a load, which changes the
            // edited sequence and so the list, from recording a new load command in the middle of
            // that command.
            if (sequence == null || sequence == _editor.OriginalSequence || _commandManager.CommandIsExecuting)
                return;
            // Pending edits are saved before the load command replaces the edited sequence.
            _editor.SaveEdits();
            // Guid.Empty stands for the previous sequence when none was open, so the command
            // always receives a value.
            _commandManager.RecordCommand(new LoadSequenceFromDatabaseCommand(sequence.ID, _editor.OriginalSequence?.ID ?? Guid.Empty, _editor, TimelineCommandHelper.TabSelector));
        }

        private void Load(DesignTimeContentObject sequence)
        {
            _editor.SetEditedSequence(sequence);
        }

        public void UpdatePlayCursor()
        {
            // Falls back to position 0 when Init has not yet supplied a player.
            _timeline.CursorPosition = _player != null ? _player.Positon : 0;
        }

        public void UpdatePlayerDisplay()
        {
            _previewTimer.Content = _player != null ? _player.GetPlayerDisplayString() : string.Empty;
        }

        /// <summary>
        /// Converts external drag payloads into the timeline's own ItemFormat on entry, so the
        /// timeline's drop logic only handles one format.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            // internal drag and drop already implemented in HandleDropEvent(...)
            if (e.Data.GetData(TimelineDataContainer.ItemFormat) != null)
            {
                // Data that already carries ItemFormat came from inside the timeline and is left
                // untouched.
                return;
            }

            // These checks are independent, not else-if. If one data object matches several of
            // them, the last matching SetData wins: live video over library item, over scene, over
            // effect type, over template.
            if (e.Data.GetData(typeof(EffectTemplateView)) is EffectTemplateView templateView)
            {
                e.Data.SetData(TimelineDataContainer.ItemFormat, _timelineEditor.CreateDragData(templateView.Template, templateView.IsEditable));
            }

            // an effect type from the source effects tree
            if (e.Data.GetData(typeof(ContentObjectType)) is ContentObjectType effectType)
            {
                e.Data.SetData(TimelineDataContainer.ItemFormat, _timelineEditor.CreateDragData(effectType));
            }

            if (e.Data.GetData(typeof(Scene)) is Scene scene)
            {
                e.Data.SetData(TimelineDataContainer.ItemFormat, _timelineEditor.CreateDragData(scene));
            }

            // allow drag and drop also for media from MediaLibraryPanel
            if (e.Data.GetData(DataFormats.FileDrop) is List<string> libraryItemData && libraryItemData.Count > 1 && Guid.TryParse(libraryItemData[1], out var id))
            {
                var item = _mediaManager.FindById(id);
                if (item != null)
                {
                    if (item.ItemType == MediaTopologyType.MediaFile || item.ItemType == MediaTopologyType.MediaItem)
                    {
                        e.Data.SetData(TimelineDataContainer.ItemFormat, _timelineEditor.CreateDragData(item));
                    }
                }
            }

            // allow drag and drop also for video stream 
            if (e.Data.GetData(typeof(Tuple<string, string>)) is Tuple<string, string> changeData)
            {
                e.Data.SetData(TimelineDataContainer.ItemFormat, _timelineEditor.CreateLiveVideoStreamEffectDragData(changeData));
            }
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Any mouse release on the control ends a pending timeline drag with the argument false.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            _timelineEditor.EndDragAndDrop(false);
        }

        internal void StopPlayer()
        {
            _player.Stop();
        }

        internal void TogglePlaySequence()
        {
            // Toggles playback of the edited clone and then copies the player's resulting flags
            // into the dependency properties.
            _player.TogglePlayPause(_editor.CloneSequence);
            IsSequencePlaying = _player.IsSequencePlaying;
            IsEffectPlaying = _player.IsEffectPlaying;
        }

        /// <summary>
        /// Each scope runs inside one named transaction, so a single undo reverses all resized
        /// effects. Any exception is logged and swallowed.
        /// </summary>
        internal void ResizeEffectsToFixtures(CommandScope commandScope)
        {
            var selection = _timeline.Selection;
            try
            {
                switch (commandScope)
                {
                    case CommandScope.Default:
                    case CommandScope.One:
                    case CommandScope.Selection:
                        // Default, One and Selection share this branch and need a non-empty
                        // selection with a layer. Items that are not ItemVM pass a null model to
                        // the helper.
                        if (selection.Items.Count != 0 && selection.Layer != null)
                        {
                            using (_commandManager.CreateTransaction("Resize Selected Effects", "Resize selected effects to fixtures"))
                            {
                                foreach (IItemContent item in selection.Items)
                                {
                                    TimelineCommandHelper.ResizeToFixtures((item as ItemVM)?.ItemModel, _commandManager);
                                }
                            }
                        }
                        break;
                    case CommandScope.Track:
                        if (selection.Layer != null)
                        {
                            // The layer context is cast directly to TrackVM; a different type
                            // throws and ends in the catch below.
                            var track = ((TrackVM)selection.Layer.Context).TrackModel;
                            using (_commandManager.CreateTransaction("Resize Effects", "Resize effects to fixtures"))
                            {
                                TimelineCommandHelper.ResizeToFixtures(track, _commandManager);
                            }
                        }
                        break;
                    case CommandScope.All:
                        using (_commandManager.CreateTransaction("Resize Effects", "Resize effects to fixtures"))
                        {
                            // The All scope resizes across the editor's current sequence layout
                            // rather than the selection.
                            TimelineCommandHelper.ResizeToFixtures(_timelineEditor.CurrentSequenceLayout, _commandManager);
                        }
                        break;
                }
            }
            catch (Exception exception)
            {
                _notify.Error("Unable to resize effects to fixtures.", exception);
            }
        }

        #region Executed Commands

        /// <summary>
        ///     Erstellt eine neue Sequenz.
        /// </summary>
        private void ExecutedCreateSequenceCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // Playback is paused before the new sequence replaces the edited one.
            _editor.Player.Pause();
            _editor.CreateSequence();
        }

        /// <summary>
        ///     Löscht die aktuelle Sequenz aus der Datenbank.
        /// </summary>
        private void ExecutedDeleteSequenceCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog defaults to No, and nothing is deleted unless the user answers Yes.
            if (_sequences.SelectedSequence != null &&
                MessageBoxThemed.MessageBox.Show(
                    "Are you sure you want to delete the selected sequence? This action cannot be undone.", "TimelineControl",
                    MessageBoxButton.YesNo, MessageBoxImage.Information, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                _editor.DeleteSequence(_sequences.SelectedSequence);
            }
        }

        private void ExecutedStop(object sender, ExecutedRoutedEventArgs e)
        {
            StopPlayer();
        }

        #endregion

        #region CanExecute Commands

        private bool CanExeCreateEffectTemplate()
        {
            return _canResizeEffectInTimeline;
        }

        /// <summary>
        /// True while an effect or a sequence plays; otherwise it returns IsPaused, so a paused
        /// player also counts. Without a player it returns false.
        /// </summary>
        internal bool IsSomethingPlaying()
        {
            if (_player != null)
            {
                if (!_player.IsEffectPlaying && !_player.IsSequencePlaying)
                {
                    return _player.IsPaused;
                }
                return true;
            }
            return false;
        }

        internal bool CanToggleSequencePlayPause()
        {
            // Play/pause needs an edited clone, no running effect preview, and an items collection
            // with at least one element; an empty sequence cannot be played.
            if (_editor?.CloneSequence != null && !IsEffectPlaying)
            {
                var items = _editor.CloneSequence.GetPropertyValue<CollectionPropertyValue<DesignTimeContentObject>, IList<RuntimeContentObject>>(Sequence.PropertyItems);
                if (items != null)
                {
                    return items.Elements.Count > 0;
                }
            }
            return false;
        }

        #endregion

        #region CanExecute Events

        private void CanExecuteCreateEffectTemplate(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExeCreateEffectTemplate();
        }

        private void CanExecuteDuplicateSequenceCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            // Duplication needs both a current item in the sequence list and a loaded clone.
            if (_sequences?.SequenceCollectionView?.CurrentItem != null && _editor.CloneSequence != null)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void CanExecuteStop(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsSomethingPlaying();
        }

        private void CanExecuteTogglePlayPauseCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanToggleSequencePlayPause();
        }

        #endregion

        #region EventHandler

        private void CreateEffectTemplateCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            CreateEffectTemplate?.Invoke(null);
        }

        private void EffectTimelineOnCreatedEffectTemplate(object sender, EventArgs eventArgs)
        {
            CreateEffectTemplate?.Invoke(null);
        }

        /// <summary>
        /// A resize started from the timeline's own UI always uses the Selection scope.
        /// </summary>
        private void EffectTimelineOnResizedEffectToFixtures(object sender, EventArgs eventArgs)
            => ResizeEffectsToFixtures(CommandScope.Selection);

        /// <summary>
        /// Mirrors the timeline's snapping and cursor-tracking state into the toggle buttons,
        /// whether the change came from a button or from the timeline itself.
        /// </summary>
        private void EffectTimelinePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(TimeLine.EnableSnapping):
                    _toggleTimelineSnapButton.IsChecked = _timeline.EnableSnapping;
                    break;
                case nameof(TimeLine.TrackCursor):
                    _toggleTrackCursorButton.IsChecked = _timeline.TrackCursor;
                    break;
            }
        }

        private void ExecuteDuplicateSequenceCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // Playback is paused before the modal dialog opens.
            _editor.Player.Pause();
            var dialog = new DuplicateSequenceDialog(_editor.OriginalSequence)
            {
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            dialog.ShowDialog();

            if (dialog.Result)
            {
                try
                {
                    // Both commands share one transaction, so a single undo removes the duplicate
                    // and reloads the previous sequence.
                    using (_commandManager.CreateTransaction("Duplicate Sequence", "Duplicate Sequence"))
                    {
                        // The id is generated here so the load command can refer to the copy
                        // before the duplicate command creates it.
                        var newSequenceId = Guid.NewGuid();
                        _commandManager.RecordCommand(new DuplicateSequenceCommand(_editor.OriginalContent, newSequenceId, dialog.Name, dialog.Identifier,_editor.OriginalSequence.ID, _timelineEditor, _editor.SceneModel, TimelineCommandHelper.TabSelector));
                        _commandManager.RecordCommand(new LoadSequenceFromDatabaseCommand(newSequenceId, _editor.OriginalSequence.ID, _editor, TimelineCommandHelper.TabSelector));
                    }
                }
                catch (Exception exception)
                {
                    _notify.Error("Unable to duplicate sequence.", exception);
                }
            }
        }

        private void HandleDropEvent(object sender, DragEventArgs e)
        {
            // After a drop, keyboard focus goes to the tree view, the editor's selected items are
            // cleared, and the drag is ended.
            Keyboard.Focus(_timeline._treeView);
            _timelineEditor.UpdateCurrentSelectedItems(null, false);
            _timelineEditor.EndDragAndDrop(false);
        }

        private static void HandleHideTracksChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (TimeLineControl) d;
            control._timelineEditor.HideTracksForOtherLayouts = (bool) e.NewValue;
        }

        /// <summary>
        /// The static callback casts the sender back to the control and forwards the new value.
        /// </summary>
        private static void HandleThumbnailsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((TimeLineControl)d).HandleThumbnailsEnabledChangedImpl((bool)e.NewValue);

        private void OnPlayerStopped()
        {
            // Nothing happens when there is no Application, for example outside a running WPF app.
            // Otherwise the update runs directly on the UI thread or is queued to the dispatcher.
            if (Application.Current != null)
            {
                if (Application.Current.Dispatcher.CheckAccess())
                    UpdatePlayerDisplayAndSetCursorPosition();
                else
                    Application.Current.Dispatcher.BeginInvoke(new Action(UpdatePlayerDisplayAndSetCursorPosition));
            }
        }

        // Zeigt die Eigenschaften im PropertyWindow an
        private void OnTimelinesSelectionChanged()
        {
            var sel = TimelineSelection.Instance;

            // With nothing selected, the property binding is released and a running effect preview
            // is stopped with the cursor reset to 0. All three selection flags are cleared, which
            // disables preview, resize and template commands.
            if (sel.LastSelectedItem == null)
            {
                UnbindEffectRect?.Invoke();
                if (_player.IsEffectPlaying)
                {
                    _player.Stop();
                    _timeline.CursorPosition = 0;
                }
                _canEffectBeExecuted = false;
                _canResizeEffectInTimeline = false;
                _isOneEffectSelected = false;
            }
            else
            {
                EffectSelectionChanged(sel.Items, sel.LastSelectedItem);
            }

            // With thumbnails turned off globally, thumbnails are still switched on for the
            // selected items.
            if (!AreThumbnailsEnabled)
            {
                var items = new HashSet<ItemVM>();
                foreach (IItemContent item in sel.Items)
                {
                    if (item is ItemVM tsi)
                    {
                        items.Add(tsi);
                    }
                }
                _timelineEditor.ActivateThumbnails(items);
            }

            var track = sel.Layer?.Context as TrackVM;
            if (track?.Group != null)
            {
                Layout layout = track.Group.Layout;
                // Selecting a track from another layout makes that layout current. During command
                // execution, such as undo or redo, the layout is assigned directly so no command
                // is recorded inside another. Otherwise the switch is recorded as an undoable
                // command.
                if (_layoutEditor.CurrentLayout != layout)
                {
                    if (_commandManager.CommandIsExecuting)
                    {
                        _layoutEditor.CurrentLayout = layout;
                    }
                    else
                    {
                        try
                        {
                            _commandManager.RecordCommand(new LayoutSelectionCommand(_layoutEditor, _layoutSelectionManager, layout, TimelineCommandHelper.TabSelector));
                        }
                        catch (Exception e)
                        {
                            _notify.Error("Unable to change layout for new track selection.", e);
                        }
                    }
                }
            }

            // The editor hands the selected objects to the property grid.
            _timelineEditor.UpdateCurrentSelectedItems();

            // Forces WPF to re-query the can-execute handlers, since the flags changed outside any
            // routed event. Focus then returns to the control so its key bindings apply.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            Keyboard.Focus(this);
        }

        private void StopTimelinesAndContinueCursorMovementIfAppropriate()
        {
            // Resumes only a sequence that the matching start handler paused itself; a sequence
            // that was already paused stays paused.
            if (_player.IsSequencePlaying)
            {
                if (_wasPlayingBeforeResize)
                {
                    _player.Continue();
                }
            }
        }

        private void PauseTimelinesAndStopCursorMovementIfAppropriate()
        {
            if (_player.IsSequencePlaying)
            {
                // Records whether playback was running so the end handler can restore it, and
                // pauses it while the cursor is being dragged.
                if (_player.IsPaused)
                {
                    _wasPlayingBeforeResize = false;
                }
                else
                {
                    _wasPlayingBeforeResize = true;
                    _player.Pause();
                }
            }
        }

        private void EffectItemEvent(EffectItemChangedEventArgs e)
        {
            // With auto-preview on, moving or resizing an item replays its preview.
            if (e.Action == EffectItemChangedAction.PositionOrLengthChanged && _isPreviewEffectExecutedAutomatically)
                UpdatePreviewIfAutoPlayIsActive();
        }

        private void PlayEffectCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Effect preview is blocked while a sequence plays, and needs exactly one selected
            // item.
            e.CanExecute = _canEffectBeExecuted && !IsSequencePlaying;
        }

        private void PlayEffectCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            UpdatePreviewIfAutoPlayIsActive();
        }

        private void UpdatePreviewIfAutoPlayIsActive()
        {
            // Only an ItemVM as last selection is previewed. Both the item length and the position
            // from GetRecursiveParentEffectInfos are doubled before being passed to PlayEffect:
            // for example, length 500 becomes 1000. The same call returns the preceding effect
            // through prevEffect.
            if (_timeline.Selection.LastSelectedItem is ItemVM item)
            {
                var length = item.Length * 2;
                long position;
                DesignTimeContentObject prevEffect;
                position = (item.GetRecursiveParentEffectInfos(out prevEffect) * 2);
                _player.PlayEffect(item.Content, prevEffect, position, length);
                IsEffectPlaying = _player.IsEffectPlaying;
                IsSequencePlaying = _player.IsSequencePlaying;
            }
        }

        private void ShowOpenGlContentInProperties(DesignTimeContentObject content)
        {
            BindEffectRect?.Invoke(content);
        }

        private void ResetPropertyWindow()
        {
            UnbindEffectRect?.Invoke();
        }
        
        private void ResizeEffectToFixturesCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A missing parameter disables the command. Selection scope has no case here, so for
            // it CanExecute keeps the value it arrived with.
            if (e.Parameter == null)
            {
                e.CanExecute = false;
            }
            else
            {
                switch ((CommandScope) e.Parameter)
                {
                    case CommandScope.All:
                        e.CanExecute = true;
                        break;
                    case CommandScope.Track:
                        e.CanExecute = TimelineSelection.Instance.Layer != null;
                        break;
                    case CommandScope.One:
                        e.CanExecute = _isOneEffectSelected;
                        break;
                    case CommandScope.Default:
                        e.CanExecute = true;
                        break;
                }
            }
        }

        private void ResizeEffectToFixturesCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is unboxed to CommandScope, and the shared ResizeEffectsToFixtures
            // handles every scope.
            var commandScope = (CommandScope) e.Parameter;
            ResizeEffectsToFixtures(commandScope);
        }

        private void SaveSequenceCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _editor.SaveEdits();
        }

        /// <summary>
        ///     Wird aufgerufen, wenn ein neues Element in der Timeline selektiert wird
        /// </summary>
        private void EffectSelectionChanged(List<IItemContent> selectedEffects, IItemContent lastSelectedItem)
        {
            // The last selected item is cast directly to ItemVM. Its content decides whether the
            // property rect binds to a 2D or 3D channel group effect or is reset.
            var contentObject = ((ItemVM)lastSelectedItem).Content;

            // bind effect rect to rect tool properties
            if (contentObject != null && (contentObject.Type.ContentClass.IsKindOf(ChannelGroupEffect2DSequenceItem.Class) || contentObject.Type.ContentClass.IsKindOf(ChannelGroupEffect3DSequenceItem.Class)))
            {
                _isOneEffectSelected = true;
                ShowOpenGlContentInProperties(contentObject); 
            }
            else
            {
                _isOneEffectSelected = false;
                ResetPropertyWindow();
            }

            // Any running effect preview is stopped and the cursor reset before an auto-preview of
            // the new selection may start.
            if (_player.IsEffectPlaying)
            {
                _player.Stop();
                _timeline.CursorPosition = 0;
            }

            if (_isPreviewEffectExecutedAutomatically)
            {
                UpdatePreviewIfAutoPlayIsActive();
            }

            // Preview and resize need exactly one selected item; selecting two items disables
            // play-effect and create-template.
            if (selectedEffects.Count == 1)
            {
                _canEffectBeExecuted = true;
                _canResizeEffectInTimeline = true;
            }
            else
            {
                _canEffectBeExecuted = false;
                _canResizeEffectInTimeline = false;
            }

            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        private void SequencePropertiesButtonClick(object sender, RoutedEventArgs e)
        {
            // The selection is cleared and the change raised first, so OnTimelinesSelectionChanged
            // resets the flags before the sequence itself is shown in the property grid.
            TimelineSelection.Instance.Clear();
            TimelineSelection.Instance.RaiseSelectionChanged();
            _timelineEditor.UpdateCurrentSelectedItems(new List<object> { _editor.CloneSequence }, true); 
        }

        private void UpdatePlayerDisplayAndSetCursorPosition()
        {
            // Called when the player stops: the cursor returns to 0, the playing flags are
            // refreshed, and the command states are re-queried.
            _timeline.CursorPosition = 0;
            IsSequencePlaying = _player.IsSequencePlaying;
            IsEffectPlaying = _player.IsEffectPlaying;            
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        private void SettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the default track height setting is applied to the open timeline.
            if (e.PropertyName == nameof(Properties.Settings.Default.Timeline_DefaultTrackHeight))
            {
                SetDefaultTrackHeight(Properties.Settings.Default.Timeline_DefaultTrackHeight);                
            }
        }

        private void SetCursorForTimelinePosition(long newPosition)
        {
            // The timeline position is multiplied by 10000 before the player seeks within the
            // edited clone.
            _player.GoToPosition(newPosition*10000, _editor.CloneSequence);
        }

        private void ToggleAutoPreviewEffectCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Toggles the flag and its button together. Turning auto-preview on starts a preview
            // at once unless an effect is already playing.
            _isPreviewEffectExecutedAutomatically = !_isPreviewEffectExecutedAutomatically;
            _toggleAutoPreview.IsChecked = _isPreviewEffectExecutedAutomatically;
            if (_isPreviewEffectExecutedAutomatically && !IsEffectPlaying)
            {
                UpdatePreviewIfAutoPlayIsActive();
            }
        }

        private void TogglePlayPauseCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            TogglePlaySequence();
        }

        private void HandleThumbnailsEnabledChangedImpl(bool isEnabled)
        {
            // Only ItemVM entries of the shared selection are handed over. _timelineEditor is null
            // before Init, so then only the setting is saved.
            var items = new HashSet<ItemVM>();
            foreach (IItemContent item in TimelineSelection.Instance.Items)
            {
                if (item is ItemVM tsi)
                {
                    items.Add(tsi);
                }
            }
            _timelineEditor?.ToggleThumbnails(isEnabled, items);
            Properties.Settings.Default.AreThumbnailsEnabled = isEnabled;
        }

        private void ToggleTimelineSnapCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The toggle button follows through EffectTimelinePropertyChanged; focus returns to
            // the control afterwards.
            _timeline.EnableSnapping = !_timeline.EnableSnapping;
            Focus();
        }

        private void ToggleTrackCursorCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _timeline.TrackCursor = !_timeline.TrackCursor;
            Focus();
        }

        #endregion
    }
}
