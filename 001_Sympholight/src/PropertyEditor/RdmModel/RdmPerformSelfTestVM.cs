/*
 * View model over a self-test state attribute from the RDM runtime model. The constructor
 * subscribes to the runtime model's attribute-change event and to the parent topology element's
 * PropertyChanged, then builds the list of test choices from that topology element's DmxPort
 * elements. Model changes for this attribute become Value and State notifications, raised through
 * a dispatcher-aware helper. A connection change instead requests a refresh, because IsReadOnly
 * follows the connection. Execute hands a chosen test id to the attribute; TestDescription holds
 * the id and label pairs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.AttributeDefinitions;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Sympholight.Annotations;

namespace Sympholight.PropertyEditor.RdmModel
{
    public class RdmPerformSelfTestVM : Properties.RdmPropertyBase, INotifyPropertyChanged
    {
        private readonly RdmPerformSelfTestStateAttribute rdmAttribute;

        public RdmPerformSelfTestVM(RdmPerformSelfTestStateAttribute rdmAttribute)
            : base(null, rdmAttribute)
        {
            // The base constructor has already received the argument by the time this check runs.
            if (rdmAttribute == null) throw new ArgumentNullException("rdmAttribute");

            // Must be assigned before the subscriptions below, because RdmAttribute and
            // ParentTopologyElement read through this field.
            this.rdmAttribute = rdmAttribute;

            // Subscribes to changes of every attribute in the runtime model; the handler filters
            // for this attribute by reference.
            this.rdmAttribute.RdmRunTimeModel.RdmAttributeChanged +=
                this.Attribute_RdmRunTimeModel_RdmAttributeChanged;

            // UpdateTestDescriptions replaces this empty collection with a new instance rather
            // than filling it.
            this.TestDescriptions = new ObservableCollection<TestDescription>();
            this.UpdateTestDescriptions();

            this.ParentTopologyElement.PropertyChanged += this.ParentTopologyElement_PropertyChanged;
        }

        public RdmPerformSelfTestStateAttribute RdmAttribute
        {
            get { return this.rdmAttribute; }
        }

        /// <summary>
        /// Maps the two attribute states to a label. Valid and InProgress gives "Test is running".
        /// Any non-valid value state gives "No status available", whatever the test state. Valid
        /// with any other test state stays "Idle".
        /// </summary>
        public string Value
        {
            get
            {
                var result = "Idle";
                if (this.RdmAttribute.ValueState != RdmValueState.Valid ||
                    this.RdmAttribute.State == RdmPerformSelfTestState.InProgress)
                {
                    result = this.RdmAttribute.ValueState == RdmValueState.Valid &&
                             this.RdmAttribute.State == RdmPerformSelfTestState.InProgress
                        ? "Test is running"
                        : "No status available";
                }

                return result;
            }
        }

        public RdmValueState ValueState
        {
            get { return this.RdmAttribute.ValueState; }
        }

        /// <summary>
        /// Reports the view-model type itself rather than the type of the underlying attribute
        /// value.
        /// </summary>
        public override Type ValueType
        {
            get { return typeof (RdmPerformSelfTestVM); }
        }

        public RdmElement ParentElement
        {
            get { return this.RdmAttribute.Parent; }
        }

        public RdmTopologyElement ParentTopologyElement
        {
            get { return this.ParentElement.Parent; }
        }

        /// <summary>
        /// Editable only while the topology element reports a connection.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return this.ParentTopologyElement.IsConnected == false; }
        }

        public ObservableCollection<TestDescription> TestDescriptions { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A null selection sends nothing and raises nothing.
        /// </summary>
        public void Execute(TestDescription description)
        {
            if (description != null)
            {
                this.RdmAttribute.PerformTest(description.Id);
                this.RaisePropertyChanged("State");
            }
        }

        /// <summary>
        /// Copies the handler to a local first. With no application or no dispatcher, it raises
        /// synchronously. On the UI thread it raises directly; from any other thread it queues the
        /// raise with BeginInvoke, so listeners see it later.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null &&
                (System.Windows.Application.Current == null || System.Windows.Application.Current.Dispatcher == null))
                handler(this, new PropertyChangedEventArgs(propertyName));

            var dispatcher = System.Windows.Application.Current == null ? null : System.Windows.Application.Current.Dispatcher;
            if (handler != null && dispatcher != null)
            {
                if (dispatcher.CheckAccess())
                    handler(this, new PropertyChangedEventArgs(propertyName));
                else
                    dispatcher.BeginInvoke((Action)(() => handler(this, new PropertyChangedEventArgs(propertyName))));
            }
        }

        /// <summary>
        /// StartAll (id 0xFF) always comes first. Each DmxPort element adds an entry only if it has
        /// both a byte SelfTestIndex and a string Description attribute. Ports with indexes 1 and 2
        /// give the list StartAll, 1, 2. StopTest is never added here.
        /// </summary>
        private void UpdateTestDescriptions()
        {
            var descriptions = new List<TestDescription>
                {
                    TestDescription.StartAll,
                };
            foreach (var testElement in
                this.RdmAttribute.Parent.Parent.GetElementsByPrefix("DmxPort"))
            {
                var id = testElement.GetAttribute("SelfTestIndex") as RdmAttribute<byte>;
                var desc = testElement.GetAttribute("Description") as RdmAttribute<string>;
                if (id != null &&
                    desc != null)
                {
                    descriptions.Add(new TestDescription(id.Value, desc.Value));
                }
            }

            this.TestDescriptions = new ObservableCollection<TestDescription>(descriptions);
        }

        /// <summary>
        /// A Changed event refreshes both Value and State. An Added event refreshes only Value.
        /// Events for other attributes are ignored.
        /// </summary>
        private void Attribute_RdmRunTimeModel_RdmAttributeChanged(object sender,
                                                                   RdmModelAttributeChangedEventArgs e)
        {
            if (e.EventType == RdmModelEventType.Changed &&
                this.RdmAttribute == e.ModelElement)
            {
                this.RaisePropertyChanged("Value");
                this.RaisePropertyChanged("State");
            }
            else if (e.EventType == RdmModelEventType.Added &&
                     this.RdmAttribute == e.ModelElement)
            {
                this.RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// Only IsConnected matters. It passes a null target and marks the read-only state as
        /// changed.
        /// </summary>
        private void ParentTopologyElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsConnected")
                this.RaisePropertyNeedsRefresh( null, true);
        }
    }

    /// <summary>
    /// Immutable id and label pair used as a selectable test. The predefined entries use ids 0xFF
    /// and 0xFE.
    /// </summary>
    public class TestDescription
    {
        public static readonly TestDescription StartAll = new TestDescription(0xFF, "Start all tests");
        public static readonly TestDescription StopTest = new TestDescription(0xFE, "Stop test");

        private string _description;
        private readonly byte _id;

        internal TestDescription(byte id, string description)
        {
            this._id = id;
            this.Description = description;
        }

        public string Description
        {
            get { return this._description; }
            private set { this._description = value; }
        }

        public byte Id
        {
            get { return this._id; }
        }
    }
}
