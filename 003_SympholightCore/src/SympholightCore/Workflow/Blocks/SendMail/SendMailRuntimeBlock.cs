using System;
using Torverex.Base.Net;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.SendMail
{
    internal sealed partial class SendMailRuntimeBlock
    {
        public SendMailRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifier, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, notifier, SendMail.Descriptor, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance)
        {
            // The server settings are read on every run through these properties; RunInternal
            // builds the SMTP client from them.
            emailSendSecurityTypeProp = (RuntimeBlockProperty<SendMailEncryption>)GetProperty(SendMail.EmailSendSecurityTypeProperty);
            smtpServerPortProp = (RuntimeBlockProperty<long>)GetProperty(SendMail.EmailServerPortProperty);
            smtpServerProp = (RuntimeBlockProperty<string>)GetProperty(SendMail.EmailServerProperty);
            recipientsProp = (RuntimeBlockProperty<string>)GetProperty(SendMail.RecipientsProperty);
            emailIconPathProp = (RuntimeBlockProperty<string>)GetProperty(SendMail.EmailIconPathProperty);
            replyToEmailProp = (RuntimeBlockProperty<string>)GetProperty(SendMail.ReplyToEmailProperty);
            userNameProp = (RuntimeBlockProperty<string>)GetProperty(SendMail.UserNameProperty);
            passwordProp = (RuntimeBlockProperty<string>)GetProperty(SendMail.EmailSendPasswordProperty);

            // The five-minute pause after repeated failures counts from the last failure report;
            // before any failure it must not hold back the first mails (right after the machine
            // started, the tick count is still below five minutes).
            lastNotifiedErrorCount = unchecked(Environment.TickCount - 300001);
        }
    }
}
