/*
 * Holds two placeholder label strings and an enum of comparison operators, Eq through NEq plus
 * Unk, whose Description attributes give display text such as "Smaller than" for St.
 */
using System.ComponentModel;

namespace Torverex.Content.ActionPad.Controls
{
    public static class ApTriggerNameEventsLabel
    {
        public static string DefaultNone = "+---none---";
        public static string DefaultNew = "+New...";
    }

    public enum OperatorModes
    {
        [Description("Equal")] Eq,
        [Description("Greater than")] Gt,
        [Description("Smaller than")] St,
        [Description("Greater than or equal")] GtEq,
        [Description("Smaller than or equal")] StEq,
        [Description("Not equal")] NEq,
        [Description("Unknown")] Unk
    }
}
