/*
 * Keeps an oriented bounding box aligned with an entity's transform and its model's bounds, and
 * tests rays against it for picking. Each Update first rebuilds the base box from the model when
 * it is not marked ready or when the model reports refreshed bounds. It then reapplies position,
 * scale and orientation changes to the working box. Intersects reads that working box, so its
 * result reflects the last Update.
 */
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace A
{
	/// <summary>
	/// Picking detection component for a given model.
	/// </summary>
	internal sealed class PickingBehavior : Behavior
	{
		[RequiredComponent]
		public Transform3D Transform3D
		{
			get
			{
				return this.transform3D;
			}
			set
			{
				this.transform3D = value;
			}
		}

		[RequiredComponent(false)]
		public BaseModel Model
		{
			get
			{
				return this.model;
			}
			set
			{
				this.model = value;
			}
		}

		public Vector3 Center
		{
			get
			{
				return this.center;
			}
		}

		public Vector3 ExtentScale
		{
			get
			{
				return this.extentScale;
			}
			set
			{
				// The scale flag set here is read by Update's scale check, which is where the new
				// extentScale reaches the box half extent.
				this.scaleDirty = (OF.IQ(40201) != 0);
				this.extentScale = value;
			}
		}

		/// <summary>
		/// Checks if the given ray intersect with the model.
		/// </summary>
		/// <returns>If there is a intersection, returns the distance to the model</returns>
		public float? Intersects(ref Ray ray)
		{
			// Returns the distance along the ray to the oriented box, or null when the ray misses.
			float? distance = this.boundingBox.Intersects(ref ray);
			bool hit = distance != null;
			if (hit)
			{
				// Only X and Y scale set the band. With scale (2,3,1) and maxDistance 10, hits
				// farther than 30 from the entity position are dropped.
				float scaleEffect = System.Math.Max(this.Transform3D.Scale.X, this.Transform3D.Scale.Y);
				// Measures from Transform3D.Position, not the box center, so an offset box can
				// still reject hits on its own surface.
				Vector3 offset = ray.Position + ray.Direction * distance.Value - this.Transform3D.Position;
				float length = offset.Length();
				bool outOfRange = length > this.maxDistance * scaleEffect || length < this.minDistance * scaleEffect;
				if (outOfRange)
				{
					distance = null;
				}
			}
			return distance;
		}

		protected override void ResolveDependencies()
		{
			this.boundingBoxReady = (OF.IQ(40205) != 0);
			base.ResolveDependencies();
		}

		/// <summary>
		/// Initializes the <see cref="PickingBehavior" />.
		/// </summary>
		protected override void Initialize()
		{
			bool hasValue = this.Model.BoundingBox.HasValue;
			bool missingBoundingBox = !hasValue;
			if (missingBoundingBox)
			{
				// The box is built from the model's bounds, so a model without bounds cannot be
				// initialised.
				throw new Exception(MF.IQ(86524));
			}
			this.boundingBox = BoundingOrientedBox.CreateFromBoundingBox(this.Model.BoundingBox.Value);
		}

		protected override void Update(TimeSpan gameTime)
		{
			this.RefreshBoundingBox();
			// Scale and orientation also count here, because the world transform used for the
			// center depends on all three.
			bool positionChanged = this.positionDirty || this.lastPosition != this.Transform3D.Position || this.lastScale != this.Transform3D.Scale || this.lastOrientation != this.Transform3D.Orientation;
			if (positionChanged)
			{
				this.positionDirty = (OF.IQ(40209) != 0);
				this.lastPosition = this.Transform3D.Position;
				// The base box center is carried through the full world matrix, then added to
				// Center.
				this.centerOffset = Vector3.Transform(this.baseBoundingBox.Center, this.Transform3D.WorldTransform);
				this.boundingBox.Center = this.Center + this.centerOffset;
			}
			bool scaleChanged = this.scaleDirty || this.lastScale != this.Transform3D.Scale;
			if (scaleChanged)
			{
				this.scaleDirty = (OF.IQ(40213) != 0);
				this.lastScale = this.Transform3D.Scale;
				// Component-wise product: base (1,2,1), scale (2,2,2) and extentScale (1,1,1) give
				// (2,4,2).
				this.boundingBox.HalfExtent = this.baseHalfExtent * this.Transform3D.Scale * this.extentScale;
			}
			// Orientation has no dirty flag and is reapplied when the quaternion differs from
			// the last one stored or from the box's current orientation.
			bool orientationChanged = this.lastOrientation != this.Transform3D.Orientation || this.boundingBox.Orientation != this.Transform3D.Orientation;
			if (orientationChanged)
			{
				this.lastOrientation = this.Transform3D.Orientation;
				this.boundingBox.Orientation = this.Transform3D.Orientation;
			}
		}

		private void RefreshBoundingBox()
		{
			// Model is null-checked only in the second operand, so a box not yet ready still reads
			// Model.
			bool refresh = !this.boundingBoxReady || (this.Model != null && this.Model.BoundingBoxRefreshed);
			if (refresh)
			{
				bool hasValue = this.Model.BoundingBox.HasValue;
				if (hasValue)
				{
					this.baseBoundingBox = BoundingOrientedBox.CreateFromBoundingBox(this.Model.BoundingBox.Value);
					// The working box restarts from the base box, and the flags below drive the
					// position and scale steps in the same Update.
					this.boundingBox = this.baseBoundingBox;
					this.centerOffset = this.boundingBox.Center;
					this.baseHalfExtent = this.boundingBox.HalfExtent;
					this.boundingBoxReady = (OF.IQ(40217) != 0);
					this.positionDirty = (OF.IQ(40221) != 0);
					this.scaleDirty = (OF.IQ(40225) != 0);
					this.Model.BoundingBoxRefreshed = (OF.IQ(40229) != 0);
				}
			}
		}

		private static int counter;


		private readonly float minDistance;


		private readonly float maxDistance;


		internal BoundingOrientedBox baseBoundingBox;


		internal BoundingOrientedBox boundingBox;


		private Vector3 extentScale;


		private Vector3 baseHalfExtent;


		private bool boundingBoxReady;


		private Quaternion lastOrientation;


		private Vector3 lastPosition;


		private bool positionDirty;


		private Vector3 lastScale;


		private bool scaleDirty;


		private Vector3 centerOffset;


		private Transform3D transform3D;


		private BaseModel model;


		private readonly Vector3 center;
	}
}
