using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.Content.Model.Scenes;
using Torverex.Devices.Arrangement;
using Torverex.OldRenderEngine.Rendering.Faders;
using Sympholight.ContentTab.Scenes;
using SympholightCore.Arrangement;

namespace Sympholight.Commands.Scenes
{
	/// <summary>
	/// Undoable command that creates a colour, intensity or RGBW scene from one layout group.
	/// </summary>
	public sealed class CreateSceneCommand : AbstractCommand
	{
		#region Fields

		/// <summary>
		/// Gets the design content instance.
		/// </summary>
		readonly DesignTimeContent designContent;

		/// <summary>
		/// Gets the scene model instance.
		/// </summary>
		readonly SceneModel model;

		/// <summary>
		/// Gets the scene view.
		/// </summary>
		readonly SceneModelManager view;

		/// <summary>
		/// Gets the id of the layout group that serves as the base for the scene.
		/// </summary>
		readonly Guid groupID;

		/// <summary>
		/// Gets a value that represents the name of the scene.
		/// </summary>
		readonly string sceneName;

		/// <summary>
		/// Gets the content class.
		/// </summary>
		readonly ContentObjectType contentClass;

		/// <summary>
		/// Gets a value that represents the id of the scene.
		/// </summary>
		readonly Guid sceneID;

		/// <summary>
		/// Gets a value that represents the id of the content.
		/// </summary>
		readonly Guid contentID;

		/// <summary>
		/// Gets a value that represents a hash-set of computer models. May be <c>null</c>.
		/// </summary>
		readonly HashSet<Guid> computerModelIds;

		/// <summary>
		/// Gets a value that represents the id of the <see cref="Layout"/> the <see cref="LayoutGroup"/> instance is part of.
		/// </summary>
		readonly Guid layoutID;

		/// <summary>
		/// Gets a value that represents the layout model instance that contains the group.
		/// </summary>
		readonly LayoutModel layoutModel;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes an instance of the <see cref="CreateSceneCommand"/>.
		/// </summary>
		/// <param name="focus">The focus delegate.</param>
		internal CreateSceneCommand(DesignTimeContent designContent, SceneModel model, SceneModelManager view, LayoutGroup group, string name, CommandManager.FocusDelegate focus, HashSet<Guid> computerModelIDs = null)
			: base(focus)
		{
			this.designContent = designContent;
			this.model = model;
			this.layoutModel = group.Layout.Model;
			this.view = view;
			this.sceneName = name;
			// IDs are fixed at construction, so a redo recreates the scene and its content under
			// the same IDs and undo can find them again.
			this.sceneID = Guid.NewGuid();
			this.contentID = Guid.NewGuid();
			this.groupID = group.ID;
			this.layoutID = group.Layout.ID;
			this.computerModelIds = computerModelIDs;


			// The group's fader function decides the scene content type; any other function leaves
			// it null, and CoreCanExecute then always refuses.
			if (group.FunctionClass == RgbFaderFuncSpec.Class)
			{
				this.contentClass = ContentSceneTypes.ColorType;
			}
			else
			{
				if (group.FunctionClass == IntensityFaderFuncSpec.Class)
				{
					this.contentClass = ContentSceneTypes.IntensityType;
				}
				else
				{
					if (group.FunctionClass == RgbwFaderFuncSpec.Class)
					{
						this.contentClass = ContentSceneTypes.RgbwType;
					}
					else
					{
						this.contentClass = null;
					}
				}
			}
		}
		#endregion

		/// <summary>
		///Get a undo description .
		/// </summary>
		public override string GetUndoDescription()
		{
			// The undo text says delete and the redo text says restore, because undoing this
			// command removes the scene.
			return "Scene löschen: " + this.sceneName;
		}

		/// <summary>
		/// Gets the redo description.
		/// </summary>
		public override string GetRedoDescription()
		{
			return "Scene wiederherstellen: " + this.sceneName;
		}

		/// <summary>
		/// Executes the creation command.
		/// </summary>
		protected override void ExecuteCore()
		{
			LayoutGroup group = null;
			// The group is looked up again by ID on each execute, so a group removed since
			// construction leaves group null.
			Layout layout = this.layoutModel.GetLayout(this.layoutID);

			// Find the group by its id.
			for (int i = 0; (layout != null) && (i < layout.Groups.Count); i++)
			{
				if (!this.groupID.Equals(layout.Groups[i].ID))
				{
					continue;
				}
				group = layout.Groups[i];
				break;
			}

			DesignTimeContentObject content = designContent.CreateObject(this.contentClass, this.contentID);
			// With no matching group nothing is set on the content and no scene is added.
			if ((content != null) && (group != null))
			{
				content.SetPropertyValue(BaseContentClass.PropertyDisplayName, this.sceneName);

				Scene scene = this.model.CreateScene(group, content, this.sceneID, this.computerModelIds);

				if (scene != null)
				{
					this.model.AddScene(scene);
				}

				// Set even when CreateScene returned null, so the view then holds null as the last
				// created scene.
				this.view.LastCreatedScene = scene;
			}
		}

		/// <summary>
		/// Undoes the create command.
		/// </summary>
		protected override void UnExecuteCore()
		{
			Scene scene = this.view.Model.GetScene(this.sceneID);

			if (scene != null)
			{
				// Removal goes through the view's model, looked up by the scene ID fixed at
				// construction.
				scene.DeleteScene(true);
			}
		}

		/// <summary>
		/// Checks if the command can be executed. Do not call this method. This method will be used by the CommandManager to check if the command can be executed.
		/// </summary>
		/// <returns><c>true</c> if the command can be executed, otherwise <c>false</c>.</returns>
		protected override bool CoreCanExecute()
		{
			if (this.contentClass != null)
			{
				// Refuses to run while content with this ID already exists, so the scene is never
				// created twice.
				return (this.designContent.Find(this.contentID) == null);
			}
			return false;
		}

		/// <summary>
		/// Checks if the command can be unexecuted. Do not call this method. This method will be used by the CommandManager to check if the command can be undone.
		/// </summary>
		/// <returns><c>true</c> if the command can be unexecuted, otherwise <c>false</c>.</returns>
		protected override bool CoreCanUnExecute()
		{
			if (this.view.Model.GetScene(this.sceneID) != null)
			{
				// Undo needs both the scene and its content object to still exist.
				return (this.designContent.Find(this.contentID) != null);
			}
			return false;
		}

	}
}
