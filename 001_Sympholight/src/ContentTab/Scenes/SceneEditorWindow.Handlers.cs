using System;
using System.Linq;
using System.Windows.Input;
using Sympholight.Commands;
using Torverex.Devices.Interfaces.Dali.Faders;
using Torverex.OldRenderEngine.Rendering.Faders;
using Sympholight.ContentTab.Scenes.SceneEditorControl;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes
{
	/// <summary>
	/// The handlers of the scene editor window that its XAML and <see cref="Initialize"/> name and
	/// no other file holds: the commands' checks and the change of the edited scene.
	/// </summary>
	public partial class SceneEditorWindow
	{
		private ICommandManager _commandManager;
		private SceneChannelValuesProvider _channelValues;

		private void CanExecuteSaveResetScene(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _sceneEditor?.SceneModel?.IsDirty == true;
		}

		private void CanExecuteShowColorPicker(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _sceneViewModel != null && !_sceneViewModel.IsDaliScene;
		}

		/// <summary>
		/// Only a scene can be renamed here (a DALI group's scene bears the group's name), and not
		/// to an empty name.
		/// </summary>
		private void CanExecuteChangeSceneName(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _sceneViewModel != null && _scene?.Scene != null && !String.IsNullOrWhiteSpace(e.Parameter as string);
		}

		private void CanExecuteCopyValuesCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _sceneValuesCopier?.CanCopy == true;
		}

		private void CanExecutePasteCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _sceneValuesCopier?.CanPaste == true;
		}

		/// <summary>
		/// Shows the newly selected scene model (none for null): one category per function class of
		/// its devices, their channels over the scene's values; a playing preview moves on to the
		/// new scene.
		/// </summary>
		private void SelectedSceneChanged(object sender, SceneChangedEventArgs e)
		{
			if (_sceneViewModel != null)
			{
				_sceneViewModel.SelectedDevices.CollectionChanged -= SceneSelectedDevicesCollectionChanged;
				_sceneViewModel.PropertyChanged -= HandleSceneVMPropertyChanged;
				_sceneViewModel.Dispose();
				_sceneViewModel = null;
				_channelValues.Dispose();
			}

			_scene = e.ReferenceResolver?.SceneModel;
			if (_scene != null)
			{
				var values = _channelValues = new SceneChannelValuesProvider(_scene, _commandManager);
				var categories = _scene.Categories.Select(c =>
				{
					values.AddChannels(c.Devices);
					return new DeviceCategory(c.Devices, values, c.DeviceDescription == RgbFaderFuncSpec.Class || c.DeviceDescription == RgbwFaderFuncSpec.Class)
					{
						IsDaliCategory = c.DeviceDescription == DaliBallastFuncSpec.Class,
					};
				}).ToList();
				_sceneViewModel = new SceneViewModel(_scene, categories, _commandManager) { IsDaliScene = _scene is GroupSceneModel };
				_sceneViewModel.SelectedDevices.CollectionChanged += SceneSelectedDevicesCollectionChanged;
				_sceneViewModel.PropertyChanged += HandleSceneVMPropertyChanged;
			}

			SceneName = _scene?.Name ?? String.Empty;
			_sceneEditorView.DataContext = _sceneViewModel;
			if (_previewPlayer.IsScenePlaying)
			{
				_previewPlayer.PlayScene(_scene?.Scene);
			}
		}
	}
}
