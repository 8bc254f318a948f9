/*
 * Registers the content object method block with the designer as a singleton factory. The factory
 * creates ContentObjectMethodBlock instances from the shared block type definition and a fixed
 * hierarchy entry.
 */
using System;
using SympholightCore.Workflow.Model;

namespace A
{
	internal sealed class ContentObjectMethodBlockFactory : DesignTimeBlockFactory
  {
    private ContentObjectMethodBlockFactory() : base(ContentObjectMethodBlockDefinitions.BlockTypeDefinition, hierarchyElement)
    {
    }

    /// <summary>
    /// Declared before Instance because static field initializers run in text order; if it were
    /// placed below, the private constructor would receive a null hierarchy element.
    /// </summary>
    private static readonly HierarchyElement hierarchyElement = new HierarchyElement(OPS.K(139884), OPS.K(141324), 120, 8, string.Empty, OPS.K(141466), true, true, false);
    public static ContentObjectMethodBlockFactory Instance = new ContentObjectMethodBlockFactory();
    
    public override bool CreatesInstanceBasedBlocks
    {
      get
      {
        return false; 
      }
    }

    internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
    {
      // The name argument is ignored; position, ids and schedule values pass straight to the
      // block.
      return new ContentObjectMethodBlock(model, x, y, tabView, blockId, scheduleMode, scheduleInstance);
    }
  }
}
