namespace Torverex.Contracts.Content
{
    /// <summary>
    /// What a sequence does at the end of a cue.
    /// </summary>
    public enum CueEndBehavior
    {
        /// <summary>The sequence holds at the end of the cue until the next cue is called.</summary>
        Stop,

        /// <summary>The sequence goes on into the next cue.</summary>
        Continue
    }
}
