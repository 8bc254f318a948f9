/*
 * Writes a text to the workflow notifier at a chosen level and copies that text to the DataOut
 * port. GetMessageData and GetMessageLevel each prefer a property over a port, and each fills the
 * wait list when its port still waits for other blocks. RunInternal logs only when that list stays
 * null. A level that arrives through the port is text, which is mapped to a LogLevel by matching
 * localized level names.
 */
using Torverex.Base;
using SympholightCore.SharedBlocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using System;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Blocks.Data.Flow
{
    internal sealed partial class LoggerRuntimeBlock : RuntimeBlock
    {
        private readonly RuntimeDataPort<string> _dataOutPort;

        public LoggerRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized creator, System.Guid blockId, object lastModificationToken, Workflow.Model.WorkflowScheduleModes scheduleMode, System.Guid runtimeId)
            : base(owner, creator, DataTypeAnyBlockType.Type, blockId, lastModificationToken, scheduleMode, runtimeId)
        {
            _dataOutPort = GetPort<string, string>(DataTypeAnyBlockType.DataOut);
        }

        /// <summary>
        /// Writes the message to the block's workflow log at its level and passes the text on at
        /// DataOut; while an input still waits for other blocks nothing is written.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            var msgText = GetMessageData(ref waitingForBlocks);
            var level = GetMessageLevel(ref waitingForBlocks);
            if (waitingForBlocks != null)
            {
                return true;
            }

            // LogLevel.Message, and any other value not listed, falls to the default branch and is
            // written as Info.
            switch (level)
            {
                case LogLevel.Debug:
                    _notifier.Debug(msgText);
                    break;
                case LogLevel.Warning:
                    _notifier.Warn(msgText);
                    break;
                case LogLevel.Error:
                    _notifier.Error(msgText);
                    break;
                default:
                    _notifier.Info(msgText);
                    break;
            }

            // The text passed on includes the placeholder that GetMessageData substitutes for null
            // or empty text.
            _dataOutPort.SetValueFromOwner(this, msgText);
            return true;
        }

        #region Properties

        /// <summary>
        /// Reads TextInput from its property when that input is a property, and otherwise from its
        /// port. A waiting port sets waitingFor to a copy of its list.
        /// </summary>
        private string GetMessageData(ref List<RuntimeBlock> waitingFor)
        {
            var msgText = "";
            RuntimeBlockProperty<string> msgTextProp = GetProperty(DataTypeAnyBlockType.TextInput.PropertyDescriptor) as RuntimeBlockProperty<string>;
            if (msgTextProp != null)
            {
                msgText = msgTextProp.Value;
            }
            else
            {
                var msgTextPort = (RuntimeDataPort<string>)GetPort(DataTypeAnyBlockType.TextInput.PortDescriptor);
                List<RuntimeBlock> waitingHere;
                msgTextPort.GetValue(msgTextPort, out msgText, out waitingHere);
                if (waitingHere != null)
                {
                    waitingFor = new List<RuntimeBlock>(waitingHere);
                }
            }

            // Null or empty text becomes a visible placeholder, so the log line and the output are
            // never blank.
            if (string.IsNullOrEmpty(msgText))
            {
                msgText = "[empty string]";
            }

            return msgText;
        }

        /// <summary>
        /// Starts at LogLevel.Message, so a null level string, or one that matches no known name,
        /// logs at that level.
        /// </summary>
        private LogLevel GetMessageLevel(ref List<RuntimeBlock> waitingFor)
        {
            var level = LogLevel.Message;
            RuntimeBlockProperty<LogLevel> msgLevelProp = GetProperty(DataTypeAnyBlockType.LevelInput.PropertyDescriptor) as RuntimeBlockProperty<LogLevel>;
            if (msgLevelProp != null)
            {
                level = msgLevelProp.Value;
            }
            else
            {
                var msgLevelPort = (RuntimeDataPort<string>)GetPort(DataTypeAnyBlockType.LevelInput.PortDescriptor);
                string msgLevel;
                List<RuntimeBlock> waitingForHere;
                msgLevelPort.GetValue(msgLevelPort, out msgLevel, out waitingForHere);
                if (waitingForHere != null)
                {
                    // Replaces any list that GetMessageData set rather than adding to it;
                    // RunInternal only tests the list for null.
                    waitingFor = new List<RuntimeBlock>(waitingForHere);
                }
                else if (msgLevel != null)
                {
                    // Each test is a substring match that ignores case, tried in the order Debug,
                    // Message, Warning, Error, and the first hit wins. So a text containing both
                    // the Warning and the Error names yields Warning.
                    if (msgLevel.IndexOf(LocalizedMessages.DebugText, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        level = LogLevel.Debug;
                    }
                    else if (msgLevel.IndexOf(LocalizedMessages.MessageText, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        level = LogLevel.Message;
                    }
                    else if (msgLevel.IndexOf(LocalizedMessages.WarningText, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        level = LogLevel.Warning;
                    }
                    else if (msgLevel.IndexOf(LocalizedMessages.ErrorText, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        level = LogLevel.Error;
                    }
                }
            }

            return level;
        }
        #endregion

    }
}
