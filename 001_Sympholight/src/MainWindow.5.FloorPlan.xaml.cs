// Part 5's handlers and helpers as the first commit wrote them, against a floor-plan editor of
// another product whose types are in no file (Global, GlobalControl, FloorPlan, PatchLayout, ISelectService, ...).
// Kept aside, out of the build (excluded.txt); the built MainWindow.Commands.xaml.cs holds this program's versions.
using System;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Diagnostics;
using System.Windows.Media.Media3D;
using Torverex.Devices.Dmx;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Threading;
using ActiproSoftware.Shared.Input;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.Bars;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using ActiproSoftware.Windows.Input;
using Torverex.Devices;
using Torverex.DistributedData;
using Torverex.Model.Dmx;
using log4net;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using Label = System.Windows.Controls.Label;
using Microsoft.Win32;
using Sympholight.ActionPad;
using Sympholight.Button;
using Sympholight.Common;
using Sympholight.Common.ActiproEnhancements;
using Sympholight.ContentTab.EffectTemplateTree;
using Sympholight.ContentTab.Scenes;
using Sympholight.ContentTab.Scenes.SceneTree;
using Sympholight.Dali;
using Sympholight.Dali.View;
using Sympholight.DmxOutput.Rdm;
using Sympholight.Logging;
using Sympholight.MediaLibrary;
using Sympholight.OutputTab;
using Sympholight.OutputTab.Sequencer;
using Sympholight.OutputTab.VideoMapping;
using Sympholight.Patch;
using Sympholight.PropertyEditor;
using Sympholight.Rdm.View;
using Sympholight.Scene;
using Sympholight.ScenePreview;
using MelleVio;
using MelleVio.OtherScripting.Extensions;
using Sympholight.SetupTab.ProjectSetupTree;
using Sympholight.SetupTab.ProjectSetupTree.Controllers.View;
using Sympholight.ShowDeviceTree;
using Sympholight.ShowDeviceTree.DmxLibrary;
using Sympholight.Timeline;
using Sympholight.Toasting;
using Sympholight.Welcome.VideoReference;
using Sympholight.Wave3D;
using Sympholight.Workflow.View;
using Sympholight.Patch.Layout;
using Sympholight.Wave3D.Model;
using Sympholight.ScenePreview.Animated;
using Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.View;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Path = System.IO.Path;
using ActiproSoftware.Windows;
using ShapeDeserialization = Sympholight.ScenePreview.ShapeDeserialization;
using System.Windows.Interop;
using Torverex.Base;
using Torverex.Contracts;
using Torverex.DistributedDataShowDeploy;
using Torverex.Sympholight.EDmx;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SharpDX;
using MediaPlayer = Sympholight.Common.MediaPlayer;
using RibbonButton = ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;

namespace Sympholight
{
    public partial class MainWindow : RibbonWindow, INotifyPropertyChanged
    {
        #region Constructor

        /// <summary>
        /// Creates the window's routed commands and status objects; called by the constructor
        /// (MainWindow.2) before the window's content is built.
        /// </summary>
        private void InitializeWindowCommandsAndStatus()
        {
            _resetViewCommand = new RoutedCommand();
            _addGroupCommand = new RoutedCommand();
            _layoutAddImageCommand = new RoutedCommand();
            _layoutAddLabelCommand = new RoutedCommand();
            _layoutRemoveElementCommand = new RoutedCommand();
            _createGroupCommand = new RoutedCommand();
            _onCancelEditGroupCommand = new RoutedCommand();
            _onExitEditGroupCommand = new RoutedCommand();
            _togglePlayPauseCommand = new RoutedCommand();
            _stopCommand = new RoutedCommand();
            _copyCommand = new RoutedCommand();
            _pasteCommand = new RoutedCommand();
            _addKeyframingCommand = new RoutedCommand();
            DayLog = new DayLog();
            CurrentStatus = new CurrentStatus();
        }

        #endregion Constructor

        #region Initialization

        /// <summary>
        /// Initializes the commands that our main window uses and their key gestures.
        /// </summary>
        private void InitializeCommands()
        {
            _resetViewCommand.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control));
            _addGroupCommand.InputGestures.Add(new KeyGesture(Key.G, ModifierKeys.Control));
            _layoutAddImageCommand.InputGestures.Add(new KeyGesture(Key.I, ModifierKeys.Control));
            _layoutAddLabelCommand.InputGestures.Add(new KeyGesture(Key.T, ModifierKeys.Control));
            _layoutRemoveElementCommand.InputGestures.Add(new KeyGesture(Key.Delete));
            _createGroupCommand.InputGestures.Add(new KeyGesture(Key.G, ModifierKeys.Control));
            _copyCommand.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control));
            _pasteCommand.InputGestures.Add(new KeyGesture(Key.V, ModifierKeys.Control));

            _onCancelEditGroupCommand.InputGestures.Add(new KeyGesture(Key.Escape));
            _onExitEditGroupCommand.InputGestures.Add(new KeyGesture(Key.Escape, ModifierKeys.Control));
            _togglePlayPauseCommand.InputGestures.Add(new KeyGesture(Key.Space));
            _stopCommand.InputGestures.Add(new KeyGesture(Key.Space, ModifierKeys.Control));

            var bg = new CommandBinding(ApplicationCommands.New);
            this.CommandBindings.Add(bg);
            bg.Executed += NewShowCmdExecuted;

            bg = new CommandBinding(ApplicationCommands.Open);
            this.CommandBindings.Add(bg);
            bg.Executed += OpenShowCmdExecuted;

            bg = new CommandBinding(ApplicationCommands.Save);
            this.CommandBindings.Add(bg);
            bg.Executed += SaveShowCmdExecuted;

            bg = new CommandBinding(ApplicationCommands.SaveAs);
            this.CommandBindings.Add(bg);
            bg.Executed += SaveShowAsCmdExecuted;

            bg = new CommandBinding(ApplicationCommands.Close);
            this.CommandBindings.Add(bg);
            bg.Executed += CloseApplication;

            bg = new CommandBinding(Torverex.Devices.UndoCmd, this.UndoCmdExecuted, this.UndoCmdCanExecute);
            this.CommandBindings.Add(bg);
            bg = new CommandBinding(Torverex.Devices.RedoCmd, this.RedoCmdExecuted, this.RedoCmdCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(ApplicationCommands.Help);
            this.CommandBindings.Add(bg);
            bg.Executed += HelpCmdExecuted;

            bg = new CommandBinding(_resetViewCommand, this.ResetViewCmdExecuted, this.ResetViewCanExecute);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(Torverex.Devices.ImportPatchCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += ImportPatchCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.ExportPatchCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += ExportPatchCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.ExportProjectCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += ExportProjectCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.ConfigureBackupCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += ConfigureBackupCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.BackupReuploadShowCmd, this.BackupReuploadShowExecuted, this.BackupReuploadShowCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(Torverex.Devices.BackupGiveControlBackCmd, this.BackupGiveControlBackExecuted, this.BackupGiveControlBackCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(Torverex.Devices.BackupResetCmd, this.BackupResetExecuted, this.BackupResetCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(Torverex.Devices.SettingsCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += OpenSettingsDialogCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.BulkChangeCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += OpenBulkChangeDialogCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.ConfigureKeyboardShortcutsCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += ConfigureKeyboardShortcutsCmdExecuted;

            bg = new CommandBinding(Sympholight.ToScripting.ScriptHelpCommand);
            this.CommandBindings.Add(bg);
            bg.Executed += ShowScriptingHelpCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.AboutCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += ShowAboutDialogCmdExecuted;

            bg = new CommandBinding(Sympholight.Common.CommandLibrary.ShowWhatsNewDialogCmd, this.ShowWhatsNewDialogCmdExecuted);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(Torverex.Devices.LicensesCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += ShowLicenseOverviewWindowCmdExecuted;

            bg = new CommandBinding(ToDmxOutput.ShowFirstStepsDmxDialogCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += ShowFirstStepsDmxDialogCmdExecuted;

            bg = new CommandBinding(_addGroupCommand, this.AddGroupCmdExecute, this.AddGroupCmdCanExecute);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(_layoutAddImageCommand, this.LayoutAddImageCmdExecuted);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(_layoutAddLabelCommand, this.LayoutAddLabelCmdExecuted);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(_layoutRemoveElementCommand, this.LayoutRemoveElementCmdExecuted, this.LayoutRemoveElementCmdCanExecute);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(_createGroupCommand, this.CreateGroupCmdExecuted, this.CreateGroupCmdCanExecute);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(_onCancelEditGroupCommand, this.OnCancelEditGroupCmdExecuted);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(_onExitEditGroupCommand, this.OnExitEditGroupCmdExecuted);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(_togglePlayPauseCommand, this.TogglePlayPauseCommandExecuted, this.TogglePlayPauseCommandCanExecute);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(_stopCommand, this.StopCommandExecuted, this.StopCommandCanExecute);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(ApplicationCommands.New);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += NewShowCmdExecuted;

            bg = new CommandBinding(ApplicationCommands.Open);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += OpenShowCmdExecuted;

            bg = new CommandBinding(ApplicationCommands.Save);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += SaveShowCmdExecuted;

            bg = new CommandBinding(ApplicationCommands.SaveAs);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += SaveShowAsCmdExecuted;

            bg = new CommandBinding(ApplicationCommands.Close);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += CloseApplication;

            bg = new CommandBinding(ApplicationCommands.Help);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += HelpCmdExecuted;

            bg = new CommandBinding(_resetViewCommand, this.ResetViewCmdExecuted, this.ResetViewCanExecute);
            this.LayoutSlot.CommandBindings.Add(bg);

            bg = new CommandBinding(Torverex.Devices.ImportPatchCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ImportPatchCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.ExportPatchCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ExportPatchCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.ExportProjectCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ExportProjectCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.ConfigureBackupCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ConfigureBackupCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.SettingsCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += OpenSettingsDialogCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.BulkChangeCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += OpenBulkChangeDialogCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.ConfigureKeyboardShortcutsCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ConfigureKeyboardShortcutsCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.AboutCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ShowAboutDialogCmdExecuted;

            bg = new CommandBinding(Sympholight.Common.CommandLibrary.ShowWhatsNewDialogCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ShowWhatsNewDialogCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.LicensesCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ShowLicenseOverviewWindowCmdExecuted;

            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, this.LayoutRemoveElementCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(_layoutRemoveElementCommand, this.LayoutRemoveElementCmdExecuted, this.LayoutRemoveElementCmdCanExecute));

            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.AlignLeftCommand, this.LayoutAlignLeftCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.AlignRightCommand, this.LayoutAlignRightCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.AlignTopCommand, this.LayoutAlignTopCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.AlignBottomCommand, this.LayoutAlignBottomCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.AlignHorizontalCenterCommand, this.LayoutAlignHorizontalCenterCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.AlignVerticalCenterCommand, this.LayoutAlignVerticalCenterCmdExecuted));

            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.SpaceHorizontallyCommand, this.LayoutSpaceHorizontallyCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.SpaceVerticallyCommand, this.LayoutSpaceVerticallyCmdExecuted));

            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.DistributeLeftCommand, this.LayoutDistributeLeftCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.DistributeRightCommand, this.LayoutDistributeRightCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.DistributeTopCommand, this.LayoutDistributeTopCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.DistributeBottomCommand, this.LayoutDistributeBottomCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.DistributeHorizontalCenterCommand, this.LayoutDistributeHorizontalCenterCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.DistributeVerticalCenterCommand, this.LayoutDistributeVerticalCenterCmdExecuted));

            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignAddressTopLeftRowFirstCommand, this.PatchAddressRowwiseTopLeftExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignAddressTopRightRowFirstCommand, this.PatchAddressRowwiseTopRightExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignAddressBottomLeftRowFirstCommand, this.PatchAddressRowwiseBottomLeftExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignAddressBottomRightRowFirstCommand, this.PatchAddressRowwiseBottomRightExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignAddressTopLeftColumnFirstCommand, this.PatchAddressColumnwiseTopLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignAddressTopRightColumnFirstCommand, this.PatchAddressColumnwiseTopRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignAddressBottomLeftColumnFirstCommand, this.PatchAddressColumnwiseBottomLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignAddressBottomRightColumnFirstCommand, this.PatchAddressColumnwiseBottomRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignSnakeAddressTopLeftRowFirstCommand, this.PatchAddressRowwiseSnakeTopLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignSnakeAddressTopRightRowFirstCommand, this.PatchAddressRowwiseSnakeTopRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignSnakeAddressBottomLeftRowFirstCommand, this.PatchAddressRowwiseSnakeBottomLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignSnakeAddressBottomRightRowFirstCommand, this.PatchAddressRowwiseSnakeBottomRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignSnakeAddressTopLeftColumnFirstCommand, this.PatchAddressColumnwiseSnakeTopLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignSnakeAddressTopRightColumnFirstCommand, this.PatchAddressColumnwiseSnakeTopRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignSnakeAddressBottomLeftColumnFirstCommand, this.PatchAddressColumnwiseSnakeBottomLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignSnakeAddressBottomRightColumnFirstCommand, this.PatchAddressColumnwiseSnakeBottomRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.RemovePatchingSelectionCommand, this.RemovePatchingSelectionCmdExecuted, this.RemovePatchingSelectionCmdCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.RemovePatchingLayoutCommand, this.RemovePatchingLayoutCmdExecuted, this.RemovePatchingLayoutCmdCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.RemoveAllPatchingCommand, this.RemovePatchingAllCmdExecuted, this.RemovePatchingAllCmdCanExecute));

            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(_copyCommand, this.CopyCmdExecuted, this.CopyCmdCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(_pasteCommand, this.PasteCmdExecuted, this.PasteCmdCanExecute));

            bg = new CommandBinding(_copyCommand, this.CopyCmdExecuted, this.CopyCmdCanExecute);
            this.Wave3DViewport.CommandBindings.Add(bg);

            bg = new CommandBinding(_pasteCommand, this.PasteCmdExecuted, this.PasteCmdCanExecute);
            this.Wave3DViewport.CommandBindings.Add(bg);

            bg = new CommandBinding(_addKeyframingCommand, this.OnAddKeyframingExecute, this.OnAddKeyframingCanExecute);
            this.ContentPropertiesToolWindow.CommandBindings.Add(bg);
        }

        #endregion Initialization

        #region Drag & Drop

        /// <summary>
        /// Verifies whether a file is draggable or not.
        /// </summary>
        /// <param name="data">The dataobject.</param>
        /// <returns>True if the file has an extension that is draggable.</returns>
        private static bool IsDraggable(IDataObject data)
        {
            bool retVal = false;
            foreach (var extension in Enum.GetNames(typeof(DragDropExtensions)))
            if (data.GetDataPresent(DataFormats.FileDrop) && ((string[])data.GetData(DataFormats.FileDrop))[0].ToLower().EndsWith(extension))
            {
                retVal = true;
                break;
            }
            return retVal;
        }

        /// <summary>
        /// Completes the drag and drop process and handles the file being dropped.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            e.Handled = true;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] filePath = (string[])e.Data.GetData(DataFormats.FileDrop);
                foreach (var path in filePath)
                {
                    string pathWithoutSpaces = string.IsNullOrEmpty(path) ? "" : path.Trim();
                    if (VerifyFile(pathWithoutSpaces))
                    {
                        Global.GetService<IBaseCommandService>().Execute(new CmdMarkHelp() { HelpUsed = true });
                        if (LoadStorage.LoadFloorPlan(pathWithoutSpaces) && Global.Instance.IsPatchMode && Global.Instance.Options.AutoPlaceDroppedDevices && Global.Instance.FloorPlan.Layouts.LastOrDefault() is PatchLayout patchLayout)
                        {
                            var order = Global.Instance.Options.ProjectPlacementArrangement;
                            PatchLayout.ExtendInOrder(patchLayout.Patches, PatchLayout.GetSizesOfPatches(patchLayout.Patches), order);
                            ToastManager.ShowPlacementArrangementToast(order);
                        }
                    }
                }
            }
            base.OnDrop(e);
        }

        #endregion Drag & Drop

        #region Play/Pause/Stop command

        private void TogglePlayPauseCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            if (Global.Instance.PlayerIsPlaying)
                GlobalControl.Instance.Pause();
            else
            {
                while (GlobalControl.Instance.HasConflicts())
                {
                    if (ConflictDialog.ShowConflictWarningDialog(this) == WarningDialogResult.Cancel)
                        return;
                    if (Global.Instance.ResolutionResult.Dismantle)
                    {
                        GlobalControl.Instance.DismantleConflicts();
                        break;
                    }
                    GlobalControl.Instance.ResolveConflicts(Global.Instance.ResolutionResult.BringToFront);
                }

                GlobalControl.Instance.ActualLoop = Global.Instance.Options.Loop;
                GlobalControl.Instance.Play();
            }
        }

        private void TogglePlayPauseCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            if (DeviceLib.AnyCommand(DeviceNetCommand.BothPrepareStop, DeviceNetCommand.BothStop) || !string.IsNullOrWhiteSpace(DeviceLib.StorageUri))
            {
                e.CanExecute = GlobalControl.Instance.CanPlayPause();
            }
            else e.CanExecute = false;
        }

        private void StopCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            double currentSeconds = Global.Instance.Player.CurrentSeconds;
            if (currentSeconds < 1 || (Global.Instance.PlayerIsPlaying && Global.Instance.Options.FirstStopSetTimeToZero))
            {
                GlobalControl.Instance.SetTimeSkip(false, true);
                Global.Instance.Player.CurrentSeconds = 0;
                if (!Global.Instance.PlayerIsPlaying)
                {
                    Global.TimelineCarrier.SceneService.LightPreview.AnimationEngine.PreviewEndOrRewind();
                }
            } 
            else Global.Instance.DeviceController.Stop();
        }

        private void StopCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            e.CanExecute = Global.Instance.Player.CurrentSeconds > 0 || Global.Instance.PlayerIsPlaying;
        }

        #endregion Play/Pause/Stop command

        #region General commands

        public void NewShowCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LoadStorage.ResetFloorPlanWithConfirm();
        }

        public void OpenShowCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LoadStorage.LoadFloorPlanWithConfirm();
            if (LoadStorage.FloorPlanLoadable) Global.GetService<IBaseCommandService>().Execute(new CmdMarkHelp() { HelpUsed = true });
            e.Handled = true;
        }

        public void SaveShowCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LoadStorage.SaveFloorPlanWithConfirm();
            e.Handled = true;
        }

        public void SaveShowAsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LoadStorage.SaveFloorPlanAs();
            e.Handled = true;
        }

        private void HelpCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            VideoTutorialOverview VT = new VideoTutorialOverview();
            VT.Show();
            e.Handled = true;
        }

        private void UndoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Global.Instance.CommandStack.Undo();
            e.Handled = true;
        }

        private void UndoCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Global.Instance.CommandStack.CanUndo;
            e.Handled = true;
        }

        private void RedoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Global.Instance.CommandStack.Redo();
            e.Handled = true;
        }

        private void RedoCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Global.Instance.CommandStack.CanRedo;
            e.Handled = true;
        }

        #endregion
        #region Setup Commands

        private void ImportPatchCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LoadStorage.ImportStorages(Global.CurrentDirectory);
            e.Handled = true;
        }

        private void ExportPatchCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (LoadStorage.ExportPatch())
                Global.GetService<IBaseCommandService>().Execute(new CmdMarkHelp() { HelpUsed = true });
            e.Handled = true;
        }

        private static void ExportProjectCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (LoadStorage.ExportProject())
                Global.GetService<IBaseCommandService>().Execute(new CmdMarkHelp() { HelpUsed = true });
            e.Handled = true;
        }
        #endregion

        #region Options Commands
        /// <summary>
        /// Switches to the setup tab and focuses on the project setup.
        /// </summary>
        private void ConfigureBackupCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Tabs.SelectedItem = SetupTab;
            _projectSetupToolWindow.Select();
            _projectSetupToolWindow.Restore();
            _treeController.ControllersListViewInstance.SelectedControllerToCustomization();
            e.Handled = true;
        }

        private void BackupReuploadShowCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this._backupReuploadShowButton.IsEnabled = !DeviceLib.IsWaveOnlyMode;
            e.Handled = true;
        }

        private void BackupReuploadShowExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            GlobalControl.Instance.TransferCurrentStateToDevicesAndWaitForEventProcessing();
            e.Handled = true;
        }

        private void BackupGiveControlBackCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this._backupGiveControlBack.IsEnabled = !DeviceLib.IsWaveOnlyMode && DeviceLib.IsAnyPhysicalDeviceUsed;
            e.Handled = true;
        }

        private void BackupGiveControlBackExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DeviceLib.GiveControlBack();
            e.Handled = true;
        }

        private void BackupResetCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this._backupResetButton.IsEnabled = !DeviceLib.IsWaveOnlyMode && DeviceLib.IsAnyPhysicalDeviceUsed;
            e.Handled = true;
        }

        private void BackupResetExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DeviceLib.ResetDevices();
            e.Handled = true;
        }

        #endregion

        #region Dialogs
        /// <summary>
        /// Shows the settings dialog, dismantles all timeline entries and stops any video playing.
        /// </summary>
        private void OpenSettingsDialogCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var settingsDialog = new CommonSettings(false);
            settingsDialog.Owner = Application.Current.MainWindow;
            settingsDialog.ShowDialog();
            GlobalControl.Instance.DismantleConflicts();
            e.Handled = true;
        }

        /// <summary>
        /// Opens the dialog for bulk editing.
        /// </summary>
        private void OpenBulkChangeDialogCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var bulkChangeDialog = new BulkChangeDialog();
            bulkChangeDialog.Owner = Application.Current.MainWindow;
            bulkChangeDialog.ShowDialog();
            e.Handled = true;
        }

        /// <summary>
        /// Shows the keyboard shortcuts dialog in case the user wants to remap our keyboard commands.
        /// </summary>
        private void ConfigureKeyboardShortcutsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var commandWindow = new CommandProvider(this.CommandBindings);
            commandWindow.Owner = Application.Current.MainWindow;
            commandWindow.ShowDialog();
            e.Handled = true;
        }

        public static void WatchOnlineTutorial()
        {
            string defaultPath = Lang["Help_Link_Scripting_Url"];

            Process p = new Process();
            p.StartInfo = new ProcessStartInfo("explorer", '\"' + defaultPath + '\"');
            p.StartInfo.UseShellExecute = true;
            p.Start();
        }

        /// <summary>
        /// Displays the about window.
        /// </summary>
        private void ShowAboutDialogCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var aboutWindow = new AboutWindow();
            aboutWindow.Owner = Application.Current.MainWindow;
            aboutWindow.ShowDialog();
        }

        /// <summary>
        /// Displays the what's new window.
        /// </summary>
        private void ShowWhatsNewDialogCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var aboutWindow = new WhatsNewWindow();
            aboutWindow.Owner = Application.Current.MainWindow;
            aboutWindow.ShowDialog();
        }

        /// <summary>
        /// Opens the getting started document for DMX.
        /// </summary>
        private void ShowFirstStepsDmxDialogCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                string sourceFile = System.IO.Path.Combine(DiskAccess.BaseDirectory, "Documentation", "Sympholight_TORVEREX-eDMX514_GettingStarted_002_EN.pdf");
                // To make a copy of the file.
                // It is convenient to make a copy of file in case we stumble upon any problem of access permission,
                // since for example, the pdf file could be marked only read-only,
                // and in such case, if the manual is updated, such a file could be replace in the destination directory

                string destinationFileName = LicenseOverviewWindow.ReplaceInvalidChars(Lang["LicenseOverview_GettingStartedEDmx_Name"]);
                string destinationFile = System.IO.Path.Combine(DiskAccess.DocumentationDir, destinationFileName + ".pdf");

                System.IO.File.Copy(sourceFile, destinationFile, true);
                Process.Start(destinationFile);
            }
            catch (Exception ex)
            {
                Global.LogHelper.Information("Cannot open pdf file " + ex + " - " + ex.Message + " - " + ex.StackTrace);
            }
        }

        #endregion
        #region Project Preview

        /// <summary>
        /// Sets the PropertyGrid's preconditions and reselects groups.
        /// </summary>
        private void ResetPropertyGrid(FloorPlan floorPlan)
        {
            if(floorPlan != null)
                Global.Instance.PropertyEditor.PopulateWithPreconditions(floorPlan.PatchLayout);

            Global.GetService<ISelectService>().ClearSelectedGroups();
            ((PatchLayout)Global.Instance.FloorPlan.PatchLayout).SynchronizeSelectedFromElement(null);
        }

        #endregion Project Preview

        #region Layout Commands

        /// <summary>
        /// Groups selected elements.
        /// </summary>
        private void MakeGroup()
        {
            var elements = Global.GetService<ISelectService>().GetSelectedElements();

            if (elements.Count > 1)
            {
                elements.MakeGroup();
                ((PatchLayout)Global.Instance.FloorPlan.PatchLayout).SynchronizeGroupedFromElement();
                Global.GetService<IToastingService>().PopupCreatedGroup();
            }
        }

        /// <summary>
        /// Command in which we add a new group.
        /// If we are editing a group and press create selection we go back to the layout and create a new group.
        /// </summary>
        private void AddGroupCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            Global.Instance.IsAnythingChanged = true;
            if (Global.Instance.FloorPlan.Layouts.Count > 0 && Global.Instance.FloorPlan.Layouts.Last() is PatchLayout)
            {
                var patchLayout = ((PatchLayout)Global.Instance.FloorPlan.Layouts.Last());
                var selectService = Global.GetService<ISelectService>();

                var command = new CmdCreatePatch(patchLayout.Id);
                var added = Global.GetService<ICommandService>().Execute(command);
                patchLayout.InsertPreviewElement(added);
                ((PatchLayout)Global.Instance.FloorPlan.PatchLayout).SynchronizeNewElement(added);
                ((PatchLayout)Global.Instance.FloorPlan.PatchLayout).SynchronizeSelectedFromElement(added);
                if (added is Patch.Patch) Global.GetService<IToastingService>().PopupPatchAdded(added.Label);
                else Global.GetService<IToastingService>().PopupGroupAdded(added.Label);
            }
            else
            {
                ViewToLayout(Global.GetService<ICarrier<ISelectionState>>().Value.SelectedElements, true);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Verifies whether a patch is active or not.
        /// </summary>
        private void AddGroupCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {          
            if (Global.GetService<BulkChangeService>() == null)
            {
                e.CanExecute = Visibility.Visible == LayoutPatchVisibility;
                e.Handled = true;
            }
        }

        public void LayoutAddImageCmdExecuted(object sender, RoutedEventArgs e)
        {
            if (Global.Instance.IsPatchMode || Global.GetService<BulkChangeService>() != null) return;
            Global.Instance.IsAnythingChanged = true;
            try
            {
                BitmapFrame bitmapFrame = ImageLibrary.ImportImage();
                if (bitmapFrame != null)
                {
                    Global.GetService<IBaseCommandService>().Execute(new CmdMarkHelp() { HelpUsed = true });
                    CommandParams commandParam = new CommandParams();

                    commandParam.Preset(bitmapFrame.UriSource.LocalPath);

                    var command = new CmdCreateIlluminator(Global.Instance.FloorPlan.LayoutLayout.Id, commandParam);
                    var added = Global.GetService<ICommandService>().Execute(command);
                    if (added != null) Global.Instance.FloorPlan.LayoutLayout.InsertPreviewElement((ILayoutElement)added);

                    if (Global.Instance.FloorPlan.LayoutLayout.Scale != Global.DefaultScale) ReverseScaleOfNewElement((ILayoutElement)added, Global.Instance.FloorPlan.LayoutLayout.Scale);
                }
            }
            catch (Exception ex)
            {
                Global.LogHelper.Error("MainWindow::LayoutAddImageCmdExecuted(int)::Exception: " + ex.Message + "|" + ex.StackTrace);
                Global.GetService<IOutputService>().ShowMsg(Lang["ImageLibrary_Message_Error_ImportImageFailed"], Lang["ImageLibrary_Message_Error_ImportImageFailed_Title"], OutputIcon.Alert);
            }
            e.Handled = true;
        }

        public void LayoutAddLabelCmdExecuted(object sender, RoutedEventArgs e)
        {
            if (Global.Instance.IsPatchMode || Global.GetService<BulkChangeService>() != null) return;
            Global.Instance.IsAnythingChanged = true;

            CommandParams commandParam = new CommandParams();
            commandParam.Preset(Lang["MainWindow_DefaultLabel"]);
            commandParam["TextColor"] = System.Drawing.Color.Black;
            commandParam["BackgroundColor"] = System.Drawing.Color.White.WithAlpha(0);
            
            var command = new CmdCreateLabel(Global.Instance.FloorPlan.LayoutLayout.Id, commandParam);
            var added = Global.GetService<ICommandService>().Execute(command);
            if (added != null) Global.Instance.FloorPlan.LayoutLayout.InsertPreviewElement((ILayoutElement)added);

            if (Global.Instance.FloorPlan.LayoutLayout.Scale != Global.DefaultScale) ReverseScaleOfNewElement((ILayoutElement)added, Global.Instance.FloorPlan.LayoutLayout.Scale);
            e.Handled = true;
        }
        #endregion Layout Commands

        #region Commands Patch Context Menu

       /// <summary>
        /// Handles the click event for the layout remover button.
        /// </summary>
        private void DeleteElementsOnActiveLayout()
        {
            var removingShapes = new List<Torverex.Scene.ILayoutElement>(Global.GetService<ICarrier<ISelectionState>>().Value.SelectedElements);

            if (removingShapes.Count == 0) return;

            var selectService = Global.GetService<ISelectService>();
            selectService.ClearSelectedElements();

            this.RemoveElementsFromStorage(removingShapes);

            if (Global.Instance.FloorPlan.Layouts.LastOrDefault() is PatchLayout)
            {
                if (removingShapes.Count > 1) Global.GetService<IToastingService>().PopupMultiRemoved();
                else Global.GetService<IToastingService>().PopupRemoved(removingShapes.First().Label);
            }
            GlobalControl.Instance.DismantleConflicts();
        }

        /// <summary>
        /// Deletes all selected elements.
        /// </summary>
        public void LayoutRemoveElementCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Global.Instance.IsAnythingChanged = true;
            DeleteElementsOnActiveLayout();
            e.Handled = true;
        }
        /// <summary>
        /// Sets the CanExecute state of the layout remover button.
        /// </summary>
        public void LayoutRemoveElementCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Global.GetService<ICarrier<ISelectionState>>().Value.SelectedElements.Count > 0;
            e.Handled = true;
        }

        public void CreateGroupCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Global.Instance.IsAnythingChanged = true;
            MakeGroup();
            e.Handled = true;
        }

        public void CreateGroupCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Global.GetService<ICarrier<ISelectionState>>().Value.SelectedElements.OfType<Patch.Patch>().Any();
            e.Handled = true;
        }

        private void OnCancelEditGroupCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Global.Instance.IsEditingGroup)
            {
                Global.Instance.EditGroup.CancelEdit();
            }
            e.Handled = true;
        }

        private void OnExitEditGroupCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Global.Instance.IsEditingGroup)
            {
                Global.Instance.EditGroup.ExitEdit();
            }
            e.Handled = true;
        }

        #endregion Commands Patch Context Menu

        #region View-Layout Transfers
        /// <summary>
        /// Copies the light form back to the original devices.
        /// </summary>
        private void ViewToLayout(List<Torverex.Scene.ILayoutElement> selectedElements, bool externalInvocation = false)
        {
            if (Global.GetService<BulkChangeService>() == null && (externalInvocation || !Global.Instance.PlayerHasControl))
            {
                var lightForm = Global.GetService<ILightForm>();
                foreach (var element in selectedElements)
                {
                    if (element.DmxDevice is EDmxPhysicalDevice || element.DmxDevice is NetworkDmxPhysicalDevice || element.DmxDevice is VirtualChannelDevice)
                    {
                        if (Global.Instance.IsPatchMode) Global.GetService<IToastingService>().PopupLightFormInEditMode();
                        else element.LightForm.CopyInto(lightForm, false);
                    }
                    Patch.Patch patch;
                    if ((patch = element as Patch.Patch) != null && patch.PixelValues != null) patch.PixelValues.CopyInto(lightForm, false);
                }
                GlobalControl.Instance.TransferCurrentStateToDevices();
            }
        }
        #endregion View-Layout Transfers

        #region Preview Zoom

        /// <summary>
        /// Sets both the zoom values of our preview and updates the slider value and its scale.
        /// </summary>
        /// <param name="newVal">The new value that should be set.</param>
        private void SetZoom(double newVal)
        {
            ActiproScale.MaximumValue = Global.MaximumScale * 100;
            ActiproScale.MinimumValue = Global.MinimumScale * 100;

            newVal = Math.Max(ActiproScale.MinimumValue, newVal);
            newVal = Math.Min(ActiproScale.MaximumValue, newVal);

            ActiproScale.Opacity = Global.HalfOpaque;
            decimal factor = CalcFactor(ActiproZoomSlider.Value, Global.Instance.FloorPlan.LayoutLayout.Scale);
            ActiproZoomSlider.Value = newVal;
            Global.Instance.FloorPlan.ZoomAll(factor * (decimal)newVal / 100);
            
            this._zoomTextbox.Text = String.Format(Lang["MainWindow_Zoom_ScaleIndicator_Pattern"], Math.Round(ActiproZoomSlider.Value));
        }

        #endregion

        #region Preview Zoom Handling

        /// <summary>
        /// Handles the change of the zoom value.
        /// If ctrls pressed --> Then we can change the preview position without changing the zoom.
        /// If not pressed --> Then we change the zoom.
        /// </summary>
        private void HandleMainWindowMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (OS.IsAppleMac)
            {
                HandleWindowMouseWheelZoomForMac(sender, e);
                return;
            }

            if (Global.Instance.AreModifiersPressed())
            {
                ShapeTransformControl.HandleMouseWheelPositionChange(sender, e);
                return;
            }

            int delta = e.Delta;
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                delta = -delta;
            }

            ActiproScale.Opacity = Global.HalfOpaque;

            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0 && !OS.IsAppleMac)
            {
                ShapeTransformControl.HandleMouseWheelPositionChange(sender, e);
                return;
            }

            if (ActiproZoomSlider.Minimum <= ActiproZoomSlider.Value + ActiproZoomSlider.SmallChange * Math.Sign(delta)
                    && ActiproZoomSlider.Value + ActiproZoomSlider.SmallChange * Math.Sign(delta) <= ActiproZoomSlider.Maximum
                ) 
            {
                decimal factor = CalcFactor(ActiproZoomSlider.Value, Global.Instance.FloorPlan.LayoutLayout.Scale);

                ActiproZoomSlider.Value += ActiproZoomSlider.SmallChange * Math.Sign(delta);
                Global.Instance.FloorPlan.ZoomAll(factor * (decimal)ActiproZoomSlider.Value / 100);
                
                this._zoomTextbox.Text = String.Format(Lang["MainWindow_Zoom_ScaleIndicator_Pattern"], Math.Round(ActiproZoomSlider.Value));   
            }
            
            e.Handled = true;
        }

        /// <summary>
        /// Changes the Zoom factor when pressing a specific key.
        /// </summary>
        private void HandleMainWindowPreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {                
                case Key.OemPlus:
                    if (e.Handled) break;
                    ActiproScale.Opacity = Global.HalfOpaque;
                    SetZoom(ActiproZoomSlider.Value * Global.ZoomAccelerationFactor);
                    e.Handled = true;
                    break;
                case Key.OemMinus:
                    if (e.Handled) break;
                    ActiproScale.Opacity = Global.HalfOpaque;
                    SetZoom(ActiproZoomSlider.Value / Global.ZoomAccelerationFactor);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Resets the preview view onto the whole layout (zoom, position).
        /// Triggered by hotkeys.
        /// </summary>
        private void ResetViewCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ResetView();
            e.Handled = true;
        }

        /// <summary>
        /// Changes the home position.
        /// </summary>
        private void HandleBtnChangeResetViewPosition(object sender, ExecuteRoutedEventArgs e)
        {
            Global.Instance.FloorPlan.LayoutLayout.HandleMouseMiddleButtonPressed();
        }

        /// <summary>
        /// Handles the click event of the btnResetView which lies within the zoom area of the menu.
        /// It resets our Zoom and position to the default settings.
        /// </summary>
        private void HandleBtnResetView(object sender, ExecuteRoutedEventArgs e)
        {
            ResetView();
            e.Handled = true;
        }

        /// <summary>
        /// Vetoes the resetViewOnLayout if no carrier is ready yet.
        /// </summary>
        private void ResetViewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Global.GetService<IActualviewService>().Carrier != null;
            e.Handled = true;
        }

        /// <summary>
        /// Zooms by using the mouse wheel on mac systems.
        /// </summary>
        private void HandleWindowMouseWheelZoomForMac(object sender, MouseWheelEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                ShapeTransformControl.HandleMouseWheelPositionChange(sender, e);
            }
            else
            {
                this.HandleMouseWheelZoomForMac(sender, e);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Handles the zooming with the moused wheel when on Mac.
        /// </summary>
        internal void HandleMouseWheelZoomForMac(object sender, MouseWheelEventArgs e)
        {
            ActiproScale.Opacity = Global.HalfOpaque;

            decimal factor = CalcFactor(this.ActiproZoomSlider.Value, Global.Instance.FloorPlan.LayoutLayout.Scale);
            double zoomLevel = this.ActiproZoomSlider.Value + (int) Math.Sign(e.Delta);
            if (this.ActiproScale.MinimumValue >= zoomLevel || zoomLevel >= this.ActiproScale.MaximumValue) return;

            this.ActiproZoomSlider.Value = zoomLevel;

            Global.Instance.FloorPlan.ZoomAll(factor * (decimal)this.ActiproZoomSlider.Value / 100);

            this._zoomTextbox.Text = String.Format(Lang["MainWindow_Zoom_ScaleIndicator_Pattern"], Math.Round(this.ActiproZoomSlider.Value));

            e.Handled = true;
        }

        #endregion Previewzoom Handling

        #region Rotation Commands

        /// <summary>
        /// Changes the angle to the transformed angle.
        /// </summary>
        internal void ReverseLayoutFormTransform()
        {
            Global.Instance.FloorPlan.LayoutLayout.LayoutTransformRotateAngle -= 180;
            Global.Instance.FloorPlan.LayoutLayout.GroupTransformRotateAngle = (Global.Instance.FloorPlan.LayoutLayout.LayoutTransformRotateAngle + 180) % 360;
        }

        /// <summary>
        /// In case we're zooming an element that was added, we want to make it relative to the layout's scale.
        /// </summary>
        private void ReverseScaleOfNewElement(ILayoutElement element, decimal scale)
        {
            if ((element.DmxDevice is IPhysicalDevice))
            {
                var lightForm = Global.GetService<ILightForm>();
                element.LightForm.CopyInto(lightForm);
                lightForm.Rotation = 360 - Global.Instance.FloorPlan.LayoutLayout.GroupTransformRotateAngle;
                lightForm.Scale = Global.DefaultScale / scale;

                lightForm = Global.GetService<ILightForm>();
                element.HighlightForm.CopyInto(lightForm);
                lightForm.Rotation = 360 - Global.Instance.FloorPlan.LayoutLayout.GroupTransformRotateAngle;
                lightForm.Scale = Global.DefaultScale / scale;
            }
        }

        #endregion Rotation Commands

        #region Shape and Image Modes

        /// <summary>
        /// Reverses layoutTransformation rotation angle.
        /// </summary>
        internal void HandleCanvasPreviewMouseRightButtonDown()
        {
            if (!Global.Instance.FloorPlan.LayoutLayout.IsModified && (Global.Instance.RotationMode == Rotation.Shape || Global.Instance.RotationMode == Rotation.Image))
            {
                ReverseLayoutFormTransform();
            }
        }
        #endregion Shape and Image Modes

        #region IndicatorRefreshers

        /// <summary>
        /// Checks if a selected shape exists and then sets its indicator accordingly.
        /// </summary>
        internal void HandleMouseStop(object sender, MouseEventArgs e)
        {
            if (mouse3DState == MouseWaveState.Down && Global.Instance.FloorPlan.LayoutLayout is LayoutLayout && ((LayoutLayout)Global.Instance.FloorPlan.LayoutLayout).DraggedElement)
            {
                PropertyEditor.RefreshProperty("Location");
                PropertyEditor.RefreshProperty("Scale");
                PropertyEditor.RefreshProperty("Rotation");
                ((LayoutLayout)Global.Instance.FloorPlan.LayoutLayout).DraggedElement = false;
            }
            mouse3DState = MouseWaveState.Up;
        }

        /// <summary>
        /// Checks if we are in image mode and if there was a positive size check happening, then
        /// we use the actual size defined on the brush.
        /// </summary>
        private void HandleImageSizeIndicatorRefresh(ScenePreview.ImageBrush imageBrush)
        {
            var actualView = Global.GetService<IActualviewService>();

            if (Global.Instance.EditGroup.IsVisible && Global.Instance.EditGroup.ToEdit != null)
            {
                SetIndicatorSize(Global.Instance.EditGroup.ToEdit.Size);
                SetIndicatorPosition(Global.Instance.EditGroup.ToEdit.Location);
            }
            else if (Global.Instance.RotationMode == Rotation.Image
                && actualView != null
                && actualView.Carrier != null
                && actualView.Carrier.IsGreaterThanZero)
            {
                SetIndicatorSize(actualView.Carrier, imageBrush);
            }
            else if (imageBrush != null)
            {
                this._imageSizeIndicatorLb.Content = string.Format(
                    "{0} {1}    {2} {3}",
                    Lang["MainWindow_SizeIndicator_W"],
                    Math.Round(imageBrush.ActualImageWidth, 2),
                    Lang["MainWindow_SizeIndicator_H"],
                    Math.Round(imageBrush.ActualImageHeight, 2));
            }
        }

        /// <summary>
        /// Updates the size and position indicator for when an ILayoutElement is moved.
        /// </summary>
        internal void HandleMovedIndicatorRefresh(object sender, ValueChangedEventArgs e)
        {
            if (e.Obj is ILayoutElement)
            {
                if (e.Name.Equals(Torverex.Scene.LayoutElement.AttrSize))
                {
                    SetIndicatorSize((Size)e.Val);
                }
                if (e.Name.Equals(Torverex.Scene.LayoutElement.AttrLocation))
                {
                    SetIndicatorPosition((Location)e.Val);
                }
                HandleImageSizeIndicatorRefresh(Global.GetService<IImagebrushService>().Brush);
            }
        }

        /// <summary>
        /// Sets the width and height within our UI control.
        /// </summary>
        /// <param name="w">Width.</param>
        /// <param name="h">Height.</param>
        internal void SetIndicatorSize(decimal w, decimal h)
        {
            this._sizeIndicatorLb.Content = string.Format(
                "{0} {1}    {2} {3}",
                Lang["MainWindow_SizeIndicator_W"],
                Math.Round(w, 2),
                Lang["MainWindow_SizeIndicator_H"],
                Math.Round(h, 2));
        }

        internal void SetIndicatorSize(Size size)
        {
            SetIndicatorSize(size.W, size.H);
        }

        /// <summary>
        /// Sets the width and height within our UI control for a merge of two sizes.
        /// </summary>
        private void SetIndicatorSize(Torverex.Scene.LayoutElement torverexCarrier, ScenePreview.ImageBrush scpreImageBrush)
        {
            var size = new Size(
                torverexCarrier.Width * scpreImageBrush.ActualImageWidth,
                torverexCarrier.Height * scpreImageBrush.ActualImageHeight);
            SetIndicatorSize(size);
        }

        /// <summary>
        /// Sets the x and y value within our UI control.
        /// </summary>
        /// <param name="x">X - position.</param>
        /// <param name="y">Y - position.</param>
        internal void SetIndicatorPosition(decimal x, decimal y)
        {
            this._positionIndicatorLb.Content = string.Format(
                "{0} {1}    {2} {3}",
                Lang["MainWindow_PositionIndicator_X"],
                Math.Round(x, 2),
                Lang["MainWindow_PositionIndicator_Y"],
                Math.Round(y, 2));
        }

        internal void SetIndicatorPosition(Location location)
        {
            SetIndicatorPosition(location.X, location.Y);
        }
        #endregion IndicatorRefreshers

        /// <summary>
        /// Switches to the first tab whenever the closed tab is opened again.
        /// </summary>
        private void TabsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Tabs.SelectedItem.Equals(this.SetupTab))
            {
                this._projectSetupToolWindow.Select();
            }
        }

        #region Delete-On-Layout

        private void RemoveElementsFromStorage(List<ILayoutElement> shapes)
        {
            var floorPlan = Global.Instance.FloorPlan;
            foreach (var shape in shapes)
            {
                bool foundPatch = false;
                foreach (var layout in floorPlan.Layouts.Reverse().ToList())
                {
                    if (!foundPatch)
                    {
                        if (layout is PatchLayout)
                        {
                            this.DeleteElementFromCollection(shape, new ILayoutNotifier[] { (PatchLayout)layout, (PatchLayout)floorPlan.PatchLayout }, floorPlan);
                            foundPatch = true;
                        }
                    }
                    else
                    {
                        if (layout is LayoutLayout)
                        {
                            this.DeleteElementFromCollection(shape, new ILayoutNotifier[] { (LayoutLayout)layout }, floorPlan);
                        }
                    }
                }
            }
        }

        private void DeleteElementFromCollection(ILayoutElement element, ILayoutNotifier[] layoutNotifiers, FloorPlan floorPlan)
        {
            if (element is Patch.Patch && !(element is PixelLine) && !(element is PixelMap)) return;

            // It doesn't hurt to repaint the layout when we remove an element, so when we have ILayoutElement
            // at all, we simply make the parent layout repaint.
            if (layoutNotifiers != null)
            {
                // Patch.PixelMap has a reference to the PatchLayout
                if (layoutNotifiers.Length == 2)
                {
                    ((PatchLayout)layoutNotifiers[layoutNotifiers.Length - 2]).RemovePreviewElement(element);
                }
                // Torverex.Scene.Illuminator has a reference to a LayoutLayout
                if (layoutNotifiers.Length == 1)
                {
                    ((LayoutLayout)layoutNotifiers[layoutNotifiers.Length - 1]).RemovePreviewElement(element);
                }
            }            
        }

        #endregion Delete-On-Layout

        #region StatusBar

        private void HomepageLinkClicked(object sender, RoutedEventArgs e)
        {
            Process.Start(Lang["MainWindow_Statusbar_Homepage_Link_Url"]);
            e.Handled = true;
        }

        #endregion StatusBar

        #region Closing

        /// <summary>
        /// Stops all background threads and saves the last used user configuration.
        /// </summary>
        private void HandleEventWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!LoadStorage.ResetFloorPlanWithConfirm())
            {
                e.Cancel = true;
            }
            else
            {
                e.Cancel = false;
                Global.IsClosing = true;
                // destract WaveEngine 3D, because by closing the application DMX512 sometimes plays back
                try
                {
                    if (this.Wave3DViewport.IsRunning)
                    {
                       this.Wave3DViewport.Stop();
                    }
                    this.Wave3DViewport.Destroy();
                }
                catch (Exception ex)
                {
                    if(ex.ToString() != "System.NullReferenceException: Object reference not set to an instance of an object.\n   at WaveEngine.Framework.ManagedApplicationInstance.Destroy()\n   at WaveEngine.Framework.Application.Destroy()\n   at WaveEngine.Forms.WaveControl.Destroy()\n   at Sympholight.MainWindow.HandleEventWindowClosing(Object sender, CancelEventArgs e)")
                        Global.LogHelper.Error("MainWindow::HandleEventWindowClosing:" + ex.Message + "|" + ex.StackTrace);
                }
                finally
                {
                    Global.IsClosing = false;
                }
                
                GlobalControl.Instance.Stop();
                DeviceLib.TransferFlash(null, null);
                try
                {
                    var loadStrategy = new OptionsLoadAndSaveStrategy();
                    loadStrategy.TrySaveCachedOptions(Global.Instance.Options);
                }
                catch (Exception ex)
                {
                    Global.LogHelper.Error("MainWindow::ExceptionTrySaveCachedOptions:" + ex.Message + "|" + ex.StackTrace);
                }
            }
        }

        #endregion Closing

        #region Window Loaded

        /// <summary>
        /// Embeds the tabs within our main tabs.
        /// </summary>
        private void HandleWindowLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                #region Fix Focus cannot enter Context Menu with winkeys on certain Windows systems
                HwndSource source = (HwndSource)HwndSource.FromVisual(_previewGridMenu);
                source.AddHook(this._previewGridMenu.WndProc);
                #endregion

                Global.Instance.FloorPlan.LayoutLayout.HandleMouseMiddleButtonPressed();
                // Logging
                this.LogTabItem.Content = new LogView(DayLog);

                // Automation
                ScriptingTabItem.Content = new ScriptingWindow();
                ActionPadTabItem.Content = new GuiEditorWindow();
                WorkflowTabItem.Content = new WorkFlowEditorView(Global.Instance.Timeline);

                // DMX
                DmxOutputGrid outputGrid = null;
                try
                {
                    outputGrid = new DmxOutputGrid();
                }
                catch (Exception)
                {
                    outputGrid = new DmxOutputGrid();
                }

                OutputTabItem.Content = outputGrid;

                var outputProvider = new ServiceToOutputConverter(outputGrid);
                outputProvider.Attach();

                // RDM
                DmxOutput.Rdm.RdmArea rdm_area = new DmxOutput.Rdm.RdmArea();
                Global.Instance.RdmController = new DmxOutput.Rdm.Controller();
                Global.Instance.RdmModel = new DmxOutput.Rdm.Model(rdm_area);
                RdmToolWindow.Content = rdm_area;

                // DALI  
                DaliVirtualDevicesView.SetupDaliViewLabels();
                DaliVirtualDevicesView.SetupConvertedLabels();
                Global.GetService<IActualviewService>().UpdateCarrier();
#if DEBUG
                DiagnosticControl.Visibility = Visibility.Visible;
#endif // DEBUG

                #region Make use of newer AppVeyroHelper
                const int headerWidth = 200;
                const int objectHeight = 26;
                const int lightGroupHeightExtrapolated = 213;
                const int patternHeightExtrapolated = 243;
                const int darkLightGroupHeight = 310;
                const int darkPatternHeight = 337;

                if (Global.LuminaireNameAV.Equals("app-veyor-help") && System.IO.Path.GetFileName(Global.CurrentDirectory) != "software")
                {
                    this.Width = headerWidth + (objectHeight * Global.LightListCount);
                    this.Height = this.Width / Global.Ratio16X9;

                    switch (Global.LuminaireListAV.ToLower())
                    {
                        case "light":
                        case "light-dark":
                            var lightSplitter = new GridSplitter() {Width = 10, HorizontalAlignment = HorizontalAlignment.Right};
                            LayoutSlot.Children.Add(lightSplitter);
                            LayoutSlot.ColumnDefinitions[3].MinWidth = 150;
                            LayoutSlot.ColumnDefinitions[3].MaxWidth = (headerWidth + lightGroupHeightExtrapolated) / 3 * 2;
                            LayoutSlot.ColumnDefinitions[3].Width = new GridLength((headerWidth + lightGroupHeightExtrapolated) / 3 * 2);
                            this.Width = headerWidth + (objectHeight * Global.LightListCount) + ((headerWidth + lightGroupHeightExtrapolated) / 3);
                            if (Global.LuminaireListAV.ToLower() == "light-dark")
                            {
                                LayoutSlot.ColumnDefinitions[3].MinWidth = 150;
                                LayoutSlot.ColumnDefinitions[3].MaxWidth = (headerWidth + darkLightGroupHeight) / 2;
                                LayoutSlot.ColumnDefinitions[3].Width = new GridLength((headerWidth + darkLightGroupHeight) / 2);
                                this.Width = headerWidth + (objectHeight * Global.LightListCount) + ((headerWidth + darkLightGroupHeight) / 2);
                            }
                            break;
                        case "pixelline":
                        case "pixelline-dark":
                            var patternSplitter = new GridSplitter() {Width = 10, HorizontalAlignment = HorizontalAlignment.Right};
                            LayoutSlot.Children.Add(patternSplitter);
                            LayoutSlot.ColumnDefinitions[3].MinWidth = 150;
                            LayoutSlot.ColumnDefinitions[3].MaxWidth = (headerWidth + patternHeightExtrapolated) / 2;
                            LayoutSlot.ColumnDefinitions[3].Width = new GridLength((headerWidth + patternHeightExtrapolated) / 2);
                            this.Width = headerWidth + (objectHeight * Global.LightListCount) + ((headerWidth + patternHeightExtrapolated) / 2);
                            if (Global.LuminaireListAV.ToLower() == "pixelline-dark")
                            {
                                LayoutSlot.ColumnDefinitions[3].MinWidth = 150;
                                LayoutSlot.ColumnDefinitions[3].MaxWidth = (headerWidth + darkPatternHeight) / 2;
                                LayoutSlot.ColumnDefinitions[3].Width = new GridLength((headerWidth + darkPatternHeight) / 2);
                                this.Width = headerWidth + (objectHeight * Global.LightListCount) + ((headerWidth + darkPatternHeight) / 2);
                            }
                            break;
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(Lang["MainWindow_Initialize_Failed"] + ex + " " + ex.StackTrace, Lang["MainWindow_Initialize_Failed_Title"]);
                this.Close();
            }

            HandleMainWindowInitializedPostTabsContent(sender, e);
            this.GetService<IUserLanguageMessageService>().removeEmptyStringKeys();

            if (this.ActiproZoomSlider.Minimum >= this.ActiproZoomSlider.Value || this.ActiproZoomSlider.Value >= this.ActiproZoomSlider.Maximum)
            {
                SetZoom(100);
            }
            this._zoomTextbox.Text = String.Format(Lang["MainWindow_Zoom_ScaleIndicator_Pattern"], Math.Round(ActiproZoomSlider.Value));

            ResetPropertyGrid(null);

            Global.Instance.FloorPlan.LayoutLayout.HandleMouseMiddleButtonPressed();
            Global.Instance.ArtNetPingResolvers.CalculateManualIp = Global.ArtNetPingResolvers.CalculateManualIp;
        }

        #endregion Window Loaded

        #region Image_Editing

        private void HandleImageEditingModeButtonClick(object sender, RoutedEventArgs e)
        {
            SetupImageEditingMode();
        }
        #endregion Image_Editing

        #region Test_Mode

        private void HandleTestModeChecked(object sender, RoutedEventArgs e)
        {
            SetupTestMode();
        }

        private void HandleTestModeUnchecked(object sender, RoutedEventArgs e)
        {
             Global.Instance.FloorPlan.LayoutLayoutTestMode = false;
        }

        private void HandleMoveScaleRotatePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.SeBtn.IsChecked == true)
            {
                HandleSeBtnButtonClick(sender, e);
            }
        }

        #endregion Test_Mode

        #region OpenGL_Exception_Handler

        private void DebugThreadAccessViolation(object sender, RoutedEventArgs e)
        {
            IntPtr ptr = (IntPtr)0xdeadbeef;
            this._previewGridMenu.CloseWhenMouseMoves(ptr);
        }

        #endregion OpenGL_Exception_Handler

        #region Ribbon_Preview

        private void HandleBuildModeButtonClick(object sender, RoutedEventArgs e)
        {
            if (!Global.Instance.IsAnythingChanged)
            {
                return;
            }
            SetupBuildMode();
        }

        private void HandlePatchModeButtonClick(object sender, RoutedEventArgs e)
        {
            if (Global.GetService<ISelectService>().SelectedGroups.Count != 1) CancelEdit();
            SetupDmx512Mode();
        }
        #endregion Ribbon_Preview

        #region Layout_Alignment

        public void LayoutAlignLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.AlignLeft();
            e.Handled = true;
        }

        public void LayoutAlignRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.AlignRight();
            e.Handled = true;
        }

        public void LayoutAlignTopCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.AlignTop();
            e.Handled = true;
        }

        public void LayoutAlignBottomCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.AlignBottom();
            e.Handled = true;
        }

        public void LayoutAlignHorizontalCenterCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.AlignHorizontalCenter();
            e.Handled = true;
        }

        public void LayoutAlignVerticalCenterCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.AlignVerticalCenter();
            e.Handled = true;
        }

        #endregion Layout_Alignment

        #region Layout_Spacing

        public void LayoutSpaceHorizontallyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.SpaceHorizontal();
            e.Handled = true;
        }

        public void LayoutSpaceVerticallyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.SpaceVertical();
            e.Handled = true;
        }

        #endregion Layout_Spacing

        #region Layout_Distribute

        public void LayoutDistributeTopCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.DistributeTop();
            e.Handled = true;
        }

        public void LayoutDistributeBottomCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.DistributeBottom();
            e.Handled = true;
        }

        public void LayoutDistributeHorizontalCenterCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.DistributeHorizontalCenter();
            e.Handled = true;
        }

        public void LayoutDistributeVerticalCenterCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.DistributeVerticalCenter();
            e.Handled = true;
        }

        public void LayoutDistributeLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.DistributeLeft();
            e.Handled = true;
        }

        public void LayoutDistributeRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.DistributeRight();
            e.Handled = true;
        }

        #endregion Layout_Distribute

        #region PatchAddressing_RowwiseTopLeft

        public void PatchAddressRowwiseTopLeftExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressRowwiseTopLeft();
                e.Handled = true;
            }
        }

        public void PatchAddressRowwiseTopRightExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressRowwiseTopRight();
                e.Handled = true;
            }
        }

        public void PatchAddressRowwiseBottomLeftExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressRowwiseBottomLeft();
                e.Handled = true;
            }
        }

        public void PatchAddressRowwiseBottomRightExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressRowwiseBottomRight();
                e.Handled = true;
            }
        }

        #endregion PatchAddressing_RowwiseTopLeft

        #region PatchAddressing_ColumnwiseTopLeft

        public void PatchAddressColumnwiseTopLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressColumnwiseTopLeft();
                e.Handled = true;
            }
        }

        public void PatchAddressColumnwiseTopRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressColumnwiseTopRight();
                e.Handled = true;
            }
        }

        public void PatchAddressColumnwiseBottomLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressColumnwiseBottomLeft();
                e.Handled = true;
            }
        }

        public void PatchAddressColumnwiseBottomRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressColumnwiseBottomRight();
                e.Handled = true;
            }
        }

        #endregion PatchAddressing_ColumnwiseTopLeft

        #region PatchAddressing_RowwiseSnakeTopLeft

        public void PatchAddressRowwiseSnakeTopLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressRowwiseSnakeTopLeft();
                e.Handled = true;
            }
        }

        public void PatchAddressRowwiseSnakeTopRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressRowwiseSnakeTopRight();
                e.Handled = true;
            }
        }

        public void PatchAddressRowwiseSnakeBottomLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressRowwiseSnakeBottomLeft();
                e.Handled = true;
            }
        }

        public void PatchAddressRowwiseSnakeBottomRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressRowwiseSnakeBottomRight();
                e.Handled = true;
            }
        }

        #endregion PatchAddressing_RowwiseSnakeTopLeft

        #region PatchAddressing_ColumnwiseSnakeTopLeft

        public void PatchAddressColumnwiseSnakeTopLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressColumnwiseSnakeTopLeft();
                e.Handled = true;
            }

        }

        public void PatchAddressColumnwiseSnakeTopRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressColumnwiseSnakeTopRight();
                e.Handled = true;
            }
        }

        public void PatchAddressColumnwiseSnakeBottomLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressColumnwiseSnakeBottomLeft();
                e.Handled = true;
            }
        }

        public void PatchAddressColumnwiseSnakeBottomRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressColumnwiseSnakeBottomRight();
                e.Handled = true;
            }
        }

        #endregion PatchAddressing_ColumnwiseSnakeTopLeft

        private void GenerateRandomSensorDataClicked(object sender, EventArgs e)
        {
            CreateForensicData dialog = new CreateForensicData();
            dialog.ShowDialog();
        }

        #region Patches, Layouts

        private void BtnCreateFaderMatrix1(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(1);
        }

        private void BtnCreateFaderMatrix2(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(2);
        }

        private void BtnCreateFaderMatrix3(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(3);
        }

        private void BtnCreateFaderMatrix4(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(4);
        }

        private void BtnCreateFaderMatrix5(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(5);
        }

        private void BtnCreateFaderMatrix6(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(6);
        }

        private void BtnCreateFaderMatrix7(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(7);
        }

        private void BtnCreateFaderMatrix8(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(8);
        }

        private void BtnCreateFaderMatrix9(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(9);
        }

        private void BtnCreateFaderMatrix10(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(10);
        }

        private void BtnCreateFaderMatrix11(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(11);
        }

        private void BtnCreateFaderMatrix12(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(12);
        }

        private void BtnCreateFaderMatrix13(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(13);
        }
        #endregion Patches, Layouts

        #region Debugging
        private void DebugPrintWires(object sender, RoutedEventArgs e)
        {
            System.Windows.MessageBox.Show("Wires: " + Global.Instance.Wave3DModel.Wires.Count);
            Trace.WriteLine("Wires: " + Global.Instance.Wave3DModel.Wires.Count);
        }

        private void DebugPrintContent(object sender, RoutedEventArgs e)
        {
            foreach (var floorPlanLayout in Global.Instance.FloorPlan.Layouts)
            {
                if (floorPlanLayout is PatchLayout)
                {
                    Trace.WriteLine("PatchLayout: " + this._layoutPropertyGrid.Elements.Count);
                    Trace.WriteLine("PatchLayout ((PatchLayout)floorPlanLayout): " + ((PatchLayout) floorPlanLayout).Elements.Count);
                }
                else
                {
                    if (floorPlanLayout is LayoutLayout)
                    {
                        Trace.WriteLine("LayoutLayout: " + this._layoutPropertyGrid.Elements.Count);
                        Trace.WriteLine("LayoutLayout ((LayoutLayout)floorPlanLayout): " + ((LayoutLayout)floorPlanLayout).Elements.Count);
                    } 
                    else
                    {
                        Trace.WriteLine("You are a freak!");
                    }
                }
            }
        }

        private void DebugPrintCommandStack(object sender, RoutedEventArgs e)
        {
            Global.Instance.CommandStack.DebugCommandStacks();
        }

        private void Debug3DThrowException(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("Not finished");
            Global.Instance.Wave3DModel.SetMaterialsEmpty();
        }

        private void Disable3DControl(object sender, RoutedEventArgs e)
        {
            Global.IsControlDispatchingDisabled = true;
        }

        private void Enable3DControl(object sender, RoutedEventArgs e)
        {
            Global.IsControlDispatchingDisabled = false;
        }

        private void DisablePlayerControl(object sender, RoutedEventArgs e)
        {
            Global.IsControlPlayingDisabled = true;
        }

        private void EnablePlayerControl(object sender, RoutedEventArgs e)
        {
            Global.IsControlPlayingDisabled = false;
        }
        #endregion Debugging

        /// <summary>
        /// Sets the time to zero.
        /// Deletes Flash and resends it to the DMX node.
        /// </summary>
        public void ClickForceReset(object sender, RoutedEventArgs e)
        {
            GlobalControl.Instance.ForceReset();
        }

        private void DebugWireModelEmpty(object sender, RoutedEventArgs e)
        {
            Global.Instance.Wave3DModel.SetMaterialsEmpty();
        }

        private void DebugResetWireRenderer(object sender, RoutedEventArgs e)
        {
                Global.Instance.Wave3DModel.WireRendererEnabled = false;
                Global.Instance.Wave3DModel.WireRendererEnabled = true;
        }

        #region DALI_WINDOW_COMMANDS
        private void DebugGenerate100Toasts(object sender, RoutedEventArgs e)
        {
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.2");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.3");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.101");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.4");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.100");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.1");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.50");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.51");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.52");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.53");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.54");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.55");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.56");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.57");
            e.Handled = true;
        }
        #endregion DALI_WINDOW_COMMANDS

        #region Commands Patch Context Menu
        public void PatchAutoAddressCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var layout = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();

            e.CanExecute = layout is PatchLayout && layout.SelectedElements.Count > 0;
        }

        private void RemovePatchingSelectionCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Global.Instance.IsAnythingChanged = true;
            if (Global.GetService<BulkChangeService>() == null)
            {
                if (Global.Instance.IsPatchMode && Global.Instance.FloorPlan.LayoutLayout is PatchLayout patchLayout && !Global.Instance.FloorPlan.LayoutLayout.Selected)
                {
                    patchLayout.RemoveManualPatching();
                }
            }
        }

        private void RemovePatchingSelectionCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Global.Instance.FloorPlan.LayoutLayout is PatchLayout;
            e.Handled = true;
        }

        private void RemovePatchingLayoutCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Global.Instance.IsAnythingChanged = true;

            if (Global.GetService<BulkChangeService>() == null)
            {
                if (Global.Instance.IsPatchMode)
                {
                    Global.Instance.FloorPlan.LayoutLayout.RemoveAutomatedPatching();
                }
            }
        }

        private void RemovePatchingLayoutCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Global.Instance.FloorPlan.LayoutLayout is PatchLayout && ((PatchLayout)Global.Instance.FloorPlan.LayoutLayout).Elements.OfType<Patch.Patch>().Any() && Global.GetService<ISelectService>().SelectedLayouts.ToList().Contains(Global.Instance.FloorPlan.LayoutLayout);
            e.Handled = true;
        }

        private void RemovePatchingAllCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Global.Instance.IsAnythingChanged = true;

            if (Global.GetService<BulkChangeService>() == null)
            {
                if (Global.Instance.IsPatchMode)
                {
                    foreach (var layout in Global.Instance.FloorPlan.Layouts.Where(l => l is PatchLayout).ToList())
                    {
                        ((PatchLayout)layout).RemoveAutomatedPatching();
                    }
                }
            }
        }

        private void RemovePatchingAllCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Global.Instance.FloorPlan.LayoutLayout is PatchLayout;
            e.Handled = true;
        }

        #region Copy and paste
        private void CopyCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (Global.Instance.FloorPlan.LayoutLayout is PatchLayout) && Global.GetService<ISelectService>().SelectedElements.Count > 0;
            e.Handled = e.CanExecute;
        }

        private void CopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            CopyManager.MakeCopy(Global.GetService<ISelectService>().SelectedElements);
            e.Handled = true;
        }

        private void PasteCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (Global.Instance.FloorPlan.LayoutLayout is PatchLayout) &&
                            Clipboard.ContainsText() && Clipboard.GetText().StartsWith("{\"isSympholight");

            e.Handled = e.CanExecute;
        }

        private void PasteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if ((Visibility.Visible == LayoutPatchVisibility) || (Global.Instance.Options.SetLayoutMode == Mode3D.PerspectiveViewCtrlArrows || Global.Instance.Options.SetLayoutMode == Mode3D.IsometricViewCtrlArrows))
            {
                CopyManager.MakeIfPossible();
                e.Handled = true;
            }
        }
        #endregion
        #endregion Commands Patch Context Menu
    }
}
