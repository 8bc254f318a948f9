/*
 * Holds the static metadata shared by GetDataBlock and GetDataBlockFactory. This covers the data
 * input port, the event input port, three property descriptors and the IBlockType assembled from
 * them. The data port is built by its field initializer. Everything else is built once by the
 * static constructor on first use of the class.
 */
using System;
using A;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    internal static class GetEventBlock
    {
        public static readonly IBlockType Type;

        /// <summary>
        /// C# runs static field initializers before the static constructor body, so this port is
        /// already set when the constructor puts it into the port array below.
        /// </summary>
        public static readonly DynamicPortDescriptor DataPort = new DynamicPortDescriptor(FXM.knh,
            FXM.kni,
            PortDirection.In,
            AllowedPortModes.Passive,
            null,
            1,
            1,
            ConstantBlockDescriptors.DataTypes);

        public static readonly EventInPortDescriptor EventPort;

        public static readonly StringBlockPropertyDescriptor PropertyDisplayName;

        public static readonly EnumBlockPropertyDescriptor<PossiblePortModes> PropertyPortMode;

        public static readonly EnumBlockPropertyDescriptor<PortType> PropertyPortType;


        static GetEventBlock()
        {
            GetEventBlock.EventPort = new EventInPortDescriptor(FXM.knj,
                FXM.knk,
                null);
            GetEventBlock.PropertyDisplayName = new StringBlockPropertyDescriptor(FXM.knl,
                WorkflowViewModelRes.BlockProperty_DisplayName_DisplayName,
                WorkflowViewModelRes.GetEventBlock_DisplayName,
                WorkflowPropertyAccess.DesignTimeOnly,
                WorkflowViewModelRes.GetEventBlock_DisplayName_Description,
                WorkflowViewModelRes.BlockProperty_BlockCategory);
            GetEventBlock.PropertyPortMode = new EnumBlockPropertyDescriptor<PossiblePortModes>(FXM.kny,
                FXM.knz,
                PossiblePortModes.Both,
                WorkflowPropertyAccess.DesignTimeOnly,
                FXM.kno,
                WorkflowViewModelRes.BlockProperty_BlockCategory);
            GetEventBlock.PropertyPortType = new EnumBlockPropertyDescriptor<PortType>(FXM.knp,
                FXM.knq,
                PortType.Data,
                WorkflowPropertyAccess.DesignTimeOnly,
                FXM.knr,
                WorkflowViewModelRes.BlockProperty_BlockCategory);
            // Only the data port goes into the block type. This matches the Data default of
            // PropertyPortType. GetDataBlock swaps in EventPort only when the port type property
            // changes.
            IPortDescriptor[] array = new IPortDescriptor[]
            {
                GetEventBlock.DataPort
            };
            // Hides the display-name property from the property grid. GetDataBlock instead keeps
            // it equal to the block's own DisplayName.
            GetEventBlock.PropertyDisplayName.AddAttributes(new BlockPropertyAttribute[]
            {
                new BlockPropertyPropertyGridVisibleAttribute(false)
            });
            // The order fixes the indexes. GetDataBlock.ConvertToEventBlock removes the entry at
            // index 2, which is PropertyPortMode in this list.
            BlockPropertyDescriptor[] list = new BlockPropertyDescriptor[]
            {
                GetEventBlock.PropertyDisplayName,
                GetEventBlock.PropertyPortType,
                GetEventBlock.PropertyPortMode
            };
            GetEventBlock.Type = new BlockType(FXM.knc,
                WorkflowViewModelRes.GetEventBlock_DisplayName,
                true,
                array,
                list,
                null);
        }
    }
}
