/*
 * Sets one value on a configuration attribute of one or more elements (devices, buses or bus
 * interfaces) and can undo the change. Elements are stored when the command is built, but every
 * run looks each one up again in the model by id and skips any that no longer exist. ExecuteCore
 * records each element's old value before writing. When the attribute is an element's name, a
 * unique name component for the element's type can adjust the new name, and undo releases and
 * re-registers names. UnExecuteCore reads the old values that ExecuteCore recorded, so it needs
 * ExecuteCore to have run first.
 */
using System.Collections.Generic;
using Torverex.Contracts.Internal;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;

namespace Sympholight.Commands.Devices
{
	/// <summary>
	/// Provides a command for changing the value of a device configuration attribute.
	/// </summary>
	public class ChangeAttributeCommand : AbstractCommand
	{
		public ChangeAttributeCommand(object value, IAttributeAccessorBase attributeAccessor, CommandManager.FocusDelegate focus, bool forceValueUpdate = false) : base(focus)
		{
			this._model = attributeAccessor.Model;
			this._elements.Add(attributeAccessor.Owner);
			this._descriptors.Add(attributeAccessor.Descriptor);
			this._value = value;
			this._forceValueUpdate = forceValueUpdate;
		}

		/// <summary>
		/// With an empty array the model and value stay unset and _elements stays empty, so
		/// CoreCanExecute returns false.
		/// </summary>
		public ChangeAttributeCommand(object value, IAttributeAccessorBase[] attributeAccessors, CommandManager.FocusDelegate focus, bool forceValueUpdate = false) : base(focus)
		{
			this._forceValueUpdate = forceValueUpdate;
			if (attributeAccessors.Length == 0)
			{
				return;
			}
			this._model = attributeAccessors[0].Model;
			this._value = value;
			IAttributeAccessorBase[] array = attributeAccessors;
			for (int i = 0; i < array.Length; i++)
			{
				IAttributeAccessorBase iattributeAccessorBase = array[i];
				this._elements.Add(iattributeAccessorBase.Owner);
				this._descriptors.Add(iattributeAccessorBase.Descriptor);
			}
		}

		/// <summary>
		/// The description uses only the first descriptor, even when several elements are changed.
		/// </summary>
		public override string GetUndoDescription()
		{
			return A.MF.IQ(282532) + this._descriptors[0].Identifier;
		}

		public override string GetRedoDescription()
		{
			return A.MF.IQ(282557) + this._descriptors[0].Identifier;
		}

		protected override void ExecuteCore()
		{
			// A new list on every run, so a redo records the values that are current at that
			// point.
			this._oldValues = new List<object>();
			for (int i = 0; i < this._elements.Count; i++)
			{
				IAttributedElement attributedElement = this.GetElement(i);
				// Elements that no longer exist in the model are skipped and add a null placeholder, so
				// indexes in _oldValues stay aligned with _elements.
				if (attributedElement == null)
				{
					this._oldValues.Add(null);
				}
				if (attributedElement != null)
				{
					object value = attributedElement.GetAttribute(this._descriptors[i]).GetValue();
					this._oldValues.Add(value);
					object obj = this._value;
					// For name attributes the requested name goes through the unique name
					// component. ChangeName receives the current name and the requested name and
					// returns the name that is actually stored, which can differ from _value.
					if (this._descriptors[i] == attributedElement.NameAttributeDescriptor)
					{
						IUniqueNameComponent iuniqueNameComponent = null;
						ISystemDevice systemDevice = attributedElement as SystemDevice;
						if (systemDevice == null)
						{
							if (attributedElement is IBus)
							{
								iuniqueNameComponent = this._model.FindUniqueNameComponent(((IBus)attributedElement).Type);
							}
						}
						else
						{
							iuniqueNameComponent = this._model.FindUniqueNameComponent(systemDevice.Type);
						}
						if (iuniqueNameComponent != null)
						{
							obj = iuniqueNameComponent.ChangeName((string)value, (string)obj);
						}
					}
					// The flag set at construction picks the same setter here and in
					// UnExecuteCore.
					if (this._forceValueUpdate)
					{
						attributedElement.GetAttribute(this._descriptors[i]).SetValueForceUpdate(obj);
					}
					else
					{
						attributedElement.GetAttribute(this._descriptors[i]).SetValue(obj);
					}
				}
			}
		}

		protected override void UnExecuteCore()
		{
			for (int i = 0; i < this._elements.Count; i++)
			{
				IAttributedElement attributedElement = this.GetElement(i);
				if (attributedElement != null)
				{
					if (this._descriptors[i] == attributedElement.NameAttributeDescriptor)
					{
						IUniqueNameComponent iuniqueNameComponent = null;
						ISystemDevice systemDevice = attributedElement as ISystemDevice;
						if (systemDevice == null)
						{
							if (attributedElement is IBus)
							{
								iuniqueNameComponent = this._model.FindUniqueNameComponent(((IBus)attributedElement).Type);
							}
						}
						else
						{
							iuniqueNameComponent = this._model.FindUniqueNameComponent(systemDevice.Type);
						}
						// Releasing the current name before registering the old one without a
						// check keeps the name registry in step with the name being restored.
						if (iuniqueNameComponent != null)
						{
							iuniqueNameComponent.ReleaseName((string)attributedElement.GetAttribute(this._descriptors[i]).GetValue());
							iuniqueNameComponent.RegisterNameWithoutCheck((string)this._oldValues[i]);
						}
					}
					if (this._forceValueUpdate)
					{
						attributedElement.GetAttribute(this._descriptors[i]).SetValueForceUpdate(this._oldValues[i]);
					}
					else
					{
						attributedElement.GetAttribute(this._descriptors[i]).SetValue(this._oldValues[i]);
					}
				}
			}
		}

		protected override bool CoreCanExecute()
		{
			return this._elements.Count > 0;
		}

		protected override bool CoreCanUnExecute()
		{
			return this.CoreCanExecute();
		}

		/// <summary>
		/// Returns the model's current object for the stored element, or null if it is gone or of
		/// an unhandled kind. A bus interface has no id lookup here, so it is found by position: an
		/// interface at index 2 of device D resolves to BusInterfaces[2] of the model's current
		/// device with D's id.
		/// </summary>
		private IAttributedElement GetElement(int index)
		{
			if (this._elements[index] is SystemDevice)
			{
				return this._model.GetDevice(this._elements[index].ID);
			}
			if (this._elements[index] is IBus)
			{
				return this._model.GetBus(this._elements[index].ID);
			}
			IBusInterface busInterface = this._elements[index] as IBusInterface;
			if (busInterface != null)
			{
				int position = busInterface.Device.BusInterfaces.IndexOf(busInterface);
				ISystemDevice device = this._model.GetDevice(busInterface.Device.ID);
				if (device != null)
				{
					return device.BusInterfaces[position];
				}
			}
			return null;
		}

		private readonly ISystemModel _model;

		private readonly List<IAttributedElement> _elements = new List<IAttributedElement>();

		private readonly List<IAttributeDescriptorBase> _descriptors = new List<IAttributeDescriptorBase>();

		private readonly object _value;

		private readonly bool _forceValueUpdate;

		/// <summary>
		/// One entry per element, with null for elements that were missing during ExecuteCore.
		/// </summary>
		private List<object> _oldValues;
	}
}
