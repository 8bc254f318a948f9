namespace SympholightCore.Workflow.Model
{
  /// <summary>
  /// Marks a block property whose runtime value is copied back to the design-time block.
  /// </summary>
  public sealed class BlockPropertyRuntimeToDesignTimeUpdateAttribute : BlockPropertyAttribute
  {
    private static readonly int attributeId = RegisterAttributeType(typeof(BlockPropertyRuntimeToDesignTimeUpdateAttribute));

    public static int AttributeID
    {
      get { return attributeId; }
    }

    public override int ID
    {
      get { return AttributeID; }
    }
  }
}
