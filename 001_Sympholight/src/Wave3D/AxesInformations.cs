namespace Sympholight.Wave3D
{
    using System;
    using WaveEngine.Common.Graphics;
    using WaveEngine.Common.Math;

    using TorverexWaveTools = Sympholight.Wave3D.Tools;

    /// <summary>
    /// Contain some informations about the axes
    /// </summary>
    public static class AxesInformations
    {
        /// <summary>
        /// Axes colors
        /// </summary>
        private static readonly Color[] axesColors = new Color[]
        {
            Color.Transparent, // None
            Color.Red, // X
            Color.Lime, // Y
            Color.Blue, // Z
            Color.Gold, // XY
            Color.Teal, // XZ
            Color.Magenta, // YZ
            Color.Transparent, // XYZ
            Color.Transparent, // Any
        };

        /// <summary>
        /// Axis vectors
        /// </summary>
        private static readonly Vector3[] axesVectors = new Vector3[]
        {
            Vector3.Zero, // None
            Vector3.UnitX, // X
            Vector3.UnitY, // Y
            Vector3.UnitZ, // Z
            Vector3.Zero, // XY
            Vector3.Zero, // XZ
            Vector3.Zero, // YZ
            Vector3.Zero, // XYZ
            Vector3.Zero, // Any
        };

        /// <summary>
        /// Orthogonal planes.
        /// Exemple Z give as result XY.
        /// </summary>
        private static readonly TorverexWaveTools.Axes[] axesOrthogonalPlane = new TorverexWaveTools.Axes[]
        {
            TorverexWaveTools.Axes.None, // None
            TorverexWaveTools.Axes.XY, // X
            TorverexWaveTools.Axes.XZ, // Y
            TorverexWaveTools.Axes.YZ, // Z
            TorverexWaveTools.Axes.Z, // XY
            TorverexWaveTools.Axes.Y, // XZ
            TorverexWaveTools.Axes.X, // YZ
            TorverexWaveTools.Axes.None, // XYZ
            TorverexWaveTools.Axes.None, // Any
        };

        /// <summary>
        /// Get color from the axes
        /// </summary>
        /// <param name="axes">the axes</param>
        /// <returns>Color of the axes</returns>
        public static Color GetAxesColor(TorverexWaveTools.Axes axes)
        {
            // The tables are indexed by the enum's numeric value, so their entry order must follow
            // that value; a value past the last entry throws IndexOutOfRangeException.
            int index = (int)axes;
            return axesColors[index];
        }

        /// <summary>
        /// Get vector of the specific axes.
        /// </summary>
        /// <param name="axes">the axes</param>
        /// <returns>vector of the axes, else Zero if composed axis</returns>
        public static Vector3 GetAxesVector(TorverexWaveTools.Axes axes)
        {
            // Only single axes map to a unit vector; combined axes, None and Any give Zero.
            int index = (int)axes;
            return axesVectors[index];
        }

        /// <summary>
        /// Get the perpendicular plane of specific axes
        /// </summary>
        /// <param name="axes">the axes</param>
        /// <returns>plane</returns>
        public static TorverexWaveTools.Axes GetAxesOrthogonalPlane(TorverexWaveTools.Axes axes)
        {
            // Single axes map to the plane they are normal to and planes to their normal axis;
            // None, XYZ and Any give None.
            int index = (int)axes;
            return axesOrthogonalPlane[index];
        }

        /// <summary>
        /// Get the first axis in the given flag
        /// </summary>
        /// <param name="allAxes">all axes</param>
        /// <returns>The first axes</returns>
        public static TorverexWaveTools.Axes GetFirstAxis(TorverexWaveTools.Axes allAxes)
        {
            return GetAxesBetweenStep(1, allAxes);
        }

        /// <summary>
        /// Get the second axis in the given flag
        /// </summary>
        /// <param name="allAxes">all axes</param>
        /// <returns>The axes</returns>
        public static TorverexWaveTools.Axes GetSecondAxis(TorverexWaveTools.Axes allAxes)
        {
            return GetAxesBetweenStep(2, allAxes);
        }

        /// <summary>
        /// Get the third axis in the given flag
        /// </summary>
        /// <param name="allAxes">all axes</param>
        /// <returns>The axes</returns>
        public static TorverexWaveTools.Axes GetThirdAxis(TorverexWaveTools.Axes allAxes)
        {
            // The step is the enum's value scale, not a count, so the third position passes 4
            // rather than 3.
            return GetAxesBetweenStep(4, allAxes);
        }

        /// <summary>
        /// Return the position of the axis within the searched axes
        /// </summary>
        /// <param name="indexAxis">the axis</param>
        /// <param name="searchAxes">search axes</param>
        /// <returns>position of the axis</returns>
        public static int GetIndex(TorverexWaveTools.Axes indexAxis, TorverexWaveTools.Axes searchAxes)
        {
            // The position is built from the enum values: it starts at X's value and adds the next
            // axis's value for each present axis that is passed over.
            int res = (int)TorverexWaveTools.Axes.X;

            if (searchAxes.HasFlag(TorverexWaveTools.Axes.X))
            {
                // Equals needs an exact match, so a combined indexAxis never matches and ends in
                // the exception.
                if (indexAxis.Equals(TorverexWaveTools.Axes.X))
                {
                    return res;
                }
                else
                {
                    res += (int)TorverexWaveTools.Axes.Y;
                }
            }

            if (searchAxes.HasFlag(TorverexWaveTools.Axes.Y))
            {
                if (indexAxis.Equals(TorverexWaveTools.Axes.Y))
                {
                    return res;
                }
                else
                {
                    res += (int)TorverexWaveTools.Axes.Z;
                }
            }

            if (searchAxes.HasFlag(TorverexWaveTools.Axes.Z))
            {
                if (indexAxis.Equals(TorverexWaveTools.Axes.Z))
                {
                    return res;
                }
            }

            // Reached when indexAxis is not a single axis contained in searchAxes.
            throw new Exception("GetIndex");
        }

        /// <summary>
        /// Get the axes found at the given step
        /// </summary>
        /// <param name="step">step based on enum value</param>
        /// <param name="allAxes">all axes</param>
        /// <returns>Axes</returns>
        private static TorverexWaveTools.Axes GetAxesBetweenStep(int step, TorverexWaveTools.Axes allAxes)
        {
            // A present X consumes its own value from the step; when the step is no larger than
            // X's value, a present X is the answer.
            if (step > (int)TorverexWaveTools.Axes.X)
            {
                if (allAxes.HasFlag(TorverexWaveTools.Axes.X))
                {
                    step -= (int)TorverexWaveTools.Axes.X;
                }
            }
            else
            {
                if (allAxes.HasFlag(TorverexWaveTools.Axes.X))
                {
                    return TorverexWaveTools.Axes.X;
                }
            }

            // Same rule for Y, applied to the step left after X.
            if (step > (int)TorverexWaveTools.Axes.Y)
            {
                if (allAxes.HasFlag(TorverexWaveTools.Axes.Y))
                {
                    step -= (int)TorverexWaveTools.Axes.Y;
                }
            }
            else
            {
                if (allAxes.HasFlag(TorverexWaveTools.Axes.Y))
                {
                    return TorverexWaveTools.Axes.Y;
                }
            }

            // Z is only returned once the earlier axes have left a step of X's value.
            if (step == (int)TorverexWaveTools.Axes.X)
            {
                if (allAxes.HasFlag(TorverexWaveTools.Axes.Z))
                {
                    return TorverexWaveTools.Axes.Z;
                }
            }

           // None when the flag holds fewer axes than the step asks for.
           return TorverexWaveTools.Axes.None;
        }

        /// <summary>
        /// Get axes except what we pass in parameters
        /// </summary>
        /// <param name="except">Axes to except</param>
        /// <returns>Axes</returns>
        public static TorverexWaveTools.Axes GetAxesExcept(TorverexWaveTools.Axes except)
        {
            // None excludes nothing and gives X, Y and Z; excluding all three gives None. Other
            // bits in except have no effect.
            TorverexWaveTools.Axes res = TorverexWaveTools.Axes.None;

            if (!except.HasFlag(TorverexWaveTools.Axes.X))
            {
                res |= TorverexWaveTools.Axes.X;
            }

            if (!except.HasFlag(TorverexWaveTools.Axes.Y))
            {
                res |= TorverexWaveTools.Axes.Y;
            }

            if (!except.HasFlag(TorverexWaveTools.Axes.Z))
            {
                res |= TorverexWaveTools.Axes.Z;
            }

            return res;
        }
    }
}
