/*
 * Hands out transaction numbers from one counter guarded by a single lock; the start value comes
 * from a Random seeded with the given seed, so equal seeds give equal sequences.
 */
using System;
using Torverex.Base.Utils;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.DataSynchronization.Persistence;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Model;

namespace SympholightCore.Cooperation.CooperativeRendering
{
    internal class TransactionNumberGenerator
    {
        private uint counter;
        private readonly object syncRoot = new object();

        public TransactionNumberGenerator(int seed)
        {
            lock (syncRoot)
            {
                counter = (uint)new Random(seed).Next();
            }
        }

        internal uint Next()
        {
            lock (syncRoot)
            {
                // The pre-increment means the first number returned is the start value plus one;
                // in the default unchecked context, uint.MaxValue wraps to 0.
                return ++counter;
            }
        }

        internal uint Current()
        {
            lock (syncRoot)
            {
                return counter;
            }
        }
    }
}
