/*
 * Presents one typed attribute of the device runtime model as an editable property node whose
 * Value reads and writes the attribute directly. It listens to the runtime model's
 * attribute-changed event and to the owning topology element's property changes. A model-side
 * change to this attribute becomes a plain refresh. A change of IsConnected becomes a refresh
 * flagged as a read-only change, since IsReadOnly is true whenever the topology element is
 * disconnected.
 */
using Torverex.Devices.Rdm.Model.RunTimeModel;
using System;

namespace Sympholight.PropertyEditor.RdmModel.Properties
{
    public sealed class RdmAttributeProperty<TValueType> : RdmGenericProperty<TValueType>
    {
        /// <summary>
        /// The attribute is handed to the base as the target before the null check runs. When a
        /// parent is given, the base constructor adds this node to that parent's children.
        /// </summary>
        public RdmAttributeProperty(RdmAttribute<TValueType> rdmAttribute ,RdmPropertyBase parent = null) : base(parent, rdmAttribute)
        {
            if (rdmAttribute == null)
            {
                throw new ArgumentNullException("rdmAttribute");
            }
            RdmAttribute = rdmAttribute;

            this.RdmAttribute.RdmRunTimeModel.RdmAttributeChanged += OnRdmAttributeChanged;
            // Reaching the topology element goes through the attribute's Parent and then that
            // element's Parent, so both must be set when the node is built.
            this.ParentTopologyElement.PropertyChanged += OnParentTopologyElementPropertyChanged;
        }

        public RdmAttribute<TValueType> RdmAttribute { get; }

        public RdmElement ParentElement { get { return RdmAttribute.Parent; }  }

        public RdmTopologyElement ParentTopologyElement { get { return ParentElement.Parent; } }


        
        /// <summary>
        /// Whenever the device is not connected, the node is read-only.
        /// </summary>
        public override bool IsReadOnly { get { return ParentTopologyElement.IsConnected == false; } }


        public override TValueType Value
        {
            get { return RdmAttribute.Value; }
            set { this.RdmAttribute.Value = value; }
        }

        private void OnRdmAttributeChanged(object sender, Torverex.Devices.Rdm.Model.RdmModelAttributeChangedEventArgs e)
        {
            // The runtime model raises this event for all its attributes. The check keeps only
            // Changed events for this exact attribute that came from the internal side.
            if (e.EventType == Torverex.Devices.Rdm.Model.RdmModelEventType.Changed
                && this.RdmAttribute == e.ModelElement
                && e.FromInternal)
            {
                this.RaisePropertyNeedsRefresh();
            }
        }

        private void OnParentTopologyElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsConnected")
            {
                // No target is passed. The true flag lets listeners re-announce IsReadOnly.
                RaisePropertyNeedsRefresh(null,true);
            }
        }
    }
}
