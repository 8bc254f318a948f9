/*
 * Mutable struct holding one item's position, rotation, size, universe, DMX address, screen and
 * link ids. It is copied by value on assignment.
 */
using System;

namespace SympholightCore.ShowManagement.Persistence
{
    public struct PatchelorDocItemData
    {
        public double PosX;
        public double PosY;
        public double Rotation;
        public UInt32 UniverseId;
        public UInt32 DmxAddress;
        public UInt32 ScreenID;
        public UInt32 LinkedTo;
        public double Width;
        public double Height;
    }
}
