/*
 * Sends one mail per run through an SmtpClient built by SmtpClientFactory. The recipient and the
 * message text come from ports when those ports exist, and otherwise from properties. The client
 * is built on the first run. It is rebuilt on the next run after a connection setting changes,
 * which OnPropertyChanged flags through _createSmtp. _isRunning allows only one send at a time:
 * RunInternal sets it before SendAsync, and SmtpCompletedAsynchronously clears it and then fires
 * the Sent or Error event port. Nothing is sent while an input still waits for other blocks.
 */
using Torverex.Base.Net;
using SympholightCore.Workflow.Engine;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SympholightCore.Workflow.Blocks.Data.Communication
{
    internal sealed class SmtpRuntimeBlock : RuntimeBlock
    {
        private readonly RuntimeBlockProperty<Torverex.Base.Net.SendMailEncryption> _encryption;
        private readonly RuntimeBlockProperty<Int64> _smtpPort;
        private readonly RuntimeBlockProperty<string> _smtpServer;
        private readonly RuntimeBlockProperty<string> _timeoutSeconds;
        private readonly RuntimeBlockProperty<string> _userName;
        private readonly RuntimeBlockProperty<string> _password;
        private readonly RuntimeBlockProperty<string> _smtpDefaultProfile;
        private readonly RuntimeBlockProperty<String> _authenticationMechanism;

        /// <summary>
        /// 0 when idle and 1 while a send is in flight. It is an int so that Interlocked.Exchange
        /// can test and set it in one atomic step.
        /// </summary>
        private int _isRunning = 0;
        private SmtpClient _smtpClient;
        /// <summary>
        /// Set by OnPropertyChanged. It makes the next run replace _smtpClient with one built from
        /// the new settings.
        /// </summary>
        private bool _createSmtp = false;

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;

            if (_smtpClient == null || _createSmtp)
            {
                _smtpClient = SmtpClientFactory.CreateSmtpClient(_smtpServer.Value, (Int32)_smtpPort.Value, _encryption.Value, _smtpDefaultProfile.Value, _authenticationMechanism.Value);
                _createSmtp = false;
            }

            string to;
            // A connected To port wins over the To property. If GetValue reports blocks that must
            // run first, that list becomes this run's wait list.
            var toPort = (RuntimeDataPort<string>)GetPort(SmtpDescriptor.To.PortDescriptor);
            if (toPort != null)
            {
                List<RuntimeBlock> waitingForBlocksHere;
                if (toPort.GetValue(toPort, out to, out waitingForBlocksHere))
                {
                    if (waitingForBlocksHere != null)
                    {
                        waitingForBlocks = waitingForBlocksHere;
                    }
                }
            }
            else
            {
                to = ((RuntimeBlockProperty<string>)GetProperty(SmtpDescriptor.To.PropertyDescriptor)).Value;
            }

            string message;
            // The text handed to SendAsync as the message is read from the From port, or from the
            // From property when there is no port.
            var messagePort = (RuntimeDataPort<string>)GetPort(SmtpDescriptor.From.PortDescriptor);
            if (messagePort != null)
            {
                List<RuntimeBlock> waitingForBlocksHere;
                if (messagePort.GetValue(messagePort, out message, out waitingForBlocksHere))
                {
                    if (waitingForBlocksHere != null)
                    {
                        // Merges with any wait list from the To port, so the caller sees every
                        // block that holds this run back.
                        if (waitingForBlocks == null)
                        {
                            waitingForBlocks = waitingForBlocksHere;
                        }
                        else
                        {
                            waitingForBlocks.AddRange(waitingForBlocksHere);
                        }
                    }
                }
            }
            else
            {
                message = ((RuntimeBlockProperty<string>)GetProperty(SmtpDescriptor.From.PropertyDescriptor)).Value;
            }

            // While any input waits, the block sends nothing and still returns true with the wait
            // list filled.
            if (waitingForBlocks == null)
            {
                // Prevent message jam.
                if (Interlocked.Exchange(ref _isRunning, 1) == 0)
                {
                    try
                    {
                        // Exchange returns the previous value, so only the run that moved the flag
                        // from 0 to 1 gets here. Timeout, user name and password are read on each
                        // send, so changing them needs no client rebuild.
                        _smtpClient.SendAsync(to, message, _timeoutSeconds.Value, _userName.Value, _password.Value, SmtpCompletedAsynchronously);
                    }
                    catch (Exception)
                    {
                        // A synchronous failure clears the flag before rethrowing, so that later
                        // runs are not refused as busy.
                        Interlocked.Exchange(ref _isRunning, 0);
                        throw;
                    }
                }
                else
                {
                    // A run that arrives while a send is in flight is refused with an error and
                    // returns false; it is not queued.
                    _notifier.Error(LocalizedMessages.ErrorFailedToSendMessage);
                    return false;
                }
            }

            return true;
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            // Only the settings passed to SmtpClientFactory trigger a rebuild. The client itself
            // is replaced lazily on the next RunInternal.
            if (property.Descriptor == SmtpDescriptor.SmtpServer ||
                property.Descriptor == SmtpDescriptor.SmtpPort ||
                property.Descriptor == SmtpDescriptor.AuthenticationMechanism ||
                property.Descriptor == SmtpDescriptor.Encryption ||
                property.Descriptor == SmtpDescriptor.SmtpDefaultProfile)
            {
                _createSmtp = true;
            }
        }

        /// <summary>
        /// Completion callback given to SendAsync. It clears the busy flag first so that a new send
        /// can start, then reports the outcome on the Error or Sent event port.
        /// </summary>
        private void SmtpCompletedAsynchronously(Exception exception)
        {
            Interlocked.Exchange(ref _isRunning, 0);

            if (exception != null)
            {
                string message = LocalizedMessages.ExceptionSendingMailExceptionMessage + exception.Message;
                if (exception.InnerException != null && !string.IsNullOrEmpty(exception.InnerException.Message))
                {
                    // Trailing CR, LF and period characters are stripped before the inner message
                    // is appended. For example, a text ending in "failed." plus a line break
                    // becomes "failed".
                    message = message.TrimEnd(new char[] { '\r', '\n', '.' });
                    message = message + LocalizedMessages.ExceptionSendingMailInnerExceptionMessage + exception.InnerException.Message;
                }
                _notifier.Error(message);
                ((RuntimeEventPort)GetPort(SmtpDescriptor.Error)).FireEvent();
            }
            else
            {
                ((RuntimeEventPort)GetPort(SmtpDescriptor.Sent)).FireEvent();
            }
        }

        public SmtpRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized creator, System.Guid blockId, object lastModificationToken, Workflow.Model.WorkflowScheduleModes scheduleMode, System.Guid runtimeId)
            : base(owner, creator, SmtpDescriptor.Descriptor, blockId, lastModificationToken, scheduleMode, runtimeId)
        {
            // Property handles are fetched once here, and their current Value is read on each run.
            _encryption = (RuntimeBlockProperty<Torverex.Base.Net.SendMailEncryption>)GetProperty(SmtpDescriptor.Encryption);
            _smtpPort = (RuntimeBlockProperty<Int64>)GetProperty(SmtpDescriptor.SmtpPort);
            _smtpServer = (RuntimeBlockProperty<string>)GetProperty(SmtpDescriptor.SmtpServer);
            _timeoutSeconds = (RuntimeBlockProperty<string>)GetProperty(SmtpDescriptor.TimeoutSeconds);
            _userName = (RuntimeBlockProperty<string>)GetProperty(SmtpDescriptor.UserName);
            _password = (RuntimeBlockProperty<string>)GetProperty(SmtpDescriptor.Password);
            _smtpDefaultProfile = (RuntimeBlockProperty<string>)GetProperty(SmtpDescriptor.SmtpDefaultProfile);
            _authenticationMechanism = (RuntimeBlockProperty<String>)GetProperty(SmtpDescriptor.AuthenticationMechanism);
        }
    }
}
