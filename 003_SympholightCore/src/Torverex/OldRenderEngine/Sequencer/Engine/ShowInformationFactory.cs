// Stand-in for the product's renderer (Torverex.OldRenderEngine).
using System;
using Torverex.Base.Utils;
using Torverex.Content.Model;

namespace Torverex.OldRenderEngine.Sequencer.Engine
{
    /// <summary>
    /// Makes the runtime object of the show information, stamped with the time it was made.
    /// </summary>
    public sealed class ShowInformationFactory : ContentObjectFactory
    {
        private readonly IDateTimeProvider _dateTimeProvider;

        public ShowInformationFactory(IDateTimeProvider dateTimeProvider)
            : base(ShowInformation.Type)
        {
            _dateTimeProvider = dateTimeProvider;
        }

        public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
        {
            var instance = new RuntimeContentObject(owner, ManufacturedType, id, designTimeObjectIdentificator);
            instance.SetPropertyValue(ShowInformation.PropertyDateTime, _dateTimeProvider.Now);
            return instance;
        }
    }
}
