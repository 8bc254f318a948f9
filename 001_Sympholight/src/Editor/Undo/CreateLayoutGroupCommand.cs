/*
 * Puts the selected layout elements into groups, one group per device function class, as an
 * undoable command. Execute turns element positions into device indices and buckets them by the
 * first connected function class of each device. It then creates each group with a name not yet
 * used in the layout. The group ids are made on the first run and reused on redo, and undo removes
 * the groups that the last execute created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sympholight.Undo;
using SympholightCore.Arrangement;
using SympholightCore.Topology;

namespace Sympholight.Editor.Undo
{
    public class CreateLayoutGroupCommand : AbstractCommand
    {
        private readonly Guid _layoutId;
        private readonly LayoutModel _layoutModel;
        private readonly LayoutManager _layoutManager;
        private readonly string _name;
        /// <summary>
        /// Positions in layout.Elements. These are not the device indices that the groups receive.
        /// </summary>
        private readonly int[] _elements;
        private List<LayoutGroup> _layoutGroups;
        /// <summary>
        /// Created once and matched to the function classes by position, so a redo reuses the same
        /// ids in the same order.
        /// </summary>
        private List<Guid> _layoutGroupIds;

        public CreateLayoutGroupCommand(Layout layout, LayoutManager layoutManager, int[] elements, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _layoutId = layout.ID;
            _layoutModel = layout.Model;
            _layoutManager = layoutManager;
            _name = "Group";
            _elements = elements;
        }

        public CreateLayoutGroupCommand(Layout layout, LayoutManager layoutManager, string name, int[] elements, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _layoutId = layout.ID;
            _layoutModel = layout.Model;
            _layoutManager = layoutManager;
            _name = name;
            _elements = elements;
        }

        protected override void ExecuteCore()
        {
            Layout layout = _layoutModel.GetLayout(_layoutId);
            var functionClasses = new Dictionary<DeviceFunctionClass, List<int>>();

            //Find all relevant function classes
            for (var index = 0; index < _elements.Length; index++)
            {
                int layoutItemIndex;
                // An element is skipped if it is not a LayoutItem, has no entry in DeviceToIndex,
                // or its device type has no connected function class.
                if ((layout.Elements[_elements[index]] is LayoutItem layoutItem) && layout.DeviceToIndex.TryGetValue(layoutItem.Id, out layoutItemIndex) && layoutItem.Device.Type.ConnectedFunctionClasses.Count >= 1)
                {
                    // Only the first function class counts, so each device lands in exactly one
                    // group.
                    DeviceFunctionClass functionClass = layoutItem.Device.Type.ConnectedFunctionClasses[0];

                    List<int> itemList;
                    if (!functionClasses.TryGetValue(functionClass, out itemList))
                    {
                        itemList = new List<int>();
                        functionClasses.Add(functionClass, itemList);
                    }

                    // The device index from DeviceToIndex is stored, not the element position.
                    itemList.Add(layoutItemIndex);
                }
            }
            if (_layoutGroupIds == null)
            {
                _layoutGroupIds = new List<Guid>(functionClasses.Count);
                for (int i = 0; i < functionClasses.Count; i++)
                {
                    _layoutGroupIds.Add(Guid.NewGuid());
                }
            }

            //Create a group for each of the function classes
            _layoutGroups = new List<LayoutGroup>();
            int j = 0;
            foreach (
                KeyValuePair<DeviceFunctionClass, List<int>> pair in functionClasses)
            {
                // true is passed on each group creation, and each group gets its function class
                // and the collected device indices.
                _layoutGroups.Add(_layoutManager.CreateGroup(layout, CreateNewLayoutGroupName(layout, _name, pair.Key), _layoutGroupIds[j], pair.Key, true, pair.Value.ToArray()));
                j++;
            }
        }

        /// <summary>
        /// Example: name "Group" with a class named "Dimmer Function" gives "Group (as Dimmer)". If
        /// that name exists, it tries "Group (as Dimmer) 2", then 3, and so on.
        /// </summary>
        private string CreateNewLayoutGroupName(Layout layout, string name, DeviceFunctionClass key)
        {
            name = string.Format("{0} (as {1})", name, key.Name.Replace(" Function", ""));
            var result = name;
            int i = 2;
            while (CheckForDoubleName(layout, result))
            {
                // The number is appended to the base name, not to the previous attempt, so
                // suffixes never pile up.
                result = "{0} {1}"; result = string.Format(result, name, i++);
            }
            return result;
        }

        private bool CheckForDoubleName(Layout layout, string name)
        {
            for (int i = 0; i < layout.Groups.Count; i++)
            {
                // The match is exact and case-sensitive.
                if (layout.Groups[i].Name.Equals(name))
                {
                    return true;
                }
            }
            return false;
        }

        protected override void UnExecuteCore()
        {
            _layoutModel.GetLayout(_layoutId).RemoveGroups(_layoutGroups.ToArray());
            _layoutGroups.Clear();
            // Setting this to null makes GetUndoDescription fall back to its plain text until the
            // next execute.
            _layoutGroups = null;
        }

        public override string GetUndoDescription()
        {
            if (_layoutGroups != null)
            {
                return string.Format("Delete group \"{0}\"", _layoutGroups.Count);
            }
            return "Delete group";
        }

        public override string GetRedoDescription()
        {
            return "Create group";
        }
    }
}
