/*
 * Builds, once in the static constructor, the descriptors shared by every content object method
 * block: a content object property, an execute event input port, and a block type combining them.
 * The block class compares incoming properties against ContentObjectProperty by reference and
 * looks up ExecuteInPort to set its postfix, so these instances must stay the same for the
 * program's lifetime.
 */
using SympholightCore.Content.Workflow;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
  internal static class ContentObjectMethodBlockDefinitions
  {
    public static string Caption;
    public static string Description;
    public static readonly IBlockType BlockTypeDefinition;
    public static readonly ContentObjectBlockPropertyDescriptor ContentObjectProperty;
    public static readonly EventInPortDescriptor ExecuteInPort;
    
    static ContentObjectMethodBlockDefinitions()
    {
      ContentObjectProperty = new ContentObjectBlockPropertyDescriptor(OPS.K(139884), OPS.K(139884), ContentObjectDataTypeDynamicInstanceSource.UnfilteredType, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(141186), OPS.K(139972));
      ExecuteInPort = new EventInPortDescriptor(OPS.K(141253), OPS.K(141278), null);
      var ports = new IPortDescriptor[] {
        ExecuteInPort
      };
      var properties = new BlockPropertyDescriptor[] {
        ContentObjectProperty
      };
      BlockTypeDefinition = new BlockType(OPS.K(141287), OPS.K(141324), false, ports, properties, null);
    }
  }
}
