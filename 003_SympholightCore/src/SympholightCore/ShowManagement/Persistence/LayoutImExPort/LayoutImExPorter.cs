/*
 * Moves a layout's arrangement to and from an XML file of IeData: its fixtures, groups, background
 * images and labels, DMX universes and controllers. Export reads the live Layout, the system model
 * and the device manager into an IeData graph and serializes it. Import first checks the file's
 * format version and deserializes it. ConvertForeignToInternIeData then rewrites every ID through
 * the undo list's substitution map and renames clashing groups. MergeIeDataToModelLayout then
 * creates devices, layout items, groups, buses and controllers in the system and layout models.
 * Each created object is recorded in the caller's UndoRedoItems, and during a merge,
 * _persistableUndoRedoItems plus a LayoutGroupsListChanged subscription also record groups the
 * layout reports as added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Base.Data.Arrangement;
using Torverex.Base.Utils;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Enums;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.Dali.Faders;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Dmx.Devices;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Devices.Interfaces.Protocols.TiUsb.Topology;
using SympholightCore.ShowManagement.Persistence.LayoutImExPort.UndoRedo;
using Torverex.OldRenderEngine.Rendering.Faders;
using Torverex.Scripting.Compatibility;
using log4net;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
    /// <summary>
    /// The only state that lives between calls is the three model references.
    /// _persistableUndoRedoItems is set and cleared inside each merge that runs to its end, so one
    /// instance can run several exports and imports in turn.
    /// </summary>
    public class LayoutImExPorter : IDisposable
    {
        private readonly Dictionary<string, IBusType> _dicDmxMasterTypes = new Dictionary<string, IBusType>();
        /// <summary>
        /// Creates the new layout on a file import and every group created during a merge.
        /// </summary>
        private readonly Torverex.Devices.Arrangement.LayoutModel _layoutModel;
        /// <summary>
        /// Devices, buses and controllers are looked up, created and deleted here. Its
        /// BeginUpdate/EndUpdate pairs bracket each batch of merge steps.
        /// </summary>
        private readonly ISystemModel _systemModel;
        /// <summary>
        /// Supplies every device in the show when controllers are gathered for export.
        /// </summary>
        private readonly IDevicesManager _deviceManager;
        /// <summary>
        /// Undo list of the merge in progress, read by LayoutGroupsListChanged. It is assigned at
        /// the start of MergeIeDataToModelLayout and set back to null at its end.
        /// </summary>
        private UndoRedoItems _persistableUndoRedoItems;


        /// <summary>
        /// Only stores the models. No file or model work happens until a public method is called.
        /// </summary>
        public LayoutImExPorter(Torverex.Devices.Arrangement.LayoutModel layoutModel, ISystemModel systemModel, IDevicesManager devicesManager)
        {
            _layoutModel = layoutModel;
            _systemModel = systemModel;
            _deviceManager = devicesManager;
        }

        /// <summary>
        /// The body is empty: the instance holds no streams or subscriptions between calls.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Returns false for an empty file name, a null layout or export data that could not be
        /// built. Otherwise it returns the result of writing the XML. Only reads the layout, so
        /// nothing goes into an undo list.
        /// </summary>
        public bool ExportModelLayoutToFile(Layout modelLayout, string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || modelLayout == null)
            {
                return false;
            }

            IeData ieData;
            if (!CreateExportDataFromModelLayout(modelLayout, out ieData))
            {
                // CreateExportDataFromModelLayout assigns a fresh IeData before any check, so the
                // out value is never left unassigned and is disposed on failure.
                ieData?.Dispose();

                return false;
            }

            return SerializeIeDataToFile(ieData, fileName);
        }

        /// <summary>
        /// Builds a brand-new layout from the file instead of adding to an existing one. Returns
        /// false for a missing file name or undo list, a file with a newer format version, a failed
        /// layout creation or a failed conversion. File and XML errors raised while reading are not
        /// caught here.
        /// </summary>
        public bool ImportFromFileToModelLayout(string fileName, UndoRedoItems undoRedoItems)
        {
            if (string.IsNullOrEmpty(fileName) || undoRedoItems == null)
            {
                return false;
            }

            IeData ieData = DeserializeFileToIeData(fileName);
            if (ieData == null)
            {
                return false;
            }

            // ieDataDeviceToggle receives the converted copy with fresh IDs. ieDataTarget
            // describes the destination layout, which does not exist yet, so it starts empty.
            IeData ieDataDeviceToggle = new IeData();
            IeData ieDataTarget = new IeData();

            // Only the dimensions are filled in. For a fresh layout the dimension check in
            // ConvertForeignToInternIeData therefore compares the file with itself and passes.
            ieDataTarget.Layout.Dimensions = ieData.Layout.Dimensions;

            // The layout ID goes through the same substitution map as every other ID, so the new
            // layout gets a fresh GUID. The map keeps that pairing for later lookups on this undo
            // list.
            Layout newLayout = _layoutModel.CreateLayout(
                GetSubstitutedUuid(ieData.Layout.Id, undoRedoItems.SubstitutedIds),
                ieData.Layout.Name, ieData.Layout.Dimensions,
                ieData.Layout.GridCellSizeX, ieData.Layout.GridCellSizeY,
                true);
            if (newLayout == null)
            {
                return false;
            }
            // Recorded at once, so the created layout stays in the undo list even if conversion
            // then returns false.
            undoRedoItems.Add(new UrAddLayoutItem(newLayout.ID));

            // After this call, ieDataDeviceToggle holds the file's content with every ID replaced
            // and every clashing group name made unique.
            if (!ConvertForeignToInternIeData(ref ieDataDeviceToggle, ref ieDataTarget, ref ieData, undoRedoItems))
            {
                return false;
            }

            // allowCleanup is false, so nothing already in the layout is removed before the
            // imported content is added.
            MergeIeDataToModelLayout(newLayout, ieDataDeviceToggle, undoRedoItems, false);

            return true;
        }

        /// <summary>
        /// Adds the file's content to an existing layout. The same null and empty checks as the
        /// import apply, plus a null layout check.
        /// </summary>
        public bool MergeImportToModelLayout(string fileName, Layout modelLayout, UndoRedoItems undoRedoItems)
        {
            if (string.IsNullOrEmpty(fileName) || modelLayout == null || undoRedoItems == null)
            {
                return false;
            }

            IeData ieData = DeserializeFileToIeData(fileName);
            if (ieData == null)
            {
                return false;
            }

            IeData ieDataDeviceToggle = new IeData();

            IeData ieDataTarget;
            // A snapshot of the current layout serves as the target. The dimension check then
            // compares the file against this layout, and imported group names avoid the names
            // already used here.
            if (!CreateExportDataFromModelLayout(modelLayout, out ieDataTarget))
            {
                return false;
            }

            if (!ConvertForeignToInternIeData(ref ieDataDeviceToggle, ref ieDataTarget, ref ieData, undoRedoItems))
            {
                return false;
            }

            // Adds to the existing layout without clearing it first, because allowCleanup is
            // false.
            MergeIeDataToModelLayout(modelLayout, ieDataDeviceToggle, undoRedoItems, false);

            return true;
        }

        /// <summary>
        /// Takes every element off the layout and deletes the system devices behind its
        /// LayoutItems. Before that it writes each element, each device and each group's item
        /// indices to persistent form. Returns without any change when undoRedoItems is null.
        /// </summary>
        private void RemoveAllItemsAndGroupsOfModelLayout(Layout layout, UndoRedoItems undoRedoItems)
        {
            if (undoRedoItems == null)
                return;

            // Gathers the IDs first so the loop below can look each one up through DeviceToIndex,
            // whatever the element order is.
            List<Guid> devicesToRemove = new List<Guid>();
            for (int i = 0; i < layout.Elements.Count; ++i)
            {
                if (i >= layout.Elements.Count) continue;
                LayoutElement layoutElement = layout.Elements[i];
                devicesToRemove.Add(layoutElement.Id);
            }

            Dictionary<Guid, int[]> savedGroupsItems = new Dictionary<Guid, int[]>();
            // Sized to the number of IDs. A slot stays null when its ID has no entry in
            // DeviceToIndex.
            LayoutModel.IPersistentLayoutElement[] persistentLayoutElements = new LayoutModel.IPersistentLayoutElement[devicesToRemove.Count];
            List<ISystemDevice> systemDevicesToRemove = new List<ISystemDevice>();
            List<Guid?> systemDevicesParentBusToRemove = new List<Guid?>();

            // Save layout elements
            List<int> indicesToRemove = new List<int>();
            for (int devicesToRemoveIndex = 0; devicesToRemoveIndex < devicesToRemove.Count; ++devicesToRemoveIndex)
            {
                // IDs missing from DeviceToIndex are skipped: no element is saved, no index is
                // removed and no device is deleted for them.
                if (layout.DeviceToIndex.TryGetValue(devicesToRemove[devicesToRemoveIndex], out int deviceIndex))
                {
                    indicesToRemove.Add(deviceIndex);

                    LayoutElement element = layout.Elements[deviceIndex];
                    // Only LayoutItems carry a system device to delete. Other elements, such as
                    // images and labels, are only written to persistent form.
                    LayoutItem item = element as LayoutItem;
                    if (item != null)
                    {
                        systemDevicesToRemove.Add(item.Device);
                        persistentLayoutElements[devicesToRemoveIndex] = SympholightCore.Arrangement.PersistentLayoutModelWriter.SaveToPersistentElement(item);
                    }
                    else
                    {
                        persistentLayoutElements[devicesToRemoveIndex] = SympholightCore.Arrangement.PersistentLayoutModelWriter.SaveToPersistentElement(element);
                    }
                }
            }

            // Save layout groups
            foreach (LayoutGroup group in layout.Groups)
            {
                // Copies each group's current item indices before RemoveItems runs, so the copy
                // holds the indices as they were before removal.
                int[] savedOldItemIndices = new int[group.Items.Count];
                group.Items.CopyTo(savedOldItemIndices, 0);
                savedGroupsItems.Add(group.ID, savedOldItemIndices);
            }

            // trace remove layout elements        
            int[] indicesToRemoveArray = indicesToRemove.ToArray();
            // All collected indices are removed in a single call.
            layout.RemoveItems(indicesToRemoveArray);

            // Save device connections
            for (int i = 0; i < systemDevicesToRemove.Count; ++i)
            {
                ISystemDevice systemDevice = systemDevicesToRemove[i];
                // Reads the ID of the DMX bus each device is attached to through its slave
                // interface, or null when there is none. This happens before the devices are
                // deleted from the system model below.
                systemDevicesParentBusToRemove.Add(systemDevice.FindSoleInterface(DmxSlaveBusInterface.Type)?.BusConnection?.Bus?.ID);
            }

            // Del persistent system layout
            if (systemDevicesToRemove.Count > 0)
            {
                ISystemDevice[] systemDevicesToRemoveArray = systemDevicesToRemove.ToArray();
                // Devices are written to persistent form before Delete, while they still exist in
                // the model.
                SystemModel.PersistentModelWriter.SaveDevices(systemDevicesToRemoveArray);
                // Batches larger than 100 devices are wrapped in BeginUpdate/EndUpdate. Example:
                // 150 devices are deleted inside one update bracket, 80 devices without one.
                if (systemDevicesToRemoveArray.Length > 100)
                {
                    _systemModel.BeginUpdate();
                }
                _systemModel.Delete(systemDevicesToRemoveArray);
                if (systemDevicesToRemoveArray.Length > 100)
                {
                    _systemModel.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Returns false for null data or a blank file name. Otherwise it writes the whole IeData
        /// graph as XML and returns true.
        /// </summary>
        private static bool SerializeIeDataToFile(IeData ieData, string fileName)
        {
            if (ieData == null || string.IsNullOrWhiteSpace(fileName))
            {
                return false;
            }
            XmlSerializer xs = new XmlSerializer(typeof(IeData));
            // StreamWriter on a path replaces any existing file. Errors from opening or
            // serializing propagate to the caller.
            TextWriter w = new StreamWriter(fileName);
            xs.Serialize(w, ieData);
            w.Close();
            return true;
        }

        /// <summary>
        /// Reads the file twice. The first pass reads only the IeDataVersion view to check
        /// ModelVersionNo, the second reads the full IeData. Returns null when the version cannot
        /// be read or is higher than 1.
        /// </summary>
        private static IeData DeserializeFileToIeData(string fileName)
        {
            // check file version
            XmlSerializer xs = new XmlSerializer(typeof(IeDataVersion));
            // The stream is closed before the second read opens the same file again.
            FileStream fileStream = new FileStream(fileName, FileMode.Open);
            IeDataVersion ieDataVersion = (IeDataVersion)xs.Deserialize(fileStream);
            fileStream.Close();
            if (ieDataVersion == null)
            {
                ILog logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
                logger?.Error("Error reading IeDataVersion elements!");
                return null;
            }

            // Example: ModelVersionNo 2 is logged and rejected with null. Versions 1 and 0 go on
            // to the full read.
            if (ieDataVersion.ModelVersionNo > 1) // only support version 1
            {
                ILog logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
                logger?.Error("Run Time error: The given ExportIeData file has an incompatible format version! Version found: " + ieDataVersion.ModelVersionNo.ToString() + ", but only version 1 supported.");
                return null;
            }

            // read IeData
            XmlSerializer xfull = new XmlSerializer(typeof(IeData));
            // A separate stream is needed because the first one was closed after the version read.
            FileStream fileStreamfull = new FileStream(fileName, FileMode.Open);

            IeData ieData = (IeData)xfull.Deserialize(fileStreamfull);
            fileStreamfull.Close();

            // Runs the post-deserialization step of the data classes explicitly, with no streaming
            // context, before the data is used.
            ieData.OnDeserialized(null);

            return ieData;
        }

        /// <summary>
        /// Builds export data from a live layout in four passes: wildcard groups with their
        /// fixtures and universes, then ordinary groups that link to those fixtures, then
        /// background images and labels, then controllers driving the exported universes. Returns
        /// false only for a null layout.
        /// </summary>
        private bool CreateExportDataFromModelLayout(Layout modelLayout, out IeData ieData)
        {
            // Assigned first so the out value is a usable empty IeData even when the method
            // returns false.
            ieData = new IeData();

            if (modelLayout == null)
            {
                return false;
            }

            ieData = new IeData(1)
            {
                Layout =
                {
                    Name = modelLayout.Name,
                    Id = modelLayout.ID,
                    Dimensions = modelLayout.Dimensions,
                    UseCustomGridCellSize = modelLayout.UseCustomGridCellSize,
                    GridCellSizeX = modelLayout.GridCellSizeX,
                    GridCellSizeY = modelLayout.GridCellSizeY
                }
            };

            // layout items and layout groups to ieData
            foreach (LayoutGroup group in modelLayout.Groups)
            {
                // The first pass covers only wildcard groups. Their items become the fixtures of
                // each item type, and the second pass links ordinary groups to fixtures that must
                // already exist.
                if (!group.IsWildcardGroup) continue;

                // The group's function class selects the item family. GetLayoutItemType returns
                // the per-family bucket that receives the fixtures.
                LayoutItemFamily lit = GetItemFamilyFromFunctionClass(group.FunctionClass);
                IeLayoutItemType ieLayoutType = ieData.Layout.LayoutItemTypes.GetLayoutItemType(lit);
                IeLayoutItems ieLayoutItems = ieData.Layout.LayoutItemTypes.GetLayoutItemType(lit).LayoutItems;
                // Groups whose family has no bucket in the export data are skipped.
                if (ieLayoutType == null || ieLayoutItems == null) continue;

                ieLayoutType.Id = group.ID;
                ieLayoutType.Name = group.Name;
                ieLayoutType.EffectFramePosX = group.EffectFramePosX;
                ieLayoutType.EffectFramePosY = group.EffectFramePosY;
                ieLayoutType.EffectFramePosZ = group.EffectFramePosZ;
                ieLayoutType.EffectFrameSizeX = group.EffectFrameSizeX;
                ieLayoutType.EffectFrameSizeY = group.EffectFrameSizeY;
                ieLayoutType.EffectFrameSizeZ = group.EffectFrameSizeZ;
                ieLayoutType.EffectFrameRotX = group.EffectFrameRotX;
                ieLayoutType.EffectFrameRotY = group.EffectFrameRotY;
                ieLayoutType.EffectFrameRotZ = group.EffectFrameRotZ;
                ieLayoutType.IsEffectFrameAutoSize = group.IsEffectFrameAutoSize;

                foreach (int itemIndex in group.Items)
                {
                    // Group items are indices into modelLayout.Elements and are cast directly to
                    // LayoutItem.
                    LayoutItem layoutItem = (LayoutItem)modelLayout.Elements[itemIndex];
                    if (layoutItem == null) continue;
                    IeLayoutItem ieItem = null;
                    switch (lit)
                    {
                        case LayoutItemFamily.DmxIntensity:
                        case LayoutItemFamily.DmxColor:
                        case LayoutItemFamily.DmxColorX:
                            Guid universeId;
                            string universeName;
                            int universeNumber, startAddress, channelCount;
                            // When the device has a DMX address, its universe is registered in the
                            // export data with the channel count read from the bus.
                            if (TryGetDeviceAddressInformation(layoutItem.Device, out universeId, out universeName, out universeNumber, out startAddress, out channelCount))
                            {
                                IeDmxUniverse universe = ieData.DmxUniverses.CheckAndCreateIfNotExistsUniverse(universeId, universeNumber, universeName);
                                if (universe != null)
                                {
                                    universe.ChannelCount = channelCount;
                                    ieData.DmxUniverses.Add(universe);
                                }
                            }
                            // The fixture keeps the device ID, so ordinary groups can find it
                            // again through CreateLinkedLayoutItemById. StartAddress and
                            // UniverseId stay -1 and Guid.Empty when the device has no address
                            // information.
                            ieItem = new IeDmxFixture(null, layoutItem.Device.Name, layoutItem.Device.Type.Name, layoutItem.Device.Type.Manufacturer, lit, layoutItem.Device.ID,
                                layoutItem.PosX, layoutItem.PosY, layoutItem.PosZ,
                                layoutItem.RotZ, layoutItem.RotY, layoutItem.RotX,
                                layoutItem.ScaleX, layoutItem.ScaleY, layoutItem.ScaleZ)
                            {
                                StartAddress = startAddress,
                                UniverseId = universeId
                            };
                            break;
                        // DALI and None families are known but produce no exported item, so their
                        // wildcard groups export only their frame settings.
                        case LayoutItemFamily.None:
                        case LayoutItemFamily.DaliBallast:
                        case LayoutItemFamily.DaliInput:
                            break;
                        default:
                            // Any other family value stops the export with an exception.
                            throw new ArgumentOutOfRangeException();
                    }
                    if (ieItem != null)
                        ieLayoutItems.Add(ieItem);
                }
            }

            // layout items and layout groups to ieData
            foreach (LayoutGroup group in modelLayout.Groups)
            {
                // The second pass handles ordinary groups. They carry no items of their own, only
                // links to fixtures exported in the first pass.
                if (group.IsWildcardGroup) continue;

                LayoutItemFamily lit = GetItemFamilyFromFunctionClass(group.FunctionClass);
                IeLayoutItems ieLayoutItems = ieData.Layout.LayoutItemTypes.GetLayoutItemType(lit).LayoutItems;
                IeLayoutGroups ieLayoutGroups = ieData.Layout.LayoutItemTypes.GetLayoutItemType(lit).LayoutGroups;

                // Each group keeps its name, ID, family and effect frame. GetLayoutItemType here
                // is not null-checked.
                IeLayoutGroup ieLayoutGroup = new IeLayoutGroup(ieLayoutGroups, group.Name, group.ID, lit,
                    group.IsEffectFrameAutoSize, group.EffectFramePosX, group.EffectFramePosY, group.EffectFramePosZ,
                    group.EffectFrameSizeX, group.EffectFrameSizeY, group.EffectFrameSizeZ,
                    group.EffectFrameRotX, group.EffectFrameRotY, group.EffectFrameRotZ);
                ieLayoutGroups.Add(ieLayoutGroup);

                foreach (int itemIndex in group.Items)
                {
                    LayoutItem layoutItem = (LayoutItem)modelLayout.Elements[itemIndex];
                    if (layoutItem == null) continue;
                    // Links by device ID. Items with no exported fixture yield a null link, and
                    // links of another family are skipped, so a group holds only fixtures of its
                    // own family.
                    IeLinkedLayoutItem link = ieLayoutItems.CreateLinkedLayoutItemById(layoutItem.Device.ID);
                    if (link?.LayoutItem.ItemFamily == lit)
                        ieLayoutGroup.LinkedLayoutItems.Add(link);
                }
            }

            // background items to ieData
            IeBackgroundItems ieBackgroundItems = ieData.Layout.BackgroundItems;
            // Background elements are exported independent of groups. Elements that are neither
            // images nor labels, such as LayoutItems, are skipped.
            foreach (LayoutElement layoutElement in modelLayout.Elements)
            {
                LayoutImage layoutFreeImage = layoutElement as LayoutImage;
                if (layoutFreeImage != null)
                {
                    // The image keeps its text as the item name, its geometry, its comment and its
                    // raw image source.
                    IeBackgroundImage backgroundItem = new IeBackgroundImage(ieBackgroundItems, layoutFreeImage.Text,
                        layoutFreeImage.Id,
                        layoutFreeImage.PosX, layoutFreeImage.PosY, layoutFreeImage.PosZ,
                        layoutFreeImage.Width, layoutFreeImage.Height,
                        layoutFreeImage.RotZ, layoutFreeImage.RotY, layoutFreeImage.RotX)
                    {
                        ImageData = layoutFreeImage.ImageSource,
                        Comment = layoutFreeImage.Comment
                    };
                    ieData.Layout.AddBackgroundItem(backgroundItem);
                    continue;
                }
                // Alignment, font stretch, style and weight are written as enum names and colors
                // as HTML strings. MergeIeDataToModelLayout parses these strings back.
                LayoutLabel layoutFreeLabel = layoutElement as LayoutLabel;
                if (layoutFreeLabel != null)
                {
                    IeBackgroundLabel backgroundItem = new IeBackgroundLabel(ieBackgroundItems, string.Empty, // text must exchanged! because IeBackgroundLabel data has the TextData property!
                        layoutFreeLabel.Id,
                        layoutFreeLabel.PosX, layoutFreeLabel.PosY, layoutFreeLabel.PosZ,
                        layoutFreeLabel.Width, layoutFreeLabel.Height,
                        layoutFreeLabel.RotZ, layoutFreeLabel.RotY, layoutFreeLabel.RotX)
                    {
                        TextData = layoutFreeLabel.Text,
                        Comment = layoutFreeLabel.Comment,
                        HorizontalAlignment = layoutFreeLabel.HorizontalAlignment.ToString(),
                        VerticalAlignment = layoutFreeLabel.VerticalAlignment.ToString(),
                        ForegroundColor = layoutFreeLabel.ForegroundColor.ToHtmlString(),
                        BackgroundColor = layoutFreeLabel.BackgroundColor.ToHtmlString(),
                        Font = layoutFreeLabel.Font,
                        FontSize = layoutFreeLabel.FontSize,
                        FontStretch = layoutFreeLabel.FontStretch.ToString(),
                        FontStyle = layoutFreeLabel.FontStyle.ToString(),
                        FontWeight = layoutFreeLabel.FontWeight.ToString(),
                    };
                    ieData.Layout.AddBackgroundItem(backgroundItem);
                }
            }

            // system devices to ieData
            IManagedDevice[] allDevicesInShow = _deviceManager.GetAllDevicesInShow();
            // Only controllers with a DMX master interface on an exported universe are kept, so
            // devices that do not drive the exported fixtures are not written.
            foreach (IManagedDevice managedDevice in allDevicesInShow)
            {
                ISystemDevice systemDevice = managedDevice.SystemDevice;
                if (systemDevice == null) continue;
                IeController controller = new IeController(null, systemDevice.Name, systemDevice.ID, systemDevice.Type.Name);
                var interfaces = systemDevice.BusInterfaces;
                foreach (IBusInterface busInterface in interfaces)
                {
                    // Only DMX master interfaces count. Interfaces with no bus connection give
                    // Guid.Empty, which matches only if such a universe was registered.
                    if (busInterface.Type == DmxMasterBusInterface.Type)
                    {
                        Guid universeId= busInterface?.BusConnection?.Bus?.ID ?? Guid.Empty;
                        if (ieData.DmxUniverses.IsUniverseIdInUse(universeId))
                        {
                            IeDmxUniverseCtrlBus busIe = new IeDmxUniverseCtrlBus(null, universeId);
                            controller.Buses.Add(busIe);
                        }
                    }
                }
                // A controller with no matching bus is disposed instead of exported.
                if (controller.Buses.Count > 0)
                {
                    ieData.Controllers.Add(controller);
                }
                else
                {
                    controller?.Dispose();
                }

                //retouch universe channel values
                foreach (IeDmxUniverse universe in ieData.DmxUniverses)
                {
                    // Replaces each exported universe's ChannelCount with the channel attribute of
                    // the live DMX bus that has the same ID. Universes without such a bus keep the
                    // count taken from the first pass.
                    IBus uniBus = _systemModel.GetBus(universe.Id);
                    if ((uniBus != null) && (uniBus.Type == DmxBus.Type))
                    {
                        universe.ChannelCount = uniBus.GetAttributeValue(DmxBus.AttributeChannels);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Creates model objects from converted IeData and records each creation in undoRedoItems.
        /// Item types come first, each inside its own system-model update: devices and layout
        /// items, then groups. Background elements, universes, controllers and DMX addresses follow
        /// inside one more update. Does nothing when any argument is null.
        /// </summary>
        private void MergeIeDataToModelLayout(Layout layout, IeData ieData, UndoRedoItems undoRedoItems, bool allowCleanup)
        {
            if (layout == null || ieData == null || undoRedoItems == null)
            {
                return;
            }

            // clean up old stuff
            if (allowCleanup)
            {
                // Passes null as the undo list, so RemoveAllItemsAndGroupsOfModelLayout returns at
                // its first check.
                RemoveAllItemsAndGroupsOfModelLayout(layout, null);
            }

            // While the merge runs, groups the layout reports as added are recorded through
            // LayoutGroupsListChanged into this list. The subscription is removed at the end.
            _persistableUndoRedoItems = undoRedoItems;
            layout.LayoutGroupsListChanged += LayoutGroupsListChanged;

            // layout items and layout groups
            foreach (IeLayoutItemType ieLayoutType in ieData.Layout.LayoutItemTypes)
            {
                // Each item type gets its own update bracket, closed at the end of this loop body.
                _systemModel.BeginUpdate(UpdateCallerType.System);

                // group
                IDeviceFunctionClass lfc = null;
                LayoutItemFamily lit = ieLayoutType.ItemFamily;
                // Maps the family back to a function class. None leaves lfc null, which makes
                // CreateModelLayoutGroup return null, so that type creates no groups.
                switch (ieLayoutType.ItemFamily)
                {
                    case LayoutItemFamily.DmxIntensity:
                        lfc = IntensityFaderFuncSpec.Class;
                        break;
                    case LayoutItemFamily.DmxColor:
                        lfc = RgbFaderFuncSpec.Class;
                        break;
                    case LayoutItemFamily.DmxColorX:
                        lfc = RgbwFaderFuncSpec.Class;
                        break;
                    case LayoutItemFamily.DaliBallast:
                        lfc = DaliBallastFuncSpec.Class;
                        break;
                    case LayoutItemFamily.DaliInput:
                        lfc = DaliOsmInputFuncSpec.Class;
                        break;
                    case LayoutItemFamily.None:
                        break;
                }

                var itemsToAdd = new List<LayoutElement>(100);
                // An existing wildcard group of the same function class is reused. A new one is
                // created only when this type has items, and it takes the imported ID, name and
                // effect frame.
                LayoutGroup wcGroup = layout.GetWildcardGroup(lfc);
                if (wcGroup == null && ieLayoutType.LayoutItems.Count > 0)
                {
                    wcGroup = CreateModelLayoutGroup(layout, lfc, ieLayoutType.Name, ieLayoutType.Id, true);
                    if (wcGroup != null)
                    {
                        wcGroup.EffectFramePosX = ieLayoutType.EffectFramePosX;
                        wcGroup.EffectFramePosY = ieLayoutType.EffectFramePosY;
                        wcGroup.EffectFramePosZ = ieLayoutType.EffectFramePosZ;
                        wcGroup.EffectFrameSizeX = ieLayoutType.EffectFrameSizeX;
                        wcGroup.EffectFrameSizeY = ieLayoutType.EffectFrameSizeY;
                        wcGroup.EffectFrameSizeZ = ieLayoutType.EffectFrameSizeZ;
                        wcGroup.EffectFrameRotX = ieLayoutType.EffectFrameRotX;
                        wcGroup.EffectFrameRotY = ieLayoutType.EffectFrameRotY;
                        wcGroup.EffectFrameRotZ = ieLayoutType.EffectFrameRotZ;
                    }
                }
                var systemDevicesToAdd = new List<Guid>(500);
                // Caches the device type lookup while consecutive items share manufacturer and
                // type name. Example: three items of the same type call FindDeviceType once.
                string mfgOld = "";
                string typeOld = "";
                ISystemDeviceType type = null;

                foreach (IeLayoutItem item in ieLayoutType.LayoutItems)
                {
                    // item
                    if (item.DeviceType != typeOld || item.Manufacturer != mfgOld || type == null)
                    {
                        mfgOld = item.Manufacturer;
                        typeOld = item.DeviceType;
                        type = _systemModel.FindDeviceType(mfgOld, typeOld);
                    }
                    if (type != null)
                    {
                        // The device is created with the item's ID, which is already the
                        // substituted one. Items whose type was not found are skipped, and so are
                        // their layout items.
                        ISystemDevice systemDevice = _systemModel.Create(type, item.Id);
                        if (systemDevice != null)
                        {
                            systemDevice.Name = item.Name;
                            // Stores the created device and layout item on the imported item.
                            // Group linking below and the DMX address step later read them back
                            // through these properties.
                            item.SystemDevice = systemDevice;
                            systemDevicesToAdd.Add(systemDevice.ID);
                            LayoutItem trr = new LayoutItem(systemDevice, layout,
                                item.PosX, item.PosY, item.PosZ,
                                item.RotZ, item.RotY, item.RotX,
                                item.ScaleX, item.ScaleY, item.ScaleZ);
                            item.LayoutItem = trr;
                            itemsToAdd.Add(trr);
                        }
                    }
                }

                // All items of this type are added in one call, and the returned trail ID is
                // recorded as a single undo entry. The system device entry is added even when the
                // list is empty.
                var uiTrailId = layout.AddItems(false, itemsToAdd.ToArray());
                undoRedoItems.Add(new UrAddSystemDeviceItem(systemDevicesToAdd));
                undoRedoItems.Add(new UrAddUiElementItem(uiTrailId));

                // Groups are created after the items because their links resolve to layout items
                // created in the loop above.
                foreach (IeLayoutGroup group in ieLayoutType.LayoutGroups)
                {
                    LayoutGroup lay = CreateModelLayoutGroup(layout, lfc, group.Name, group.Id, false);
                    if (lay != null)
                    {
                        lay.EffectFramePosX = group.EffectFramePosX;
                        lay.EffectFramePosY = group.EffectFramePosY;
                        lay.EffectFramePosZ = group.EffectFramePosZ;
                        lay.EffectFrameSizeX = group.EffectFrameSizeX;
                        lay.EffectFrameSizeY = group.EffectFrameSizeY;
                        lay.EffectFrameSizeZ = group.EffectFrameSizeZ;
                        lay.EffectFrameRotX = group.EffectFrameRotX;
                        lay.EffectFrameRotY = group.EffectFrameRotY;
                        lay.EffectFrameRotZ = group.EffectFrameRotZ;
                        List<LayoutElement> groupItems = new List<LayoutElement>(100);
                        foreach (IeLinkedLayoutItem link in group.LinkedLayoutItems)
                        {
                            // Links whose fixture was never created, for example because of an
                            // unknown device type, are left out of the group.
                            if (link?.LayoutItem?.LayoutItem != null)
                                groupItems.Add(link?.LayoutItem?.LayoutItem);
                        }
                        // Items go into the group before the auto-size flag is set below, so the
                        // flag is applied to the finished group.
                        ExchangeModelLayoutGroupItems(lay, groupItems.ToArray(), undoRedoItems);
                        lay.IsEffectFrameAutoSize = group.IsEffectFrameAutoSize;

                        if (!string.IsNullOrEmpty(group.OriginName))
                        { // some name translations by export tool extention

                            if (group.Name != group.OriginName)
                            { // entity was renamed from original group name.
                                // local import copy of the group!

                                LayoutGroup lgre1 = layout.GetGroupByName(group.OriginName);
                                // When the imported group had to be renamed, the same items are
                                // also added to the existing layout group that has the original
                                // name, provided its function class matches.
                                if ((lgre1 != null) && (lgre1.FunctionClass == lay.FunctionClass))
                                {
                                    ExchangeModelLayoutGroupItems(lgre1, groupItems.ToArray(), undoRedoItems);
                                }
                            }
                        }
                    }
                }

                // The wildcard group's auto-size flag is applied last for this type, after all
                // items and groups are in place.
                if (wcGroup != null)
                {
                    wcGroup.IsEffectFrameAutoSize = ieLayoutType.IsEffectFrameAutoSize;
                }

                _systemModel.EndUpdate(UpdateCallerType.System);
            }

            // Background elements, universes, controllers and DMX addresses share this final
            // update bracket.
            _systemModel.BeginUpdate(UpdateCallerType.System);

            // Background Items
            List<LayoutElement> backgroundItemsToAdd = new List<LayoutElement>();
            List<LayoutElement> backgroundLabelsToAdd = new List<LayoutElement>();
            // Images and labels are collected in separate lists, and each list is added with its
            // own undo entry. Other background item kinds are ignored.
            foreach (IeBackgroundItem item in ieData.Layout.BackgroundItems)
            {
                IeBackgroundImage imgBackgroundItem = item as IeBackgroundImage;
                if (imgBackgroundItem != null)
                {
                    // Imported images are created visible and unlocked, whatever state they had
                    // when exported.
                    var layouterImage = new LayoutImage(layout, item.Name, item.Comment, imgBackgroundItem.ImageData, item.Width, item.Height, item.Id, item.PosX, item.PosY, item.PosZ, item.RotZ, item.RotY, item.RotX)
                    {
                        IsVisible = true, IsLocked = false
                    };
                    backgroundItemsToAdd.Add(layouterImage);
                    continue;
                }
                IeBackgroundLabel labelBackgroundItem = item as IeBackgroundLabel;
                if (labelBackgroundItem != null)
                {
                    var layouterLabel = new LayoutLabel(layout, labelBackgroundItem.TextData, item.Comment, item.Width, item.Height, item.Id, item.PosX, item.PosY, item.PosZ, item.RotZ, item.RotY, item.RotX)
                    {
                        // Fonts
                        FontSize = labelBackgroundItem.FontSize,
                        HorizontalAlignment = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), labelBackgroundItem.HorizontalAlignment, true),
                        VerticalAlignment = (VerticalAlignment)Enum.Parse(typeof(VerticalAlignment), labelBackgroundItem.VerticalAlignment, true),
                        ForegroundColor = new ProPhotoColor(labelBackgroundItem.ForegroundColor),
                        BackgroundColor = new ProPhotoColor(labelBackgroundItem.BackgroundColor),
                        Font = labelBackgroundItem.Font,
                        FontStyle = (FontStyle)Enum.Parse(typeof(FontStyle), labelBackgroundItem.FontStyle, true),
                        FontStretch = (FontStretch)Enum.Parse(typeof(FontStretch), labelBackgroundItem.FontStretch, true),
                        FontWeight = (FontWeight)Enum.Parse(typeof(FontWeight), labelBackgroundItem.FontWeight, true),
                        IsVisible = true,
                        IsLocked = false
                    };
                    backgroundLabelsToAdd.Add(layouterLabel);
                }
            }
            // AddItems is called with true for background elements and with false for fixtures
            // above.
            if (backgroundItemsToAdd.Count > 0)
            {
                var uiTrailId2 = layout.AddItems(true, backgroundItemsToAdd.ToArray());
                undoRedoItems.Add(new UrAddUiElementItem(uiTrailId2));
                backgroundItemsToAdd.Clear();
            }
            if (backgroundLabelsToAdd.Count > 0)
            {
                var uiTrailId3 = layout.AddItems(true, backgroundLabelsToAdd.ToArray());
                undoRedoItems.Add(new UrAddUiElementItem(uiTrailId3));
                backgroundLabelsToAdd.Clear();
            }

            // Universes are created with their substituted IDs, so fixtures whose UniverseId went
            // through the same map find them in the address step below.
            List<Guid> universesAdded = new List<Guid>();
            foreach (IeDmxUniverse universe in ieData.DmxUniverses)
            {
                // The universe number only builds the bus name. The ID ties the bus to the
                // fixtures.
                IBus dmxBus = CreateDmxUniverse(universe.UniverseNo, universe.Id, universe.ChannelCount);
                if (dmxBus != null)
                    universesAdded.Add(dmxBus.ID);
            }
            if (universesAdded.Count > 0)
                undoRedoItems.Add(new UrAddBusItem(universesAdded.ToArray()));

            // Controller Items
            foreach (IeController controller in ieData.Controllers)
            {
                // The stored controller type name is resolved to a device type. Unresolved names
                // give null, and CreateSystemDeviceOfIeController skips them.
                CreateSystemDeviceOfIeController(_systemModel, GetSystemDeviceTypeForController(controller.DeviceType), controller.Id, controller.Name, undoRedoItems);
            }

            // DMX Addresses
            foreach (IeLayoutItemType ieLayoutType in ieData.Layout.LayoutItemTypes)
            {
                foreach (IeLayoutItem item in ieLayoutType.LayoutItems)
                {
                    // Runs last because it needs both the universes created above and the
                    // SystemDevice set on each item earlier. Only DMX families are handled.
                    if ((ieLayoutType.ItemFamily != LayoutItemFamily.DmxIntensity) &&
                        (ieLayoutType.ItemFamily != LayoutItemFamily.DmxColor) &&
                        (ieLayoutType.ItemFamily != LayoutItemFamily.DmxColorX))
                        continue;
                    var ieItem = item as IeDmxFixture;
                    if (ieItem == null)
                        continue;
                    // Fixtures whose universe bus does not exist or has no slave role stay
                    // unaddressed.
                    IBus dmxBus = _systemModel.GetBus(ieItem.UniverseId);
                    IBusRole busRole = dmxBus?.GetRole(DmxBus.SlaveRole);
                    if (busRole == null)
                        continue;
                    ISystemDevice systemDevice = item.SystemDevice;
                    if (systemDevice == null)
                        continue;
                    var busInterface = systemDevice.FindBusInterface(DmxSlaveBusInterface.Type.Name);
                    if (busInterface == null)
                        continue;
                    // Connects the fixture's DMX slave interface to the universe, then sets its
                    // start address from the file.
                    busInterface.BusConnection = busRole;

                    busInterface.SetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress, ieItem.StartAddress);
                }
            }

            _systemModel.EndUpdate(UpdateCallerType.System);

            // Unsubscribing and clearing the field end the recording of group additions for this
            // merge.
            layout.LayoutGroupsListChanged -= LayoutGroupsListChanged;
            _persistableUndoRedoItems = null;
        }

        /// <summary>
        /// Records an undo entry for a group the layout reports as added, but only while a merge is
        /// running and only for single-item Add notifications.
        /// </summary>
        private void LayoutGroupsListChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Multi-item adds, removals and resets are not recorded here.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add && e.NewItems.Count == 1 &&
                _persistableUndoRedoItems != null)
            {
                foreach (var addedLg in e.NewItems)
                {
                    LayoutGroup lg = addedLg as LayoutGroup;
                    if (lg != null)
                    {
                        _persistableUndoRedoItems?.Add(new UrAddLayoutGroupItem(lg.Layout.ID, lg.ID));
                    }
                }
            }
        }

        /// <summary>
        /// Maps a group's function class to the family used in the export data. Any class outside
        /// the five known ones gives None, which CreateExportDataFromModelLayout then handles.
        /// </summary>
        private LayoutItemFamily GetItemFamilyFromFunctionClass(IDeviceFunctionClass functionClass)
        {
            if (functionClass == IntensityFaderFuncSpec.Class)
                return LayoutItemFamily.DmxIntensity;
            if (functionClass == RgbFaderFuncSpec.Class)
                return LayoutItemFamily.DmxColor;
            if (functionClass == RgbwFaderFuncSpec.Class)
                return LayoutItemFamily.DmxColorX;
            if (functionClass == DaliBallastFuncSpec.Class)
                return LayoutItemFamily.DaliBallast;
            if (functionClass == DaliOsmInputFuncSpec.Class)
                return LayoutItemFamily.DaliInput;
            return LayoutItemFamily.None;
        }

        /// <summary>
        /// Inverse of GetItemFamilyFromFunctionClass. None and unknown values give null.
        /// </summary>
        private Torverex.Devices.Configuration.DeviceFunctionClass GetFunctionClassFromItemFamily(LayoutItemFamily family)
        {
            switch (family)
            {
                case LayoutItemFamily.DmxIntensity:
                    return IntensityFaderFuncSpec.Class;
                case LayoutItemFamily.DmxColor:
                    return RgbFaderFuncSpec.Class;
                case LayoutItemFamily.DmxColorX:
                    return RgbwFaderFuncSpec.Class;
                case LayoutItemFamily.DaliBallast:
                    return DaliBallastFuncSpec.Class;
                case LayoutItemFamily.DaliInput:
                    return DaliOsmInputFuncSpec.Class;
                case LayoutItemFamily.None:
                    break;
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Reads the DMX addressing of a device. Returns false only for a null device, and then all
        /// outputs stay at their defaults: Guid.Empty, an empty string and -1. A device without a
        /// slave interface or bus still returns true with those defaults.
        /// </summary>
        private static bool TryGetDeviceAddressInformation(ISystemDevice systemDevice, out Guid outUniverseBusId, out string outUniverseNumberString, out int outUniverseNumber, out int outAddress, out int outChannelCount)
        {
            outUniverseBusId = Guid.Empty;
            outUniverseNumberString = string.Empty;
            outUniverseNumber = -1;
            outChannelCount = -1;
            outAddress = -1;
            if (systemDevice == null)
                return false;

            var busInterface = systemDevice.FindBusInterface(DmxSlaveBusInterface.Type.Name);
            // A slave interface whose start address attribute cannot be read reports -1.
            if ((busInterface != null) && (busInterface.TryGetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress, out outAddress) == false))
                outAddress = -1;

            var bus = busInterface?.BusConnection?.Bus;
            if (bus != null)
            {
                outUniverseNumberString = bus.Name;
                outUniverseBusId = bus.ID;
                outChannelCount = bus.GetAttributeValue(DmxBus.AttributeChannels);
                // The universe number is parsed from the bus name. Example: a bus named "3" gives
                // 3, and when ParseIntFast reports failure the number is -1.
                if (!ParseStringUtility.ParseIntFast(outUniverseNumberString, out outUniverseNumber))
                    outUniverseNumber = -1;
            }
            return true;
        }

        /// <summary>
        /// Returns null without creating anything when there is no function class, which is the
        /// case for the None family.
        /// </summary>
        private LayoutGroup CreateModelLayoutGroup(Layout layout, IDeviceFunctionClass functionClass, string groupName, Guid id, bool isWildcardGroup)
        {
            if (functionClass == null)
                return null;
            var layoutGroup = _layoutModel.CreateGroup(layout, groupName, id, functionClass, isWildcardGroup);
            return layoutGroup;
        }

        /// <summary>
        /// Adds the given elements to the group by their layout indices and records the group for
        /// undo.
        /// </summary>
        private static void ExchangeModelLayoutGroupItems(LayoutGroup group, LayoutElement[] layoutItems, UndoRedoItems undoRedoItems)
        {
            if (group == null)
                return;

            // The elements are turned into indices of the group's own layout, so they must belong
            // to that layout.
            group.Add(group.Layout.LayoutElementsToIndices(layoutItems));

            undoRedoItems.Add(new UrAddLayoutGroupItem(group.Layout.ID, group.ID));
        }

        /// <summary>
        /// Creates a DMX bus named from the universe number and sets its channel count.
        /// </summary>
        private IBus CreateDmxUniverse(int universeNumber, Guid universeId, int channeCount)
        {
            var universe = CreateSystemBus(DmxBus.Type, "ENet-DMX-" + universeNumber, universeId);
            universe.SetAttributeValue(DmxBus.AttributeChannels, channeCount);
            // Counts above 512 mark the bus as Epix. Example: 1024 gives true, 512 gives false.
            universe.SetAttributeValue(DmxBus.AttributeIsEpix, channeCount > 512);
            
            return universe;
        }

        /// <summary>
        /// Creates a bus of the given type. An empty ID is replaced by a new GUID.
        /// </summary>
        private IBus CreateSystemBus(IBusType busType, string name, Guid uuid)
        {
            if (uuid == Guid.Empty)
                uuid = Guid.NewGuid();

            // When the bus type has a unique-name component, the name is replaced by its
            // suggestion. Example: "ENet-DMX-1" may come back changed if a bus of that name
            // exists.
            var uniqueNameComponent = _systemModel.FindUniqueNameComponent(busType);
            if (uniqueNameComponent != null)
                name = uniqueNameComponent.SuggestName(name, false);

            var systemBus = _systemModel.Create(busType, uuid, -1, name);
            
            return systemBus;
        }

        /// <summary>
        /// Creates a controller device with the imported ID and a unique name, records it for undo,
        /// and lets it create and record buses for its output ports.
        /// </summary>
        private static void CreateSystemDeviceOfIeController(ISystemModel systemModel, ISystemDeviceType deviceType, Guid uuid, string name, UndoRedoItems undoRedoItems)
        {
            // Controllers of unknown type or with an empty ID are skipped without an undo entry.
            if (deviceType == null || uuid == Guid.Empty)
                return;

            // Creating with a one-element ID array yields at most one device. Only the first is
            // renamed.
            ISystemDevice[] systemDevices = systemModel.Create(deviceType, new[] { uuid });
            if (systemDevices.Length == 0)
                return;

            var newName = name;
            var uniqueNameComponent = systemModel.FindUniqueNameComponent(deviceType);
            if (uniqueNameComponent != null)
                newName = uniqueNameComponent.SuggestName(name, false);

            systemDevices[0].Name = newName;
            undoRedoItems.Add(new UrAddControllerItem(uuid));
            
            // iterate interfaces to find interfaces of Type DMX Master or DALI line output
            foreach (var busInterfaceDescriptor in deviceType.BusInterfaces)
            {
                // The port assignment runs once if the type has any DMX master or DALI line output
                // interface descriptor, whichever comes first.
                if (busInterfaceDescriptor.Type == DmxMasterBusInterface.Type ||
                    busInterfaceDescriptor.Type == DaliLineOutputBusInterface.Type)
                {
                    // lineNo is passed by reference and shared across the created devices, so
                    // numbering goes on from one device to the next.
                    int lineNo = 0;
                    foreach (ISystemDevice systemDevice in systemDevices)
                    {
                        var newBuses = systemDevice.AssignUniversesToPorts(ref lineNo);
                        List<Guid> busDevicesAdded = new List<Guid>();
                        foreach (var bus in newBuses)
                            busDevicesAdded.Add(bus.ID);

                        // Only non-empty sets of new buses get an undo entry.
                        if (busDevicesAdded.Count > 0)
                            undoRedoItems.Add(new UrAddBusItem(busDevicesAdded.ToArray()));
                    }
                    // Leaves after the first matching descriptor, so universes are not assigned
                    // twice for types with several output interfaces.
                    break;
                }
            }
        }
         
        /// <summary>
        /// Resolves the controller type name stored in the file. nameof yields each class's simple
        /// name, so the stored string must equal it exactly. Any other string gives null.
        /// </summary>
        private static ISystemDeviceType GetSystemDeviceTypeForController(string deviceType)
        {
             switch (deviceType)
            {
                case nameof(SymphonyDmxNodeType):
                    return SymplNodeTypes.SymplDmx;
                case nameof(SymphonyEpixNodeType):
                    return SymplNodeTypes.SymplEpix;
                case nameof(SymphonyProDmxNodeType):
                    return SymplNodeTypes.SymplProDmx;
                case nameof(SymphonyProEpixNodeType):
                    return SymplNodeTypes.SymplProEpix;
                case nameof(SymphonyEssentialNodeType):
                    return SymplNodeTypes.SymplEssential;
                case nameof(SymphonyEssential2NodeType):
                    return SymplNodeTypes.SymplEssential2;
                case nameof(SymphonyPureNodeType):
                    return SymplNodeTypes.SymplPure;
                case nameof(SymphonyBridgeNodeType):
                    return SymplNodeTypes.SymplBridge;
                case nameof(SymphonyFastDmxNodeType):
                    return SymplNodeTypes.SymplFastDmx;
                case nameof(SymphonyPixelNodeType):
                    return SymplNodeTypes.SymplPixel;
                case nameof(Lce2Type):
                    return TiUsbInterfaceTypes.Lce2;
                case nameof(Lce3Type):
                    return TiUsbInterfaceTypes.Lce3;
                case nameof(eNetControllerType):
                    return LegacyENetControllerTypes.ButlerClassic;
                case nameof(eNetControllerXtType):
                    return LegacyENetControllerTypes.ButlerXt;
                case nameof(eNetController2XtType):
                    return LegacyENetControllerTypes.ButlerXt2;
                case nameof(eNetControllerS2Type):
                    return LegacyENetControllerTypes.ButlerS2;
                case nameof(eNetControllerProType):
                    return LegacyENetControllerTypes.ButlerPro;
                case nameof(eNetControllerProEpixType):
                    return LegacyENetControllerTypes.ButlerProepix;
                case nameof(Eth2DaliType):
                    return LegacyENetControllerTypes.Eth2Dali;
            }
            return null;
        }

        /// <summary>
        /// Copies the deserialized data into ieDataDeviceToggle with every ID passed through the
        /// undo list's substitution map. Repeated IDs therefore keep pointing at the same new
        /// object. Group names are made unique against the target layout. Returns false on null
        /// arguments or differing dimensions.
        /// </summary>
        private static bool ConvertForeignToInternIeData(ref IeData ieDataDeviceToggle, ref IeData ieDataTarget, ref IeData ieData, UndoRedoItems undoRedoItems)
        {
            if (ieDataDeviceToggle == null || ieDataTarget == null || ieData == null || undoRedoItems == null)
            {
                return false;
            }

            // check incompatible dimensions

            if (ieDataTarget.Layout.Dimensions != ieData.Layout.Dimensions)
            {
                // The message is chosen by the target's dimension value. Nothing is copied when
                // the dimensions differ.
                ILog logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
                logger?.Error(ieDataTarget.Layout.Dimensions == 2 ? "The import file is from a version 2.5D show and is incompatible with your current version 2.5D show!" : "The import file is from a version 2.0 show and is incompatible with your current version 2.0 show!");

                return false;
            }

            // outLayout is built, toLayout describes the destination, and inLayout is the file's
            // content.
            IeLayout outLayout = ieDataDeviceToggle.Layout;
            IeLayout toLayout = ieDataTarget.Layout;
            IeLayout inLayout = ieData.Layout;

            // The output layout takes the target's name and ID unchanged, not substituted ones.
            outLayout.Name = toLayout.Name; // name layout
            outLayout.Id = toLayout.Id;

            // layout items types
            foreach (IeLayoutItemType toLayoutType in inLayout.LayoutItemTypes)
            {
                // The loop variable already comes from inLayout, so inLayoutType is the same
                // family's type from the file. outLayoutType is the matching empty bucket in the
                // output.
                IeLayoutItemType outLayoutType = outLayout.LayoutItemTypes.GetLayoutItemType(toLayoutType.ItemFamily);
                IeLayoutItemType inLayoutType = inLayout.LayoutItemTypes.GetLayoutItemType(toLayoutType.ItemFamily);
                if (outLayoutType == null || inLayoutType == null) continue;
                // The type's ID is substituted even when it has no items.
                outLayoutType.Id = GetSubstitutedUuid(inLayoutType.Id, undoRedoItems.SubstitutedIds);
                outLayoutType.Name = inLayoutType.Name;
                // The effect frame is copied only for types that have items, so empty types keep
                // the output's defaults.
                if (inLayoutType.LayoutItems.Count > 0)
                {
                    outLayoutType.EffectFramePosX = inLayoutType.EffectFramePosX;
                    outLayoutType.EffectFramePosY = inLayoutType.EffectFramePosY;
                    outLayoutType.EffectFramePosZ = inLayoutType.EffectFramePosZ;
                    outLayoutType.EffectFrameSizeX = inLayoutType.EffectFrameSizeX;
                    outLayoutType.EffectFrameSizeY = inLayoutType.EffectFrameSizeY;
                    outLayoutType.EffectFrameSizeZ = inLayoutType.EffectFrameSizeZ;
                    outLayoutType.EffectFrameRotX = inLayoutType.EffectFrameRotX;
                    outLayoutType.EffectFrameRotY = inLayoutType.EffectFrameRotY;
                    outLayoutType.EffectFrameRotZ = inLayoutType.EffectFrameRotZ;
                    outLayoutType.IsEffectFrameAutoSize = inLayoutType.IsEffectFrameAutoSize;
                }

                // layout items
                foreach (IeLayoutItem inLayoutItem in toLayoutType.LayoutItems)
                {
                    // Only DMX fixtures are carried over. Other item kinds in the file are
                    // dropped.
                    IeDmxFixture dmxFixture = inLayoutItem as IeDmxFixture;
                    if (dmxFixture != null)
                    {
                        // Fixture ID and universe ID share one map. Example: universe U mapped to
                        // V here is also mapped to V where the universe itself is copied below, so
                        // the fixture still finds its bus.
                        IeDmxFixture outLayoutItem = (IeDmxFixture)dmxFixture.ShallowCopy(null);
                        outLayoutItem.Id = GetSubstitutedUuid(dmxFixture.Id, undoRedoItems.SubstitutedIds);
                        outLayoutItem.UniverseId = GetSubstitutedUuid(dmxFixture.UniverseId, undoRedoItems.SubstitutedIds);
                        outLayoutType.LayoutItems.Add(outLayoutItem);
                    }
                }

                // layout groups
                foreach (IeLayoutGroup inGroup in toLayoutType.LayoutGroups)
                {
                    IeLayoutGroup outLayoutGroup = (IeLayoutGroup)inGroup.ShallowCopy(null);
                    // groupOld is looked up by name in the file's own type, so it records the name
                    // the group had before renaming below.
                    IeLayoutGroup groupOld = inLayoutType.GetLayoutGroupByName(inGroup.Name);
                    outLayoutGroup.Id = GetSubstitutedUuid(inGroup.Id, undoRedoItems.SubstitutedIds);
                    // Names are checked against the target layout and against groups already added
                    // to the output. Example: with "Front" present, an imported "Front" becomes
                    // "Front 1".
                    outLayoutGroup.Name = MakeUniqueLayoutGroupNameFromLayouts(outLayoutGroup.Name, toLayout, outLayout);
                    outLayoutType.LayoutGroups.Add(outLayoutGroup);
                    // MergeIeDataToModelLayout uses OriginName to add the items to the existing
                    // group that carries the original name too.
                    if (groupOld != null) outLayoutGroup.OriginName = groupOld.Name;

                    foreach (IeLinkedLayoutItem inLink in inGroup.LinkedLayoutItems)
                    {
                        IeLinkedLayoutItem outLink = (IeLinkedLayoutItem)inLink.ShallowCopy(null);
                        // Link IDs go through the same map as fixture IDs. Example: fixture ID A
                        // becomes B, and a link with ID A also becomes B, so the link keeps
                        // pointing at the copied fixture.
                        outLink.Id = GetSubstitutedUuid(inLink.Id, undoRedoItems.SubstitutedIds);
                        outLayoutGroup.LinkedLayoutItems.Add(outLink);
                    }
                }
            }

            // background items
            foreach (IeBackgroundItem backGroundItem in inLayout.BackgroundItems)
            {
                // Background items are shallow copied with new IDs, whatever their kind.
                IeBackgroundItem bgItem = (IeBackgroundItem)backGroundItem.ShallowCopy(null);
                bgItem.Id = GetSubstitutedUuid(backGroundItem.Id, undoRedoItems.SubstitutedIds);
                outLayout.BackgroundItems.Add(bgItem);
            }

            // dmx universes
            foreach (IeDmxUniverse universe in ieData.DmxUniverses)
            {
                IeDmxUniverse outUniverse = (IeDmxUniverse)universe.ShallowCopy(null);
                // Universe IDs map the same way as the fixtures' UniverseId values.
                outUniverse.Id = GetSubstitutedUuid(universe.Id, undoRedoItems.SubstitutedIds);
                ieDataDeviceToggle.DmxUniverses.Add(outUniverse);
            }

            // controllers and controller buses
            foreach (IeController controller in ieData.Controllers)
            {
                IeController outController = null;
                // IP controllers are copied as their own type so their extra data is kept by
                // ShallowCopy.
                IeIpController ipController = controller as IeIpController;
                if (ipController != null)
                {
                    outController = (IeIpController)ipController.ShallowCopy(null);
                }
                else
                {
                    outController = (IeController)controller.ShallowCopy(null);
                }

                if (outController != null)
                {
                    // A controller without an ID gets a new GUID that is not stored in the
                    // substitution map.
                    outController.Id = controller.Id == Guid.Empty ? Guid.NewGuid() : GetSubstitutedUuid(controller.Id, undoRedoItems.SubstitutedIds);
                    foreach (IeControllerBus inBus in controller.Buses)
                    {
                        IeControllerBus outBus = (IeControllerBus)inBus.ShallowCopy(null);
                        outBus.Id = GetSubstitutedUuid(inBus.Id, undoRedoItems.SubstitutedIds);
                        outController.Buses.Add(outBus);
                    }
                    // Controllers left without buses are disposed instead of imported.
                    if (outController.Buses.Count > 0)
                    {
                        ieDataDeviceToggle.Controllers.Add(outController);
                    }
                    else
                    {
                        outController?.Dispose();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Copies each link of inGroup into outLayoutGroup with its ID passed through the
        /// substitution map, the same steps ConvertForeignToInternIeData performs inline.
        /// </summary>
        private static void CopyLinkedLayoutItems(IeLayoutGroup outLayoutGroup, IeLayoutGroup inGroup, UndoRedoItems undoRedoItems)
        {
            foreach (IeLinkedLayoutItem inLink in inGroup.LinkedLayoutItems)
            {
                IeLinkedLayoutItem outLink = (IeLinkedLayoutItem)inLink.ShallowCopy(null);
                outLink.Id = GetSubstitutedUuid(inLink.Id, undoRedoItems.SubstitutedIds);
                outLayoutGroup.LinkedLayoutItems.Add(outLink);
            }
        }

        /// <summary>
        /// Returns the replacement recorded for id, creating and storing a new GUID on first sight.
        /// Example: the first call for A stores A to B, and every later call for A returns B.
        /// Guid.Empty is mapped like any other key.
        /// </summary>
        private static Guid GetSubstitutedUuid(Guid id, Dictionary<Guid, Guid> substitutedIds)
        {
            Guid outGuid;
            if (substitutedIds.TryGetValue(id, out outGuid))
            {
                return outGuid;
            }
            outGuid = Guid.NewGuid();
            substitutedIds.Add(id, outGuid);
            return outGuid;
        }

        /// <summary>
        /// Returns name if unused in either layout. Otherwise it tries name plus " 1", " 2" and so
        /// on. Example: with "Stage" and "Stage 1" taken, the result is "Stage 2".
        /// </summary>
        private static string MakeUniqueLayoutGroupNameFromLayouts(string name, IeLayout outLayout, IeLayout inLayout = null)
        {
            HashSet<string> existingNames = new HashSet<string>();
            CollectExistingNamesFromLayouts(existingNames, outLayout, inLayout);

            int number = 1;
            string candiName = name;
            // Item type names count as taken too, so a group cannot take the name of an item type.
            while (existingNames.Contains(candiName))
            {
                candiName = name + " " + number.ToString();
                number++;
            }

            return candiName;
        }

        /// <summary>
        /// Adds the names of both layouts to nameSet, skipping a null layout.
        /// </summary>
        private static void CollectExistingNamesFromLayouts(HashSet<string> nameSet, IeLayout layout1, IeLayout layout2 = null)
        {
            if (layout1 != null)
            {
                CollectExistingNamesFromLayout(nameSet, layout1);
            }
            
            if (layout2 != null)
            {
                CollectExistingNamesFromLayout(nameSet, layout2);
            }
        }

        /// <summary>
        /// Collects every item type name and every group name of one layout. The HashSet drops
        /// duplicates.
        /// </summary>
        private static void CollectExistingNamesFromLayout(HashSet<string> nameSet, IeLayout layout)
        {
            foreach (IeLayoutItemType toLayoutType in layout.LayoutItemTypes)
            {
                nameSet.Add(toLayoutType.Name);
                foreach (IeLayoutGroup group in toLayoutType.LayoutGroups)
                {
                    nameSet.Add(group.Name);
                }
            }
        }

        /// <summary>
        /// Shallow copies a layout's name, ID, items, groups, group links and background items into
        /// another. No IDs are changed. Returns false when either layout is null.
        /// </summary>
        private static bool ShallowCopyLayoutToFrom(IeLayout layoutTo, IeLayout layoutFrom)
        {
            if (layoutTo == null || layoutFrom == null)
            {
                return false;
            }

            layoutTo.Name = layoutFrom.Name;
            layoutTo.Id = layoutFrom.Id;

            // layout items types
            foreach (IeLayoutItemType fromLayoutType in layoutFrom.LayoutItemTypes)
            {
                // Item types whose family has no bucket in the destination are skipped with all
                // their items and groups.
                IeLayoutItemType toLayoutType = layoutTo.LayoutItemTypes.GetLayoutItemType(fromLayoutType.ItemFamily);
                if (toLayoutType != null)
                {
                    // layout items
                    foreach (IeLayoutItem item in fromLayoutType.LayoutItems)
                    {
                        // Items are appended, so content already in the destination stays.
                        toLayoutType.LayoutItems.Add((IeLayoutItem)item.ShallowCopy(null));
                    }

                    // groups
                    foreach (IeLayoutGroup group in fromLayoutType.LayoutGroups)
                    {
                        IeLayoutGroup group_to = (IeLayoutGroup)group.ShallowCopy(null);
                        toLayoutType.LayoutGroups.Add(group_to);

                        // linked Layout Items
                        foreach (IeLinkedLayoutItem item in group.LinkedLayoutItems)
                        {
                            group_to.LinkedLayoutItems.Add((IeLinkedLayoutItem)item.ShallowCopy(null));
                        }
                    }
                }
            }

            // background items
            foreach (IeBackgroundItem fromBackGroundItem in layoutFrom.BackgroundItems)
            {
                layoutTo.BackgroundItems.Add((IeBackgroundItem)fromBackGroundItem.ShallowCopy(null));
            }

            return true;
        }
    }
}
