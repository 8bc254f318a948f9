/*
 * Presents one DMX bus as a layout layer element and moves its lock state between the editor and
 * the bus. The starting lock is read from the bus's is-locked attribute, and StoreLock writes the
 * element's Locked value back to that attribute. UpdateLock sends ParentalLocked to the layer
 * manager under the bus id, then raises the update event. GetElements lists the device ids in the
 * bus's slave role; the bus configuration layer collects these ids.
 */
using System;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Sympholight.Wave3D.LayoutLayers;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Interfaces.Dmx.Topology;

namespace Sympholight.Editor.Configuration.LayoutLayer.Layers
{
   internal sealed class BusConfigurationLayoutLayerElement : LayoutLayerElement
   {
      #region Fields

      /// <summary>
      /// Used only by UpdateLock to record the bus's lock state.
      /// </summary>
      private readonly ILayoutLayerManager layerManager;
      private readonly IBus bus;

      #endregion Fields

      #region Constructors

      /// <summary>
      /// Visibility always starts as Visible, and access starts as Locked only when the bus's
      /// is-locked attribute is true.
      /// </summary>
      public BusConfigurationLayoutLayerElement(IBus bus,
                                                ILayoutLayerManager layerManager,
                                                ILayoutLayer sublayer = null)
         : base(layerManager, sublayer, LayoutLayerVisible.Visible, bus.GetAttributeValue<bool>(DmxBus.AttributeIsLocked) ? LayoutLayerAccess.Locked : LayoutLayerAccess.Unlocked)
      {
         this.layerManager = layerManager;
         this.bus = bus;
      }

      #endregion Constructors

      #region Public Properties

      public override Guid ID
      {
         get
         {
            // Reads the id through the bus's IAttributedElement view.
            return (bus as IAttributedElement).ID;
         }
      }

      #endregion Public Properties

      #region Public Methods

      public Guid[] GetElements()
      {
         // A missing slave role or a null device list gives an empty array, never null.
         var elements = bus.GetRole(DmxBus.SlaveRole)?.Devices;
         if (elements == null)
            return new Guid[0];

         var result = new System.Collections.Generic.List<Guid>();
         // One id per role entry, taken from the entry's device, in enumeration order.
         foreach (var i in elements)
            result.Add(i.Device.ID);
         return result.ToArray();
      }

      #endregion Public Methods

      #region Protected Methods

      protected override void StoreLock()
      {
         bus.SetAttributeValue(DmxBus.AttributeIsLocked, Locked == LayoutLayerAccess.Locked);
      }

      public override void UpdateLock()
      {
         // Reads ParentalLocked, not this element's own Locked value.
         var value = ParentalLocked == LayoutLayerAccess.Locked;

         layerManager.SetLockedState(bus.ID, value);

         // Event auslösen
         OnUpdatedLocked();
      }

      protected override void StoreVisible()
      { }

      public override void UpdateVisible()
      { }

      public override void Dispose()
      { }

      #endregion Protected Methods
   }
}
