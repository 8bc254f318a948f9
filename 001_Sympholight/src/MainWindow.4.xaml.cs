/*
 * Handles the main window's tab switching, closing, file drops and the show life cycle of new,
 * load and save. Switching tabs copies per-tab state, such as the snap-to-grid setting, into
 * fields, loads the matching configuration into the shared configuration manager, and then
 * repopulates the menus. Loading runs from Data_LoadShow or Data_LoadShowByFilename through
 * Data_HandleLoad and Data_LoadFromFile into the show file manager, whose opening and loaded
 * events then reset and rebuild the window state on the UI thread. A failed load falls back to
 * Data_NewShow. Saving runs from ProcessPendingChanges or Data_LoadShow through Data_StoreShow,
 * which handles the user prompts, to Data_HandleStore, which writes either a patch file or a temp
 * file that then replaces the target. The _isInitializing flag is set while a file loads, and
 * while it is set, tab-change events are ignored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Ribbon;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.ShowManagement;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.OldRenderEngine.Effects;
using Torverex.Scripting.Compatibility;
using Microsoft.Win32;
using Sympholight.Wave3D;
using Sympholight.Wave3D.Tools;
using WaveEngine.Common.Math;
using DockingWindow = ActiproSoftware.Windows.Controls.Docking.DockingWindow;
using MessageBox = Sympholight.MessageBoxThemed.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Strings = Frontend.Backend.Strings.Strings;

namespace Sympholight
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow, INotifyPropertyChanged
    {
        #region Event handler

        /// <summary>
        /// Reacts to one removed and one added tab. The tab being left stops its engines,
        /// deactivates its editors and saves its snap-to-grid value. The tab being entered loads
        /// its configuration into the shared default configuration and restores that value. A
        /// selection change that adds or removes more than one item at once is not handled by
        /// either branch.
        /// </summary>
        private void TabsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Data_LoadFromFile sets _isInitializing while a show file loads, so selection changes
            // caused by the load are marked handled and skipped. The previously selected tab is
            // reselected once the load is done.
            if (_isInitializing)
            {
                e.Handled = true;
                return;
            }

            if (e.RemovedItems.Count == 1)
            {
                if (e.RemovedItems[0] is TabItem removedTab)
                {
                    if (removedTab == _tabSync)
                    {
                        // Leaving Sync stops the data graph and the ASI scan and turns the frame
                        // queue buffer off. SnapToGrid lives in the shared default configuration,
                        // so its current value is copied to _snapshotSyncCurrentSnapshot and
                        // written back when Sync is selected again.
                        DataGraph.Stop();
                        _asiModel.StopScan();

                        _configurationManager.DefaultConfiguration.Core.FrameQueueBuffer.IsActive = false;

                        Tabs_DeactivateCurrentTab();
                        Tabs_DeactivateEditors();
                        SetDmxPreviewActive(false);
                        _snapshotSyncCurrentSnapshot = _configurationManager.DefaultConfiguration.Settings.SnapToGrid;
                    }
                    else if (removedTab == _tabSceneryo)
                    {
                        // Leaving Sceneryo stops the testing tool and disables the matrix
                        // visualization and the docking windows. It keeps Sceneryo's own
                        // SnapToGrid value in _snapshotModeSceneryo, apart from the Sync value.
                        TestingTool.IsRunning = false;
                        _configurationManager.DefaultConfiguration.Core.FrameQueueBuffer.IsActive = false;
                        Tabs_DeactivateCurrentTab();

                        Tabs_DeactivateEditors();
                        SetMatrixVisualizationActive(false);
                        Tabs_DeactivateDocking();

                        _snapshotModeSceneryo = _configurationManager.DefaultConfiguration.Settings.SnapToGrid;

                        if (_configurationManager.CurrentConfiguration != null)
                        {
                            // A pending model group edit is settled before the tab is left. The
                            // user may apply it through the model editor; either way the group
                            // context is cleared and the edit is cancelled, so no unfinished edit
                            // survives the tab change.
                            if (_configurationManager.CurrentConfiguration.Editors.Selection3DManager?.Context is Selection3DModifyGroupContext context)
                            {
                                if (MessageBox.Show(Strings.ApplyChangesMessage, Strings.ModelGroupsEditor, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                                {
                                    // On Yes, the context is handed to the model editor before it
                                    // is cleared below.
                                    _sceneryoEditor.ShowModelEditor.Show(context);
                                }

                                context.Clear(false);
                                _sceneryoEditor.CancelModelEdit();
                            }

                            // Passing a null entity at the origin with zero as the last argument
                            // to the selected scene tool clears its entity selection.
                            _configurationManager.CurrentConfiguration.Editors.SceneToolManager?.SelectedTool?.SelectEntity(new EntitySelectionEventArgs(null, Vector3.Zero, 0));
                        }
                    }
                    else if (removedTab == _tabSchedules)
                    {
                        // Schedules only needs its frame queue buffer switched off; each tab
                        // switches it back on when it is selected.
                        _configurationManager.DefaultConfiguration.Core.FrameQueueBuffer.IsActive = false;
                    }
                }
            }
            if (e.AddedItems.Count == 1)
            {
                if (e.AddedItems[0] is TabItem addedTab)
                {
                    // The testing tool is disabled for every newly selected tab. It is re-enabled
                    // further down only for Sceneryo, and only when its checkbox is checked.
                    TestingTool.IsEnabled = false;

                    if (addedTab == _tabSceneryo)
                    {
                        // Each tab follows the same sequence. It loads its configuration by ID,
                        // switches the frame queue buffer on, sets which scene tab is shown,
                        // restores its own settings and then activates its editor tab.
                        _configurationManager.LoadConfiguration(_wave3dConfiguration.ID);
                        _configurationManager.DefaultConfiguration.Core.FrameQueueBuffer.IsActive = true;
                        _configurationManager.DefaultConfiguration.Settings.SceneTab = SceneTab.Sceneryo;
                        _configurationManager.DefaultConfiguration.Settings.SnapToGrid = _snapshotModeSceneryo;

                        _configurationManager.ActivateTab(EditorTab.Sceneryo);

                        SetSelectionSceneryo(_sceneryoEditor.CurrentSingleSelectedGroup);

                        // IsChecked is nullable. The matrix visualization is switched on only for
                        // a definite true; null or false changes nothing here.
                        if (_checkBoxSceneryoMatrixGrid.IsChecked.HasValue)
                        {
                            if (_checkBoxSceneryoMatrixGrid.IsChecked.Value)
                            {
                                SetMatrixVisualizationActive(true);
                            }
                        }

                        if (_checkBoxSceneryoTestingToolIsEnabled.IsChecked.GetValueOrDefault())
                        {
                            TestingTool.IsEnabled = true;
                        }

                        // The property grid gets a single subject when exactly one item is
                        // selected and a subject collection otherwise, which also covers an empty
                        // selection.
                        if (SelectorSceneryo.PropertyGridSelection.Count == 1)
                        {
                            _propertyGridSelectionSource.Subject = SelectorSceneryo.PropertyGridSelection[0];
                        }
                        else
                        {
                            _propertyGridSelectionSource.Subjects = SelectorSceneryo.PropertyGridSelection;
                        }
                    }
                    else
                    {
                        // Any tab other than Sceneryo clears the property grid subject, so the
                        // Sceneryo selection is not shown there.
                        _propertyGridSelectionSource.Subject = null;
                    }

                    if (addedTab == _tabSync)
                    {
                        // Pending design-time changes flagged in _emDesignTimeDataUpdated are
                        // reloaded into the user data view only once, on the next entry into Sync,
                        // and the flag is then reset.
                        if (_emDesignTimeDataUpdated)
                        {
                            _tiUserData.ReLoad();
                            _emDesignTimeDataUpdated = false;
                        }

                        _configurationManager.LoadConfiguration(_syncConfiguration.ID);
                        _configurationManager.DefaultConfiguration.Core.FrameQueueBuffer.IsActive = true;
                        _configurationManager.DefaultConfiguration.Settings.SceneTab = SceneTab.Sync;
                        _configurationManager.DefaultConfiguration.Settings.SnapToGrid = _snapshotSyncCurrentSnapshot;

                        _configurationManager.ActivateTab(EditorTab.Sync);

                        // The DMX preview returns to the state stored in _dmxPreviewIsActive
                        // rather than always being switched on.
                        SetDmxPreviewActive(_dmxPreviewIsActive);

                        // The shared settings receive the sequence item currently selected in the
                        // sync editor.
                        _configurationManager.DefaultConfiguration.Settings.SequenceItem = _syncEditor.GetSelectedSequenceItem();
                    }
                    else if (addedTab == _tabSchedules)
                    {
                        _configurationManager.LoadConfiguration(_schedulesConfiguration.ID);
                        _configurationManager.DefaultConfiguration.Core.FrameQueueBuffer.IsActive = true;
                        _configurationManager.DefaultConfiguration.Settings.SceneTab = SceneTab.Plan;

                        _configurationManager.ActivateTab(EditorTab.Schedules);
                    }

                    // Menus are rebuilt after every tab switch so that they follow the newly
                    // activated tab.
                    Menus_PopulateAll();
                }

                // Make sure the property grid is activated when the output window is docked on top of it.
                if (e.AddedItems[0] is ToolWindow addedWindow && addedWindow == _outputWindow)
                {
                    ((DockingWindow)_propertyGrid)?.Activate();
                }
            }
        }

        /// <summary>
        /// Close raises the window's Closing event, where a handler can still cancel the close.
        /// </summary>
        private void CloseApplication(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void HandleEventWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The pending-changes prompt runs first. Only when it is not cancelled are the window
            // placement and user settings stored and Cleanup called, so a cancelled close leaves
            // everything running.
            if (ProcessPendingChanges())
            {
                // The user wants to cancel.
                e.Cancel = true;
                return;
            }

            // When the main window is closed, we store it's dimensions and other related data.
            if (WindowState != WindowState.Minimized)
            {
                // If the window is minimized, we do not store the data; instead the values will be kept and stored at next shutdown.
                Properties.Settings.Default.MainWindowState = WindowState;
            }
            // RestoreBounds holds the normal-state position and size, so a maximized or minimized
            // window still stores the bounds it would restore to.
            Properties.Settings.Default.MainWindowLocation = RestoreBounds.TopLeft;
            Properties.Settings.Default.MainWindowSize = RestoreBounds.Size;

            // User settings are stored before Cleanup runs.
            Data_StoreUserSettings();

            Cleanup();
        }

        private void HandleWindowStateChanged(object sender, EventArgs e)
        {
            // Only non-minimized states are kept, so _lastMainWindowState holds the last visible
            // state, such as Maximized, to return to.
            if (WindowState != WindowState.Minimized)
            {
                // When the window gets restored from the tray, we have to restore the prevous WindowState, since it is changed automatically to 'Normal'.
                _lastMainWindowState = WindowState;
            }
        }

        /// <summary>
        /// Opens a dropped show. Only the first file of a file drop is used, and only if it exists.
        /// The event is marked handled for any file drop, even one that is then ignored.
        /// </summary>
        private void HandleMainWindowGridPreviewDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Handled = true;

                var droppedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
                var droppedFileName = droppedFiles?.FirstOrDefault();

                if (droppedFileName != null && File.Exists(droppedFileName))
                {
                    // Ask before replacing an open show.
                    if (!string.IsNullOrEmpty(ShowFileName) && MessageBox.Show(this, Resource.OpenDroppedShowMessage, ApplicationName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
                    {
                        return;
                    }

                    // Data_LoadShow receives the file name, so it skips its open dialog. It still
                    // runs its own pending-changes prompt after the replace question above.
                    Data_LoadShow(droppedFileName);
                }
            }
        }

        /// <summary>
        /// Returns true when any of the backend models, the sync editor model, the wire model or
        /// the workflow model is dirty. The workflow model is read through IEditableModel, and only
        /// when the other three are clean.
        /// </summary>
        private bool HasPendingChanges()
        {
            if (!Frontend.Backend.Models.IsDirty && !_syncEditor.Model.IsDirty && !WireModel.IsDirty)
            {
                return ((IEditableModel)_workflowModel).IsDirty;
            }

            return true;
        }

        /// <summary>
        /// Asks the user to save pending changes.
        /// </summary>
        /// <returns><c>true</c> if the user cancelled, otherwise <c>false</c>.</returns>
        private bool ProcessPendingChanges()
        {
            // When there are pending changes and AskToSaveChanges is on, Yes saves and No goes on
            // without saving. When AskToSaveChanges is off, this returns false without asking. A
            // failed or refused save, or a closed file dialog, counts as cancelling.
            if (HasPendingChanges())
            {
                var titleName = string.IsNullOrEmpty(_showFileName) ? Resource.UntitledFileName : _showFileName;

                if (Properties.Settings.Default.AskToSaveChanges)
                {
                    var result = MessageBox.Show(this, $"{titleName} {Strings.SaveMessage}", ApplicationName, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning, MessageBoxResult.Yes);
                    if (result != MessageBoxResult.Cancel)
                    {
                        if (result == MessageBoxResult.Yes)
                        {
                            // A named show is saved in place, as the current show file and with
                            // user interaction.
                            if (!string.IsNullOrEmpty(ShowFileName))
                            {
                                if (!Data_StoreShow(ShowFileName, true, false))
                                {
                                    // Cancel if saving is aborted by the user
                                    return true;
                                }
                            }
                            else
                            {
                                // An untitled show needs a target first; closing the dialog
                                // without picking a file cancels.
                                var saveFileDialog = Data_ShowSaveFileDialog();

                                if (saveFileDialog.ShowDialog() == true)
                                {
                                    if (!Data_StoreShow(saveFileDialog.FileName, true, false))
                                    {
                                        // Cancel if saving is aborted by the user
                                        return true;
                                    }
                                }
                                else
                                {
                                    // Cancel if the user has not selected a file.
                                    return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Cancel if the user does not proceed
                        return true;
                    }
                }
            }

            return false;
        }

        private void HandleShowFileManagerShowOpening(object sender, CancelEventArgs e)
        {
            // When this runs on the UI thread, the work is done directly. Otherwise the work is
            // queued with BeginInvoke, which returns before it has run.
            if (Dispatcher.CheckAccess())
            {
                Data_HandleShowFileManagerShowOpening();
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(Data_HandleShowFileManagerShowOpening));
            }
        }

        /// <summary>
        /// Prepares the window for an incoming show. It clears the user data and stops data graph
        /// cloning until Data_HandleShowFileManagerShowLoaded turns it back on. It also prepares
        /// the ambient container and empties the undo history, so no undo step refers to the old
        /// show.
        /// </summary>
        private void Data_HandleShowFileManagerShowOpening()
        {
            _tiUserData.Clear();

            // Turning off cloning to avoid undesired high memory spikes
            DataGraph.DisableCloning();

            _ambientContainer.Prepare();

            UndoRedoManager.Clear();
        }

        private void HandleShowFileManagerShowLoaded(object sender, EventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                // Uses the same UI-thread dispatch as the show-opening handler.
                Data_HandleShowFileManagerShowLoaded();
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(Data_HandleShowFileManagerShowLoaded));
            }
        }

        private void HandleShowFileManagerMediaImported(object sender, EventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                // Uses the same UI-thread dispatch; the template refresh runs on the UI thread.
                Data_HandleShowFileManagerMediaImported();
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(Data_HandleShowFileManagerMediaImported));
            }
        }

        private void HandleShowFileManagerLibraryImported(object sender, EventArgs e)
        {
            // The list is first replaced by an empty one, so the final assignment always sets a
            // different value than the current one, even when FixtureDeviceTypes returns the
            // instance already assigned.
            _montageControlModel.FixtureTypes = new List<ISystemDeviceType>().AsReadOnly();
            _montageControlModel.FixtureTypes = Frontend.Backend.Models.SystemModel.FixtureDeviceTypes;
        }

        private void Data_HandleShowFileManagerShowLoaded()
        {
            // Rebuilds the window after a load, in this order: menus, show file name,
            // recent-project setting, default fade times and edit mode. It then releases content
            // no longer needed, selects the first timeline, scene and montage target, re-enables
            // cloning and marks the sync model clean.
            Menus_PopulateAll();

            var showFm = Frontend.Backend.Core.ShowFileManager;

            // Update the file name.
            ShowFileName = showFm.ShowName;

            // For MRU lists, store the project file name instead of the patch file in the autosave directory
            var lastLoadedOrSavedProject = ShowFileName;
            // A show loaded as a patch file from the autosave directory is recorded under a
            // project name instead. The text from the last occurrence of the patch extension
            // onward is replaced by the project extension, so the autosave path Demo plus the
            // patch extension becomes Demo plus the project extension. Other names are stored
            // unchanged.
            if (lastLoadedOrSavedProject != null)
            {
                var extensionIndex = lastLoadedOrSavedProject.LastIndexOf(Frontend.Backend.Configuration.PatchFileExtension, StringComparison.Ordinal);

                if (lastLoadedOrSavedProject.StartsWith(showFm.AutoSaveDirectory, StringComparison.Ordinal) && extensionIndex != -1)
                {
                    lastLoadedOrSavedProject = lastLoadedOrSavedProject.Substring(0, extensionIndex);
                    lastLoadedOrSavedProject = lastLoadedOrSavedProject + Strings.SympholightProjectExtensionName;
                }

                Properties.Settings.Default.LastLoadedOrSavedProject = lastLoadedOrSavedProject;
            }

            var designTimeContent = Frontend.Backend.Models.DesignTimeContent;

            // configure tiUserData
            var showInformationEntries = designTimeContent.GetElementsByClass(ShowInformation.Class);
            // Fade times and edit mode are read from the show information only when exactly one
            // entry exists. With none or several entries, the stored settings and IsEditMode keep
            // their previous values.
            if (showInformationEntries.Count == 1)
            {
                var defaultFadeTime = showInformationEntries[0].GetPropertyValue((ContentObjectPropertyDescriptor<long, long>)ShowInformation.PropertyDefaultFadeTime);
                var defaultAudioFadeTime = showInformationEntries[0].GetPropertyValue((ContentObjectPropertyDescriptor<long, long>)ShowInformation.PropertyDefaultMediaFadeTime);

                // The fade times are treated as milliseconds. Multiplying by
                // TimeSpan.TicksPerMillisecond (10,000) turns 500 into 5,000,000 ticks, which is
                // half a second.
                Properties.Settings.Default.DefaultFadeTimesForEffects = new TimeSpan(defaultFadeTime * TimeSpan.TicksPerMillisecond);
                Properties.Settings.Default.DefaultFadeTimesForMedia = new TimeSpan(defaultAudioFadeTime * TimeSpan.TicksPerMillisecond);
                Properties.Settings.Default.Save();

                _tiUserData.SetDefaultFadeTimesForEffects(defaultFadeTime);
                _tiUserData.SetDefaultFadeTimesForMedia(defaultAudioFadeTime);

                IsEditMode = showInformationEntries[0].GetPropertyValue((ContentObjectPropertyDescriptor<bool, bool>)ShowInformation.PropertyIsLivePreviewEnabled);
            }

            // clean up
            for (var i = 0; i < designTimeContent.Elements.Count; i += 1)
            {
                // Every element that is neither a sequence nor a master/slave state and still has
                // external references is released before the content is cleaned up.
                var current = designTimeContent.Elements[i];

                if ((current.Type != Sequence.Type) && (current.Type != Sympholight.MasterSlave.ContentModel.MasterSlaveState.Type) && current.HasExternalReferences)
                {
                    current.Release();
                }
            }

            designTimeContent.Cleanup();

            // Force elements into the data graph in case they are dirty.
            _ambientContainer.UpdateFromDesignTimeModel();

            // Set combobox Timeline
            _comboBox_Timeline.SelectedIndex = 0;
            // The timeline, scene and montage target selectors start at their first entries for
            // the new show.
            _sceneManager.SelectedIndex = 0;
            _comboBoxMontageEngineTarget.SelectedIndex = 0;

            // Cloning was switched off in Data_HandleShowFileManagerShowOpening. It resumes only
            // after the ambient container has been filled from the design-time model.
            DataGraph.EnableCloning();

            // Mark the model as 'clean'. The show was just loaded, so it cannot have pending changes.
            _syncEditor.Model.IsDirty = false;

            // Handle shows without a valid file name property defensively.
            var uiShowName = "unnamed Show";
            // The name sent to the TiUsb manager follows three cases. A rooted path gives just the
            // file name with its extension. Any other name is used as given. A null or empty name
            // gives the fixed placeholder.
            if (!string.IsNullOrEmpty(Frontend.Backend.Core.ShowFileManager.ShowName))
            {
                uiShowName = Path.IsPathRooted(Frontend.Backend.Core.ShowFileManager.ShowName) ? new FileInfo(Frontend.Backend.Core.ShowFileManager.ShowName).Name : Frontend.Backend.Core.ShowFileManager.ShowName;
            }

            Frontend.Backend.Core.TiUsbManager.SetShowInfo(uiShowName);
        }

        /// <summary>
        /// Refreshes the effect templates so that the selector reflects newly imported media.
        /// </summary>
        private void Data_HandleShowFileManagerMediaImported()
        {
            _effectTemplateSelector.EffectTemplates.Update();
        }

        /// <summary>
        /// Creates the save file dialog for project files.
        /// </summary>
        /// <param name="initialDirectory">Sets the intital directory form where the save file dialog should be opended.</param>
        /// <returns>The configured save file dialog.</returns>
        private SaveFileDialog Data_ShowSaveFileDialog(string initialDirectory = "")
        {
            // InitialDirectory uses the ProjectFilesLocation setting first, then the
            // initialDirectory argument, then an empty string. The suggested name is the current
            // show's name without its extension, and the filter offers both the project and patch
            // extensions.
            return new SaveFileDialog
            {
                InitialDirectory = !string.IsNullOrEmpty(Properties.Settings.Default.ProjectFilesLocation) ? Properties.Settings.Default.ProjectFilesLocation : !string.IsNullOrEmpty(initialDirectory) ? initialDirectory : string.Empty,
                FileName = !string.IsNullOrEmpty(_showFileName) ? Path.GetFileNameWithoutExtension(_showFileName) : string.Empty,
                DefaultExt = Strings.SympholightProjectExtensionName,
                Filter = string.Format(Strings.ProjectTypeDescription, Strings.SympholightProjectExtensionName, Frontend.Backend.Configuration.PatchFileExtension),
            };
        }

        private void Data_NewShow()
        {
            // Resets to an empty show. The unique name component is cleared before the new show is
            // created. The matrix offsets return to zero, live output is switched off, and the
            // dirty state is cleared so the empty show triggers no save prompt.
            Data_PrepareNewShow();
            Frontend.Backend.Models.DesignTimeContent.UniqueNameComponent.Clear();
            Frontend.Backend.Core.ShowFileManager.CreateNewShow(false);

            _configurationManager.DefaultConfiguration.Settings.MatrixOffsetX = 0;
            _configurationManager.DefaultConfiguration.Settings.MatrixOffsetY = 0;

            _checkBoxLiveOutput.IsChecked = false;

            Data_SetDirtyState(false);
        }

        /// <summary>
        /// Loads a show without asking about pending changes. On success it becomes the current
        /// show and is marked clean. On failure an error is logged, unless the path lies under
        /// InitialProjectPath, and an empty show is created.
        /// </summary>
        private void Data_LoadShowByFilename(string showFileName)
        {
            if (Data_HandleLoad(showFileName))
            {
                ShowFileName = showFileName;
                Data_SetDirtyState(false);

                return;
            }

            if (showFileName != null && !showFileName.StartsWith(Frontend.Backend.Configuration.InitialProjectPath, StringComparison.Ordinal))
            {
                _log.Error($"Couldn't open previous project loaded at startup because project {showFileName} doesn't exist");
            }

            // In case of failure load an empty project
            Data_NewShow();
        }

        /// <summary>
        /// Loads a show after the pending-changes prompt; with a null fileName, the user first
        /// picks a file. Unlike ProcessPendingChanges, an existing name is saved in place only when
        /// it is a rooted path. Otherwise the save dialog asks for a target.
        /// </summary>
        private void Data_LoadShow(string fileName = null)
        {
            // Review "dirty" state and ask the user to save the changes.
            if (HasPendingChanges() && Properties.Settings.Default.AskToSaveChanges)
            {
                var titleName = string.IsNullOrEmpty(_showFileName) ? Resource.UntitledFileName : _showFileName;

                var result = MessageBox.Show(this, $"{titleName} {Strings.SaveMessage}", ApplicationName, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning, MessageBoxResult.Yes);
                if (result != MessageBoxResult.Cancel)
                {
                    if (result == MessageBoxResult.Yes)
                    {
                        if (!string.IsNullOrEmpty(ShowFileName) && Path.IsPathRooted(ShowFileName))
                        {
                            if (!Data_StoreShow(ShowFileName, true, false))
                            {
                                // Cancel if saving is aborted by the user
                                return;
                            }
                        }
                        else
                        {
                            var saveFileDialog = Data_ShowSaveFileDialog();

                            if (saveFileDialog.ShowDialog() == true)
                            {
                                if (!Data_StoreShow(saveFileDialog.FileName, true, false))
                                {
                                    // Cancel if saving is aborted by the user
                                    return;
                                }
                            }
                            else
                            {
                                // Cancel if the user has no yet selected a file in case of a new project.
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // Cancel if the user does not proceed
                    return;
                }
            }

            // If called without specifying a patch file the file dialog is opened first.
            if (fileName == null)
            {
                // If no filename is specified, try to open a file dialog to ask the user to select one.
                var openFileDialog = new OpenFileDialog
                {
                    DefaultExt = Strings.SympholightProjectExtensionName,
                    Filter = string.Format(Strings.ProjectTypeDescription, Strings.SympholightProjectExtensionName, Frontend.Backend.Configuration.PatchFileExtension)
                };

                // If the dialog is canceled, return to handle the next event
                if (openFileDialog.ShowDialog() != true)
                {
                    return;
                }

                // Case path of the selected file is equal to the current open file, return
                if (openFileDialog.FileName == ShowFileName)
                {
                    // Choosing the file that is already open does not reload it; only a warning is
                    // shown.
                    _notify.WarnFormat(Resource.AlreadyOpen, ShowFileName);
                    return;
                }

                fileName = openFileDialog.FileName;
            }

            if (Data_HandleLoad(fileName))
            {
                // After a successful load, each model's ModifiedDuringLoad flag becomes its dirty
                // state, so changes made while loading count as pending. The flag is then reset
                // for the next load.
                ShowFileName = fileName;

                Frontend.Backend.Models.SystemModel.IsDirty = Frontend.Backend.Models.SystemModel.ModifiedDuringLoad;
                Frontend.Backend.Models.SystemModel.ModifiedDuringLoad = false;

                Frontend.Backend.Models.RdmDesignTimeModel.IsDirty = Frontend.Backend.Models.RdmDesignTimeModel.ModifiedDuringLoad;
                Frontend.Backend.Models.RdmDesignTimeModel.ModifiedDuringLoad = false;

                Frontend.Backend.Models.LayoutModel.IsDirty = Frontend.Backend.Models.LayoutModel.ModifiedDuringLoad;
                Frontend.Backend.Models.LayoutModel.ModifiedDuringLoad = false;

                Frontend.Backend.Models.SceneModel.IsDirty = Frontend.Backend.Models.SceneModel.ModifiedDuringLoad;
                Frontend.Backend.Models.SceneModel.ModifiedDuringLoad = false;

                Frontend.Backend.Models.DesignTimeContent.IsDirty = Frontend.Backend.Models.DesignTimeContent.ModifiedDuringLoad;
                Frontend.Backend.Models.DesignTimeContent.ModifiedDuringLoad = false;

                Frontend.Backend.Models.ScriptModel.IsDirty = Frontend.Backend.Models.ScriptModel.ModifiedDuringLoad;
                Frontend.Backend.Models.ScriptModel.ModifiedDuringLoad = false;

                ((IEditableModel)Frontend.Backend.Models.DesignTimeWorkflowModel).IsDirty = ((IEditableModel)Frontend.Backend.Models.DesignTimeWorkflowModel).ModifiedDuringLoad;
                ((IEditableModel)Frontend.Backend.Models.DesignTimeWorkflowModel).ModifiedDuringLoad = false;
                return;
            }

            // A failed load leaves an empty show and switches backups off.
            Data_NewShow();
            Frontend.Backend.Configuration.IsBackupEnabled = false;
        }

        /// <summary>
        /// Runs the load and keeps the recent list in step. A loaded file is added and remembered
        /// as the last project; a missing or failed one is removed. A missing file never reaches
        /// Data_LoadFromFile, so it shows no error message. Live output is switched off first, and
        /// menus are deactivated in every case.
        /// </summary>
        private bool Data_HandleLoad(string fileName)
        {
            var success = false;

            _checkBoxLiveOutput.IsChecked = false;

            if (File.Exists(fileName))
            {
                success = Data_LoadFromFile(fileName);
            }

            if (success)
            {
                Lru.AddFilenameToList(fileName);
                Properties.Settings.Default.LastLoadedOrSavedProject = fileName;
                Properties.Settings.Default.Save();
            }
            else
            {
                Lru.RemoveFilenameFromList(fileName);
            }

            Menus_DeactivateAll();

            return success;
        }

        /// <summary>
        /// Loads through the show file manager while tab events are suppressed, then reselects the
        /// tab that was active before the load. Success returns true, with a notice for migrated
        /// shows. Each listed failure is logged and shown in a message box, and any result not
        /// listed returns false without a message.
        /// </summary>
        private bool Data_LoadFromFile(string fileName)
        {
            // Keep the selected tab while the show is loading.
            var selectedTab = _tabs.SelectedItem;
            _isInitializing = true;

            var result = Frontend.Backend.Core.ShowFileManager.LoadFromFile(fileName);
            if (result == LoadShowResult.Success)
            {
                // The system model's type counters are refreshed only after a successful load.
                Frontend.Backend.Models.SystemModel.UpdateTypeCounterDictionary();
            }

            _isInitializing = false;
            _tabs.SelectedItem = selectedTab;

            var caption = Resource.LoadShowErrorCaption;

            switch (result)
            {
                case LoadShowResult.Success:
                    if (Frontend.Backend.Core.ShowFileManager.IsMigratedShow)
                    {
                        _notify.Info(Strings.InfoShowUpdate);
                    }
                    return true;
                case LoadShowResult.InvalidShow:
                    _log.Error(Strings.ErrorLoadShowInvalid);
                    MessageBox.Show(Strings.ErrorLoadShowInvalid + Resource.LoadShowErrorDetails, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case LoadShowResult.CorruptedShow:
                    _log.Error(Strings.ErrorLoadShowInvalid);
                    MessageBox.Show(Resource.LoadShowCorruptedMessage, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case LoadShowResult.ModelVersionMismatch:
                    _log.Error(Strings.ErrorLoadShowModelVersionMismatch);
                    MessageBox.Show(Strings.ErrorLoadShowModelVersionMismatch, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case LoadShowResult.VersionMismatch:
                    _log.Error(Strings.ErrorLoadShowVersionMismatch);
                    MessageBox.Show(Strings.ErrorLoadShowVersionMismatch, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case LoadShowResult.FileNotFound:
                    _log.Error(Strings.ErrorLoadShowFileNotFound);
                    MessageBox.Show(Strings.ErrorLoadShowFileNotFound, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case LoadShowResult.PatchImportFailed:
                    _log.Error(Strings.ErrorImportPatch);
                    MessageBox.Show(Strings.ErrorImportPatch + Resource.LoadShowErrorDetails, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case LoadShowResult.NewerVersion:
                    _log.Error(Strings.ErrorLoadShowVersionMismatch);
                    MessageBox.Show(Strings.ErrorLoadShowVersionNewer, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
            }

            return false;
        }

        /// <summary>
        /// Store the show under the given file name.
        /// </summary>
        /// <param name="fileName">File location of the project file.</param>
        /// <param name="updateShowFileName">Whether the stored file becomes the current show file.</param>
        /// <param name="autoSaveOnly">Whether the show is stored silently without user interaction.</param>
        private bool Data_StoreShow(string fileName, bool updateShowFileName, bool autoSaveOnly = false)
        {
            // Outside autosave, the data graph and ASI scan are stopped before saving. If the scan
            // does not stop, the save is abandoned and false is returned.
            if (!autoSaveOnly)
            {
                DataGraph.Stop();
                if (!_asiModel.StopScan())
                {
                    return false;
                }
            }

            // The target's extension, compared without regard to case, decides between patch file
            // storage and project file storage.
            var isPatchFile = new FileInfo(fileName).Extension.Equals(Frontend.Backend.Configuration.PatchFileExtension, StringComparison.OrdinalIgnoreCase);

            // Warn before storing a show that uses a custom library.
            if (!autoSaveOnly && !isPatchFile && Frontend.Backend.Core.ShowFileManager.LibraryManager.UsesCustomLibrary)
            {
                // Patch files and autosaves skip this warning; Cancel aborts the save with false.
                var message = string.Concat(Resource.CustomLibrarySaveWarning, Environment.NewLine, Resource.CustomLibrarySaveHint, Environment.NewLine, Environment.NewLine, Resource.CustomLibrarySaveQuestion);
                if (MessageBox.Show(this, message, Resource.CustomLibrarySaveCaption, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                {
                    return false;
                }
            }

            // A migrated show is stored under a new name to keep the original file.
            if (!autoSaveOnly && updateShowFileName && Frontend.Backend.Core.ShowFileManager.IsMigratedShow)
            {
                // Saving a migrated show under another name only informs the user. Saving over its
                // own file asks first: Yes opens the save dialog with the show name plus the
                // migrated suffix, No overwrites the current file, and Cancel or a closed dialog
                // aborts.
                if (Frontend.Backend.Core.ShowFileManager.ShowName != fileName)
                {
                    MessageBox.Show(this, string.Concat(Resource.MigratedShowNotice, Environment.NewLine, Resource.MigratedShowSavedInfo), Resource.MigratedShowInfoCaption, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    var message = string.Concat(Resource.MigratedShowNotice, Environment.NewLine, Resource.MigratedShowOverwriteWarning, Environment.NewLine, Environment.NewLine, Resource.MigratedShowSaveAsHint, Environment.NewLine, Resource.MigratedShowSaveAsQuestion);
                    var result = MessageBox.Show(this, message, Resource.MigratedShowSaveCaption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        var saveFileDialog = Data_ShowSaveFileDialog();
                        saveFileDialog.FileName = !string.IsNullOrEmpty(_showFileName) ? Path.GetFileNameWithoutExtension(_showFileName) + Resource.MigratedShowFileNameSuffix : string.Empty;

                        if (saveFileDialog.ShowDialog() == true)
                        {
                            fileName = saveFileDialog.FileName;
                            // The newly chosen target may have a different extension, so the patch
                            // check is repeated.
                            isPatchFile = new FileInfo(fileName).Extension.Equals(Frontend.Backend.Configuration.PatchFileExtension, StringComparison.OrdinalIgnoreCase);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else if (result == MessageBoxResult.Cancel)
                    {
                        return false;
                    }
                }
            }

            var success = Data_HandleStore(fileName, updateShowFileName, isPatchFile);

            // On success the file may become the current show, is added to the recent list and is
            // remembered as the last project. On failure it is removed from the recent list.
            // Notifications appear only outside autosave, and menus are deactivated either way.
            if (success)
            {
                if (updateShowFileName)
                {
                    ShowFileName = fileName;
                }

                Lru.AddFilenameToList(fileName);
                Properties.Settings.Default.LastLoadedOrSavedProject = fileName;
                Properties.Settings.Default.Save();

                if (!autoSaveOnly)
                {
                    _notify.InfoFormat(Resource.SavedSucceed, fileName);
                }
            }
            else
            {
                Lru.RemoveFilenameFromList(fileName);

                if (!autoSaveOnly)
                {
                    _notify.ErrorFormat(Resource.SavedFailed, fileName);
                }
            }

            Menus_DeactivateAll();

            return success;
        }

        /// <summary>
        /// Patch files are written by Data_StorePatchFile. Project files are first written to a
        /// temp file next to the target, named with a _temp- suffix and a timestamp from year to
        /// second. The target is replaced only after a successful write; otherwise the temp file is
        /// deleted. An exception while writing or replacing makes the result false.
        /// </summary>
        private bool Data_HandleStore(String fileName, bool updateShowFileName, bool isPatchFile)
        {
            var success = false;

            if (isPatchFile)
            {
                success = Data_StorePatchFile(fileName);
            }
            else
            {
                // Store into a temp file first
                var tempFileName = $"{fileName}_temp-{DateTime.Now.ToString("yyyy-MM-dd_hh-mm-ss", CultureInfo.InvariantCulture)}";

                try
                {
                    // FileShare.None locks the temp file while the show is written. The stream is
                    // closed before the finally block moves the file.
                    using (var tempStream = new FileStream(tempFileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        // The target file name is passed along with the stream, even though the
                        // data goes to the temp file.
                        success = Frontend.Backend.Core.ShowFileManager.SaveToStream(tempStream, false, updateShowFileName, new List<object>(), null, fileName);
                    }
                }
                catch (Exception)
                {
                    success = false;
                }
                finally
                {
                    try
                    {
                        //  If data is successful stored replace existing file otherwise delete it.
                        if (success)
                        {
                            // File.Move fails when the destination exists, so the original is
                            // deleted first and the move is attempted only once it is gone.
                            File.Delete(fileName);
                            if (!File.Exists(fileName))
                            {
                                File.Move(tempFileName, fileName);
                            }
                        }
                        else
                        {
                            File.Delete(tempFileName);
                        }
                    }
                    catch (Exception)
                    {
                        success = false;
                    }
                }
            }
            return success;
        }

        #endregion
    }
}
