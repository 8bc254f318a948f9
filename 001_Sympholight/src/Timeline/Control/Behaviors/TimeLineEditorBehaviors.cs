/*
 * Keeps the effect frame of channel-group effect items in step with their layout group by
 * recording property-change commands through the given command manager. The update methods work on
 * a group's track, on a single item, or on every track under an object. The frame comes either
 * from the group's bounding box, when the group is auto-sized, or from the frame values stored on
 * the group. Two-dimensional layouts write position, size and angle, and three-dimensional layouts
 * write position, size, pan, tilt and roll. The calculation helpers derive the frame from the
 * layout's bounding box, and CalculateEffectFrame stores it on the group with zero rotation.
 */
using System;
using Torverex.Base.Data.Arrangement;
using Torverex.Content.Model;
using Torverex.Content.Model.Sequencer;
using Torverex.Devices.Arrangement;
using Torverex.Scripting.Compatibility;
using Sympholight.Commands;
using static Sympholight.Commands.CommandManager;
using Sympholight.Commands.Content;
using Sympholight.Timeline.Control.Model;
using Vector2D = Torverex.Scripting.Compatibility.Vector2D;
using Vector3D = Torverex.Scripting.Compatibility.Vector3D;

namespace Sympholight.Timeline.Control.Behaviors
{
    internal static class TimeLineEditorBehaviors
	{
        /// <summary>
        /// Passed to every ChangeContentObjectPropertyCommand these methods record. Being static,
        /// one value is shared by all callers, and it stays null until something assigns it.
        /// </summary>
        public static FocusDelegate TabSelector { get; set; }

        #region UpdateEffectParameters

        /// <summary>
        /// Writes the frame to every child of the track. Nothing is recorded when the track has no
        /// group or its layout has a dimension count other than 2 or 3. Each child yields three
        /// commands in 2D and five in 3D, in the order position, size, then rotation.
        /// </summary>
        internal static void UpdateEffectParameters(TimelineLayoutTrack modelTrack, ICommandManager commandManager)
        {
            if (modelTrack.Group != null)
            {
                var group = modelTrack.Group;
                var layout = modelTrack.Group.Layout;

                if (layout.Dimensions == 2)
                {
                    // The foreach casts each child to TimelineLayoutObject, so a child of another
                    // type throws InvalidCastException.
                    foreach (TimelineLayoutObject modelObject in modelTrack.Children)
                    {
                        var cgContent = modelObject.Content;

                        Vector2D position, size;
                        double angle = 0.0;

                        // In auto-size mode the item keeps its own angle: the angle is read back
                        // from the content, used to size the rotated frame, and recorded
                        // unchanged.
                        if (group.IsEffectFrameAutoSize)
                        {
                            angle = cgContent
                                .GetPropertyValue<double, double>(
                                    ChannelGroupEffect2DSequenceItem.PropertyAngle);
                            CalculateEffectFrame2D(group, out position, angle, out size);
                        }
                        else
                        {
                            // Fixed mode copies the frame stored on the group, so every child gets
                            // the same position, size and Z rotation.
                            position = new Vector2D(group.EffectFramePosX, group.EffectFramePosY);
                            size = new Vector2D(group.EffectFrameSizeX, group.EffectFrameSizeY);
                            angle = group.EffectFrameRotZ;
                        }

                        commandManager.RecordCommand(new ChangeContentObjectPropertyCommand(cgContent.Owner,
                            cgContent.ID, ChannelGroupEffect2DSequenceItem.PropertyPosition.Identifier, position,
                            TabSelector));

                        commandManager.RecordCommand(new ChangeContentObjectPropertyCommand(cgContent.Owner,
                            cgContent.ID, ChannelGroupEffect2DSequenceItem.PropertySize.Identifier, size,
                            TabSelector));

                        commandManager.RecordCommand(new ChangeContentObjectPropertyCommand(cgContent.Owner,
                            cgContent.ID, ChannelGroupEffect2DSequenceItem.PropertyAngle.Identifier, angle,
                            TabSelector));
                    }
                }
                else if (layout.Dimensions == 3)
                {
                    foreach (TimelineLayoutObject modelObject in modelTrack.Children)
                    {
                        var cgContent = modelObject.Content;

                        Vector3D position, size;

                        double pan = 0.0;
                        double tilt = 0.0;
                        double roll = 0.0;

                        // The auto-sized 3D frame is axis-aligned, so pan, tilt and roll stay at
                        // 0.0 and are recorded as such.
                        if (group.IsEffectFrameAutoSize)
                        {
                            CalculateEffectFrame3D(group, out position, out size);
                        }
                        else
                        {
                            position = new Vector3D(group.EffectFramePosX, group.EffectFramePosY, group.EffectFramePosZ);
                            size = new Vector3D(group.EffectFrameSizeX, group.EffectFrameSizeY, group.EffectFrameSizeZ);
                            pan = group.EffectFrameRotY;
                            tilt = group.EffectFrameRotX;
                            roll = group.EffectFrameRotZ;
                        }

                        commandManager.RecordCommand(new ChangeContentObjectPropertyCommand(cgContent.Owner, cgContent.ID, ChannelGroupEffect3DSequenceItem.PropertyPosition.Identifier, position, TabSelector));

                        commandManager.RecordCommand(new ChangeContentObjectPropertyCommand(cgContent.Owner,
                            cgContent.ID, ChannelGroupEffect3DSequenceItem.PropertySize.Identifier, size,
                            TabSelector));

                        commandManager.RecordCommand(new ChangeContentObjectPropertyCommand(cgContent.Owner, cgContent.ID, ChannelGroupEffect3DSequenceItem.PropertyPan.Identifier, pan, TabSelector));
                        commandManager.RecordCommand(new ChangeContentObjectPropertyCommand(cgContent.Owner, cgContent.ID, ChannelGroupEffect3DSequenceItem.PropertyTilt.Identifier, tilt, TabSelector));
                        commandManager.RecordCommand(new ChangeContentObjectPropertyCommand(cgContent.Owner, cgContent.ID, ChannelGroupEffect3DSequenceItem.PropertyRoll.Identifier, roll, TabSelector));
                    }
                }
            }
        }

        /// <summary>
        /// Does the same work as the track overload for one item, taking the group from the item's
        /// parent track. A null item, or an item without content, records nothing.
        /// </summary>
        internal static void UpdateEffectParameters(TimelineLayoutItem modelItem, ICommandManager commandManager)
        {
            if (modelItem?.Content != null)
            {
                var cgContent = modelItem.Content;
                // The direct cast throws InvalidCastException if the parent is not a
                // TimelineLayoutTrack. A null parent casts to null, and reading its Group then
                // throws NullReferenceException.
                var group = ((TimelineLayoutTrack) modelItem.Parent).Group;

                if (group != null)
                {
                    var layout = group.Layout;

                    if (layout.Dimensions == 2)
                    {
                        Vector2D position, size;
                        double angle = 0.0;

                        if (group.IsEffectFrameAutoSize)
                        {
                            angle = cgContent
                                .GetPropertyValue<double, double>(
                                    ChannelGroupEffect2DSequenceItem.PropertyAngle);
                            CalculateEffectFrame2D(group, out position, angle, out size);
                        }
                        else
                        {
                            position = new Vector2D(group.EffectFramePosX, group.EffectFramePosY);
                            size = new Vector2D(group.EffectFrameSizeX, group.EffectFrameSizeY);
                            angle = group.EffectFrameRotZ;
                        }

                        commandManager.RecordCommand(new ChangeContentObjectPropertyCommand(cgContent.Owner,
                            cgContent.ID, ChannelGroupEffect2DSequenceItem.PropertyPosition.Identifier, position,
                            TabSelector));

                        commandManager.RecordCommand(new ChangeContentObjectPropertyCommand(cgContent.Owner,
                            cgContent.ID, ChannelGroupEffect2DSequenceItem.PropertySize.Identifier, size,
                            TabSelector));

                        commandManager.RecordCommand(new ChangeContentObjectPropertyCommand(cgContent.Owner,
                            cgContent.ID, ChannelGroupEffect2DSequenceItem.PropertyAngle.Identifier, angle,
                            TabSelector));
                    }
                    else if (layout.Dimensions == 3)
                    {
                        Vector3D position, size;

                        double pan = 0.0;
                        double tilt = 0.0;
                        double roll = 0.0;

                        if (group.IsEffectFrameAutoSize)
                        {
                            CalculateEffectFrame3D(group, out position, out size);
                        }
                        else
                        {
                            position = new Vector3D(group.EffectFramePosX, group.EffectFramePosY, group.EffectFramePosZ);
                            size = new Vector3D(group.EffectFrameSizeX, group.EffectFrameSizeY, group.EffectFrameSizeZ);
                            pan = group.EffectFrameRotY;
                            tilt = group.EffectFrameRotX;
                            roll = group.EffectFrameRotZ;
                        }

                        commandManager.RecordCommand(new ChangeContentObjectPropertyCommand(cgContent.Owner, cgContent.ID, ChannelGroupEffect3DSequenceItem.PropertyPosition.Identifier, position, TabSelector));

                        commandManager.RecordCommand(new ChangeContentObjectPropertyCommand(cgContent.Owner,
                            cgContent.ID, ChannelGroupEffect3DSequenceItem.PropertySize.Identifier, size,
                            TabSelector));

                        commandManager.RecordCommand(new ChangeContentObjectPropertyCommand(cgContent.Owner, cgContent.ID, ChannelGroupEffect3DSequenceItem.PropertyPan.Identifier, pan, TabSelector));
                        commandManager.RecordCommand(new ChangeContentObjectPropertyCommand(cgContent.Owner, cgContent.ID, ChannelGroupEffect3DSequenceItem.PropertyTilt.Identifier, tilt, TabSelector));
                        commandManager.RecordCommand(new ChangeContentObjectPropertyCommand(cgContent.Owner, cgContent.ID, ChannelGroupEffect3DSequenceItem.PropertyRoll.Identifier, roll, TabSelector));
                    }
                }
            }
        }

        #endregion

        #region UpdateAutoFrameParameters

        /// <summary>
        /// Refreshes the effect frame on every child track of the object. Each child must be a
        /// TimelineLayoutTrack, or the foreach cast throws.
        /// </summary>
        internal static void UpdateAutoFrameParameters(TimelineLayoutObject modelObject, ICommandManager commandManager)
		{
			foreach(TimelineLayoutTrack modelChildTrack in modelObject.Children)
			{
				UpdateEffectParameters(modelChildTrack, commandManager);
			}
        }

        #endregion

        #region Calculation Helper Functions

        /// <summary>
        /// Computes the centre and size of the frame around the group's items, rotated by the
        /// given angle in radians, as stored in the group and the effect items.
        /// </summary>
        internal static void CalculateEffectFrame2D(LayoutGroup group, out Vector2D position, double angle, out Vector2D size)
        {
            // A zero or negative width or height skips the calculation, and both outputs fall
            // through to Vector2D.Empty.
            Rect2D boundingBox = group.Layout.GetFullBoundingBox2D(group.Items);

            if (boundingBox.Width > 0 && boundingBox.Height > 0)
            {
                var areaSize = new Vector2D(boundingBox.Width, boundingBox.Height);
                var bottomLeft = new Vector2D(boundingBox.Left, boundingBox.Bottom);

                // The bottom-left corner plus half the size gives the centre. For example, Left 0,
                // Bottom 0, Width 4 and Height 2 put the position at (2, 1).
                position = bottomLeft + (areaSize / 2);

                double quarterRev = 90;

                // The angle is converted to degrees and folded into 0..360. For example, -450
                // degrees become -90 and then 90.
                angle = angle * 180.0 / Math.PI % 360.0;

                if (angle < 0)
                    angle *= -1;

                // Within 0.001 degrees of 0 or 180, the frame keeps the bounding box's own size.
                // Within 0.001 degrees of 90 or 270, the width and height swap, and the general
                // calculation below is skipped.
                if (Math.Abs(angle) < 0.001 || Math.Abs(angle - 180.0) < 0.001)
                {
                    size = areaSize;
                    return;
                }
                if (Math.Abs(angle - quarterRev) < 0.001 || Math.Abs(angle - 270.0) < 0.001)
                {
                    size = new Vector2D(boundingBox.Height, boundingBox.Width);
                    return;
                }

                //sorts the angles to ensure calculations are consistent.
                if (angle > quarterRev)
                    angle = 180 - angle;

                // m1 and m2 are the slopes at the angle and at the angle minus 90, so the two
                // lines are perpendicular. Angles above 90 were first mirrored to 180 minus the
                // angle, so 120 is treated as 60.
                double m1 = Math.Tan(angle * Math.PI / 180.0);
                double m2 = Math.Tan((angle - quarterRev) * Math.PI / 180.0);

                // Each b is the intercept of a line through one corner of the box. Slope m1 passes
                // through the top-left (b1) and bottom-right (b4) corners, and slope m2 through
                // the top-right (b2) and bottom-left (b3) corners. These four lines bound the
                // rotated frame that encloses the box.
                double b1 = boundingBox.Top - (boundingBox.Left*m1);
                double b2 = boundingBox.Top - (boundingBox.Right*m2);

                double b3 = boundingBox.Bottom - (boundingBox.Left*m2);
                double b4 = boundingBox.Bottom - (boundingBox.Right*m1);

                //calculate the four corners of the rotated box
                Vector2D c1 = CalculateIntersection(b2, b1, m1, m2);
                // CalculateIntersection(b1, b2, m1, m2) meets the slope-m1 line with intercept b2
                // and the slope-m2 line with intercept b1. So c1 is where the lines through
                // top-left and top-right meet, c2 where the lines through top-right and
                // bottom-right meet, and c3 where the lines through top-left and bottom-left meet.
                Vector2D c2 = CalculateIntersection(b4, b2, m2, m1);
                Vector2D c3 = CalculateIntersection(b3, b1, m1, m2);

                //calculate the height and width
                double height =
                    Math.Sqrt(Math.Pow(c1.X - c3.X, 2) +
                              Math.Pow(c1.Y - c3.Y, 2));
                double width =
                    Math.Sqrt(Math.Pow(c2.X - c1.X, 2) +
                              Math.Pow(c2.Y - c1.Y, 2));

                
                // size.X takes the c1–c3 length along the m1 line and size.Y the c1–c2 length
                // along the m2 line. With Left 0, Right 2, Bottom 0, Top 2 and 45 degrees, m1 = 1
                // and m2 = -1 give c1 (1, 3), c2 (3, 1) and c3 (-1, 1), so both lengths are √8 ≈
                // 2.83.
                size = new Vector2D(height, width);
                return;
            }

            position = Vector2D.Empty;
            size = Vector2D.Empty;
        }

		/// <summary>
		/// Builds the three-dimensional frame with no rotation: it is the layout's bounding box
		/// itself, centred from its Left, Bottom, Back corner. A zero or negative extent on any
		/// axis yields Vector3D.Empty for both outputs.
		/// </summary>
		internal static void CalculateEffectFrame3D(LayoutGroup group, out Vector3D position, out Vector3D size)
        {
            Cube3D boundingBox = group.Layout.GetFullBoundingBox3D(group.Items);

			if (boundingBox.SizeX > 0 && boundingBox.SizeY > 0 && boundingBox.SizeZ > 0)
			{
                var areaSize = new Vector3D(boundingBox.SizeX,boundingBox.SizeY,boundingBox.SizeZ);
                var bottomLeft = new Vector3D(boundingBox.Left,boundingBox.Bottom, boundingBox.Back); 

                // For example, Left 0, Bottom 0 and Back 0 with sizes 2, 4 and 6 give the position
                // (1, 2, 3).
                position = bottomLeft + (areaSize / 2);
                size = areaSize;
                return;
            }

            position = Vector3D.Empty;
            size = Vector3D.Empty;
        }

        /// <summary>
        /// Recomputes the auto-size frame and stores it on the group as an unrotated frame, which
        /// is what UpdateEffectParameters reads when auto-size is off. In 2D the unused Z position
        /// and size are set to zero. A layout with a dimension count other than 2 or 3 leaves the
        /// group unchanged.
        /// </summary>
        internal static void CalculateEffectFrame(LayoutGroup group)
		{
			#region Calculate Bounding Box Transform

			if (group.Layout.Dimensions == 2)
			{
				Vector2D position, size;
				// An angle of 0 is passed, matching the rotation of 0 stored below.
				CalculateEffectFrame2D(group, out position, 0, out size);
				group.EffectFramePosX = position.X;
				group.EffectFramePosY = position.Y;
				group.EffectFramePosZ = 0;

				group.EffectFrameSizeX = size.X;
				group.EffectFrameSizeY = size.Y;
				group.EffectFrameSizeZ = 0.0;

				group.EffectFrameRotX = 0.0;
				group.EffectFrameRotY = 0.0;
				group.EffectFrameRotZ = 0.0;
			}
			else if (group.Layout.Dimensions == 3)
			{
                Vector3D position, size;
                CalculateEffectFrame3D(group, out position, out size);
				group.EffectFramePosX = position.X;
                group.EffectFramePosY = position.Y;
                group.EffectFramePosZ = position.Z;

                group.EffectFrameSizeX = size.X;
                group.EffectFrameSizeY = size.Y;
                group.EffectFrameSizeZ = size.Z;

                group.EffectFrameRotX = 0.0;
                group.EffectFrameRotY = 0.0;
                group.EffectFrameRotZ = 0.0;
            }

			#endregion
		}

		#endregion

		/// <summary>
		/// Returns the point where y = m1 * x + b2 meets y = m2 * x + b1. The callers pass
		/// perpendicular slopes whose product is -1, so m1 and m2 never coincide and the division
		/// is defined.
		/// </summary>
		private static Vector2D CalculateIntersection(double b1,double b2, double m1, double m2)
        {
            double x = (b1 - b2)/(m1 - m2);
            double y = m1*x + b2;
            return new Vector2D(x, y);
        }
    }
}
