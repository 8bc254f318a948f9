using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torverex.Content.Model;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Scripting.Compatibility;
using Sympholight.Commands;
using Sympholight.Commands.Devices;
using Sympholight.Commands.Layouts;
using Sympholight.Editor.Undo;
using Sympholight.Editor;
using Sympholight.Interfaces.Wave3D.Config;
using SympholightCore.Arrangement;
using SympholightCore.DaliSL;

namespace Sympholight.ShowDeviceTree
{
    /// <summary>
    /// The show tree's editor of the show model: the layouts, layout groups and layout elements
    /// the tree's commands create, change and delete. Every change is recorded as an undoable
    /// command and brings the setup tab to the front when it is undone or redone.
    /// </summary>
    internal sealed class ShowTreeDataModel
    {
        /// <summary>
        /// What kind of show tree elements are selected.
        /// </summary>
        public enum SelectionType
        {
            NoSelection,
            MixedSelection,
            FixtureSelected,
            DmxBusSelected,
            DaliLineBusSelected,
            LayoutSelected,
            ImageSelected,
            LabelSelected,
            SingleGroupSelected
        }

        private readonly DesignTimeContent designTimeContent;
        private readonly PersistentLayoutModelReader persistentLayoutModelReader;
        private readonly LayoutEditor layoutEditor;
        private readonly ISystemModel systemModel;
        private readonly ICommandManager commandManager;
        private readonly SelectionManager selectionManager;
        private readonly ExternalDaliManager daliManager;

        public ShowTreeDataModel(DesignTimeContent designTimeContent, PersistentLayoutModelReader persistentLayoutModelReader,
                                 LayoutEditor layoutEditor, ISystemModel systemModel, ICommandManager commandManager,
                                 IWaveCanvasConfiguration waveCanvasConfiguration, SelectionManager selectionManager,
                                 ExternalDaliManager daliManager)
        {
            this.designTimeContent = designTimeContent;
            this.persistentLayoutModelReader = persistentLayoutModelReader;
            this.layoutEditor = layoutEditor;
            this.systemModel = systemModel;
            this.commandManager = commandManager;
            WaveCanvasConfiguration = waveCanvasConfiguration;
            this.selectionManager = selectionManager;
            this.daliManager = daliManager;
        }

        public IWaveCanvasConfiguration WaveCanvasConfiguration { get; }

        public Layout CurrentLayout => layoutEditor.CurrentLayout;

        public ReadOnlyObservableCollection<Layout> Layouts => layoutEditor.Layouts;

        private static CommandManager.FocusDelegate Focus => A.RibbonTabSwitcher.FocusSetup;

        /// <summary>
        /// The groups the selected groups can be merged into: the other groups beside the first
        /// selected group in its layout that are no wildcard groups and have the same function
        /// class.
        /// </summary>
        public List<GroupShowElement> GetMergeableGroups(IList selectedItems)
        {
            var selected = selectedItems.OfType<GroupShowElement>().Where(element => element.Group != null).ToList();
            var result = new List<GroupShowElement>();
            if (selected.Count == 0 || selected[0].Parent == null)
                return result;

            var groups = selected.Select(element => element.Group).ToList();
            foreach (var candidate in selected[0].Parent.Children.OfType<GroupShowElement>())
            {
                if (candidate.Group != null && !candidate.Group.IsWildcardGroup && !selected.Contains(candidate) &&
                    ShowDeviceTreeData.AreMergeable(groups, candidate.Group))
                    result.Add(candidate);
            }
            return result;
        }

        /// <summary>
        /// Creates a 2D layout (an effect pane).
        /// </summary>
        public void AddEffectPane()
        {
            commandManager.RecordCommand(new CreateLayoutCommand(layoutEditor, persistentLayoutModelReader, layoutEditor.LayoutModel, 2, Focus));
        }

        public void NewLayout3D()
        {
            commandManager.RecordCommand(new CreateLayoutCommand(layoutEditor, persistentLayoutModelReader, layoutEditor.LayoutModel, 3, Focus));
        }

        /// <summary>
        /// A group is in use while a sequence item of the show plays an effect on it.
        /// </summary>
        public bool IsGroupInUse(Guid groupId)
        {
            var target = groupId.ToString();
            return designTimeContent.Elements.Any(contentObject => contentObject.Type.ContentClass.IsKindOf(ChannelGroupEffectSequenceItem.Class) &&
                                                                   contentObject.GetPropertyValue(ChannelGroupEffectSequenceItem.PropertyTarget) == target);
        }

        /// <summary>
        /// Deletes the given show tree elements in one undo step: groups (wildcard groups belong to
        /// their layout and stay), fixtures (with their devices), images and labels from their
        /// layouts, layouts and DMX busses.
        /// </summary>
        public void DeleteElements(List<object> elements)
        {
            var groups = elements.OfType<GroupShowElement>().Select(element => element.Group)
                                 .Where(group => group != null && !group.IsWildcardGroup).ToArray();
            var layoutItems = new Dictionary<Layout, List<int>>();
            foreach (var element in elements)
            {
                Layout layout = null;
                Guid id = Guid.Empty;
                if (element is FixtureShowElement fixture && fixture.Device != null)
                {
                    layout = CurrentLayout;
                    id = fixture.Device.ID;
                }
                else if (element is ImageShowElement image)
                {
                    layout = image.Image.Layout;
                    id = image.Image.Id;
                }
                else if (element is LabelShowElement label)
                {
                    layout = label.Label.Layout;
                    id = label.Label.Id;
                }

                if (layout == null || !layout.DeviceToIndex.TryGetValue(id, out var index))
                    continue;
                if (!layoutItems.TryGetValue(layout, out var indices))
                    layoutItems.Add(layout, indices = new List<int>());
                indices.Add(index);
            }
            var layouts = elements.OfType<LayoutShowElement>().Select(element => element.Layout).ToList();
            var busses = elements.OfType<DmxBusShowElement>().Select(element => element.DmxBus).Where(bus => bus != null).ToList();

            if (groups.Length == 0 && layoutItems.Count == 0 && layouts.Count == 0 && busses.Count == 0)
                return;

            using (commandManager.CreateTransaction(Strings.DeleteSelectionCommandName, Strings.DeleteSelectionCommandName))
            {
                if (groups.Length > 0)
                    commandManager.RecordCommand(new RemoveLayoutGroupsCommand(layoutEditor.LayoutModel, groups, Focus));
                foreach (var pair in layoutItems)
                {
                    if (!layouts.Contains(pair.Key))
                        commandManager.RecordCommand(new RemoveLayoutElementsFromLayoutCommand(systemModel, daliManager, pair.Key, pair.Value, Focus));
                }
                foreach (var layout in layouts)
                    commandManager.RecordCommand(new RemoveLayoutCommand(layoutEditor, persistentLayoutModelReader, layout, Focus));
                foreach (var bus in busses)
                    commandManager.RecordCommand(new RemoveBusComannd(bus, systemModel, Focus));
            }
        }

        /// <summary>
        /// Adds the fixtures selected in 3D to the single group selected in the tree; fixtures
        /// whose device lacks the group's function class, or that are members already, are left
        /// out.
        /// </summary>
        public void AddFixturesToGroup(IList selectedItems)
        {
            var group = selectedItems.OfType<GroupShowElement>().FirstOrDefault()?.Group;
            if (group == null)
                return;

            var items = new List<int>();
            foreach (var selected in selectionManager.Control3DSelection)
            {
                if (ReferenceEquals(selected.Item2.Layout, group.Layout) && selected.Item2 is LayoutItem item &&
                    item.Device.Type.ConnectedFunctionClasses.Contains(group.FunctionClass) &&
                    !group.Items.Contains(selected.Item1) && !items.Contains(selected.Item1))
                    items.Add(selected.Item1);
            }

            if (items.Count > 0)
                commandManager.RecordCommand(new AddFixturesToLayoutGroupCommand(group, items.ToArray(), group.Name, Focus));
        }

        /// <summary>
        /// Makes the members collected in group edit mode the group's items, in one undo step.
        /// </summary>
        public void ApplyGroupModification(Selection3DModifyGroupContext context)
        {
            var group = context?.Group;
            if (group == null)
                return;

            var added = context.Members.Where(index => !group.Items.Contains(index)).ToArray();
            var removed = group.Items.Where(index => !context.Members.Contains(index)).ToArray();
            if (added.Length == 0 && removed.Length == 0)
                return;

            using (commandManager.CreateTransaction(Properties.Resources.TreeListBox_EditGroup, Properties.Resources.TreeListBox_EditGroup))
            {
                if (removed.Length > 0)
                    commandManager.RecordCommand(new RemoveFixturesFromLayoutGroupCommand(group, removed, Focus));
                if (added.Length > 0)
                    commandManager.RecordCommand(new AddFixturesToLayoutGroupCommand(group, added, group.Name, Focus));
            }
        }

        /// <summary>
        /// Lines up the effect frames of the groups (a frame's position is its centre): left,
        /// right, top and bottom move each frame's edge to the outermost edge of all frames, the
        /// centre alignments move each centre to the centre of the frames' bounding box. Larger Y
        /// is further up.
        /// </summary>
        public void AlignGroups(LayoutAlignTypes alignType, List<GroupShowElement> groups)
        {
            var layoutGroups = groups.Select(element => element.Group).Where(group => group != null).ToList();
            if (layoutGroups.Count < 2)
                return;

            var left = layoutGroups.Min(g => g.EffectFramePosX - g.EffectFrameSizeX / 2);
            var right = layoutGroups.Max(g => g.EffectFramePosX + g.EffectFrameSizeX / 2);
            var bottom = layoutGroups.Min(g => g.EffectFramePosY - g.EffectFrameSizeY / 2);
            var top = layoutGroups.Max(g => g.EffectFramePosY + g.EffectFrameSizeY / 2);

            using (commandManager.CreateTransaction(Strings.AlignGroups, Strings.AlignGroups))
            {
                foreach (var group in layoutGroups)
                {
                    var x = group.EffectFramePosX;
                    var y = group.EffectFramePosY;
                    switch (alignType)
                    {
                        case LayoutAlignTypes.LeftAlign:
                            x = left + group.EffectFrameSizeX / 2;
                            break;
                        case LayoutAlignTypes.RightAlign:
                            x = right - group.EffectFrameSizeX / 2;
                            break;
                        case LayoutAlignTypes.TopAlign:
                            y = top - group.EffectFrameSizeY / 2;
                            break;
                        case LayoutAlignTypes.BottomAlign:
                            y = bottom + group.EffectFrameSizeY / 2;
                            break;
                        case LayoutAlignTypes.HorizontalCenterAlign:
                            x = (left + right) / 2;
                            break;
                        case LayoutAlignTypes.VerticalCenterAlign:
                            y = (bottom + top) / 2;
                            break;
                    }

                    commandManager.RecordCommand(new ModifyLayoutGroupPropertyCommand(group.Layout.ID, group.ID, layoutEditor.LayoutModel,
                        new Vector3D(x, y, group.EffectFramePosZ), null, null, null, null, null, null, Focus));
                }
            }
        }

        /// <summary>
        /// Copies the groups into new groups of the same function class and members (in their
        /// layouts), e.g. to merge wildcard groups, which themselves stay.
        /// </summary>
        public void DuplicateLayoutGroups(LayoutGroup[] groups)
        {
            foreach (var group in groups)
            {
                commandManager.RecordCommand(new CreateLayoutGroupCommand(group.Layout, group.FunctionClass, group.Items.ToArray(), selectionManager,
                    new Vector3D(group.EffectFramePosX, group.EffectFramePosY, group.EffectFramePosZ),
                    new Vector3D(group.EffectFrameSizeX, group.EffectFrameSizeY, group.EffectFrameSizeZ), Focus));
            }
        }

        /// <summary>
        /// Raised when the single selected layout node's component tree is to be shown; the
        /// window that shows component trees handles it.
        /// </summary>
        public event Action<LayoutShowElement> FixtureComponentTreeRequested;

        public void ShowFixtureComponentTree(LayoutShowElement layoutElement)
        {
            FixtureComponentTreeRequested?.Invoke(layoutElement);
        }
    }
}
