using Torverex.Base.Net;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.SendMail
{
    /// <summary>
    /// Describes the send-mail block: an event (or a new subject or message at a port) sends the
    /// subject and message as an e-mail through the configured SMTP server to the recipients.
    /// OnDone fires when the server took the mail, Done when sending failed, so that the workflow
    /// goes on either way. Its runtime is SendMailRuntimeBlock.
    /// </summary>
    internal static class SendMail
    {
        public static readonly IBlockType Descriptor;
        public static readonly EventOutPortDescriptor DonePort;
        public static readonly EventOutPortDescriptor OnDonePort;
        public static readonly InterchangeableInputDescriptor SubjectProperty;
        public static readonly InterchangeableInputDescriptor MessageProperty;
        public static readonly StringBlockPropertyDescriptor EmailServerProperty;
        public static readonly Int64BlockPropertyDescriptor EmailServerPortProperty;
        public static readonly EnumBlockPropertyDescriptor<SendMailEncryption> EmailSendSecurityTypeProperty;
        public static readonly StringBlockPropertyDescriptor UserNameProperty;
        public static readonly StringBlockPropertyDescriptor EmailSendPasswordProperty;
        public static readonly StringBlockPropertyDescriptor RecipientsProperty;
        public static readonly StringBlockPropertyDescriptor EmailIconPathProperty;
        public static readonly StringBlockPropertyDescriptor ReplyToEmailProperty;

        static SendMail()
        {
            DonePort = new EventOutPortDescriptor("Done", "Failed");
            OnDonePort = new EventOutPortDescriptor("OnDone", "Sent");
            SubjectProperty = new InterchangeableInputDescriptor(
                new StringPortDescriptor("Subject", "Subject", PortDirection.In, AllowedPortModes.Both),
                new StringBlockPropertyDescriptor("Subject", "Subject", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Subject of the e-mail"),
                InterchangeableInputType.Property);
            MessageProperty = new InterchangeableInputDescriptor(
                new StringPortDescriptor("Message", "Message", PortDirection.In, AllowedPortModes.Both),
                new StringBlockPropertyDescriptor("Message", "Message", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Text of the e-mail"),
                InterchangeableInputType.Property);
            EmailServerProperty = new StringBlockPropertyDescriptor("EmailServer", "SMTP server", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Host name or address of the SMTP server", "Server");
            EmailServerPortProperty = new Int64BlockPropertyDescriptor("EmailServerPort", "SMTP port", 25L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Port of the SMTP server", "Server");
            EmailSendSecurityTypeProperty = new EnumBlockPropertyDescriptor<SendMailEncryption>("EmailSendSecurityType", "Encryption", SendMailEncryption.None, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Encryption of the connection to the SMTP server", "Server");
            UserNameProperty = new StringBlockPropertyDescriptor("UserName", "User name", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Account on the SMTP server; also the sender address", "Server");
            EmailSendPasswordProperty = new StringBlockPropertyDescriptor("EmailSendPassword", "Password", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Password of the account on the SMTP server", "Server");
            EmailSendPasswordProperty.AddAttributes(new BlockPropertyPasswordAttribute());
            RecipientsProperty = new StringBlockPropertyDescriptor("Recipients", "Recipients", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Addresses of the recipients, separated by ';' or ','");
            EmailIconPathProperty = new StringBlockPropertyDescriptor("EmailIconPath", "Attachment", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Path of a file sent with the e-mail (optional)");
            ReplyToEmailProperty = new StringBlockPropertyDescriptor("ReplyToEmail", "Reply to", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Address that replies go to (optional)");

            Descriptor = new BlockType("SendMail", "Send mail", true,
                new IPortDescriptor[] { CommonPortDescriptors.EventInput, DonePort, OnDonePort },
                new BlockPropertyDescriptor[] { EmailServerProperty, EmailServerPortProperty, EmailSendSecurityTypeProperty, UserNameProperty, EmailSendPasswordProperty, RecipientsProperty, EmailIconPathProperty, ReplyToEmailProperty },
                new[] { SubjectProperty, MessageProperty });
        }
    }
}
