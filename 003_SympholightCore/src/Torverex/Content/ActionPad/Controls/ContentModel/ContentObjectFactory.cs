/*
 * Builds toggle-button runtime objects for the content model. A single shared factory holds the
 * action pad handler and show-file manager given at creation and passes both into every object it
 * creates.
 */
using Torverex.Content.ActionPad;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using SympholightCore.ActionPad;
using System;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    /// <summary>
    /// Produces ApToggleButtonImpl objects (named after them; its file keeps the name it had) for the ApToggleButton type, handing each one the same
    /// handler and show-file manager.
    /// </summary>
    internal class ApToggleButtonFactory:Torverex.Content.Model.ContentObjectFactory
    {
        /// <summary>
        /// Holds the factory created by the first Instance call.
        /// </summary>
        private static ApToggleButtonFactory _instance;
        private readonly IActionPadHandler _actionPadHandler;
        private readonly IShowFileManager _showFileManager;

        public ApToggleButtonFactory(IActionPadHandler actionPadHandler, IShowFileManager showFileManger) :
                        base(ApToggleButton.Type)
        {
            this._actionPadHandler = actionPadHandler;
            this._showFileManager = showFileManger;
        }

         /// <summary>
         /// Creates the factory only on the first call. Later calls return that same object and
         /// ignore their arguments.
         /// </summary>
         public static ApToggleButtonFactory Instance(IActionPadHandler actionPadHandler, IShowFileManager showFileManger)
        {
            if (_instance != null)
                return _instance;

            _instance = new ApToggleButtonFactory(actionPadHandler, showFileManger);
            return _instance;
        }

        /// <summary>
        /// Each new object receives the base class's ManufacturedType and the stored handler and
        /// manager.
        /// </summary>
        public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
        {
            return new ApToggleButtonImpl(
                owner, 
                ManufacturedType, 
                id, 
                this._actionPadHandler, 
                this._showFileManager, 
                designTimeObjectIdentificator);
        }
    }
}
