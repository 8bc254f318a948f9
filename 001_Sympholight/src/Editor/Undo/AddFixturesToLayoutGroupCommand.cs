/*
 * Undoable command that adds item indices to an existing layout group and renames it, and on undo
 * puts back the group's earlier item list and name. The group is found again on each call by the
 * layout's position in the model's Layouts list, captured at construction, and a linear search of
 * that layout's Groups for the stored group ID. Execute snapshots the current items before adding;
 * undo restores that snapshot with Replace. Undo is allowed only when a snapshot exists and the
 * group can still be found.
 */
namespace Sympholight.Commands.Layouts
{
    using System;
    using System.Collections.Generic;

    using Torverex.Devices.Arrangement;

    using Sympholight.Commands;

    public sealed class AddFixturesToLayoutGroupCommand : AbstractCommand
    {
        private readonly Guid _layoutGroupId;
        private readonly LayoutModel _layoutModel;
        private readonly int[] _items;
        /// <summary>
        /// Set once at construction; -1 when the group's layout is not in the model's list, and
        /// execute then does nothing.
        /// </summary>
        private readonly int _layoutIndex;
        private int[] _previousItems;

        /// <summary>
        /// Taken at construction rather than at execute, so undo restores the name the group had
        /// when the command was created.
        /// </summary>
        private readonly string _previousName;
        private readonly string _newName;

        public AddFixturesToLayoutGroupCommand(LayoutGroup layoutGroup, int[] items, string displayName, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this._layoutGroupId = layoutGroup.ID;
            this._layoutModel = layoutGroup.Layout.Model;
            this._items = items;
            this._previousName = layoutGroup.Name;
            this._newName = displayName;

            this._layoutIndex = this._layoutModel.Layouts.IndexOf(layoutGroup.Layout);
        }

        protected override void ExecuteCore()
        {
            LayoutGroup layoutGroup = null;
            if (this._layoutIndex != -1)
            {
                Layout l = this._layoutModel.Layouts[this._layoutIndex];

                for (int i = 0; i < l.Groups.Count; i++)
                {
                    if (this._layoutGroupId.Equals(l.Groups[i].ID))
                    {
                        layoutGroup = l.Groups[i];
                        break;
                    }
                }
            }

            if (layoutGroup == null)
                return;

            // Taken on every execute; for example, with items [1,2] the snapshot is [1,2], and
            // undo calls Replace([1,2]).
            this._previousItems = new int[layoutGroup.Items.Count];
            layoutGroup.Items.CopyTo(this._previousItems, 0);
            layoutGroup.Add(this._items);

            layoutGroup.Name = this._newName;
        }

        protected override void UnExecuteCore()
        {
            // No bounds check here; this relies on CoreCanUnExecute having already confirmed the
            // index and the group.
            Layout l = this._layoutModel.Layouts[this._layoutIndex];
            for (int i = 0; i < l.Groups.Count; i++)
            {
                if (this._layoutGroupId.Equals(l.Groups[i].ID))
                {
                    LayoutGroup lgToRevert = l.Groups[i];

                    lgToRevert.Replace(this._previousItems);
                    lgToRevert.Name = this._previousName;

                    return;
                }
            }
        }

        protected override bool CoreCanUnExecute()
        {
            // Undo is refused when execute never ran or the stored index now falls outside the
            // Layouts list.
            if (this._previousItems == null || this._layoutIndex <= -1 || this._layoutModel.Layouts.Count <= this._layoutIndex)
                return false;

            Layout l = this._layoutModel.Layouts[this._layoutIndex];

            for (int i = 0; i < l.Groups.Count; i++)
            {
                if (this._layoutGroupId.Equals(l.Groups[i].ID))
                    return true;
            }

            return false;
        }
    }
}
