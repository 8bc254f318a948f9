/*
 * Presents a bus and its layout layer element as an editable show tree node whose name is the
 * bus's own name. The constructor subscribes to the bus model's attribute changes, and a name
 * attribute change raises a Name change and re-sorts the parent. Cleanup removes that handler and
 * drops the bus reference.
 */
namespace Sympholight.ShowDeviceTree
{
	using System;

	using Torverex.Contracts.Internal;
	using Torverex.Devices.Contracts.Internal.Configuration;
	using Torverex.Devices.Contracts.Internal.Configuration.Attributes;

	using Sympholight.Wave3D.LayoutLayers;

	public sealed class DmxBusShowElement : ShowElement
	{
		private IBus dmxBus;

		private ILayoutLayerElement layoutLayer;

		public DmxBusShowElement(IBus bus, ILayoutLayerElement layer)
		{
			this.DmxBus = bus;
			// Both bus and bus.Model must be non-null here; the subscription keeps this element
			// reachable from the model until Cleanup removes it.
			bus.Model.AttributeChanged += this.OnDeviceAttributeChanged;
			this.LayoutLayer = layer;
		}

		public IBus DmxBus
		{
			get
			{
				return this.dmxBus;
			}

			private set
			{
				this.dmxBus = value;
			}
		}

		public ILayoutLayerElement LayoutLayer
		{
			get
			{
				return this.layoutLayer;
			}

			private set
			{
				this.layoutLayer = value;
			}
		}

		public override string Name
		{
			get => this.DmxBus.Name;
			set
			{
				var oldName = this.DmxBus.Name;
				var newName = value;

				IUniqueNameComponent nameComponent = this.DmxBus.Model.FindUniqueNameComponent(this.DmxBus.Type);
				if (nameComponent != null)
				{
					// An unnamed bus gets a suggested name, while a named one is renamed through
					// the component, so the stored name can differ from the typed value.
					newName = oldName == null ? nameComponent.SuggestName(value, false) : nameComponent.ChangeName(oldName, value);
				}

				this.DmxBus.Name = newName;
				this.OnPropertyChanged(nameof(this.Name));
				if (this.Parent != null)
					this.Parent.RefreshSort(false);
			}
		}

		public override bool IsEditable => true;

		public override void Cleanup()
		{
			// The null checks let Cleanup run twice, since the first call sets DmxBus to null.
			if (this.DmxBus?.Model != null)
			{
				this.DmxBus.Model.AttributeChanged -= this.OnDeviceAttributeChanged;

			}

			this.DmxBus = null;
			base.Cleanup();
		}

		private void OnDeviceAttributeChanged(object sender, AttributeEventArgs e)
		{
			// Only changes to the owner's name attribute are passed on; every other attribute
			// change is ignored.
			if (e.Attribute.Descriptor == e.Attribute.Owner.NameAttributeDescriptor)
			{
				this.OnPropertyChanged(nameof(this.Name));
				if (this.Parent != null)
					this.Parent.RefreshSort(false);
			}

		}
	}
}
