/*
 * Byte-backed DALI addressing mode with values 1 to 3. The default value 0 matches no member.
 */
using System;
using System.ComponentModel;

namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    public enum DaliBallastAddressType : byte
    {
        [Description("Single")]
        Single  = 1,

        [Description("Group")]
        Group = 2,
            
        [Description("Broadcast")]
        Broadcast = 3
    }
}
