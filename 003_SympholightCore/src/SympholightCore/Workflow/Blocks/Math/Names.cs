namespace SympholightCore.Workflow.Blocks.Math
{
    /// <summary>
    /// Names of the multiply block's operands: each operand's identifier is this ten-character
    /// prefix followed by its 1-based number ("Multiplier1").
    /// </summary>
    internal static class Names
    {
        public const string PortOperand = "Multiplier";
    }
}
