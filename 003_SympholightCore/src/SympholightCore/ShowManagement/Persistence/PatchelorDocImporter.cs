/*
 * Reads an XML patch document whose root element is "Patchelor" and turns its Layout, Network and
 * Config sections into persistent system, layout and (optionally) wire models. These models are
 * handed to the show file manager as one show file. Import runs the steps in a fixed order.
 * Layouts come first: each resolved fixture adds a device, a layout item and a bus-role connection
 * keyed by universe id. The Network section then gives a per-universe value map. Config creates
 * controller devices that take over the collected connections per universe. Wires between linked
 * pixels are built last from maps filled during the layout pass.
 */
#define TRACE
namespace SympholightCore.ShowManagement.Persistence
{
    using Autofac;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Text.RegularExpressions;
    using System.Windows.Media;
    using System.Xml;

    using Torverex.Base.Data.Arrangement;
    using Torverex.Contracts.Internal.ShowManagement.Persistence;
    using Torverex.Devices.Arrangement;
    using Torverex.Devices.Configuration;
    using Torverex.Devices.Configuration.Descriptors;
    using Torverex.Devices.Contracts.Internal.Configuration;
    using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
    using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
    using Torverex.Devices.Contracts.Internal.Configuration.Types;
    using Torverex.Devices.Description;
    using Torverex.Devices.Interfaces.Dmx.Topology;
    using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
    using Torverex.Devices.Interfaces.Protocols.TiUsb.Topology;
    using Torverex.OldRenderEngine;
    using Torverex.OldRenderEngine.Rendering.Faders;
    using Torverex.Scripting.Compatibility;

    using SympholightCore.ShowManagement.Persistence.LayoutModel;
    using SympholightCore.ShowManagement.Persistence.SystemModel;
    using SympholightCore.ShowManagement.Persistence.WireModel;

    using Guid = System.Guid;
    using KeyValuePair = System.Collections.Generic.KeyValuePair<uint, System.Guid>;

    using log4net;
    using log4net.Core;

    using LoadResult = SympholightCore.ShowManagement.Persistence.LoadShowResult;

    /// <summary>
    /// Converts one patch file per Import call. The maps filled by Initialize are fixed after
    /// construction. unknownTypes is never cleared, so it keeps growing over every Import call on
    /// the same instance.
    /// </summary>
    public class PatchelorDocImporter : IPatchelorDocImporter
    {
        /// <summary>
        /// The live system model. ImportLayoutFixture uses it, through this., to resolve fixture
        /// types, and Import uses it to stamp the system and layout model versions. Several private
        /// methods take a ref parameter of the same name that hides this field.
        /// </summary>
        private readonly ISystemModel systemModel;
        private readonly Torverex.Devices.Arrangement.LayoutModel layoutModel;
        /// <summary>
        /// Receives the finished PersistentShowFile; its ImportPatch result becomes Import's return
        /// value.
        /// </summary>
        private readonly IShowFileManager FileManager;
        /// <summary>
        /// Written through Log for per-item warnings and errors during the conversion.
        /// </summary>
        private readonly ILog Logger = LogManager.GetLogger(
            "Logger",
            "PatchelorDocImporter"
        );

        /// <summary>
        /// Used only for the single summary warning with the count of unimportable fixture types.
        /// </summary>
        private readonly ILog Debugger = LogManager.GetLogger(
            "Debugger",
            "PatchelorDocImporter"
        );

        /// <summary>
        /// Fixture name mapped to the set of revision names (the "Name" attribute) that could not
        /// be resolved to a device type with a function class. Each name/revision pair is stored
        /// once, however many fixtures use it.
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> unknownTypes =
            new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// Maps the raw "Model" attribute of a Config child to a device type. A controller whose
        /// model string is not a key here is skipped entirely.
        /// </summary>
        private Dictionary<string, ISystemDeviceType> modelTypeMap;

        /// <summary>
        /// Device types whose controllers count as isSympl. For these, CreateBusConnection builds
        /// port names as "&lt;interface&gt;-n" instead of "&lt;interface&gt; Output n".
        /// </summary>
        private readonly HashSet<ISystemDeviceType> pixelTypes =
            new HashSet<ISystemDeviceType>();

        /// <summary>
        /// Type names that CreateBusConnection treats as pixel devices. Such a device gets an extra
        /// port bus interface, and its connection is always extended.
        /// </summary>
        private readonly HashSet<String> pixelTypesNames =
            new HashSet<String>();

        /// <summary>
        /// Keyed by the raw Model attribute, not by the type name. The value is written in decimal
        /// as the text before the first "::" of the IPv6 attribute; models without an entry keep
        /// the default text.
        /// </summary>
        private Dictionary<String, ushort> symplFXDefaultLengths;
        /// <summary>
        /// Device type name mapped to the interface name used in CreateBusConnection. A matching
        /// entry replaces the "Mode"/"EPIC" choice for that device's port names.
        /// </summary>
        private readonly Dictionary<String, String> modelHeader =
            new Dictionary<String, String>();
        
        public PatchelorDocImporter(
            ISystemModel systemModel,
            Torverex.Devices.Arrangement.LayoutModel layoutModel,
            IShowFileManager showFileManager
        )
        {
            this.systemModel = systemModel;
            this.layoutModel = layoutModel;
            this.FileManager = showFileManager;
            // Fills the lookup maps. The constructor calls it so they exist before any Import
            // call.
            Initialize();
        }

        /// <summary>
        /// Device type names for which GetPortName puts a space between the interface name and the
        /// port number. It is compared against device.Type, which holds the type name.
        /// </summary>
        private static HashSet<string> symplGeneration1 =
            new HashSet<string>
            {
                "Symphony",
                "Symphony Essential",
                "Symphony Essential (MK1)",
                "Butler Essential",
                "Symphony DMX",
                "Symphony DMX (MK1)",
                "Butler S",
                "Butler Pro",
                "Symphony Pro DMX",
                "Symphony Pro DMX (MK1)",
                "Symphony Pro EPIX",
                "Symphony Pro EPIX (MK1)",
                "Symphony Octane",
                "Symphony Octane (MK1)",
                "Symphony EPIX",
                "Symphony EPIX (MK1)",
                "Symphony Pure"
            };

        /// <summary>
        /// Returns NotFound without reading anything when the file does not exist. Otherwise it
        /// returns whatever ImportPatch reports, even when some fixtures could not be resolved.
        /// Malformed XML makes XmlDocument.Load throw, and that exception leaves Import.
        /// </summary>
        public LoadResult Import(string path, bool importWires = false)
        {
            if(!File.Exists(path))
            {
                return LoadResult.NotFound;
            }
            
            // Keys come from each Network child's "Universe" attribute and values from its "UniID"
            // attribute. CreateBusConnection looks this map up by universe id and uses the value
            // as the channel count.
            var universeMap = new Dictionary<uint, uint>();
            // Fixture ID mapped to the Guid of the device created for it. ImportLayoutFixture
            // removes an ID when it is seen a second time.
            var lastPixelDevMap = new Dictionary<uint, Guid>();
            // LinkedTo value mapped to the ID of the fixture that named it, so a walk can go from
            // a fixture to the one linked after it.
            var linkedMap = new Dictionary<uint, uint>();
            // Fixtures without a LinkedTo value, each paired with its layout ID. These are the
            // start points for ImportPixelWires.
            var lastPixelWires = new List<KeyValuePair>();
            var sysModel = new PersistentSystemModel();
            var layModel = new PersistentLayoutModel();
            var wireModel = new PersistentWireModel();
            
            // The import methods add to these lists directly, so they must exist before any of
            // them runs.
            wireModel.Chains = new List<PersistentChain>();
            wireModel.Wires = new List<PersistentWire>();
            sysModel.Devices = new List<PersistentSystemModelDevice>();
            sysModel.BusConnections = new List<PersistentSystemModelBusConnection>();
            layModel.Layouts = new List<PersistentLayout>();

            var busDoc = new XmlDocument();
            // With no resolver, external entities or DTDs named in the file are not loaded while
            // parsing.
            busDoc.XmlResolver = null;
            busDoc.Load(path);
            var root = busDoc.DocumentElement;

            XmlNode nodeConfig = null;
            XmlNode nodeNetwork = null;
            XmlNode nodeLayout = null;

            // If the root is missing or has another name, all three section nodes stay null. Every
            // import step then returns at once, and an empty show file still goes to ImportPatch.
            if(root != null && root.Name == "Patchelor")
            {
                // Only direct children are checked. If a section appears more than once, the last
                // one wins.
                foreach(XmlNode musicalTypeLine in root.ChildNodes)
                {
                    var nodeName = musicalTypeLine.Name;

                    switch(nodeName)
                    {
                        case "Config":
                            nodeConfig = musicalTypeLine;
                            break;

                        case "Network":
                            nodeNetwork = musicalTypeLine;
                            break;

                        case "Layout":
                            nodeLayout = musicalTypeLine;
                            break;
                    }
                }
            }

            // Universe id mapped to the DMX-slave connections of the layout fixtures on that
            // universe. ImportLayouts fills it and ImportNetworkbus drains it.
            var busRoleConnections = new Dictionary<uint, List<PersistentSystemModelBusRoleConnection>>();

            {
                // Must come before ImportNetworkbus. Controllers can only attach fixture
                // connections that this pass has already collected per universe; without it, every
                // controller would get no bus connections.
                ImportLayouts(
                    nodeLayout,
                    ref sysModel,
                    ref layModel,
                    ref busRoleConnections,
                    ref lastPixelDevMap,
                    ref linkedMap,
                    ref lastPixelWires
                );

                // Built before ImportNetworkbus because CreateBusConnection reads the per-universe
                // value from this map.
                EstablishUniverseMapping(nodeNetwork, ref universeMap);

                ImportNetworkbus(
                    nodeConfig,
                    ref sysModel,
                    ref universeMap,
                    ref busRoleConnections
                );
            }

            // Uses the maps filled in ImportLayouts, so it can only run after the layout pass.
            if(importWires)
            {
                ImportPixelWires(
                    ref lastPixelDevMap,
                    ref linkedMap,
                    ref wireModel, 
                    ref lastPixelWires
                );
            }

            // The system and layout versions are taken from readers over the live models. The wire
            // model version is fixed.
            var systemReader = new PersistentModelReader(systemModel);
            sysModel.Version = systemReader.GetPersistentModelVersion();
            
            var layoutReader = new SympholightCore.Arrangement.PersistentLayoutModelReader(layoutModel, systemModel);
            layModel.Version = layoutReader.GetPersistentModelVersion();
            wireModel.Version = 2;

            var result = new PersistentShowFile();
            result.Models = new List<PersistentModel>();
            result.Models.Add(sysModel);
            result.Models.Add(layModel);
            
            // The wire model is part of the show file only when wires were requested, matching the
            // ImportPixelWires call above.
            if(importWires)
            {
                result.Models.Add(wireModel);
            }

            var loadResult = FileManager.ImportPatch(result);

            // Runs after ImportPatch, so these warnings never change the returned result.
            if(unknownTypes.Count > 0)
            {
                var missingDevices = 0;

                // Each fixture name/revision pair counts once. For example, five fixtures of one
                // unknown type with one revision, plus one of another type, give missingDevices =
                // 2.
                foreach(var aPair in unknownTypes)
                {
                    var deviceType = aPair.Key;
                    
                    foreach(var aModel in aPair.Value)
                    {
                        Log(Level.Warn, $"The fixture \"{deviceType}\" with model \"{aModel}\" is not known to Sympholight.");
                        missingDevices++;
                    }
                }

                // With 1 the text reads "1 Device"; with 2 it reads "2 Devices".
                Debugger.Warn($"Can not import {missingDevices} Device{(missingDevices > 1 ? "s" : "")}");
            }

            return loadResult;
        }

        /// <summary>
        /// Several model strings map to the same legacy controller type, so two spellings of one
        /// model import alike. pixelTypes, pixelTypesNames and modelHeader are keyed by type (or
        /// type name), while symplFXDefaultLengths is keyed by the raw model string.
        /// </summary>
        private void Initialize()
        {
            modelTypeMap = new Dictionary<String, ISystemDeviceType>();
            modelTypeMap["ButlerEssential"] = LegacyENetControllerTypes.ButlerClassic;
            modelTypeMap["ButlerDMX"] = LegacyENetControllerTypes.ButlerXt;
            modelTypeMap["ButlerDMX2"] = LegacyENetControllerTypes.ButlerXt2;
            modelTypeMap["ButlerDMXS2"] = LegacyENetControllerTypes.ButlerS2;
            modelTypeMap["SymphonyEssential"] = LegacyENetControllerTypes.ButlerClassic;
            modelTypeMap["SymphonyDMX"] = LegacyENetControllerTypes.ButlerXt;
            modelTypeMap["SymphonyDMX2"] = LegacyENetControllerTypes.ButlerXt2;
            modelTypeMap["SymphonyDMXS2"] = LegacyENetControllerTypes.ButlerS2;
            modelTypeMap["Pro"] = LegacyENetControllerTypes.ButlerPro;
            modelTypeMap["EPIX"] = LegacyENetControllerTypes.ButlerProepix;
            modelTypeMap["PixelOne"] = TiUsbInterfaceTypes.Lce2;
            modelTypeMap["Symphony Essential"] = SymplNodeTypes.SymplEssential;
            modelTypeMap["Symphony Essential (MK1)"] = SymplNodeTypes.SymplEssential2;
            modelTypeMap["Symphony Pure"] = SymplNodeTypes.SymplPure;
            modelTypeMap["Symphony DMX"] = SymplNodeTypes.SymplDmx;
            modelTypeMap["Symphony Pro DMX"] = SymplNodeTypes.SymplProDmx;
            modelTypeMap["Symphony EPIX"] = SymplNodeTypes.SymplEpix;
            modelTypeMap["Symphony Pro EPIX"] = SymplNodeTypes.SymplProEpix;
            pixelTypes.Add(SymplNodeTypes.SymplEssential);
            pixelTypes.Add(SymplNodeTypes.SymplEssential2);
            pixelTypes.Add(SymplNodeTypes.SymplPure);
            pixelTypes.Add(SymplNodeTypes.SymplFastDmx);
            pixelTypes.Add(SymplNodeTypes.SymplDmx);
            pixelTypes.Add(SymplNodeTypes.SymplProDmx);
            pixelTypes.Add(SymplNodeTypes.SymplEpix);
            pixelTypes.Add(SymplNodeTypes.SymplProEpix);
            pixelTypesNames.Add(LegacyENetControllerTypes.ButlerProepix.Name);
            pixelTypesNames.Add(SymplNodeTypes.SymplEpix.Name);
            pixelTypesNames.Add(SymplNodeTypes.SymplProEpix.Name);
            modelHeader[SymplNodeTypes.SymplEssential2.Name] = "Graphics2";
            modelHeader[SymplNodeTypes.SymplFastDmx.Name] = "Graphics2";
            modelHeader[SymplNodeTypes.SymplPixel.Name] = "Graphics2";
            modelHeader[LegacyENetControllerTypes.ButlerProepix.Name] = "EPIC";
            symplFXDefaultLengths = new Dictionary<string, ushort>();
            symplFXDefaultLengths["Symphony Essential"] = 531;
            symplFXDefaultLengths["Symphony Essential (MK1)"] = 283;
            symplFXDefaultLengths["Symphony Pure"] = 27;
            symplFXDefaultLengths["LegacyController.ButlerPRO"] = 2067;
            symplFXDefaultLengths["Symphony DMX"] = 1;
            symplFXDefaultLengths["Symphony Pro DMX"] = 19;
            symplFXDefaultLengths["Symphony EPIX"] = 257;
            symplFXDefaultLengths["Symphony Pro EPIX"] = 257;
        }

        /// <summary>
        /// Walks each chain from its start fixture through linkedMap and records a wire between
        /// every pair of consecutive devices. Example: fixture 1 has no LinkedTo, fixture 2 has
        /// LinkedTo=1 and fixture 3 has LinkedTo=2. Then linkedMap is {1:2, 2:3}, the walk makes
        /// wires dev1→dev2 and dev2→dev3, and it stops at 3 because nothing links to it.
        /// </summary>
        private void ImportPixelWires(
            ref Dictionary<uint,Guid> lastPixelDevMap,
            ref Dictionary<uint,uint> linkedMap,
            ref PersistentWireModel wireModel,
            ref List<KeyValuePair> lastPixelWires
        )
        {
            foreach(var aInfo in lastPixelWires)
            {
                // Every start point gets its own chain id, and all wires found from it share that
                // id.
                var chainId = Guid.NewGuid();
                var atBegin = false;
                var currPixelIndex = aInfo.Key;
                Guid lastPixelDevID; 

                // A start ID missing here (for example, removed as a duplicate) only logs a
                // warning, and the walk continues with an empty id as the first source.
                if(!lastPixelDevMap.TryGetValue(currPixelIndex, out lastPixelDevID))
                {
                    Log(Level.Warn, "Problem! Could not query lastPixel.");
                }
                // Keeps the start device for StartWire, because lastPixelDevID moves along the
                // chain.
                Guid lastPixelDev = lastPixelDevID;

                // uint.MaxValue is the end marker. Both exits below set it and also break.
                while(currPixelIndex != uint.MaxValue)
                {
                    uint nextPixelIndex;
                    if(linkedMap.TryGetValue(currPixelIndex, out nextPixelIndex))
                    {
                        Guid nextPixelDev = Guid.Empty;

                        // If the next fixture has no device (its ID was a duplicate), the chain
                        // ends here. Wires already created stay in the model.
                        if(!lastPixelDevMap.TryGetValue(nextPixelIndex, out nextPixelDev))
                        {
                            Log(Level.Warn, "Problem! Could not find next pixel.");
                            currPixelIndex = uint.MaxValue;
                            break;
                        }

                        var wire = new PersistentWire
                        {
                            Chain = chainId,
                            ID = Guid.NewGuid(),
                            Source = lastPixelDevID,
                            Target = nextPixelDev
                        };

                        wireModel.Wires.Add(wire);
                        // Marks that at least one wire exists, so a chain made of a single fixture
                        // adds no PersistentChain.
                        atBegin = true;
                        currPixelIndex = nextPixelIndex;
                        // The target of this wire becomes the source of the next one.
                        lastPixelDevID = nextPixelDev;
                    }
                    else
                    {
                        currPixelIndex = uint.MaxValue;
                        break;
                    } 
                }

                if(atBegin)
                {
                    // StartWire holds the device Guid of the chain's first fixture, and Layout
                    // holds the layout the start fixture was found in.
                    wireModel.Chains.Add(
                        new PersistentChain
                        {
                            ID = chainId,
                            Layout = aInfo.Value,
                            StartWire = lastPixelDev
                        }
                    );
                }


            }
        }

        /// <summary>
        /// Treats each element child of the Layout section as one layout. Comments and other
        /// non-element children are logged as errors and skipped. A null section does nothing.
        /// </summary>
        private void ImportLayouts(
            XmlNode nodeLayout,
            ref PersistentSystemModel systemModel,
            ref PersistentLayoutModel layoutModel,
            ref Dictionary<uint, List<PersistentSystemModelBusRoleConnection>> busRoleConnections,
            ref Dictionary<uint, Guid> lastPixelDevMap,
            ref Dictionary<uint, uint> linkedMap,
            ref List<KeyValuePair> lastPixelWires
        )
        {
            if(nodeLayout == null)
            {
                return;
            }

            foreach(XmlNode layoutLine in nodeLayout.ChildNodes)
            {
                XmlElement layoutElement = layoutLine as XmlElement;

                if(layoutElement == null)
                {
                    Log(Level.Error, "No element in Docment Child-Node:"+layoutLine.Name+":"+layoutLine.Value);
                    continue;
                }
                
                ImportLayout(
                    layoutElement,
                    ref systemModel,
                    ref layoutModel,
                    ref busRoleConnections,
                    ref lastPixelDevMap,
                    ref linkedMap,
                    ref lastPixelWires
                );
            }
        }

        /// <summary>
        /// Scans the children only up to the first "Fixtures" node. A ReferenceRect is read only
        /// when it comes before Fixtures, because the loop breaks there. Without Fixtures the
        /// layout is dropped. The layout is kept only if it gained items, labels or images.
        /// Wildcard groups are then added, one per recognised fixture function class.
        /// </summary>
        private void ImportLayout(
            XmlElement layoutLine,
            ref PersistentSystemModel systemModel,
            ref PersistentLayoutModel layoutModel,
            ref Dictionary<uint, List<PersistentSystemModelBusRoleConnection>> busRoleConnections,
            ref Dictionary<uint, Guid> lastPixelDevMap,
            ref Dictionary<uint, uint> linkedMap,
            ref List<KeyValuePair> lastPixelWires
        )
        {
            // These take Left, Up, Right, Down, Width and Height from the ReferenceRect, in that
            // order. Only the first four are used, for the wildcard group frame.
            double refPosX = 0;
            double refPosY = 0;
            double pan = 0;
            double tilt = 0;
            double tmp = 0;
            double roll = 0;
            XmlElement fixtures = null;

            foreach(XmlNode curNode in layoutLine)
            {
                if(curNode.Name == "Fixtures")
                {
                    fixtures = (XmlElement)curNode;
                    break;
                }
                if(curNode.Name == "ReferenceRect") 
                {
                    GetDimensionsForRect(
                        (XmlElement)curNode,
                        out refPosX,
                        out refPosY,
                        out pan,
                        out tilt,
                        out tmp,
                        out roll
                    );
                }
            }

            if(fixtures == null)
            {
                return;
            }

            var layout = new PersistentLayout
            {
                ID = Guid.NewGuid(),
                Items = new List<PersistentLayoutItem>(),
                Images = new List<PersistentImage>(),
                Labels = new List<PersistentLabel>(),
                Groups = new List<PersistentLayoutGroup>(),
                Dimensions = 2,
                Name = layoutLine.GetAttribute("Name"),
                IsVisible = LayoutRootLayers.CanvasImages | LayoutRootLayers.CanvasLabels | LayoutRootLayers.Venue,
                IsLocked = 0
            };
            
            // A missing or unparsable grid size leaves the field at 0, because TryParse sets it to
            // 0 on failure.
            Double.TryParse(layoutLine.GetAttribute("GridCellSizeX"), NumberStyles.Float, CultureInfo.InvariantCulture, out layout.GridCellSizeX);
            Double.TryParse(layoutLine.GetAttribute("GridCellSizeY"), NumberStyles.Float, CultureInfo.InvariantCulture, out layout.GridCellSizeY);

            Boolean xLinkFixtureImages = false;
            // Anything other than "true"/"false" (case-insensitive) leaves this false. The value
            // is passed to ImportLayoutText as the image's locked flag.
            Boolean.TryParse(layoutLine.GetAttribute("XLinkFixtureImages"), out xLinkFixtureImages);

            // Collects the first connected function class of every resolved fixture in this
            // layout. A set, so each class yields at most one wildcard group.
            var funcClasses = new HashSet<IDeviceFunctionClass>();

            foreach(XmlNode fixturenodes in fixtures) 
            {
                switch(fixturenodes.Name)
                {
                    case "Fixture":
                        // Each Address child's first child is passed on. ImportLayoutFixture
                        // expects that node to carry FixtureName, Name and ID, and to have the
                        // ReferenceRect as its own first child.
                        foreach(XmlNode addressnode in fixturenodes.ChildNodes)
                        {
                            if(addressnode.Name.Equals("Address"))
                            {
                                ImportLayoutFixture(
                                    addressnode.FirstChild,
                                    ref systemModel,
                                    ref layout,
                                    ref busRoleConnections,
                                    ref lastPixelDevMap,
                                    ref linkedMap,
                                    ref lastPixelWires,
                                    ref funcClasses
                                );
                            }
                        }
                        break;
                    // Label nodes are passed whole to the fixture importer, so they need the same
                    // attributes as an Address's first child.
                    case "Label":
                        ImportLayoutFixture(fixturenodes, ref systemModel, ref layout, ref busRoleConnections, ref lastPixelDevMap, ref linkedMap, ref lastPixelWires, ref funcClasses);
                        break;
                    // "Text" nodes become canvas images, not labels.
                    case "Text":
                        ImportLayoutText(fixturenodes, xLinkFixtureImages, ref layout);
                        break;
                    // "Group" nodes become text labels through ImportLayoutLabel.
                    case "Group":
                        ImportLayoutLabel(fixturenodes, ref layout);
                        break;
                }
            }
            
            // Wildcard groups alone do not keep a layout. A layout without items, labels or images
            // is not added and gets no groups.
            if(layout.Items.Count <= 0 && layout.Labels.Count <= 0 && layout.Images.Count <= 0)
            {
                return;
            }

            layoutModel.Layouts.Add(layout);

            // The foreach casts each element to DeviceFunctionClass, so the set must hold only
            // that type or the cast throws. Classes other than the three fader classes below get
            // no group.
            foreach(DeviceFunctionClass fixtureFC in funcClasses)
            {
                String wildcardName;
                
                if(fixtureFC.Equals(RgbFaderFuncSpec.Class))
                {
                    wildcardName = "All DMX RGB Fixtures";
                }
                else if(fixtureFC.Equals(RgbwFaderFuncSpec.Class))
                {
                    wildcardName = LayoutManager.AllDmxColorXFixturesName;
                }
                else if(fixtureFC.Equals(IntensityFaderFuncSpec.Class))
                {
                    wildcardName = "All DMX Mono Fixtures";
                }
                else
                {
                    continue;
                }

                // The frame is centred on the reference rect, with Y negated like item positions.
                // Example: Left=0, Up=0, Right=100, Down=50 gives PosX = 0 + 100/2 = 50, PosY = 0
                // − 50/2 = −25, SizeX = 100 and SizeY = 50.
                var grp = new PersistentLayoutGroup
                {
                    ID = Guid.NewGuid(),
                    IsLocked = false,
                    IsWildcardGroup = true,
                    IsVisible = true,
                    FunctionClass = fixtureFC.Name,
                    Name = wildcardName,
                    EffectFramePosX = refPosX + (pan - refPosX) / 2.0,
                    EffectFramePosY = refPosY - (tilt - refPosY) / 2.0,
                    EffectFramePosZ = 0.0,
                    EffectFrameSizeX = Math.Abs(pan - refPosX),
                    EffectFrameSizeY = Math.Abs(tilt - refPosY),
                    EffectFrameSizeZ = 0.0,
                    EffectFrameRotX = 0.0,
                    EffectFrameRotY = 0.0,
                    EffectFrameRotZ = 0.0
                };

                layout.Groups.Add(grp);
            }
        }

        /// <summary>
        /// Returns all zeros for a null element. An attribute that is missing or cannot be parsed
        /// also comes out as 0, because a failed TryParse sets its out value to 0.
        /// </summary>
        private static void GetDimensionsForRect(
            XmlElement refRect, 
            out double left,
            out double top,
            out double right,
            out double bottom,
            out double width,
            out double height
        )
        {
            if(refRect == null)
            {
                left = 0;
                top = 0;
                right = 0;
                bottom = 0;
                width = 0;
                height = 0;

                return;
            }

            // These values are parsed with the invariant culture, like GetReferenceRect.
            Double.TryParse(refRect.GetAttribute("Left"), NumberStyles.Float, CultureInfo.InvariantCulture, out left);
            Double.TryParse(refRect.GetAttribute("Up"), NumberStyles.Float, CultureInfo.InvariantCulture, out top);
            Double.TryParse(refRect.GetAttribute("Right"), NumberStyles.Float, CultureInfo.InvariantCulture, out right);
            Double.TryParse(refRect.GetAttribute("Down"), NumberStyles.Float, CultureInfo.InvariantCulture, out bottom);
            Double.TryParse(refRect.GetAttribute("Width"), NumberStyles.Float, CultureInfo.InvariantCulture, out width);
            Double.TryParse(refRect.GetAttribute("Height"), NumberStyles.Float, CultureInfo.InvariantCulture, out height);
        }

        /// <summary>
        /// Builds a label only when the node has both a ReferenceRect and a Text child and the font
        /// style converters succeed; otherwise it adds nothing. If either child appears more than
        /// once, the last one wins.
        /// </summary>
        private static void ImportLayoutLabel(
            XmlNode label, 
            ref PersistentLayout layout
        )
        {
            XmlElement labelElement = label as XmlElement;

            if(labelElement == null)
            {
                return;
            }
            // Defaults used if no ReferenceRect is found, though the method returns in that case
            // anyway.
            var rect = new PatchelorDocItemData { Width = 0.0, Height = 0.0 };
            String text = null;
            String font = null;
            UInt32 fgColor = 0;
            double fontSize = 0;
            Boolean hasText = false;
            bool referenceRects = false;
            // Stays Left unless a later Text child names Center, Right or Left. Any other value
            // keeps the current alignment.
            HorizontalAlignment alignment = HorizontalAlignment.Left;

            foreach(XmlNode textNode in label.ChildNodes) 
            {
                String nodeName = textNode.Name;

                switch(nodeName)
                {
                    case "ReferenceRect":
                        GetReferenceRect(textNode, out rect);
                        referenceRects = true;
                        break;

                    case "Text":
                        XmlElement srcText = (XmlElement)textNode;
                        // The Text element's last child is taken as the font element. The cast
                        // throws if that last child is not an element, for example trailing text.
                        XmlElement srcFont = (XmlElement)srcText.LastChild;

                        // Parsed as a plain decimal integer in the current culture. Failure leaves
                        // 0, which gives all three colour bytes as 0.
                        UInt32.TryParse(
                            srcFont.GetAttribute("Color"),
                            out fgColor
                        );

                        // The font height uses NumberStyles.Number, so thousands separators and a
                        // sign are accepted here, unlike in GetReferenceRect.
                        Double.TryParse(
                            srcFont.GetAttribute("Height"),
                            NumberStyles.Number,
                            CultureInfo.InvariantCulture,
                            out fontSize
                        );

                        text = srcText.InnerText;
                        font = srcFont.GetAttribute("Name");
                        var horAlignment = srcText.GetAttribute("HorizontalAlignment");
                        switch(horAlignment)
                        {
                            case "Center":
                                alignment = HorizontalAlignment.Center;
                                break;

                            case "Right":
                                alignment = HorizontalAlignment.Right;
                                break;

                            case "Left":
                                alignment = HorizontalAlignment.Left;
                                break;
                        }

                        hasText = true;
                        break;
                }
            }

            if(!referenceRects)
            {
                return;
            }

            if(!hasText)
            {
                return;
            }

            // Y is negated to match the flipped Y used for layout items and images. Label size is
            // not taken from the rect but measured below.
            var lab = new PersistentLabel
            {
                PosX = rect.PosX,
                PosY = -rect.PosY,
                PosZ = 1,
                Pan = rect.Rotation,
                Text = text,
                ForegroundColor = new ProPhotoColor(
                    (byte)(fgColor & 0xff),
                    (byte)((fgColor >> 8) & 0xff),
                    (byte)((fgColor >> 16) & 0xff)
                ).ToHtmlString(),
                Font = font,
                FontSize = fontSize,
                HorizontalAlignment = alignment.ToString(),
                VerticalAlignment = VerticalAlignment.Top.ToString(),
                BackgroundColor = new ProPhotoColor().ToHtmlString(),
                FontStretch = FontStretch.Normal.ToString(),
                FontWeight = FontWeight.Normal.ToString(),
                FontStyle = FontStyle.Normal.ToString(),
                Preview = true,
                Locked = false
            };

            // Converts the stored style strings back into WPF font values so the label can be
            // measured. All three are "Normal" here.
            object fntStyle = TypeDescriptor.GetConverter(typeof(System.Windows.FontStyle)).ConvertFrom(lab.FontStyle);
            object fntWeight = TypeDescriptor.GetConverter(typeof(System.Windows.FontWeight)).ConvertFrom(lab.FontWeight);
            object fntStretch = TypeDescriptor.GetConverter(typeof(System.Windows.FontStretch)).ConvertFrom(lab.FontStretch);

            if(fntStyle != null && fntWeight != null && fntStretch != null)
            {
                var typeFace = new Typeface(
                    new FontFamily(lab.Font),
                    (System.Windows.FontStyle)fntStyle,
                    (System.Windows.FontWeight)fntWeight,
                    (System.Windows.FontStretch)fntStretch
                );

                // A trailing space is added and the size scaled by 4/3 before measuring. For
                // example, a height of 12 is measured at 16. The measured width and height become
                // the label size.
                var formatText = new FormattedText(
                    lab.Text + " ",
                    CultureInfo.InvariantCulture,
                    System.Windows.FlowDirection.LeftToRight,
                    typeFace,
                    lab.FontSize * (4.0 / 3.0),
                    System.Windows.Media.Brushes.Black
                );

                lab.Width = formatText.WidthIncludingTrailingWhitespace;
                lab.Height = formatText.Height;
            }
            else
            {
                // If any converter gives null, no label is added.
                return;
            }

            layout.Labels.Add(lab);
        }

        /// <summary>
        /// Turns a "Text" node into a canvas image. It needs a numeric ID attribute, a
        /// ReferenceRect with positive width and height, and a "Text" child. The Text child's inner
        /// text is stored unchanged as ImageData. locked carries the layout's XLinkFixtureImages
        /// flag.
        /// </summary>
        private void ImportLayoutText(
            XmlNode label, 
            bool locked, 
            ref PersistentLayout layout
        )
        {
            XmlElement element = label as XmlElement;

            if(element == null)
            {
                return;
            }

            uint id;

            // An ID that is missing or not a non-negative integer drops the whole image after a
            // warning.
            if(!UInt32.TryParse(element.GetAttribute("ID"), out id))
            {
                Log(Level.Warn, $"No numeric id {id}");
                return;
            }

            // Zero size is kept when no ReferenceRect child exists, so the size check below
            // rejects such a node.
            var rect = new PatchelorDocItemData { Width = 0.0, Height = 0.0 };
            String base64Png = null;

            foreach(XmlNode textNode in label.ChildNodes)
            {
                switch(textNode.Name) 
                {
                    case "ReferenceRect":
                        GetReferenceRect(textNode, out rect);
                        break;

                    case "Text":
                        base64Png = textNode.InnerText;
                        break;
                }
            }

            if(rect.Width <= 0.0 || rect.Height <= 0.0)
            {
                return;
            }

            if(base64Png == null)
            {
                return;
            }

            // The ID only labels the image; a fresh Guid identifies it. Y is negated like every
            // other layout position.
            var img = new PersistentImage
            {
                Id = Guid.NewGuid(),
                Name = $"CanvasImage #{id}",
                Height = rect.Height,
                Width = rect.Width,
                ImageData = base64Png,
                PosX = rect.PosX,
                PosY = -rect.PosY,
                Locked = locked,
                Preview = true
            };

            layout.Images.Add(img);
        }

        /// <summary>
        /// Example: 180 gives π, and 90 gives π/2.
        /// </summary>
        private static double DegreesToRadiant(double degree)
        {
            return degree * Math.PI / 180.0; 
        }

        /// <summary>
        /// Reads a ReferenceRect element into data. Returns false with default data when the node
        /// is not an element; callers ignore the result. AllowDecimalPoint permits no sign or
        /// exponent, so a value like "-5" fails to parse and becomes 0. Missing integer attributes
        /// also become 0.
        /// </summary>
        private static bool GetReferenceRect(XmlNode node, out PatchelorDocItemData data)
        {
            data = new PatchelorDocItemData();

            XmlElement n = node as XmlElement;
            if(null == n)
            {
                return false;
            }
            String sPosX = n.GetAttribute("PosX");
            String sPosY = n.GetAttribute("PosY");
            String sRotation = n.GetAttribute("Rotation");
            String sUniId = n.GetAttribute("UniID");
            String sDmxAddr = n.GetAttribute("DMXAdr");
            String sScreenId = n.GetAttribute("ScreenID");
            String sLinkedTo = n.GetAttribute("LinkedTo");
            String sWidth = n.GetAttribute("Width");
            String sHeight = n.GetAttribute("Height");

            Double.TryParse(sPosX, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out data.PosX);
            Double.TryParse(sPosY, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out data.PosY);
            Double.TryParse(sRotation, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out data.Rotation);
            Double.TryParse(sWidth, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out data.Width);
            Double.TryParse(sHeight, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out data.Height);
            UInt32.TryParse(sUniId, out data.UniverseId);
            UInt32.TryParse(sDmxAddr, out data.DmxAddress);
            UInt32.TryParse(sScreenId, out data.ScreenID);
            // A missing or invalid LinkedTo gives uint.MaxValue, which ImportLayoutFixture reads
            // as "links to nothing" and uses to mark a chain start.
            if(!UInt32.TryParse(sLinkedTo, out data.LinkedTo))
            {
                data.LinkedTo = uint.MaxValue;
            }

            // The rotation is negated and then converted. Example: 90 degrees becomes −π/2.
            data.Rotation = DegreesToRadiant(-data.Rotation);

            return true;
        }

        /// <summary>
        /// Adds one entry per element child of the Network section. Children with an unparsable
        /// Universe or UniID are logged and skipped. A Universe value that repeats makes
        /// Dictionary.Add throw ArgumentException, which leaves Import.
        /// </summary>
        private void EstablishUniverseMapping(
            XmlNode nodeNetwork, 
            ref Dictionary<uint, uint> uvseMapping
        )
        {
            if(nodeNetwork == null)
            {
                return;
            }

            foreach(XmlNode networkLine in nodeNetwork.ChildNodes)
            {
                var networkElement = networkLine as XmlElement;

                if(networkElement == null)
                {
                    Log(Level.Error, "No element in Docment Child-Node:" + networkLine.Name + ":" + networkLine.Value);
                    continue;
                }

                String sUniverse = networkElement.GetAttribute("Universe");
                String sUniID = networkElement.GetAttribute("UniID");

                uint nuniverse;

                if(!uint.TryParse(sUniverse, out nuniverse))
                {
                    Log(Level.Error, "Incorrectly converted? Instead assumption" + sUniverse);
                    continue;
                }

                uint nuniID;

                if(!uint.TryParse(sUniID, out nuniID))
                {
                    Log(Level.Error, "Universe cant be converted?" + sUniID);
                    continue;
                }

                uvseMapping.Add(nuniverse, nuniID);
            }
        }

        /// <summary>
        /// Creates one controller device per element child of the Config section whose Model
        /// attribute is in modelTypeMap. It adds an Ethernet or Sympl bus interface from a single
        /// EnetConnection descendant. Each controller Address takes over the fixture connections
        /// collected for its universe. Universes no controller claimed still get a bus connection,
        /// but with no controller device.
        /// </summary>
        private void ImportNetworkbus(
            XmlNode nodeConfig,
            ref PersistentSystemModel systemModel,
            ref Dictionary<uint, uint> universeMapping,
            ref Dictionary<uint, List<PersistentSystemModelBusRoleConnection>> busRoleConnections
        )
        {
            if(null == nodeConfig)
            {
                return;
            }

            foreach(XmlNode networkNode in nodeConfig.ChildNodes)
            {
                var xmlDevice = networkNode as XmlElement;
                if(null == xmlDevice)
                {
                    Log(Level.Error, "No element in Docment Child-Node:" + networkNode.Name + ":" + networkNode.Value);
                    continue;
                }

                var systemModelDevice = new PersistentSystemModelDevice();
                
                systemModelDevice.Attributes = new List<PersistentSystemModelAttribute>();
                systemModelDevice.BusInterfaces = new List<PersistentSystemModelBusInterface>();
                // A new Guid per import, so importing the same file twice gives devices with
                // different ids.
                systemModelDevice.ID = Guid.NewGuid();

                string sType = xmlDevice.GetAttribute("Model");

                ISystemDeviceType deviceType;

                if(!modelTypeMap.TryGetValue(
                        sType,
                        out deviceType)
                    )
                {
                    Log(Level.Error, "ISystemModelDevice Type Not known. From Node:" + networkNode.Name + ":Model:"+sType);
                    continue;
                }

                // The Sympl test is by type, while CreateBusConnection's pixel test is by type
                // name in a different set.
                bool isSympl = pixelTypes.Contains(deviceType);

                systemModelDevice.Type = deviceType.Name;
                systemModelDevice.Manufacturer = deviceType.Manufacturer;

                String strName = xmlDevice.GetAttribute("Name");

                systemModelDevice.Attributes.Add(
                    new PersistentSystemModelAttribute
                    {
                        Name = "Name",
                        Value = strName
                    }
                );
            
                // GetElementsByTagName searches every descendant, not just direct children. Only
                // the case of exactly one is processed; with more than one, the warning below is
                // logged and no Ethernet interface is added.
                XmlNodeList enetConnSet = xmlDevice.GetElementsByTagName("EnetConnection");
                if(enetConnSet.Count == 1)
                {
                    XmlElement ethConn = (XmlElement)enetConnSet[0];
                    
                    try
                    {
                        // A type with an Ethernet interface gets a MAC attribute. Otherwise the
                        // Sympl interface is tried.
                        BusInterfaceDescriptor ethBus = GetBusIfaceFromTypeByBusIfaceType(deviceType, EthernetBusInterface.Type);

                        if(ethBus != null)
                        {
                            // PhysicalAddress.Parse throws FormatException for text it cannot
                            // read. The catch below logs this, and the device is still added
                            // without this interface.
                            PhysicalAddress pha =
                                PhysicalAddress.Parse(ethConn.GetAttribute("MacID").ToUpperInvariant());

                            var busIface =
                                new PersistentSystemModelBusInterface
                                {
                                    Name =
                                        ethBus.Name,
                                    Attributes =
                                        new List<PersistentSystemModelAttribute>()
                                };

                            busIface.Attributes.Add(
                                new PersistentSystemModelAttribute
                                {
                                    Name =
                                        "MAC",
                                    Value =
                                        pha.ToString()
                                }
                            );

                            systemModelDevice.BusInterfaces.Add(busIface);
                        }
                        else
                        {
                            var symplBusDescr =
                                GetBusIfaceFromTypeByBusIfaceType(
                                    deviceType,
                                    SymplBusInterface.Type);

                            if(symplBusDescr == null)
                            {
                                Log(Level.Error, "Node is neither Sympl nor Ethernet:" + deviceType.Name);
                                // Skips the whole controller: it is not added to Devices, and its
                                // Address elements are not processed.
                                continue;
                            }

                            // Example: "abcd::0123" becomes "abcd0123" and then "abcd::0123"; a
                            // value shorter than 4 characters after removing "::" makes Insert
                            // throw, which is caught below.
                            string symplIPAddress =
                                ethConn
                                    .GetAttribute("MacID")
                                    .ToLowerInvariant()
                                    .Replace("::", "")
                                    .Insert(4, "::");

                            // Default text for the part before the first "::", kept when the raw
                            // Model has no entry in symplFXDefaultLengths.
                            String symplBusMode = "#026-2";

                            ushort nmodelHeader;

                            if(symplFXDefaultLengths.TryGetValue(
                                    sType, 
                                    out nmodelHeader)
                               )
                            {
                                // "D" writes the plain decimal value. For example, an entry of 257
                                // gives "257".
                                symplBusMode = nmodelHeader.ToString("D");
                            }

                            var busIface =
                                new PersistentSystemModelBusInterface
                                {
                                    Name =
                                        symplBusDescr.Name,
                                    Attributes =
                                        new List<PersistentSystemModelAttribute>()
                                };

                            // The value is "[" + mode + "::" + address + "#026-2". For example,
                            // mode "257" and address "abcd::0123" give "[257::abcd::0123#026-2".
                            busIface.Attributes.Add(
                                new PersistentSystemModelAttribute
                                {
                                    Name =
                                        "Ethernet (IPv6)",
                                    Value =
                                        "[" +
                                            symplBusMode +
                                        "::" +
                                            symplIPAddress +
                                        "#026-2"
                                }
                            );

                            systemModelDevice.BusInterfaces.Add(busIface);
                        }
                    }
                    catch(FormatException)
                    {
                        Log(Level.Error, "Ethernet-Connection MAC-Address is not parseable");
                    }
                    catch(ArgumentOutOfRangeException)
                    {
                        Log(Level.Error, "Ethernet-Connection MAC-Address is not parseable");
                    }
                }
                else if(enetConnSet.Count > 1)
                {
                    Log(Level.Warn, "Device named '" + strName + "' has several EthernetBusInterfaces. Only the first one is imported at the moment.");
                }

                // Again searches all descendants, so Address elements nested at any depth under
                // the controller count.
                XmlNodeList nodeFixtureSet = xmlDevice.GetElementsByTagName("Address");

                foreach(XmlNode node in nodeFixtureSet)
                {
                    XmlElement nodeFixture = node as XmlElement;
                    if(nodeFixture == null)
                    {
                        Log(Level.Error, "No element in Docment Child-Node:" + node.Name + ":" + node.Value);
                        continue;
                    }

                    uint PatcheloridU;
                    String strUniverseId = nodeFixture.GetAttribute("UniID");

                    if(!uint.TryParse(strUniverseId, out PatcheloridU))
                    {
                        Log(Level.Error, "ISystemModelDevice Cannot convert to Id from Universe?:" + strUniverseId);
                        continue;
                    }

                    uint DMXAddr;
                    String strDmxAddr = nodeFixture.GetAttribute("DMXAddr");

                    // DMXAddr is passed to CreateBusConnection as the port index, so it sets the
                    // number in the port name.
                    if(!UInt32.TryParse(strDmxAddr, out DMXAddr))
                    {
                        Log(Level.Error, "Cannot convert DMX-Address? :" + strDmxAddr);
                        continue;
                    }

                    List<PersistentSystemModelBusRoleConnection> rconn;

                    // The first Address that names a universe takes all fixture connections
                    // collected for it. Removing the entry stops later Addresses and other
                    // controllers from creating a second connection for the same universe.
                    if(busRoleConnections.TryGetValue(PatcheloridU, out rconn))
                    {
                        CreateBusConnection(
                            systemModel,
                            universeMapping,
                            rconn,
                            PatcheloridU,
                            DMXAddr,
                            systemModelDevice,
                            isSympl
                        );

                        busRoleConnections.Remove(PatcheloridU);
                    }
                }
                
                // Added even when no Address matched any universe.
                systemModel.Devices.Add(systemModelDevice);
            }

            // Universes no controller claimed still get a bus connection, with no device, port
            // index 0 and no Sympl port naming.
            foreach(var remaining in busRoleConnections)
            {
                CreateBusConnection(
                    systemModel,
                    universeMapping,
                    remaining.Value,
                    remaining.Key,
                    0,
                    null,
                    false
                );
            }
        }

        /// <summary>
        /// Builds a port name from the interface name and the 1-based port number. Example: "Mode"
        /// with portIndex 0 gives "Mode 1" for types in symplGeneration1 and "Mode1" for all other
        /// types.
        /// </summary>
        private static string GetPortName(
            PersistentSystemModelDevice device,
            string interfaceName,
            uint portIndex
        )
        {
            if(symplGeneration1.Contains(device.Type))
            {
                return string.Format("{0} {1}", interfaceName, portIndex + 1);
            }

            return string.Format("{0}{1}", interfaceName, portIndex + 1);
        }

        /// <summary>
        /// Creates one DMX bus connection for a universe, with an "I/O" role for the controller
        /// port and a "Bus" role holding the fixture connections. Universe 0 makes no connection at
        /// all, so fixtures whose ReferenceRect had no readable UniID stay unconnected. A
        /// pixel-type device also gets a port bus interface with its mode.
        /// </summary>
        private void CreateBusConnection(
            PersistentSystemModel model,
            Dictionary<uint, uint> universeMapping,
            List<PersistentSystemModelBusRoleConnection> connections,
            uint universeId,
            uint portIndex,
            PersistentSystemModelDevice device,
            bool isSympl
        )
        {
            if(universeId <= 0)
            {
                return;
            }

            uint channelCount;

            // A universe absent from the Network map is treated as 512 channels.
            if(!universeMapping.TryGetValue(universeId, out channelCount))
            {
                channelCount = 512;
            }

            bool isPixelDevice = device != null && pixelTypesNames.Contains(device.Type);
            // Example: a value of 1024 for the universe, or any pixel-type device, gives extended
            // mode with interface "Mode"; 512 on a non-pixel device gives "EPIC". A modelHeader
            // entry for the device type then replaces either name.
            bool isExtended = channelCount > 512 || isPixelDevice;
            string interfaceName = isExtended ? "Mode" : "EPIC";
            string header;

            if(device != null && modelHeader.TryGetValue(device.Type, out header))
            {
                interfaceName = header;
            }

            // isPixelDevice is true only for a non-null device, so device is safe to use inside
            // this block.
            if(isPixelDevice)
            {
                var busIface = new PersistentSystemModelBusInterface
                {
                    Name = GetPortName(device, interfaceName, portIndex),
                    Attributes = new List<PersistentSystemModelAttribute>()
                };

                busIface.Attributes.Add(
                    new PersistentSystemModelAttribute
                    {
                        Name = "Mode",
                        Value = isExtended ? "Extended" : "Standard"
                    }
                );

                device.BusInterfaces.Add(busIface);
            }

            var connectionId = Guid.NewGuid();

            var busConnAssoz = new PersistentSystemModelBusConnection
            {
                Attributes = 
                    new List<PersistentSystemModelAttribute>(),
                BusRoles = 
                    new List<PersistentSystemModelBusRole>(),
                ID = 
                    connectionId
            };

            busConnAssoz.Attributes.Add(
                new PersistentSystemModelAttribute
                {
                    Name =
                        "Name",
                    Value =
                        string.Format("DMX Portal {0}", universeId)
                }
            );
            
            busConnAssoz.Attributes.Add(
                new PersistentSystemModelAttribute
                {
                    Name =
                        "ID",
                    Value =
                        connectionId.ToString()
                }
            );

            busConnAssoz.Attributes.Add(
                new PersistentSystemModelAttribute
                {
                    Name =
                        "HandleUniverse",
                    Value =
                        channelCount.ToString()
                }
            );

            // Mirrors isExtended as "True"/"False", while DoesReceiveDMX below is always "True".
            busConnAssoz.Attributes.Add(
                new PersistentSystemModelAttribute
                {
                    Name =
                        "DoesSendDMX",
                    Value =
                        isExtended.ToString()
                }
            );

            busConnAssoz.Attributes.Add(
                new PersistentSystemModelAttribute
                {
                    Name =
                        "DoesReceiveDMX",
                    Value =
                        "True"
                }
            );

            busConnAssoz.Type = DmxBus.Type.Name;
            // Without a device the I/O role has null connections, not an empty list.
            busConnAssoz.BusRoles.Add(
                new PersistentSystemModelBusRole
                {
                    Name =
                        "I/O",
                    Connections =
                        device == null 
                            ? null 
                            : 
                            new List<PersistentSystemModelBusRoleConnection>()
                            {
                                new PersistentSystemModelBusRoleConnection
                                {
                                    // Example: interfaceName "Mode" with portIndex 0 gives
                                    // "Mode-1" for a Sympl controller and "Mode Output 1"
                                    // otherwise.
                                    Device = 
                                        device.ID,
                                    Port =
                                        interfaceName +
                                        (isSympl
                                            ? string.Format("-{0}", portIndex + 1)
                                            : string.Format(" Output {0}", portIndex + 1))
                                }
                            }
                }
            );

            // Uses the same list object collected in busRoleConnections, not a copy.
            busConnAssoz.BusRoles.Add(
                new PersistentSystemModelBusRole
                {
                    Name =
                        "Bus",
                    Connections =
                        connections
                }
            );

            model.BusConnections.Add(busConnAssoz);
        }

        /// <summary>
        /// Creates a device, a DMX-slave bus interface, a layout item and a bus-role connection for
        /// one fixture element. It also updates the pixel link maps. The type is resolved by the
        /// FixtureName and Name attributes. A type that is unknown or has no connected function
        /// class is recorded in unknownTypes, and nothing else is created.
        /// </summary>
        private void ImportLayoutFixture(
            XmlNode addr,
            ref PersistentSystemModel systemModel,
            ref PersistentLayout layout,
            ref Dictionary<uint, List<PersistentSystemModelBusRoleConnection>> busRoleConnections,
            ref Dictionary<uint, Guid> lastPixelDevMap,
            ref Dictionary<uint, uint> linkedMap,
            ref List<KeyValuePair> lastPixelWires,
            ref HashSet<IDeviceFunctionClass> funcClasses
        )
        {
            XmlElement element = addr as XmlElement;
            if(null == element)
            {
                return;
            }

            string strFixtureName = element.GetAttribute("FixtureName");
            string strFixtureRev = element.GetAttribute("Name");

            ISystemDeviceType sysDevType = this.systemModel.FindFixtureDeviceType(
                strFixtureName, 
                strFixtureRev
            );

            if(null == sysDevType || sysDevType.ConnectedFunctionClasses.Count < 1)
            {
                HashSet<String> fixture;

                if(!unknownTypes.TryGetValue(strFixtureName, out fixture))
                {
                    fixture = new HashSet<String>();
                    unknownTypes[strFixtureName] = fixture;
                }

                fixture.Add(strFixtureRev);
                return;
            }

            // Added before the ID is checked, so a fixture with a bad ID still adds its function
            // class to the layout's wildcard groups.
            funcClasses.Add(sysDevType.ConnectedFunctionClasses[0]);

            uint Patchelorid;
            String strId = element.GetAttribute("ID");
            if(!uint.TryParse(strId, out Patchelorid)) 
            {
                Log(Level.Warn, $"Unable to convert {Patchelorid} to Id.");
                return;
            }

            PatchelorDocItemData devProps;
            // The ReferenceRect must be the element's first child. Otherwise every position,
            // address and link value comes out as its default.
            GetReferenceRect(addr.FirstChild, out devProps);

            var systemModelDevice =
                new PersistentSystemModelDevice
                {
                    Type = ((IAttributedElementType)sysDevType).Name,
                    Manufacturer = sysDevType.Manufacturer,
                    ID = Guid.NewGuid()
                };

            // A first sighting stores the ID and a second removes it, so an ID seen twice ends up
            // with no device entry. A third sighting would add it again.
            if(!lastPixelDevMap.ContainsKey(Patchelorid))
            {
                lastPixelDevMap.Add(Patchelorid, systemModelDevice.ID);
            }
            else
            {
                lastPixelDevMap.Remove(Patchelorid);
            }

            if(devProps.LinkedTo < uint.MaxValue)
            {
                // Only the first fixture that gives a LinkedTo value is kept.
                if(!linkedMap.ContainsKey(devProps.LinkedTo))
                {
                    linkedMap.Add(devProps.LinkedTo, Patchelorid);
                }
            }
            else
            {
                // A fixture without LinkedTo starts a chain. ImportPixelWires walks forward from
                // it through linkedMap.
                lastPixelWires.Add(
                    new KeyValuePair(Patchelorid, layout.ID)
                );
            }

            systemModelDevice.Attributes = new List<PersistentSystemModelAttribute>
            {
                new PersistentSystemModelAttribute
                {
                    Name = "ID",
                    Value = systemModelDevice.ID.ToString()
                },
                new PersistentSystemModelAttribute
                {
                    Name = "Name",
                    Value = $"{((IAttributedElementType)sysDevType).Name} #{devProps.ScreenID}"
                }
            };
            
            systemModelDevice.BusInterfaces = new List<PersistentSystemModelBusInterface>();

            systemModelDevice.BusInterfaces.Add(
                new PersistentSystemModelBusInterface
                {
                    Name = DmxSlaveBusInterface.Type.Name,
                    Attributes = new List<PersistentSystemModelAttribute>
                    {
                        new PersistentSystemModelAttribute
                        {
                            // The DMX start address comes from the ReferenceRect's "DMXAdr"
                            // attribute, which is a different attribute from the "DMXAddr" read
                            // for controller addresses.
                            Name = DmxSlaveBusInterface.AttributeStartAddress.Identifier,
                            Value = devProps.DmxAddress.ToString()
                        }
                    }
                }
            );

            var layoutItem = new PersistentLayoutItem
            {
                Device = systemModelDevice.ID,
                Locked = false,
                Pan = devProps.Rotation,
                Tilt = 0.0,
                Roll = 0.0,
                PosX = devProps.PosX,
                PosY = -devProps.PosY,
                PosZ = 0.0,
                ScaleX = devProps.Width > 0 ? devProps.Width / 100.0 : 1.0,
                ScaleY = devProps.Height > 0 ? devProps.Height / 100.0 : 1.0,
                ScaleZ = 1
            };

            var busConn = new PersistentSystemModelBusRoleConnection
            {
                Device = systemModelDevice.ID,
                Port = DmxSlaveBusInterface.Type.Name
            };

            List<PersistentSystemModelBusRoleConnection> busConnDmx;

            // Groups fixtures by the ReferenceRect's UniID. The list is later handed whole to the
            // universe's bus connection as its "Bus" role.
            if(!busRoleConnections.TryGetValue(devProps.UniverseId, out busConnDmx))
            {
                busConnDmx = new List<PersistentSystemModelBusRoleConnection>();
                busRoleConnections.Add(devProps.UniverseId, busConnDmx);
            }

            busConnDmx.Add(busConn);

            systemModel.Devices.Add(systemModelDevice);
            layout.Items.Add(layoutItem);
        }

        /// <summary>
        /// Returns the first interface of the device type whose type is the same object as
        /// busInterfaceType (reference equality through the object cast), or null if there is none.
        /// Every interface must be a BusInterfaceDescriptor, or the cast throws.
        /// </summary>
        private static BusInterfaceDescriptor GetBusIfaceFromTypeByBusIfaceType(
            ISystemDeviceType systemDevType,
            IBusInterfaceType busInterfaceType
        )
        {
            foreach(IBusInterfaceDescriptor busIface in systemDevType.BusInterfaces)
            {
                var bus = (BusInterfaceDescriptor)busIface;

                if((object)bus.Type == busInterfaceType)
                {
                    return bus;
                }
            }
            return null;
        }

        /// <summary>
        /// Warn and Error go to the matching log4net level, and every other level is written as
        /// Info.
        /// </summary>
        private void Log(Level level, string message)
        {
            if(level == Level.Warn)
            {
                Logger.Warn(message);
            }
            else if(level == Level.Error)
            {
                Logger.Error(message);
            }
            else
            {
                Logger.Info(message);
            }
        }
    }
}
