/*
 * An abstract engine component that resolves a set of element guids to layout indices and turns
 * position and rotation edits into layout commands. FindIndices maps the guids through the
 * layout's DeviceToIndex table and recomputes the selection center in scene units. UpdatePosition
 * and UpdateRotation refresh that state first, then record a move or rotate command with scene
 * values scaled by 1000. Rotation is recorded as a change from _oldRotation, which is taken from
 * the Transform3D on Initialize and whenever the guids are replaced.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Data.Arrangement;
using Torverex.Devices.Arrangement;
using Sympholight.Commands;
using Sympholight.Commands.Layouts;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace Sympholight.Wave3D.Updater
{
    public abstract class SystemModelUpdater : Component
    {
        protected readonly ISelectionManager _selectionManager;
        protected readonly Layout _layout;
        protected readonly ICommandManager _commandManager;
        protected readonly CommandManager.FocusDelegate SetFocus;

        [RequiredComponent]
        public Transform3D Transform3D;

        protected Vector3 _oldRotation;

        /// <summary>
        /// May hold Guid.Empty or guids missing from the layout; FindIndices skips both.
        /// </summary>
        protected Guid[] _guids;
        private int[] _indices;

        protected Vector3 _centerOfSelection;

        protected SystemModelUpdater(Layout layout, ICommandManager commandManager, ISelectionManager selectionManager, params Guid[] guids)
        {
            _layout = layout;
            _commandManager = commandManager;
            _selectionManager = selectionManager;
            SetFocus = null;
            _guids = guids;
        }

        /// <summary>
        /// Each read reruns FindIndices, so it also refreshes _centerOfSelection.
        /// </summary>
        public int[] Indices
        {
            get
            {
                FindIndices();
                return _indices;
            }
        }

        public virtual Guid[] Guids
        {
            get { return (_guids); }
            set
            {
                _guids = value;
                ResetRotation();
            }
        }

        public virtual Guid Guid
        {
            // Yields Guid.Empty unless exactly one guid is held, e.g. a two-element selection
            // returns Guid.Empty.
            get { return !_guids.Length.Equals(1) ? Guid.Empty : _guids[0]; }
            set
            {
                _guids = new[] {value};
                ResetRotation();
            }
        }

        /// <summary>
        /// moves the selected elements so that their center lies at the new position
        /// </summary>
        public virtual void UpdatePosition(Vector3 newPosition)
        {
            FindIndices();

            // Example: center (1, 2, 0) and new position (1.5, 2, 0) give a move of (0.5, 0, 0),
            // recorded as 500, 0, 0.
            var moveVector = newPosition - _centerOfSelection;
            // In 2D layouts Z is dropped, and a zero move returns without recording a command.
            if (_layout.Dimensions == 2)
                moveVector.Z = 0;

            if (moveVector.Equals(Vector3.Zero))
                return;

            var command = new MoveLayoutElementsCommand(_layout, Indices, moveVector.X * 1000f, moveVector.Y * 1000f,
                moveVector.Z * 1000f, A.RibbonTabSwitcher.FocusSetup);
            _commandManager.RecordCommand(command);
        }

        public virtual void UpdateRotation(Vector3 newRotation)
        {
            FindIndices();

            // Only the change since the last call is rotated, about the component's current
            // position scaled by 1000, with the components passed in Z, Y, X order.
            var rotateVector = newRotation - _oldRotation;
            var command = new RotateLayoutElementsCommand(_layout, Indices, 
                Transform3D.Position.X * 1000f, 
                Transform3D.Position.Y * 1000f, 
                Transform3D.Position.Z * 1000f, 
                rotateVector.Z, rotateVector.Y, rotateVector.X, _selectionManager.FixtureSelectionObject,
                A.RibbonTabSwitcher.FocusSetup);

            _commandManager.RecordCommand(command);
            // Keeping the new rotation means the next call records only the further change.
            _oldRotation = newRotation;
        }

        public LayoutElement GetLayoutElement()
        {
            try
            {
                var idx = Indices;
                // Returns the first resolved element, or null when no guid resolves or the lookup
                // throws.
                return idx.Length < 1 ? null : _layout.Elements[idx[0]];
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static SystemModelUpdater FindSystemModelUpdater(Entity entity)
        {
            if (entity == null)
                return null;

            // Updater types are tried in a fixed order and the first match wins; null if none is
            // attached.
            SystemModelUpdater updater = entity.FindComponent<LayoutElementUpdater>(false);
            if(updater == null)
                updater = entity.FindComponent<SequenceEffectCubeUpdater>(false);
            if(updater == null)
                updater = entity.FindComponent<GroupEffectCubeUpdater>(false);
            if(updater == null)
                updater = entity.FindComponent<ResizeHandleUpdater>(false);
            if(updater == null)
                updater = entity.FindComponent<SequenceEffectCubeResizeHandleUpdater>(false);
            if(updater == null)
                updater = entity.FindComponent<GroupEffectCubeResizeHandleUpdater>(false);

            return updater;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Captures the starting rotation so the first UpdateRotation records only the change
            // from it.
            ResetRotation();
        }

        protected void FindIndices()
        {
            // Reset first because the 2D branch sets only X and Y, leaving Z at zero.
            _centerOfSelection = Vector3.Zero;

            var idx = new List<int>();
            foreach (var guid in _guids)
            {

                int i;
                if (guid.Equals(Guid.Empty) || !_layout.DeviceToIndex.TryGetValue(guid, out i))
                    continue;

                idx.Add(i);
            }

            if (_layout.Dimensions == 2)
            {
                var dAng = 0.0;
                // The group rotation is converted from degrees to radians; without a selection
                // object it stays 0.
                if (_selectionManager.FixtureSelectionObject != null)
                    dAng = MathEx.DegreeToRadiant(
                        (float)_selectionManager.FixtureSelectionObject.RotateGroupZ);

                var area = _layout.GetRectangleArea2DRotationFree(idx, dAng);
                // The rectangle center is Left + Width / 2 and Top - Height / 2, divided by 100;
                // e.g. Left 200 and Width 100 give X = 2.5. The 3D branch divides by 1000 instead.
                _centerOfSelection.X = (float)((area.Left + area.Width / 2) / 100.0);
                _centerOfSelection.Y = (float)((area.Top - area.Height / 2) / 100.0);
            }
            else
            {
                var area = _layout.GetFullBoundingBox3D(idx);
                _centerOfSelection = new Vector3((float)area.CenterX / 1000f, (float)area.CenterY / 1000f,
                    (float)area.CenterZ / 1000f);
            }

            _indices = idx.ToArray();
        }

        private void ResetRotation()
        {
            _oldRotation = Transform3D.Rotation;
        }
    }
}
