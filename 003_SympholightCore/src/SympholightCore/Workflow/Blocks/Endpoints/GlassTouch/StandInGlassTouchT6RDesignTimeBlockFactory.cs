// Stand-in: stands in for SympholightCore.Workflow.Blocks.Endpoints.GlassTouch.GlassTouchT6RDesignTimeBlockFactory
// while its real file (src/SympholightCore/Workflow/Blocks/Endpoints/GlassTouch/GlassTouchT6RDesignTimeBlockFactory.cs)
// is out of the build: it and the GlassTouch block types it builds on (Workflow/Blocks/Endpoints/**) are written
// against another descriptor API (uuid/resourceKey/mode arguments, Res, Uuids, BlockTypeBuilder,
// DynamicallyNamedBlockType) and a missing GlassTouchDesignTimeBlockFactory base that takes a ScriptEngine.
// This factory registers the block's type so the program starts and shows holding it load; the block does nothing.
namespace SympholightCore.Workflow.Blocks.Endpoints.GlassTouch
{
    internal sealed class GlassTouchT6RDesignTimeBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public GlassTouchT6RDesignTimeBlockFactory(params object[] services)
            : base("GlassTouchT6R")
        {
        }
    }
}
