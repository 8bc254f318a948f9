using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// A runtime block factory whose blocks keep resources of their own in a folder below the
    /// resource root; the folder is chosen per show.
    /// </summary>
    public abstract class RuntimeEngineScriptResourceFactory : RuntimeBlockFactory
    {
        protected RuntimeEngineScriptResourceFactory(IBlockType manufacturedType)
            : base(manufacturedType)
        {
        }

        /// <summary>
        /// The folder of the resources, relative to the resource root.
        /// </summary>
        public string PathFromRootPath { get; private set; }

        public void SetToPathFromRootPath(string pathFromRootPath)
        {
            PathFromRootPath = pathFromRootPath;
        }
    }
}
