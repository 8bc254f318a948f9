/*
 * Exposes an RDM communication-status attribute to the property editor as a read-through value
 * with a clear command. Value and ValueState are read from the attribute on every get. Change
 * notifications come from the runtime model's attribute-changed event, filtered to this attribute,
 * or from ClearCommStatus itself. Editing is disabled while the parent topology element is
 * disconnected, and a refresh is requested when its IsConnected changes.
 */
using Torverex.Devices.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.AttributeDefinitions;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Torverex.Devices.Rdm.Structs;
using Sympholight.Annotations;
using Sympholight.PropertyEditor.RdmModel.Properties;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace Sympholight.PropertyEditor.RdmModel
{
    public class RdmCommStatusParameterVM : RdmPropertyBase, INotifyPropertyChanged
    {
        private readonly RdmCommsStatusAttribute _rdmAttr;

        public RdmCommStatusParameterVM(RdmCommsStatusAttribute rdmAttribute)
            : base(null, rdmAttribute)
        {
            if (rdmAttribute == null)
            {
                throw new ArgumentNullException("rdmAttribute");
            }

            _rdmAttr = rdmAttribute;
            // Subscribes to the model-wide event, so the handler below receives changes for every
            // attribute and has to filter them.
            rdmAttribute.RdmRunTimeModel.RdmAttributeChanged += RdmRunTimeModel_RdmAttributeChanged;
            // Needs _rdmAttr assigned first, because ParentTopologyElement is derived from it.
            ParentTopologyElement.PropertyChanged += ParentTopologyElement_PropertyChanged;
        }

        public RdmCommsStatusAttribute RdmAttribute
        {
            get { return _rdmAttr; }
        }

        public RdmElement ParentElement
        {
            get { return _rdmAttr.Parent; }
        }

        public RdmTopologyElement ParentTopologyElement
        {
            get { return ParentElement.Parent; }
        }

        public override bool IsReadOnly
        {
            get
            {
                return (ParentTopologyElement.IsConnected == false);
            }
        }

        public override Type ValueType
        {
            get { return typeof(RdmCommStatusParameterVM); }
        }

        public RdmCommsStatus Value
        {
            get { return _rdmAttr.Value; }
        }

        public RdmValueState ValueState
        {
            get { return _rdmAttr.ValueState; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void ClearCommStatus()
        {
            RdmAttribute.ClearCommStatus();

            // Raised here directly after clearing, instead of relying only on the model's change
            // event.
            RaisePropertyChanged(@"Value");
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (Application.Current == null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                // Returns early, so the dispatcher path below is used only while a WPF application
                // exists.
                return;
            }
            PropertyChangedEventHandler? handler = this.PropertyChanged;
            if (handler != null && Application.Current != null)
            {
                Dispatcher d = Application.Current.Dispatcher;
                if (d.CheckAccess())
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
                else
                {
                    // The handler captured above is the one invoked, so a queued notification goes
                    // to the subscribers present when it was raised.
                    d.BeginInvoke(new Action(() =>
                    {
                        handler(this, new PropertyChangedEventArgs(propertyName));
                    }));
                }
            }
        }

        private void RdmRunTimeModel_RdmAttributeChanged(object sender, RdmModelAttributeChangedEventArgs e)
        {
            // Forwards only Changed events for this exact attribute; other event types and other
            // attributes are ignored.
            if (e.EventType == RdmModelEventType.Changed && RdmAttribute == e.ModelElement)
            {
                RaisePropertyChanged(@"Value");
            }
        }

        private void ParentTopologyElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsConnected")
            {
                RaisePropertyNeedsRefresh();
            }
        }
    }
}
