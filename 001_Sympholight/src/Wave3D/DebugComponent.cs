/*
 * Behavior that keeps its entity's position and rotation from the previous update and compares
 * them with the current Transform3D values each frame.
 */
using System;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace Sympholight.Wave3D
{
    public class DebugComponent : Behavior
    {
        private readonly string _debugName;

        [RequiredComponent]
        public Transform3D Transform;

        private Vector3 _lastPos;
        private Vector3 _lastRot;

        public DebugComponent(string debugName)
        {
            // Stored with brackets and a trailing space, e.g. "Grid" becomes "[Grid] ".
            _debugName = $"[{debugName}] ";
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void Update(TimeSpan gameTime)
        {
            if (!_lastPos.Equals(Transform.Position))
            {
            }

            if (!_lastRot.Equals(Transform.Rotation))
            {
            }

            _lastPos = Transform.Position;
            _lastRot = Transform.Rotation;
        }
    }
}
