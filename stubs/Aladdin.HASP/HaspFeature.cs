// Stand-in for the Aladdin HASP library: a licensed feature of a dongle, by program number.
namespace Aladdin.HASP
{
    public sealed class HaspFeature
    {
        private HaspFeature(int progNum)
        {
            ProgNum = progNum;
        }

        public static HaspFeature ProgNumDefault => new HaspFeature(0);

        public int ProgNum { get; }

        public FeatureOptions Options { get; private set; }

        public static HaspFeature FromProgNum(int progNum)
        {
            return new HaspFeature(progNum);
        }

        /// <summary>Adds the first options and removes the second.</summary>
        public void SetOptions(FeatureOptions add, FeatureOptions remove)
        {
            Options = (Options | add) & ~remove;
        }
    }
}
