/*
 * Undoable command that merges a layout file into an existing layout and can roll the merge back
 * from a recorded list of what was added. The constructor copies the chosen file into this
 * command's cache folder. ExecuteCore merges that copy into the layout found by its stored id, and
 * the importer fills an UndoRedoItems list that is read from and saved to an export file in the
 * same folder. UnExecuteCore reloads that list and removes each recorded addition in reverse
 * order, inside one system-model update block of the Undo kind.
 */
using System;
using System.IO;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Enums;
using Torverex.Devices.Arrangement;
using Sympholight.Commands;
using Sympholight.Common;
using SympholightCore.DaliSL;
using SympholightCore.ShowManagement.Persistence.LayoutModel;
using SympholightCore.ShowManagement.Persistence.LayoutImExPort;
using SympholightCore.ShowManagement.Persistence.LayoutImExPort.UndoRedo;
using Sympholight.Editor;
using SympholightCore.ShowManagement.Persistence.SystemModel;
using static Sympholight.Editor.LayoutEditor;
using Utils = Sympholight.Common.Utils;

namespace Sympholight.Commands.Layouts
{
    /// <summary>
    /// Keeps both of its working files in the per-command cache folder supplied by the base class,
    /// so Redo can merge again from the same copy.
    /// </summary>
    public class MergeImportLayoutCommand : AbstractCachedCommand
    {
        /// <summary>
        /// The layout is fetched again by id from this model on every execute and undo, rather than
        /// keeping the Layout instance.
        /// </summary>
        private readonly LayoutModel _layoutModel;
        private readonly Guid _layoutId;
        private readonly ISystemModel _systemModel;
        private readonly LayoutImExPorter _layoutImExPorter;

        public MergeImportLayoutCommand(string fileName, LayoutImExPorter layoutImExPorter, Layout layout, ISystemModel systemModel, CommandManager.FocusDelegate focus, string commandCacheRootPath)
            : base(focus, commandCacheRootPath)
        {
            // The input file is copied when the command is built, so later runs read the cached
            // copy and not the caller's path; File.Copy without overwrite throws if the copy
            // already exists.
            using (new Utils.MouseWaitCursor())
            {
                _layoutImExPorter = layoutImExPorter;
                _layoutModel = layout.Model;
                _layoutId = layout.ID;
                _systemModel = systemModel;

                // 直接コピーして、ファイル操作を行う
                File.Copy(fileName, GetMergeFileFullPathName());
            }
        }

        protected override void ExecuteCore()
        {
            using (new Utils.MouseWaitCursor())
            {
                try
                {
                    // A missing layout is not checked for here, so the null is handed to the
                    // importer.
                    var currentLayout = _layoutModel.GetLayout(_layoutId);

                    // 情報取得
                    var undoRedoItems = UndoRedoItems.ImportFromFile(GetExportFileFullPathName(), true);
                    // When the importer reports failure, the method returns without writing the
                    // undo list back to disk.
                    if (_layoutImExPorter.MergeImportToModelLayout(GetMergeFileFullPathName(), currentLayout, undoRedoItems) == false)
                        return;

                    // The list is written only when it does not already report itself as saved to
                    // file; otherwise the file on disk is left as it is.
                    if (!undoRedoItems.IsFileSavedModel)
                    {
                        // Undo/Redo情報をファイルに保存（undoRedoItemsはMergeImportToModelLayout内で変更される。コピーと作らなくてもよいということ）
                        UndoRedoItems.ExportToFile(undoRedoItems, GetExportFileFullPathName());
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        protected override void UnExecuteCore()
        {
            using (new Utils.MouseWaitCursor())
            {
                try
                {
                    var currentLayout = _layoutModel.GetLayout(_layoutId);

                    // The second argument differs from the one ExecuteCore passes to
                    // ImportFromFile.
                    var undoRedo = UndoRedoItems.ImportFromFile(GetExportFileFullPathName(), false);

                    // All deletions run inside one Undo update block, and the finally clause
                    // always closes it, even when a removal throws.
                    _systemModel.BeginUpdate(UpdateCallerType.Undo);

                    // ロールバックは逆順
                    for (int i = undoRedo.Items.Count - 1; i >= 0; i--)
                    {
                        var item = undoRedo.Items[i];

                        // Element additions are undone by removing the layout items at the indices
                        // stored in the record.
                        if (item is UrAddUiElementItem uiElementItem)
                        {
                            currentLayout.RemoveItems(uiElementItem.UiElementsIndices.ToArray());
                        }
                        else if (item is UrAddSystemDeviceItem systemDeviceItem)
                        {
                            // Every recorded device id is looked up in the system model, and the
                            // whole set is deleted in one call.
                            _systemModel.Delete(systemDeviceItem.SystemDeviceIds.Select(_systemModel.GetDevice).ToArray());
                        }
                        else if (item is UrAddLayoutGroupItem undoLayoutGroupItem)
                        {
                            // A group record for a different layout ends the whole loop, so any
                            // older records left in the list are not undone.
                            if (currentLayout.ID != undoLayoutGroupItem.LayoutId)
                                break;

                            var layoutGroup = currentLayout.GetGroupByGuid(undoLayoutGroupItem.LayoutGroupId);

                            // A group that can no longer be found is skipped, and the loop moves
                            // on.
                            if (layoutGroup !=  null)
                            {
                                currentLayout.RemoveGroup(layoutGroup);
                            }
                        }
                        else if (item is UrAddBusItem busItem)
                        {
                            // Buses are deleted one at a time, one lookup per stored id.
                            foreach(var id in busItem.BusIds)
                            {
                                _systemModel.Delete(_systemModel.GetBus(id));
                            }
                        }
                        else if (item is UrAddControllerItem controllerItem)
                        {
                            // A controller record holds a single device id rather than a list.
                            _systemModel.Delete(_systemModel.GetDevice(controllerItem.SystemDeviceId));
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    _systemModel.EndUpdate(UpdateCallerType.Undo);
                }
            }
        }

        /// <summary>
        /// Path of the cached copy of the file being merged.
        /// </summary>
        private string GetMergeFileFullPathName()
        {
            return Path.Combine(GetCacheCommandPath(), MergeSlxFileName);
        }

        /// <summary>
        /// Path of the file that holds the serialized undo/redo list for this command.
        /// </summary>
        private string GetExportFileFullPathName()
        {
            return Path.Combine(GetCacheCommandPath(), ExportSlxFileName);
        }
    }
}
