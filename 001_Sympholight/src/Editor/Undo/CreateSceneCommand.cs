using System;
using System.Collections.Generic;
using Sympholight.Undo;
using SympholightCore.ContentModel;
using SympholightCore.Effects.Model.Scenes;
using SympholightCore.Rendering.Faders;
using SympholightCore.Arrangement;
using ContentControllerContent = Sympholight.Editor.ContentController.Model.ContentControllerContent;
using FocusDelegate = Sympholight.Undo.CommandManager.FocusDelegate;

namespace Sympholight.Editor.Undo
{
	/// <summary>
	/// Represents an undoable command that creates a scene.
	/// </summary>
	public sealed class CreateSceneCommand : AbstractCommand
	{
		private readonly DesignTimeContent content;
		private readonly SceneModel model;
		/// <summary>
		/// Used to read which scene has focus before an undo and to restore that focus on redo.
		/// </summary>
		private readonly ContentControllerContent SceneFocus;

		private LayoutGroup devicegroup;
		/// <summary>
		/// The group ID is kept so the group object can be looked up again in the stored layout on
		/// later executes.
		/// </summary>
		private readonly Guid devicegroupID;

		private readonly string scene_name; // Name of the scene
		private readonly ContentObjectType scenetype; // Type of the scene
		private readonly Guid sceneID; // ID of the content object

		private readonly HashSet<Guid> layoutFilter;
		private int layoutIndex;

		private bool isFocused;
		private Scene scene;

		/// <summary>
		/// Initializes a new instance of the <see cref="CreateSceneCommand"/> class.
		/// </summary>
		/// <param name="content">The content object instance in which the scene should be created.</param>
		/// <param name="model">The scene-model object instance in which the scene should be created.</param>
		/// <param name="name">The name for the new content object.</param>
		/// <param name="sceneFocus">The content controller that reports and sets the focused scene.</param>
		/// <param name="devicegroup">The device group for which the scene is created.</param>
		internal CreateSceneCommand(DesignTimeContent content, SceneModel model, ContentControllerContent sceneFocus, LayoutGroup devicegroup, string name, FocusDelegate focus,
			HashSet<Guid> layoutFilter = null) : base(focus)
		{
			// -1 means the command has not run yet; the first execute records the layout index
			// here.
			layoutIndex = -1;
			isFocused = false;


			this.content = content;
			this.model = model;
			SceneFocus = sceneFocus;
			this.devicegroup = devicegroup;

			scene_name = name;
			sceneID = Guid.NewGuid();

			devicegroupID = devicegroup.ID;

			this.layoutFilter = layoutFilter;

			// Only RGB and intensity fader groups get a scene type; for any other group scenetype
			// stays null and CoreCanExecute returns false.
			if (devicegroup.FunctionClass == RgbFaderFuncSpec.Class)
				scenetype = ContentSceneTypes.ColorType;
			else if (devicegroup.FunctionClass == IntensityFaderFuncSpec.Class)
				scenetype = ContentSceneTypes.IntensityType;
			else
				scenetype = null;
		}

		protected override void ExecuteCore()
		{
			// On redo the group is looked up by ID in the layout at the stored index, so a
			// replaced group object is picked up; if no group matches, the old reference is kept.
			if (layoutIndex != -1)
			{
				// Find the desired device group in this new layout:
				var layout = devicegroup.Layout.Model.Layouts[layoutIndex];
				foreach (var fg in layout.Groups)
				{
					if (devicegroupID.Equals(fg.ID))
					{
						devicegroup = fg;
						break;
					}
				}
			}
			else
			{
				// This is the first time this command has been executed. Get
				// the index for the current layout and use that for the next call:
				layoutIndex = devicegroup.Layout.Model.Layouts.IndexOf(devicegroup.Layout);
			}

			// The same sceneID is passed on every execute, so redo recreates the object under the
			// ID that CoreCanExecute and CoreCanUnExecute check.
			var newobject = content.CreateObject(scenetype, sceneID);

			if (newobject != null)
			{
				// Set name of this scene:
				newobject.SetPropertyValue((ContentObjectPropertyDescriptor<string, string>)BaseContentClass.PropertyDisplayName, scene_name);

				// Create scene:
				scene = model.CreateScene(devicegroup, newobject, layoutFilter);

				// If scene creation fails, the content object still exists, so CoreCanExecute will
				// refuse a later redo.
				if (scene != null) // Check for successful scene creation
				{
					model.AddScene(scene);
				}

				// Set this scene as focus if the command is
				// now being re-executed from a redo operation:
				if (isFocused)
					SceneFocus.FocusScene(scene);
			}
		}

		protected override void UnExecuteCore()
		{
			// Find out if this scene is in focus:
			var focus = SceneFocus.GetFocusedScene();
			// Focus is recorded before deletion so redo can focus the recreated scene only if the
			// deleted one had focus.
			isFocused = (focus == scene);

			// Delete the scene:
			if (scene != null)
				scene.DeleteScene();
		}

		protected override bool CoreCanExecute()
		{
			if (scenetype == null)
				return false;

			// Execute is allowed only while no object with this ID exists, which stops a double
			// create.
			return content.Find(sceneID) == null;
		}

		protected override bool CoreCanUnExecute()
		{
			if (scene == null)
				return false;

			return content.Find(sceneID) != null;
		}

		public override string GetUndoDescription()
		{
			return "Removal of '" + scene_name;
		}

		public override string GetRedoDescription()
		{
			return "Creation of '" + scene_name;
		}
	}
}
