namespace Sympholight.Wave3D.Updater
{
    using System;
    using WaveEngine.Common.Math;

    public class LayoutElementUpdater : SystemModelUpdater
    {
        public LayoutElementUpdater(Torverex.Devices.Arrangement.Layout layout, Commands.ICommandManager commandManager, Commands.CommandManager.FocusDelegate focus, ISelectionManager selectionManager, Guid[] guids) : base(layout, commandManager, selectionManager, guids)
        {
            // Resolves the element right away so rotation has a previous value before the first
            // drag.
            OnResolve();
        }

        /// <summary>
        /// Gets or sets a value uniquely identifying a layout element.
        /// </summary>
        public override Guid Guid
        {
            get => base.Guid;
            set
            {
                base.Guid = value;
                OnResolve();
            }
        }

        /// <summary>
        /// Gets or sets a list of values each uniquely identifying a layout element.
        /// </summary>
        public override Guid[] Guids
        {
            get => base.Guids;
            set
            {
                base.Guids = value;
                OnResolve();
            }
        }

        /// <summary>
        /// Update Transformation Rotation
        /// </summary>
        /// <param name="newRotation">new rotation</param>
        public override void UpdateRotation(Vector3 newRotation)
        {
            //if we have a selection manager then we look here for the lastSelectedRotation.
            if(_selectionManager.FixtureSelectionObject != null && _selectionManager.FixtureSelectionObject.GetSelectedItems().Count > 1)
            {
                _oldRotation = (new Vector3(_selectionManager.FixtureSelectionObject.RotateGroup.X, _selectionManager.FixtureSelectionObject.RotateGroup.Y, _selectionManager.FixtureSelectionObject.RotateGroup.Z));
            }
            //else if the value is "not" empty!
            else if( !(layoutElement is null) )
            {
                _oldRotation = (new Vector3((float)layoutElement.RotX, (float)layoutElement.RotY, (float)layoutElement.RotZ));
            }

            // The base class runs only after the previous rotation has been set, because it reads
            // that value.
            base.UpdateRotation(newRotation);
        }

        /// <summary>
        /// Update Transformation Properties
        /// </summary>
        private void OnResolve()
        {
            if (_layout == null) return;

            var guid = Guid;
            // Falls back to the first entry of Guids when no single Guid is set; this needs Guids
            // to be non-empty in that case.
            if (guid == Guid.Empty) guid = Guids[0];

            int index;
            // An unknown guid leaves the resolved element as it was rather than clearing it.
            if (!_layout.DeviceToIndex.TryGetValue(guid, out index)) return;

            layoutElement = _layout.Elements[index];
        }

        private Torverex.Devices.Arrangement.LayoutElement layoutElement;
    }
}
