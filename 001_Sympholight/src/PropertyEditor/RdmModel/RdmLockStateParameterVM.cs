/*
 * Presents a device lock state attribute to the property editor as a named value. The constructor
 * gathers state names from the parent topology element once. It then subscribes to that element's
 * property changes and to the run-time model's attribute changes. A connection change asks the
 * editor to refresh, which re-evaluates IsReadOnly; a change of this attribute raises
 * PropertyChanged for Value, marshalled to the WPF dispatcher when one exists. Edits go back
 * through the attribute together with a manufacturer id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.AttributeDefinitions;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Sympholight.Annotations;
using Sympholight.PropertyEditor.RdmModel.Properties;

namespace Sympholight.PropertyEditor.RdmModel
{
    public class RdmLockStateParameterVM : RdmPropertyBase, INotifyPropertyChanged
    {
        private readonly RdmLockStateEventAttribute _rdmAttribute;

        private ObservableCollection<LockStateDescription> _descriptions;

        public RdmLockStateParameterVM(RdmLockStateEventAttribute rdmAttribute): base(null,rdmAttribute) 
        {
            if (rdmAttribute == null)
            {
                throw new ArgumentNullException("attribute");
            }
            _rdmAttribute = rdmAttribute;
            Descriptions = new ObservableCollection<LockStateDescription>();
            // ParentTopologyElement resolves through RdmAttribute.Parent.Parent, so _rdmAttribute
            // must be assigned first; a missing parent throws here.
            ParentTopologyElement.PropertyChanged += ParentTopologyElementOnPropertyChanged;
            rdmAttribute.RdmRunTimeModel.RdmAttributeChanged += OnRdmAttributeChanged;
            // Descriptions are read only here, so state names added to the topology later do not
            // show up.
            ParseDescriptions();
        }

        public RdmLockStateEventAttribute RdmAttribute
        {
            get { return _rdmAttribute; }
        }

        public string Value => ToString();

        public override Type ValueType => typeof(RdmLockStateParameterVM);

        public RdmElement ParentElement => RdmAttribute.Parent;

        public RdmTopologyElement ParentTopologyElement => ParentElement.Parent;

        public ObservableCollection<LockStateDescription> Descriptions
        {
            get
            {
                return _descriptions;
            }
            private set
            {
                _descriptions = value;
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                // Editable only while the device's topology element is connected; the IsConnected
                // handler requests a refresh so this is re-read.
                if(ParentTopologyElement.IsConnected) {
                    return false;
                }
                return true;
            }
        }

        public byte LockStateId => RdmAttribute.LockState;

        internal void ChangeValue(ushort manufacturerId, LockStateDescription selectedLockState)
        {
            if (selectedLockState != null)
            {
                ChangeValue(manufacturerId, selectedLockState.StateId);
            }
        }

        internal void ChangeValue(ushort manufacturerId, byte lockStateId)
        {
            // ChangeLockState takes the lock state first and the manufacturer id second, the
            // reverse of this method's parameters.
            RdmAttribute.ChangeLockState(lockStateId,manufacturerId);
        }

        private void ParentTopologyElementOnPropertyChanged(object sender,PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsConnected")
            {
                RaisePropertyNeedsRefresh();                
            }
        }

        private void OnRdmAttributeChanged(object sender, RdmModelAttributeChangedEventArgs e)
        {
            // Only Changed events whose model element is this attribute matter; Value is notified
            // because its text derives from LockState.
            if (e.EventType == RdmModelEventType.Changed)
            {
                if (RdmAttribute == e.ModelElement)
                {
                    RaisePropertyChanged("Value");
                }                
            }
        }

        public override string ToString()
        {
            // The first description with a matching StateId wins; with none, the raw number is
            // shown, e.g. lock state 3 without a description yields "3".
            var descriptor = Descriptions.FirstOrDefault(d => d.StateId == RdmAttribute.LockState);
            if(descriptor == null)
            {
                return RdmAttribute.LockState.ToString();
            }
            return descriptor.Name;
        }

        private void ParseDescriptions()
        {
            var descriptions = new List<LockStateDescription>();
            foreach (var element in ParentTopologyElement.GetElementsByPrefix("ManufacturerLockStateDescription"))
            {
                // An element contributes only when LockState is a byte attribute and
                // LockStateDescription a string attribute; any other element is skipped silently.
                if (element.GetAttribute("LockState") is RdmAttribute<byte> lockStateAttribute && element.GetAttribute("LockStateDescription") is RdmAttribute<string> lockStateDescriptionAttribute)
                {
                    descriptions.Add(new LockStateDescription(lockStateAttribute.Value,lockStateDescriptionAttribute.Value));
                }
            }

            Descriptions = new ObservableCollection<LockStateDescription>(descriptions);
        }


        #region INotifyPropertyChanged Members

        [NotifyPropertyChangedInvocator]
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The handler is copied to a local so the null check and the call see the same
            // delegate. On the dispatcher thread it runs at once, elsewhere BeginInvoke queues it
            // to run later, and with no WPF application it runs on the calling thread.
            var handler = PropertyChanged;
            if(handler != null)
            {
                Dispatcher dispatcher = Application.Current?.Dispatcher;
                if(dispatcher != null)
                {
                    if (dispatcher.CheckAccess())
                    {
                        handler(this,new PropertyChangedEventArgs(propertyName));
                    }
                    else
                    {
                        dispatcher.BeginInvoke(new Action(()=>handler(this,new PropertyChangedEventArgs(propertyName))));
                    }
                }
                else
                {
                    handler(this,new PropertyChangedEventArgs(propertyName));
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
