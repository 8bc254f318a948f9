namespace SympholightCore.Workflow.Model
{
  /// <summary>
  /// Tells whether the property grid shows the block property.
  /// </summary>
  public sealed class BlockPropertyPropertyGridVisibleAttribute : BlockPropertyAttribute
  {
    private static readonly int attributeId = RegisterAttributeType(typeof(BlockPropertyPropertyGridVisibleAttribute));

    public BlockPropertyPropertyGridVisibleAttribute(bool visible)
    {
      Visible = visible;
    }

    public bool Visible { get; }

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
