// Stand-in for the dongle's feature service: which bits of the dongle's feature mask stand for
// which feature is not in this source tree, so no feature is read from a dongle. The feature set
// is the one of a dongle with no feature (DefaultFeatures.DefaultDataUlong) and never changes:
// every feature check refuses.
using System;
using Torverex.Base;
using Torverex.Base.Protection;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Fundamentals.DependencyInjection;

namespace A
{
    [SingletonService(typeof(IDongleService))]
    internal sealed class EY : IDongleService
    {
        public event EventHandler<ValueChangedEventArgs<SympholightDongleFeatures>> DongleLevelChanged;

        public SympholightDongleFeatures D => (SympholightDongleFeatures)DefaultFeatures.DefaultDataUlong;

        public SympholightDongleFeatures DongleLevel => D;
    }
}
