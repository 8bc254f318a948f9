/*
 * Holds pending DALI group commands in arrival order, each tagged with its action type. Callers
 * append with AddInstantCommand and take entries from the front with RemoveFirstInstantCommand.
 * CompressListByActionType decides whether older entries of the same type are dropped when a new
 * one is added.
 */
using System.Collections.Generic;
using Torverex.Dali;
using SympholightCore.DaliSL;

namespace SympholightCore.Workflow.Blocks.Dali.Engine
{
    internal class DaliInstantActionQueue
    {
        private readonly List<InstantCommand> _instantCommandList = new List<InstantCommand>();
        /// <summary>
        /// Defaults to false, so a new queue replaces same-type entries and drops Ignore actions
        /// unless a caller sets this.
        /// </summary>
        private bool _compressListByActionType;

        public bool CompressListByActionType
        {
            get
            {
                return _compressListByActionType;
            }
            set
            {
                _compressListByActionType = value;
            }
        }

        public int Count
        {
            get
            {
                return _instantCommandList.Count;
            }
        }

        public void AddInstantCommand(DaliGroupBlockActionType daliGroupBlockActionType, DaliInstantGroupCommand daliInstantGroupCommand)
        {
            // With the flag false, at most one entry per action type stays queued: [A, B] plus a
            // new A becomes [B, A], so the newest A moves to the back. With it true, every
            // command, Ignore included, is appended and duplicates stay.
            if (!CompressListByActionType)
            {
                if (daliGroupBlockActionType == DaliGroupBlockActionType.Ignore)
                {
                    return;
                }
                RemoveInstnatCommand(daliGroupBlockActionType);
            }
            _instantCommandList.Add(new InstantCommand(daliGroupBlockActionType, daliInstantGroupCommand));
        }

        public InstantCommand RemoveFirstInstantCommand()
        {
            // Returns null instead of throwing on an empty queue, so callers stop draining on
            // null.
            if (_instantCommandList.Count == 0)
            {
                return null;
            }
            InstantCommand result = _instantCommandList[0];
            _instantCommandList.RemoveAt(0);
            return result;
        }

        private void RemoveInstnatCommand(DaliGroupBlockActionType daliGroupBlockActionType)
        {
            // Removes every matching entry, not only the first.
            _instantCommandList.RemoveAll((InstantCommand instantCommand) => instantCommand.InstantGroupCommandActionType == daliGroupBlockActionType);
        }

        internal class InstantCommand
        {
            public readonly DaliGroupBlockActionType InstantGroupCommandActionType;

            public readonly DaliInstantGroupCommand InstantGroupCommand;

            public InstantCommand(DaliGroupBlockActionType instantCommandActionType, DaliInstantGroupCommand instantCommand)
            {
                InstantGroupCommandActionType = instantCommandActionType;
                InstantGroupCommand = instantCommand;
            }
        }
    }
}
