using Torverex.Dali;
using System.Collections.Generic;
using SympholightCore.Workflow.Blocks.Dali.Engine;

namespace SympholightCore.Workflow.Blocks.Dali.Engine
{
    /// <summary>
    ///     Class for managing queued actions in DaliGroupBlock.
    /// </summary>
    internal class DaliGroupBlockActionQueue
    {
        /// <summary>
        /// One pending group command together with the action type used for de-duplication.
        /// </summary>
        internal class QueuedAction
        {
            public readonly DaliGroupBlockActionType ActionType;

            public readonly DaliInstantGroupCommand Command;

            public QueuedAction(DaliGroupBlockActionType actionType, DaliInstantGroupCommand command)
            {
                ActionType = actionType;
                Command = command;
            }
        }

        /// <summary>
        /// Despite the name, compression applies when this flag is false: the queue then keeps at
        /// most one entry per action type.
        /// </summary>
        private bool _compressListByActionType;

        private readonly List<DaliGroupBlockActionQueue.QueuedAction> _actions =
            new List<DaliGroupBlockActionQueue.QueuedAction>();

        public DaliGroupBlockActionQueue()
        {
        }

        /// <summary>
        ///     Количество записей в списке действий
        /// </summary>
        public int Count => _actions.Count;

        public bool CompressListByActionType
        {
            get { return _compressListByActionType; }
            set { _compressListByActionType = value; }
        }

        /// <summary>
        ///     Добавляет действие в очередь
        /// </summary>
        /// <param name="actionType">Действие</param>
        /// <param name="command">Дополнительные параметры (для действий, которые не задаются состоянием группы)</param>
        public void Enqueue(DaliGroupBlockActionType actionType, DaliInstantGroupCommand command)
        {
            // In de-duplicating mode, action type 0 is dropped, and a new action replaces older
            // entries of the same type, moving it to the back. When compression is on, every
            // action is appended, including type 0.
            if (!CompressListByActionType)
            {
                if ((int) actionType == 0)
                {
                    return;
                }

                RemoveActionsOfType(actionType);
            }

            _actions.Add(new DaliGroupBlockActionQueue.QueuedAction(actionType, command));
        }

        /// <summary>
        ///     Возвращает действие и удаляет его из очереди (если действий несколько, возвращает самое
        ///     старое
        ///     действие)
        /// </summary>
        /// <returns>Действие или null, если очередь пуста</returns>
        public DaliGroupBlockActionQueue.QueuedAction Dequeue()
        {
            if (_actions.Count == 0)
            {
                return null;
            }

            // Removing index 0 shifts the list, so each dequeue costs time linear in the queue
            // length.
            var result = _actions[0];
            _actions.RemoveAt(0);
            return result;
        }

        private void RemoveActionsOfType(DaliGroupBlockActionType actionType)
        {
            _actions.RemoveAll(action => action.ActionType == actionType);
        }
    }
}
