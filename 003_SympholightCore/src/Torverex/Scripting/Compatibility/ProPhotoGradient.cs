using System;
using System.Linq;

namespace Torverex.Scripting.Compatibility
{
    /// <summary>
    /// A colour gradient: colours at positions from 0 to 1, in rising order. Instances don't change.
    /// </summary>
    [Serializable]
    public sealed class ProPhotoGradient : IEquatable<ProPhotoGradient>
    {
        /// <summary>
        /// From black to white.
        /// </summary>
        public static readonly ProPhotoGradient GrayGradient = new ProPhotoGradient(new[] { ProPhotoColors.Black, ProPhotoColors.White }, new[] { 0f, 1f });

        private readonly ProPhotoColor[] _colors;
        private readonly float[] _positions;

        public ProPhotoGradient(ProPhotoColor[] colors, float[] positions)
        {
            if (colors == null)
            {
                throw new ArgumentNullException("colors");
            }
            if (positions == null)
            {
                throw new ArgumentNullException("positions");
            }
            if (colors.Length != positions.Length || colors.Length == 0)
            {
                throw new ArgumentException("A gradient needs one position per colour and at least one colour.");
            }

            _colors = (ProPhotoColor[])colors.Clone();
            _positions = (float[])positions.Clone();
        }

        /// <summary>
        /// A gradient of one colour.
        /// </summary>
        public ProPhotoGradient(ProPhotoColor color)
            : this(new[] { color }, new[] { 0f })
        {
        }

        public int Count
        {
            get { return _colors.Length; }
        }

        /// <summary>
        /// Copies the colours and their positions into new arrays.
        /// </summary>
        public void CopyTo(out ProPhotoColor[] colors, out float[] positions)
        {
            colors = (ProPhotoColor[])_colors.Clone();
            positions = (float[])_positions.Clone();
        }

        /// <summary>
        /// The colour at a position; before the first and after the last stop the end colours hold.
        /// </summary>
        public ProPhotoColor GetColor(float position)
        {
            if (position <= _positions[0])
            {
                return _colors[0];
            }
            for (int i = 1; i < _positions.Length; i++)
            {
                if (position <= _positions[i])
                {
                    float width = _positions[i] - _positions[i - 1];
                    float factor = width > 0f ? (position - _positions[i - 1]) / width : 1f;
                    return ProPhotoColor.Interpolate(_colors[i - 1], _colors[i], factor);
                }
            }
            return _colors[_colors.Length - 1];
        }

        public bool Equals(ProPhotoGradient other)
        {
            return !ReferenceEquals(other, null) && _colors.SequenceEqual(other._colors) && _positions.SequenceEqual(other._positions);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ProPhotoGradient);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                for (int i = 0; i < _colors.Length; i++)
                {
                    hash = (hash * 397) ^ _colors[i].GetHashCode();
                    hash = (hash * 397) ^ _positions[i].GetHashCode();
                }
                return hash;
            }
        }

        public override string ToString()
        {
            return string.Join("|", _colors.Select((c, i) => _positions[i].ToString("R", System.Globalization.CultureInfo.InvariantCulture) + ":" + c));
        }
    }
}
