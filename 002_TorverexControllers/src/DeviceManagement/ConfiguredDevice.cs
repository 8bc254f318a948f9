/*
 * Represents one configured device entry and keeps it linked to at most one live device, found in
 * the owning ConfiguredDeviceRepository by its Type plus LiveDeviceIdentifier. Relinking happens
 * when the identifier or the type changes and on reload, and both relink paths detach the old live
 * device before attaching the new one. Property changes, list changes and reloads are forwarded to
 * whichever live device is linked at that moment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Torverex.DistributedData;

namespace Torverex.Controllers.DeviceManagement
{
	public sealed class ConfiguredDevice : DistributedObject, IDisposable
	{
		public IDistributedObjectProperty<string> LiveDeviceIdentifier { get; }
		public LiveDevice LiveDevice { get; private set; }

		public ConfiguredDevice(DistributedRepository owner, string type, string identifier)
			: base(owner, type, identifier)
		{
			LiveDeviceIdentifier = RegisterProperty(nameof(LiveDeviceIdentifier), string.Empty);
		}

		public void Dispose()
		{
			LiveDevice?.SetConfiguredDevice(null);
		}
		
		public IDistributedObjectProperty<TValueType> AddConfigurationProperty<TValueType>([DisallowNull] string propertyName, TValueType initialValue)
		{
			var property = RegisterProperty(propertyName, initialValue);
			// Old and new value are both the initial value, so a linked live device learns of the
			// property as soon as it is added.
			LiveDevice?.OnConfigurationUpdate(property, initialValue, initialValue);
			
			return property;
		}
		
		public IDistributedObjectListProperty<TValueType> AddListProperty<TValueType>([DisallowNull] string propertyName)
		{
			var property = RegisterListProperty<TValueType>(propertyName);
			LiveDevice?.OnConfigurationListUpdate(property, property.Value, property.Value);
			return property;
		}
		
		internal void UpdateLiveConnection()
		{
			// Casting Owner requires the entry to belong to a ConfiguredDeviceRepository, which
			// Construct guarantees; the lookup key is the pair (Type, identifier), so a mismatch
			// in either yields null and unlinks.
			var newLiveDevice = ((ConfiguredDeviceRepository) Owner).FindLiveDevice(Type, LiveDeviceIdentifier.Value);
			var existingLiveDevice = LiveDevice;
			
			if(existingLiveDevice == newLiveDevice)
				return;
			
			// Disconnect any existing device
			existingLiveDevice?.SetConfiguredDevice(null);
			
			// Connect any new device
			LiveDevice = newLiveDevice;
			newLiveDevice?.SetConfiguredDevice(this);
		}

		/// <summary>
		/// Used by the repository, which already holds the matching live device; passing null just
		/// unlinks.
		/// </summary>
		internal void UpdateLiveConnection(LiveDevice newLiveDevice)
		{
			var existingLiveDevice = LiveDevice;
			
			if(existingLiveDevice == newLiveDevice)
				return;
			
			// Disconnect any existing device
			existingLiveDevice?.SetConfiguredDevice(null);
			
			// Connect any new device
			LiveDevice = newLiveDevice;
			newLiveDevice?.SetConfiguredDevice(this);
		}

		protected override void OnPropertyUpdate<TValueType>(IDistributedObjectProperty<TValueType> property, TValueType oldValue, TValueType newValue)
		{
			// Relinking runs before forwarding, so a newly matched live device also receives this
			// identifier change.
			if (property == LiveDeviceIdentifier)
			{
				UpdateLiveConnection();
			}

			LiveDevice?.OnConfigurationUpdate(property, oldValue, newValue);
		}

		protected override void OnPropertyListUpdate<TValueType>(IDistributedObjectListProperty<TValueType> property, IReadOnlyCollection<TValueType> oldList, IReadOnlyCollection<TValueType> newList)
		{
			LiveDevice?.OnConfigurationListUpdate(property, oldList, newList);
		}

		protected override void OnReload()
		{
			UpdateLiveConnection();
			LiveDevice?.OnConfigurationReload();
		}

		protected override bool RequestTypeChange(string newType)
		{
			Type = newType;
			UpdateLiveConnection();
			
			return true;
		}
	}
}
