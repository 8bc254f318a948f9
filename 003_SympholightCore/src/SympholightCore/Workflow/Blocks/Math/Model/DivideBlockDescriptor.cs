/*
 * Declares the shared descriptors of the divide block: an Int64 denominator setting, a double
 * dividend input port and a double quotient output port. The static constructor creates them once
 * and attaches a value range to the denominator.
 */
using Mathos.Parser;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Engine;

namespace SympholightCore.Workflow.Blocks.Math.Model
{
    /// <summary>
    /// Descriptor for divide blocks
    /// </summary>
    internal static class DivideBlockDescriptor
    {
        #region Public Fields
        public static readonly Int64BlockPropertyDescriptor BlockDropDownPropertyDenominator;
        public static readonly DoublePortDescriptor DividendInputPort;
        public static readonly DoublePortDescriptor QuotientOutputPort;
        #endregion Public Fields

        static DivideBlockDescriptor()
        {
            // The default of 2 is the lower bound of the 2 to 20 range attached below, so a new
            // block starts with a value inside the range.
            BlockDropDownPropertyDenominator = new Int64BlockPropertyDescriptor("Denominator", "Denominator", 2L,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Settings", null);
            DividendInputPort = new DoublePortDescriptor("Dividend", "Dividend", PortDirection.In, AllowedPortModes.Both);
            QuotientOutputPort = new DoublePortDescriptor("Quotient", "Quotient", PortDirection.Out, AllowedPortModes.Both);
            BlockDropDownPropertyDenominator.AddAttributes(new BlockPropertyAttribute[]
            {
                new BlockPropertyValueRangeAttribute(2L, 20L)
            });
        }
    }
}
