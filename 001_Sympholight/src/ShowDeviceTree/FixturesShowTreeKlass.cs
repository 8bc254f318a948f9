using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.SymplTrace.Topology;

namespace Sympholight.ShowDeviceTree
{
	/// <summary>
	///   Clase gestora del árbol de dispositivos físicos del espectáculo.
	/// </summary>
	internal sealed class FixturesShowTreeKlass
	{
		#region Fields

		/// <summary>
		///   el árbol de dispositivos gestionado por esta clase
		/// </summary>
		private readonly ShowTreeData treeData;

		/// <summary>
		///   el gestor de dispositivos
		/// </summary>
		private readonly IDevicesManager devicesManager;

		/// <summary>
		///   nodo del árbol de los dispositivos físicos
		/// </summary>
		private readonly GenericShowElement fixturesRoot;

		/// <summary>
		///   mapa de IDs de dispositivos físicos y sus nodos del árbol
		/// </summary>
		private readonly Dictionary< Guid, FixtureShowElement > structureNodeMap;

		#endregion

		#region Constructors

		/// <summary>
		///   Inicializa una nueva instancia de la clase <see cref="FixturesShowTreeKlass"/>.
		/// </summary>
		/// <param name="showTreeData"> datos del árbol de dispositivos asociados al espectáculo </param>
		/// <param name="devicesManager"> the devices manager </param>
		/// <param name="fixturesRootElement"> nodo del árbol donde se organizan los dispositivos físicos </param>
		/// <param name="fixtureStructureNodeMap"> diccionario de ID de dispositivos físicos y sus nodos en el árbol </param>
		public FixturesShowTreeKlass ( ShowTreeData showTreeData, IDevicesManager devicesManager, GenericShowElement fixturesRootElement, Dictionary< Guid, FixtureShowElement > fixtureStructureNodeMap )
		{
			treeData = showTreeData;
			this.devicesManager = devicesManager;
			fixturesRoot = fixturesRootElement;
			structureNodeMap = fixtureStructureNodeMap;
		}

		#endregion

		#region Public Methods

		/// <summary>
		///   Actualiza la información sobre los dispositivos físicos del árbol.
		/// </summary>
		public void UpdateFixturesTree ()
		{
			bool wasExpanded = fixturesRoot.IsExpanded;
			int oldChildrenCount = fixturesRoot.Children.Count;

			IManagedDevice [] endpointDevices = devicesManager.GetEndpointDevices();

			// Runs before any folder is touched: it also drops removed fixtures and empty folders,
			// so the returned map holds only fixtures not yet in the tree.
			SortedDictionary< string, List< IManagedDevice > > typeDeviceMap = UpdateDeviceLayoutInfo( endpointDevices );

			string [] groupNames = typeDeviceMap.Keys.ToArray();

			fixturesRoot.BeginUpdate();

			for ( int i = 0; i < groupNames.Length; ++i )
			{
				string folderName = groupNames[ i ];
				List< IManagedDevice > folderDevices = typeDeviceMap[ folderName ];

				ShowElement fixtureManufacturerFolder = GetManufacturerFolder( folderName );

				AddGroupToFixtureStructure( fixtureManufacturerFolder, folderDevices, folderName );
			}

			// Every folder name is rebuilt from its first fixture's type and its current child
			// count, which replaces the placeholder "(0)" given to new folders.
			foreach ( ShowElement child in fixturesRoot.Children )
				UpdateFixtureManufacturerFolder( child );

			treeData.FinishUpdate( fixturesRoot );

			// Keeps the user's expansion if the root was open; otherwise opens it only when this
			// pass added new manufacturer folders.
			fixturesRoot.IsExpanded = wasExpanded ? true : fixturesRoot.Children.Count > oldChildrenCount;
		}

		#endregion

		#region Private Methods

		/// <summary>
		///   Adds the group to fixture structure.
		/// </summary>
		/// <param name="treeNode"> The tree node. </param>
		/// <param name="deviceList"> The fixture list. </param>
		/// <param name="folderName"> Name of the folder. </param>
		private void AddGroupToFixtureStructure ( ShowElement treeNode, List< IManagedDevice > deviceList, string folderName )
		{
			treeNode.BeginUpdate();

			foreach ( IManagedDevice device in deviceList )
			{
				var fixtureElement = new FixtureShowElement( device.SystemDevice, folderName, devicesManager );

				treeNode.AddChildren( fixtureElement );

				// Indexer assignment overwrites any earlier node for the same device ID instead of
				// throwing.
				structureNodeMap[ device.SystemDevice.ID ] = fixtureElement;
			}

			treeNode.RefreshSort();

			treeData.FinishUpdate( treeNode );
		}

		/// <summary>
		///   Gets the fixture manufacturer element.
		/// </summary>
		/// <param name="folderName"> Name of the fixture manufacturer. </param>
		/// <returns> the found/created fixture manufacturer folder </returns>
		private ShowElement GetManufacturerFolder ( string folderName )
		{
			for ( int i = 0; i < fixturesRoot.Children.Count; i++ )
			{
				ShowElement currentFixtureManufacturerFolder = fixturesRoot.Children[ i ];

				// Folders are named "type (count)", so the prefix with " (" matches a folder
				// regardless of its count and keeps "Foo" from matching "Foo Bar (2)".
				if ( currentFixtureManufacturerFolder.Name.StartsWith( folderName + " (", StringComparison.Ordinal ) )
					return currentFixtureManufacturerFolder;

				// Children are kept in ordinal name order, so the first folder that sorts after
				// the name marks where a new folder is inserted.
				if ( string.Compare( currentFixtureManufacturerFolder.Name, folderName + " (", StringComparison.Ordinal ) > 0 )
				{
					var fixtureGroup = new GenericShowElement( folderName + " (" + 0 + ")" );
					fixturesRoot.InsertChildren( i, fixtureGroup );

					return fixtureGroup;
				}
			}

			var newFixtureGroup = new GenericShowElement( folderName + " (" + 0 + ")" );
			fixturesRoot.AddChildren( newFixtureGroup );

			return newFixtureGroup;
		}

		/// <summary>
		///   Updates the fixture manufacturer folder.
		/// </summary>
		/// <param name="fixtureManufacturerFolder"> The fixture manufacturer folder. </param>
		private static void UpdateFixtureManufacturerFolder ( ShowElement fixtureManufacturerFolder )
		{
			// Assumes every folder has at least one fixture; empty folders are removed earlier by
			// RemoveMissingFixtures.
			string manufacturerName = GetDeviceDisplayName( ( ( FixtureShowElement )fixtureManufacturerFolder.Children[ 0 ] ).Device );

			fixtureManufacturerFolder.Name = manufacturerName + " (" + fixtureManufacturerFolder.ChildrenCount + ")";
		}

		/// <summary>
		///   Updates the device layout info.
		/// </summary>
		/// <param name="deviceList"> The device list. </param>
		/// <returns>
		///   The new fixtures, grouped by fixture type.
		/// </returns>
		private SortedDictionary< string, List< IManagedDevice > > UpdateDeviceLayoutInfo ( IManagedDevice [] deviceList )
		{
			var fixtureTypeMap = new SortedDictionary< string, List< IManagedDevice > >();

			// Starts with every known fixture and strikes off those still reported, so what
			// remains are fixtures that disappeared from the device manager.
			var missingGuids = new HashSet< Guid >( structureNodeMap.Keys );

			foreach ( IManagedDevice physicalDevice in deviceList )
			{
				if ( physicalDevice.DeviceType.LayoutDescriptor is null || physicalDevice.SystemDevice is null )
					continue;
				// Types reported as supported by SymplTraceDeviceTypes are skipped and never get a
				// node here.
				if ( physicalDevice.DeviceType == SymplTraceDeviceTypes.SymplTraceController || physicalDevice.DeviceType == SymplTraceDeviceTypes.SymplTraceSensor )
					continue;

				// Known fixtures are left in place; only unseen IDs are queued to be added.
				if ( structureNodeMap.ContainsKey( physicalDevice.SystemDeviceID ) )
					missingGuids.Remove( physicalDevice.SystemDeviceID );
				else
					AddFixtureInStructure( physicalDevice, fixtureTypeMap );
			}

			RemoveMissingFixtures( missingGuids );

			return fixtureTypeMap;
		}

		/// <summary>
		///   Removes the missing fixtures.
		/// </summary>
		/// <param name="missingGuids"> The missing GUIDs. </param>
		private void RemoveMissingFixtures ( HashSet< Guid > missingGuids )
		{
			// A set, so a folder losing several fixtures is finished only once.
			var invalidatedNodes = new HashSet< ShowElement >();
			foreach ( Guid fixtureId in missingGuids )
			{
				// Skips IDs already removed, so a repeated ID does no harm.
				if ( !structureNodeMap.TryGetValue( fixtureId, out FixtureShowElement missingFixtureNode ) )
					continue;

				structureNodeMap.Remove( fixtureId );
				ShowElement parent = missingFixtureNode.Parent;
				parent.BeginUpdate();

				invalidatedNodes.Add( parent );

				parent.RemoveChild( missingFixtureNode, false );
			}

			foreach ( ShowElement invalidatedNode in invalidatedNodes )
			{
				// A folder left with no fixtures is removed instead of having its update ended.
				if ( invalidatedNode.ChildrenCount == 0 )
					invalidatedNode.Parent.RemoveChild( invalidatedNode, false );
				else
					invalidatedNode.EndUpdate();
			}
		}

		/// <summary>
		///   Adds the fixture in structure.
		/// </summary>
		/// <param name="physicalDevice"> The physical device. </param>
		/// <param name="fixtureTypeMap"> The fixture type map. </param>
		private void AddFixtureInStructure ( IManagedDevice physicalDevice, SortedDictionary< string, List< IManagedDevice > > fixtureTypeMap )
		{
			string dmxFixtureTypeString = GetDeviceDisplayName( physicalDevice.SystemDevice );

			if ( !fixtureTypeMap.TryGetValue( dmxFixtureTypeString, out List< IManagedDevice > fixtures ) )
			{
				fixtures = new List< IManagedDevice >();
				fixtureTypeMap.Add( dmxFixtureTypeString, fixtures );
			}

			fixtures.Add( physicalDevice );
		}

		/// <summary>
		///   Gets the device name.
		/// </summary>
		/// <param name="device"> The device. </param>
		/// <returns> la humanización del tipo de dispositivo </returns>
		private static string GetDeviceDisplayName ( ISystemDevice device )
		{
			ISystemDeviceType type = device.Type;
			// The same string is both the grouping key and the folder name prefix, e.g. "Acme" + "
			// " + "Spot" gives folders like "Acme Spot (3)".
			return type.Manufacturer + " " + type.DisplayName;
		}

		#endregion
	}
}
