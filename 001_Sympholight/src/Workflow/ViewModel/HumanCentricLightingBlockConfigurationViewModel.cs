/*
 * Backs the configuration dialog of a human-centric lighting block: it loads the block's settings
 * into an ordered list of tab view models, tracks whether anything was edited, mirrors
 * live-preview state between the dialog and the block, and writes edits back as one undoable
 * transaction. The constructor builds a fixed main tab, a color-temperature tab and an intensity
 * tab, then one tab per block port whose identifier carries a fixed prefix, and takes a persisted
 * snapshot of the block. Tabs report edits through property-changed events, which the handlers
 * fold into this class's dirty flag. Apply collects every tab's values into commands recorded on
 * the command manager and then refreshes the snapshot; the close command reloads the snapshot into
 * the block before closing. Live-preview events from the block are handled on the UI dispatcher,
 * and Dispose detaches them.
 */
using ActiproSoftware.Windows.Controls.Ribbon;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Windows.Media;
using System.Windows.Threading;
using Sympholight.Commands;
using Sympholight.Commands.Workflow;
using Sympholight.Common.Commands;
using Sympholight.Common.Utils;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Contracts.Internal.Common;
using Torverex.Base.Data;
using Torverex.Scripting.Compatibility;
using Color = System.Windows.Media.Color;
using CommandManager = Sympholight.Commands.CommandManager;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// Implements IDisposable to unhook the block and collection events subscribed in the
    /// constructor; until Dispose runs, the block's events hold a reference to this object.
    /// </summary>
    public class HumanCentricLightingBlockConfigurationViewModel : AbstractModelBase, IDisposable
    {
        readonly ILog log = LogManager.GetLogger("Sympholight", "HumanCentricLightingBlockConfigurationViewModel");

        /// <summary>
        /// Set by Dispose(bool) so a second Dispose call does not try to unhook the handlers again.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Gradient colors for the chart background: minTemperatureColor sits at the stop for the
        /// 1000 anchor, maxTemperatureColor at the 10000 anchor, and white at the 6500 anchor
        /// between them.
        /// </summary>
        private readonly Color minTemperatureColor = Color.FromRgb(0x0,0x0,0x0);
        private readonly Color maxTemperatureColor = Color.FromRgb(0x1d,0x9a,0xc9);

        private readonly Color whiteColor = System.Windows.Media.Colors.White;

        /// <summary>
        /// True only while the IsDirty setter is clearing every tab's flag, so the tab handlers
        /// ignore the notifications that clearing raises instead of folding them back into IsDirty.
        /// </summary>
        private bool suppressDirtyPropagation;

        /// <summary>
        /// Undo/redo manager that every apply records its commands on; focusDelegate is handed to
        /// each recorded command.
        /// </summary>
        private readonly CommandManager commandManager;
        private readonly CommandManager.FocusDelegate focusDelegate;

        /// <summary>
        /// The block being edited. Live-preview settings and the slider position are written to it
        /// at once, while limits, curves and line colors only reach it through ApplyChanges.
        /// </summary>
        private readonly HumanCentricLightingDesignTimeBlock designTimeBlock;

        /// <summary>
        /// Holds the names already taken by the fixed ports and properties and by each tab's header
        /// and port identifier, so newly suggested tab names cannot collide with them. Names are
        /// released when a tab is removed or renamed.
        /// </summary>
        private readonly UniqueNameComponent uniqueNameComponent = new UniqueNameComponent("Tab{0}", null, true, false);

        /// <summary>
        /// Persisted copy of the block taken at construction and after each successful apply; the
        /// close command loads it back, discarding block edits made since.
        /// </summary>
        private PersistentWorkflowBlock persistentBlock;

        private ICommand addTabCommand;
        private ICommand closeDialogCommand;
        private ICommand applyCommand;

        private ICommand applyAndCloseDialogCommand;

        private ICommand addDataPointCommand;
        /// <summary>
        /// Also written directly by the block's live-preview event handlers, which bypass the
        /// setters so nothing is written back to the block.
        /// </summary>
        private bool livePreviewEnabled;
        private bool livePreviewPlayerActive;

        /// <summary>
        /// Defaults come from the constructor, not the block; they reach the block only through
        /// their setters or UpdateLivePreviewProperties.
        /// </summary>
        private int livePreviewPlayerRoundtripTime;
        private double livePreviewExecutionIntervalTime;
        private bool isDaytimeLoop;
        private Brush chartBackgroundBrush;
        /// <summary>
        /// Kept in percent; the block stores this divided by 100, so 25 here is 0.25 there.
        /// </summary>
        private double sliderPosition;

        private int selectedTabIndex;

        private bool isDirty;

        private DateTime previewEndTime;
        private DateTime previewStartTime;

        /// <summary>
        /// Position is relied on elsewhere: 0 is the main tab, 1 color temperature, 2 intensity,
        /// and 3 onward the dynamic port tabs, which ApplyChanges and the data-point command cast
        /// by index.
        /// </summary>
        private readonly ObservableCollection<HumanCentricLightingBlockTabPageBaseViewModel> tabs;

        /// <summary>
        /// Everything read from the block here goes through setters that can mark the view model
        /// dirty, which is why the snapshot and the IsDirty reset come last.
        /// </summary>
        public HumanCentricLightingBlockConfigurationViewModel(SympholightWpfFrontend frontend, HumanCentricLightingDesignTimeBlock block, CommandManager.FocusDelegate focusDelegate,
            CommandManager undoRedoManager, SympholightCore.AppConfiguration.Locations.LocationLibrary locationLibrary)
        {
            if (block == null)
                throw new ArgumentNullException($"Block");
            if (focusDelegate == null)
                throw new ArgumentNullException($"?Ka_ZMm@S");
            if (undoRedoManager == null)
                throw new ArgumentNullException($"undoRedoManager");
            if (locationLibrary == null)
                throw new ArgumentNullException($"locationLibrary");

            designTimeBlock = block;

            commandManager = undoRedoManager;
            this.focusDelegate = focusDelegate;

            // Assigned to the fields, bypassing the setters, so these defaults neither notify,
            // write to the block nor mark the dialog dirty.
            livePreviewPlayerRoundtripTime = 60;
            livePreviewExecutionIntervalTime = 1.0;

            // Verify and initialize 'General'-Tab Page
            HumanCentricLightingBlockMainTabPageViewModel mainTab = new HumanCentricLightingBlockMainTabPageViewModel(this, block, $"General");

            // Setup background color.
            double minTemperature = Convert.ToDouble(block.GetPropertyValue<long, long>(HumanCentricLightingBlock.PropertyMinColorTemperature));
            double maxTemperature = Convert.ToDouble(block.GetPropertyValue<long, long>(HumanCentricLightingBlock.PropertyMaxColorTemperature));
            // Maps a temperature v to gradient offset (max - v) / (max - min), so offset 0 is the
            // maximum and 1 the minimum; the three stops apply that formula to the fixed 10000,
            // 6500 and 1000 anchors. For min 2700 and max 6500, scale is 1/3800 and the offsets
            // come out near -0.92, 0 and 1.45, so anchors outside the range lie beyond the visible
            // band.
            double scale = 1.0 / (maxTemperature - minTemperature);

            GradientStop[] gradientStops = new GradientStop[3];
            gradientStops[0] = new GradientStop(maxTemperatureColor, (10000.0 - maxTemperature) * -scale);
            gradientStops[1] = new GradientStop(whiteColor, (maxTemperature - 6500.0) * scale);
            gradientStops[2] = new GradientStop(minTemperatureColor, 1.0 + (minTemperature - 1000.0) * scale);

            // An angle of 90 degrees runs the gradient top to bottom, putting the configured
            // maximum at the top. Data_PortOnPropertyChanged rebuilds the same brush when the
            // limits change.
            ChartBackgroundBrush = new LinearGradientBrush(new GradientStopCollection(gradientStops), 90.0);

            // Create color temperature tab
            ProPhotoColor lineColor = block.GetPropertyValue<ProPhotoColor, ProPhotoColor>(HumanCentricLightingBlock.PropertyColorTemperatureLineColor);
            // Limits and values are passed as block property objects rather than plain values,
            // with the constants 1000.0 and 20000.0 where the intensity tab passes 0.0 and 100.0.
            HumanCentricLightingBlockTabPageViewModel colorTemperatureTab = new HumanCentricLightingBlockTabPageViewModel(this, block, HumanCentricLightingBlock.ColorTemperature, HumanCentricLightingBlock.ColorTemperature.DisplayName, 
                "scale cct in kelvin", false, false, ProPhotoHelper.ToColor(lineColor), block.GetProperty<long, long>(HumanCentricLightingBlock.PropertyMinColorTemperature),
                block.GetProperty<long, long>(HumanCentricLightingBlock.PropertyMaxColorTemperature), block.GetProperty<TimeValuePair[], TimeValuePair[]>(HumanCentricLightingBlock.PropertyColorTemperatureValues), 
                true, 1000.0, 20000.0, false, 
                0.0, 0.0, false);
            // Unlike the other tabs, this one is wired to Data_PortOnPropertyChanged, which also
            // rebuilds the chart background when its limits change.
            colorTemperatureTab.PropertyChanged += Data_PortOnPropertyChanged;

            // Register predefined port and property names to avoid colliding tab name
            uniqueNameComponent.RegisterNameWithoutCheck(HumanCentricLightingBlock.ColorTemperature.DisplayName);
            // Both the display name and the identifier are reserved, so a user-added tab can take
            // neither.
            uniqueNameComponent.RegisterNameWithoutCheck(HumanCentricLightingBlock.ColorTemperature.Identifier);

            // Create intensity tab
            lineColor = block.GetPropertyValue<ProPhotoColor, ProPhotoColor>(HumanCentricLightingBlock.PropertyIntensityLineColor);
            HumanCentricLightingBlockTabPageViewModel intensityTab = new HumanCentricLightingBlockTabPageViewModel(this, block, HumanCentricLightingBlock.Intensity, HumanCentricLightingBlock.Intensity.DisplayName, 
                "scale intensity in percent", false, false, ProPhotoHelper.ToColor(lineColor), block.GetProperty<double, double>(HumanCentricLightingBlock.PropertyMinIntensity),
                block.GetProperty<double, double>(HumanCentricLightingBlock.PropertyMaxIntensity), block.GetProperty<TimeValuePair[], TimeValuePair[]>(HumanCentricLightingBlock.PropertyIntensityValues), 
                true, 0.0, 100.0, false, 
                0.0, 0.0, false);
            intensityTab.PropertyChanged += TabPage_OnPropertyChanged;

            uniqueNameComponent.RegisterNameWithoutCheck(HumanCentricLightingBlock.Intensity.DisplayName);
            uniqueNameComponent.RegisterNameWithoutCheck(HumanCentricLightingBlock.Intensity.Identifier);

            // Fixed tabs take positions 0, 1 and 2; dynamic tabs are appended after them below.
            tabs = new ObservableCollection<HumanCentricLightingBlockTabPageBaseViewModel>
            {
                mainTab,
                colorTemperatureTab,
                intensityTab
            };

            // Restore tabs if we reopen dialog
            mainTab.PropertyChanged += DataPointConfigurationViewModel_OnPropertyChanged;

            // Rebuilds one tab per matching port already on the block. For each port index, the
            // four properties and the port are looked up by generated identifier, and the casts
            // assume each lookup returns an object of the expected type.
            List<int> dynamicIndices = GetDynamicPortIndices();
            for (int i = 0; i < dynamicIndices.Count; i += 1)
            {
                string identifier = HumanCentricLightingBlock.CreateDynamicMinValueIdentifier(dynamicIndices[i]);
                IDesignTimeBlockProperty<double> minProperty = (IDesignTimeBlockProperty<double>)designTimeBlock.FindPropertyByIdentifier(identifier);

                identifier = HumanCentricLightingBlock.CreateDynamicMaxValueIdentifier(dynamicIndices[i]);
                IDesignTimeBlockProperty<double> maxProperty = (IDesignTimeBlockProperty<double>)designTimeBlock.FindPropertyByIdentifier(identifier);

                identifier = HumanCentricLightingBlock.CreateDynamicLineColorIdentifier(dynamicIndices[i]);
                lineColor = ((IDesignTimeBlockProperty<ProPhotoColor>) designTimeBlock.FindPropertyByIdentifier(identifier)).Value;

                identifier = HumanCentricLightingBlock.CreateDynamicValuesIdentifier(dynamicIndices[i]);
                IDesignTimeBlockProperty<TimeValuePair[]> valuesProperty = (IDesignTimeBlockProperty<TimeValuePair[]>)designTimeBlock.FindPropertyByIdentifier(identifier);

                identifier = HumanCentricLightingBlock.CreateDynamicOutPortIdentifier(dynamicIndices[i]);
                IDesignTimeDataPort port = (IDesignTimeDataPort)designTimeBlock.FindPortByIdentifier(identifier);

                HumanCentricLightingBlockTabPageViewModel tabPage = new HumanCentricLightingBlockTabPageViewModel(this, block, port.PortDescriptor, port.DisplayName, string.Empty,
                    true, true, ProPhotoHelper.ToColor(lineColor), minProperty, maxProperty, 
                    valuesProperty, false, 0.0, 100.0, false, 
                    0.0, 0.0, false);
                tabPage.PropertyChanged += TabPage_OnPropertyChanged;

                // Reserves the port's names as for the fixed tabs; OnTabsCollectionChanged
                // releases the tab's header and port identifier when it is removed.
                uniqueNameComponent.RegisterNameWithoutCheck(port.DisplayName);
                uniqueNameComponent.RegisterNameWithoutCheck(port.Identifier);

                Tabs.Add(tabPage);
            }

            // Assigned through the setters so bindings are notified; any setter that sees a
            // changed value also sets IsDirty, which the reset at the end undoes.
            IsDaytimeLoop = designTimeBlock.GetPropertyValue<bool, bool>(HumanCentricLightingBlock.PropertyIsDaytimeLoop);
            PreviewStartTime = designTimeBlock.GetPropertyValue<DateTime, DateTime>(HumanCentricLightingBlock.PropertyPreviewStartTime);
            PreviewEndTime = designTimeBlock.GetPropertyValue<DateTime, DateTime>(HumanCentricLightingBlock.PropertyPreviewEndTime);

            // Keeps the dialog in step with live-preview changes made on the block; Dispose
            // removes these three handlers and the collection handler.
            designTimeBlock.PositionLivePreviewChanged += DesignTimeBlock_OnPositionLivePreviewChanged;
            designTimeBlock.LivePreviewPlayerActiveChanged += DesignTimeBlock_OnLivePreviewPlayerActiveChanged;
            designTimeBlock.LivePreviewEnabledChanged += DesignTimeBlock_OnLivePreviewEnabledChanged;
            Tabs.CollectionChanged += OnTabsCollectionChanged;

            // The index is already 0 here, so the setter returns early and raises nothing.
            SelectedTabIndex = 0;

            // Snapshot of the block as it is when the dialog opens; the close command restores it.
            persistentBlock = PersistentModelWriter.SavePersistentBlock(block, new HashSet<IDesignTimeConnection>());
            // If loading left the flag set, the setter also clears every tab's flag; if it is
            // already false, nothing happens.
            IsDirty = false;
        }

        /// <summary>
        /// Commands are created on first access and cached in their fields; the close command is
        /// built without a CanExecute delegate.
        /// </summary>
        public ICommand CloseDialogCommand => closeDialogCommand ?? (closeDialogCommand = new RelayCommand(CloseDialogCommand_OnExecute));

        public ICommand ApplyCommand => applyCommand ?? (applyCommand = new RelayCommand(ApplyCommand_OnExecute, ApplyCommand_CanExecute));

        public ICommand ApplyAndCloseDialogCommand => applyAndCloseDialogCommand ?? (applyAndCloseDialogCommand = new RelayCommand(ApplyAndCloseDialogCommand_OnExecute, ApplyAndCloseDialogCommand_CanExecute));

        public ICommand AddTabCommand => addTabCommand ?? (addTabCommand = new RelayCommand(AddTabCommand_OnExecute, AddTabCommand_CanExecute));

        public ICommand AddDataPointCommand => addDataPointCommand ?? (addDataPointCommand = new RelayCommand(AddDataPointCommand_OnExecute, AddDataPointCommand_CanExecute));

        #region Dirty handling

        /// <summary>
        /// Only a change of value does anything. Setting it false also clears every tab's flag
        /// under suppressDirtyPropagation; setting it true leaves the tabs alone, and tabs can only
        /// turn it on through the |= in the handlers.
        /// </summary>
        public bool IsDirty
        {
            get => isDirty;
            set
            {
                if (value == isDirty) return;
                isDirty = value;

                if (!isDirty)
                {
                    suppressDirtyPropagation = true;
                    for (int i = 0; i < Tabs.Count; i += 1)
                        Tabs[i].IsDirty = false;
                    suppressDirtyPropagation = false;
                }

                OnPropertyChanged($"ZYL8Xc");
            }
        }

        #endregion

        /// <summary>
        /// Writes the flag to the block, then pushes the pending preview settings, which also
        /// raises LivePreviewEnabledChanged.
        /// </summary>
        public bool LivePreviewEnabled
        {
            get => livePreviewEnabled;
            set
            {
                if (livePreviewEnabled == value)
                    return;
                
                livePreviewEnabled = value;

                OnPropertyChanged($"LivePreviewEnabled");

                // Update block
                designTimeBlock.SetPropertyValue(HumanCentricLightingBlock.PropertyEnableLivePreview, livePreviewEnabled);

                UpdateLivePreviewProperties();

                // The player is only forced off here, never on.
                if (!livePreviewEnabled)
                    LivePreviewPlayerActive = false;
            }
        }

        /// <summary>
        /// Recomputed from the tabs on every read; nothing is cached.
        /// </summary>
        public bool HasValidationErrors
        {
            get
            {
                return HasTabValidationErrors();
            }
        }

        /// <summary>
        /// Only full tab pages are checked; the main tab is a different type and the as-cast skips
        /// it.
        /// </summary>
        private bool HasTabValidationErrors()
        {
            foreach (HumanCentricLightingBlockTabPageBaseViewModel tab in Tabs)
            {
                HumanCentricLightingBlockTabPageViewModel tabPage = tab as HumanCentricLightingBlockTabPageViewModel;
                if (tabPage != null && tabPage.HasValidationErrors)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the loop flag, both preview times and the two timings to the block together,
        /// because the loop and preview-time setters do not touch the block themselves. The
        /// roundtrip time is stored as a double, so 60 becomes 60.0.
        /// </summary>
        private void UpdateLivePreviewProperties()
        {
            designTimeBlock.SetPropertyValue(HumanCentricLightingBlock.PropertyIsDaytimeLoop, isDaytimeLoop);
            designTimeBlock.SetPropertyValue(HumanCentricLightingBlock.PropertyPreviewEndTime, previewEndTime);
            designTimeBlock.SetPropertyValue(HumanCentricLightingBlock.PropertyPreviewStartTime, previewStartTime);
            designTimeBlock.SetPropertyValue(HumanCentricLightingBlock.PropertyLivePreviewExecutionIntervalTime, livePreviewExecutionIntervalTime);
            designTimeBlock.SetPropertyValue(HumanCentricLightingBlock.PropertyLivePreviewPlayerRoundtripTime, (double)livePreviewPlayerRoundtripTime);

            // Raised after the writes so listeners see the block already updated; it carries the
            // current enabled flag, true or false.
            LivePreviewEnabledChanged?.Invoke(this, new ValueEventArgs<bool>(livePreviewEnabled));
        }

        /// <summary>
        /// The setter writes to the block, while the block's own change event updates only the
        /// field, so the two never call each other back.
        /// </summary>
        public bool LivePreviewPlayerActive
        {
            get => livePreviewPlayerActive;
            set
            {
                if (livePreviewPlayerActive == value)
                    return;

                livePreviewPlayerActive = value;

                designTimeBlock.SetPropertyValue(HumanCentricLightingBlock.PropertyLivePreviewPlayerActive, livePreviewPlayerActive);

                OnPropertyChanged($"ig6pr9");
            }
        }

        /// <summary>
        /// Unlike the player flag, changing a timing marks the dialog dirty as well as writing to
        /// the block at once.
        /// </summary>
        public int LivePreviewPlayerRoundtripTime
        {
            get => livePreviewPlayerRoundtripTime;
            set
            {
                if (value == livePreviewPlayerRoundtripTime)
                    return;

                livePreviewPlayerRoundtripTime = value;

                OnPropertyChanged($"LivePreviewPlayerRoundtripTime");

                designTimeBlock.SetPropertyValue(HumanCentricLightingBlock.PropertyLivePreviewPlayerRoundtripTime, (double)livePreviewPlayerRoundtripTime);

                IsDirty = true;
            }
        }

        public double LivePreviewExecutionIntervalTime
        {
            get => livePreviewExecutionIntervalTime;
            set
            {
                // double.Epsilon is the smallest positive double, so in practice only exactly
                // equal values count as unchanged; 1.0 to 1.0000001 is a change.
                if (Math.Abs(value - livePreviewExecutionIntervalTime) <= double.Epsilon)
                    return;

                livePreviewExecutionIntervalTime = value;

                OnPropertyChanged($"Ed978cSn0sTkNH");

                designTimeBlock.SetPropertyValue(HumanCentricLightingBlock.PropertyLivePreviewExecutionIntervalTime, livePreviewExecutionIntervalTime);
                IsDirty = true;
            }
        }

        /// <summary>
        /// The loop flag and the two preview times stay in this view model until
        /// UpdateLivePreviewProperties or ApplyChanges writes them to the block.
        /// </summary>
        public bool IsDaytimeLoop
        {
            get => isDaytimeLoop;
            set
            {
                if (isDaytimeLoop == value)
                    return;

                isDaytimeLoop = value;

                OnPropertyChanged($"6=BSd2GOxh");

                IsDirty = true;
            }
        }

        public DateTime PreviewEndTime
        {
            get => previewEndTime;
            set
            {
                if (previewEndTime == value)
                    return;

                previewEndTime = value;

                OnPropertyChanged($"y9nycHtJKoHv9ooM");

                IsDirty = true;
            }
        }
        public DateTime PreviewStartTime
        {
            get => previewStartTime;
            set
            {
                if (previewStartTime == value)
                    return;

                previewStartTime = value;

                OnPropertyChanged($"TSXH4Rjru9SrNMt2");

                IsDirty = true;
            }
        }

        /// <summary>
        /// Has no equality check, so every assignment notifies and writes to the block.
        /// </summary>
        public double SliderPosition
        {
            get => sliderPosition;
            set
            {
                sliderPosition = value;
                OnPropertyChanged($"kWEi3b0iqlxiSfntq");

                designTimeBlock.SetPropertyValue(HumanCentricLightingBlock.PropertyPositionLivePreview, sliderPosition / 100.0);
            }
        }

        /// <summary>
        /// Replaced only by this class, in the constructor and when the color-temperature limits
        /// change.
        /// </summary>
        public Brush ChartBackgroundBrush
        {
            get => chartBackgroundBrush;

            private set
            {
                chartBackgroundBrush = value;
                OnPropertyChanged($"9K1pSUcfPjN");
            }
        }

        #region Tabs

        /// <summary>
        /// Same collection as the tabs field; the constructor and AddTab append to it, and removals
        /// are handled by OnTabsCollectionChanged.
        /// </summary>
        public ObservableCollection<HumanCentricLightingBlockTabPageBaseViewModel> Tabs => tabs;

        /// <summary>
        /// A change raises the index notification plus four more, so that bindings to values
        /// derived from the selection are read again.
        /// </summary>
        public int SelectedTabIndex
        {
            get => selectedTabIndex;
            set
            {
                if (selectedTabIndex == value)
                    return;

                selectedTabIndex = value;

                OnPropertyChanged($"jDNdbEuMxz7dFvCvEyK");

                // Inform property grid old item changed.
                OnPropertyChanged($"EWAoR674B3RY");

                // Update filed needs full update.
                OnPropertyChanged($"AViAc3TPEOHb6frw");
                OnPropertyChanged($"RO2wBiUaP5laYN3x");
                OnPropertyChanged($"9AkB2TrFGhJ7EyP7");
            }
        }

        /// <summary>
        /// Indexes Tabs directly, so an index past the end throws ArgumentOutOfRangeException.
        /// </summary>
        public HumanCentricLightingBlockTabPageBaseViewModel SelectedTab => Tabs[SelectedTabIndex];

        /// <summary>
        /// This and the next two return an empty string for the main tab; numbers use the invariant
        /// culture, so 6500.5 reads as "6500.5" in any locale.
        /// </summary>
        public string SelectedTabMinValue
        {
            get
            {
                string minValue = string.Empty;
                HumanCentricLightingBlockTabPageViewModel tabPage = SelectedTab as HumanCentricLightingBlockTabPageViewModel;
                if (tabPage != null)
                    minValue = tabPage.MinDataValue.ToString(CultureInfo.InvariantCulture);
                return minValue;
            }
        }

        public string SelectedTabMaxValue
        {
            get
            {
                string maxValue = string.Empty;
                HumanCentricLightingBlockTabPageViewModel tabPage = SelectedTab as HumanCentricLightingBlockTabPageViewModel;
                if (tabPage != null)
                    maxValue = tabPage.MaxDataValue.ToString(CultureInfo.InvariantCulture);
                return maxValue;
            }
        }

        public string SelectedTabDataUnit
        {
            get
            {
                string dataUnit = string.Empty;
                HumanCentricLightingBlockTabPageViewModel tabPage = SelectedTab as HumanCentricLightingBlockTabPageViewModel;
                if (tabPage != null)
                    dataUnit = tabPage.DataUnit;
                return dataUnit;
            }
        }

        #endregion

        /// <summary>
        /// Raised with the current enabled flag after preview settings are pushed, and also when
        /// the block reports preview turned off.
        /// </summary>
        public event EventHandler<ValueEventArgs<bool>> LivePreviewEnabledChanged;

        /// <summary>
        /// The old name is released first so it no longer counts as taken while the new one is
        /// chosen.
        /// </summary>
        public string GetNewUniqueTabName(string oldName, string suggestedNewName)
        {
            uniqueNameComponent.ReleaseName(oldName);
            return uniqueNameComponent.SuggestName(suggestedNewName, true);
        }

        #region Event Handling

        private void DesignTimeBlock_OnLivePreviewEnabledChanged(object sender, bool enabled)
        {
            // Work is queued on the application dispatcher at DataBind priority and runs
            // asynchronously on the UI thread after this handler returns.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                // Writes the field, not the property, so the value is not sent back to the block.
                // When enabled the pending settings are pushed, which raises
                // LivePreviewEnabledChanged; when disabled only the event is raised.
                livePreviewEnabled = enabled;
                if (livePreviewEnabled)
                    UpdateLivePreviewProperties();
                else
                    LivePreviewEnabledChanged?.Invoke(this, new ValueEventArgs<bool>(livePreviewEnabled));
                OnPropertyChanged($"LivePreviewEnabled");
            }));
        }

        private void DesignTimeBlock_OnLivePreviewPlayerActiveChanged(object sender, bool active)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                // Updates only the field, so the block is not written back to; the notification is
                // raised on the dispatcher.
                livePreviewPlayerActive = active;
                OnPropertyChanged($"ig6pr9");
            }));
        }

        private void DesignTimeBlock_OnPositionLivePreviewChanged(object sender, ValueEventArgs<double> e)
        {
            // Not dispatched, unlike the other two handlers: the setter runs on the raising thread
            // and writes the position back to the block, e.g. 0.4 becomes 40 here and 0.4 again
            // there.
            SliderPosition = e.Value * 100.0;
        }

        #endregion

        /// <summary>
        /// Collects the indices of ports whose identifier starts with a fixed prefix, compared
        /// ordinally, in the block's port order; the list is empty when no port matches.
        /// </summary>
        private List<int> GetDynamicPortIndices()
        {
            List<int> indices = new List<int>();

            for (int i = 0; i < designTimeBlock.Ports.Count; i += 1)
            {
                if (designTimeBlock.Ports[i].PortDescriptor.Identifier.StartsWith($"heoeVlXMANUj5", StringComparison.Ordinal))
                    indices.Add(HumanCentricLightingBlock.ParseIndexFromDynamicIdentifier(designTimeBlock.Ports[i].PortDescriptor.Identifier));
            }

            return indices;
        }

        /// <summary>
        /// Gathers every tab's limits, line color and sorted curve into one list of
        /// identifier/value pairs, then records inside one transaction a port-restore command, a
        /// header command per dynamic tab and finally one property command with the whole list. The
        /// loop flag and preview times are written to the block directly first, outside the
        /// transaction.
        /// </summary>
        private void ApplyChanges()
        {
            designTimeBlock.SetPropertyValue(HumanCentricLightingBlock.PropertyIsDaytimeLoop, isDaytimeLoop);
            designTimeBlock.SetPropertyValue(HumanCentricLightingBlock.PropertyPreviewStartTime, previewStartTime);
            designTimeBlock.SetPropertyValue(HumanCentricLightingBlock.PropertyPreviewEndTime, previewEndTime);

            // Discarded cast that only confirms tab 0 is the main tab; any other type throws
            // InvalidCastException before anything is recorded.
            _ = (HumanCentricLightingBlockMainTabPageViewModel)Tabs[0];

            List<Tuple<string, object>> propertyValues = new List<Tuple<string, object>>();

            #region Color-Temperature Tab
            // add properties
            HumanCentricLightingBlockTabPageViewModel colorTemperatureTab = (HumanCentricLightingBlockTabPageViewModel)Tabs[1];
            // Temperature limits are stored as long, so the cast truncates: 6500.9 becomes 6500.
            propertyValues.Add(new Tuple<string, object>(HumanCentricLightingBlock.PropertyMinColorTemperature.Identifier, (long)(colorTemperatureTab.MinDataValue)));
            propertyValues.Add(new Tuple<string, object>(HumanCentricLightingBlock.PropertyMaxColorTemperature.Identifier, (long)(colorTemperatureTab.MaxDataValue)));
            propertyValues.Add(new Tuple<string, object>(HumanCentricLightingBlock.PropertyColorTemperatureLineColor.Identifier, ToProPhotoColor(colorTemperatureTab.LineColor)));

            TimeValuePair[] timeValuePairs = new TimeValuePair[colorTemperatureTab.TimeValuePairs.Count];
            for (int i = 0; i < colorTemperatureTab.TimeValuePairs.Count; i += 1)
            {
                timeValuePairs[i] = colorTemperatureTab.TimeValuePairs[i].TimeValuePair;
            }
            // Sorted by time of day only, ignoring the date part. Array.Sort is not stable, so
            // points with the same time of day may swap.
            Array.Sort(timeValuePairs, (s1, s2) => s1.Time.TimeOfDay.CompareTo(s2.Time.TimeOfDay));
            propertyValues.Add(new Tuple<string, object>(HumanCentricLightingBlock.PropertyColorTemperatureValues.Identifier, timeValuePairs));
            #endregion

            #region Intensity Tab
            // add properties
            HumanCentricLightingBlockTabPageViewModel intensityTab = (HumanCentricLightingBlockTabPageViewModel)Tabs[2];
            // Intensity limits stay doubles, unlike the long temperature limits above.
            propertyValues.Add(new Tuple<string, object>(HumanCentricLightingBlock.PropertyMinIntensity.Identifier, intensityTab.MinDataValue));
            propertyValues.Add(new Tuple<string, object>(HumanCentricLightingBlock.PropertyMaxIntensity.Identifier, intensityTab.MaxDataValue));
            propertyValues.Add(new Tuple<string, object>(HumanCentricLightingBlock.PropertyIntensityLineColor.Identifier, ToProPhotoColor(intensityTab.LineColor)));

            timeValuePairs = new TimeValuePair[intensityTab.TimeValuePairs.Count];
            for (int i = 0; i < intensityTab.TimeValuePairs.Count; i += 1)
            {
                timeValuePairs[i] = intensityTab.TimeValuePairs[i].TimeValuePair;
            }
            Array.Sort(timeValuePairs, (s1, s2) => s1.Time.TimeOfDay.CompareTo(s2.Time.TimeOfDay));
            propertyValues.Add(new Tuple<string, object>(HumanCentricLightingBlock.PropertyIntensityValues.Identifier, timeValuePairs));
            #endregion

            #region Other Tabs
            // Store indices of dynamic ports in order to
            // maintain same port order for undo and redo actions.
            // Parameterless preview corresponds to parameter 0
            List<int> portIndices = new List<int>(Tabs.Count - 3);

            // Indices follow tab order from position 3; a tab whose identifier parses to -1 is
            // recorded as 0.
            for (int i = 3; i < Tabs.Count; i += 1)
            {
                int portIndex = HumanCentricLightingBlock.ParseIndexFromDynamicIdentifier(((HumanCentricLightingBlockTabPageViewModel)Tabs[i]).OutPortDescriptor.Identifier);
                if (portIndex == -1)
                    portIndex = 0;
                portIndices.Add(portIndex);
            }

            #endregion

            try
            {
                // Every command recorded inside this using block belongs to the one transaction.
                using (commandManager.CreateTransaction($"0Cb28YUeUvGbl6ez0zxnYrN9IBOOYK", $"zbWoFSgXjzLLjSetEVvGKaNBu2H0dWQ0sxoHZDiT"))
                {
                    // Recorded first, with the port indices collected above, ahead of the header
                    // and property commands.
                    commandManager.RecordCommand(new RestoreBlockDynamicDataPortsCommand(designTimeBlock.Owner, designTimeBlock.Id, portIndices, focusDelegate));

                    #region Dynamic Preview

                    for (int i = 3; i < Tabs.Count; i += 1)
                    {
                        HumanCentricLightingBlockTabPageViewModel tabPage = (HumanCentricLightingBlockTabPageViewModel)Tabs[i];

                        int portIndex = HumanCentricLightingBlock.ParseIndexFromDynamicIdentifier(tabPage.OutPortDescriptor.Identifier);

                        string identifier = HumanCentricLightingBlock.CreateDynamicMinValueIdentifier(portIndex);
                        IDesignTimeBlockProperty<double> valueProperty = (IDesignTimeBlockProperty<double>)designTimeBlock.FindPropertyByIdentifier(identifier);
                        propertyValues.Add(new Tuple<string, object>(valueProperty.Identifier, tabPage.MinDataValue));

                        identifier = HumanCentricLightingBlock.CreateDynamicMaxValueIdentifier(portIndex);
                        valueProperty = (IDesignTimeBlockProperty<double>)designTimeBlock.FindPropertyByIdentifier(identifier);
                        propertyValues.Add(new Tuple<string, object>(valueProperty.Identifier, tabPage.MaxDataValue));

                        identifier = HumanCentricLightingBlock.CreateDynamicLineColorIdentifier(portIndex);
                        IDesignTimeBlockProperty<ProPhotoColor> lineColorProperty = (IDesignTimeBlockProperty<ProPhotoColor>)designTimeBlock.FindPropertyByIdentifier(identifier);
                        propertyValues.Add(new Tuple<string, object>(lineColorProperty.Identifier, ToProPhotoColor(tabPage.LineColor)));

                        identifier = HumanCentricLightingBlock.CreateDynamicValuesIdentifier(portIndex);
                        IDesignTimeBlockProperty<TimeValuePair[]> valuesProperty = (IDesignTimeBlockProperty<TimeValuePair[]>)designTimeBlock.FindPropertyByIdentifier(identifier);
                        // Same copy-and-sort by time of day as for the fixed tabs.
                        timeValuePairs = new TimeValuePair[tabPage.TimeValuePairs.Count];
                        for (int j = 0; j < tabPage.TimeValuePairs.Count; j += 1)
                            timeValuePairs[j] = tabPage.TimeValuePairs[j].TimeValuePair;
                        Array.Sort(timeValuePairs, (s1, s2) => s1.Time.TimeOfDay.CompareTo(s2.Time.TimeOfDay));
                        propertyValues.Add(new Tuple<string, object>(valuesProperty.Identifier, timeValuePairs));

                        identifier = HumanCentricLightingBlock.CreateDynamicOutPortIdentifier(portIndex);

                        IDesignTimePort port = designTimeBlock.FindPortByIdentifier(identifier);
                        // Records the tab's header as the header of its port, so a renamed tab
                        // renames its port.
                        commandManager.RecordCommand(new RestoreBlockPortHeaderCommand(designTimeBlock.Owner, port, tabPage.Header, focusDelegate));
                    }

                    #endregion

                    // Recorded last because the loop above keeps appending each dynamic tab's
                    // values to propertyValues.
                    commandManager.RecordCommand(new ChangeBlockPropertyCommand(designTimeBlock.Owner, designTimeBlock.Id, propertyValues, focusDelegate));
                }
            }
            catch (Exception exception)
            {
                // Any exception inside the transaction, including a failed cast or lookup, ends
                // here and is not rethrown to the caller.
                log.Error($"9rAuj2GlHeYLEjwgtSatc44ixu", exception);
                return;
            }

            // The snapshot is refreshed after the commands are recorded, so a later Cancel only
            // rolls back edits made after this Apply. When recording threw, the error is logged
            // and the snapshot and dirty flag are kept.
            persistentBlock = PersistentModelWriter.SavePersistentBlock(designTimeBlock, new HashSet<IDesignTimeConnection>());
            IsDirty = false;
        }

        #region Actions

        /// <summary>
        /// Live preview is switched off on the block before the window closes. The command
        /// parameter must be the dialog's RibbonWindow.
        /// </summary>
        private void CloseDialog(RibbonWindow window)
        {
            designTimeBlock.SetPropertyValue(HumanCentricLightingBlock.PropertyEnableLivePreview, false);
            window.Close();
        }

        private void CloseDialogCommand_OnExecute(object parameter)
        {
            // Reloads the snapshot into the block, discarding edits written to it since the last
            // apply, before closing.
            designTimeBlock.LoadPersistentBlock(persistentBlock, null, false);
            CloseDialog((RibbonWindow)parameter);
        }

        private void ApplyCommand_OnExecute(object parameter)
        {
            ApplyChanges();
        }

        /// <summary>
        /// Enabled only when there is something to apply and no tab page has validation errors.
        /// </summary>
        private bool ApplyCommand_CanExecute(object parameter)
        {
            return (IsDirty && !HasValidationErrors);
        }

        /// <summary>
        /// Does not require IsDirty, so the dialog can be closed through this command with nothing
        /// to apply.
        /// </summary>
        private bool ApplyAndCloseDialogCommand_CanExecute(object parameter)
        {
            return !HasValidationErrors;
        }

        private void ApplyAndCloseDialogCommand_OnExecute(object parameter)
        {
            ApplyChanges();
            // IsDirty is false after a successful apply, or if it already was; when recording
            // failed on a dirty dialog, it stays open.
            if (!IsDirty)
                CloseDialog((RibbonWindow)parameter);
        }

        /// <summary>
        /// Creates a dynamic tab with a unique name, a port descriptor for a new port index, a blue
        /// line and null property arguments, selects it and marks the dialog dirty.
        /// </summary>
        private void AddTabCommand_OnExecute(object parameter)
        {
            // suggest tab name
            string tabName = uniqueNameComponent.GetUniqueName($"MyTab", true);

            // The port index is parsed from a unique name built on the fixed port prefix; an
            // unparsable result becomes index 0.
            int portIndex = HumanCentricLightingBlock.ParseIndexFromDynamicIdentifier(uniqueNameComponent.GetUniqueName($"heoeVlXMANUj5", true));
            if (portIndex == -1)
                portIndex = 0;

            // suggest port name    
            IPortDescriptor portDescriptor = HumanCentricLightingBlock.CreateDynamicOutputPortDescriptor(portIndex, tabName);

            HumanCentricLightingBlockTabPageViewModel tabPage = new HumanCentricLightingBlockTabPageViewModel(this, designTimeBlock, portDescriptor, portDescriptor.DisplayName, 
                string.Empty, true, true, System.Windows.Media.Colors.Blue, null, null, 
                null, false, 0.0, 100.0, false, 
                0.0, 0.0, false);
            tabPage.PropertyChanged += TabPage_OnPropertyChanged;

            Tabs.Add(tabPage);

            SelectedTabIndex = Tabs.IndexOf(tabPage);

            tabPage.IsManualAddedHack = true;

            // Set directly, because OnTabsCollectionChanged ignores additions.
            IsDirty = true;
        }

        /// <summary>
        /// Tabs cannot be added while live preview is enabled.
        /// </summary>
        private bool AddTabCommand_CanExecute(object parameter)
        {
            return !LivePreviewEnabled;
        }

        private void AddDataPointCommand_OnExecute(object parameter)
        {
            // The parameter must be a Tuple of two doubles; they are passed with the selected tab
            // and a new TimeValuePair to that tab's own add command. The selected tab is cast to a
            // tab page, relying on CanExecute having excluded the main tab.
            Tuple<double, double> position = (Tuple<double, double>)parameter;
            HumanCentricLightingBlockTabPageViewModel tabPage = (HumanCentricLightingBlockTabPageViewModel)Tabs[SelectedTabIndex];

            TimeValuePair timeValuePair = new TimeValuePair();
            tabPage.AddTimeValuePairCommand.Execute(new Tuple<HumanCentricLightingBlockTabPageViewModel, TimeValuePair, double, double>(tabPage, timeValuePair, position.Item1, position.Item2));
        }

        /// <summary>
        /// Index 0 is the main tab and is excluded; for any other tab, the tab page's own add
        /// command decides.
        /// </summary>
        private bool AddDataPointCommand_CanExecute(object parameter)
        {
            // Execute on non-static tab only.
            bool canExecute = SelectedTabIndex > 0;
            if (canExecute)
            {
                // Check whether we can add timed data-point.
                canExecute = ((HumanCentricLightingBlockTabPageViewModel)Tabs[SelectedTabIndex]).AddTimeValuePairCommand.CanExecute(parameter);
            }

            return canExecute;
        }

        #endregion

        /// <summary>
        /// Only removals are handled, since additions carry no OldItems. For each removed tab page
        /// its header and port identifier are released, its handler is unhooked and the selection
        /// steps back one, never below 0: removing one tab while index 4 is selected selects 3. Any
        /// removal marks the dialog dirty.
        /// </summary>
        private void OnTabsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (object oldItem in e.OldItems)
                {
                    if (oldItem is HumanCentricLightingBlockTabPageViewModel tabPage)
                    {
                        uniqueNameComponent.ReleaseName(tabPage.Header);
                        uniqueNameComponent.ReleaseName(tabPage.OutPortDescriptor.Identifier);

                        tabPage.PropertyChanged -= TabPage_OnPropertyChanged;
                        SelectedTabIndex = Math.Max(0, SelectedTabIndex - 1);
                    }
                }

                IsDirty = true;
            }
        }

        /// <summary>
        /// Handles the color-temperature tab: for either of two notification names it rebuilds the
        /// background brush from the tab's current limits with the constructor's offset formula,
        /// and re-raises two notifications if that tab is selected. The name that IsDirty raises is
        /// folded into this view model's flag.
        /// </summary>
        private void Data_PortOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == $"GPNNgJ6BypGRaydz" || e.PropertyName == $"RO2wBiUaP5laYN3x")
            {
                HumanCentricLightingBlockTabPageViewModel tabPage = (HumanCentricLightingBlockTabPageViewModel)sender;

                double minTemperature = tabPage.MinDataValue;
                double maxTemperature = tabPage.MaxDataValue;
                double scale = 1.0 / (maxTemperature - minTemperature);

                GradientStop[] gradientStops = new GradientStop[3];
                gradientStops[0] = new GradientStop(maxTemperatureColor, (10000.0 - maxTemperature) * -scale);
                gradientStops[1] = new GradientStop(whiteColor, (maxTemperature - 6500.0) * scale);
                gradientStops[2] = new GradientStop(minTemperatureColor, 1.0 + (minTemperature - 1000.0) * scale);

                ChartBackgroundBrush = new LinearGradientBrush(new GradientStopCollection(gradientStops), 90.0);

                if (tabPage == SelectedTab)
                {
                    OnPropertyChanged($"AViAc3TPEOHb6frw");
                    OnPropertyChanged($"RO2wBiUaP5laYN3x");
                }
            }
            else if (e.PropertyName == $"ZYL8Xc")
            {
                // The |= can only turn IsDirty on; a tab reporting clean never clears it.
                if (!suppressDirtyPropagation)
                    IsDirty |= ((HumanCentricLightingBlockTabPageBaseViewModel)sender).IsDirty;
            }
        }

        #region Internals

        /// <summary>
        /// The main tab only contributes to the dirty flag.
        /// </summary>
        private void DataPointConfigurationViewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == $"ZYL8Xc")
            {
                if (!suppressDirtyPropagation)
                    IsDirty |= ((HumanCentricLightingBlockTabPageBaseViewModel)sender).IsDirty;
            }
        }

        /// <summary>
        /// Used for the intensity tab and every dynamic tab: the name that IsDirty raises is folded
        /// into this flag, and two other names are re-raised for bindings only when the sender is
        /// the selected tab.
        /// </summary>
        private void TabPage_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == $"ZYL8Xc")
            {
                if (!suppressDirtyPropagation)
                    IsDirty |= ((HumanCentricLightingBlockTabPageBaseViewModel)sender).IsDirty;
            }
            else if (e.PropertyName == $"GPNNgJ6BypGRaydz")
            {
                if (sender == SelectedTab)
                {
                    OnPropertyChanged($"AViAc3TPEOHb6frw");
                }
            }
            else if (e.PropertyName == $"RO2wBiUaP5laYN3x")
            {
                if (sender == SelectedTab)
                {
                    OnPropertyChanged($"RO2wBiUaP5laYN3x");
                }
            }
        }
        

        /// <summary>
        /// Copies the four channels in R, G, B, A order into the color type the block properties
        /// store.
        /// </summary>
        private static ProPhotoColor ToProPhotoColor(Color color)
        {
            return new ProPhotoColor(color.R, color.G, color.B, color.A);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Dispose method for IDisposable pattern. Dispose EventHandlers.
        /// </summary>
        /// <param name="isDisposing">
        /// Marks if instance is disposing
        /// </param>
        protected virtual void Dispose(bool isDisposing)
        {
            // Only the first call does work; later calls return without touching the block.
            if (!disposed)
            {
                if (isDisposing)
                {
                    // Unhooks the three block events and the tab collection event subscribed in
                    // the constructor; the tabs' PropertyChanged handlers are left in place.
                    designTimeBlock.PositionLivePreviewChanged -= DesignTimeBlock_OnPositionLivePreviewChanged;
                    designTimeBlock.LivePreviewPlayerActiveChanged -= DesignTimeBlock_OnLivePreviewPlayerActiveChanged;
                    designTimeBlock.LivePreviewEnabledChanged -= DesignTimeBlock_OnLivePreviewEnabledChanged;

                    Tabs.CollectionChanged -= OnTabsCollectionChanged;
                }

                disposed = true;
            }
        }

        /// <summary>
        /// Dispose managed resources.
        /// </summary>
        public void Dispose()
        {
            // Passes true, so the event handlers are unhooked.
            Dispose(true);
        }
        #endregion
    }
}
