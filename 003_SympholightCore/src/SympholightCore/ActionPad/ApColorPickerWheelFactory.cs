using System;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;

namespace SympholightCore.ActionPad
{
    /// <summary>
    /// Registers the color picker wheel type so the runtime creates ApColorPickerWheelImpl objects for it.
    /// </summary>
    class ApColorPickerWheelFactory : ContentObjectFactory
    {
        /// <summary>
        /// Shared instance; the constructor is also public.
        /// </summary>
        public static ApColorPickerWheelFactory K = new ApColorPickerWheelFactory();

        public ApColorPickerWheelFactory() : base(ApColorPickerWheel.Type)
        {
        }

        public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
        {
            return new ApColorPickerWheelImpl(owner, ManufacturedType, id, designTimeObjectIdentificator);
        }
    }

}
