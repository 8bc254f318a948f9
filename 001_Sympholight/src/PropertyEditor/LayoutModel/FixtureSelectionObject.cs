/*
 * Exposes the shared position, rotation and size of a set of selected layout elements as editable
 * properties, and turns each edit into a command recorded with the undo/redo manager rather than
 * changing the elements directly. The constructor copies the selected indices, takes the group
 * center from the selection's bounding box (or, when the layout has two dimensions, from a
 * rotation-free 2D rectangle), and caches per-axis values read from the elements by the Check
 * helpers, which return 0.0001 when the selection is empty or the elements disagree. Handlers
 * subscribed to the layout's move, rotate, scale, resize and delete events refresh those caches
 * and raise PropertyChanged so that bound editors re-read them. Dispose has to be called to detach
 * those handlers from the layout. Element rotations are held in radians, group rotations in
 * degrees, and user input for both is clamped to -180..180 degrees.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using WaveEngine.Common.Math;

using Torverex.Base.Data.Arrangement;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;

using Sympholight.Commands;
using Sympholight.Commands.Layouts;
using Sympholight.Common.Converters;
using Sympholight.Wave3D;
using Sympholight.Wave3D.Tools;
using Sympholight.Interfaces.Wave3D.Tools;

using Math = System.Math;

namespace Sympholight.PropertyEditor.LayoutModel
{
    /// <summary>
    /// Wraps one selection in one layout. The getters return cached values. The setters build
    /// commands, and the layout events this object listens to refresh the caches afterwards.
    /// </summary>
    public class FixtureSelectionObject : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Turns stored radians into degrees for the rotation getters, and typed degrees back into
        /// radians for the rotation setters.
        /// </summary>
        private readonly RadiantToDegreeConverter m_radiantToDegreeConverter = new RadiantToDegreeConverter();

        private static double m_minMaxRadiant = -Math.PI;

        /// <summary>
        /// Lower clamp in degrees for LimitToSafeRange. The upper clamp is computed there from π.
        /// The field is static and not readonly, so every instance shares it.
        /// </summary>
        private static double m_minMaxDegree = -180;

        /// <summary>
        /// Bounds used by CheckValueInBoundaries to accept or drop a new width, height or depth.
        /// Any value from -int.MaxValue to int.MaxValue, both ends included, passes.
        /// </summary>
        private static double m_minBoundary = -int.MaxValue;

        private static double m_maxBoundary = int.MaxValue;

        /// <summary>
        /// Read-only view over m_selectedLayoutElementIndices. ReadOnlyCollection wraps its list
        /// instead of copying it, so both fields see the same array until Dispose replaces the
        /// array field.
        /// </summary>
        private readonly ReadOnlyCollection<int> m_selectedItems;

        /// <summary>
        /// One entry per selected item, each set to 0.0001 in the constructor. A GroupCenter setter
        /// passes it to MoveSelectionCenterAbsCommand in the slots of the two axes it does not
        /// change.
        /// </summary>
        private readonly double[] m_selectedItemsInitPosition;

        private readonly ISceneToolManager m_sceneTools;

        /// <summary>
        /// Own copy of the constructor's indices. The size and rotation setters loop over it, and
        /// the commands receive it.
        /// </summary>
        private int[] m_selectedLayoutElementIndices;

        /// <summary>
        /// Position shared by every selected element on this axis. It is 0.0001 when the elements
        /// differ, when the selection is empty, or after the layout was deleted.
        /// </summary>
        private double m_fixturePosX;

        private double m_fixturePosY;

        private double m_fixturePosZ;

        /// <summary>
        /// Element rotation in radians as read from the elements, or 0.0001 when they differ. The
        /// FixtureRotation getters convert it to degrees.
        /// </summary>
        private double m_fixtureRotationX;

        private double m_fixtureRotationY;

        private double m_fixtureRotationZ;

        /// <summary>
        /// Group rotation in degrees, clamped to -180..180. The group setters send only the
        /// difference from this value. Only the constructor and the RotateGroup setter change it.
        /// </summary>
        private double m_rotationGroupX;

        private double m_rotationGroupY;

        private double m_rotationGroupZ;

        /// <summary>
        /// Size shared across the selection, or 0.0001 when mixed or empty. A size setter stores
        /// the typed value here before its command is built.
        /// </summary>
        private double m_fixtureWidth;

        private double m_fixtureHeight;

        private double m_fixtureDepth;

        /// <summary>
        /// Center of the selection. In 3D this is the bounding box center. In 2D it is the center
        /// of the rotation-free rectangle, and Z is set to 0 by the constructor.
        /// </summary>
        private double m_centerX;

        private double m_centerY;

        private double m_centerZ;

        /// <summary>
        /// When true, the size setters scale the other dimensions by the same ratio as the edited
        /// one.
        /// </summary>
        private bool m_keepAspectRatio;

        private bool m_isDisposed;
        /// <summary>
        /// Fixed for the lifetime of the object. Every element read and every command goes to this
        /// layout.
        /// </summary>
        private readonly Layout m_selectedLayout;

        private readonly bool m_isGeneric;

        private readonly ICommandManager m_undoRedoManager;

        /// <summary>
        /// Passed into every command created here.
        /// </summary>
        private readonly CommandManager.FocusDelegate m_focus;

        private readonly LayoutGroup m_selectedGroup;

        /// <summary>
        /// Backing delegate for PropertyChanged, updated without locks by the event accessors
        /// below.
        /// </summary>
        private PropertyChangedEventHandler PropertyChangedEvent;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FixtureSelectionObject"/> class.
        /// </summary>
        /// <param name="layout">The current layout.</param>
        /// <param name="itemIndices">The indices of all selected items.</param>
        /// <param name="isGeneric">if set to <c>true</c> [is generic].</param>
        /// <param name="undoRedoMngr">The undo redo manager.</param>
        /// <param name="sceneToolManager">The scene tool manager.</param>
        /// <param name="focus">Provides a handle to the focus delegate method</param>
        /// <param name="selectedGroup">The <see cref="LayoutGroup"/> under which the layout elements are categorized</param>
        public FixtureSelectionObject(Layout layout, IList<int> itemIndices, bool isGeneric, ICommandManager undoRedoMngr, ISceneToolManager sceneToolManager, CommandManager.FocusDelegate focus, LayoutGroup selectedGroup)
        {
            // Read only by the group rotation setters, which take their pivot from its
            // RotationCenter.
            m_sceneTools = sceneToolManager;
            m_selectedGroup = selectedGroup;
            
            // Layout
            m_selectedLayout = layout;

            // The layout is stored before this check, but the exception ends construction, so no
            // instance ever holds a null layout.
            if (layout == null)
            {
                throw new ArgumentNullException("layout");
            }

            // Item indices
            if (itemIndices == null)
            {
                throw new ArgumentNullException("itemIndices");
            }

            // undo/redo manager
            m_undoRedoManager = undoRedoMngr;
        
            // focus delegate
            m_focus = focus;

            // copy indices into layout elements array
            m_selectedLayoutElementIndices = new int[itemIndices.Count];

            // Copied one entry at a time, so later changes to the caller's list do not alter this
            // selection.
            for (int i = 0; i < m_selectedLayoutElementIndices.Length; i++)
            {
                this.m_selectedLayoutElementIndices[i] = itemIndices[i];
            }

            // From here on, m_selectedItems and the commands refer to the same index array.
            this.m_selectedItems = new ReadOnlyCollection<int>(this.m_selectedLayoutElementIndices);

            m_selectedItemsInitPosition = new double[this.m_selectedItems.Count];
            for (int i = 0; i < this.m_selectedItemsInitPosition.Length; i++)
            {
                m_selectedItemsInitPosition[i] = 0.0001;
            }

            // set boundaries and group position
            Cube3D bounds = CurrentLayout.GetFullBoundingBox3D(this.m_selectedItems);

            // The 3D bounding box center is the starting group center. In 2D it is replaced
            // further down.
            this.m_centerX = bounds.CenterX;
            this.m_centerY = bounds.CenterY;
            this.m_centerZ = bounds.CenterZ;
                
            this.m_isGeneric = isGeneric;

            // Each Check call returns the first element's value if every selected element matches
            // it within 0.0001, otherwise 0.0001.
            m_fixturePosX = this.CheckFixturePosX();
            m_fixturePosY = this.CheckFixturePosY();
            m_fixturePosZ = this.CheckFixturePosZ();

            m_fixtureRotationX = this.CheckFixtureRotationX();
            m_fixtureRotationY = this.CheckFixtureRotationY();
            m_fixtureRotationZ = this.CheckFixtureRotationZ();

            // The check result is NaN only if the first element's rotation is NaN, because NaN
            // comparisons in the Check loop are false. In that case the group angle stays at its
            // default 0.
            if (!double.IsNaN(m_fixtureRotationX))
            {
                // Radians to degrees, then clamped. A shared Z rotation of π/2 gives 90. A mixed
                // selection gives 0.0001 rad, which is about 0.0057 degrees.
                m_rotationGroupX = LimitToSafeRange((double)MathEx.RadiantToDegree((float)m_fixtureRotationX));
            }
            if (!double.IsNaN(m_fixtureRotationY))
            {
                m_rotationGroupY = LimitToSafeRange((double)MathEx.RadiantToDegree((float)m_fixtureRotationY));
            }
            if (!double.IsNaN(m_fixtureRotationZ))
            {
                m_rotationGroupZ = LimitToSafeRange((double)MathEx.RadiantToDegree((float)m_fixtureRotationZ));
            }

            // The 2D center comes from GetRectangleArea2DRotationFree, given the group Z angle in
            // radians. This is why the group rotation is computed before this step.
            if (CurrentLayout.Dimensions == 2)
            {
                // update group position for 2d rendering
                Rect2D rect = CurrentLayout.GetRectangleArea2DRotationFree(this.m_selectedItems, MathEx.DegreeToRadiant((float)m_rotationGroupZ));
                // Left plus half the width and Top minus half the height. For example, Left 10,
                // Width 4, Top 20, Height 6 gives the center (12, 17).
                m_centerX = rect.Left + (rect.Width / 2);
                m_centerY = rect.Top - (rect.Height / 2);
                m_centerZ = 0;
            }

            // The sizes do not depend on the center or the rotations, so they can be read last.
            m_fixtureWidth = this.CheckFixtureWidth();
            m_fixtureHeight = this.CheckFixtureHeight();
            m_fixtureDepth = this.CheckFixtureDepth();

            // register layout delta event
            CurrentLayout.LayoutDeleted += this.Layout_LayoutDeleted;
            // These handlers keep the cached values in step with the layout after changes. Each
            // one must be removed again in Dispose, or the layout keeps calling into this object.
            CurrentLayout.LayoutElementsMoved += this.Layout_LayoutElementsMoved;
            CurrentLayout.LayoutElementsRotated += this.Layout_LayoutElementsRotated;
            CurrentLayout.LayoutElementsScaled += this.Layout_LayoutElementsScaled;
            CurrentLayout.LayoutElementsResized += this.Layout_LayoutElementsResized;
        }

        #endregion
        #region Dispose
        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // The public Dispose always takes the managed path. This class has no finalizer, so
            // Dispose(false) is reached only from a subclass.
            this.Dispose(true);
        }

        /// <summary>
        /// Disposes the managed an un-managed resources.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c>, Releases the managed resources else just un-managed resource will get disposed</param>
        protected virtual void Dispose(bool disposing)
        {
            // This guard makes repeated Dispose calls harmless: the handlers are removed only
            // once.
            if (!this.m_isDisposed)
            {
                // After this branch, m_selectedLayoutElementIndices is an empty array, so the size
                // and rotation setters build commands over no elements. m_selectedItems still
                // wraps the earlier array.
                if (disposing)
                {
                    // unregster layout delta event
                    CurrentLayout.LayoutDeleted -= this.Layout_LayoutDeleted;
                    // Removes exactly the handlers added in the constructor. Removing one that is
                    // not attached has no effect.
                    CurrentLayout.LayoutElementsMoved -= this.Layout_LayoutElementsMoved;
                    CurrentLayout.LayoutElementsRotated -= this.Layout_LayoutElementsRotated;
                    CurrentLayout.LayoutElementsScaled -= this.Layout_LayoutElementsScaled;
                    CurrentLayout.LayoutElementsResized -= this.Layout_LayoutElementsResized;

                    // clean up resources
                    m_selectedLayoutElementIndices = new int[] { };
                }

                // Set even when disposing is false, so later calls skip the whole body.
                this.m_isDisposed = true;
            }
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets a value indicating the currently active layout.
        /// </summary>
        public Layout CurrentLayout
        {
            get
            {
                return this.m_selectedLayout;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the property grid object is generic or not.
        /// </summary>
        public bool IsGeneric
        {
            get
            {
                return this.m_isGeneric;
            }
        }

        /// <summary>
        /// Setting a height records one resize command covering every selected element. With
        /// KeepAspectRatio on, an element 2 wide, 4 high and 1 deep set to height 8 gets ratio 2:
        /// width 4, and depth 2 in 3D or unchanged at 1 in 2D. With it off the ratio is 1, so only
        /// the height changes.
        /// </summary>
        [Category("Scaling")]
        [DisplayName("Height")]
        [Description("The height of the fixture(s) ")]
        public double FixtureHeight
        {
            get
            {
                return this.m_fixtureHeight;
            }
            set
            {
                // A value out of range is dropped without notice: no command, no notification, and
                // the cached value is unchanged. NaN compares false both ways, so it passes this
                // test.
                if (!this.CheckValueInBoundaries(value))
                {
                    return;
                }

                // The cache is set before the command is built. Layout_LayoutElementsResized
                // replaces it with the value read back from the elements whenever the layout
                // raises that event.
                this.m_fixtureHeight = value;

                double[] newWidth = new double[m_selectedLayoutElementIndices.Length];
                double[] newHeight = new double[m_selectedLayoutElementIndices.Length];
                double[] newDepth = new double[m_selectedLayoutElementIndices.Length];

                for (int i = 0; i < m_selectedLayoutElementIndices.Length; i++)
                {
                    LayoutElement element = CurrentLayout.Elements[m_selectedLayoutElementIndices[i]];
                    // The ratio is taken from each element's own height, so elements of different
                    // sizes each keep their own proportions.
                    double ratio = this.m_keepAspectRatio ? this.m_fixtureHeight / element.Height : 1;

                    newHeight[i] = this.m_fixtureHeight;
                    newWidth[i] = element.Width * ratio;
                    // In a 2D layout the depth is passed through unchanged, even with
                    // KeepAspectRatio on.
                    newDepth[i] = this.m_selectedLayout.Dimensions == 2 ? element.Depth : element.Depth * ratio;
                }

                ResizeLayoutElementsCommand resizeCommand = new ResizeLayoutElementsCommand(
                    this.CurrentLayout,
                    this.m_selectedLayoutElementIndices,
                    newWidth, newHeight, newDepth, this.Focus);

                this.UndoRedoManager.RecordCommand(resizeCommand);

                OnPropertyChanged("FixtureHeight");
            }
        }

        /// <summary>
        /// Same scheme as FixtureHeight, driven by width. This setter raises PropertyChanged before
        /// recording the command.
        /// </summary>
        [Category("Scaling")]
        [Description("The width of the fixture(s)")]
        [DisplayName("Width")]
        public double FixtureWidth
        {
            get
            {
                return this.m_fixtureWidth;
            }
            set
            {
                if (!this.CheckValueInBoundaries(value))
                {
                    return;
                }

                this.m_fixtureWidth = value;

                double[] newWidth = new double[m_selectedLayoutElementIndices.Length];
                double[] newHeight = new double[m_selectedLayoutElementIndices.Length];
                double[] newDepth = new double[m_selectedLayoutElementIndices.Length];

                for (int i = 0; i < this.m_selectedLayoutElementIndices.Length; i++)
                {
                    LayoutElement element = this.CurrentLayout.Elements[this.m_selectedLayoutElementIndices[i]];
                    // Width drives the ratio here. An element 3 wide set to 6 with KeepAspectRatio
                    // on gets double its height, and double its depth in 3D.
                    double ratio = this.m_keepAspectRatio ? this.m_fixtureWidth / element.Width : 1;

                    newWidth[i] = this.m_fixtureWidth;
                    newHeight[i] = element.Height * ratio;
                    newDepth[i] = this.m_selectedLayout.Dimensions == 2 ? element.Depth : element.Depth * ratio;
                }

                this.OnPropertyChanged("FixtureWidth");

                ResizeLayoutElementsCommand resizeCommand = new ResizeLayoutElementsCommand(
                    this.m_selectedLayout,
                    this.m_selectedLayoutElementIndices,
                    newWidth, newHeight, newDepth, this.Focus);

                this.m_undoRedoManager.RecordCommand(resizeCommand);
            }
        }

        /// <summary>
        /// Depth drives the ratio, so width and height scale with it in both 2D and 3D. This setter
        /// raises no PropertyChanged itself.
        /// </summary>
        [Description("The depth of the fixture(s)")]
        [Category("Scaling")]
        [DisplayName("Depth")]
        public double FixtureDepth
        {
            get
            {
                return this.m_fixtureDepth;
            }
            set
            {
                if (!this.CheckValueInBoundaries(value))
                {
                    return;
                }

                this.m_fixtureDepth = value;

                double[] newWidth = new double[m_selectedLayoutElementIndices.Length];
                double[] newHeight = new double[m_selectedLayoutElementIndices.Length];
                double[] newDepth = new double[m_selectedLayoutElementIndices.Length];

                for (int i = 0; i < this.m_selectedLayoutElementIndices.Length; i++)
                {
                    LayoutElement element = this.m_selectedLayout.Elements[this.m_selectedLayoutElementIndices[i]];
                    double ratio = this.m_keepAspectRatio ? this.m_fixtureDepth / element.Depth : 1;

                    newWidth[i] = element.Width * ratio;
                    newHeight[i] = element.Height * ratio;
                    newDepth[i] = this.m_fixtureDepth;
                }

                ResizeLayoutElementsCommand resizeCommand = new ResizeLayoutElementsCommand(
                   this.m_selectedLayout,
                   this.m_selectedLayoutElementIndices,
                   newWidth, newHeight, newDepth, this.Focus);

                this.m_undoRedoManager.RecordCommand(resizeCommand);
            }
        }

        /// <summary>
        /// Alias of FixtureRotationZ in degrees. The 2D rotation handler notifies this name rather
        /// than FixtureRotationZ.
        /// </summary>
        [Description("Used to set the Z rotation of the selected fixtures")]
        [DisplayName("Angle")]
        [Category("Rotation")]
        public double AngleFixture
        {
            get
            {
                return this.FixtureRotationZ;
            }
            set
            {
                this.FixtureRotationZ = value;
                OnPropertyChanged("AngleFixture");
            }
        }

        /// <summary>
        /// Alias of RotateGroupZ. Its setter forwards to RotateGroupZ and raises no notification of
        /// its own.
        /// </summary>
        [DisplayName("Angle")]
        [Description("Used to set the Z rotation of the selected group")]
        [Category("Selection Rotation")]
        public double AngleGroup
        {
            get
            {
                return this.RotateGroupZ;
            }
            set
            {
                this.RotateGroupZ = value;
            }
        }

        /// <summary>
        /// The getter returns degrees converted from the cached radians. The setter clamps,
        /// converts to radians and records one command for all selected elements. The cache is left
        /// alone, and Layout_LayoutElementsRotated re-reads it from the elements.
        /// </summary>
        [DisplayName("Rotation X")]
        [Description("Used to set the X rotation of the selected fixtures")]
        [Category("Rotation")]
        public double FixtureRotationX
        {
            get
            {
                return (double)this.m_radiantToDegreeConverter.Convert(this.m_fixtureRotationX, null, null, null);
            }
            set
            {
                // The value is clamped in degrees first: 200 becomes about 180, which is then
                // converted to about π radians.
                double newValue = LimitToSafeRange(value);
                newValue = (double)this.m_radiantToDegreeConverter.ConvertBack(newValue, null, null, null);

                // The new angle goes in the third angle slot, with 0 in the first two. The Y
                // setter uses the middle slot and the Z setter uses the first.
                RotateLayoutElementsAbsCommand cmd = new RotateLayoutElementsAbsCommand(this.m_selectedLayout, this.m_selectedLayoutElementIndices, 0.0, 0.0, newValue, this.Focus);
                this.m_undoRedoManager.RecordCommand(cmd);
            }
        }

        [Category("Rotation")]
        [Description("Used to set the Y rotation of the selected fixtures")]
        [DisplayName("Rotation Y")]
        public double FixtureRotationY
        {
            get
            {
                return (double)this.m_radiantToDegreeConverter.Convert(this.m_fixtureRotationY, null, null, null);
            }
            set
            {
                // Same clamp-then-convert steps as FixtureRotationX.
                double newValue = LimitToSafeRange(value);
                newValue = (double)this.m_radiantToDegreeConverter.ConvertBack(newValue, null, null, null);

                RotateLayoutElementsAbsCommand cmd = new RotateLayoutElementsAbsCommand(this.m_selectedLayout, this.m_selectedLayoutElementIndices, 0.0, newValue, 0.0, this.Focus);
                this.m_undoRedoManager.RecordCommand(cmd);
            }
        }

        [Category("Rotation")]
        [DisplayName("Rotation Z")]
        [Description("Used to set the Z rotation of the selected fixtures")]
        public double FixtureRotationZ
        {
            get
            {
                return (double)this.m_radiantToDegreeConverter.Convert(this.m_fixtureRotationZ, null, null, null);
            }
            set
            {
                // Same clamp-then-convert steps as FixtureRotationX. This is the path that
                // AngleFixture edits take.
                double newValue = LimitToSafeRange(value);
                newValue = (double)this.m_radiantToDegreeConverter.ConvertBack(newValue, null, null, null);

                RotateLayoutElementsAbsCommand cmd = new RotateLayoutElementsAbsCommand(this.m_selectedLayout, this.m_selectedLayoutElementIndices, newValue, 0.0, 0.0, this.Focus);
                this.m_undoRedoManager.RecordCommand(cmd);
            }
        }

        /// <summary>
        /// Group rotation as a radian vector. The setter records no command. It only stores clamped
        /// degrees and notifies the three per-axis properties and itself.
        /// </summary>
        public Vector3 RotateGroup
        {
            get
            {
                // Degrees are narrowed to float for MathEx, so the vector has single precision.
                return new Vector3 { X = MathEx.DegreeToRadiant((float)m_rotationGroupX), Y = MathEx.DegreeToRadiant((float)m_rotationGroupY), Z = MathEx.DegreeToRadiant((float)m_rotationGroupZ) };
            }
            set
            {
                // Radians to degrees, then clamped. A Z of 3.5 rad, about 200.5 degrees, is stored
                // as about 180. Clamping does not wrap the angle, so it does not become -159.5.
                this.m_rotationGroupX = LimitToSafeRange((double)MathEx.RadiantToDegree(value.X));
                this.m_rotationGroupY = LimitToSafeRange((double)MathEx.RadiantToDegree(value.Y));
                this.m_rotationGroupZ = LimitToSafeRange((double)MathEx.RadiantToDegree(value.Z));

                this.OnPropertyChanged("RotateGroupX");
                this.OnPropertyChanged("RotateGroupY");
                this.OnPropertyChanged("RotateGroupZ");
                this.OnPropertyChanged("RotateGroup");
            }
        }

        /// <summary>
        /// Rotates the selection around a shared pivot by a relative angle, instead of setting each
        /// element's own rotation.
        /// </summary>
        [Category("Selection Rotation")]
        [DisplayName("Selection rotation X")]
        [Description("Used to set the X rotation of the selected group")]
        public double RotateGroupX
        {
            get
            {
                return this.m_rotationGroupX;
            }
            set
            {
                // The scene tool's rotation center is negated before it is passed to the command
                // as the pivot.
                Vector3 groupCenter = this.m_sceneTools.RotationCenter * -1;

                // Only the change from the stored group angle is sent, clamped. Going from 30 to
                // 75 sends 45 degrees, about 0.785 rad. Going from 170 to -170 gives a difference
                // of -340, which is clamped to -180.
                double newValue = LimitToSafeRange(value - this.m_rotationGroupX);
                double valueToChange = (double)this.m_radiantToDegreeConverter.ConvertBack(newValue, null, null, null);
                // The X change goes in the last angle slot. This object is also handed to the
                // command.
                RotateLayoutElementsCommand cmd = new RotateLayoutElementsCommand(
                    this.m_selectedLayout, this.m_selectedLayoutElementIndices,
                    groupCenter.X, groupCenter.Y, groupCenter.Z,
                    0.0, 0.0, valueToChange, this, this.Focus);
                // The setter does not update m_rotationGroupX itself. The displayed value changes
                // only when RotateGroup is set.
                this.m_undoRedoManager.RecordCommand(cmd);

                RotateLayoutElementsCommand.IncrementMergeHandle();
            }
        }

        [Category("Selection Rotation")]
        [DisplayName("Selection rotation Y")]
        [Description("Used to set the Y rotation of the selected group")]
        public double RotateGroupY
        {
            get
            {
                return this.m_rotationGroupY;
            }
            set
            {
                Vector3 groupCenter = this.m_sceneTools.RotationCenter * -1;

                // Same delta scheme as RotateGroupX. The Y change goes in the middle angle slot.
                double newValue = LimitToSafeRange(value - this.m_rotationGroupY);
                double valueToChange = (double)this.m_radiantToDegreeConverter.ConvertBack(newValue, null, null, null);
                RotateLayoutElementsCommand cmd = new RotateLayoutElementsCommand(
                    this.m_selectedLayout, this.m_selectedLayoutElementIndices,
                    groupCenter.X, groupCenter.Y, groupCenter.Z,
                    0, valueToChange, 0, this, this.Focus);
                this.m_undoRedoManager.RecordCommand(cmd);

                RotateLayoutElementsCommand.IncrementMergeHandle();
            }
        }

        [Category("Selection Rotation")]
        [Description("Used to set the Z rotation of the selected group")]
        [DisplayName("Selection rotation Z")]
        public double RotateGroupZ
        {
            get
            {
                return this.m_rotationGroupZ;
            }
            set
            {
                Vector3 groupCenter = this.m_sceneTools.RotationCenter * -1;

                // Same delta scheme as RotateGroupX. The Z change goes in the first angle slot,
                // and this is the path that AngleGroup edits take.
                double newValue = LimitToSafeRange(value - this.m_rotationGroupZ);
                double valueToChange = (double)this.m_radiantToDegreeConverter.ConvertBack(newValue, null, null, null);
                RotateLayoutElementsCommand cmd = new RotateLayoutElementsCommand(
                    this.m_selectedLayout, this.m_selectedLayoutElementIndices,
                    groupCenter.X, groupCenter.Y, groupCenter.Z,
                    valueToChange, 0, 0, this, Focus);
                this.m_undoRedoManager.RecordCommand(cmd);

                RotateLayoutElementsCommand.IncrementMergeHandle();
            }
        }

        /// <summary>
        /// Moves every selected element to the same X with one move command. The value goes in the
        /// X slot, and the Y and Z slots get 0.
        /// </summary>
        [Category("Position (Absolute)")]
        [Description("Used to set the X position for all selected fixtures")]
        [DisplayName("Position X")]
        public double FixturePosX
        {
            get
            {
                return this.m_fixturePosX;
            }
            set
            {
                // The value is clamped by LimitValueTo2Bits to LayoutElement.MinSize..MaxSize.
                // m_fixturePosX changes only when Layout_LayoutElementsMoved re-reads the
                // positions.
                MoveLayoutElementsAbsCommand moveCmd = new MoveLayoutElementsAbsCommand(
                    this.CurrentLayout, this.m_selectedItems.ToArray(),
                    this.LimitValueTo2Bits(value), 0, 0, this.Focus);
                this.m_undoRedoManager.RecordCommand(moveCmd);
            }
        }

        [Category("Position (Absolute)")]
        [Description("Used to set the Y position for all selected fixtures")]
        [DisplayName("Position Y")]
        public double FixturePosY
        {
            get
            {
                return this.m_fixturePosY;
            }
            set
            {
                // Same as FixturePosX, with the value in the Y slot.
                MoveLayoutElementsAbsCommand moveCmd = new MoveLayoutElementsAbsCommand(
                    this.CurrentLayout,
                    this.m_selectedItems.ToArray(),
                    0, this.LimitValueTo2Bits(value), 0, this.Focus);
                this.m_undoRedoManager.RecordCommand(moveCmd);
            }
        }

        [Category("Position (Absolute)")]
        [Description("Used to set the Z position for all selected fixtures")]
        [DisplayName("Position Z")]
        public double FixturePosZ
        {
            get
            {
                return this.m_fixturePosZ;
            }
            set
            {
                // Same as FixturePosX, with the value in the Z slot.
                MoveLayoutElementsAbsCommand moveCmd = new MoveLayoutElementsAbsCommand(
                   this.CurrentLayout,
                   this.m_selectedItems.ToArray(),
                   0, 0, this.LimitValueTo2Bits(value), this.Focus);
                this.m_undoRedoManager.RecordCommand(moveCmd);
            }
        }

        /// <summary>
        /// Moves the selection as a block along X, so each element keeps its offset from the group
        /// center.
        /// </summary>
        [Category("Selection Position (Absolute)")]
        [DisplayName("Center X")]
        [Description("Used to set the X position of the selected group center")]
        public double GroupCenterX
        {
            get
            {
                return this.m_centerX;
            }
            set
            {
                // Current X of each element in selection order, so the adapted values line up with
                // m_selectedItems.
                double[] oldPositions = new double[this.m_selectedItems.Count];
                for (int i = 0; i < oldPositions.Length; i++)
                {
                    oldPositions[i] = CurrentLayout.Elements[m_selectedItems[i]].PosX;
                }

                // Only the new center is clamped, not the shifted element positions. With center
                // 5, elements at 3 and 7 and a new center of 10, the targets are 8 and 12.
                double[] adaptValues = ChangeValues(LimitValueTo2Bits(value), GroupCenterX, oldPositions);
                // X targets go in the first array slot, and the 0.0001-filled array fills the Y
                // and Z slots.
                MoveSelectionCenterAbsCommand moveCmd = new MoveSelectionCenterAbsCommand(
                    this.CurrentLayout, this.m_selectedItems.ToArray(),
                    adaptValues,
                    this.m_selectedItemsInitPosition,
                    this.m_selectedItemsInitPosition,
                    this.Focus);
                this.m_undoRedoManager.RecordCommand(moveCmd);
            }
        }

        [Category("Selection Position (Absolute)")]
        [DisplayName("Center Y")]
        [Description("Used to set the Y position of the selected group center")]
        public double GroupCenterY
        {
            get
            {
                return this.m_centerY;
            }
            set
            {
                double[] oldPositions = new double[this.m_selectedItems.Count];
                for (int i = 0; i < oldPositions.Length; i++)
                {
                    oldPositions[i] = CurrentLayout.Elements[m_selectedItems[i]].PosY;
                }

                // Same block move along Y, against the current GroupCenterY. The targets go in the
                // middle array slot.
                double[] adaptValues = ChangeValues(LimitValueTo2Bits(value), GroupCenterY, oldPositions);
                MoveSelectionCenterAbsCommand moveCmd = new MoveSelectionCenterAbsCommand(
                    this.CurrentLayout, this.m_selectedItems.ToArray(),
                    this.m_selectedItemsInitPosition,
                    adaptValues,
                    this.m_selectedItemsInitPosition,
                    Focus);
                this.m_undoRedoManager.RecordCommand(moveCmd);
            }
        }

        [DisplayName("Center Z")]
        [Description("Used to set the Z position of the selected group center")]
        [Category("Selection Position (Absolute)")]
        public double GroupCenterZ
        {
            get
            {
                return this.m_centerZ;
            }
            set
            {
                double[] oldPositions = new double[this.m_selectedItems.Count];
                for (int i = 0; i < oldPositions.Length; i++)
                {
                    oldPositions[i] = CurrentLayout.Elements[m_selectedItems[i]].PosZ;
                }

                // Same block move along Z. The targets go in the last array slot.
                double[] adaptValues = this.ChangeValues(this.LimitValueTo2Bits(value), this.GroupCenterZ, oldPositions);
                MoveSelectionCenterAbsCommand moveCmd = new MoveSelectionCenterAbsCommand(
                    this.CurrentLayout, this.m_selectedItems.ToArray(),
                    this.m_selectedItemsInitPosition,
                    this.m_selectedItemsInitPosition,
                    adaptValues,
                    this.Focus);
                this.m_undoRedoManager.RecordCommand(moveCmd);
            }
        }

        /// <summary>
        /// Read by the size setters only at the moment of an edit. Changing it moves or resizes
        /// nothing.
        /// </summary>
        [DisplayName("Keep Aspect Ratio")]
        [Description("Keep the aspect ratio of the element.")]
        [Category("Scaling")]
        public bool KeepAspectRatio
        {
            get
            {
                return this.m_keepAspectRatio;
            }
            set
            {
                this.m_keepAspectRatio = value;
                OnPropertyChanged("KeepAspectRatio");
            }
        }

        /// <summary>
        /// Gets the undo redo manager.
        /// </summary>
        protected ICommandManager UndoRedoManager
        {
            get
            {
                return this.m_undoRedoManager;
            }
        }

        /// <summary>
        /// Gets the <see cref="CommandManager.FocusDelegate "/> delegate method
        /// </summary>
        protected CommandManager.FocusDelegate Focus
        {
            get
            {
                return this.m_focus;
            }
        }

        /// <summary>
        /// <para>Gets the <see cref="LayoutGroup"/> under which the layout elements are categorized</para>
        /// <para>If there are multiple LayoutGroups selected then first item in the list is returned</para>
        /// </summary>
        public LayoutGroup SelectedGroup
        {
            get
            {
                return this.m_selectedGroup;
            }
        }

        #endregion

        #region private events and property handlers
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Adds a handler without locks. It reads the current delegate, builds a combined one,
            // and swaps it in only if the field still holds what was read. If another thread
            // changed the field in between, CompareExchange returns the newer delegate and the
            // loop retries with it.
            add
            {
                PropertyChangedEventHandler handler = PropertyChangedEvent;
                PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref PropertyChangedEvent, value2, handler2);
                }
                while ((object)handler != (object)handler2);
            }
            // Same compare-and-swap loop using Delegate.Remove. Removing a handler that was never
            // added leaves the delegate unchanged.
            remove
            {
                PropertyChangedEventHandler handler = PropertyChangedEvent;
                PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref PropertyChangedEvent, value2, handler2);
                }
                while ((object)handler != (object)handler2);
            }
        }

        #endregion

        #region get List form selected Parameter

        /// <summary>
        /// Gets the list of selected GenericDevice objects for the currently selected layout. Only layout items that contain
        /// generic device will be added to the list. The rest of the layout items will be discarded.
        /// </summary>
        /// <returns>
        /// List of GenericDevice objects for the selected layout.
        /// </returns>
        /// <remarks>
        /// Since elements can't be generic it doesn't return elements.
        /// </remarks>
        public ReadOnlyCollection<ISystemDevice> GetSelectedDevices()
        {
            // Only elements that are LayoutItem add a device. Other element types are skipped, so
            // the list can be shorter than the selection. It follows selection order.
            List<ISystemDevice> devices = new List<ISystemDevice>();

            // The constructor rejects a null layout and the field is readonly, so this test always
            // passes.
            if (this.CurrentLayout != null)
            {
                for (int i = 0; i < this.m_selectedLayoutElementIndices.Length; i++)
                {
                    LayoutItem item = this.CurrentLayout.Elements[this.m_selectedLayoutElementIndices[i]] as LayoutItem;
                    if (item != null)
                    {
                        devices.Add(item.Device);
                    }
                }
            }

            var readonlyDevices = new ReadOnlyCollection<ISystemDevice>(devices);
            return readonlyDevices;
        }

        /// <summary>
        /// Returns the shared read-only view, not a copy. It holds the indices fixed at
        /// construction.
        /// </summary>
        public ReadOnlyCollection<int> GetSelectedItems()
        {
            return this.m_selectedItems;
        }

        #endregion

        #region helpers

        /// <summary>
        /// CallerMemberName fills in the caller's name when no argument is given, though every call
        /// in this class passes a name. ?. reads the delegate once, so a handler removed on another
        /// thread between the null check and the call causes no null invocation.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangedEvent?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Checks whether the given value is in the Defined Boundaries
        /// </summary>
        /// <param name="value">Value to check</param>
        /// <returns>True if the value is in range, false if not</returns>
        private bool CheckValueInBoundaries(double value)
        {
            // Inclusive on both ends, so -int.MaxValue and int.MaxValue themselves are accepted.
            return !(value < m_minBoundary || value > m_maxBoundary);
        }

        /// <summary>
        /// Limits the value to the safe rotation range between -180 and 180 degrees.
        /// </summary>
        /// <param name="value">Value to check</param>
        private static double LimitToSafeRange(double value)
        {
            // check min max ranges and correct it
            if (value < m_minMaxDegree || value > MathEx.RadiantToDegree((float)Math.PI))
            {
                // The upper bound is π narrowed to float and then converted, so it equals 180 only
                // to float precision. Examples: 200 becomes about 180, -190 becomes -180, 45 is
                // unchanged, and 270 becomes about 180 rather than -90.
                value = Math.Min(Math.Max(value, m_minMaxDegree), MathEx.RadiantToDegree((float)Math.PI));
            }

            return value;
        }

        /// <summary>
        /// Limits the value to the allowed range of a layout element
        /// </summary>
        /// <param name="value">Value to limit</param>
        /// <returns>The limited value</returns>
        private double LimitValueTo2Bits(double value)
        {
            double retVal = value;

            // Clamps to LayoutElement's size limits. Positions and group centers go through this
            // too, so they share the MinSize..MaxSize range.
            if (value < LayoutElement.MinSize)
            {
                retVal = LayoutElement.MinSize;
            }
            else if (value > LayoutElement.MaxSize)
            {
                retVal = LayoutElement.MaxSize;
            }

            return retVal;
        }

        /// <summary>
        /// Handles the LayoutDelta event
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="layoutDelta">layout delta params</param>
        private void Layout_LayoutElementsMoved(object sender, LayoutElementsChangedEventArgs layoutDelta)
        {
            // After a move, the center is recomputed the same way as in the constructor. In 2D,
            // m_centerZ keeps its old value.
            if(this.CurrentLayout.Dimensions == 2)
            {
                // update group position for 2d rendering
                double angle = MathEx.DegreeToRadiant((float)this.RotateGroupZ);
                // The 2D rectangle uses the stored group Z angle, converted back to radians.
                Rect2D rect = this.CurrentLayout.GetRectangleArea2DRotationFree(m_selectedItems, angle);
                m_centerX = rect.Left + (rect.Width / 2);
                m_centerY = rect.Top - (rect.Height / 2);
            }
            else
            {
                Cube3D bounds = this.CurrentLayout.GetFullBoundingBox3D(this.m_selectedItems);

                // set position
                this.m_centerX = bounds.CenterX;
                this.m_centerY = bounds.CenterY;
                this.m_centerZ = bounds.CenterZ;
            }

            // Positions are re-read, so a mixed selection shows 0.0001 again. A move leaves the
            // rotation and size caches untouched.
            this.m_fixturePosX = this.CheckFixturePosX();
            this.m_fixturePosY = this.CheckFixturePosY();
            this.m_fixturePosZ = this.CheckFixturePosZ();

            // All six position properties are notified, however many dimensions the layout has.
            this.OnPropertyChanged("GroupCenterX");
            this.OnPropertyChanged("GroupCenterY");
            this.OnPropertyChanged("GroupCenterZ");
            this.OnPropertyChanged("FixturePosX");
            this.OnPropertyChanged("FixturePosY");
            this.OnPropertyChanged("FixturePosZ");
        }

        /// <summary>
        /// Handles the LayoutDelta event
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="layoutDelta">layout delta params</param>
        private void Layout_LayoutElementsRotated(object sender, LayoutElementsChangedEventArgs layoutDelta)
        {
            // A rotation changes the bounding box and the element positions, so the center and
            // positions are recomputed along with the three rotation caches.
            if (this.CurrentLayout.Dimensions == 2)
            {
                // update group position for 2d rendering
                double angle = MathEx.DegreeToRadiant((float)this.RotateGroupZ);
                Rect2D rect = this.CurrentLayout.GetRectangleArea2DRotationFree(this.m_selectedItems, angle);
                m_centerX = rect.Left + (rect.Width / 2);
                m_centerY = rect.Top - (rect.Height / 2);
            }
            else
            {
                Cube3D bounds = this.CurrentLayout.GetFullBoundingBox3D(this.m_selectedItems);

                // set position
                this.m_centerX = bounds.CenterX;
                this.m_centerY = bounds.CenterY;
                this.m_centerZ = bounds.CenterZ;
            }

            this.m_fixturePosX = this.CheckFixturePosX();
            this.m_fixturePosY = this.CheckFixturePosY();
            this.m_fixturePosZ = this.CheckFixturePosZ();
            this.m_fixtureRotationX = this.CheckFixtureRotationX();
            this.m_fixtureRotationY = this.CheckFixtureRotationY();
            this.m_fixtureRotationZ = this.CheckFixtureRotationZ();

            // Only Dimensions values 2 and 3 raise notifications, and any other value updates the
            // caches silently. In 2D only AngleFixture and RotateGroup are notified for rotation.
            // In 3D the three FixtureRotation properties are notified.
            switch (this.CurrentLayout.Dimensions)
            {
                case 2:
                    // 2d
                    this.OnPropertyChanged("GroupCenterX");
                    this.OnPropertyChanged("GroupCenterY");
                    this.OnPropertyChanged("FixturePosX");
                    this.OnPropertyChanged("FixturePosY");
                    this.OnPropertyChanged("AngleFixture");
                    this.OnPropertyChanged("RotateGroup");
                    break;
                case 3:
                    // 3d
                    this.OnPropertyChanged("GroupCenterX");
                    this.OnPropertyChanged("GroupCenterY");
                    this.OnPropertyChanged("GroupCenterZ");
                    this.OnPropertyChanged("FixturePosX");
                    this.OnPropertyChanged("FixturePosY");
                    this.OnPropertyChanged("FixturePosZ");
                    this.OnPropertyChanged("FixtureRotationX");
                    this.OnPropertyChanged("FixtureRotationY");
                    this.OnPropertyChanged("FixtureRotationZ");
                    break;
            }
        }

        /// <summary>
        /// Handles the LayoutDelta event
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="layoutDelta">layout delta params</param>
        private void Layout_LayoutElementsScaled(object sender, LayoutElementsChangedEventArgs layoutDelta)
        {
            // Scaling can shift the bounding box, so the center and positions are recomputed as
            // after a move.
            if (this.CurrentLayout.Dimensions == 2)
            {
                // update group position for 2d rendering
                double angle = MathEx.DegreeToRadiant((float)this.RotateGroupZ);
                Rect2D rect = this.CurrentLayout.GetRectangleArea2DRotationFree(this.m_selectedItems, angle);
                m_centerX = rect.Left + (rect.Width / 2);
                m_centerY = rect.Top - (rect.Height / 2);
            }
            else
            {
                Cube3D bounds = this.CurrentLayout.GetFullBoundingBox3D(this.m_selectedItems);

                // set position
                this.m_centerX = bounds.CenterX;
                this.m_centerY = bounds.CenterY;
                this.m_centerZ = bounds.CenterZ;
            }

            this.m_fixturePosX = this.CheckFixturePosX();
            this.m_fixturePosY = this.CheckFixturePosY();
            this.m_fixturePosZ = this.CheckFixturePosZ();

            // The size notifications make listeners re-read the size getters, which return the
            // cached size fields.
            this.OnPropertyChanged("GroupCenterX");
            this.OnPropertyChanged("GroupCenterY");
            this.OnPropertyChanged("GroupCenterZ");
            this.OnPropertyChanged("FixturePosX");
            this.OnPropertyChanged("FixturePosY");
            this.OnPropertyChanged("FixturePosZ");
            this.OnPropertyChanged("FixtureWidth");
            this.OnPropertyChanged("FixtureHeight");
            this.OnPropertyChanged("FixtureDepth");
        }

        /// <summary>
        /// Handles the LayoutDelta event
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="layoutDelta">layout delta params</param>
        private void Layout_LayoutElementsResized(object sender, LayoutElementsChangedEventArgs layoutDelta)
        {
            // set boundaries and group position
            this.m_fixtureWidth = this.CheckFixtureWidth();
            // Width above, and height and depth here, are read back from the elements, replacing
            // whatever a size setter stored. The center and positions are left as they were.
            this.m_fixtureHeight = this.CheckFixtureHeight();
            this.m_fixtureDepth = this.CheckFixtureDepth();

            this.OnPropertyChanged("FixtureWidth");
            this.OnPropertyChanged("FixtureHeight");
            this.OnPropertyChanged("FixtureDepth");
        }

        /// <summary>
        /// Handles the LayoutDeleted event
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event params</param>
        private void Layout_LayoutDeleted(object sender, EventArgs e)
        {
            // Resets the center, positions and element rotations to 0.0001, the value used
            // elsewhere when there is nothing shared. Sizes and group angles keep their values,
            // and no PropertyChanged is raised.
            m_centerX = 0.0001;
            m_centerY = 0.0001;
            m_centerZ = 0.0001;

            m_fixturePosX = 0.0001;
            m_fixturePosY = 0.0001;
            m_fixturePosZ = 0.0001;

            m_fixtureRotationX = 0.0001;
            m_fixtureRotationY = 0.0001;
            m_fixtureRotationZ = 0.0001;
        }

        /// <summary>
        /// Compares every element with the first one, not pairwise. Widths 2.0, 2.00005 and 2.0
        /// return 2.0. Widths 2 and 3 return 0.0001. An empty selection also returns 0.0001.
        /// </summary>
        private double CheckFixtureWidth()
        {
            double widthResult = 0.0001;

            if (m_selectedItems.Count > 0)
            {
                widthResult = CurrentLayout.Elements[m_selectedItems[0]].Width;
            }

            // Starts at 1 because element 0 seeded the result. With a single element the loop does
            // not run, and that element's width is returned.
            for (int i = 1; i < m_selectedItems.Count; i++)
            {
                if (Math.Abs(widthResult - CurrentLayout.Elements[m_selectedItems[i]].Width) > 0.0001)
                {
                    return 0.0001;
                }
            }

            return widthResult;
        }

        /// <summary>
        /// Same rule as CheckFixtureWidth, applied to Height.
        /// </summary>
        private double CheckFixtureHeight()
        {
            double heightResult = 0.0001;

            if (m_selectedItems.Count > 0)
            {
                heightResult = CurrentLayout.Elements[m_selectedItems[0]].Height;
            }

            for (int i = 1; i < m_selectedItems.Count; i++)
            {
                if (Math.Abs(heightResult - CurrentLayout.Elements[m_selectedItems[i]].Height) > 0.0001)
                {
                    return 0.0001;
                }
            }

            return heightResult;
        }

        /// <summary>
        /// Same rule as CheckFixtureWidth, applied to Depth. The depth setter's ratio reads each
        /// element's depth directly, not this value.
        /// </summary>
        private double CheckFixtureDepth()
        {
            double depthResult = 0.0001;

            if (m_selectedItems.Count > 0)
            {
                depthResult = CurrentLayout.Elements[m_selectedItems[0]].Depth;
            }

            for (int i = 1; i < m_selectedItems.Count; i++)
            {
                if (Math.Abs(depthResult - CurrentLayout.Elements[m_selectedItems[i]].Depth) > 0.0001)
                {
                    return 0.0001;
                }
            }

            return depthResult;
        }

        /// <summary>
        /// Same rule as CheckFixtureWidth, applied to RotX in radians as stored. The 0.0001
        /// tolerance is therefore in radians, about 0.0057 degrees.
        /// </summary>
        private double CheckFixtureRotationX()
        {
            double rotXResult = 0.0001;

            if (m_selectedItems.Count > 0)
            {
                rotXResult = CurrentLayout.Elements[m_selectedItems[0]].RotX;
            }

            for (int i = 1; i < m_selectedItems.Count; i++)
            {
                if (Math.Abs(rotXResult - CurrentLayout.Elements[m_selectedItems[i]].RotX) > 0.0001)
                {
                    return 0.0001;
                }
            }

            return rotXResult;
        }

        /// <summary>
        /// Same rule and radian tolerance as CheckFixtureRotationX, applied to RotY.
        /// </summary>
        private double CheckFixtureRotationY()
        {
            double rotYResult = 0.0001;

            if (m_selectedItems.Count > 0)
            {
                rotYResult = CurrentLayout.Elements[m_selectedItems[0]].RotY;
            }

            for (int i = 1; i < m_selectedItems.Count; i++)
            {
                if (Math.Abs(rotYResult - CurrentLayout.Elements[m_selectedItems[i]].RotY) > 0.0001)
                {
                    return 0.0001;
                }
            }

            return rotYResult;
        }

        /// <summary>
        /// Same rule and radian tolerance as CheckFixtureRotationX, applied to RotZ. The
        /// constructor also turns this result into the starting group Z angle.
        /// </summary>
        private double CheckFixtureRotationZ()
        {
            double rotZResult = 0.0001;

            if (m_selectedItems.Count > 0)
            {
                rotZResult = CurrentLayout.Elements[m_selectedItems[0]].RotZ;
            }

            for (int i = 1; i < m_selectedItems.Count; i++)
            {
                if (Math.Abs(rotZResult - CurrentLayout.Elements[m_selectedItems[i]].RotZ) > 0.0001)
                {
                    return 0.0001;
                }
            }

            return rotZResult;
        }

        /// <summary>
        /// Same rule as CheckFixtureWidth, applied to PosX. A result of 0.0001 looks the same
        /// whether the selection is empty, mixed, or really placed at 0.0001.
        /// </summary>
        private double CheckFixturePosX()
        {
            double posXResult = 0.0001;

            if (m_selectedItems.Count > 0)
            {
                posXResult = CurrentLayout.Elements[m_selectedItems[0]].PosX;
            }

            for (int i = 1; i < m_selectedItems.Count; i++)
            {
                if (Math.Abs(posXResult - CurrentLayout.Elements[m_selectedItems[i]].PosX) > 0.0001)
                {
                    return 0.0001;
                }
            }

            return posXResult;
        }

        /// <summary>
        /// Same rule as CheckFixturePosX, applied to PosY.
        /// </summary>
        private double CheckFixturePosY()
        {
            double posYResult = 0.0001;

            if (m_selectedItems.Count > 0)
            {
                posYResult = CurrentLayout.Elements[m_selectedItems[0]].PosY;
            }

            for (int i = 1; i < m_selectedItems.Count; i++)
            {
                if (Math.Abs(posYResult - CurrentLayout.Elements[m_selectedItems[i]].PosY) > 0.0001)
                {
                    return 0.0001;
                }
            }

            return posYResult;
        }

        /// <summary>
        /// Same rule as CheckFixturePosX, applied to PosZ.
        /// </summary>
        private double CheckFixturePosZ()
        {
            double posZResult = 0.0001;

            if (m_selectedItems.Count > 0)
            {
                posZResult = CurrentLayout.Elements[m_selectedItems[0]].PosZ;
            }

            for (int i = 1; i < m_selectedItems.Count; i++)
            {
                if (Math.Abs(posZResult - CurrentLayout.Elements[m_selectedItems[i]].PosZ) > 0.0001)
                {
                    return 0.0001;
                }
            }

            return posZResult;
        }

        /// <summary>
        /// Adapts values to move whole group and not to scatter fixtures
        /// </summary>
        /// <param name="newVal">new value</param>
        /// <param name="oldVal">group center</param>
        /// <param name="valuesToChange">fixture positions old values</param>
        /// <returns>new values for cmd</returns>
        private double[] ChangeValues(double newVal, double oldVal, double[] valuesToChange)
        {
            // Shifts each value by newVal minus oldVal, so the spacing between elements is kept.
            // An empty input gives an empty result.
            double[] adaptValues = new double[valuesToChange.Length];
            for (int i = 0; i < adaptValues.Length; i++)
            {
                // For example, a value of 3 with an old center of 5 and a new center of 10 gives 3
                // - 5 + 10 = 8.
                adaptValues[i] = valuesToChange[i] - oldVal + newVal;
            }

            return adaptValues;
        }

        #endregion
    }
}
