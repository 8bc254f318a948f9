/*
 * Disposable guard that checks thread access and raises an event when a violation occurs.
 */
using System;


namespace SympholightCore.AppConfiguration
{
    public interface IThreadAccessProtection : IDisposable
    {
        void CheckThreadAccessViolation();
        event EventHandler ThreadAccessViolationOccured;
    }
}
