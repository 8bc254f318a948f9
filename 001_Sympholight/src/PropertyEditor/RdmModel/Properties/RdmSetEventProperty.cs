/*
 * Property node for a set-event attribute of the device model. The value is the attribute itself,
 * and Invoke forwards to the attribute's Invoke. It is read-only whenever the owning topology
 * element is disconnected, and IsConnected changes raise a refresh flagged as a read-only change.
 * Dispose disposes the attribute, if it implements IDisposable, at most once.
 */
using Torverex.Devices.Rdm.Model.AttributeDefinitions;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using System;

namespace Sympholight.PropertyEditor.RdmModel.Properties
{
    public class RdmSetEventProperty : RdmPropertyBase
    {
        /// <summary>
        /// The attribute is handed to the base as the target before the null check. When a parent
        /// is given, the node joins that parent's children.
        /// </summary>
        public RdmSetEventProperty(RdmSetEventAttribute rdmAttribute, RdmPropertyBase parent = null) : base(parent, rdmAttribute)
        {
            if (rdmAttribute == null)
            {
                throw new ArgumentNullException("rdmAttribute");
            }

            this.RdmAttribute = rdmAttribute;
            this.ParentTopologyElement.PropertyChanged += OnParentTopologyElementPropertyChanged;
        }

        /// <summary>
        /// This flag makes repeated Dispose calls do nothing.
        /// </summary>
        private bool _isDisposed = false;

        /// <summary>
        /// The class does not declare IDisposable, so only explicit calls reach this method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            
        }

        /// <summary>
        /// With isDisposing false, the node is only marked disposed, and the attribute is left
        /// untouched.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (!_isDisposed)
            {
                if (isDisposing)
                {
                    (this.Value as IDisposable)?.Dispose();
                }
                _isDisposed = true;
            }
        }

        public RdmSetEventAttribute RdmAttribute { get; }

        public RdmElement ParentElement { get { return RdmAttribute.Parent; } }

        public RdmTopologyElement ParentTopologyElement { get { return ParentElement.Parent; } }



        public override bool IsReadOnly { get { return ParentTopologyElement.IsConnected == false; } }


        public override Type ValueType => typeof(RdmSetEventAttribute);

        public RdmSetEventAttribute Value
        {
            get { return this.RdmAttribute; }
        }

        /// <summary>
        /// IsReadOnly is not consulted here, so the call reaches the attribute even while the
        /// device is disconnected.
        /// </summary>
        public void Invoke()
        {
            this.RdmAttribute.Invoke();
        }


        private void OnParentTopologyElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsConnected")
            {
                // No target is passed. The true flag lets listeners re-announce IsReadOnly after
                // the connection changes.
                RaisePropertyNeedsRefresh(null, true);
            }
        }
    }
}
