/*
 * Builds runtime button objects for the action pad content model, giving each one the handler and
 * show file manager that the factory was constructed with. GetInstance keeps the first factory it
 * creates in a static field, so later calls get that factory back and their arguments are ignored.
 */
using System;
using Torverex.Content;
using Torverex.Content.ActionPad;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.ShowManagement.Persistence;

namespace SympholightCore.ActionPad {
	internal class ButtonObjectFactory : ContentObjectFactory
	{
		private static ButtonObjectFactory instance;

		private readonly IActionPadHandler actionPadHandler;

		private readonly IShowFileManager showFileManager;

		/// <summary>
		/// ApButton.Type goes to the base constructor, and CreateInstance later passes
		/// base.ManufacturedType to each button.
		/// </summary>
		public ButtonObjectFactory(IActionPadHandler actionPadHandler, IShowFileManager showFileManager) : base(ApButton.Type)
		{
			this.actionPadHandler = actionPadHandler;
			this.showFileManager = showFileManager;
		}

        public static ButtonObjectFactory GetInstance(IActionPadHandler actionPadHandler, IShowFileManager showFileManager)
        {
            if (ButtonObjectFactory.instance != null)
            {
                return ButtonObjectFactory.instance;
            }
            ButtonObjectFactory.instance = new ButtonObjectFactory(actionPadHandler, showFileManager);
            return ButtonObjectFactory.instance;
        }

		/// <summary>
		/// Every button from one factory shares the same handler and show file manager references,
		/// while owner, id and designTimeObjectIdentificator pass through unchanged.
		/// </summary>
		public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
		{
			return new ApButtonImpl(owner, base.ManufacturedType, id, this.actionPadHandler, this.showFileManager, designTimeObjectIdentificator);
		}
	}
}
