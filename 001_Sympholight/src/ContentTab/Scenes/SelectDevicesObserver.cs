/*
 * Watches device attribute changes from the system model and keeps the scene being edited in step.
 * Only three attributes count: the ballast color type, the dimming curve and the device name. A
 * name change on a function in the current scene notifies that scene, while a color type or
 * dimming curve change rebuilds the current model through the manager, and only for group scenes.
 * Loading and clearing do nothing here.
 */
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Interfaces.Dali;
using SympholightCore.Arrangement;

namespace Sympholight.ContentTab.Scenes
{
	internal sealed class SelectDevicesObserver : ShowTopologyObserver
	{
		private readonly SceneModelManager _sceneEditor;
		/// <summary>
		/// Descriptors that OnAttributeChanged reacts to; filled in the constructor and not changed
		/// afterwards.
		/// </summary>
		private readonly HashSet<IAttributeDescriptorBase> _registeredAttributes = new HashSet<IAttributeDescriptorBase>();

		public SelectDevicesObserver(ISystemModel systemModel, SceneModelManager sceneEditor)
			: base(systemModel)
		{
			_sceneEditor = sceneEditor;
			_registeredAttributes.Add(DaliBallastType.AttributeColorType);
			_registeredAttributes.Add(DaliBallastType.AttributeDimmingCurve);
			_registeredAttributes.Add(SystemDevice.NameAttribute);
		}

		protected override void LoadFromModel(Torverex.Devices.Contracts.Internal.Configuration.Enums.UpdateCallerType callerType)
		{
		}

		protected override void Clear()
		{
		}

		protected override void OnAttributeChanged(IAttributeAccessorBase attribute)
		{
			SceneModelBase scene = _sceneEditor.SceneModel;
			if (scene != null && _registeredAttributes.Contains(attribute.Descriptor))
			{
				var functionOfAttribute = GetFunction(attribute);
				// Changes on devices whose ballast function is not part of the current scene are
				// ignored.
				if (scene.DeviceFunctions.Contains(functionOfAttribute))
				{
					// Reference comparison picks out the name descriptor; the other two registered
					// descriptors fall through to the group-scene rebuild.
					if (ReferenceEquals(attribute.Descriptor, SystemDevice.NameAttribute))
					{
						scene.OnDeviceFunctionChanged(functionOfAttribute);
					}
					else
					{
						//Offline is always a group scene
						if (scene is GroupSceneModel)
						{
							_sceneEditor.ReappointCurrentSceneModel();
						}
					}
				}
			}
		}
		/// <summary>
		/// Returns null when the owner is not a device or has no DALI ballast function; any
		/// exception is swallowed.
		/// </summary>
		private static IDeviceFunction GetFunction(IAttributeAccessorBase attribute)
		{
			IDeviceFunction deviceFunction = null;
			try
			{
				deviceFunction = ((ISystemDevice)attribute.Owner).FindBusInterface("DALI").FindFunction(Torverex.Devices.Interfaces.Dali.Faders.DaliBallastFuncSpec.Class.Name);
			}
			catch (System.Exception)
			{
			}
			return deviceFunction;
		}
	}
}
