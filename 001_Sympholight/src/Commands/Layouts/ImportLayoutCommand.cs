/*
 * Imports a layout file into the layout and system models as a cached command, keeping what undo
 * needs on disk in the command's cache folder. The constructor copies the source file into that
 * folder, so executions read the copy and not the original. ExecuteCore reads an UndoRedoItems
 * record from a second cache file and passes it to the importer along with the copied layout. It
 * writes the record back unless IsFileSavedModel is set. UnExecuteCore reads the same record and
 * deletes the recorded additions, newest first, inside a BeginUpdate/EndUpdate bracket on the
 * system model.
 */
using System;
using System.IO;
using System.Linq;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Enums;
using SympholightCore.ShowManagement.Persistence.LayoutImExPort;
using SympholightCore.ShowManagement.Persistence.LayoutImExPort.UndoRedo;
using Sympholight.Common;
using Sympholight.Common.Utils;

namespace Sympholight.Commands.Layouts
{
    public class ImportLayoutCommand : AbstractCachedCommand
    {
        private readonly LayoutModel _layoutModel;
        private readonly ISystemModel _systemModel;
        private readonly LayoutImExPorter _layoutImExPorter;

        public ImportLayoutCommand(string fileName, LayoutImExPorter layoutImExPorter, LayoutModel layoutModel,
            ISystemModel systemModel, CommandManager.FocusDelegate focus,
            string commandCacheRootPath)
            : base(focus, commandCacheRootPath)
        {
            // The wait cursor covers the file copy, which can take time for large layouts.
            MouseWaitCursor mouseWaitCursor = null;
            try
            {
                mouseWaitCursor = new MouseWaitCursor();
                _layoutImExPorter = layoutImExPorter;
                _systemModel = systemModel;
                _layoutModel = layoutModel;
                // File.Copy without overwrite throws if the cache file already exists, and it also
                // throws when the source file is missing. Either way the command is never built.
                File.Copy(fileName, AreaUndoRedoFilePath());
            }
            finally
            {
                mouseWaitCursor?.Dispose();
            }
        }

        protected override void ExecuteCore()
        {
            MouseWaitCursor mouseWaitCursor = null;
            try
            {
                mouseWaitCursor = new MouseWaitCursor();
                // The record is read from the cache on every execution, so a redo works from
                // whatever an earlier run saved there.
                UndoRedoItems areaUndoRedoItems =
                    UndoRedoItems.ImportFromFile(GetUndoRedoFilePath(), A.OF.IQ(94523) != 0);
                _layoutImExPorter.ImportFromFileToModelLayout(AreaUndoRedoFilePath(), areaUndoRedoItems);
                // When IsFileSavedModel is set, the cache file keeps its previous contents.
                if (!areaUndoRedoItems.IsFileSavedModel)
                {
                    UndoRedoItems.ExportToFile(areaUndoRedoItems, GetUndoRedoFilePath());
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                mouseWaitCursor?.Dispose();
            }
        }

        protected override void UnExecuteCore()
        {
            MouseWaitCursor mouseWaitCursor = null;
            try
            {
                mouseWaitCursor = new MouseWaitCursor();
                UndoRedoItems areaUndoRedoItems =
                    UndoRedoItems.ImportFromFile(GetUndoRedoFilePath(), A.OF.IQ(94527) != 0);
                // Too short a record means there is nothing to undo, and the method returns before
                // touching either model.
                if (areaUndoRedoItems.Items.Count < A.OF.IQ(94531))
                {
                    return;
                }
                // The item at this index must be an UrAddLayoutItem whose layout still exists in
                // the model; otherwise undo returns without deleting anything.
                UrAddLayoutItem urAddLayoutItem = areaUndoRedoItems.Items[A.OF.IQ(94535)] as UrAddLayoutItem;
                if (urAddLayoutItem == null)
                {
                    return;
                }
                Layout layout = _layoutModel.GetLayout(urAddLayoutItem.LayoutId);
                if (layout == null)
                {
                    return;
                }
                // All system model deletions below are grouped between this call and the EndUpdate
                // in finally.
                _systemModel.BeginUpdate(UpdateCallerType.UpdateCallerLoad);
                // The index starts near the end of the list and decreases, so additions are undone
                // in the reverse of the order they were recorded.
                for (int i = areaUndoRedoItems.Items.Count - A.OF.IQ(94543);
                    i >= A.OF.IQ(94575);
                    i -= A.OF.IQ(94571))
                {
                    // Each item is tested against the UrAdd types in turn; an item that is none of
                    // them is passed over.
                    UndoRedoItem undoRedoItem = areaUndoRedoItems.Items[i];
                    UrAddUiElementItem urAddUiElementItem =
                        undoRedoItem as UrAddUiElementItem;
                    if (urAddUiElementItem != null)
                    {
                        // UI elements are removed from the layout by the indices recorded when
                        // they were added.
                        layout.RemoveItems(urAddUiElementItem.UiElementsIndices.ToArray());
                    }
                    else
                    {
                        UrAddSystemDeviceItem urAddSystemDeviceItem = undoRedoItem as UrAddSystemDeviceItem;
                        if (urAddSystemDeviceItem != null)
                        {
                            // Every recorded device ID is looked up in the system model, and the
                            // results are deleted in a single call.
                            _systemModel.Delete(urAddSystemDeviceItem.SystemDeviceIds.Select(_systemModel.GetDevice).ToArray());
                        }
                        else
                        {
                            UrAddLayoutGroupItem urAddLayoutGroupItem = undoRedoItem as UrAddLayoutGroupItem;
                            if (urAddLayoutGroupItem != null)
                            {
                                // A group item that belongs to another layout ends the whole loop,
                                // not just this item, so all items at lower indices stay in place.
                                if (layout.ID != urAddLayoutGroupItem.LayoutId)
                                {
                                    break;
                                }
                                LayoutGroup groupByGuidAsLayoutGroup =
                                    layout.GetGroupByGuid(urAddLayoutGroupItem.LayoutGroupId);
                                // A group that is already gone from the layout is skipped rather
                                // than treated as an error.
                                if (groupByGuidAsLayoutGroup != null)
                                {
                                    layout.RemoveGroup(groupByGuidAsLayoutGroup);
                                }
                            }
                            else
                            {
                                UrAddBusItem urAddBusItem = undoRedoItem as UrAddBusItem;
                                if (urAddBusItem != null)
                                {
                                    foreach (Guid busId in urAddBusItem.BusIds)
                                    {
                                        // Buses are looked up and deleted one ID at a time.
                                        _systemModel.Delete(_systemModel.GetBus(busId));
                                    }
                                }
                                else
                                {
                                    UrAddControllerItem urAddControllerItem =
                                        undoRedoItem as UrAddControllerItem;
                                    if (urAddControllerItem != null)
                                    {
                                        _systemModel.Delete(_systemModel.GetDevice(urAddControllerItem
                                            .SystemDeviceId));
                                    }
                                    else
                                    {
                                        UrAddLayoutItem urAddLayoutItem2 =
                                            undoRedoItem as UrAddLayoutItem;
                                        if (urAddLayoutItem2 != null)
                                        {
                                            // A layout item naming a different layout also ends
                                            // the loop. A matching one removes the whole layout
                                            // from the layout model.
                                            if (urAddLayoutItem2.LayoutId != layout.ID)
                                            {
                                                break;
                                            }
                                            _layoutModel.RemoveLayout(layout);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                _systemModel.EndUpdate(UpdateCallerType.UpdateCallerShow);
                mouseWaitCursor.Dispose();
            }
        }

        /// <summary>
        /// Cache file that holds the copy of the imported layout file; it sits in the folder from
        /// GetCacheCommandPath.
        /// </summary>
        private string AreaUndoRedoFilePath()
        {
            return Path.Combine(GetCacheCommandPath(), A.MF.IQ(281457));
        }

        /// <summary>
        /// Cache file in the same folder that holds the serialized UndoRedoItems record shared by
        /// ExecuteCore and UnExecuteCore.
        /// </summary>
        private string GetUndoRedoFilePath()
        {
            return Path.Combine(GetCacheCommandPath(), A.MF.IQ(281478));
        }
    }
}
