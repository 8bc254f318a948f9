/*
 * Saves the editable scene model as a versioned persistent model. Each scene is written as its
 * name, target group ID, content ID and touched device IDs, in the scene model's order.
 */
using System.Collections.Generic;

using Torverex.Contracts.Internal.ShowManagement.Persistence;

using SympholightCore.ShowManagement.Persistence.SceneModel;

namespace SympholightCore.Arrangement
{
	public sealed class PersistentSceneModelWriter  : IPersistentModelWriter
	{
		public static int PersistentModelVersion = 1;

		private readonly SceneModel _sceneModel;

		public PersistentSceneModelWriter(SceneModel sceneModel)
		{
			_sceneModel = sceneModel;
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

		public IPersistentModel SaveToPersistentModel()
		{
			List<PersistentScene> persistentScenes = new List<PersistentScene>();

			// Groups and content are stored by ID only; on load they are looked up again, and
			// scenes whose IDs no longer resolve are skipped.
			foreach (Scene scene in _sceneModel.Scenes)
			{
				persistentScenes.Add(new PersistentScene()
				{
					Name = scene.Name,
					Group = scene.TargetGroup.ID,
					Content = scene.ContentScene.ID,
					TouchedDevices = scene.GetTouchedIDs()
				});
			}

			PersistentSceneModel psm = new PersistentSceneModel()
			{
				Version = PersistentModelVersion,
				Scenes = persistentScenes
			};

			return (psm);
		}
	}
}
