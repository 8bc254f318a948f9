using System;


namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Flags enum; Both is Active | Passive, which is 3, so HasFlag tests work on either bit.
    /// </summary>
    [Flags]
    public enum AllowedPortModes
    {
        Active = 1,
        Passive = 2,
        Both = Active | Passive
    }
}
