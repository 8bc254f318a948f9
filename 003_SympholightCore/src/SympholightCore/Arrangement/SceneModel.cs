/*
 * Keeps the ordered, observable list of scenes and tracks whether it has been edited. Scenes can
 * only be created for device function classes that have an entry in the adapter table, which
 * supplies the effect type and the active and inactive element values. Adding a scene subscribes
 * to its SceneDeleted event, and the handler drops the scene again. Each add, insert or removal
 * marks the model dirty. Marking it dirty stamps a timestamp that also advances a shared
 * last-change value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torverex.Base.Utils;
using Torverex.Content.Model;
using Torverex.Content.Model.Scenes;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.OldRenderEngine.Rendering.Faders;
using Torverex.Scripting.Compatibility;
using SympholightCore.Internal;

namespace SympholightCore.Arrangement
{
	public sealed class SceneModel : IEditableModel
	{
		/// <summary>
		/// Maps each supported device function class to the adapter that fills scene elements of
		/// its value type. The second argument is the value for an active element and the third for
		/// an inactive one.
		/// </summary>
		private readonly Dictionary<IDeviceFunctionClass, ISceneEffectAdapter> effectAdapters = new Dictionary<IDeviceFunctionClass, ISceneEffectAdapter>
		{
			{ RgbFaderFuncSpec.Class, new SceneEffectAdapter<ProPhotoColor>(SceneEffectTypes.ColorType, new ProPhotoColor(0f, 0f, 0f, 1f), new ProPhotoColor(0f, 0f, 0f, 0f)) },
			{ IntensityFaderFuncSpec.Class, new SceneEffectAdapter<HdrIntensity>(SceneEffectTypes.IntensityType, new HdrIntensity(0f, 1f), new HdrIntensity(0f, 0f)) },
			{ RgbwFaderFuncSpec.Class, new SceneEffectAdapter<RgbwColor>(SceneEffectTypes.RgbwType, new RgbwColor(0f, 0f, 0f, 0f, 1f), new RgbwColor(0f, 0f, 0f, 0f, 0f)) }
		};
		private readonly ObservableCollection<Scene> scenes = new ObservableCollection<Scene>();
		private bool isDirty;
		private long lastChange;
		/// <summary>
		/// Read-only view over scenes, handed out through Scenes so callers cannot change the list
		/// directly.
		/// </summary>
		private readonly ReadOnlyObservableCollection<Scene> readOnlyScenes;

		public SceneModel()
		{
			readOnlyScenes = new ReadOnlyObservableCollection<Scene>(scenes);
		}

		public ReadOnlyObservableCollection<Scene> Scenes { get { return readOnlyScenes; } }

		public bool IsDirty
		{
			get { return isDirty;}
			set
			{
				// Setting true stamps the time even when the model is already dirty, so repeated
				// edits keep moving LastChange forward.
				if (value)
					LastChange = HighResolutionCounter.ClockMicroseconds;

				var flag = isDirty != value;
				isDirty = value;
				// IsDirtyChanged is raised only on an actual transition, not on every assignment.
				if (flag)
				{
					var eventHandler = IsDirtyChanged;
					if (eventHandler == null)
						return;
					eventHandler(this, EventArgs.Empty);
				}
			}
		}

		public long LastChange
		{
			get { return lastChange; }
			set
			{
				lastChange = value;
				// The shared value only ever moves forward: with a shared value of 500 and an
				// assignment of 300, it stays 500.
				EditableModelCommon.LastChange = Math.Max(EditableModelCommon.LastChange, value);
			}
		}

		private bool modifiedDuringLoad;
		public bool ModifiedDuringLoad { get { return modifiedDuringLoad; } set { modifiedDuringLoad = value; } }

		public event EventHandler IsDirtyChanged;

		public void Reset()
		{
			// Handlers are set aside during Clear so the deletions it causes raise no dirty
			// notification, and restored afterwards.
			var isDirtyChanged = IsDirtyChanged;
			IsDirtyChanged = null;
			Clear();
			isDirty = false;
			IsDirtyChanged = isDirtyChanged;
		}

		public void Clear()
		{
			// Deletes work from a snapshot, since a deleted scene can leave scenes through
			// OnSceneDeleted while the loop runs.
			var array = new Scene[scenes.Count];
			scenes.CopyTo(array, 0);
			for (var i = 0; i < array.Length; i++)
				array[i].DeleteScene(true);
		}

		public bool CanCreateScene(IDeviceFunctionClass deviceFunctionClass)
		{
			return effectAdapters.ContainsKey(deviceFunctionClass);
		}

		public Scene CreateScene(LayoutGroup layoutGroup, DesignTimeContentObject contentScene, HashSet<Guid> touchedDevices = null)
		{
			// Unsupported function classes yield null rather than an exception; CanCreateScene
			// checks the same condition.
			if (!effectAdapters.TryGetValue(layoutGroup.FunctionClass, out var adapter))
				return null;
			return new Scene(this, layoutGroup, contentScene, adapter, Guid.NewGuid(), touchedDevices);
		}

		/// <summary>
		/// Same as the overload above, but takes the given cloneId instead of a fresh Guid.
		/// </summary>
		public Scene CreateScene(LayoutGroup layoutGroup, DesignTimeContentObject contentScene, Guid cloneId, HashSet<Guid> touchedDevices = null)
		{
			if (!effectAdapters.TryGetValue(layoutGroup.FunctionClass, out var adapter))
				return null;
			return new Scene(this, layoutGroup, contentScene, adapter, cloneId, touchedDevices);
		}

		public void AddScene(Scene scene)
		{
			if (scene == null)
				throw new ArgumentNullException(nameof(scene));
			// A scene already in the list is ignored, so its SceneDeleted handler is never
			// attached twice.
			if (scenes.Contains(scene))
				return;
			scenes.Add(scene);
			scene.SceneDeleted += OnSceneDeleted;
			IsDirty = true;
		}

		public void InsertScene(int index, Scene scene)
		{
			if (scene == null)
				throw new ArgumentNullException(nameof(scene));
			if(scenes.Contains(scene))
				return;
			scenes.Insert(index, scene);
			scene.SceneDeleted += OnSceneDeleted;
			IsDirty = true;
		}

		public Scene GetScene(Guid sceneId)
		{
			foreach (var scene in Scenes)
			{
				// Matches on the content scene's ID and returns the first hit, or null when none
				// matches.
				if(scene.ContentScene.ID.Equals(sceneId))
					return scene;
			}
			return null;
		}

		private void OnSceneDeleted(object sender, EventArgs e)
		{
			// Senders that are not scenes, or are no longer in the list, are ignored.
			if (!(sender is Scene scene))
				return;
			var index = scenes.IndexOf(scene);
			if (index <= -1)
				return;
			scenes.RemoveAt(index);
			scene.SceneDeleted -= OnSceneDeleted;
			IsDirty = true;
		}

		public List<Scene> GetScenesForGroup(Guid layoutGroupID)
		{
			return Scenes.Where(scene => scene.TargetGroup.ID.Equals(layoutGroupID)).ToList();
		}
	}
}
