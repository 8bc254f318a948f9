using System;
using System.Linq;

namespace Torverex.Scripting.Compatibility
{
    /// <summary>
    /// An intensity gradient: intensities at positions from 0 to 1, in rising order. Instances
    /// don't change.
    /// </summary>
    [Serializable]
    public sealed class IntensityGradient : IEquatable<IntensityGradient>
    {
        private readonly HdrIntensity[] _intensities;
        private readonly float[] _positions;

        public IntensityGradient(HdrIntensity[] intensities, float[] positions)
        {
            if (intensities == null)
            {
                throw new ArgumentNullException("intensities");
            }
            if (positions == null)
            {
                throw new ArgumentNullException("positions");
            }
            if (intensities.Length != positions.Length || intensities.Length == 0)
            {
                throw new ArgumentException("A gradient needs one position per intensity and at least one intensity.");
            }

            _intensities = (HdrIntensity[])intensities.Clone();
            _positions = (float[])positions.Clone();
        }

        /// <summary>
        /// Copies the intensities and their positions into new arrays.
        /// </summary>
        public void CopyTo(out HdrIntensity[] intensities, out float[] positions)
        {
            intensities = (HdrIntensity[])_intensities.Clone();
            positions = (float[])_positions.Clone();
        }

        public bool Equals(IntensityGradient other)
        {
            return !ReferenceEquals(other, null) && _intensities.SequenceEqual(other._intensities) && _positions.SequenceEqual(other._positions);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IntensityGradient);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                for (int i = 0; i < _intensities.Length; i++)
                {
                    hash = (hash * 397) ^ _intensities[i].GetHashCode();
                    hash = (hash * 397) ^ _positions[i].GetHashCode();
                }
                return hash;
            }
        }
    }
}
