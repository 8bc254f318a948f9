namespace SympholightCore.Blocks;

/// <summary>
/// Type identifier of the element vector reducer that WorkflowTemplateTargetUpdater10To11 turns the old element vector reducer blocks into.
/// The identifier follows the naming of the old block types in WorkflowTemplateTargetUpdater10To11, the only place that names
/// this block; the block itself is not in the repository.
/// </summary>
public static class ElementVectorReducerInterpreter
{
    public const string Identifier = "Torverex::Workflow::ElementVectorReducerInterpreter";
}
