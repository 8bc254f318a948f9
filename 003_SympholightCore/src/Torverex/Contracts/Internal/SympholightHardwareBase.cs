using System;

namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// The hardware (or kind of installation) a core runs on. The products take the low 16 bits,
    /// one number each; the bits above are features a product adds (Dali, Enet ...) or kinds of
    /// installation (Embedded, Sixteen, Template, a headless server frontend), tested with
    /// HasFlag.
    /// </summary>
    [Flags]
    public enum SympholightHardwareBase
    {
        None = 0,
        Unknown = 1,
        PC = 2,
        Binary = 3,
        B2 = 4,
        Server = 5,
        Player = 6,
        Client = 7,
        Raspberry = 8,
        Mockup = 9,
        Master = 10,
        MasterSussex = 11,
        StandAlone = 12,
        StandaloneL040 = 13,
        StandaloneL120 = 14,
        StandaloneL240 = 15,
        SystemL040 = 16,
        SystemL120 = 17,
        SystemL240 = 18,
        Aries = 19,
        CoreB1 = 20,
        CoreE1 = 21,
        CoreS = 22,
        EnetSympholight2P = 23,
        EnetSympholight2P2V = 24,
        EpixPoweredByLinux = 25,
        Foundry = 26,
        G3 = 27,
        Geminus = 28,
        Helion = 29,
        Loretto = 30,
        Lyra = 31,
        Nexus = 32,
        Odroid = 33,
        Odroid2 = 34,
        PondientPdc100 = 35,
        PondientPnd80 = 36,
        Pulsar = 37,
        QxOrElevenHx = 38,
        Rainbow = 39,
        RcX = 40,
        SympholightDi = 41,
        SympholightDiDmx256 = 42,
        SympholightDiDmx512 = 43,
        SympholightHd = 44,
        SympholightHdDmx256 = 45,
        SympholightHdDmx512 = 46,
        Symphony = 47,
        SymphonyContinental = 48,
        Torverex4260 = 49,
        Torverex4320 = 50,
        Torverex4340 = 51,
        ULight2 = 52,
        WiFiController = 53,
        Dali = 1 << 16,
        Dmx = 1 << 17,
        Enet = 1 << 18,
        OnBoardTempSensors = 1 << 19,
        Embedded = 1 << 20,
        UEmbedded = Embedded | 1 << 21,
        Sixteen = 1 << 22,
        SixteenPoweredByLinux = Sixteen | EpixPoweredByLinux,
        Template = 1 << 23,
        HeadlessServerFrontend = 1 << 24
    }
}
