// Stand-in: the Sound block is not in this source tree; this factory registers its type so the
// program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Commons.Model
{
    internal sealed class SoundDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly SoundDesignTimeBlockFactory Instance = new SoundDesignTimeBlockFactory();

        private SoundDesignTimeBlockFactory()
            : base("Sound")
        {
        }
    }
}
