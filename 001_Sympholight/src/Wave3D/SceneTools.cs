/*
 * Lists the scene tool choices, numbered 0 to 7. The enum is marked Flags, yet Scale's value of 3
 * equals Move | Rotate.
 */
using System;

namespace Sympholight.Wave3D
{
    [Flags]
    public enum SceneTools
    {
        None = 0x00000000,
        Move = 0x00000001,
        Rotate = 0x00000002,
        Scale = 0x00000003,
        DrawWire = 0x00000004,
        DeleteWire = 0x00000005,
        AddFixture = 0x00000006,
        MatrixCreate = 0x00000007
    }
}
