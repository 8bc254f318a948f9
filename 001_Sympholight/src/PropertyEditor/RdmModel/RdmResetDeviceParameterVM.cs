/*
 * View model for a reset-device event attribute. It holds the reset type to send, starting as a
 * warm reboot, and ResetDevice passes that type to the attribute's ExecuteReset. The view is
 * read-only while the parent topology element is disconnected. A change of IsConnected requests a
 * refresh of the view.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.AttributeDefinitions;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Sympholight.Annotations;

namespace Sympholight.PropertyEditor.RdmModel
{
    public class RdmResetDeviceParameterVM : Properties.RdmPropertyBase, INotifyPropertyChanged
    {
        private readonly RdmResetDeviceEventAttribute rdmAttribute;
        private RdmResetDevice value;

        public RdmResetDeviceParameterVM(RdmResetDeviceEventAttribute rdmAttribute)
            : base(null, rdmAttribute)
        {
            if (rdmAttribute == null) throw new ArgumentNullException("rdmAttribute");

            // Runs before the field assignment, which is fine because the setter only stores the
            // value.
            this.Value = RdmResetDevice.ResetWarmReboot;

            // Must come before the subscription below, since ParentTopologyElement reads through
            // this field.
            this.rdmAttribute = rdmAttribute;

            this.ParentTopologyElement.PropertyChanged += this.ParentTopologyElement_PropertyChanged;
        }

        public RdmResetDeviceEventAttribute RdmAttribute
        {
            get { return this.rdmAttribute; }
        }

        /// <summary>
        /// Plain storage with no change notification.
        /// </summary>
        public RdmResetDevice Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public override Type ValueType
        {
            get { return typeof (RdmResetDeviceParameterVM); }
        }

        public RdmElement ParentElement
        {
            get { return this.RdmAttribute.Parent; }
        }

        public RdmTopologyElement ParentTopologyElement
        {
            get { return this.ParentElement.Parent; }
        }

        public override bool IsReadOnly
        {
            get { return this.ParentTopologyElement.IsConnected == false; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the type first, so Value afterwards shows the last reset requested.
        /// </summary>
        public void ResetDevice(RdmResetDevice resetType)
        {
            this.Value = resetType;
            ResetDevice();
        }

        public void ResetDevice()
        {
            this.RdmAttribute.ExecuteReset(this.Value);
        }

        /// <summary>
        /// Raises synchronously without a dispatcher, directly on the UI thread, and otherwise
        /// queues the raise with BeginInvoke.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            var dispatcher = System.Windows.Application.Current == null ? null : System.Windows.Application.Current.Dispatcher;
            if (handler != null && dispatcher == null)
                handler(this, new PropertyChangedEventArgs(propertyName));

            if (handler != null && dispatcher != null)
            {
                if (dispatcher.CheckAccess())
                    handler(this, new PropertyChangedEventArgs(propertyName));
                else
                    dispatcher.BeginInvoke((Action)(() => handler(this, new PropertyChangedEventArgs(propertyName))));
            }
        }

        /// <summary>
        /// Only IsConnected triggers a refresh, marked as a read-only state change.
        /// </summary>
        private void ParentTopologyElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsConnected")
                this.RaisePropertyNeedsRefresh( null, true);
        }
    }
}
