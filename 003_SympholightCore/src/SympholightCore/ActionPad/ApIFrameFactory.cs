/*
 * Factory for the ApIFrame type that creates an IFrameControl bound to the given owner, id and
 * design-time identificator.
 */
using System;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;


namespace SympholightCore.ActionPad
{
    internal class ApIFrameFactory: ContentObjectFactory
    {
        public ApIFrameFactory() : base(ApIFrame.Type)
        {
        }

        /// <summary>
        /// A shared instance, so callers need not create their own.
        /// </summary>
        public static ApIFrameFactory Default = new ApIFrameFactory();

        public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
        {
            return new Torverex.Content.ActionPad.Controls.IFrameControl(owner, ManufacturedType, id, designTimeObjectIdentificator);
        }
    }
}
