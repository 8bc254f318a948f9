using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// The factory of the engine models; their resources lie below the show's engines folder.
    /// </summary>
    public abstract class EngineModelFactory : RuntimeEngineScriptResourceFactory
    {
        /// <summary>
        /// The block type the factory is registered under.
        /// </summary>
        public static readonly IBlockType FactoryName = new BlockType(nameof(EngineModelFactory), nameof(EngineModelFactory), false);

        protected EngineModelFactory()
            : base(FactoryName)
        {
        }
    }
}
