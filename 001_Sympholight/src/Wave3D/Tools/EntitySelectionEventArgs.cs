/*
 * Carries one pick result as an immutable event payload: the hit entity, the world position of the
 * pick and its distance, all set at construction.
 */
using System;
using WaveEngine.Common.Math;
using WaveEngine.Framework;

namespace Sympholight.Wave3D.Tools
{
    public class EntitySelectionEventArgs : EventArgs
    {
        private readonly Entity entity;
        private readonly Vector3 pickingPosition;
        private readonly float distance;
        
        public EntitySelectionEventArgs(Entity entity, Vector3 pickingPosition, float distance)
        {
            this.entity = entity;
            this.pickingPosition = pickingPosition;
            this.distance = distance;
        }

        /// <summary>
        /// Narrows a double distance to float so both constructors fill the same field, which drops
        /// any precision beyond float.
        /// </summary>
        public EntitySelectionEventArgs(Entity entity, Vector3 pickingPosition, double distance)
            : this(entity, pickingPosition, (float)distance)
        {
        }

        public Entity Entity => entity;

        public Vector3 PickingPosition => pickingPosition;

        public float Distance => distance;
    }
}
