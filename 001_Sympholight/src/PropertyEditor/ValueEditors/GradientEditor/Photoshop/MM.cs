using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using A;
using Torverex.Scripting.Compatibility;

namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop
{
    /// <summary>
    /// A custom-stops gradient of a GRD file: colour stops and transparency stops on a 0..4096
    /// scale, with the interpolation (smoothness) in percent.
    /// </summary>
    internal sealed class MM : AGradient
    {
        private const float LocationScale = 4096f;

        internal MM(String name, Double interpolation, List<LM> colorStops, List<TransparencyStop> transparencyStops)
        {
            Name = name ?? throw new ArgumentNullException("name");
            Interpolation = interpolation;
            ColorStops = (colorStops ?? throw new ArgumentNullException("colorStops")).AsReadOnly();
            TransparencyStops = (transparencyStops ?? throw new ArgumentNullException("transparencyStops")).AsReadOnly();
        }

        public String Name { get; }

        public Double Interpolation { get; }

        public ReadOnlyCollection<LM> ColorStops { get; }

        public ReadOnlyCollection<TransparencyStop> TransparencyStops { get; }

        public override String ToString()
        {
            return Name;
        }

        /// <summary>
        /// The colour stops in location order, each with the opacity the transparency stops give
        /// at its location.
        /// </summary>
        internal override ProPhotoGradient ToGradient()
        {
            var stops = ColorStops.Where(stop => stop != null).OrderBy(stop => stop.Location).ToArray();
            if (stops.Length == 0)
            {
                throw new FeatureNotSupportedException("A gradient without color stops is not supported.");
            }

            var colors = new ProPhotoColor[stops.Length];
            var positions = new float[stops.Length];
            for (var i = 0; i < stops.Length; i++)
            {
                var color = stops[i].Color.ToColor();
                color.A = GetOpacity(stops[i].Location);
                colors[i] = color;
                positions[i] = Math.Max(0f, Math.Min(1f, stops[i].Location / LocationScale));
            }

            return new ProPhotoGradient(colors, positions);
        }

        private float GetOpacity(Int32 location)
        {
            var stops = TransparencyStops.Where(stop => stop != null).OrderBy(stop => stop.Location).ToArray();
            if (stops.Length == 0)
            {
                return 1f;
            }

            if (location <= stops[0].Location)
            {
                return (float)(stops[0].Opacity / 100.0);
            }

            for (var i = 1; i < stops.Length; i++)
            {
                if (location <= stops[i].Location)
                {
                    var left = stops[i - 1];
                    var right = stops[i];
                    var factor = right.Location == left.Location ? 1.0 : (location - left.Location) / (double)(right.Location - left.Location);
                    return (float)((left.Opacity + (right.Opacity - left.Opacity) * factor) / 100.0);
                }
            }

            return (float)(stops[stops.Length - 1].Opacity / 100.0);
        }
    }
}
