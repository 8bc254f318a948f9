/*
 * Adds an image item to a layout as an undoable command. The image is either built from separate
 * position, size and rotation values, or rebuilt from a persisted image for a re-add. The
 * LayoutImage instance is created once and kept in Image, so undo removes that exact item and redo
 * adds the same object back. The layout is looked up by id on each call, and every change marks
 * the layout model dirty.
 */
using System;
using Sympholight.Commands;
using Torverex.Devices.Arrangement;
using Torverex.OldRenderEngine;
using SympholightCore.Arrangement;
using ModelPackage = SympholightCore.ShowManagement.Persistence;

namespace Sympholight.Commands.Layouts
{
    public class CreatePatchImageCommand : AbstractCommand
    {
        private readonly string _name;
        private readonly double _height;
        private readonly string _comment;
        private readonly LayoutManager _layoutManager;
        private readonly Guid _layoutId;
        private readonly LayoutModel _layoutModel;
        private readonly string _imageSource;
        private readonly int _posX;
        private readonly int _posY;
        private readonly int _posZ;
        private readonly double _width;
        private readonly double _rotationX;
        private readonly double _rotationY;
        private readonly double _rotationZ;

        /// <summary>
        /// Prepare a new image item to be added.
        /// </summary>
        public CreatePatchImageCommand(LayoutManager layoutManager, Layout layout,
            string name, int posX, int posY, int posZ,
            double roll, double tilt, double pan, double width, double height, string comment, string imageSource, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _layoutManager = layoutManager;
            _layoutId = layout.ID;
            _layoutModel = layout.Model;
            _name = name;
            _posX = posX;
            _posY = posY;
            _posZ = posZ;
            _width = width;
            _rotationX = pan;
            _rotationY = tilt;
            _rotationZ = roll;
            _height = height;
            _comment = comment;
            _imageSource = imageSource;
        }

        /// <summary>
        /// Prepare an existing (removed) image item to re-add.
        /// </summary>
        public CreatePatchImageCommand(LayoutManager layoutManager, Layout layout, ModelPackage.LayoutModel.PersistentImage persistentImage, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _layoutManager = layoutManager;
            _layoutId = layout.ID;
            _layoutModel = layout.Model;
            Image = PersistentLayoutModelReader.GetLayoutImage(layout, persistentImage);
        }


        /// <summary>
        /// Set by the restore constructor or by the first execute, then kept for every later undo
        /// and redo.
        /// </summary>
        public LayoutImage Image { get; private set; }

        protected override void ExecuteCore()
        {
            var drawing = _layoutModel.GetLayout(_layoutId);

            if (Image == null)
            {
                // A new Guid is assigned only here, on the first execute.
                Image = new LayoutImage(drawing, _name, _comment, _imageSource, _width, _height, Guid.NewGuid(), _posX, _posY, _posZ, _rotationX, _rotationY, _rotationZ);
            }

            drawing.AddItems(true, Image);
            drawing.Model.IsDirty = true;
        }

        protected override void UnExecuteCore()
        {
            var drawing = _layoutModel.GetLayout(_layoutId);

            // The item is found by its current position in the layout and removed from there.
            drawing.RemoveItems(drawing.LayoutElementsToIndices(Image));
            drawing.Model.IsDirty = true;
        }

        protected override bool CoreCanUnExecute()
        {
            // Undo always has an Image to remove, because an execute must have set it before undo
            // can run.
            return true;
        }
    }
}
