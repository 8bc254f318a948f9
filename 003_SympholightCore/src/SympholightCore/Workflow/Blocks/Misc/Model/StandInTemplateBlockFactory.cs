// Stand-in: stands in for SympholightCore.Workflow.Blocks.Misc.Model.TemplateBlockFactory while its real file
// (src/SympholightCore/Workflow/Blocks/Misc/Model/TemplateBlockFactory.cs) is out of the build: it is another version of the template design block, on editor types and inner-block classes (`TemplateInputBlock`/`TemplateOutputBlock`) that exist nowhere in the tree.
// This factory registers the block's type so the program starts and shows holding it load; the
// block does nothing.
namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    internal sealed class TemplateBlockFactory : global::SympholightCore.Workflow.Model.StandInBlockFactory
    {
        public static readonly TemplateBlockFactory Default = new TemplateBlockFactory();

        private TemplateBlockFactory()
            : base(TemplateBlock.Type)
        {
        }
    }
}
