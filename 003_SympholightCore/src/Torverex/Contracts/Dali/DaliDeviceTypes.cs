namespace Torverex.Contracts.Dali
{
    /// <summary>
    /// The kinds of DALI devices a configuration is made for: control gear (ballasts) and input
    /// devices.
    /// </summary>
    public enum DaliDeviceTypes
    {
        LightBallast,
        Input,

        /// <summary>
        /// Another name of <see cref="Input"/>.
        /// </summary>
        INP = Input
    }
}
