using Torverex.Content.ActionPad;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using SympholightCore.ActionPad;
using System;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    /// <summary>
    /// Produces ApToggleButtonImpl objects for the ApToggleButton type, handing each one the same
    /// handler and show-file manager.
    /// </summary>
    internal class ContentObjectFactory:Torverex.Content.Model.ContentObjectFactory
    {
        private static ContentObjectFactory _instance;
        private readonly IActionPadHandler _actionPadHandler;
        private readonly IShowFileManager _showFileManager;

        public ContentObjectFactory(IActionPadHandler actionPadHandler, IShowFileManager showFileManger) :
                        base(ApToggleButton.Type)
        {
            this._actionPadHandler = actionPadHandler;
            this._showFileManager = showFileManger;
        }

         /// <summary>
         /// Arguments are only used on the first call; later calls return the first instance and
         /// ignore what is passed. The null check and assignment are not synchronised.
         /// </summary>
         public static ContentObjectFactory Instance(IActionPadHandler actionPadHandler, IShowFileManager showFileManger)
        {
            if (_instance != null)
                return _instance;

            _instance = new ContentObjectFactory(actionPadHandler, showFileManger);
            return _instance;
        }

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
