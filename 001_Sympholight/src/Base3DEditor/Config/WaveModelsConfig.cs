/*
 * Holds the core and model lifetime managers and a wire model for a wave canvas configuration, and
 * exposes device, layout and system models read through the two managers. Each settable property
 * stores a new value and raises its matching changed event only when the value differs, so
 * listeners can re-read the derived properties.
 */
using System;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Wave3D.Config;

namespace Sympholight.Base3DEditor.Config;

internal sealed class WaveModelsConfig : WaveBaseSubConfig, IWaveModelsConfig
{
	private SympholightCore.AppConfiguration.CoreLifetimeManager coreLifetimeManager;

	private SympholightCore.AppConfiguration.ModelLifetimeManager modelLifetimeManager;

	private Sympholight.Editor.AddressMapping.WireModel wireModel;

	public WaveModelsConfig(IWaveCanvasConfiguration configuration)
		: base(configuration)
	{
	}

	public SympholightCore.AppConfiguration.CoreLifetimeManager CoreLifetimeManager
	{
		get
		{
			return coreLifetimeManager;
		}
		set
		{
			// While the field is null, Equals is skipped, so the first assignment raises the event
			// even when it assigns null; assigning an equal manager later raises nothing.
			if (coreLifetimeManager == null || !coreLifetimeManager.Equals(value))
			{
				coreLifetimeManager = value;
				CoreLifetimeManagerChanged?.Invoke(this, new EventArgs());
			}
		}
	}

	/// <summary>
	/// Reads through the current manager, so CoreLifetimeManager must be set first or this throws.
	/// </summary>
	public Torverex.Devices.Contracts.Internal.DeviceManagement.IDevicesManager DevicesManager => CoreLifetimeManager.DevicesManager;

	public Torverex.Devices.IDirectXCapsUi DirectXCapsUi => CoreLifetimeManager.DirectXCapsUi;

	public Torverex.Devices.Arrangement.LayoutModel LayoutModel => ModelLifetimeManager.LayoutModel;

	public SympholightCore.AppConfiguration.ModelLifetimeManager ModelLifetimeManager
	{
		get
		{
			return modelLifetimeManager;
		}
		set
		{
			if (modelLifetimeManager == null || !modelLifetimeManager.Equals(value))
			{
				modelLifetimeManager = value;
				ModelLifetimeManagerChanged?.Invoke(this, new EventArgs());
			}
		}
	}

	public Torverex.Devices.Contracts.Internal.Configuration.ISystemModel SystemModel => ModelLifetimeManager.SystemModel;

	public Sympholight.Editor.AddressMapping.WireModel WireModel
	{
		get
		{
			return wireModel;
		}
		set
		{
			if (wireModel == null || !wireModel.Equals(value))
			{
				wireModel = value;
				WireModelChanged?.Invoke(this, new EventArgs());
			}
		}
	}

	public event EventHandler CoreLifetimeManagerChanged;
	public event EventHandler ModelLifetimeManagerChanged;
	public event EventHandler WireModelChanged;
}
