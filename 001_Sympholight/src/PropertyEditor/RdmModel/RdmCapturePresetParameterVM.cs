/*
 * Wraps an RDM capture-preset attribute as a bindable editor value: a scene number and three times
 * that the user edits locally, which CapturePreset then sends to the attribute in one call. The
 * times are kept as whole tenths of a second in ushort fields and exposed as seconds, and each
 * setter clamps its input before storing it. The constructor subscribes to the owning topology
 * element so that connection changes request a refresh, and IsReadOnly follows that same
 * connection state. Change notifications go through the WPF dispatcher when an application is
 * running.
 */
using System;
using System.ComponentModel;
using Sympholight.PropertyEditor.RdmModel.Properties;

using Torverex.Devices.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Torverex.Devices.Rdm.Model.AttributeDefinitions;
using Sympholight.PropertyEditor.RdmModel;
using Sympholight.Annotations;
using System.Windows;
using System.Runtime.CompilerServices;

namespace Sympholight.PropertyEditor.RdmModel
{
    public class RdmCapturePresetParameterVM : RdmPropertyBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the scene number, despite the name; it starts at 1 and the SceneNumber setter
        /// keeps it within 1 to 512.
        /// </summary>
        private ushort _startValue;
        private ushort _fadeUpTimeTenths;
        private ushort _fadeDownTimeTenths;
        private ushort _waitTimeTenths;
        private readonly RdmCapturePresetEventAttribute _rdmAttr;

        public RdmCapturePresetParameterVM(RdmCapturePresetEventAttribute rdmAttribute)
            : base(null, rdmAttribute)
        {
            if(rdmAttribute == null)
            {
                throw new ArgumentNullException("rdmAttribute");
            }
            // Must be assigned before the subscription below, because ParentTopologyElement
            // reaches the topology element through _rdmAttr.Parent.Parent.
            _rdmAttr = rdmAttribute;

            _startValue = 1;

            ParentTopologyElement.PropertyChanged += ParentTopologyElement_PropertyChanged;
        }

        private void ParentTopologyElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "IsConnected")
            {
                RaisePropertyNeedsRefresh();
            }
        }

        public RdmCapturePresetEventAttribute RdmAttribute
        {
            get { return _rdmAttr; }
        }

        public string Value
        {
            get { return ToString(); }
        }

        public ushort SceneNumber
        {
            get
            {
                return _startValue;
            }
            set
            {
                // The comparison uses the unclamped value, so setting 0 while already at 1 stores
                // 1 again and still raises a change.
                if (_startValue != value)
                {
                    _startValue = value;

                    if(_startValue < 1)
                    {
                        _startValue = 1;
                    }

                    if(_startValue > 512)
                    {
                        _startValue = 512;
                    }

                    RaisePropertyChanged();
                }
            }
        }

        public double FadeUpTime
        {
            get { return _fadeUpTimeTenths / 10.0; }
            set
            {
                // Converts seconds to tenths, clamps to 0..65535 and lets Convert.ToUInt16 round;
                // for example 2.5 s becomes 25, and anything above 6553.5 s is stored as 65535.
                double computedValue = value * 10.0;

                if(computedValue < 0.0)
                {
                    computedValue = 0.0;
                }
                
                if(computedValue > ushort.MaxValue)
                {
                    computedValue = ushort.MaxValue;
                }

                ushort computedCoercedValue = Convert.ToUInt16(computedValue);

                if (_fadeUpTimeTenths != computedCoercedValue)
                {
                    _fadeUpTimeTenths = computedCoercedValue;

                    RaisePropertyChanged();
                }
            }
        }

        public double FadeDownTime
        {
            get { return _fadeDownTimeTenths / 10.0; }
            set
            {
                double computedValue = value * 10.0;

                if (computedValue < 0.0)
                {
                    computedValue = 0.0;
                }

                if (computedValue > ushort.MaxValue)
                {
                    computedValue = ushort.MaxValue;
                }

                ushort computedCoercedValue = Convert.ToUInt16(computedValue);

                if (_fadeDownTimeTenths != computedCoercedValue)
                {
                    _fadeDownTimeTenths = computedCoercedValue;

                    RaisePropertyChanged();
                }
            }
        }

        public double WaitTime
        {
            get { return _waitTimeTenths / 10.0; }
            set
            {
                double computedValue = value * 10.0;

                if (computedValue < 0.0)
                {
                    computedValue = 0.0;
                }

                if (computedValue > ushort.MaxValue)
                {
                    computedValue = ushort.MaxValue;
                }

                ushort computedCoercedValue = Convert.ToUInt16(computedValue);

                if (_waitTimeTenths != computedCoercedValue)
                {
                    _waitTimeTenths = computedCoercedValue;

                    RaisePropertyChanged();
                }
            }
        }

        public override Type ValueType
        {
            // Reports its own type; RdmDeviceSelectionObject.RegisterProperty rejects a descriptor
            // whose ValueType differs from this.
            get { return typeof(RdmCapturePresetParameterVM); }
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
            // Editing is allowed only while the topology element is connected; the IsConnected
            // handler above requests a refresh so that this value is read again.
            get { return ParentTopologyElement.IsConnected == false; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public override String ToString()
        {
            // D0 sets no minimum digit count, so scene 5 formats as "Scene 5"; Value returns this
            // same text.
            return String.Format(@"Scene {0:D0}", SceneNumber);
        }

        public void CapturePreset()
        {
            // Sends the scene number and the three times in tenths; for a fade-up of 2.5 s the
            // attribute receives 25.
            RdmAttribute.CapturePreset(_startValue, _fadeUpTimeTenths, _fadeDownTimeTenths, _waitTimeTenths);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Without a WPF application, subscribers are called directly on the current thread;
            // the dispatcher branch below is then skipped because it also requires
            // Application.Current.
            if(Application.Current == null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            PropertyChangedEventHandler? handler = this.PropertyChanged;
            if(handler != null && Application.Current != null)
            {
                System.Windows.Threading.Dispatcher d = Application.Current.Dispatcher;
                // On the UI thread the handler runs synchronously; from any other thread it is
                // queued with BeginInvoke, and the setter returns before subscribers see the
                // change.
                if(d.CheckAccess())
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
                else
                {
                    d.BeginInvoke(new Action(() =>
                    {
                        handler(this, new PropertyChangedEventArgs(propertyName));
                    }));
                }
            }
        }
    }
}
