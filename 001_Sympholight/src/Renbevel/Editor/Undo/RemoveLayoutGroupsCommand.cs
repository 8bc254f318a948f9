using Renbevel.Undo;
using RenbevelCore.Arrangement;
using RenbevelCore.Rendering.Faders;
using SympholightCore.ShowManagement.Persistence.LayoutModel;
using RenbevelCore.Topology;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renbevel.Editor.Undo {
    /// <summary>
    /// Command for removing >= 1 LayoutGroups from a layout.
    /// </summary>
    public sealed class RemoveLayoutGroupsCommand : AbstractCommand {
        /// <summary>
        /// Maps a persisted function class name back to its class, so undo can recreate a group;
        /// only these three fader classes can be restored.
        /// </summary>
        private static readonly Dictionary<string, DeviceFunctionClass> FUNC_CLASSES = new Dictionary<string, DeviceFunctionClass>();
        private readonly LayoutManager m_LayoutManager;
        private LayoutGroup[] m_LayoutGroupsToRemove;
        private readonly int[] m_LayoutIndices;
        private readonly PersistentLayoutGroup[] m_SavedLayoutGroups;
        private readonly int[][] m_LayoutGroupDevices;

        static RemoveLayoutGroupsCommand() {
            FUNC_CLASSES.Add(RgbFaderFuncSpec.Class.Name, RgbFaderFuncSpec.Class);
            FUNC_CLASSES.Add(IntensityFaderFuncSpec.Class.Name, IntensityFaderFuncSpec.Class);
            FUNC_CLASSES.Add(ByteFaderFuncSpec.Class.Name, ByteFaderFuncSpec.Class);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="layoutManager">Manager that takes care of layout / group creation</param>
        /// <param name="layoutGroups">Groups to remove</param>
        public RemoveLayoutGroupsCommand(LayoutManager layoutManager, LayoutGroup[] layoutGroups, CommandManager.FocusDelegate focus) : base(focus) {
            m_LayoutManager = layoutManager;   

            // filter out wildcard groups here, as they cannot be created (aren't in the catalog)
            var removableGroups = new List<LayoutGroup>();
            for (var i = 0; i < layoutGroups.Length; i++) {
                // Wildcard groups are skipped, so the saved arrays are sized for removable groups
                // only and may be empty.
                if (layoutGroups[i].IsWildcardGroup) continue;
                removableGroups.Add(layoutGroups[i]);
            }
            m_LayoutGroupsToRemove = removableGroups.ToArray();

            // save infos for undo
            m_LayoutIndices = new int[m_LayoutGroupsToRemove.Length];
            m_SavedLayoutGroups = new PersistentLayoutGroup[m_LayoutGroupsToRemove.Length];
            m_LayoutGroupDevices = new int[m_LayoutGroupsToRemove.Length][];
        }

        /// <summary>
        /// Returns null for a name not in the table, which makes undo stop.
        /// </summary>
        private static DeviceFunctionClass GetFuncClass(string key) {
            DeviceFunctionClass result;
            FUNC_CLASSES.TryGetValue(key, out result);
            return result;
        }

        /// <summary>
        /// Removes LayoutGroups.
        /// </summary>
        protected override void ExecuteCore() {
            for (var i = 0; i < m_LayoutGroupsToRemove.Length; i++) {
                var lg = m_LayoutGroupsToRemove[i];
                var lay = lg.Layout;
                // Stores the layout's index, not the layout, so undo looks it up again through the
                // manager and finds it even if it was reloaded.
                m_LayoutIndices[i] = lay.Model.Layouts.IndexOf(lay);
                m_LayoutGroupDevices[i] = new int[lg.Items.Count];
                // Copies the device IDs because the group's item list goes away with the group.
                lg.Items.CopyTo(m_LayoutGroupDevices[i], 0);
                m_SavedLayoutGroups[i] = new PersistentLayoutGroup {
                    Name = lg.Name,
                    ID = lg.ID,
                    FunctionClass = lg.FunctionClass.Name,
                    IsWildcardGroup = lg.IsWildcardGroup
                };
                lg.Layout.RemoveGroups(lg);
            }
            // Cleared so CoreCanExecute reports false until an undo refills the array with
            // recreated groups.
            Array.Clear(m_LayoutGroupsToRemove, 0, m_LayoutGroupsToRemove.Length);
        }

        /// <summary>
        /// Restores LayoutGroups.
        /// </summary>
        protected override void UnExecuteCore() {
            var groups = new List<LayoutGroup>();
 
            for (var i = 0; i < m_SavedLayoutGroups.Length; i++) {
                if (GetFuncClass(m_SavedLayoutGroups[i].FunctionClass) == null || m_LayoutManager.GetLayout(m_LayoutIndices[i]) == null) {
                    return;
                }
            }
            for (var i = 0; i < m_SavedLayoutGroups.Length; i++) {
                var funcClass = GetFuncClass(m_SavedLayoutGroups[i].FunctionClass);
                // Every entry was checked above, so an early return here leaves the saved data in
                // place with no group recreated.
                if (funcClass == null) {
                    return;
                }
                var lay = m_LayoutManager.GetLayout(m_LayoutIndices[i]);
                if (lay == null) {
                    return;
                }
                groups.Add(m_LayoutManager.CreateGroup(lay, m_SavedLayoutGroups[i].Name, m_SavedLayoutGroups[i].ID, funcClass, m_SavedLayoutGroups[i].IsWildcardGroup, m_LayoutGroupDevices[i]));
            }
            // The recreated groups replace the removed instances so a redo removes the live
            // objects.
            m_LayoutGroupsToRemove = groups.ToArray();
            Array.Clear(m_LayoutIndices, 0, m_LayoutIndices.Length);
            Array.Clear(m_SavedLayoutGroups, 0, m_SavedLayoutGroups.Length);
            // Clearing the saved data makes CoreCanUnExecute false until the next execute.
            Array.Clear(m_LayoutGroupDevices, 0, m_LayoutGroupDevices.Length);
        }

        /// <summary>
        /// Determines whether the command can be executed or not.
        /// </summary>
        /// <returns>True if the command can be executed, otherwise false</returns>
        protected override bool CoreCanExecute() {
            for (var i = 0; i < m_LayoutGroupsToRemove.Length; i++) {
                if (m_LayoutGroupsToRemove[i] == null) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Determines whether the command can be undone or not.
        /// </summary>
        /// <returns>True if the command can be undone, otherwise false</returns>
        protected override bool CoreCanUnExecute() {
            for (var i = 0; i < m_SavedLayoutGroups.Length; i++) {
                if (m_SavedLayoutGroups[i] == null) {
                    return false;
                }
            }
            return true;
        }
    }
}
