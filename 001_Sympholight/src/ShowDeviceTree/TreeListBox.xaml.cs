/*
 * Code-behind for a WPF list control that shows show elements such as layouts, groups, fixtures,
 * buses, images and labels as a tree, and that routes the setup commands for them. It keeps local
 * selection snapshots in sync with the list box and with the data context's SelectedElements
 * collection, using a bypass flag so that the two directions of sync do not trigger each other.
 * Selection changes drive the group effect frame: the editable flag on groups, the rectangle state
 * in the canvas settings, and the BindGroupEffectRect and UnbindGroupEffectRect callbacks supplied
 * by the host. Command handlers pair CanExecute checks with Executed actions that either call
 * ShowModelEditor or build command objects recorded through CommandManager. The host must
 * therefore assign SelectionManager, CommandManager, LayoutEditor, ShowModelEditor and
 * WaveCanvasConfiguration before those commands run. An edit-group mode swaps the 3D selection
 * context and disables the scene tools until the mode is left.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autofac;
using Torverex.Base;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.DataCollection;
using Torverex.Devices.Interfaces.Dali.Faders;
using Torverex.OldRenderEngine.Rendering.Faders;
using Torverex.Scripting.Compatibility;
using log4net;
using Microsoft.Win32;
using SympholightCore.ShowManagement.Persistence.LayoutImExPort;
using Sympholight.Commands.Layouts;
using Sympholight.Commands;
using Sympholight.Editor;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.MessageBoxThemed;
using Sympholight.Wave3D;
using Sympholight.Wave3D.LayoutLayers;
using Sympholight.Wave3D.Tools;

using FocusSetupTypes = A.RibbonTabSwitcher;
using ShowModelEditor = Sympholight.ShowDeviceTree.ShowTreeDataModel;

namespace Sympholight.ShowDeviceTree
{
    public partial class TreeListBox
    {
        /// <summary>
        /// Reflects whether the data collector currently has a target. It is set in the constructor
        /// and refreshed on the dispatcher whenever the collector reports a target change.
        /// </summary>
        public static DependencyProperty IsDataCollectionAvailableProperty;
        /// <summary>
        /// True while a group's membership is being edited in the 3D view. Entering and leaving
        /// this mode swaps the 3D selection context and toggles the scene tool manager.
        /// </summary>
        public static DependencyProperty IsInEditGroupModeProperty;
        /// <summary>
        /// Registered without metadata, so its default value is null.
        /// </summary>
        public static readonly DependencyProperty SelectedLayoutProperty;

        /// <summary>
        /// Receives the selection after every list box update: a single element when exactly one is
        /// selected, otherwise the whole collection.
        /// </summary>
        private readonly SelectionAutofacAdapter m_SelectedElementsAutofacAdaptor;
        private readonly IDataCollector m_DataCollector;
        private readonly LayoutImExPorter m_LayoutImExPorter;
        private readonly ISystemModel m_SystemModel;
        /// <summary>
        /// The group that is the list box's last selected item. Its PropertyChanged is subscribed
        /// while it is stored here, and that subscription is removed when a non-group item becomes
        /// the last selected one.
        /// </summary>
        private GroupShowElement m_LastSelectedGroup;
        /// <summary>
        /// Category of the current selection as computed by ViewKindOfSelection. It starts as
        /// NoSelection.
        /// </summary>
        private ShowModelEditor.SelectionType m_CurrentSelectionType;

        /// <summary>
        /// Host-supplied callbacks that attach and detach the canvas effect rectangle for a group.
        /// Both are invoked with null-conditional calls, so leaving them unset is tolerated.
        /// </summary>
        public Action<LayoutGroup> BindGroupEffectRect;
        public Action UnbindGroupEffectRect;

        /// <summary>
        /// Snapshot of the selected show elements, rebuilt from the list box or from the data
        /// context's selection. m_Prev_Selected holds the snapshot taken before the last list box
        /// update and feeds the merge checks.
        /// </summary>
        private List<ShowElement> m_Selected;
        private List<ShowElement> m_Prev_Selected;
        /// <summary>
        /// Re-entrancy guard. It is set while this control pushes a selection between the list box
        /// and the data context, so that the change events this causes are ignored instead of
        /// bouncing back.
        /// </summary>
        private bool m_Bypass_SelectionChanged;
        private SelectionManager m_SelectionManager;
        /// <summary>
        /// Tracks the left button from the list box's preview mouse events. Other buttons leave it
        /// unchanged.
        /// </summary>
        private bool m_IsLeftMouseButtonDown;
        /// <summary>
        /// The group currently bound to the effect rectangle through BindSingleSelectedGroup, or
        /// null when no group is bound.
        /// </summary>
        private LayoutGroup m_CurrentSingleSelectedGroup;
        private LayoutLayerManager m_LayoutLayerManager;
        private LayoutEditor m_LayoutEditor;

        // ===========================================================================
        //  Constructors

        public TreeListBox ()
        {
            // Copied once at construction. Later changes to Modes.IsDeveloper are not picked up by
            // this instance.
            IsDeveloper = Modes.IsDeveloper;

            m_Selected = new List<ShowElement>();
            m_Prev_Selected = new List<ShowElement>();
    
            // The adapter is given this control and is fed by UpdateSelectedElements.
            m_SelectedElementsAutofacAdaptor = new SelectionAutofacAdapter(this);

            m_CurrentSelectionType = ShowModelEditor.SelectionType.NoSelection;
            m_CurrentSingleSelectedGroup = null;

            // InitializeComponent creates m_ListBox from the markup, so the list box subscriptions
            // below must come after it.
            InitializeComponent();

            // Preview down and preview up go to the same handler, which derives the left button's
            // state from the event itself.
            m_ListBox.PreviewMouseDown += TreeListOnPreviewMouse;
            m_ListBox.PreviewMouseUp += TreeListOnPreviewMouse;
            m_ListBox.SelectionChanged += ListBoxSelectionChanged;

            m_ListBox.DataContextChanged += TreeListDataContextChanged;
            // These services are resolved from the container once, at construction. The
            // collector's target at this moment sets the initial availability flag, and later
            // target changes are handled in HandleDataCollectorTargetChanged.
            m_LayoutImExPorter = IoC.Get<LayoutImExPorter>();
            m_DataCollector = IoC.Get<IDataCollector>();
            m_SystemModel = IoC.Get<ISystemModel>();
            IsDataCollectionAvailable = m_DataCollector.Target != null;
            m_DataCollector.TargetChanged += HandleDataCollectorTargetChanged;
            
            // ListBox is m_ListBox. Its PropertyChanged reports LastSelectedItem changes, which
            // drive the group effect rectangle.
            ListBox.PropertyChanged += HandlePropertyChanged;
        }


        /// <summary>
        /// Registers the three dependency properties once for the type. The two boolean properties
        /// default to false.
        /// </summary>
        static TreeListBox()
        {
            IsDataCollectionAvailableProperty = DependencyProperty.Register("IsDataCollectionAvailable",
                typeof(bool), typeof(TreeListBox),
                new FrameworkPropertyMetadata(false));
            IsInEditGroupModeProperty = DependencyProperty.Register(nameof(IsInEditGroupMode), typeof(bool),
                typeof(TreeListBox), new FrameworkPropertyMetadata(false));
            SelectedLayoutProperty = DependencyProperty.Register("SelectedLayout",
                                                                 typeof(Layout),
                                                                 typeof(TreeListBox));
        }


        // ===========================================================================
        //  Public Methods
        public bool IsDataCollectionAvailable
        {
            get => (bool) GetValue(IsDataCollectionAvailableProperty);
            set => SetValue(IsDataCollectionAvailableProperty, value);
        }

        public bool IsInEditGroupMode
        {
            get => (bool)GetValue(IsInEditGroupModeProperty);
            set => SetValue(IsInEditGroupModeProperty, value);
        }

        /// <summary>
        /// Builds the add-to-group menu. It is initialized whenever a non-null LayoutEditor is
        /// assigned.
        /// </summary>
        public AddToGroupMenuBuilder AddToGroup { get; } = new AddToGroupMenuBuilder();

        /// <summary>
        /// The setter moves the ShowTreeSelection subscription from the old manager to the new one,
        /// so only the current manager can force an exit from edit-group mode. Assigning null only
        /// unsubscribes.
        /// </summary>
        public SelectionManager SelectionManager
        {
            get => m_SelectionManager;
            set
            {
                if (m_SelectionManager != null)
                {
                    m_SelectionManager.ShowTreeSelection.CollectionChanged -= ShowTreeSelectionCollectionChanged;
                }

                m_SelectionManager = value;

                if (m_SelectionManager != null)
                {
                    m_SelectionManager.ShowTreeSelection.CollectionChanged += ShowTreeSelectionCollectionChanged;
                }
            }
        }

        /// <summary>
        /// Records the command objects built by the handlers below. It is dereferenced without a
        /// null check, so it must be set before those commands run.
        /// </summary>
        public ICommandManager CommandManager { get; set; }

        /// <summary>
        /// The setter initializes the add-to-group builder with the editor and the menu each time a
        /// non-null editor is assigned. Assigning null leaves the builder as it was.
        /// </summary>
        internal LayoutEditor LayoutEditor
        {
            get => m_LayoutEditor;
            set
            {
                m_LayoutEditor = value;
                if (m_LayoutEditor != null)
                {
                    AddToGroup.Initialize(m_LayoutEditor, m_AddToGroupMenu);
                }
            }
        }

        /// <summary>
        /// Used by the optimize-view handlers below to call into the game core. The other canvas
        /// settings here are reached through ShowModelEditor.WaveCanvasConfiguration.
        /// </summary>
        internal IWaveCanvasConfiguration WaveCanvasConfiguration { get; set; }

        internal bool IsDeveloper { get; set; }

        internal MultiSelectionListBox ListBox => m_ListBox;

        internal ShowModelEditor ShowModelEditor { get; set; }

        /// <summary>
        /// The manager is forwarded to the list box as well, so this control and the list box share
        /// one instance.
        /// </summary>
        internal LayoutLayerManager LayoutLayerManager
        {
            get => m_LayoutLayerManager;
            set
            {
                m_LayoutLayerManager = value;
                m_ListBox.LayoutLayerManager = m_LayoutLayerManager;
            }
        }

        /// <summary>
        /// The private setter ignores reassignment of the same reference. It is changed only
        /// through BindSingleSelectedGroup and UnbindSingleSelectedGroup.
        /// </summary>
        internal LayoutGroup CurrentSingleSelectedGroup
        {
            get => m_CurrentSingleSelectedGroup;
            private set
            {
                if (m_CurrentSingleSelectedGroup == value)
                    return;

                m_CurrentSingleSelectedGroup = value;
            }
        }

        /// <summary>
        /// Written only from SelectionForSelectedElements. Assigning an equal value is a no-op.
        /// </summary>
        private ShowModelEditor.SelectionType CurrentSelectionType
        {
            get => m_CurrentSelectionType;
            set
            {
                if (Equals(value, m_CurrentSelectionType))
                    return;

                m_CurrentSelectionType = value;
            }
        }


        /// <summary>
        /// Builds the initial effect frame for new groups from user settings. The position is
        /// (GridPositionX, GridPositionY, 0) and the size is half the grid with zero depth; for
        /// example, a 200 by 100 grid gives a size of (100, 50, 0). Dividing by 2.0 keeps the
        /// halves fractional, so a width of 5 gives 2.5.
        /// </summary>
        public static void GetDefaultEffectFrameFromDefaultSettings(out Vector3D effectFramePosition, 
                                                                    out Vector3D effectFrameSize)
        {
            effectFramePosition = new Vector3D(Properties.Settings.Default.GridPositionX, 
                                               Properties.Settings.Default.GridPositionY, 
                                               0);
            effectFrameSize = new Vector3D(Properties.Settings.Default.GridSizeX / 2.0,
                                           Properties.Settings.Default.GridSizeY / 2.0,
                                           0);
        }


        /// <summary>
        /// Initiates changing the name of a fixture, layout group or effect pane.  
        /// </summary>
        internal void EnterRenameMode()
        {
            // only accept requests to rename if exactly one ShowElement is selected and it is marked as editable.
            if (m_Selected.Count != 1 || !m_Selected[0].IsEditable)
                return;

            // The list box switches the element into inline editing. BoxKeyDown and BoxLostFocus
            // end it by clearing EditMe.
            m_ListBox.EnableEditMode(m_Selected[0]);
      }


        /// <summary>
        /// Handles actions necessary when either a new group is entered or the current group is exited
        /// </summary>
        internal void ExitEditGroupMode()
        {
            // Returns early when not in the mode or when the 3D selection manager is absent. In
            // the second case IsInEditGroupMode stays true.
            if (!IsInEditGroupMode || ShowModelEditor.WaveCanvasConfiguration.Editors.Selection3DManager == null)
                return;

            ((Selection3DModifyGroupContext) ShowModelEditor.WaveCanvasConfiguration.Editors.Selection3DManager.Context).Clear();
            // The cast above expects the modify-group context set by ExecutedEnterEditGroup to
            // still be in place. After clearing it, the context is dropped and scene tools are
            // re-enabled, which reverses what entering the mode did.
            ShowModelEditor.WaveCanvasConfiguration.Editors.Selection3DManager.Context = null;
            ShowModelEditor.WaveCanvasConfiguration.Editors.SceneToolManager.IsEnabled = true;
            // The flag is cleared before the selection update at the end of this method. A
            // selection change raised by that update therefore finds the mode already left and
            // does not call back into this method.
            IsInEditGroupMode = false;

            // parse list box to find group that was being edited.  When found, set selection manager to reselect.
            if (m_ListBox.SelectedItems.Count < 1)
                return;

            // Only the first selected list item is considered. If it is a group with a model, the
            // group and each of its member elements are handed to the selection manager as the new
            // selection.
            if (!(m_ListBox.SelectedItems[0] is GroupShowElement groupSho))
                return;

            var group = groupSho.Group;
            if (group == null)
                return;

            List<object> groupSelection = new List<object>();
            groupSelection.Add(group);
            // Items holds the keys of member elements in the group's layout. A group with 3 items
            // therefore yields a selection of 4 objects, with the group first.
            for (int i = 0; i < group.Items.Count; i++)
            {
                groupSelection.Add(group.Layout.Elements[group.Items[i]]);
            }
            SelectionManager.UpdateSelection(groupSelection);
        }


        /// <summary>
        /// Filters the list box's property notifications down to LastSelectedItem.
        /// </summary>
        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(MultiSelectionListBox.LastSelectedItem))
            {
                HandleLastSelectedItemChanged(m_ListBox.LastSelectedItem);
            }
        }


        // This is based on the last / topmost selected item in the ListBox
        private void HandleLastSelectedItemChanged(object lastSelectedItem)
        {
            // when last selected item is null we want to clear the group effect rectangles
            if((m_LastSelectedGroup != null) && (lastSelectedItem == null))
            {
                ShowModelEditor.WaveCanvasConfiguration.Settings.GroupEffectRectangleState = GroupEffectRectangleState.Hidden;
                UnbindGroupEffectRect?.Invoke();
            }

            // When a group becomes the last selected item, its property changes are subscribed so
            // that toggling IsEffectFrameEditable updates the canvas. The effect rectangle is then
            // bound to the matching group of the editor's current layout, looked up by GroupId.
            if(lastSelectedItem is GroupShowElement groupShowElement)
            {
                m_LastSelectedGroup = groupShowElement;
                m_LastSelectedGroup.PropertyChanged += Handle_lastSelectedGroupPropertyChanged;
                ShowModelEditor.WaveCanvasConfiguration.Settings.SceneTool = m_LastSelectedGroup.IsEffectFrameEditable 
                                                                           ? SceneTools.Move 
                                                                           : SceneTools.Move;
                // An editable frame shows the rectangle as editable; otherwise it is only visible.
                ShowModelEditor.WaveCanvasConfiguration.Settings.GroupEffectRectangleState = m_LastSelectedGroup.IsEffectFrameEditable 
                                                                              ? GroupEffectRectangleState.Editable
                                                                              : GroupEffectRectangleState.Visible;
                BindGroupEffectRect?.Invoke(LayoutEditor.CurrentLayout.GetGroupByGuid(groupShowElement.GroupId));
            }            
            else
            {
                // When the selection leaves groups, this detaches from the stored group, switches
                // its frame back to non-editable and hides the rectangle.
                if(m_LastSelectedGroup != null)
                {
                    m_LastSelectedGroup.PropertyChanged -= Handle_lastSelectedGroupPropertyChanged;
                    m_LastSelectedGroup.IsEffectFrameEditable = false;
                }
                m_LastSelectedGroup = null;
                ShowModelEditor.WaveCanvasConfiguration.Settings.GroupEffectRectangleState = GroupEffectRectangleState.Hidden;
            }
        }


        /// <summary>
        /// Keeps the canvas rectangle state in step when the stored group's frame editability is
        /// toggled, for example by the effect frame button.
        /// </summary>
        private void Handle_lastSelectedGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(m_LastSelectedGroup == null)
            {
                return;
            }

            // Other property changes on the group are ignored.
            if(e.PropertyName == nameof(GroupShowElement.IsEffectFrameEditable))
            {
                ShowModelEditor.WaveCanvasConfiguration.Settings.SceneTool = m_LastSelectedGroup.IsEffectFrameEditable 
                                                                        ? SceneTools.Move 
                                                                        : SceneTools.Move;
                ShowModelEditor.WaveCanvasConfiguration.Settings.GroupEffectRectangleState = m_LastSelectedGroup.IsEffectFrameEditable 
                                                                                           ? GroupEffectRectangleState.Editable
                                                                                           : GroupEffectRectangleState.Visible;
            }
        }


        /// <summary>
        /// Skips binding when the same group (by Equals) is already bound, so the callback is not
        /// repeated. SelectionForSelectedElements unbinds first, so on that path the guard never
        /// blocks.
        /// </summary>
        private void BindSingleSelectedGroup(LayoutGroup group)
        {
            // check if we are already bound to the group
            if ((CurrentSingleSelectedGroup != null) && CurrentSingleSelectedGroup.Equals(group))
                return;

            CurrentSingleSelectedGroup = group;

            BindGroupEffectRect?.Invoke(group);
        }

        /// <summary>
        /// Does nothing when no group is bound, so the unbind callback fires only after a bind.
        /// </summary>
        private void UnbindSingleSelectedGroup()
        {
            if (CurrentSingleSelectedGroup == null)
                return;

            CurrentSingleSelectedGroup = null;
            UnbindGroupEffectRect?.Invoke();
        }


        /// <summary>
        /// Only the left button is tracked. The pressed state comes from the event, so the down
        /// event sets the flag and the up event clears it.
        /// </summary>
        private void TreeListOnPreviewMouse(object sender, MouseButtonEventArgs e)
        {

      if (e.ChangedButton == MouseButton.Left)
            {
                m_IsLeftMouseButtonDown = (e.ButtonState == MouseButtonState.Pressed);
            }
        }


   
        /// <summary>
        /// Key handler for the inline edit box. Return commits the edit by clearing EditMe, and
        /// Escape asks the element to cancel its edit. Both keys are marked handled so the list box
        /// does not act on them.
        /// </summary>
        private void BoxKeyDown(object sender, KeyEventArgs e)
        {
            // are we in the middle of editing this one?
            if (e.Key == Key.Return)
            {
                // The element is taken from the data context of the control that raised the key
                // event.
                var show = (e.OriginalSource as FrameworkElement)?.DataContext as ShowElement;
                if (show != null)
                {
                    // Clearing EditMe ends inline editing for the element.
                    show.EditMe = false;

                    // needed to update automation peeks
                    m_ListBox.AutomationPeerUpdate();
                }

                e.Handled = true;
                return;
            }

            if (e.Key == Key.Escape)
            {
                var show = (e.OriginalSource as FrameworkElement)?.DataContext as ShowElement;
                // Without a show element as data context, only the key is swallowed.
                show?.CancelEditMe();

                e.Handled = true;
            }


        }

        /// <summary>
        /// Losing focus commits the edit in the same way as Return.
        /// </summary>
        private void BoxLostFocus(object sender, RoutedEventArgs e)
        {
            var show = (e.OriginalSource as FrameworkElement)?.DataContext as ShowElement;
            if (show != null)
            {
                show.EditMe = false;

                // needed to update automation peeks
                m_ListBox.AutomationPeerUpdate();
            }
        }

        private void BoxOnInitialized(object sender, EventArgs e)
        {
            // need to select all for manual rename
            (sender as TextBox)?.SelectAll();
        }

        /// <summary>
        /// Enabled only when exactly one list item is selected and it is a group on an unlocked
        /// layer, the 3D selection belongs to the same layout (checked against its first element),
        /// and at least one selected 3D element would be new to the group. Otherwise e.CanExecute
        /// is left untouched and the event is not handled.
        /// </summary>
        private void CanExecuteAddFixturesToGroup(object sender, CanExecuteRoutedEventArgs e)
        {
            var elementsThatWouldBeAdded = 0;
            if (SelectionManager.Control3DSelection.Count > 0 && m_ListBox.SelectedItems.Count == 1)
            {
                var group = m_ListBox.SelectedItems[0] as GroupShowElement;
                if ((group != null) && 
                    ReferenceEquals(group.Group.Layout, SelectionManager.Control3DSelection.First().Item2.Layout) &&
                    group.LayoutLayer.Locked == LayoutLayerAccess.Unlocked)
                {
                    for (var i = 0; i < SelectionManager.Control3DSelection.Count; i++)
                    {
                        // Item1 is the element key and Item2 carries the layout. Elements that are
                        // not LayoutItems are skipped.
                        var item = SelectionManager.Control3DSelection[i].Item2.Layout.Elements[SelectionManager.Control3DSelection[i].Item1]
                            as LayoutItem;
                        if (item == null) continue;
                        // An element counts only if its device connects the group's function class
                        // and the group does not already hold it. For example, three selected
                        // fixtures, one already a member and one lacking the class, give a count
                        // of 1, which enables the command.
                        if (item.Device.Type.ConnectedFunctionClasses.Contains(@group.Group.FunctionClass) && 
                            !group.Group.Items.Contains(SelectionManager.Control3DSelection[i].Item1))
                        {
                            elementsThatWouldBeAdded++;
                        }
                    }
                    e.CanExecute = (elementsThatWouldBeAdded > 0);
                    e.Handled = true;
                }
            }
        }


      

        /// <summary>
        /// Allowed for a single group that is not a wildcard group, belongs to the editor's current
        /// layout and sits on an unlocked layer. In any other case e.CanExecute is not set.
        /// </summary>
        private void CanExecuteEnterEditGroup(object sender, CanExecuteRoutedEventArgs e)
      {
            if ((ListBox?.SelectedItems.Count == 1) && (ListBox.SelectedItems[0] is GroupShowElement groupShowObject))
            {
                e.CanExecute = ReferenceEquals(groupShowObject.Group.Layout, LayoutEditor.CurrentLayout) &&
                               !groupShowObject.Group.IsWildcardGroup &&
                               groupShowObject.LayoutLayer.Locked == LayoutLayerAccess.Unlocked;
            }
        }

        /// <summary>
        /// Needs at least two groups, and all of them must share the first group's function class
        /// and layout (compared with ==). A single group returns false, as do two groups with
        /// different function classes.
        /// </summary>
        private static bool IsValidGroupSelection(ICollection<LayoutGroup> groups)
        {
          if ((groups == null) || (groups.Count <= 1)) return false;
          var first = groups.First();
          if (first == null) return false;
          return groups.All(
              g => (g.FunctionClass == first.FunctionClass && (g.Layout == first.Layout)));
        }


        /// <summary>
        /// With a command parameter and a non-empty list box selection, ShowModelEditor decides
        /// whether any group can be merged with the selection.
        /// </summary>
        private void CanExecuteMergeGroups(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((m_Prev_Selected != null) && (e.Parameter != null) && (ListBox != null) &&
                ListBox.SelectedItems.Count > 0)
            {
                // can execute merging only if objects that are selected are of the same group type 
                // and belong to the same parent (e.g. groups from same layout)
                e.CanExecute = ShowModelEditor.GetMergeableGroups(ListBox.SelectedItems).Any() ;
                    
                return;
            }

            // Without a parameter, the answer comes from the groups of the snapshot taken before
            // the latest list box update. That list is empty when those groups span more than one
            // layout.
            if (m_Prev_Selected != null)
                e.CanExecute = ShowDeviceTreeData.AreMergeable(GetSelectedGroupsFromPrevSelected());
            else
                e.CanExecute = false;


        }	


        /// <summary>
        /// e.CanExecute stays false unless exactly one editable element is selected, which is the
        /// same rule EnterRenameMode applies.
        /// </summary>
        private void CanRenameItemCmdExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (m_Selected.Count != 1 || !m_Selected[0].IsEditable) return;
            e.CanExecute = true;
        }


        /// <summary>
        /// Edit-group mode is left first, so the modify-group context is cleared and scene tools
        /// are back on before a new layout is added.
        /// </summary>
        private void Create2DLayoutCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsInEditGroupMode)
                ExitEditGroupMode();

            ShowModelEditor.AddEffectPane();
        }

        /// <summary>
        /// Same order as for the 2D layout: leave edit-group mode, then create the 3D layout.
        /// </summary>
        private void Create3DLayoutCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsInEditGroupMode)
                ExitEditGroupMode();

            ShowModelEditor.NewLayout3D();
        }


        /// <summary>
        /// Classifies m_Selected by exact runtime type, so a subclass counts as a different type.
        /// Any two elements of different types give MixedSelection. A uniform selection maps its
        /// type to a category, and an empty selection, whose type stays object, or an unmapped type
        /// gives NoSelection. For example, two fixtures give FixtureSelected, while a fixture plus
        /// a group give MixedSelection.
        /// </summary>
        private ShowModelEditor.SelectionType ViewKindOfSelection()
        {
            var selectedType = typeof(object);
            for (var i = 0; i < m_Selected.Count; i++)
            {
                var element = m_Selected[i];
                if (i == 0)
                    selectedType = element.GetType();

                if (element.GetType() != selectedType)
                    return ShowModelEditor.SelectionType.MixedSelection;
            }

            if (selectedType == typeof(FixtureShowElement))
                return ShowModelEditor.SelectionType.FixtureSelected;
            if (selectedType == typeof(DmxBusShowElement))
                return ShowModelEditor.SelectionType.DmxBusSelected;
            if (selectedType == typeof(DaliLineBusShowElement))
                return ShowModelEditor.SelectionType.DaliLineBusSelected;
            if (selectedType == typeof(LayoutShowElement))
                return ShowModelEditor.SelectionType.LayoutSelected;
            if (selectedType == typeof(ImageShowElement))
                return ShowModelEditor.SelectionType.ImageSelected;
            if (selectedType == typeof(LabelShowElement))
                return ShowModelEditor.SelectionType.LabelSelected;
            // Any number of groups yields SingleGroupSelected. SelectionForSelectedElements checks
            // for a count of 1 itself.
            if (selectedType == typeof(GroupShowElement))
                return ShowModelEditor.SelectionType.SingleGroupSelected;

            return ShowModelEditor.SelectionType.NoSelection;
        }


        /// <summary>
        /// Uses the list box's current selection, or m_Selected when the list box has none. DMX
        /// buses on a locked layer are skipped. Groups still in use are named in a Yes/No warning
        /// whose default is No, and any answer other than Yes cancels the whole delete.
        /// </summary>
        private void DeleteSelectionCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var toDelete = new List<object>();

            var toCheck = m_ListBox.SelectedItems.Count > 0 ? m_ListBox.SelectedItems  : m_Selected;
            foreach (var item in toCheck)
            {
                if (item is DmxBusShowElement busShowElement && LayoutLayerManager.IsLocked(busShowElement.DmxBus.ID))
                    continue;
                toDelete.Add(item);
            }

            if (toDelete.Count == 0)
                return;

            var toConfirmDelete = new List<string>();
            if (toDelete.Count > 0)
            {
                foreach (var item in toDelete)
                {
                    if (item is GroupShowElement group && ShowModelEditor.IsGroupInUse(group.Group.ID))
                        toConfirmDelete.Add(group.Name);
                }
            }

            if (toConfirmDelete.Count > 0)
            {
                string names = string.Empty;
                // Names are joined with ", " and the list is cut after the sixth name. With 8
                // in-use groups, indices 0 to 5 are appended, and at i = 6 ",..." is added and the
                // loop stops.
                for (var i = 0; i < toConfirmDelete.Count; i++)
                {
                    if (i > 5)
                    {
                        names += ",...";
                        break;
                    }

                    names = names + toConfirmDelete[i] + ", ";
                }

                if (MessageBoxThemed.MessageBox.Show(
                        Properties.Resources.ResourceManager.GetString("LayoutEditor_ConfirmDelete_Success_DeleteForSure") +
                        names, Properties.Resources.ResourceManager.GetString("kDeleteCaption"), MessageBoxButton.YesNo,
                        MessageBoxImage.Warning, MessageBoxResult.No) != MessageBoxResult.Yes)
                    return;
            }

            // delete confirmed, now delete layout items

            ShowModelEditor.DeleteElements(toDelete);
            // Both snapshots are cleared, so the later merge and rename checks do not see deleted
            // elements.
            m_Selected.Clear();
            m_Prev_Selected.Clear();
        }

        private void ExecutedAddFixturesToGroup(object sender, ExecutedRoutedEventArgs e)
        {
            // The whole list box selection is passed on; ShowModelEditor decides which elements
            // are added.
            var selectedObjects = m_ListBox.SelectedItems;
            ShowModelEditor.AddFixturesToGroup(selectedObjects);
        }

        /// <summary>
        /// Cancels by clearing the modify-group context without applying it. ExitEditGroupMode then
        /// clears it again and restores the tools and the selection.
        /// </summary>
        private void ExecutedCancelEditGroup(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsInEditGroupMode)
            {
                ((Selection3DModifyGroupContext) ShowModelEditor.WaveCanvasConfiguration.Editors.Selection3DManager.Context)
                    .Clear();
                ExitEditGroupMode();
            }
        }

        /// <summary>
        /// Puts the 3D selection into a modify-group context for the selected group and disables
        /// the scene tool manager; ExitEditGroupMode undoes both. Both editors must already exist
        /// on the canvas configuration.
        /// </summary>
        private void ExecutedEnterEditGroup(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_ListBox?.SelectedItems.Count == 1)
            {
                if (m_ListBox.SelectedItems[0] is GroupShowElement group)
                {
                    var currentGroup = group.Group;

                    ShowModelEditor.WaveCanvasConfiguration.Editors.SceneToolManager.IsEnabled = false;
                    ShowModelEditor.WaveCanvasConfiguration.Editors.Selection3DManager.Context =
                        new Selection3DModifyGroupContext(currentGroup, ShowModelEditor.WaveCanvasConfiguration);
                    IsInEditGroupMode = true;
                }
            }
        }

        /// <summary>
        /// Unlike the cancel handler, this applies the changes gathered in the modify-group context
        /// before leaving the mode.
        /// </summary>
        private void ExecutedExitEditGroup(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsInEditGroupMode)
            {
                var selUiContext = (Selection3DModifyGroupContext) ShowModelEditor.WaveCanvasConfiguration.Editors.Selection3DManager.Context;
                ShowModelEditor.ApplyGroupModification(selUiContext);
                ExitEditGroupMode();
            }
        }


        /// <summary>
        /// Collects every selected group that has a model and asks the data context to merge them:
        /// into the parameter's group if one was given, otherwise with a null target. DataContext
        /// must be a ShowDeviceTreeData, or the cast throws.
        /// </summary>
        private void ExecutedMergeGroups(object sender, ExecutedRoutedEventArgs e)
        {
            var groups = new List<LayoutGroup>();
            foreach (var selected in m_ListBox.SelectedItems)
            {
                if (selected is GroupShowElement group && group.Group != null)
                    groups.Add(group.Group);
            }

            if (e.Parameter is GroupShowElement item && item.Group != null)
                ((ShowDeviceTreeData) DataContext).GroupLayoutGroups(groups, item.Group, true);
            else
                ((ShowDeviceTreeData) DataContext).GroupLayoutGroups(groups, null,
                    true);
        }


        /// <summary>
        /// Returns the groups of the previous snapshot as long as they all share one layout; the
        /// first group from another layout empties the list. Non-group elements are ignored. For
        /// example, groups A and B from layout L1 followed by C from L2 give an empty list.
        /// </summary>
        private List<LayoutGroup> GetSelectedGroupsFromPrevSelected()
        {
            var selectedGroups = new List<LayoutGroup>();
            Layout currentLayout = null;
            foreach (var prevSelected in m_Prev_Selected)
            {
                if (prevSelected is GroupShowElement group && group.Group != null)
                {
                    if ((currentLayout == null) || (currentLayout == group.Group.Layout))
                    {
                        selectedGroups.Add(group.Group);
                        currentLayout = group.Group.Layout;
                    }
                    else
                    {
                        // invalid group selection for merge
                        selectedGroups.Clear();
                      break;
                    }
                }
            }

            return selectedGroups;
        }


        private void GroupsContextMenuOpened(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Rebuilds the merge-with submenu each time the menu opens. It adds one entry per group
        /// that ShowModelEditor reports as mergeable with the current selection, each carrying that
        /// group as its command parameter. With no such group, the submenu is disabled.
        /// </summary>
        private void GroupContextMenuOpened(object sender, RoutedEventArgs e)
        {
            var menu = sender as ContextMenu;
            if (menu != null)
            {
                // The submenu is found by name in the menu's logical tree. If the menu has no such
                // item, nothing happens.
                var menuItem = LogicalTreeHelper.FindLogicalNode(menu, "menuMergeGroupsWith") as MenuItem;
                if (menuItem != null)
                {
                    // clear any existing items in ribbon menu item
                    menuItem.Items.Clear();

                    // populate with valid items that can be merged with currently selected items  
                    // (group type same / layout parent same)
                    var validGroups = ShowModelEditor.GetMergeableGroups(ListBox.SelectedItems);

                    if (validGroups.Count == 0)
                    {
                        menuItem.IsEnabled = false;
                    }
                    else
                    {
                        foreach (var validGroup in validGroups)
                        {
                            var menuItem2 = new MenuItem
                            {
                                Header = validGroup.Name,
                                Command = SetupTab.ProjectSetupTree.UiCommands.MergeGroups,
                                CommandParameter = validGroup
                            };
                            menuItem.Items.Add(menuItem2);
                        }
                    }
                }
            }
        }
     
        /// <summary>
        /// Ignores changes made while the bypass flag is set, for example by
        /// SelectedElementsCollectionChanged or TreeListKeyDown, so the sync does not loop.
        /// </summary>
        private void ListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!m_Bypass_SelectionChanged)
            {
                m_Bypass_SelectionChanged = true;
                {
                    SelectionForSelectedElements();
                    e.Handled = true;
                    m_Bypass_SelectionChanged = false;
                }
            }
        }

        /// <summary>
        /// Order matters here: the snapshot and the selection type are refreshed first, because the
        /// group check below reads both.
        /// </summary>
        private void SelectionForSelectedElements()
        {
            m_ListBox.AutomationPeerUpdate();
            UpdateSelectedElements();
            CurrentSelectionType = ViewKindOfSelection();

            // determine if a group was selected that allows resizing the effect pane
            LayoutGroup selectedGroup = null;
            // Only a selection of exactly one group binds the effect rectangle. Several groups
            // fall through to the unbind branch.
            if ((CurrentSelectionType == ShowModelEditor.SelectionType.SingleGroupSelected) && (m_Selected.Count == 1))
            {
                var showSettings = m_Selected[0] as GroupShowElement;
                if (showSettings != null)
                {
                    selectedGroup = showSettings.Group;
                }
            } 
            if (selectedGroup != null)
            {
                // The selected group's own editable state is kept, and every other group is
                // switched off. Unbinding first and then binding again refreshes the bound effect
                // rectangle.
                SetIsEffectFrameEditable(m_ListBox.Items, selectedGroup.ID, false);
                UnbindSingleSelectedGroup();
                BindSingleSelectedGroup(selectedGroup);
            }
            else
            {
                // With no single group selected, every group whose id differs from Guid.Empty is
                // switched to non-editable and the rectangle is unbound.
                SetIsEffectFrameEditable(m_ListBox.Items, Guid.Empty, false);
                UnbindSingleSelectedGroup();
            }
        }

        /// <summary>
        /// Moves the current snapshot into m_Prev_Selected and rebuilds m_Selected from the list
        /// box. The foreach casts each item to ShowElement, so any other item type throws.
        /// </summary>
        private void UpdateSelectedElements()
        {
            var newSelection = new Collection<ShowElement>();
            foreach (ShowElement item in m_ListBox.SelectedItems)
            {
                newSelection.Add(item);
            }

            // Passing the reference on is enough, because m_Selected gets a new list on the next
            // line.
            m_Prev_Selected = m_Selected;
            m_Selected = newSelection.ToList();
            // The adapter gets the element itself for a single selection, and the collection for
            // zero or several elements.
            if (newSelection.Count == 1)
                m_SelectedElementsAutofacAdaptor.SetSelection(newSelection[0]);
            else
                m_SelectedElementsAutofacAdaptor.SetSelection(newSelection);
        }

        /// <summary>
        /// Brings the snapshot up to date when it is empty, then starts inline rename, which only
        /// proceeds for exactly one editable element.
        /// </summary>
        private void RenameItemCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // if the selection was done programmatically, then m_Selected has not yet been updated
            if (m_Selected.Count == 0)
            {
                UpdateSelectedElements();
            }

            EnterRenameMode();
        }

        /// <summary>
        /// Scrolls to the first selected element in list order, not selection order. With items A,
        /// B and C, and C selected before A, A is scrolled into view. The hash set makes each
        /// membership check constant time.
        /// </summary>
        private void ScrollSelectedItemIntoView()
        {
            var count = m_ListBox.SelectedItems.Count;
            if (count > 0)
            {
                var selectedSet = new HashSet<ShowElement>();

                foreach (ShowElement item in m_ListBox.SelectedItems)
                {
                    selectedSet.Add(item);
                }

                foreach (ShowElement s in m_ListBox.Items)
                {
                    if (selectedSet.Contains(s))
                    {
                        // found the first visible match -> ShowIntoView and break
                        m_ListBox.ScrollIntoView(s);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors changes of the data context's SelectedElements into the list box. The bypass
        /// flag makes the list box's own SelectionChanged ignore these writes.
        /// </summary>
        private void SelectedElementsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!m_Bypass_SelectionChanged)
            {
                m_Bypass_SelectionChanged = true;

                // sender is the SelectedElements collection; if it is not a
                // Collection<ShowElement>, the snapshot becomes empty.
                m_Selected = (sender as Collection<ShowElement>)?.ToList() ?? new List<ShowElement>();

                // needed to synchronize external programmatic changes with listbox, 
                // can't just set property as it causes infinite loop
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // Unless a Shift key is held, an Add replaces the list box selection with
                        // the new items; with Shift, the new items are appended.
                        if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
                        {
                            // clear any selection in list box items when not in multiselect mode (shift or ctrl)
                            m_ListBox.SelectedItems.Clear();
                        }
                        foreach (ShowElement item in e.NewItems)
                        {
                            m_ListBox.SelectedItems.Add(item);
                        }
                        break;
                    // A Remove drops each removed item from the list box selection.
                    case NotifyCollectionChangedAction.Remove:
                        foreach (ShowElement item in e.OldItems)
                        {
                            m_ListBox.SelectedItems.Remove(item);
                        }
                        break;
                    // A Reset leaves m_Selected empty and hands the whole collection to the list
                    // box in one call. It then scrolls the first selected item into view.
                    case NotifyCollectionChangedAction.Reset:
                        m_Selected.Clear();
                        m_ListBox.SelectedItems.Clear();
                        m_ListBox.SetSelection(sender as Collection<ShowElement>);

                        ScrollSelectedItemIntoView();
                        break;
                }

                m_Bypass_SelectionChanged = false;
            }
        }

        /// <summary>
        /// Any change to the selection manager's show-tree selection ends edit-group mode through
        /// ExitEditGroupMode, which also reselects the edited group. The handler is attached in the
        /// SelectionManager setter.
        /// </summary>
        private void ShowTreeSelectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // during a change in device intensity strategy code, it is possible to break out of edit group mode, should clean up
            if(IsInEditGroupMode)
            {
                ExitEditGroupMode();
            }
        }

        /// <summary>
        /// Moves the SelectedElements subscription from the old ShowDeviceTreeData to the new one.
        /// SelectedElements is cast to ObservableCollection&lt;ShowElement&gt;, so the data context
        /// must expose it as one.
        /// </summary>
        private void TreeListDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is ShowDeviceTreeData oldController)
            {
                ((ObservableCollection<ShowElement>) oldController.SelectedElements).CollectionChanged -= SelectedElementsCollectionChanged;
            }

            var controller = DataContext as ShowDeviceTreeData;
            if (controller != null)
            {
                ((ObservableCollection<ShowElement>) controller.SelectedElements).CollectionChanged += SelectedElementsCollectionChanged;
            }
        }

        /// <summary>
        /// Tree-style arrow navigation on the first snapshot element while it is not being renamed.
        /// Left collapses an expanded element, or otherwise selects and collapses its parent; Right
        /// expands an element that has children. Left on an element without a parent, and any other
        /// key, fall through untouched.
        /// </summary>
        private void TreeListKeyDown(object sender, KeyEventArgs e)
        {
            if (m_Selected.Count <= 0)
                return;

            var selectionElement = m_Selected[0];
      
      if (!selectionElement.EditMe)
            {
                switch (e.Key)
                {
                    case Key.Left:

                        // only collapse if the item is expanded
                        if (selectionElement.IsExpanded)
                        {
                            selectionElement.IsExpanded = false;            // close it up
                            return;
                        }
                        var parentElement = selectionElement.Parent;
                        if (parentElement == null) break;       // no parent to go to
                        // The bypass flag keeps this programmatic selection from running
                        // SelectionForSelectedElements, so m_Selected still holds the child
                        // afterwards.
                        m_Bypass_SelectionChanged = true;
                        m_ListBox.SelectedItem = parentElement;         // select the parent element
                        parentElement.IsExpanded = false;                 // close it up
                        m_Bypass_SelectionChanged = false;
                        return;
                    case Key.Right:
                        // Right always returns here, whether or not anything was expanded.
                        if (selectionElement.Children.Count > 0)
                        {
                            selectionElement.IsExpanded = true;             // expand it out
                        }
                        return;
                }
            }
        }

        /// <summary>
        /// Updates the automation peers only once focus has left the whole control, not when it
        /// moves between the control's children.
        /// </summary>
        private void TreeLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsKeyboardFocusWithin)
            {
                m_ListBox.AutomationPeerUpdate();
            }
        }

        /// <summary>
        /// Hands all of ShowModelEditor's layouts to the data collector.
        /// </summary>
        private void PushTopologyToCloudCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_DataCollector.PushConfiguration(ShowModelEditor.Layouts);
        }
       
        private void TreeLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (IsKeyboardFocusWithin)
            {
                return;
            }
        }

        /// <summary>
        /// Dependency properties must be set on the UI thread, so the refresh is queued on the
        /// application dispatcher. When there is no current Application, it is skipped.
        /// </summary>
        private void HandleDataCollectorTargetChanged(object sender, EventArgs e)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(UpdateIsDataCollectionAvailable), new object[0]);
        }

        private void UpdateIsDataCollectionAvailable()
        {
            IsDataCollectionAvailable = m_DataCollector.Target != null;
        }

        /// <summary>
        /// Requires at least one element selected in 3D, and is false when no selection manager is
        /// assigned.
        /// </summary>
        private void CreateGroupCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectionManager == null ? false : SelectionManager.Control3DSelection.Count > 0;
        }

        /// <summary>
        /// Creates a group from the items selected in the fixture selection object's current
        /// layout, using the default effect frame. The group is created through a recorded command
        /// rather than by changing the layout directly.
        /// </summary>
        private void CreateGroupCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            GetDefaultEffectFrameFromDefaultSettings(out var effectFramePosition,
                                                     out var effectFrameSize);
            var layoutController = SelectionManager.FixtureSelectionObject;

            var cmd = new CreateLayoutGroupCommand(layoutController.CurrentLayout,
                                                   layoutController.GetSelectedItems().ToArray(),
                                                   SelectionManager, effectFramePosition,
                                                   effectFrameSize,
                                                   FocusSetupTypes.FocusSetup);
            CommandManager.RecordCommand(cmd);
        }


        /// <summary>
        /// Gathers groups from the list box selection, or from the snapshot when the list box has
        /// none, and aligns them. Non-group items are ignored, and nothing happens without a group.
        /// The five handlers that follow repeat this pattern with a different alignment type.
        /// </summary>
        private void ExecutedLeftAlignGroup(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedGroups = new List<GroupShowElement>();
            foreach (var item in m_ListBox.SelectedItems.Count > 0 ? m_ListBox.SelectedItems : m_Selected)
            {
                if (item is GroupShowElement)
                {
                    selectedGroups.Add(item as GroupShowElement);
                }
            }

            if (selectedGroups.Count <= 0)
            {
                return;
            }

            ShowModelEditor.AlignGroups(LayoutAlignTypes.LeftAlign, selectedGroups);
        }

        /// <summary>
        /// Same selection rule as left alignment, passing RightAlign.
        /// </summary>
        private void ExecutedRightAlignGroup(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedGroups = new List<GroupShowElement>();
            foreach (var item in m_ListBox.SelectedItems.Count > 0 ? m_ListBox.SelectedItems : m_Selected)
            {
                if (item is GroupShowElement)
                {
                    selectedGroups.Add(item as GroupShowElement);
                }
            }

            if (selectedGroups.Count <= 0)
            {
                return;
            }

            ShowModelEditor.AlignGroups(LayoutAlignTypes.RightAlign, selectedGroups);
        }

        /// <summary>
        /// Same selection rule, passing TopAlign.
        /// </summary>
        private void ExecutedTopAlignGroup(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedGroups = new List<GroupShowElement>();
            foreach (var item in m_ListBox.SelectedItems.Count > 0 ? m_ListBox.SelectedItems : m_Selected)
            {
                if (item is GroupShowElement)
                {
                    selectedGroups.Add(item as GroupShowElement);
                }
            }

            if (selectedGroups.Count <= 0)
            {
                return;
            }

            ShowModelEditor.AlignGroups(LayoutAlignTypes.TopAlign, selectedGroups);
        }

        /// <summary>
        /// Same selection rule, passing BottomAlign.
        /// </summary>
        private void ExecutedBottomAlignGroup(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedGroups = new List<GroupShowElement>();
            foreach (var item in m_ListBox.SelectedItems.Count > 0 ? m_ListBox.SelectedItems : m_Selected)
            {
                if (item is GroupShowElement)
                {
                    selectedGroups.Add(item as GroupShowElement);
                }
            }

            if (selectedGroups.Count <= 0)
            {
                return;
            }

            ShowModelEditor.AlignGroups(LayoutAlignTypes.BottomAlign, selectedGroups);
        }

        /// <summary>
        /// Same selection rule, passing HorizontalCenterAlign.
        /// </summary>
        private void ExecutedHorizontalCenterAlignGroup(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedGroups = new List<GroupShowElement>();
            foreach (var item in m_ListBox.SelectedItems.Count > 0 ? m_ListBox.SelectedItems : m_Selected)
            {
                if (item is GroupShowElement)
                {
                    selectedGroups.Add(item as GroupShowElement);
                }
            }

            if (selectedGroups.Count <= 0)
            {
                return;
            }

            ShowModelEditor.AlignGroups(LayoutAlignTypes.HorizontalCenterAlign, selectedGroups);
        }

        /// <summary>
        /// Same selection rule, passing VerticalCenterAlign.
        /// </summary>
        private void ExecutedVerticalCenterAlignGroup(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedGroups = new List<GroupShowElement>();
            foreach (var item in m_ListBox.SelectedItems.Count > 0 ? m_ListBox.SelectedItems : m_Selected)
            {
                if (item is GroupShowElement)
                {
                    selectedGroups.Add(item as GroupShowElement);
                }
            }

            if (selectedGroups.Count <= 0)
            {
                return;
            }

            ShowModelEditor.AlignGroups(LayoutAlignTypes.VerticalCenterAlign, selectedGroups);
        }


        /// <summary>
        /// Always enabled, as are the other add-group checks below.
        /// </summary>
        private void CanExecuteAddDmxIntensityGroupToGroups(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Unlike CreateGroupCmdExecuted, this passes a function class instead of selected items.
        /// It creates a group of the intensity fader class in the editor's current layout, with the
        /// default effect frame.
        /// </summary>
        private void ExecutedAddDmxIntensityGroupToGroups(object sender, ExecutedRoutedEventArgs e)
        {
            GetDefaultEffectFrameFromDefaultSettings(out var effectFramePosition,
                                                     out var effectFrameSize);
            var cmd = new CreateLayoutGroupCommand(LayoutEditor.CurrentLayout,
                IntensityFaderFuncSpec.Class, SelectionManager, effectFramePosition, effectFrameSize,
                FocusSetupTypes.FocusSetup);
            CommandManager.RecordCommand(cmd);
        }

        private void CanExecuteAddDmxRgbGroupToGroups(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Same as the intensity variant, with the RGB fader function class.
        /// </summary>
        private void ExecutedAddDmxRgbGroupToGroups(object sender, ExecutedRoutedEventArgs e)
        {
            GetDefaultEffectFrameFromDefaultSettings(out var effectFramePosition,
                                                     out var effectFrameSize);
            var cmd = new CreateLayoutGroupCommand(LayoutEditor.CurrentLayout,
                                                   RgbFaderFuncSpec.Class,
                                                   SelectionManager, effectFramePosition, effectFrameSize,
                                                   FocusSetupTypes.FocusSetup);
            CommandManager.RecordCommand(cmd);
        }

        private void CanExecuteAddDmxRgbwGroupToGroups(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Same as the intensity variant, with the RGBW fader function class.
        /// </summary>
        private void ExecutedAddDmxRgbwGroupToGroups(object sender, ExecutedRoutedEventArgs e)
        {
            GetDefaultEffectFrameFromDefaultSettings(out var effectFramePosition,
                                                     out var effectFrameSize);
        
            var cmd = new CreateLayoutGroupCommand(LayoutEditor.CurrentLayout,
                                                   RgbwFaderFuncSpec.Class,
                                                   SelectionManager, effectFramePosition, effectFrameSize,
                                                   FocusSetupTypes.FocusSetup);
            CommandManager.RecordCommand(cmd);
        }

        private void CanExecuteAddDaliBallastGroupToGroups(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Same as the intensity variant, with the DALI ballast function class.
        /// </summary>
        private void ExecutedAddDaliBallastGroupToGroups(object sender, ExecutedRoutedEventArgs e)
        {
            GetDefaultEffectFrameFromDefaultSettings(out var effectFramePosition,
                                                     out var effectFrameSize);
            var cmd = new CreateLayoutGroupCommand(LayoutEditor.CurrentLayout,
                DaliBallastFuncSpec.Class, SelectionManager,
                effectFramePosition, effectFrameSize,
                FocusSetupTypes.FocusSetup);
            CommandManager.RecordCommand(cmd);
        }

        private void CanExecuteAddDaliInputGroupToGroups(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Same as the intensity variant, with the DALI input function class.
        /// </summary>
        private void ExecutedAddDaliInputGroupToGroups(object sender, ExecutedRoutedEventArgs e)
        {
            GetDefaultEffectFrameFromDefaultSettings(out var effectFramePosition,
                                                     out var effectFrameSize);
            var cmd = new CreateLayoutGroupCommand(LayoutEditor.CurrentLayout,
                DaliOsmInputFuncSpec.Class,
                SelectionManager, effectFramePosition, effectFrameSize,
                FocusSetupTypes.FocusSetup);
            CommandManager.RecordCommand(cmd);
        }

        private void CanExecuteImportLayout(object sender, CanExecuteRoutedEventArgs e)
        {
          e.CanExecute = true;
        }

        /// <summary>
        /// Opens a JSON file picker; ShowDialog returns a nullable bool, so a cancelled dialog
        /// records nothing. The import works on the whole layout model and is given the command
        /// manager's cache path.
        /// </summary>
        private void ExecutedImportLayout(object sender, ExecutedRoutedEventArgs e)
        {
            var fileDialog = new OpenFileDialog
            {
                DefaultExt = ".json",
                Filter = "Json files (*.json)|*.json"
            };

            var result = fileDialog.ShowDialog();
            if (result == true)
            {
                var importLayoutCommand = new ImportLayoutCommand(fileDialog.FileName, m_LayoutImExPorter,
                                                                  LayoutEditor.LayoutModel, m_SystemModel,
                                                                  FocusSetupTypes.FocusSetup, CommandManager.GetCommandCachePath());

                CommandManager.RecordCommand(importLayoutCommand);
            }
        }

        private void CanExecuteExportLayout(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Writes only the editor's current layout to the chosen JSON file, through a recorded
        /// command.
        /// </summary>
        private void ExecutedExportLayout(object sender, ExecutedRoutedEventArgs e)
        {
            var fileDialog = new SaveFileDialog
            {
                DefaultExt = ".json",
                Filter = "Json files (*.json)|*.json"
            };

            var result = fileDialog.ShowDialog();
            if (result == true)
            {
                var importLayoutCommand = new ExportLayoutCommand(fileDialog.FileName, m_LayoutImExPorter,
                                                                  LayoutEditor.CurrentLayout,
                                                                  FocusSetupTypes.FocusSetup);

                CommandManager.RecordCommand(importLayoutCommand);
            }
        }

        private void CanExecuteMergeImportLayout(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Unlike the plain import, this merges the file into the current layout rather than the
        /// whole layout model.
        /// </summary>
        private void ExecutedMergeImportLayout(object sender, ExecutedRoutedEventArgs e)
        {
            var fileDialog = new OpenFileDialog
            {
                DefaultExt = ".json",
                Filter = "Json files (*.json)|*.json"
            };

            var result = fileDialog.ShowDialog();
            if (result == true)
            {
                var mergeImportLayoutCommand = new MergeImportLayoutCommand(fileDialog.FileName, m_LayoutImExPorter,
                                                                  LayoutEditor.CurrentLayout,
                                                                  m_SystemModel,
                                                                  FocusSetupTypes.FocusSetup, CommandManager.GetCommandCachePath());

                CommandManager.RecordCommand(mergeImportLayoutCommand);
            }
        }


        private void CanExecuteResizeLayoutGroupEffectFrame(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// The parameter's string form must parse as a Guid. A null or unparsable parameter is
        /// ignored silently.
        /// </summary>
        private void ExecutedResizeLayoutGroupEffectFrame(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter == null) return;
            Guid layoutGroupGuid;
            if (!Guid.TryParse(e.Parameter.ToString(), out layoutGroupGuid)) return;
            var cmd = new ResizeLayoutGroupEffectFrameCommand(LayoutEditor.CurrentLayout.ID,
                                                              layoutGroupGuid,
                                                              LayoutEditor.LayoutModel,
                                                              FocusSetupTypes.FocusSetup);
            CommandManager.RecordCommand(cmd);
        }


        // recursively walks all GroupShowElements and sets IsEffectFrameEditable to enableValue
        // except for the changedGroupId in case the function is called when the user is choosing a new group
        // returns the number of groups that are currently editable
        private static int SetIsEffectFrameEditable(ItemCollection itemCollection, Guid changedGroupId, bool enableValue)
        {
            // This overload starts the walk from top-level layout elements only. Other top-level
            // item types are skipped, so groups are reached through their layouts.
            var items = new List<ShowElement>();

            foreach (var item in itemCollection)
            {
                if (item is LayoutShowElement element)
                {
                    items.Add(element);
                }
            }

            return SetIsEffectFrameEditable(new ReadOnlyCollection<ShowElement>(items), changedGroupId, enableValue);
        }


        /// <summary>
        /// Recurses into layouts and group containers (GroupsShowElement). The group matching
        /// changedGroupId keeps its state but is still counted. For example, with three groups, the
        /// selected one editable and enableValue false, the other two are switched off and the
        /// method returns 1.
        /// </summary>
        private static int SetIsEffectFrameEditable(ReadOnlyCollection<ShowElement> collection, Guid changedGroupId, bool enableValue)
        {
            var count = 0;
            foreach (var item in collection)
            {
                if ((item is LayoutShowElement) || (item is GroupsShowElement))
                {
                    count += SetIsEffectFrameEditable(item.Children, changedGroupId, enableValue);
                }

                var groupShowElement = item as GroupShowElement;
                if (groupShowElement != null)
                {
                    if (changedGroupId != groupShowElement.GroupId)     // only set this if we aren't changing group selected
                    {
                        groupShowElement.IsEffectFrameEditable = enableValue;
                    }
                    if (groupShowElement.IsEffectFrameEditable)
                    {
                        count++;
                    }
                }
            }

            return count;
        }


        /// <summary>
        /// Marks the click handled before anything else, so it is not processed further as a
        /// regular mouse event even for auto-sized frames, which keep their state. The toggle
        /// raises the property change that Handle_lastSelectedGroupPropertyChanged follows when
        /// this is the stored group.
        /// </summary>
        private void EffectFrameBtn_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // toggle the editable state on the effect frame
            var button = sender as ContentControl;
            if (button != null)
            {
                e.Handled = true;

                var groupShowElement = button.DataContext as GroupShowElement;
                if (groupShowElement != null)
                {
                    if (groupShowElement.IsEffectFrameAutoSize)
                    {
                        return;
                    }
                    else
                    {
                        groupShowElement.IsEffectFrameEditable = groupShowElement.IsEffectFrameEditable == false;
                    }
                }
            }
        }


        private void CanExecuteOptimizeLayoutGroupView(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Same parameter rule as the resize command: a null or unparsable parameter is ignored,
        /// and the parsed id is passed to the game core.
        /// </summary>
        private void ExecutedOptimizeLayoutGroupView(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter == null) return;
            if (!Guid.TryParse(e.Parameter.ToString(), out Guid layoutGroupGuid)) return;

            WaveCanvasConfiguration.Core.Game.OptimizeGroupView(layoutGroupGuid);
        }


        /// <summary>
        /// Same as the optimize command, but the group comes from the clicked button's data
        /// context. The click is handled even when that context is not a group.
        /// </summary>
        private void GroupTypeBtn_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var button = sender as ContentControl;
            if (button != null)
            {
                e.Handled = true;

                if (button.DataContext is GroupShowElement groupShowElement)
                {
                    WaveCanvasConfiguration.Core.Game.OptimizeGroupView(groupShowElement.GroupId);
                }
            }
        }


        /// <summary>
        /// Focuses the view on a single fixture by its device id. Fixtures without a device are
        /// ignored, but the click is still handled.
        /// </summary>
        private void FixtureTypeBtn_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var button = sender as ContentControl;
            if (button != null)
            {
                e.Handled = true;

                if (button.DataContext is FixtureShowElement fixtureShowElement)
                {
                    if (fixtureShowElement.Device != null)
                    {
                        WaveCanvasConfiguration.Core.Game.OptimizeSingleLayoutElementView(fixtureShowElement.Device.ID);
                    }
                }
            }
        }

    }

}
