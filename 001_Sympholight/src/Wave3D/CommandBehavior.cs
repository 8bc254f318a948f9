/*
 * Turns layout-defined shortcut keys into copy, paste and delete actions on the 3D view's
 * selection, checked once per engine frame in Update. Each action has a bool latch, so a held key
 * fires it once and fires again only after release. Copy and paste go through the configuration's
 * Wave3D clipboard, which can also ask for a paste through its ShouldPaste flag. Delete collects
 * layout indices from the 3D selection and passes them to the static DeleteFixturesFrom3DControl,
 * which records deselection, wire removal, element removal and bus cleanup as one undo
 * transaction.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using log4net;
using Sympholight.Commands;
using Sympholight.Commands.Layouts;
using Sympholight.Commands.Wires;
using Sympholight.Timeline.Control;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Wave3D.Controls;
using SympholightCore.DaliSL;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics3D;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Services;
#endregion

namespace Sympholight.Wave3D
{
    /// <summary>
    ///     Main behavior that hold some command actions.
    ///     It's remove, copy or paste.
    /// </summary>
    public class CommandBehavior : Behavior
    {
        #region Fiels

        /// <summary>
        /// Supplies the editors, models and settings that Update reads; it is set once in the
        /// constructor.
        /// </summary>
        private readonly IWaveCanvasConfiguration _configuration;
        /// <summary>
        /// Holds this frame's ValidateInput result for the delete shortcut; only HasValue is
        /// tested.
        /// </summary>
        private float? _deletePressed;
		/// <summary>
		/// Set when delete fires and cleared when the key is up or the tab is not Setup, so a held
		/// key deletes only once.
		/// </summary>
		private bool _isDeletePressed = false;
        private float? _copyPressed;
        /// <summary>
        /// Copy latch: it is cleared on the first frame without a copy press.
        /// </summary>
        private bool _isCopypressed = false;
        private float? _pastePressed;
        /// <summary>
        /// Paste latch: only a key press sets it, never a ShouldPaste request.
        /// </summary>
        private bool _isPastepressed = false;
        private static readonly ILog Log = LogManager.GetLogger(
            MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// It's constructor of new behavior.
        /// </summary>
        /// <param name="configuration">Configuration scene, delivers
        /// 3D engine and selection manager.</param>
        public CommandBehavior(IWaveCanvasConfiguration configuration)
        {
            _configuration = configuration;
        }

        #endregion Fiels

        /// <summary>
        /// Delete for 3d control.
        /// </summary>
        /// <param name="undoRedoManager">Undo redo manager.</param>
        /// <param name="selectionManager">Selection manager.</param>
        /// <param name="config">3d configuration scene.</param>
        /// <param name="indices">List index sort.</param>
        public static void DeleteFixturesFrom3DControl(
            ICommandManager undoRedoManager,
            ISelectionManager selectionManager,
            IWaveCanvasConfiguration config,
            List<int> indices
            )
        {
            var layout       = config.Editors.LayoutEditor.CurrentLayout;
            var systemdModel = config.Models.SystemModel;
            var sylDaliMng   = config.Models.CoreLifetimeManager.SympholightDaliManager;
            var TCEDit       = config.Editors.TimeLineEditor;
            var fixtures     = new List<Guid>();
            // Out-of-range indices are skipped, so fixtures holds only IDs of existing elements;
            // indices {0, 5} on a three-element layout give one ID.
            foreach (var index in indices)
            {
                if (index >= 0 && index < layout.Elements.Count)
                {
                    fixtures.Add(layout.Elements[index].Id);
                }
            }
            // Built from every index, with duplicates merged, including any that were skipped
            // above.
            var selectedList    = new HashSet<int>(indices);

            // Nothing is recorded while another command is executing.
            if (!undoRedoManager.CommandIsExecuting)
            {
                try
                {

                    // All records share this transaction, so the whole removal undoes or redoes as
                    // one step.
                    using (undoRedoManager.CreateTransaction(
                        "Fixture Removal",
                        "Removing selected fixture"))
                    {
                        TCEDit.SetSelectedSceneVisualizationGuids(selectedList, layout);
                        // Recorded first with an empty element array, which clears the selection
                        // before the removals.
                        undoRedoManager.RecordCommand(
                            new SelectDevicesCommand(
                            new LayoutElement[0],
                            config.Editors.LayoutEditor.CurrentLayout,
                            selectionManager,
                            A.RibbonTabSwitcher.FocusSetup,
                            false));
                        // Wires are matched by the fixture IDs that were collected before the
                        // elements leave the layout.
                        undoRedoManager.RecordCommand(new RemoveWiresCommand(fixtures, config.Models.WireModel, A.RibbonTabSwitcher.FocusSetup));
                        undoRedoManager.RecordCommand(new RemoveLayoutElementsFromLayoutCommand(systemdModel, sylDaliMng,layout, indices, A.RibbonTabSwitcher.FocusSetup));

                        // Assigned buses are read by the removed fixtures' IDs, which still name
                        // their devices after the layout removal.
                        if (config.Editors.AddressEditor.GetBusList(fixtures).Count > 0)
                        {
                            // The bus list is fetched a second time here instead of reusing the
                            // result from the check.
                            undoRedoManager.RecordCommand(new RemoveUnusedBussesCommand(config.Editors.AddressEditor.GetBusList(fixtures), systemdModel, A.RibbonTabSwitcher.FocusSetup));
                        }

                    }

                }
                catch (Exception ex)
                {
                    // The error is logged and not rethrown, so Update's frame carries on.
                    Log.Error("Error updating fixtures from 3D control", ex);
                }
            }
        }

        #region Methods

        /// <summary>
        /// Update check every frame true or false , command for some type
        /// As delete, copy or paste.
        /// </summary>
        /// <param name="gameTime">Timespan commands.</param>
        protected override void Update(TimeSpan gameTime)
        {
            try
            {
                // All three checks share one timestamp, so they judge the same moment.
                var now = DateTime.Now;
				// With no layout selected, null is passed as the shortcut.
				_deletePressed = ControlSetting.ValidateInput(ControlLayoutLibrary.SelectedLayout?.Delete, now);
                _copyPressed   = ControlSetting.ValidateInput(ControlLayoutLibrary.SelectedLayout?.Copy, now);
                _pastePressed  = ControlSetting.ValidateInput(ControlLayoutLibrary.SelectedLayout?.Paste, now);

                if (_copyPressed.HasValue)
                {
                    // While copy is held, this return ends Update for the frame, so paste and
                    // delete are not checked.
                    if (_isCopypressed)
                        return;

                    _isCopypressed = true;
                    _configuration.Editors.Wave3DClipboard.CopyThreadSafe(
                        _configuration.Editors.SelectionManager.Control3DSelection);
                }
                else
                    _isCopypressed = false;

                // A paste can come from the key or from a pending clipboard request.
                if (_pastePressed.HasValue || _configuration.Editors.Wave3DClipboard.ShouldPaste)
                {
                    if (_isPastepressed)
                        return;

                    // A request alone leaves the latch unset, so each new ShouldPaste request
                    // pastes even without a key press.
                    if(_pastePressed.HasValue) 
                        _isPastepressed = true;
                    // The flag is cleared before pasting, so one request gives one paste.
                    _configuration.Editors.Wave3DClipboard.ShouldPaste = false;
                    _configuration.Editors.Wave3DClipboard.PasteThreadSafe();
                }
                else
                    _isPastepressed = false;

				if(_deletePressed.HasValue)
				{
					// Deletion runs only on the Setup tab; on other tabs the latch is reset
					// instead.
					if (_configuration.Settings.SceneTab.Equals(SceneTab.Setup))
					{
						if (_isDeletePressed)
							return;

						_isDeletePressed = true;

						var indices = new List<int>();
						var selectionManager = _configuration.Editors.SelectionManager;

						// An empty selection returns with the latch already set, so nothing
						// happens until the key is released.
						if (selectionManager.Control3DSelection.Count <= 0) return;
						// Takes Item1 from every second selection entry; with four entries, Item1
						// of entries 0 and 2 become the indices.
						for (var i = 0; i < selectionManager.Control3DSelection.Count; i += 2)
						{
							indices.Add(selectionManager.Control3DSelection[i].Item1);
						}

						if (indices.Count > 0)
						{
							DeleteFixturesFrom3DControl(_configuration.Editors.CommandManager, selectionManager, _configuration, indices);
						}
					}
					else
						_isDeletePressed = false;
				}
				else
                    _isDeletePressed = false;
            }
            catch (Exception)
            {
                // ignored
            }
        }
        #endregion Methods
    }
}
