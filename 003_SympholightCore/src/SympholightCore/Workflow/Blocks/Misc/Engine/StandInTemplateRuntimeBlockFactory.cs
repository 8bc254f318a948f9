// Stand-in: stands in for SympholightCore.Workflow.Blocks.Misc.Engine.TemplateRuntimeBlockFactory while its real file
// (src/SympholightCore/Workflow/Blocks/Misc/Engine/TemplateRuntimeBlockFactory.cs) is out of the build: the template input and output block types it builds on exist nowhere in the tree.
// This factory registers the block's type so the program starts and shows holding it load; the
// block does nothing.
namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
    internal sealed class TemplateRuntimeBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        public static readonly TemplateRuntimeBlockFactory Instance = new TemplateRuntimeBlockFactory();

        private TemplateRuntimeBlockFactory()
            : base(Model.TemplateBlock.Type)
        {
        }
    }
}
