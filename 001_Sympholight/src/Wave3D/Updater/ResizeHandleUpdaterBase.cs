using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Base.Data.Arrangement;
using Torverex.Devices.Arrangement;
using Sympholight.Commands;
using Sympholight.Commands.Layouts;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;

namespace Sympholight.Wave3D.Updater {
    /// <summary>
    /// Abstract base class that adds resize handle updater functionality over the common updater functionality (which is position updates)
    /// serves as a base class of the resize handle updaters
    /// </summary>
    public abstract class ResizeHandleUpdaterBase : SystemModelUpdater {
        /// <summary>
        /// Per-axis mask for the handle: each component is expected to be -1, 0 or +1, marking
        /// which faces of the box this handle drags and in which direction.
        /// </summary>
        private readonly Vector3 _stickyVector;
        private readonly ISelectionManager _selectionManager;

        /// <summary>
        /// the transform we want to update
        /// </summary>
        [WaveEngine.Framework.RequiredComponent]
        public Transform3D Transform;

        /// <summary>
        /// The sticky vector fixes which axes this handle resizes; the guids are forwarded
        /// unchanged to the base updater.
        /// </summary>
        protected ResizeHandleUpdaterBase(Layout layout, ICommandManager commandManager, ISelectionManager selectionManager, Vector3 stickyVector, params Guid[] guids)
            : base(layout, commandManager, selectionManager, guids) {
            _stickyVector = stickyVector;
            _selectionManager = selectionManager;
        }


        #region Hard size limits

        /// <summary>
        /// Hard clamp range for every axis of a single-element resize, in the halved handle units;
        /// 0.01 keeps a size from reaching zero or going negative.
        /// </summary>
        private static readonly float MinSize = 0.01f;
        private static readonly float MaxSize = 1000f;

        #endregion

        /// <summary>
        /// Puts the handle on the face or corner picked by the sticky vector, then rotates it with
        /// the device. For example, a center of (1,1,0), a size of (4,2,0) and a sticky vector of
        /// (1,0,0) put the handle at (3,1,0) before rotation.
        /// </summary>
        public void UpdateHandlePosition(Vector3 newPosition, Vector3 newSize, Quaternion deviceRotation) {
            Vector3 size = newSize / 2.0f * _stickyVector;
            Vector3 position = newPosition + size;

            // Rotation is about the element center, so the handle follows the device orientation
            // rather than staying axis-aligned.
            position = Vector3.RotateAround(position, newPosition, deviceRotation);
            this.Transform.Position = position;
            this.Transform.LocalOrientation = deviceRotation;
        }


        /// <summary>
        /// Updates the LED array position and size according to a new position for a selection handle
        /// </summary>
        /// <param name="newHandlePosition">the new position of the handle relative to the devices width/height axes</param>
        /// <param name="elementPosition">the devices original position</param>
        /// <param name="elementSizeRf">the devices original size (rounded factor included)</param>
        /// <param name="elementRotationBackwards">The device rotation</param>
        /// <param name="newElementPosition">returns the new position of the LED array</param>
        /// <param name="newElementSize">returns the new size of the LED array</param>
        /// <returns>true if the handle moved far enough to resize, otherwise false</returns>
        public bool UpdatePositionSingle(Vector3 newHandlePosition, Vector3 elementPosition, Vector3 elementSizeRf, Quaternion elementRotationBackwards, out Vector3 newElementPosition, out Vector3 newElementSize) {
            // active resizing mode
            bool resizeCubesActive = (Controls.ControlSetting.ValidateInput(Controls.ControlLayoutLibrary.SelectedLayout.AlternateToolModify, DateTime.Now) != null);

            // calculate the new size and position of the LED array
            Vector3 diff = Vector3.RotateAround(newHandlePosition, elementPosition, elementRotationBackwards) - (elementSizeRf / 2f) * _stickyVector;

            // vector for scaling points
            Vector3 allowScale = _stickyVector;

            // save the original difference between the new device center and the original center
            // so we will know by how much we should translate the device
            Vector3 originalDiff = newHandlePosition - this.Transform.Position;

            // adjust for resizing
            diff -= elementPosition;

            // project the vector onto the stick vector, so we will only get the axis in which is should be resizing
            diff *= _stickyVector;

            // make sure we have changed enough
            if (diff.Length() < 0.01f) {
                // Below 0.01 of movement along the sticky axes, nothing is resized and the caller
                // gets the original values back with a false result.
                newElementPosition = elementPosition;
                newElementSize = elementSizeRf;
                return false;
            }

            // add the resize to the original size to get the new device size
            newElementSize = elementSizeRf + diff;

            // new size shouldn't be smaller than zero!
            newElementSize.X = MathHelper.Clamp(newElementSize.X, MinSize, MaxSize);
            // Clamping happens before the proportional step, so the resize factor below is
            // measured from an already clamped size.
            newElementSize.Y = MathHelper.Clamp(newElementSize.Y, MinSize, MaxSize);
            newElementSize.Z = MathHelper.Clamp(newElementSize.Z, MinSize, MaxSize);

            // error for double comparison
            const float cmperr = 0.00001f;

            // do we need to change the size in non-classic mode?
            if (resizeCubesActive) {
                // get the axis in which are the user is resizing
                Vector3 changedAxis = _stickyVector;
                // Normalizing a vector of non-zero length is safe here, because the early return
                // above guarantees diff has a length of at least 0.01.
                Vector3 changedAxisUnitVector = diff;
                changedAxisUnitVector.Normalize();
                changedAxisUnitVector.X = Math.Abs(changedAxisUnitVector.X);
                changedAxisUnitVector.Y = Math.Abs(changedAxisUnitVector.Y);
                changedAxisUnitVector.Z = Math.Abs(changedAxisUnitVector.Z);

                // The dominant axis wins. When two components tie, X is skipped and the Y and Z
                // comparison decides, and a Y-Z tie falls through to Z.
                bool changedAxisX = (changedAxisUnitVector.X > changedAxisUnitVector.Y) && (changedAxisUnitVector.X > changedAxisUnitVector.Z);
                bool changedAxisY = !changedAxisX && (changedAxisUnitVector.Y > changedAxisUnitVector.Z);

                // resize each axis with that factor
                double newResizingFactor;
                // Divides by the original size on that axis; an original size of zero would make
                // the factor infinite.
                if (changedAxisX) {
                    changedAxis.X = 1.0f;
                    newResizingFactor = newElementSize.X / elementSizeRf.X;
                }
                else if (changedAxisY) {
                    changedAxis.Y = 1.0f;
                    newResizingFactor = newElementSize.Y / elementSizeRf.Y;
                }
                else {
                    changedAxis.Z = 1.0f;
                    newResizingFactor = newElementSize.Z / elementSizeRf.Z;
                }

                // All axes are scaled by the factor of the dragged axis. For example, a size of
                // (2,1,1) dragged to an X size of 3 gives a factor of 1.5 and an offset of
                // (3,1.5,1.5).
                Vector3 offsetSize = elementSizeRf * (float)newResizingFactor;
                newElementSize = offsetSize;

                // resize each axis so no axis will be smaller than the resizing axis
                if (Math.Abs(Math.Abs(changedAxis.X) - 1.0f) < cmperr) {
                    newElementSize.X = offsetSize.X;
                    allowScale.X *= 0.0f;
                }
                else if (Math.Abs(Math.Abs(changedAxis.Y) - 1.0f) < cmperr) {
                    newElementSize.Y = offsetSize.Y;
                    allowScale.Y *= 0.0f;
                }
                else if (Math.Abs(Math.Abs(changedAxis.Z) - 1.0f) < cmperr) {
                    newElementSize.Z = offsetSize.Z;
                    allowScale.Z *= 0.0f;
                }
            }

            // in the updater, we also translate (i.e., inside this method), since we both need to use the new position for the device and for the marker
            newElementPosition = elementPosition + (originalDiff / 2.0f);

            // update the device
            newElementSize *= 2.0f;
            // The position and size were worked out in half units and are doubled back to element
            // units here. Callers pass halved values in.
            newElementPosition = newElementPosition * 2.0f;

            return true;
        }

        /// <summary>
        /// Updates the LED array position and size according to a new position for a selection handle
        /// </summary>
        /// <param name="newPosition">the new position of the arrows</param>
        ///   <param name="indices">the indices to resize (internal)</param>
        /// <param name="recursive">prevents recursive calls (used internally only)</param>
        public void UpdatePositionMulti(Vector3 newPosition, int[] indices, bool recursive = false) {
            // make sure we won't resize it to 0
            const float overSize = 0.01f;

            // The same read-only view feeds both bounding-box helpers, so they see one consistent
            // set of indices.
            ReadOnlyCollection<int> readonlyIndices = new ReadOnlyCollection<int>(indices);

            // get the rect size for all current selected items
            Cube3D originalRect = GetOriginalRect3D(readonlyIndices);

            // get the rect for the current selected items (which is longer!)
            Cube3D centerOriginal = GetCenterOriginalRect3D(readonlyIndices);

            // transform both to vector3 object
            Vector3 originalSize = new Vector3((float)originalRect.SizeX, (float)originalRect.SizeY, (float)originalRect.SizeZ) * 0.5f;
            // Only the center is halved here, while the size was already halved on the line above;
            // originalSize * 0.5 below therefore stands at a quarter of the box extent.
            Vector3 originalCenter = new Vector3((float)originalRect.CenterX, (float)originalRect.CenterY, (float)originalRect.CenterZ) * 0.5f;

            // The inverse and forward group rotations let the math run in the unrotated frame of
            // the group and then map results back into the layout.
            Quaternion inv = Quaternion.CreateFromYawPitchRoll(-_selectionManager.FixtureSelectionObject.RotateGroup.X, -_selectionManager.FixtureSelectionObject.RotateGroup.Y, -_selectionManager.FixtureSelectionObject.RotateGroup.Z);
            Quaternion rot = Quaternion.CreateFromYawPitchRoll(_selectionManager.FixtureSelectionObject.RotateGroup.X, _selectionManager.FixtureSelectionObject.RotateGroup.Y, _selectionManager.FixtureSelectionObject.RotateGroup.Z);

            // compensate for rotation in new position
            Vector3 npos = Vector3.RotateAround(newPosition, originalCenter, inv);

            // find adjustment
            Vector3 diff = npos - originalSize * 0.5f * _stickyVector - originalCenter;

            // fix if we have a 2D Layout
            if (_layout.Dimensions.Equals(Torverex.Devices.Arrangement.Layout.DIMENSIONS_2D)) {
                // In a 2D layout the depth never changes, which also keeps the Z-axis checks below
                // from firing.
                diff.Z = 0.0f;
            }

            // compensate for too much resizing
            Vector3 adjusted = (originalSize + diff * _stickyVector) * 2.0f;

            Vector3 centerOriginalSize = new Vector3((float)centerOriginal.SizeX, (float)centerOriginal.SizeY, (float)centerOriginal.SizeZ) * 0.5f;
            Vector3 centerOriginalCenter = new Vector3((float)centerOriginal.CenterX, (float)centerOriginal.CenterY, (float)centerOriginal.CenterZ) * 0.5f;

            // The span between element centers grows by the drag along the sticky axes, while its
            // center moves by only half the drag.
            Vector3 newCenterOriginal = centerOriginalSize + diff * _stickyVector;

            Vector3 newCenterOriginalCenter = centerOriginalCenter + diff * 0.5f;

            // The per-axis scale is the new span divided by the old one. A selection that is flat
            // on an axis divides by zero, and that case is reset to 1 below.
            Vector3 scale = Vector3.One / centerOriginalSize * newCenterOriginal;

            if (float.IsInfinity(scale.X) || float.IsNaN(scale.X)) scale.X = 1.0f;

            if (float.IsInfinity(scale.Y) || float.IsNaN(scale.Y)) scale.Y = 1.0f;

            if (float.IsInfinity(scale.Z) || float.IsNaN(scale.Z)) scale.Z = 1.0f;

            double[] resultX = new double[indices.Length];
            double[] resultY = new double[indices.Length];
            double[] resultZ = new double[indices.Length];

            Vector3 maxSize = Vector3.Zero;

            bool changedX = false;
            bool changedY = false;
            bool changedZ = false;

            const float overSize2 = overSize / 2.0f;

            for (int i = 0; i < indices.Length; ++i) {
                LayoutElement element = _layout.Elements[indices[i]];
                // Each element position is halved and unrotated into the group frame, so it is in
                // the same units as the box centers.
                Vector3 nPosRel = Vector3.RotateAround(new Vector3((float)element.PosX, (float)element.PosY, (float)element.PosZ) / 2.0f, originalCenter, inv);

                // Scales the offset from the old center by the span factor, moves it to the new
                // center, and rotates it back; the result is doubled to element units.
                Vector3 nPosRelResize = Vector3.RotateAround(newCenterOriginalCenter + (nPosRel - centerOriginalCenter) * scale, originalCenter, rot);
                resultX[i] = nPosRelResize.X * 2.0f;
                resultY[i] = nPosRelResize.Y * 2.0f;
                resultZ[i] = nPosRelResize.Z * 2.0f;

                // get item rotation
                double shiftX = Math.Round(Math.Cos(element.RotZ), 6);
                double shiftY = Math.Round(Math.Sin(element.RotZ), 6);
                double stretchX = Math.Round(Math.Cos(element.RotY), 6);
                double stretchZ = Math.Round(Math.Sin(element.RotY), 6);
                double yawY = Math.Round(Math.Cos(element.RotX), 6);
                double yawZ = Math.Round(Math.Sin(element.RotX), 6);

                // get saved original width/height/depth
                double newWidth = element.Width * element.ScaleX;
                double newHeight = element.Height * element.ScaleY;
                double newDepth = element.Depth * element.ScaleZ;

                // unrotated width/height/depth
                double width = element.Width * element.ScaleX;
                double height = element.Height * element.ScaleY;
                double depth = element.Depth * element.ScaleZ;

                // apply rotation for new position
                double tx = (shiftY) * newWidth;
                double tz = (shiftY) * newHeight;
                double ty = (shiftX) * newWidth;
                double gx = (shiftX) * newHeight;
                // The rotated footprint is built as a sum of absolute projections, applied in the
                // order Z, then X, then Y. The results are not read later in this loop; the checks
                // below use the unrotated sizes.
                newWidth = (Math.Abs(ty) + Math.Abs(tz));
                newHeight = (Math.Abs(tx) + Math.Abs(gx));
                tx = (yawZ) * newHeight;
                tz = (yawZ) * newDepth;
                ty = (yawY) * newHeight;
                gx = (yawY) * newDepth;
                newHeight = (Math.Abs(ty) + Math.Abs(tz));
                newDepth = (Math.Abs(tx) + Math.Abs(gx));
                tx = (stretchZ) * newWidth;
                tz = (stretchZ) * newDepth;
                ty = (stretchX) * newWidth;
                gx = (stretchX) * newDepth;
                newWidth = (Math.Abs(ty) + Math.Abs(tz));
                newDepth = (Math.Abs(tx) + Math.Abs(gx));

                // check if we should resize
                if (width > maxSize.X) {
                    maxSize.X = (float)width;
                }
                if (height > maxSize.Y) {
                    maxSize.Y = (float)height;
                }
                if (depth > maxSize.Z) {
                    maxSize.Z = (float)depth;
                }
                // An axis is marked as over-shrunk only when it was actually dragged by more than
                // half the margin and some element is wider than the new box size on that axis.
                if (Math.Abs(diff.X) > overSize2 && width > adjusted.X) {
                    changedX = true;
                }
                if (Math.Abs(diff.Y) > overSize2 && height > adjusted.Y) {
                    changedY = true;
                }
                if (Math.Abs(diff.Z) > overSize2 && depth > adjusted.Z) {
                    changedZ = true;
                }
            }

            // does we need to resize?
            if (changedX || changedY || changedZ) {
                // don't resize twice
                if (recursive) return;

                // resize items to fit again
                Vector3 newPos = Vector3.Zero;

                if (changedX) {
                    // resize in a direction
                    if (Math.Abs(diff.X) < overSize2) {
                        newPos.X = npos.X + 0.0f;
                    }
                    else {
                        // Pins the dragged face at the opposite edge of the box plus the largest
                        // element size plus a 0.02 margin, which is then halved into handle units.
                        newPos.X = ((_stickyVector.X > 0.0f) ? ((float)originalRect.Left + maxSize.X + ((overSize + 0.0100f))) : ((float)originalRect.Right - maxSize.X - (overSize + 0.0100f)));
                        newPos.X /= 2.0f;
                    }
                }
                else {
                    newPos.X = npos.X + 0.0f;
                }

                if (changedY) {
                    // resize in a direction
                    if (Math.Abs(diff.Y) < overSize2) {
                        newPos.Y = npos.Y + 0.0f;
                    }
                    else {
                        newPos.Y = ((_stickyVector.Y > 0.0f) ? ((float)originalRect.Bottom + maxSize.Y + (overSize + 0.0100f)) : ((float)originalRect.Top - maxSize.Y - (overSize + 0.0100f)));
                        newPos.Y /= 2.0f;
                    }
                }
                else {
                    newPos.Y = npos.Y + 0.0f;
                }

                if (changedZ) {
                    // resize in a direction
                    if (Math.Abs(diff.Z) < overSize2) {
                        newPos.Z = npos.Z + 0.0f;
                    }
                    else {
                        newPos.Z = ((_stickyVector.Z > 0.0f) ? ((float)originalRect.Back + maxSize.Z + (overSize + 0.0100f)) : ((float)originalRect.Front - maxSize.Z - (overSize + 0.0100f)));
                        newPos.Z /= 2.0f;
                    }
                }
                else {
                    newPos.Z = npos.Z + 0.0f;
                }

                // The corrected handle position goes back into the rotated frame, because the
                // recursive call unrotates newPosition again.
                newPos = Vector3.RotateAround(newPos, originalCenter, rot);

                UpdatePositionMulti(newPos, indices, true);
                return;
            }

            // apply resizing
            MoveLayoutElementsAbsCommand com = new MoveLayoutElementsAbsCommand(_layout, indices, resultX, resultY, resultZ, A.RibbonTabSwitcher.FocusSetup);
            // One absolute-move command holds the whole group, so a single undo restores every
            // element.
            _commandManager.RecordCommand(com);
        }

        public Cube3D GetCenterOriginalRect3D(ReadOnlyCollection<int> items) {
            // An empty selection gives Cube3D.Empty, and the extent fields below are never seeded.
            if (items.Count == 0) return Cube3D.Empty;

            Vector3 vCenter = new Vector3((float)_selectionManager.FixtureSelectionObject.GroupCenterX, (float)_selectionManager.FixtureSelectionObject.GroupCenterY, (float)_selectionManager.FixtureSelectionObject.GroupCenterZ);
            Quaternion invRot = Quaternion.CreateFromYawPitchRoll(-_selectionManager.FixtureSelectionObject.RotateGroup.X, -_selectionManager.FixtureSelectionObject.RotateGroup.Y, -_selectionManager.FixtureSelectionObject.RotateGroup.Z);

            double minX = double.MaxValue;
            double maxX = double.MinValue;

            double minY = double.MaxValue;
            double maxY = double.MinValue;

            double minZ = double.MaxValue;
            double maxZ = double.MinValue;

            for (int i = 0, il = items.Count; i < il; ++i) {
                LayoutElement element = _layout.Elements[items[i]];
                Vector3 v = Vector3.RotateAround(new Vector3((float)element.PosX, (float)element.PosY, (float)element.PosZ), vCenter, invRot);
                if (minX > v.X) { minX = v.X; }
                if (maxX < v.X) { maxX = v.X; }
                if (minY > v.Y) { minY = v.Y; }
                if (maxY < v.Y) { maxY = v.Y; }
                if (minZ > v.Z) { minZ = v.Z; }
                if (maxZ < v.Z) { maxZ = v.Z; }
            }

            double width = maxX - minX;
            double height = maxY - minY;
            double depth = maxZ - minZ;

            // This box spans only the element center points, without their sizes, in the group
            // frame that is unrotated around the group center.
            return new Cube3D(minX, maxY, maxZ, width, height, depth);
        }

        /// <summary>
        /// Same box as the center box, but widened by half of each element's unscaled width, height
        /// and depth.
        /// </summary>
        private Cube3D GetOriginalRect3D(IList<int> items) {
            if (items.Count == 0) return Cube3D.Empty;

            Vector3 vCenter = new Vector3((float)_selectionManager.FixtureSelectionObject.GroupCenterX, (float)_selectionManager.FixtureSelectionObject.GroupCenterY, (float)_selectionManager.FixtureSelectionObject.GroupCenterZ);
            Quaternion invRot = Quaternion.CreateFromYawPitchRoll(-_selectionManager.FixtureSelectionObject.RotateGroup.X, -_selectionManager.FixtureSelectionObject.RotateGroup.Y, -_selectionManager.FixtureSelectionObject.RotateGroup.Z);

            double minX = double.MaxValue;
            double maxX = double.MinValue;

            double minY = double.MaxValue;
            double maxY = double.MinValue;

            double minZ = double.MaxValue;
            double maxZ = double.MinValue;

            double halfWidth, halfHeight, halfDepth;

            for (int i = 0; i < items.Count; ++i) {
                LayoutElement element = _layout.Elements[items[i]];
                Vector3 v = Vector3.RotateAround(new Vector3((float)element.PosX, (float)element.PosY, (float)element.PosZ), vCenter, invRot);

                // the element extends by half its size around its position
                halfWidth = element.Width / 2.0;
                halfHeight = element.Height / 2.0;
                halfDepth = element.Depth / 2.0;

                if (minX > v.X - halfWidth) { minX = v.X - halfWidth; }
                if (maxX < v.X + halfWidth) { maxX = v.X + halfWidth; }
                if (minY > v.Y - halfHeight) { minY = v.Y - halfHeight; }
                if (maxY < v.Y + halfHeight) { maxY = v.Y + halfHeight; }
                if (minZ > v.Z - halfDepth) { minZ = v.Z - halfDepth; }
                if (maxZ < v.Z + halfDepth) { maxZ = v.Z + halfDepth; }
            }

            double width = maxX - minX;
            double height = maxY - minY;
            double depth = maxZ - minZ;

            return new Cube3D(minX, maxY, maxZ, width, height, depth);
        }
    }
}
