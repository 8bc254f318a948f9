/*
 * Port modes as sequential values 0 to 2; unlike AllowedPortModes, they are not combinable flags.
 */
namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    public enum PossiblePortModes
    {
        Active,

        Passive,

        Both
    }
}
