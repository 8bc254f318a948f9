using System;
using System.ComponentModel;
using Torverex.Scripting.Compatibility;

namespace A
{
    internal sealed class HdrIntensityViewModel
        : INotifyPropertyChanged
    {
        private double alpha;
        private HdrIntensity hdrIntensity;
        private double intensity;

        internal HdrIntensityViewModel(HdrIntensity HDRIntensity)
        {
            // The cached doubles are derived here once, by multiplying by values from OF.iqd, so
            // the getters return them without recomputing.
            intensity = HDRIntensity.I * OF.iqd(64263);
            alpha = HDRIntensity.A * OF.iqd(64267);
            hdrIntensity = HDRIntensity;
        }

        public double Intensity
        {
            get { return intensity; }
            set
            {
                intensity = value;
                // The cast to float applies before the division, while the cached field keeps the
                // full double that was assigned.
                hdrIntensity.I = (float)intensity / OF.iqd(64247);

                OnPropertyChanged(nameof(HDRIntensity));
                OnPropertyChanged(nameof(Intensity));
            }
        }

        public double Alpha
        {
            get { return alpha; }
            set
            {
                alpha = value;
                hdrIntensity.A = (float)alpha / OF.iqd(64251);
                OnPropertyChanged(nameof(HDRIntensity));
                OnPropertyChanged(nameof(Alpha));
            }
        }

        internal HdrIntensity HDRIntensity
        {
            get { return hdrIntensity; }
            set
            {
                // When CompareTo reports equality, nothing is stored and no event is raised.
                if (hdrIntensity.CompareTo(value) != 0)
                {
                    hdrIntensity = value;
                    intensity = hdrIntensity.I * OF.iqd(64255);
                    alpha = hdrIntensity.A * OF.iqd(64259);
                    OnPropertyChanged(nameof(HDRIntensity));
                    OnPropertyChanged(nameof(Alpha));
                    OnPropertyChanged(nameof(Intensity));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
