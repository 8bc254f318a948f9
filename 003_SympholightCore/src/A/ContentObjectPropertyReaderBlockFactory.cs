/*
 * Registers the content object property reader block with the designer as a singleton factory. It
 * creates ContentObjectPropertyReaderBlock instances and passes the id, owner and source values
 * straight through.
 */
using SympholightCore.Workflow.Model;

namespace A
{
  internal sealed class ContentObjectPropertyReaderBlockFactory : DesignTimeBlockFactory
  {
    private ContentObjectPropertyReaderBlockFactory() : base(YJS.bgg, hierarchyElement)
    {
    }

    /// <summary>
    /// Initialized before Instance because static initializers run in text order and the private
    /// constructor reads this field.
    /// </summary>
    private static readonly HierarchyElement hierarchyElement = new HierarchyElement(OPS.K(139884), OPS.K(140810), 120, 2, string.Empty, OPS.K(140904), true, true, false);
    public static ContentObjectPropertyReaderBlockFactory Instance = new ContentObjectPropertyReaderBlockFactory();
    
    public override bool CreatesInstanceBasedBlocks
    {
      get
      {
        return false; 
      }
    }

    internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double x, double y, System.Guid id, System.Guid ownerId, WorkflowScheduleModes scheduleMode, System.Guid sourceId)
    {
      return new ContentObjectPropertyReaderBlock(model, x, y, id, ownerId, scheduleMode, sourceId);
    }
  }
}
