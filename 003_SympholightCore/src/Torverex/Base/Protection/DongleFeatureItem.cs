using System.ComponentModel;
using System.Globalization;

namespace Torverex.Base.Protection
{
    /// <summary>
    /// One feature bit of a dongle's feature mask, as the order page lists it: whether the dongle
    /// has it, and whether the user orders it. The feature names are not part of this source tree,
    /// so a feature is shown by the number of its bit.
    /// </summary>
    public sealed class DongleFeatureItem : INotifyPropertyChanged
    {
        private bool isActiveFeature;
        private bool isOrderedFeature;

        public DongleFeatureItem(int bitIndex, bool isActiveFeature)
        {
            BitIndex = bitIndex;
            this.isActiveFeature = isActiveFeature;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The number of the feature's bit in the mask (0 to 63).</summary>
        public int BitIndex { get; }

        /// <summary>The dongle has the feature.</summary>
        public bool IsActiveFeature
        {
            get => isActiveFeature;
            internal set
            {
                if (isActiveFeature == value)
                    return;

                isActiveFeature = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsActiveFeature)));
            }
        }

        /// <summary>The user orders the feature.</summary>
        public bool IsOrderedFeature
        {
            get => isOrderedFeature;
            set
            {
                if (isOrderedFeature == value)
                    return;

                isOrderedFeature = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsOrderedFeature)));
            }
        }

        public override string ToString()
        {
            return BitIndex.ToString(CultureInfo.InvariantCulture);
        }
    }
}
