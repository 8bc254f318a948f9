/*
 * Converts a version-6 persistent layout model into the editable LayoutModel, either by loading it
 * (LoadFromPersistentModel, then AddPersistentLayout) or by merging it into what is already there
 * (UpdateFromPersistentModel, then UpdatePersistentLayout). Both paths handle each layout in the
 * same order: items, images, labels, then groups. Items come first because the item pass fills the
 * per-group index lists that the group pass turns into members. Groups look up their function
 * class by name in a static table filled once by the static constructor, and unknown names are
 * logged and skipped. On update, an existing non-wildcard group is resolved through
 * UserFeedbackProvider when one is set.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Data.Arrangement;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Interfaces.Dali.Faders;
using static Torverex.Devices.Interfaces.SymplTrace.Topology.SymplTraceDeviceTypes;
using Torverex.OldRenderEngine.Rendering.Faders;
using Torverex.Scripting.Compatibility;
using SympholightCore.ShowManagement.Persistence.LayoutModel;
using SympholightCore.ShowManagement.Persistence;

namespace SympholightCore.Arrangement
{
    public sealed partial class PersistentLayoutModelReader : IPersistentModelReader
    {
        public static int PersistentModelVersion;

        /// <summary>
        /// Maps a function class name to its class for group lookup. The key comparison is the
        /// dictionary default, so it is exact and case-sensitive. The table is filled only in the
        /// static constructor, where a duplicate name would make Add throw during type
        /// initialization.
        /// </summary>
        private static readonly Dictionary<string, IDeviceFunctionClass> functionClasses =
            new Dictionary<string, IDeviceFunctionClass>();

        private readonly LayoutModel layoutModel;

        private readonly ISystemModel systemModel;

        /// <summary>
        /// Default grid cell width used by AddPersistentLayout when the stored layout does not ask
        /// for a custom size. GetOrCreateLayout does not use it.
        /// </summary>
        private double initialGridCellSizeX = 250;

        private double initialGridCellSizeY = 250;

        /// <summary>
        /// Consulted only by GetOrCreateGroup on the update path. When it is null, existing groups
        /// are merged without asking.
        /// </summary>
        private IUserFeedbackProvider<PatchImportAction> userFeedbackProvider;

        static PersistentLayoutModelReader()
        {
            functionClasses.Add(RgbFaderFuncSpec.Class.Name, RgbFaderFuncSpec.Class);
            functionClasses.Add(RgbwFaderFuncSpec.Class.Name, RgbwFaderFuncSpec.Class);
            functionClasses.Add(IntensityFaderFuncSpec.Class.Name, IntensityFaderFuncSpec.Class);
            functionClasses.Add(ByteFaderFuncSpec.Class.Name, ByteFaderFuncSpec.Class);
            functionClasses.Add(DaliBallastFuncSpec.Class.Name, DaliBallastFuncSpec.Class);
            functionClasses.Add(DaliOsmInputFuncSpec.Class.Name, DaliOsmInputFuncSpec.Class);
            functionClasses.Add(SymplTraceDeviceClass.Name, SymplTraceDeviceClass);
        }

        internal PersistentLayoutModelReader(LayoutModel layoutModel, ISystemModel systemModel)
        {
            this.layoutModel = layoutModel;
            this.systemModel = systemModel;
        }

        public double InitialGridCellSizeX
        {
            get => initialGridCellSizeX;
            set => initialGridCellSizeX = value;
        }

        public double InitialGridCellSizeY
        {
            get => initialGridCellSizeY;
            set => initialGridCellSizeY = value;
        }

        public IUserFeedbackProvider<PatchImportAction> UserFeedbackProvider
        {
            get => userFeedbackProvider;
            set => userFeedbackProvider = value;
        }

        public Type GetEditableModelType()
        {
            return typeof(LayoutModel);
        }

        public Type GetPersistentModelType()
        {
            return typeof(PersistentLayoutModel);
        }

        /// <summary>
        /// Both LoadFromPersistentModel and UpdateFromPersistentModel return false for a model
        /// whose Version differs from this value.
        /// </summary>
        public int GetPersistentModelVersion()
        {
            return 6;
        }

        /// <summary>
        /// Returns false for a wrong type or version, or at the first layout that fails to add.
        /// Layouts handled before that failure stay in the model. A null Layouts list loads nothing
        /// and still returns true.
        /// </summary>
        public bool LoadFromPersistentModel(IPersistentModel persistentModel)
        {
            var persistentLayoutModel = persistentModel as PersistentLayoutModel;
            if (persistentLayoutModel == null || persistentLayoutModel.Version != GetPersistentModelVersion()) return false;
            if (persistentLayoutModel.Layouts != null)
                foreach (var layout in persistentLayoutModel.Layouts)
                    if (!AddPersistentLayout(layout, out var _)) return false;
            return true;
        }

        /// <summary>
        /// Same checks as the load path, but each layout is merged through UpdatePersistentLayout
        /// instead of being added.
        /// </summary>
        public bool UpdateFromPersistentModel(IPersistentModel persistentModel)
        {
            var persistentLayoutModel = persistentModel as PersistentLayoutModel;
            if (persistentLayoutModel == null || persistentLayoutModel.Version != GetPersistentModelVersion()) return false;
            if (persistentLayoutModel.Layouts != null)
                foreach (var layout in persistentLayoutModel.Layouts)
                    if (!UpdatePersistentLayout(layout)) return false;
            return true;
        }

        /// <summary>
        /// A layout whose ID already exists in the model gets the new content appended, but its
        /// name, grid and flags are left as they are, and it is not added again. A negative index
        /// appends a new layout, while zero or more inserts it at that position.
        /// </summary>
        public bool AddPersistentLayout(PersistentLayout persistentLayout, out Layout layout, int index = -1)
        {
            var gridCellSizeX = persistentLayout.GridCellSizeX;
            var gridCellSizeY = persistentLayout.GridCellSizeY;
            // Without a custom grid size, the stored sizes are ignored in favour of the reader's
            // initial sizes (250 by 250 unless changed).
            if (!persistentLayout.UseCustomGridCellSize)
            {
                gridCellSizeX = InitialGridCellSizeX;
                gridCellSizeY = InitialGridCellSizeY;
            }

            layout = layoutModel.GetLayout(persistentLayout.ID);
            var isNewLayout = layout == null;
            // Dimensions is clamped to the range 2 to 3, so a stored 1 becomes 2 and a stored 4
            // becomes 3.
            if (layout == null)
                layout = new Layout(layoutModel, persistentLayout.Name, persistentLayout.ID,
                    Math.Max(2, Math.Min(3, persistentLayout.Dimensions)), gridCellSizeX, gridCellSizeY,
                    persistentLayout.IsVisible, persistentLayout.IsLocked, false);
            // Content is added before the layout is attached to the model, so a new layout whose
            // content fails is never inserted.
            if (!AddLayoutContent(persistentLayout, layout)) return false;
            if (!isNewLayout) return true;
            if (index >= 0)
                layoutModel.InsertLayout(index, layout);
            else
                layoutModel.AddLayout(layout);
            return true;
        }

        /// <summary>
        /// Builds an image element from its stored form. The stored Preview flag becomes IsVisible
        /// and Locked becomes IsLocked.
        /// </summary>
        public static LayoutImage GetLayoutImage(Layout layout, PersistentImage persistentImage)
        {
            var result = new LayoutImage(layout, persistentImage.Name, persistentImage.Comment, persistentImage.ImageData,
                persistentImage.Width, persistentImage.Height, persistentImage.Id, persistentImage.PosX,
                persistentImage.PosY, persistentImage.PosZ, persistentImage.Pan, persistentImage.Tilt,
                persistentImage.Roll)
            {IsVisible = persistentImage.Preview};
            result.IsLocked = persistentImage.Locked;
            return result;
        }

        /// <summary>
        /// Builds a label from its stored form, parsing alignment and font enum names without
        /// regard to case. Enum.Parse throws for a null or unrecognised name, so one bad label
        /// aborts the whole call.
        /// </summary>
        public static LayoutLabel GetLayoutLabel(Layout layout, PersistentLabel label)
        {
            var result = new LayoutLabel(layout, label.Text, label.Comment, label.Width, label.Height, label.Id,
                label.PosX, label.PosY, label.PosZ, label.Pan, label.Tilt, label.Roll)
            {
                FontSize = label.FontSize,
                HorizontalAlignment =
                    (HorizontalAlignment) Enum.Parse(typeof(HorizontalAlignment), label.HorizontalAlignment, true),
                VerticalAlignment = (VerticalAlignment) Enum.Parse(typeof(VerticalAlignment), label.VerticalAlignment,
                    true),
                ForegroundColor = new ProPhotoColor(label.ForegroundColor),
                BackgroundColor = new ProPhotoColor(label.BackgroundColor),
                Font = label.Font,
                FontStyle = (FontStyle) Enum.Parse(typeof(FontStyle), label.FontStyle, true),
                FontStretch = (FontStretch) Enum.Parse(typeof(FontStretch), label.FontStretch, true),
                FontWeight = (FontWeight) Enum.Parse(typeof(FontWeight), label.FontWeight, true),
                IsVisible = label.Preview,
                IsLocked = label.Locked
            };
            return result;
        }

        /// <summary>
        /// Returns null when the name is not registered, which callers treat as an unknown class.
        /// </summary>
        private static IDeviceFunctionClass GetFunctionClass(string className)
        {
            functionClasses.TryGetValue(className, out var value);
            return value;
        }

        /// <summary>
        /// Creates one empty index list per stored group before items are read. AddItems records
        /// each item's index in the lists of the groups it belongs to, and AddGroups then reads
        /// them. Images and labels never join groups.
        /// </summary>
        private bool AddLayoutContent(PersistentLayout persistentLayout, Layout targetLayout)
        {
            var groupItemIndices = new List<int>[persistentLayout.Groups.Count];
            for (var i = 0; i < groupItemIndices.Length; i++) groupItemIndices[i] = new List<int>();

            var regular = AddItems(persistentLayout, targetLayout, groupItemIndices);
            AddImages(persistentLayout, targetLayout);
            AddLabels(persistentLayout, targetLayout);

            if (!AddGroups(persistentLayout, targetLayout, regular, groupItemIndices)) return false;

            return true;
        }

        /// <summary>
        /// regular holds the batch positions of every item AddItems added. A group whose GUID
        /// already exists on the layout is left untouched, so it gains none of the new members. New
        /// groups are collected and added in a single AddGroups call at the end.
        /// </summary>
        private static bool AddGroups(PersistentLayout persistentModel, Layout layoutModel, int[] regular,
            List<int>[] groupItemIndices)
        {
            var groupList = new List<LayoutGroup>(persistentModel.Groups.Count);
            var groupIndex = 0;
            var nextRegularIndex = 0;
            // Each non-wildcard group takes a slot from groupItemIndices, in file order, as the
            // writer gives it a membership column; groups skipped for an unknown function class or
            // because they already exist keep their slot but get no members.
            for (; groupIndex < persistentModel.Groups.Count; groupIndex++)
            {
                var persistentGroup = persistentModel.Groups[groupIndex];
                var functionClass = GetFunctionClass(persistentGroup.FunctionClass);
                if (functionClass == null)
                {
                    // The group is skipped but keeps its slot in the count, so later groups still
                    // read the right membership list.
                    ShowFileManager.Log.Warn("Unknown function class '" + (persistentGroup.FunctionClass ?? "<null>"));
                    if (!persistentGroup.IsWildcardGroup) nextRegularIndex++;
                    continue;
                }

                // Groups are matched by GUID on the target layout, not by name.
                var layoutGroup = layoutModel.GetGroupByGuid(persistentGroup.ID);
                if (layoutGroup == null)
                {
                    layoutGroup = new LayoutGroup(layoutModel, persistentGroup.Name, persistentGroup.ID, functionClass,
                        persistentGroup.IsWildcardGroup, persistentGroup.IsVisible, persistentGroup.IsLocked,
                        persistentGroup.IsEffectFrameAutoSize, persistentGroup.EffectFramePosX,
                        persistentGroup.EffectFramePosY, persistentGroup.EffectFramePosZ, persistentGroup.EffectFrameSizeX,
                        persistentGroup.EffectFrameSizeY, persistentGroup.EffectFrameSizeZ, persistentGroup.EffectFrameRotX,
                        persistentGroup.EffectFrameRotY, persistentGroup.EffectFrameRotZ);
                    // A wildcard group receives all added items. A regular group receives only its
                    // own slot. For example, with stored groups [wildcard, A, B], A reads slot 0
                    // and B reads slot 1.
                    if (persistentGroup.IsWildcardGroup)
                        layoutGroup.Add(regular);
                    else
                    {
                        layoutGroup.Add(groupItemIndices[nextRegularIndex].ToArray());
                        nextRegularIndex++;
                    }

                    groupList.Add(layoutGroup);
                }
                else if (!persistentGroup.IsWildcardGroup)
                    nextRegularIndex++;
            }

            layoutModel.AddGroups(groupList.ToArray(), false);
            return true;
        }

        /// <summary>
        /// Unlike AddGroups, a group that already exists is reused through GetOrCreateGroup and
        /// receives the new members too. Here, regular and the slot lists hold layout element
        /// indices produced by UpdateItems rather than batch positions.
        /// </summary>
        private bool UpdateGroups(PersistentLayout persistentModel, Layout layoutModel, int[] regular, List<int>[] groupItemIndices)
        {
            var groupList = new List<LayoutGroup>(persistentModel.Groups.Count);
            var groupIndex = 0;
            var nextRegularIndex = 0;
            for (; groupIndex < persistentModel.Groups.Count; groupIndex++)
            {
                var persistentGroup = persistentModel.Groups[groupIndex];
                var functionClass = GetFunctionClass(persistentGroup.FunctionClass);
                if (functionClass == null)
                {
                    ShowFileManager.Log.Warn("Unknown function class '" + (persistentGroup.FunctionClass ?? "<null>"));
                    if (!persistentGroup.IsWildcardGroup) nextRegularIndex++;
                    continue;
                }

                // May ask the user, and may rename the stored group so that a fresh group is
                // created instead of reusing the match.
                var layoutGroup = GetOrCreateGroup(layoutModel, persistentGroup, functionClass);
                if (layoutGroup != null)
                {
                    if (persistentGroup.IsWildcardGroup)
                        layoutGroup.Add(regular);
                    else
                    {
                        layoutGroup.Add(groupItemIndices[nextRegularIndex].ToArray());
                        nextRegularIndex++;
                    }

                    groupList.Add(layoutGroup);
                }
            }

            layoutModel.AddGroups(groupList.ToArray(), false);
            return true;
        }

        /// <summary>
        /// Finds the layout group with the same ID. A wildcard match, or a match when no feedback
        /// provider is set, is reused as is. Otherwise the provider decides: Merge keeps the
        /// existing members, Replace empties the group before the new members are added, and Rename
        /// breaks out so a new group is created below. Any other answer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private LayoutGroup GetOrCreateGroup(Layout layout, PersistentLayoutGroup persistentGroup, IDeviceFunctionClass functionClass)
        {
            foreach (var layoutGroup in layout.Groups)
                if (layoutGroup.ID == persistentGroup.ID)
                {
                    var feedbackProvider = UserFeedbackProvider;
                    if (layoutGroup.IsWildcardGroup || feedbackProvider == null) return layoutGroup;
                    switch (feedbackProvider.RequestFeedback(layoutGroup, persistentGroup))
                    {
                        case PatchImportAction.Merge:
                            return layoutGroup;
                        case PatchImportAction.Replace:
                            layoutGroup.Replace(new int[0]);
                            return layoutGroup;
                        case PatchImportAction.Rename:
                            // Rename changes the caller's persistent group in place, giving it a
                            // new GUID and appending " NEW" to its name. The loop then carries on
                            // over the remaining groups with that new ID.
                            persistentGroup.ID = Guid.NewGuid();
                            persistentGroup.Name += " NEW";
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

            // Reached when no group matched or after a Rename. The new group is not attached here,
            // because UpdateGroups passes it to AddGroups.
            return new LayoutGroup(layout, persistentGroup.Name, persistentGroup.ID, functionClass,
                persistentGroup.IsWildcardGroup, persistentGroup.IsVisible, persistentGroup.IsLocked,
                persistentGroup.IsEffectFrameAutoSize, persistentGroup.EffectFramePosX, persistentGroup.EffectFramePosY,
                persistentGroup.EffectFramePosZ, persistentGroup.EffectFrameSizeX,
                persistentGroup.EffectFrameSizeY, persistentGroup.EffectFrameSizeZ, persistentGroup.EffectFrameRotX,
                persistentGroup.EffectFrameRotY, persistentGroup.EffectFrameRotZ);
        }

        /// <summary>
        /// Skips items whose device is not in the system model, or whose device already has an
        /// element on the layout. Indices are positions within this batch. For example, with three
        /// stored items where the middle device is missing, the first gets 0, the third gets 1, and
        /// the method returns {0, 1}.
        /// </summary>
        private int[] AddItems(PersistentLayout persistentLayout, Layout targetLayout, List<int>[] groupItemIndices)
        {
            var num = 0;
            var list = new List<LayoutElement>();
            for (var i = 0; i < persistentLayout.Items.Count; i++)
            {
                var persistentLayoutItem = persistentLayout.Items[i];
                var device = systemModel.GetDevice(persistentLayoutItem.Device);
                if (device != null && targetLayout.GetElementByGuid(device.ID) == null)
                {
                    list.Add(new LayoutItem(device, targetLayout, persistentLayoutItem.PosX,
                        persistentLayoutItem.PosY, persistentLayoutItem.PosZ, persistentLayoutItem.Pan,
                        persistentLayoutItem.Tilt, persistentLayoutItem.Roll, persistentLayoutItem.ScaleX,
                        persistentLayoutItem.ScaleY, persistentLayoutItem.ScaleZ));
                    AssignItemToGroups(persistentLayoutItem, groupItemIndices, num);
                    num++;
                }
            }

            targetLayout.AddItems(true, list.ToArray());
            // The returned array is simply 0 to num-1, which AddGroups hands to wildcard groups.
            var array = new int[num];
            for (var j = 0; j < num; j++) array[j] = j;

            return array;
        }

        /// <summary>
        /// Produces element indices for the merge path. A matched item keeps its current index. A
        /// new item is numbered after the elements that existed before the call.
        /// </summary>
        private int[] UpdateItems(PersistentLayout persistentLayout, Layout targetLayout, List<int>[] groupItemIndices)
        {
            var num = 0;
            // Captured before anything is added, so it counts only the elements already on the
            // layout.
            var count = targetLayout.Elements.Count;
            var list = new List<int>();
            var list2 = new List<LayoutElement>(persistentLayout.Items.Count);
            for (var i = 0; i < persistentLayout.Items.Count; i++)
            {
                var persistentLayoutItem = persistentLayout.Items[i];
                var device = systemModel.GetDevice(persistentLayoutItem.Device);
                if (device != null)
                {
                    var num2 = UpdateOrCreateItem(targetLayout, device, persistentLayoutItem, out var layoutItem);
                    list2.Add(layoutItem);
                    // UpdateOrCreateItem returns -1 for a new item. With 5 existing elements, two
                    // new items become 5 and 6, the positions they take if AddItems appends them
                    // after the existing ones.
                    if (num2 < 0)
                    {
                        num2 = count + num;
                        num++;
                    }

                    AssignItemToGroups(persistentLayoutItem, groupItemIndices, num2);
                    list.Add(num2);
                }
            }

            // Both matched and newly created items are passed here, in stored order.
            targetLayout.AddItems(true, list2.ToArray());
            return list.ToArray();
        }

        /// <summary>
        /// A null Labels list adds nothing. Each label is built through GetLayoutLabel and added in
        /// one call.
        /// </summary>
        private static void AddLabels(PersistentLayout persistentLayout, Layout targetLayout)
        {
            if (persistentLayout.Labels == null)
                return;
            var array = new LayoutElement[persistentLayout.Labels.Count];
            for (var i = 0; i < persistentLayout.Labels.Count; i++)
            {
                var label = persistentLayout.Labels[i];
                var layoutLabel = GetLayoutLabel(targetLayout, label);
                array[i] = layoutLabel;
            }

            targetLayout.AddItems(true, array);
        }

        /// <summary>
        /// Each stored label is matched to the first layout label with exactly the same Text, and
        /// that label's properties are overwritten in place. Labels with no match are created
        /// fresh. Both kinds are then passed to AddItems.
        /// </summary>
        private static void UpdateLabels(PersistentLayout persistentLayout, Layout targetLayout)
        {
            if (persistentLayout.Labels == null)
                return;
            var list = new List<LayoutElement>();
            for (var i = 0; i < persistentLayout.Labels.Count; i++)
            {
                var persistentLabel = persistentLayout.Labels[i];
                LayoutLabel layoutLabel = null;
                foreach (var element in targetLayout.Elements)
                {
                    var layoutLabel2 = element as LayoutLabel;
                    if (layoutLabel2 != null && layoutLabel2.Text == persistentLabel.Text)
                    {
                        layoutLabel = layoutLabel2;
                        layoutLabel2.Text = layoutLabel.Text;
                        layoutLabel2.Comment = persistentLabel.Comment;
                        layoutLabel2.FontSize = persistentLabel.FontSize;
                        layoutLabel2.HorizontalAlignment = (HorizontalAlignment) Enum.Parse(typeof(HorizontalAlignment),
                            persistentLabel.HorizontalAlignment, true);
                        layoutLabel2.VerticalAlignment =
                            (VerticalAlignment) Enum.Parse(typeof(VerticalAlignment), persistentLabel.VerticalAlignment, true);
                        layoutLabel2.ForegroundColor = new ProPhotoColor(persistentLabel.ForegroundColor);
                        layoutLabel2.BackgroundColor = new ProPhotoColor(persistentLabel.BackgroundColor);
                        layoutLabel2.Font = persistentLabel.Font;
                        layoutLabel2.FontStyle = (FontStyle) Enum.Parse(typeof(FontStyle), persistentLabel.FontStyle, true);
                        layoutLabel2.FontStretch = (FontStretch) Enum.Parse(typeof(FontStretch), persistentLabel.FontStretch, true);
                        layoutLabel2.FontWeight = (FontWeight) Enum.Parse(typeof(FontWeight), persistentLabel.FontWeight, true);
                        layoutLabel2.Width = persistentLabel.Width;
                        layoutLabel2.Height = persistentLabel.Height;
                        // Depth is reset to 0. The stored Pan, Tilt and Roll map to RotZ, RotY and
                        // RotX, the same mapping used for items and images.
                        layoutLabel2.Depth = 0;
                        layoutLabel2.PosX = persistentLabel.PosX;
                        layoutLabel2.PosY = persistentLabel.PosY;
                        layoutLabel2.PosZ = persistentLabel.PosZ;
                        layoutLabel2.RotZ = persistentLabel.Pan;
                        layoutLabel2.RotY = persistentLabel.Tilt;
                        layoutLabel2.RotX = persistentLabel.Roll;
                        layoutLabel2.IsVisible = persistentLabel.Preview;
                        layoutLabel2.IsLocked = persistentLabel.Locked;
                        break;
                    }
                }

                // No label with that Text exists, so a new one is built from the stored data.
                if (layoutLabel == null) layoutLabel = GetLayoutLabel(targetLayout, persistentLabel);
                list.Add(layoutLabel);
            }

            targetLayout.AddItems(true, list.ToArray());
        }

        /// <summary>
        /// A null Images list adds nothing. Otherwise each stored image becomes a new element, and
        /// all of them are added in one call.
        /// </summary>
        private static void AddImages(PersistentLayout persistentLayout, Layout targetLayout)
        {
            if (persistentLayout.Images == null)
                return;
            var array = new LayoutElement[persistentLayout.Images.Count];
            for (var i = 0; i < persistentLayout.Images.Count; i++)
            {
                var image = persistentLayout.Images[i];
                var layoutImage = GetLayoutImage(targetLayout, image);
                array[i] = layoutImage;
            }

            targetLayout.AddItems(true, array);
        }

        /// <summary>
        /// Images are matched by comparing ImageSource to the stored ImageData with ==. A match
        /// updates only position, rotation, comment and size, so name, visibility and lock state
        /// keep their current values.
        /// </summary>
        private static void UpdateImages(PersistentLayout persistentLayout, Layout targetLayout)
        {
            if (persistentLayout.Images == null)
                return;
            var list = new List<LayoutElement>();
            for (var i = 0; i < persistentLayout.Images.Count; i++)
            {
                var image = persistentLayout.Images[i];
                LayoutImage layoutImage = null;
                foreach (var element in targetLayout.Elements)
                {
                    var layoutImage2 = element as LayoutImage;
                    if (layoutImage2 != null && layoutImage2.ImageSource == image.ImageData)
                    {
                        layoutImage = layoutImage2;
                        layoutImage.PosX = image.PosX;
                        layoutImage.PosY = image.PosY;
                        layoutImage.PosZ = image.PosZ;
                        layoutImage.RotZ = image.Pan;
                        layoutImage.RotY = image.Tilt;
                        layoutImage.RotX = image.Roll;
                        layoutImage.Comment = image.Comment;
                        layoutImage.Width = image.Width;
                        layoutImage.Height = image.Height;
                        break;
                    }
                }

                if (layoutImage == null) layoutImage = GetLayoutImage(targetLayout, image);
                list.Add(layoutImage);
            }

            targetLayout.AddItems(true, list.ToArray());
        }

        /// <summary>
        /// Follows the same item, image, label and group order as AddLayoutContent, so the index
        /// lists are filled before groups read them. The layout is attached to the model only after
        /// groups succeed, and only if it is not already present.
        /// </summary>
        private bool UpdatePersistentLayout(PersistentLayout persistentLayout)
        {
            var layout = GetOrCreateLayout(persistentLayout);
            var groupItemIndices = new List<int>[persistentLayout.Groups.Count];
            for (var i = 0; i < groupItemIndices.Length; i++) groupItemIndices[i] = new List<int>();

            var regular = UpdateItems(persistentLayout, layout, groupItemIndices);
            UpdateImages(persistentLayout, layout);
            UpdateLabels(persistentLayout, layout);
            if (UpdateGroups(persistentLayout, layout, regular, groupItemIndices))
            {
                if (!layoutModel.Layouts.Contains(layout)) layoutModel.AddLayout(layout);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches an existing layout by Name and the unclamped stored Dimensions, unlike the ID
        /// lookup on the load path. A new layout uses the stored grid sizes whether or not
        /// UseCustomGridCellSize is set. It is not added to the model here.
        /// </summary>
        private Layout GetOrCreateLayout(PersistentLayout persistentLayout)
        {
            foreach (var layout in layoutModel.Layouts)
                if (layout.Name == persistentLayout.Name && layout.Dimensions == persistentLayout.Dimensions)
                    return layout;

            var result = new Layout(layoutModel, persistentLayout.Name, persistentLayout.ID,
                Math.Max(2, Math.Min(3, persistentLayout.Dimensions)), persistentLayout.GridCellSizeX,
                persistentLayout.GridCellSizeY, persistentLayout.IsVisible, persistentLayout.IsLocked, false);
            return result;
        }

        /// <summary>
        /// Scans the layout's elements for a LayoutItem whose Id equals the device ID. On a match
        /// it overwrites the position, rotation and scale and returns that element's index.
        /// Otherwise it builds a new item, without adding it to the layout, and returns -1.
        /// </summary>
        private static int UpdateOrCreateItem(Layout layout, ISystemDevice device, PersistentLayoutItem persistentItem,
            out LayoutItem sameDevice)
        {
            for (var i = 0; i < layout.Elements.Count; i++)
            {
                var layoutElement = layout.Elements[i];
                sameDevice = layoutElement as LayoutItem;
                if (sameDevice != null && sameDevice.Id == device.ID)
                {
                    sameDevice.PosX = persistentItem.PosX;
                    sameDevice.PosY = persistentItem.PosY;
                    sameDevice.PosZ = persistentItem.PosZ;
                    sameDevice.RotZ = persistentItem.Pan;
                    sameDevice.RotY = persistentItem.Tilt;
                    sameDevice.RotX = persistentItem.Roll;
                    sameDevice.ScaleX = persistentItem.ScaleX;
                    sameDevice.ScaleY = persistentItem.ScaleY;
                    sameDevice.ScaleZ = persistentItem.ScaleZ;
                    return i;
                }
            }

            // Replaces whatever the scan last left in the out parameter, so the caller always
            // receives an item to add.
            sameDevice = new LayoutItem(device, layout, persistentItem.PosX, persistentItem.PosY, persistentItem.PosZ,
                persistentItem.Pan, persistentItem.Tilt, persistentItem.Roll, persistentItem.ScaleX, persistentItem.ScaleY,
                persistentItem.ScaleZ);

            return -1;
        }
    }
}
