/*
 * Rebuilds scenes from a saved scene model into the editable SceneModel, tying each to an existing
 * layout group and a design-time content object. LoadFromPersistentModel accepts only a
 * PersistentSceneModel of the exact current version and passes each scene to LoadPersistentScene.
 * That method resolves the group through GetLayoutGroupForScene and the content through the
 * design-time content lookup. Groups come from the layout model given to the constructor, so
 * layouts must already be loaded there or every scene is skipped.
 */
using System;
using System.Collections.Generic;

using Torverex.Content.Model;
using Torverex.Content.Model.Scenes;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Arrangement;

using SympholightCore.ShowManagement.Persistence.SceneModel;

namespace SympholightCore.Arrangement
{
	public sealed class PersistentSceneModelReader : IPersistentModelReader
	{
		public static int PersistentModelVersion = 1;

		private readonly SceneModel _sceneModel;
		private readonly LayoutModel _layoutModel;

		private readonly DesignTimeContent _designTimeContent;

		public PersistentSceneModelReader(SceneModel sceneModel, LayoutModel layoutModel, DesignTimeContent designTimeContent)
		{
			_sceneModel = sceneModel;
			_layoutModel = layoutModel;

			_designTimeContent = designTimeContent;
		}

		public System.Type GetEditableModelType()
		{
			return (typeof(SceneModel));
		}

		public System.Type GetPersistentModelType()
		{
			return (typeof(PersistentSceneModel));
		}

		public int GetPersistentModelVersion()
		{
			return (PersistentModelVersion);
		}

		public bool LoadFromPersistentModel(IPersistentModel persistentModel)
		{
			// Any other model type or version returns false without loading anything; a null scene
			// list still counts as success.
			if ((persistentModel is PersistentSceneModel) && (persistentModel.Version == PersistentModelVersion))
			{
				PersistentSceneModel psm = (PersistentSceneModel)persistentModel;

				if (psm.Scenes is not null)
				{
					foreach(PersistentScene pScene in psm.Scenes)
					{
						LoadPersistentScene(pScene);
					}
				}

				return (true);
			}

			return (false);
		}

		/// <summary>
		/// Does nothing and always reports success.
		/// </summary>
		public bool UpdateFromPersistentModel(IPersistentModel persistentModel)
		{
			return (true);
		}

		private void LoadPersistentScene(PersistentScene pScene)
		{
			LayoutGroup targetGroup = GetLayoutGroupForScene(pScene);

			// Scenes that cannot be resolved are logged and skipped, so one bad scene does not
			// stop the rest.
			if (targetGroup is null)
			{
				ShowManagement.Persistence.ShowFileManager.Log.ErrorFormat("Could not load scene to group id {0} with name {1}", pScene.Group, pScene.Name);
				return;
			}

			DesignTimeContentObject designTimeContentObject = _designTimeContent.Find(pScene.Content);

			// The content must exist and its class must be ContentScene or a kind of it.
			if (designTimeContentObject is null || (designTimeContentObject.Type.ContentClass.IsKindOf(ContentScene.Class) == false))
			{
				ShowManagement.Persistence.ShowFileManager.Log.ErrorFormat("Edit Scene: The scene's content id {0} with name {1} was not found", pScene.Content, pScene.Name);
				return;
			}

			HashSet<Guid> touchedDevices = null;

			// An empty touched-device list is passed on as null rather than an empty set.
			if (pScene.TouchedDevices.Count > 0)
			{
				touchedDevices = new HashSet<Guid>(pScene.TouchedDevices);
			}

			_sceneModel.AddScene(_sceneModel.CreateScene(targetGroup, designTimeContentObject, touchedDevices));
		}

		/// <summary>
		/// Searches layouts in order and returns the first group whose ID matches, or null.
		/// </summary>
		private LayoutGroup GetLayoutGroupForScene(PersistentScene pScene)
		{
			LayoutGroup targetGroup = null;

			for (int i = 0; i < _layoutModel.Layouts.Count; i++)
			{
				Layout layout = _layoutModel.Layouts[i];

				// find the target layout group
				for (int j = 0; j < layout.Groups.Count; j++)
				{
					LayoutGroup group = layout.Groups[j];

					if (pScene.Group.Equals(group.ID))
					{
						targetGroup = group;
						break;
					}
				}

				if (targetGroup is not null)
				{
					break;
				}
			}

			return (targetGroup);
		}
	}
}
