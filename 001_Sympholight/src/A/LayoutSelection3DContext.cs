/*
 * Turns 3D clicks and rubber-band selections on the canvas into content selection changes for
 * layout elements. Both paths pass their hits through a Selection3DMerger, which combines them
 * with the selection manager's current state, and push the result with UpdateSelectionThreadSafe.
 * An area selection relies on call order: OnAreaSelectionStart stores the starting mouse state,
 * and OnAreaSelectionFinish builds a selection cube from it and the final mouse state. The finish
 * handler also records on the 3D selection manager which entity the selection is reported against.
 * Hover and drag events are ignored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WaveEngine.Common.Input;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;
using Sympholight;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Interfaces.Wave3D.Tools;
using Sympholight.Wave3D.Camera;
using Sympholight.Wave3D.Collider;
using Sympholight.Wave3D.Geometrie;
using Sympholight.Wave3D.Tools;
using Sympholight.Wave3D.Updater;

namespace A
{
	internal sealed class LayoutSelection3DContext : ISelection3DContext, IDisposable
	{
		private readonly ISelectionManager selectionManager;
		private readonly EntityManager entityManager;
		private readonly ISelection3DManager selection3DManager;
		private readonly IWaveCanvasConfiguration configuration;
		/// <summary>
		/// Built on the same content selection manager this class updates, so each merge sees the
		/// selection the previous update wrote.
		/// </summary>
		private readonly Selection3DMerger merger;
		/// <summary>
		/// Written only by OnAreaSelectionStart; if a finish arrives without a start, the cube is
		/// built from the default MouseState.
		/// </summary>
		private MouseState areaStartMouseState;
		public LayoutSelection3DContext(IWaveCanvasConfiguration canvasConfiguration)
		{
			selectionManager = canvasConfiguration.Editors.ContentSelectionManager;
			entityManager = canvasConfiguration.Core.EntityManager;
			selection3DManager = canvasConfiguration.Editors.Selection3DManager;
			configuration = canvasConfiguration;
			merger = new Selection3DMerger(selectionManager);
		}
		public void Dispose()
		{
		}
		public bool ForceDrag
		{
			get
			{
				return OF.IQ(27065) != 0;
			}
		}
		public bool SelectionAllowed
		{
			get
			{
				return OF.IQ(27069) != 0;
			}
		}
		public void OnSelected(object sender, EntitySelectionEventArgs args)
		{
			if ((object)args.Entity != null)
			{
				// The LayoutElementUpdater found here is held through its SystemModelUpdater base
				// type; entities without one fall through and change nothing.
				SystemModelUpdater systemModelUpdater = args.Entity.FindComponent<LayoutElementUpdater>(OF.IQ(27073) != 0);
				if ((object)systemModelUpdater != null)
				{
					// Merge gets a one-element list holding the clicked element and may return
					// more or fewer elements, depending on the current selection.
					IList<Torverex.Devices.Arrangement.LayoutElement> list = merger.Merge(new List<Torverex.Devices.Arrangement.LayoutElement>()
					{
						systemModelUpdater.GetLayoutElement()
					});
					IList<object> objectList = new List<object>();
					for (int index = OF.IQ(27077); index < list.Count; index += OF.IQ(27081))
					{
						// Only merged entries that are LayoutItem instances reach the selection
						// manager; other layout elements are dropped.
						Torverex.Devices.Arrangement.LayoutItem layoutItem = list[index] as Torverex.Devices.Arrangement.LayoutItem;
						if ((object)layoutItem != null)
							objectList.Add(layoutItem);
					}
					selectionManager.UpdateSelectionThreadSafe(objectList, OF.IQ(27085) != 0);
					return;
				}
			}
			else
			{
				// A click on empty space merges a null list, and, unlike the hit path, every
				// returned element is passed on without a LayoutItem filter.
				IList<Torverex.Devices.Arrangement.LayoutElement> list1 = merger.Merge((IList<Torverex.Devices.Arrangement.LayoutElement>)null);
				IList<object> objectList1 = new List<object>();
				for (int index = OF.IQ(27089); index < list1.Count; index += OF.IQ(27093))
				{
					Torverex.Devices.Arrangement.LayoutElement layoutElement = list1[index];
					objectList1.Add(layoutElement);
				}
				selectionManager.UpdateSelectionThreadSafe(objectList1, OF.IQ(27097) != 0);
			}
		}
		public void OnMouseEnter(object sender, EntitySelectionEventArgs args)
		{
		}
		public void OnMouseLeave(object sender, EntitySelectionEventArgs args)
		{
		}
		public void OnDragStart(object sender, EntitySelectionEventArgs args)
		{
		}
		public void OnDraging(object sender, EntitySelectionEventArgs args)
		{
		}
		public void OnDragFinish(object sender, EntitySelectionEventArgs args)
		{
		}
		public void OnDragCancel(object sender, EntitySelectionEventArgs args)
		{
		}
		public void OnAreaSelectionStart(object sender, AreaSelectionEventArgs args)
		{
			areaStartMouseState = args.MouseState;
		}
		public void OnAreaSelectionChanged(object sender, AreaSelectionEventArgs args)
		{
		}
		public void OnAreaSelectionFinish(object sender, AreaSelectionEventArgs args)
		{
			IList<Torverex.Devices.Arrangement.LayoutElement> layoutElementList = this.CollectIntersectingElements(args);
			// The recorded event args depend on the hit count: one branch reports no entity, one
			// reports the single hit's entity, and the rest report the shared
			// FixtureSelectionEntity.
			if (layoutElementList.Count <= OF.IQ(27101))
				selection3DManager.LastEntitySelectionEventArgs = new EntitySelectionEventArgs(null, Vector3.Zero, OF.iqd(27105));
			else if (layoutElementList.Count == OF.IQ(27109))
			{
				Torverex.Devices.Arrangement.LayoutElement layoutElement = layoutElementList[OF.IQ(27113)];
				Entity entity;
				// The single hit is looked up in the scene by its Id; if the lookup fails,
				// LastEntitySelectionEventArgs keeps its previous value.
				if (configuration.Core.Scene.EntitiesLookupDictionary.TryGetValue(layoutElement.Id, out entity))
				{
					Transform3D transform3D = entity.FindComponent<Transform3D>(OF.IQ(27117) != 0);
					Camera cameraScene = SympholightCamera.CameraScene;
					// Depth is the camera-to-entity distance scaled by a constant over the clip
					// range; for near 1, far 101 and distance 50 it is that constant times 0.5.
					float depth = OF.iqd(27121) / (cameraScene.FarPlane - cameraScene.NearPlane) * (transform3D.Position - cameraScene.Position).Length();
					selection3DManager.LastEntitySelectionEventArgs = new EntitySelectionEventArgs(entity, transform3D.Position, depth);
				}
			}
			else
				selection3DManager.LastEntitySelectionEventArgs = new EntitySelectionEventArgs(selection3DManager.FixtureSelectionEntity, Vector3.Zero, OF.iqd(27125));
			// With nothing selected in 3D and nothing hit, no update is sent, so an empty
			// rubber-band drag leaves the selection untouched.
			if (selectionManager.Control3DSelection.Count == 0 && layoutElementList.Count == 0)
				return;
			IList<Torverex.Devices.Arrangement.LayoutElement> layoutElements = merger.Merge(layoutElementList);
			IList<object> objectList = new List<object>();
			for (int index = OF.IQ(27129); index < layoutElements.Count; index += OF.IQ(27133))
			{
				Torverex.Devices.Arrangement.LayoutItem layoutItem = layoutElements[index] as Torverex.Devices.Arrangement.LayoutItem;
				if ((object)layoutItem != null)
					objectList.Add(layoutItem);
			}
			selectionManager.UpdateSelectionThreadSafe(objectList, OF.IQ(27137) != 0);
		}
		public void OnAreaSelectionCancel(object sender, AreaSelectionEventArgs args)
		{
		}

		protected Collection<Torverex.Devices.Arrangement.LayoutElement> CollectIntersectingElements(AreaSelectionEventArgs args)
		{
			// Depends on areaStartMouseState from OnAreaSelectionStart; the cube spans the start
			// and current mouse positions.
			SelectionCubeCollider selectionCubeCollider = new SelectionCubeCollider(SelectionCubeGeometry.CreateSelectionGeometry(areaStartMouseState, args.MouseState));
			Collection<Torverex.Devices.Arrangement.LayoutElement> layoutElements = new Collection<Torverex.Devices.Arrangement.LayoutElement>();
			foreach (Entity entity in this.entityManager.AllEntities)
			{
				if (entity.IsVisible)
				{
					Transform3D transform3D = entity.FindComponent<Transform3D>(OF.IQ(27141) != 0);
					LayoutElementUpdater layoutElementUpdater = entity.FindComponent<LayoutElementUpdater>(OF.IQ(27145) != 0);
					// An entity counts only if it is visible, has both components and a non-empty
					// Guid, and its transform intersects the cube.
					if (layoutElementUpdater != null && transform3D != null && (!layoutElementUpdater.Guid.Equals(Guid.Empty) && selectionCubeCollider.Intersects(transform3D)))
						layoutElements.Add(layoutElementUpdater.GetLayoutElement());
				}
			}
			return layoutElements;
		}
	}
}
