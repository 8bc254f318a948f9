using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// The factory of the runtime variable-name model; its resources lie below the show's folder.
    /// </summary>
    public abstract class RuntimeVarNameModelFactory : RuntimeEngineScriptResourceFactory
    {
        /// <summary>
        /// The block type the factory is registered under.
        /// </summary>
        public static readonly IBlockType FactoryName = new BlockType(nameof(RuntimeVarNameModelFactory), nameof(RuntimeVarNameModelFactory), false);

        protected RuntimeVarNameModelFactory()
            : base(FactoryName)
        {
        }
    }
}
