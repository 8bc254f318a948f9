using System;
using Torverex.Base.Protection;
using Torverex.Contracts.Internal.EventArgs;

namespace Torverex.Base
{
    /// <summary>
    /// The features of the installed dongle, and their changes.
    /// </summary>
    public interface IDongleService
    {
        SympholightDongleFeatures DongleLevel { get; }

        event EventHandler<ValueChangedEventArgs<SympholightDongleFeatures>> DongleLevelChanged;
    }
}
