/*
 * Creates runtime content objects for the action-pad button type. The factory, usually obtained
 * through GetInstance and cached in a static field, holds an action-pad handler and a show file
 * manager and passes both to every PQS it creates.
 */
using System;
using Torverex.Content.ActionPad;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.ShowManagement.Persistence;

namespace A
{
    internal class ApButtonFactory : ContentObjectFactory
    {
        private static ApButtonFactory instance;
        private readonly IActionPadHandler actionPadHandler;
        private readonly IShowFileManager showFileManager;

        public ApButtonFactory(IActionPadHandler handler, IShowFileManager fileManager) : base(ApButton.Type)
        {
            actionPadHandler = handler;
            showFileManager = fileManager;
        }

        public static ApButtonFactory GetInstance(IActionPadHandler handler, IShowFileManager fileManager)
        {
            // Later calls ignore their arguments and return the cached factory, so the first
            // caller's handler and file manager are used from then on.
            if (instance != null)
            {
                return instance;
            }

            instance = new ApButtonFactory(handler, fileManager);
            return instance;
        }

        public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
        {
            // Each call builds a new PQS that shares this factory's handler and file manager.
            return new PQS(owner, ManufacturedType, id, actionPadHandler, showFileManager, designTimeObjectIdentificator);
        }
    }
}
