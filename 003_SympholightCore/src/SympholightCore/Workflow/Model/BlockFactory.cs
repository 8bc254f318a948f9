namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Design-time block factory for blocks bound to a target; knows the hardware identifier of
    /// each of its targets.
    /// </summary>
    public abstract class BlockFactory : DesignTimeBlockFactory
    {
        protected BlockFactory(IBlockType manufacturedType, HierarchyElement visualHierarchy)
            : base(manufacturedType, visualHierarchy)
        {
        }

        /// <summary>
        /// Gets the hardware identifier of the target with the specified id.
        /// </summary>
        public abstract string GetHardwareIdentifier(string targetId);
    }
}
