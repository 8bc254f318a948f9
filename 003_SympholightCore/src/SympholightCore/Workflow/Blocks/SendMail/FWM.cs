/*
 * Sends an e-mail whose subject and body come from input ports when those exist, else from block
 * properties, through an SMTP client built from the server settings. OnPropertyChanged marks the
 * client stale when a connection setting changes, and the next run rebuilds it. A run with no
 * upstream block pending starts an asynchronous send guarded by the _isSending flag. A run that
 * finds the flag held only counts the overlap and reports at most once a minute. SendCompleted
 * reports failures, pauses sending for five minutes after more than five failures in a row, and
 * fires one port on failure and another on success.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Torverex.Base;
using Torverex.Base.Net;
using Torverex.Base.Messaging;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DataTypes;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Utils;
using A;

namespace SympholightCore.Workflow.Blocks.SendMail
{
    internal sealed partial class SendMailRuntimeBlock : LongExecutingRuntimeBlock
    {
        private readonly RuntimeBlockProperty<SendMailEncryption> emailSendSecurityTypeProp;
        private readonly RuntimeBlockProperty<long> smtpServerPortProp;
        private readonly RuntimeBlockProperty<string> smtpServerProp;
        private readonly RuntimeBlockProperty<string> recipientsProp;
        private readonly RuntimeBlockProperty<string> emailIconPathProp;
        private readonly RuntimeBlockProperty<string> replyToEmailProp;
        private readonly RuntimeBlockProperty<string> userNameProp;
        private readonly RuntimeBlockProperty<string> passwordProp;
        /// <summary>
        /// Holds 0 or 1 and is swapped with Interlocked.Exchange, so only one run at a time enters
        /// the send call.
        /// </summary>
        private int _isSending;
        /// <summary>
        /// Built on the first run and rebuilt whenever invalidSmtpInfo is set.
        /// </summary>
        private SmtpClient smtpClient;
        /// <summary>
        /// Set by OnPropertyChanged for server, port, security, user name or password changes;
        /// cleared once a new client is built.
        /// </summary>
        private bool invalidSmtpInfo;
        /// <summary>
        /// Consecutive failed sends; reset by a success or after the repeated-failure summary.
        /// </summary>
        private int emailSendErrorCount;
        /// <summary>
        /// Runs that found a send in progress since the last overlap report.
        /// </summary>
        private int emailSendRetryTimeInternal;
        /// <summary>
        /// TickCount of the last overlap report, which starts the next 60000 ms counting window.
        /// </summary>
        private int lastSendErrorTime;
        /// <summary>
        /// TickCount of the last repeated-failure summary; sends are skipped until 300000 ms have
        /// passed since it.
        /// </summary>
        private int lastNotifiedErrorCount;    

        protected override bool RunInternal(
                                            object initiator,
                                            object initiatorDescriptor,
                                            RuntimePort remoteInitiator,
                                            out List<SympholightCore.Workflow.Engine.RuntimeBlock> waitingForBlocks,
                                            ref bool blockRequestedReschedule
                                            )
        {
            waitingForBlocks = null;
            // Connection settings are read only here, so a changed server or credential takes
            // effect on the next run.
            if (this.smtpClient == null || this.invalidSmtpInfo)
            {
                // The long port value is narrowed to int for the client.
                this.smtpClient = SmtpClientFactory.CreateSmtpClient
                    (this.smtpServerProp.Value,
                     (int)this.smtpServerPortProp.Value,
                     this.emailSendSecurityTypeProp.Value,
                     this.userNameProp.Value,
                     this.passwordProp.Value);

                this.invalidSmtpInfo = false;
            }

            RuntimeDataPort<string> subjectPort = this.GetPort(SendMail.SubjectProperty.PortDescriptor) as RuntimeDataPort<string>;
            string subject;
            if (subjectPort != null)
            {
                List<SympholightCore.Workflow.Engine.RuntimeBlock> subjectBlocks;
                // An input counts as pending only when GetValue returns true with a non-null block
                // list; the subject's blocks then start the combined waiting list.
                if (subjectPort.GetValue(subjectPort, out subject, out subjectBlocks) &&
                    subjectBlocks != null)
                {
                    waitingForBlocks = subjectBlocks;
                }
            }
            else
            {
                // Without a subject port, the subject comes from the property of the same
                // descriptor, cast directly to a string property.
                RuntimeBlockProperty<string> subjectProp = (RuntimeBlockProperty<string>)this.GetProperty(SendMail.SubjectProperty.PropertyDescriptor);
                subject = subjectProp.Value;
            }
    
            RuntimeDataPort<string> messagePort = this.GetPort(SendMail.MessageProperty.PortDescriptor) as RuntimeDataPort<string>;
            string messageBody;
            if (messagePort != null)
            {
                List<SympholightCore.Workflow.Engine.RuntimeBlock> messageBlocks;
                if (messagePort.GetValue(messagePort, out messageBody, out messageBlocks) &&
                    messageBlocks != null)
                {
                    // Message blocks are appended to the subject's, so both inputs are awaited in
                    // one run.
                    if (waitingForBlocks == null)
                    {
                        waitingForBlocks = messageBlocks;
                    }
                    else
                    {
                        waitingForBlocks.AddRange(messageBlocks);
                    }
                }
            }
            else
            {
                RuntimeBlockProperty<string> messageBodyProp = (RuntimeBlockProperty<string>)this.GetProperty(SendMail.MessageProperty.PropertyDescriptor);
                messageBody = messageBodyProp.Value;
            }

            // Nothing is sent while any input is pending, and the run still returns true.
            if (waitingForBlocks == null)
            {
                // non-blocking operation
                if (Interlocked.Exchange(ref _isSending, 1) == 0)
                {
                    try
                    {
                        // cease sending email for 5 minutes after exceeding error limit
                        if (unchecked((uint)(Environment.TickCount - lastNotifiedErrorCount)) > 300000)
                        {
                            // Recipients, icon path and reply-to address are read at each send, so
                            // changing them needs no new client.
                            this.smtpClient.SendAsync
                                (subject,
                                messageBody,
                                this.recipientsProp.Value,
                                this.emailIconPathProp.Value,
                                this.replyToEmailProp.Value,
                                SendCompleted);
                        }           
                    }
                    finally
                    {
                        // The flag covers only the SendAsync call itself; the outcome of the send
                        // arrives later through SendCompleted.
                        Interlocked.Exchange(ref _isSending, 0);
                    }    
                }
                else
                {
                    int currentTime = Environment.TickCount;
                    // Overlaps within 60000 ms of the last report are only counted; e.g. three
                    // overlaps in 20 seconds raise the counter to 3 with no message.
                    if (unchecked((uint)(currentTime - lastSendErrorTime)) < 60000)
                    {
                        emailSendRetryTimeInternal++;
                    }
                    else
                    {
                        // The first overlap after the window reports the count gathered so far, or
                        // a plain message when none was counted, and then restarts the window.
                        if (emailSendRetryTimeInternal != 0)
                        {
                            _notifier.Error(string.Format(OPS.K(108195), emailSendRetryTimeInternal));
                            emailSendRetryTimeInternal = 0;
                        }
                        else
                        {
                            _notifier.Error(OPS.K(108365));
                        }

                        lastSendErrorTime = currentTime;
                    }
                    // Returning false marks that this run did not start a send.
                    return false;
                }                
            }
            return true;
            
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            if ((property.Descriptor == SendMail.EmailServerProperty) ||
                (property.Descriptor == SendMail.EmailServerPortProperty) ||
                (property.Descriptor == SendMail.EmailSendSecurityTypeProperty) ||
                (property.Descriptor == SendMail.UserNameProperty) ||
                (property.Descriptor == SendMail.EmailSendPasswordProperty))
            {
                // Other properties need no new client, since they are read on each send.
                invalidSmtpInfo = true;
            }
        }

        /// <summary>
        /// Called when email send operation completed.
        /// </summary>
        /// <param name="e">An exception object to propagate to the calling thread if an error
        /// occurred during the email send operation; otherwise, null.</param>
        private void SendCompleted(Exception e)
        {
            try
            {
                if (e != null)
                {
                    // Fully parse and propagate the exception back to notifier.
                    string errorMessageLongForm = OPS.K(108492) + e.Message;
                    // The inner message is added only when it is non-empty; the outer text first
                    // loses trailing line breaks and dots so the two parts join cleanly.
                    if (e.InnerException != null &&
                        (!string.IsNullOrEmpty(e.InnerException.Message)))
                    {
                        errorMessageLongForm = errorMessageLongForm.TrimEnd('\r', '\n', '.');

                        errorMessageLongForm = errorMessageLongForm +
                            OPS.K(108557) + e.InnerException.Message;
                    }

                    _notifier.Error(errorMessageLongForm);
                    ++emailSendErrorCount;

                    // E.g. the sixth failure in a row makes the count 6, passes 5 and 300 to the
                    // summary, stamps lastNotifiedErrorCount to start the pause and restarts the
                    // count at 0.
                    if (emailSendErrorCount > 5)
                    {
                        _notifier.ErrorFormat(OPS.K(108564), emailSendErrorCount - 1, 300);
                        lastNotifiedErrorCount = Environment.TickCount;
                        emailSendErrorCount = 0;
                    }

                    // fire on done port to allow continuosly propagating
                    IEngineStartable donePort = (IEngineStartable)this.GetPort(SendMail.DonePort);
                    // The done port fires after every failure, so a chain driven by this block
                    // keeps moving even when mail fails.
                    donePort.TryStart();
                }
                else
                {
                    // if success, reset error count then report on done
                    emailSendErrorCount = 0;

                    // fire on done port to allow continuosly propagating
                    IEngineStartable onDonePort = (IEngineStartable)this.GetPort(SendMail.OnDonePort);
                    // Success fires a different port than failure, so the workflow can tell the
                    // two outcomes apart.
                    onDonePort.TryStart();
                }
            }
            catch (Exception exc)
            {
                // Any exception from the handler is reported, and a failure of that report is
                // swallowed so nothing escapes the completion callback.
                try
                {
                    _notifier.ErrorFormat(string.Format(OPS.K(108685), exc), Array.Empty<object>());
                }
                catch (Exception) { }
            }
        }
    }

    internal sealed class SendMailRuntimeBlockFactory : RuntimeBlockFactory
    {
        private SendMailRuntimeBlockFactory() : base(SendMail.Descriptor)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(
                                                        RuntimeWorkflowModel owner,
                                                        INotifyInitialized notifier,
                                                        Guid blockID,
                                                        object blockDescriptorInstance,
                                                        WorkflowScheduleModes scheduleMode,
                                                        Guid scheduleModeGroupId)
        {
            return new SendMailRuntimeBlock(owner, notifier, blockID, blockDescriptorInstance, scheduleMode, scheduleModeGroupId);
        }

        /// <summary>
        /// The single shared factory; its private constructor allows no other instance.
        /// </summary>
        public static SendMailRuntimeBlockFactory Instance = new SendMailRuntimeBlockFactory();
    }
}
