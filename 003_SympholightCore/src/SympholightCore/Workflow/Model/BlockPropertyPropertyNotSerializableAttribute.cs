namespace SympholightCore.Workflow.Model
{
  /// <summary>
  /// Marks a block property that is not saved with the workflow.
  /// </summary>
  public sealed class BlockPropertyPropertyNotSerializableAttribute : BlockPropertyAttribute
  {
    private static readonly int attributeId = RegisterAttributeType(typeof(BlockPropertyPropertyNotSerializableAttribute));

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
