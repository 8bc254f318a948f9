/*
 * Design-time send-mail block that turns on the outer trigger port when it is constructed. It
 * saves the password property encrypted and Base64-encoded, and it reverses both steps on load.
 * When the encryption mode changes, a port number that belongs to another mode is moved to the new
 * mode's port. Changing the To address also refreshes the block's target display name.
 */
using System;

using Torverex.Base.Net;
using Torverex.Base.Utils;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Persistence;

namespace A
{
	internal sealed class SendMailDesignTimeBlock : TriggerPortDesignTimeBlock
	{
		internal static readonly byte[] DefaultEncryptionKey = new byte[32];

		internal static readonly byte[] DefaultIV = new byte[16];

		internal static readonly byte[] ValidationSequence = new byte[16];

		public SendMailDesignTimeBlock(IDesignTimeWorkflowModel owner, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) : base(owner, SendMailBlockDescriptors.Type, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, OPS.K(51997))
		{
			this.SetPropertyValue<bool, bool>(TriggerPortDescriptors.UseOuterPort, true);
		}

		public override void OverrideSavedPropertyValue(IDesignTimeBlockProperty property, ref string savedValue)
		{
			base.OverrideSavedPropertyValue(property, ref savedValue);
			if (SendMailBlockDescriptors.EmailPasswordProperty == property.Descriptor)
			{
				SecureStringDesignTimeBlockProperty passwordProperty = (SecureStringDesignTimeBlockProperty)property;
				// A null password keeps the value the base chose. Otherwise the plain text is
				// taken from the SecureString, encrypted, and the Base64 text replaces savedValue.
				if (passwordProperty.Value != null)
				{
					byte[] inputBuffer = Security.EncryptNew(Security.ConvertToUnsecureString(passwordProperty.Value), SendMailDesignTimeBlock.DefaultIV, SendMailDesignTimeBlock.ValidationSequence);
					savedValue = Convert.ToBase64String(inputBuffer);
				}
			}
		}

		protected override void OnPropertyLoaded(IDesignTimeBlockProperty property, IPersistentWorkflowProperty persistentProperty)
		{
			base.OnPropertyLoaded(property, persistentProperty);
			// Reverses OverrideSavedPropertyValue: the stored text is Base64-decoded, decrypted
			// with the same IV and validation sequence, and wrapped back in a SecureString. A null
			// stored value leaves the base's loaded value.
			if (SendMailBlockDescriptors.EmailPasswordProperty == property.Descriptor && persistentProperty.Value != null)
			{
				SecureStringDesignTimeBlockProperty passwordProperty = (SecureStringDesignTimeBlockProperty)property;
				string password = Security.DecryptNew(Convert.FromBase64String(persistentProperty.Value), SendMailDesignTimeBlock.DefaultIV, SendMailDesignTimeBlock.ValidationSequence);
				passwordProperty.Value = Security.ConvertToSecureString(password);
			}
		}

		protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
		{
			if (SendMailBlockDescriptors.EmailServerEncryptionProperty == property.Descriptor)
			{
				IDesignTimeBlockProperty<long> property2 = base.GetProperty<long, long>(SendMailBlockDescriptors.EmailServerPortProperty);
				SendMailEncryption sendMailEncryption = (SendMailEncryption)property.Value;
				int num = (int)property2.Value;
				// Only a port equal to one of the other modes' ports is changed, so a custom port
				// survives. For example, port 25 becomes 465 when Ssl is chosen, while port 2525
				// stays as it is.
				switch (sendMailEncryption)
				{
				case SendMailEncryption.None:
					if (num == 465 || num == 587)
					{
						property2.Value = 25L;
					}
					break;
				case SendMailEncryption.Ssl:
					if (num == 25 || num == 587)
					{
						property2.Value = 465L;
					}
					break;
				case SendMailEncryption.StartSsl:
					if (num == 465 || num == 25)
					{
						property2.Value = 587L;
					}
					break;
				}
			}
			else if (property.Descriptor == SendMailBlockDescriptors.EmailToAddressProperty)
			{
				TargetDisplayName = OPS.K(88289) + this.GetPropertyValue<string, string>(SendMailBlockDescriptors.EmailToAddressProperty);
			}
			// The base handler runs for every property, after any port or display-name adjustment.
			base.OnPropertyChanged(property);
		}
	}
}
