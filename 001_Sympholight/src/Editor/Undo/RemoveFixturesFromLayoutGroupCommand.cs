/*
 * Removes fixture indices from a layout group as an undoable command, restoring the group's whole
 * item list on undo. The group's layout index is stored on the first execute. Later executes and
 * undos find the group again by ID in that layout and switch to the group found.
 */
using Sympholight.Commands;
using Torverex.Devices.Arrangement;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sympholight.Editor.Undo
{
    /// <summary>
    /// Describes a command that, when executed, removes fixtures from LayoutGroup and allows undo or redo the command
    /// </summary>
    /// <seealso cref="Sympholight.Undo.AbstractCommand" />
    public sealed class RemoveFixturesFromLayoutGroupCommand : AbstractCommand
    {
        private LayoutGroup layoutGroup;
        private readonly int[] items;
        private readonly Guid layoutGroupID;
        private int[] oldItems;
        /// <summary>
        /// -1 means the command has not executed yet.
        /// </summary>
        private int layoutIndex = -1;
        public RemoveFixturesFromLayoutGroupCommand(LayoutGroup layoutGroup, int[] items, CommandManager.FocusDelegate focus) : base(focus)
        {
            this.layoutGroup = layoutGroup;
            this.layoutGroupID = this.layoutGroup.ID;
            this.items = items;
        }

        protected override void ExecuteCore()
        {
            // On redo, the group is found again by ID. If no match is found, the previously held
            // group object is kept.
            if (layoutIndex != -1)
            {
                Layout layout = layoutGroup.Layout.Model.Layouts[layoutIndex];
                for (int i = 0; i < layout.Groups.Count; i++)
                {
                    if (layoutGroupID.Equals(layout.Groups[i].ID))
                    {
                        layoutGroup = layout.Groups[i];
                        break;
                    }
                }
            }
            else
            {
                // The first execute only records the layout's position in the model.
                layoutIndex = layoutGroup.Layout.Model.Layouts.IndexOf(layoutGroup.Layout);
            }

            // Copies the full item list before removal, so undo restores both membership and order
            // through Replace.
            oldItems = new int[layoutGroup.Items.Count];
            layoutGroup.Items.CopyTo(oldItems, 0);
            layoutGroup.Remove(this.items);
        }

        protected override void UnExecuteCore()
        {
            Layout layout = layoutGroup.Layout.Model.Layouts[layoutIndex];
            for (int i = 0; i < layout.Groups.Count; i++)
            {
                if (layoutGroupID.Equals(layout.Groups[i].ID))
                {
                    layoutGroup = layout.Groups[i];
                    break;
                }
            }
            layoutGroup.Replace(this.oldItems);

        }
        /// <summary>
        /// Undo needs a completed execute, a stored index still inside the layout list, and a group
        /// with the stored ID in that layout.
        /// </summary>
        protected override bool CoreCanUnExecute()
        {
            if (oldItems == null || layoutIndex <= -1) return false;
            if (layoutGroup.Layout.Model.Layouts.Count > layoutIndex)
            {
                Layout layout = layoutGroup.Layout.Model.Layouts[layoutIndex];
                for (int i = 0; i < layout.Groups.Count; i++)
                {
                    if (layoutGroupID.Equals(layout.Groups[i].ID))
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }
    }
}
