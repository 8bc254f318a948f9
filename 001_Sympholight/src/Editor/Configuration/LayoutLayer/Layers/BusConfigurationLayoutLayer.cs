/*
 * Gathers the bus configuration under one layout layer and saves that layer's lock as a single
 * flag on the system model. The layer has a fixed display name from the editor's string resources
 * and no layout. Its device ids come from its sublayers and from its bus elements. Each bus
 * element reports the devices in its bus's slave role, and the merged list has duplicates removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dmx.Topology;

namespace Sympholight.Editor.Configuration.LayoutLayer.Layers
{
   internal sealed class BusConfigurationLayoutLayer : Sympholight.Wave3D.LayoutLayers.LayoutLayer
   {
      #region Fields

      /// <summary>
      /// Receives the busses' lock flag in StoreLock; this class uses it for nothing else.
      /// </summary>
      private readonly ISystemModel model;

      #endregion Fields

      #region Constructors

      /// <summary>
      /// Passes null as the layout to the base, so this layer is not bound to any layout.
      /// </summary>
      public BusConfigurationLayoutLayer(ISystemModel model,
                                       Sympholight.Wave3D.LayoutLayers.ILayoutLayerManager layerManager,
                                       IList<Sympholight.Wave3D.LayoutLayers.ILayoutLayerElement> elements = null, IList<Sympholight.Wave3D.LayoutLayers.ILayoutLayer> sublayers = null,
                                       Sympholight.Wave3D.LayoutLayers.LayoutLayerVisible visible = Sympholight.Wave3D.LayoutLayers.LayoutLayerVisible.Visible,
                                       Sympholight.Wave3D.LayoutLayers.LayoutLayerAccess access = Sympholight.Wave3D.LayoutLayers.LayoutLayerAccess.Unlocked)
         : base(Common.LayoutLayerStrings.BusConfigurationLayoutLayerName, null, layerManager, elements, sublayers, visible, access)
      {
         this.model = model;
      }

      #endregion Constructors

      #region Protected Methods

      protected override void StoreLock()
      {
         // Stores only this layer's own lock, not the inherited one, so the busses keep their own
         // setting.
         var value = Locked == Sympholight.Wave3D.LayoutLayers.LayoutLayerAccess.Locked;
         model.BussesLocked = value;
      }

      protected override void StoreVisible()
      { }

      #endregion Protected Methods

      #region Public Methods

      public override Guid[] GetGuids()
      {
         // Sublayer ids are added before element ids.
         var list = new List<Guid>();

         // Each sublayer is asked for its own ids.
         for (int i = 0; i < Sublayers.Count; i += 1)
         {
            var layer = Sublayers[i];
            list.AddRange(layer.GetGuids());
         }

         for (int i = 0; i < Elements.Count; i += 1)
         {
            // Every element must be a BusConfigurationLayoutLayerElement, because only that type
            // provides GetElements.
            var element = Elements[i] as BusConfigurationLayoutLayerElement;
            list.AddRange(element.GetElements());
         }

         // An id reached more than once appears once: sublayer ids {A,B} and element ids {B,C}
         // give {A,B,C}.
         return list.Distinct().ToArray();
      }

      #endregion Public Methods
   }
}
