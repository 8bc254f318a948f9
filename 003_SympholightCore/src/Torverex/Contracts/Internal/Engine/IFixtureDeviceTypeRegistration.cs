namespace Torverex.Contracts.Internal.Engine
{
    /// <summary>
    /// Registers the device types of the fixture library with the system model.
    /// </summary>
    public interface IFixtureDeviceTypeRegistration
    {
        /// <summary>
        /// Registers the fixture device types; with <paramref name="allFixtureTypes"/> set, every
        /// type of the library, else those the show uses.
        /// </summary>
        void RegisterFixtureDeviceTypes(bool allFixtureTypes);
    }
}
