using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Torverex.Base.Protection
{
    /// <summary>
    /// The feature set read from a dongle (HASP or PIC) as its 64-bit mask, for display only: it
    /// grants nothing and checks nothing. The names of the single features are not part of this
    /// source tree, so a feature is shown by the number of its bit (0 to 63), the same number the
    /// order page uses for its feature fields.
    /// </summary>
    public class DongleFeatures
    {
        private ulong features;

        public DongleFeatures(ulong features)
        {
            this.features = features;
            for (int i = 0; i < 64; ++i)
            {
                FeatureList.Add(new DongleFeatureItem(i, (features & ((ulong)0x1 << i)) != 0));
            }
        }

        /// <summary>
        /// One entry per feature bit (0 to 63), in bit order; an entry is active when the mask has
        /// its bit set.
        /// </summary>
        public ObservableCollection<DongleFeatureItem> FeatureList { get; } = new ObservableCollection<DongleFeatureItem>();

        /// <summary>
        /// The mask as read from the dongle.
        /// </summary>
        public ulong GetCurrentFeatures()
        {
            return features;
        }

        /// <summary>
        /// The mask of the features that are ordered and that the dongle does not have yet.
        /// </summary>
        public ulong GetAdditionalFeatures()
        {
            ulong additional = 0x0UL;
            foreach (var item in FeatureList)
            {
                if (item.IsOrderedFeature && !item.IsActiveFeature)
                {
                    additional |= (ulong)0x1 << item.BitIndex;
                }
            }

            return additional;
        }

        /// <summary>
        /// Replaces the mask with the one read from the dongle.
        /// </summary>
        public void UpdateFeatures(ulong features)
        {
            this.features = features;
            foreach (var item in FeatureList)
            {
                item.IsActiveFeature = (features & ((ulong)0x1 << item.BitIndex)) != 0;
            }
        }

        /// <summary>
        /// The set features after the prefix, their bit numbers joined by the separator, e.g.
        /// ("Features: ", ", ") for mask 0x9 gives "Features: 0, 3". No set bit gives an empty
        /// text.
        /// </summary>
        public string GetCurrentFeaturesText(string prefix, string separator)
        {
            var setBits = new List<string>();
            for (int i = 0; i < 64; ++i)
            {
                if ((features & ((ulong)0x1 << i)) != 0)
                {
                    setBits.Add(i.ToString(CultureInfo.InvariantCulture));
                }
            }

            return setBits.Count == 0 ? string.Empty : prefix + string.Join(separator, setBits);
        }

        /// <summary>
        /// The bit numbers of the set features, e.g. "0, 3"; the page templates show the feature
        /// set by this text.
        /// </summary>
        public override string ToString()
        {
            return GetCurrentFeaturesText(string.Empty, ", ");
        }
    }
}
