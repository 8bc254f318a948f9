/*
 * Presents a layout group as a layout layer named after the group and bound to its layout, and
 * uses the group's ID as its own. Changes to the layer's lock and visibility are written to the
 * group's IsLocked and IsVisible flags.
 */
using System;
using System.Collections.Generic;
using Sympholight.Wave3D.LayoutLayers;
using Torverex.Devices.Arrangement;

namespace Sympholight.Editor.Configuration.LayoutLayer.Layers
{
   internal sealed class GroupLayoutLayer : Sympholight.Wave3D.LayoutLayers.LayoutLayer
   {
      #region Fields

      private readonly LayoutGroup group;

      #endregion Fields

      #region Constructors

      /// <summary>
      /// The group's Name and Layout are read for the base call, before the field is assigned.
      /// </summary>
      public GroupLayoutLayer(LayoutGroup group,
                              ILayoutLayerManager layerManager,
                              IList<ILayoutLayerElement> elements = null, IList<ILayoutLayer> sublayers = null,
                              LayoutLayerVisible visible = LayoutLayerVisible.Visible, LayoutLayerAccess access = LayoutLayerAccess.Unlocked)
         : base(group.Name, group.Layout, layerManager, elements, sublayers, visible, access)
      {
         this.group = group;
      }

      #endregion Constructors

      #region Public Properties

      public override Guid ID
      {
         get
         {
            return group.ID;
         }
      }

      #endregion Public Properties

      #region Protected Methods

      protected override void StoreLock()
      {
         // When no group is held, nothing is stored.
         if (group == null)
            return;
         group.IsLocked = Locked == LayoutLayerAccess.Locked;
      }

      protected override void StoreVisible()
      {
         if (group == null)
            return;
         // Only the Visible state maps to true, and any other LayoutLayerVisible value sets
         // IsVisible to false.
         group.IsVisible = Visible == LayoutLayerVisible.Visible;
      }

      #endregion Protected Methods
   }
}
