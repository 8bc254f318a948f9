/*
 * Builds a block type with no ports and three register-style properties: high and low address
 * strings and a Command value. Unlike the other block types, it is wrapped in
 * SmartPulseRuntimeType, which also carries a supports-devices flag.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DataTypes;
using Torverex.Contracts.Extensions;



namespace SympholightCore.Workflow.Blocks.Misc.Model
{
   static class SmartPulseRuntimeBlockType
    {
        /// <summary>
        /// 定义Block属性或端口的各字段
        /// </summary>
        public static readonly StringBlockPropertyDescriptor AddressHighDescriptor;
        /// <summary>
        /// Like AddressHigh, this string defaults to null and has no format or range check here.
        /// </summary>
        public static readonly StringBlockPropertyDescriptor AddressLowDescriptor;
        public static readonly Int64BlockPropertyDescriptor CommandDescriptor;
        static SmartPulseRuntimeBlockType()
        {
            AddressHighDescriptor = new StringBlockPropertyDescriptor("AddressHigh", "Address High", null, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "High byte address", "Register address");
            AddressLowDescriptor = new StringBlockPropertyDescriptor("AddressLow", "Address Low", null, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Low byte address", "Register address");
            CommandDescriptor = new Int64BlockPropertyDescriptor("Command", "Command", 0,
               WorkflowPropertyAccess.DesignTimeRuntimeReadable, "The value of the Command register.", "Register value");
            // Command accepts 0 (new Int64()) up to 0x7fffffff, which is 2147483647, the largest
            // Int32 value.
            CommandDescriptor.AddAttributes(new BlockPropertyValueRangeAttribute(new Int64(), 0x7fffffffL));

            BlockPropertyDescriptor[] properties = { AddressHighDescriptor, AddressLowDescriptor, CommandDescriptor };
            // The same GUID string serves as both id and name. isInstanceBased is false and
            // supportsDevices is true, and ports and interchangeable inputs are passed as null.
            Type = new SmartPulseRuntimeType(
                "8e2eb385-ad4e-4741-930a-93aea97e97ab",
                "8e2eb385-ad4e-4741-930a-93aea97e97ab",
                false,true,
                null,
                properties,
                null
               );
        }

        /// <summary>
        /// 块类型的定义
        /// </summary>
        public static readonly IBlockType Type;
    }
}
