/*
 * Creates ApLabelImpl objects for the label content type and hands each one the IActionPadHandler
 * the factory was built with. GetInstance caches one factory in a static field.
 */
using Torverex.Content.ActionPad;
using SympholightCore.ActionPad;
using A;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using System;

namespace Torverex.Content.ActionPad.Controls
{
    internal class LabelControlFactory: ContentObjectFactory
    {
        private static LabelControlFactory _instance;
        private readonly IActionPadHandler _actionPadHandlerInterface;
        public LabelControlFactory(IActionPadHandler actionPadHandlerInterface) : base(ApLabel.Type)
        {
            _actionPadHandlerInterface = actionPadHandlerInterface;
        }

        /// <summary>
        /// Only the first call's handler is kept. Later calls return the cached factory and ignore
        /// their argument, even if it is a different handler.
        /// </summary>
        public static LabelControlFactory GetInstance(IActionPadHandler actionPadHandlerInterface)
        {
            if (_instance != null)
            {
                return _instance;
            }
            _instance = new LabelControlFactory(actionPadHandlerInterface);

            return _instance;
        }

        public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
        {
            return new ApLabelImpl(owner, ManufacturedType, id, _actionPadHandlerInterface, designTimeObjectIdentificator);
        }
    }
}
