/*
 * Keeps a content scene object, and an optional editable clone of it, in step with the device
 * functions of one layout group. The constructor takes a reference on the scene and subscribes to
 * content and layout events, and DeleteScene undoes both. Layout changes flow into
 * UpdateSelection, which builds old-index and touched arrays, clears the stored position and size
 * collections, lets the adapter remap the scene's elements, and then recomputes normalized 2D
 * positions and sizes. The selected-function collection is replaced only after the remap, because
 * its old order supplies the indexes the remap reads. Edits on the clone reach the original only
 * through SaveCloneToOriginal.
 */
namespace SympholightCore.Arrangement
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using Torverex.Base.Collections;
	using Torverex.Base.Data.Arrangement;
	using Torverex.Content.Model;
	using Torverex.Content.Model.Scenes;
	using Torverex.Devices.Arrangement;
	using Torverex.Devices.Contracts.Internal.Configuration;
	using Torverex.Scripting.Compatibility;
	using SympholightCore.Internal;
	using ContentSceneType = Torverex.Content.Model.Scenes.ContentScene;

	public sealed class Scene
	{
		private readonly ISceneEffectAdapter mSympholightCore;
		/// <summary>
		/// Current device functions in the order of the scene's elements; RemapElements index
		/// arrays refer to positions in this list as it was before each update.
		/// </summary>
		private readonly ObservableRangeCollection<IDeviceFunction> mSelectedDeviceFunctions;
		/// <summary>
		/// Set on the first DeleteScene call so that later calls return at once and do not release
		/// or unsubscribe twice.
		/// </summary>
		private bool mApplicationClosing;
		/// <summary>
		/// Editable copy created in preview content by GetCloneForEdit; null until then, and every
		/// remap or layout update is mirrored onto it when present.
		/// </summary>
		private DesignTimeContentObject mContentSceneClone;
		private readonly DesignTimeContentObject mContentScene;
		private readonly LayoutGroup mLayoutGroup;
		private readonly ReadOnlyObservableCollection<IDeviceFunction> mDeviceFunctions;
		/// <summary>
		/// Functions whose devices count as touched; RemapElements receives one flag per function
		/// taken from this set.
		/// </summary>
		private HashSet<IDeviceFunction> mTouchedDevices;
		private readonly SceneModel mModel;
		private readonly ContentObjectType mEffectType;
		/// <summary>
		/// ID given to the clone, so GetCloneForEdit can find an existing clone in preview content
		/// before it creates another.
		/// </summary>
		private readonly Guid mPersistentCloneId;

		public event EventHandler NameChanged;
		public event EventHandler SceneDeleted;
		public event EventHandler SceneDevicesChanged;

		internal Scene(SceneModel model, LayoutGroup layoutGroup, DesignTimeContentObject contentScene, ISceneEffectAdapter sympholightCore, Guid persistentCloneId, HashSet<Guid> touchedDevices = null)
		{
			this.mModel = model;
			this.mLayoutGroup = layoutGroup;
			this.mContentScene = contentScene;
			this.mSympholightCore = sympholightCore;
			this.mEffectType = this.mSympholightCore.EffectType;
			this.mPersistentCloneId = persistentCloneId;

			// The reference taken here is balanced by Release or TryRemove in DeleteScene.
			contentScene.AddReference();
			contentScene.Owner.PropertyChanged += this.ContentPropertyChanged;
			layoutGroup.GroupItemsListChanged += this.LayoutGroup_ItemsCollectionChanged;
			layoutGroup.Layout.LayoutElementsMoved += this.Group_ListItemChanged;
			layoutGroup.Layout.LayoutElementsRotated += this.Group_ListItemChanged;
			layoutGroup.Layout.LayoutElementsScaled += this.Group_ListItemChanged;

			this.mSelectedDeviceFunctions = new ObservableRangeCollection<IDeviceFunction>();
			this.mDeviceFunctions = new ReadOnlyObservableCollection<IDeviceFunction>(this.mSelectedDeviceFunctions);
			// The set must exist before UpdateTouchedSet, which only adds to it.
			this.TouchedDevices = new HashSet<IDeviceFunction>();
			// A null ID set marks every function of the group as touched.
			this.UpdateTouchedSet(touchedDevices);

			// A true argument skips the remap when the element count already matches, but it still
			// fills in missing positions or sizes.
			this.UpdateSelection(true);
		}

		#region Propertys
		public DesignTimeContentObject ContentScene => this.mContentScene;
		public LayoutGroup TargetGroup => this.mLayoutGroup;
		public ReadOnlyObservableCollection<IDeviceFunction> DeviceFunctions => this.mDeviceFunctions;
		public HashSet<IDeviceFunction> TouchedDevices { get => this.mTouchedDevices; set => this.mTouchedDevices = value; }
		public SceneModel Model => this.mModel;
		public string Name
		{
			get => this.ContentScene.GetPropertyValue(BaseContentClass.PropertyDisplayName);
			set
			{
				this.ContentScene.SetPropertyValue(BaseContentClass.PropertyDisplayName, value);
				if(this.mContentSceneClone != null)
				{
					this.mContentSceneClone.SetPropertyValue(BaseContentClass.PropertyDisplayName, value);
				}
			}
		}
		public ContentObjectType SceneEffectType => this.mEffectType;
		public Guid PersistentCloneId => this.mPersistentCloneId;

		#endregion


		public void DeleteScene(bool deleteContent)
		{
			if(this.mApplicationClosing)
			{
				return;
			}

			this.mApplicationClosing = true;

			if(deleteContent)
			{
				// When the content is kept, only this scene's reference is dropped.
				this.ContentScene.Owner.TryRemove(this.ContentScene);
			}
			else
			{
				this.ContentScene.Release();
			}
			// Handlers are detached after the content is handled, so layout events can no longer
			// trigger UpdateSelection on a deleted scene.
			this.ContentScene.Owner.PropertyChanged -= this.ContentPropertyChanged;
			this.TargetGroup.GroupItemsListChanged -= this.LayoutGroup_ItemsCollectionChanged;
			this.TargetGroup.Layout.LayoutElementsMoved -= this.Group_ListItemChanged;
			this.TargetGroup.Layout.LayoutElementsRotated -= this.Group_ListItemChanged;
			this.TargetGroup.Layout.LayoutElementsScaled -= this.Group_ListItemChanged;

			this.SceneDeleted?.Invoke(this, EventArgs.Empty);
		}

		public void SaveCloneToOriginal()
		{
			if(this.mContentSceneClone != null)
			{
				// Only the elements property is copied, so the clone's remaining properties stay
				// as they are.
				var pValue = this.mContentSceneClone.FindPropertyByIdentifier(SceneEffectTypes.ElementsProperty).Value;
				this.ContentScene.FindPropertyByIdentifier(SceneEffectTypes.ElementsProperty).Value = pValue;
			}
		}

		public void RevertChangesToClone()
		{
			if(this.mContentSceneClone != null)
			{
				var pValue = this.ContentScene.FindPropertyByIdentifier(SceneEffectTypes.ElementsProperty).Value;
				this.mContentSceneClone.FindPropertyByIdentifier(SceneEffectTypes.ElementsProperty).Value = pValue;
			}
		}

		/// <summary>
		/// Gets the targeted devices as a set of IDs.
		/// </summary>
		public List<Guid> GetTouchedIDs()
		{
			// Several functions can belong to one device, so the set keeps each device ID once.
			var touched = new HashSet<Guid>();
			foreach(var device in this.TouchedDevices)
			{
				touched.Add(device.BusInterface.Device.ID);
			}

			return new List<Guid>(touched);
		}

		/// <summary>
		/// Should be called after RecreateScene and initilizes the touched set.
		/// </summary>
		public void UpdateTouchedSet(HashSet<Guid> touchedDeviceIds)
		{
			var funcs = new List<IDeviceFunction>();
			// Function lists are derived from the group's items and function class each time, not
			// from mSelectedDeviceFunctions.
			this.TargetGroup.Layout.GetFunctionsForItems(this.TargetGroup.Items, this.TargetGroup.FunctionClass, funcs);

			if(touchedDeviceIds != null)
			{
				foreach(var f in funcs)
				{
					var isTouched = touchedDeviceIds.Contains(f.BusInterface.Device.ID);
					if(isTouched)
					{
						this.TouchedDevices.Add(f);
					}
				}
			}
			else
			{
				foreach(var f in funcs)
				{
					// With no ID set, each function of the group is added as touched.
					this.TouchedDevices.Add(f);
				}
			}
		}

		public void RemoveSceneDevices(HashSet<IDeviceFunction> removedSceneDevices)
		{

			// The arrays are sized on the assumption that every removed function is currently
			// selected.
			var deviceFunctionCount = this.mSelectedDeviceFunctions.Count - removedSceneDevices.Count;
			var newSceneFunctions = new List<IDeviceFunction>(deviceFunctionCount);
			var deviceFunctionIndex = new Int32[deviceFunctionCount];
			var deviceFunctionIsTouched = new Boolean[deviceFunctionCount];

			int iDevice = 0;
			foreach(var deviceFunction in this.mSelectedDeviceFunctions)
			{
				if(!removedSceneDevices.Contains(deviceFunction))
				{
					newSceneFunctions.Add(deviceFunction);
					// IndexOf reads the list before ReplaceRange below, so it yields the old
					// index; for example, removing B from [A, B, C] gives indexes [0, 2].
					deviceFunctionIndex[iDevice] = this.mSelectedDeviceFunctions.IndexOf(deviceFunction);
					deviceFunctionIsTouched[iDevice] = this.TouchedDevices.Contains(deviceFunction);
					iDevice++;
				}
			}

			//Remove collections so we do not update the position / sizes multiple times
			this.ContentScene.SetPropertyValue(ContentSceneType.PropertyFunctionPositions, (CollectionPropertyValue<Vector3D>)null);
			this.ContentScene.SetPropertyValue(ContentSceneType.PropertyFunctionSizes, (CollectionPropertyValue<Size3D>)null);

			// The scene, and then the clone, is remapped with identical arrays so both keep the
			// same element order.
			this.mSympholightCore.RemapElements(this.ContentScene, deviceFunctionIndex, deviceFunctionIsTouched);

			if(this.mContentSceneClone != null)
			{
				this.mContentSceneClone.SetPropertyValue(ContentSceneType.PropertyFunctionPositions, (CollectionPropertyValue<Vector3D>)null);
				this.mContentSceneClone.SetPropertyValue(ContentSceneType.PropertyFunctionSizes, (CollectionPropertyValue<Size3D>)null);
				this.mSympholightCore.RemapElements(this.mContentSceneClone, deviceFunctionIndex, deviceFunctionIsTouched);
			}

			// Positions are recomputed before the collection is replaced, and UpdateArrangement
			// reads the layout, not the collection.
			this.UpdateArrangement();
			this.mSelectedDeviceFunctions.ReplaceRange(newSceneFunctions);

		}

		public void RecreateScene(List<Guid> touchedDevices)
		{
			// Clearing first matters because UpdateTouchedSet only adds, and stale functions would
			// otherwise stay touched.
			this.TouchedDevices.Clear();
			this.UpdateTouchedSet(new HashSet<Guid>(touchedDevices));
			this.UpdateSelection(true);
		}

		public DesignTimeContentObject GetCloneForEdit(DesignTimeContent previewContent)
		{
			// A clone already present in preview content is returned as is, keeping its unsaved
			// edits.
			var retVal = previewContent.Find(this.PersistentCloneId);
			if(retVal == null)
			{
				if(this.mContentSceneClone == null)
				{
					//Clone the ContentScene for editing
					var map = new Dictionary<Guid, Guid> { { ContentScene.ID, this.PersistentCloneId } };
					// The map gives the deep clone the persistent ID in place of the original
					// scene's ID.
					retVal = previewContent.CreateDeepClone(this.ContentScene, out var cloneMap, map, null);
				}
				else
				{
					//Create a new clone, since there are (unsaved) changes
					var map = new Dictionary<Guid, Guid> { { this.PersistentCloneId, this.PersistentCloneId } };
					// Cloning the previous clone while keeping its ID carries its unsaved edits
					// into the new preview content.
					retVal = previewContent.CreateDeepClone(this.mContentSceneClone, out var cloneMap, map, null);
				}
				this.mContentSceneClone = retVal;
			}
			return retVal;
		}

		internal void UpdateSelection(Boolean checkChange)
		{
			//only update if something changed
			var functions = new List<IDeviceFunction>();
			this.TargetGroup.Layout.GetFunctionsForItems(this.TargetGroup.Items, this.TargetGroup.FunctionClass, functions);

			// With checkChange true, only the element count is compared; if the adapter reports
			// the same count, no remap happens.
			if(!checkChange || !this.mSympholightCore.HasElementCount(this.ContentScene, functions.Count))
			{
				var deviceIndexes = new Int32[functions.Count];
				var deviceIsTouched = new Boolean[functions.Count];
				for(Int32 i = 0; i < functions.Count; i++)
				{
					var deviceFunction = functions[i];
					// A function that was not selected before gets -1 from IndexOf, which the
					// adapter receives as its old index.
					deviceIndexes[i] = this.mSelectedDeviceFunctions.IndexOf(deviceFunction);
					deviceIsTouched[i] = this.TouchedDevices.Contains(deviceFunction);
				}


				//Remove collections so we do not update the position / sizes multiple times
				this.ContentScene.SetPropertyValue(ContentSceneType.PropertyFunctionPositions, (CollectionPropertyValue<Vector3D>)null);
				this.ContentScene.SetPropertyValue(ContentSceneType.PropertyFunctionSizes, (CollectionPropertyValue<Size3D>)null);

				this.mSympholightCore.RemapElements(this.ContentScene, deviceIndexes, deviceIsTouched);

				if(this.mContentSceneClone != null)
				{
					this.mContentSceneClone.SetPropertyValue(ContentSceneType.PropertyFunctionPositions, (CollectionPropertyValue<Vector3D>)null);
					this.mContentSceneClone.SetPropertyValue(ContentSceneType.PropertyFunctionSizes, (CollectionPropertyValue<Size3D>)null);
					this.mSympholightCore.RemapElements(this.mContentSceneClone, deviceIndexes, deviceIsTouched);
				}

				this.UpdateArrangement();
			}


			// This covers the case where the count matched but the stored positions or sizes are
			// missing.
			if(this.ContentScene.GetPropertyValue(ContentSceneType.PropertyFunctionPositions) == null || this.ContentScene.GetPropertyValue(ContentSceneType.PropertyFunctionSizes) == null)
			{
				this.UpdateArrangement();
			}

			// Replaced last, so the next update reads this order as the old one.
			this.mSelectedDeviceFunctions.ReplaceRange(functions);
		}

		private void ContentPropertyChanged(Object sender, DesignTimePropertyEventArgs e)
		{
			var nameChanged = this.NameChanged;
			// Owner raises changes for all of its objects, so the event is filtered to this
			// scene's display name.
			if(nameChanged != null && e.Property.OwnerObject == this.ContentScene && e.Property.Description == BaseContentClass.PropertyDisplayName)
			{
				nameChanged(this, EventArgs.Empty);
			}
		}

		private void LayoutGroup_ItemsCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
		{
			if(e.Action == NotifyCollectionChangedAction.Remove)
			{
				// OldItems holds layout element indexes, which are looked up in FunctionsByItem to
				// untouch the functions of removed elements.
				foreach(var layoutElementIndex in e.OldItems)
				{
					var functions = this.TargetGroup.Layout.FunctionsByItem[(Int32)layoutElementIndex];

					foreach(var deviceFunction in functions)
					{
						this.TouchedDevices.Remove(deviceFunction);
					}
				}
			}

			// A false argument forces a full remap even when the function count is unchanged.
			this.UpdateSelection(false);
			this.SceneDevicesChanged?.Invoke(this, EventArgs.Empty);
		}

		private void Group_ListItemChanged(Object sender, LayoutElementsChangedEventArgs e)
		{
			// Moves, rotations and scales change only geometry, but they go through the same full
			// remap so positions and sizes are rebuilt.
			this.UpdateSelection(false);
		}

		private void UpdateArrangement()
		{
			var dimensions = this.TargetGroup.Layout.Dimensions;
			// Only 2D layouts produce positions and sizes; other dimensions leave the properties
			// as they are.
			if(dimensions == 2)
			{
				this.Update2DLayout();
			}
		}

		private void Update2DLayout()
		{
			var bbox = this.TargetGroup.Layout.GetFullBoundingBox2D(this.TargetGroup.Items);
			var left = bbox.Left;
			var bottom = bbox.Bottom;
			// These are reciprocal scale factors, not extents; for example, a box 20 wide gives
			// 0.05, and a zero width gives 0, which collapses every X to 0.
			var width = Math.Abs(bbox.Width) > double.Epsilon ? 1.0 / bbox.Width : 0;
			var height = Math.Abs(bbox.Height) > double.Epsilon ? 1.0 / bbox.Height : 0;

			if(this.TargetGroup.Layout.Dimensions != 2)
			{
				return;
			}

			var positions = new List<Vector3D>();
			var sizes = new List<Size3D>();

			foreach(var item in this.TargetGroup.Items)
			{
				var functions = new List<IDeviceFunction>();
				var posFunctions = new List<Vector2D>();
				// Negative items are skipped, so they add neither positions nor sizes.
				if(item < 0)
				{
					continue;
				}
				// Functions and positions are fetched for a single item, and the loop treats the
				// two lists as parallel by index.
				this.TargetGroup.Layout.GetFunctionsForItems(new List<Int32> { item }, this.TargetGroup.FunctionClass, functions);
				this.TargetGroup.Layout.GetFunctionPositions2D(new List<Int32> { item }, this.TargetGroup.FunctionClass, posFunctions);

				for(Int32 i = 0; i < posFunctions.Count; i++)
				{
					var function = functions[i];
					var pos = posFunctions[i];

					// Maps into the unit square: with left 10, width factor 0.05 and X 15, the
					// result is (15 - 10) * 0.05 = 0.25.
					positions.Add(new Vector3D((pos.X - left) * width, (pos.Y - bottom) * height, 0));
					var descriptor = function.BusInterface.Device.Type.LayoutDescriptor;
					if(descriptor == null)
					{
						// A device type with no layout descriptor gets an empty size, so its entry
						// still lines up with its position.
						sizes.Add(new Size3D());
					}
					else
					{
						int layoutIndex = item;
						if(layoutIndex >= 0 && layoutIndex < this.TargetGroup.Layout.Elements.Count)
						{
							// The descriptor's function size is normalized by the same factor as
							// the position and scaled by the element's own scale.
							sizes.Add(new Size3D(descriptor.FunctionSizeX * width * this.TargetGroup.Layout.Elements[layoutIndex].ScaleX,
								descriptor.FunctionSizeY * height * this.TargetGroup.Layout.Elements[layoutIndex].ScaleY, 0));
						}
					}
				}
			}

			// Writing the whole collections at once replaces the nulls set before the remap.
			this.ContentScene.SetPropertyValue(ContentSceneType.PropertyFunctionPositions, new CollectionPropertyValue<Vector3D>(positions));
			this.ContentScene.SetPropertyValue(ContentSceneType.PropertyFunctionSizes, new CollectionPropertyValue<Size3D>(sizes));

			if(this.mContentSceneClone != null)
			{
				this.mContentSceneClone.SetPropertyValue(ContentSceneType.PropertyFunctionPositions, new CollectionPropertyValue<Vector3D>(positions));
				this.mContentSceneClone.SetPropertyValue(ContentSceneType.PropertyFunctionSizes, new CollectionPropertyValue<Size3D>(sizes));
			}
		}
	}
}
