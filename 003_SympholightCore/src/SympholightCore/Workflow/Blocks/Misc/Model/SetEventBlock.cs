/*
 * Builds, once on first use, the static metadata shared by SetDataBlock and SetEventBlockFactory.
 * This covers a data output port, an event output port, four property descriptors and the
 * IBlockType listing them. All of it is assigned in the static constructor. Category and
 * DefaultName are set first because the port and property descriptors read them.
 */
using System;
using A;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    internal static class SetEventBlock
    {
        public static readonly IBlockType Type;

        public static readonly string Category;

        public static readonly string DefaultName;

        public static readonly DynamicPortDescriptor DataPort;

        public static readonly EventOutPortDescriptor EventPort;

        public static readonly StringBlockPropertyDescriptor PropertyDisplayName;

        public static readonly EnumBlockPropertyDescriptor<InputType> PropertyInputType;

        public static readonly EnumBlockPropertyDescriptor<PossiblePortModes> PropertyPortMode;

        public static readonly EnumBlockPropertyDescriptor<PortType> PropertyPortType;


        static SetEventBlock()
        {
            // These two must be assigned before anything reads them. A static readonly string read
            // earlier would still be null and would be passed into the descriptors.
            SetEventBlock.Category = WorkflowDataTypeCategoryRes.VariableDataType;
            SetEventBlock.DefaultName = WorkflowViewModelRes.New;
            SetEventBlock.DataPort = new DynamicPortDescriptor(WorkflowViewModelRes.SetEventBlock_DataPort,
                SetEventBlock.DefaultName,
                PortDirection.Out,
                AllowedPortModes.Active,
                SetEventBlock.DefaultName,
                1,
                1,
                ConstantBlockDescriptors.DataTypes);
            SetEventBlock.EventPort = new EventOutPortDescriptor(A.FXM.kns,
                A.FXM.knt,
                null);
            SetEventBlock.PropertyDisplayName = new StringBlockPropertyDescriptor(A.FXM.knu,
                WorkflowViewModelRes.BlockProperty_DisplayName_DisplayName,
                WorkflowViewModelRes.SetEventBlock_DisplayName,
                WorkflowPropertyAccess.DesignTimeOnly,
                WorkflowViewModelRes.BlockProperty_DisplayName_Description,
                SetEventBlock.Category);
            // With the Port default, a fresh block has no value property. SetDataBlock adds one
            // only when this changes to Property or Input.
            SetEventBlock.PropertyInputType = new EnumBlockPropertyDescriptor<InputType>(A.FXM.knv,
                A.FXM.knw,
                InputType.Port,
                WorkflowPropertyAccess.DesignTimeOnly,
                A.FXM.knx,
                SetEventBlock.Category);
            SetEventBlock.PropertyPortMode = new EnumBlockPropertyDescriptor<PossiblePortModes>(A.FXM.kny,
                A.FXM.knz,
                PossiblePortModes.Both,
                WorkflowPropertyAccess.DesignTimeOnly,
                A.FXM.kno,
                SetEventBlock.Category);
            // The Data default matches the port array below, which holds only DataPort. Unlike the
            // other three properties, this one is readable at runtime.
            SetEventBlock.PropertyPortType = new EnumBlockPropertyDescriptor<PortType>(A.FXM.knp,
                A.FXM.knq,
                PortType.Data,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                A.FXM.knr,
                SetEventBlock.Category);
            IPortDescriptor[] array = new IPortDescriptor[]
            {
                SetEventBlock.DataPort
            };
            SetEventBlock.DataPort.AddAttributes(new IPortAttribute[]
            {
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue)
            });
            SetEventBlock.PropertyDisplayName.AddAttributes(new BlockPropertyAttribute[]
            {
                new BlockPropertyPropertyGridVisibleAttribute(false)
            });
            // This order fixes indexes 0 to 3. SetDataBlock.ConvertToEventBlock removes indexes 2
            // and 3, the InputType and PortMode entries.
            BlockPropertyDescriptor[] list = new BlockPropertyDescriptor[]
            {
                SetEventBlock.PropertyDisplayName,
                SetEventBlock.PropertyPortType,
                SetEventBlock.PropertyInputType,
                SetEventBlock.PropertyPortMode
            };
            // The port array holds only DataPort, so a newly created block starts in data form.
            // SetDataBlock swaps to EventPort when the port type property changes.
            SetEventBlock.Type = new BlockType(A.FXM.knm,
                WorkflowViewModelRes.SetEventBlock_DisplayName,
                true,
                array,
                list,
                null);
        }
    }
}
