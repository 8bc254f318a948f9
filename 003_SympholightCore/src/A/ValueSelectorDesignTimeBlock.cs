/*
 * Models, at design time, a workflow block that selects among values of a chosen type. The block
 * reshapes its ports and properties whenever that type or the value count changes. It copies its
 * base ports and properties at construction and rebuilds from those copies on each change. A
 * Boolean type gives fixed True and False event inputs, while String and Double types give a
 * count-driven list of value properties, each paired with an event input named after it, plus one
 * typed output. Every port swap goes through ReplacePorts, which carries connections and signal
 * flags from old ports over to new ports with the same identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    internal class ValueSelectorDesignTimeBlock : DesignTimeBlock
    {
        /// <summary>
        /// Ports present right after the base constructor, before any value-dependent port is
        /// added; every rebuild starts from a copy of this list.
        /// </summary>
        readonly List<IDesignTimePort> basePorts;
        /// <summary>
        /// Properties present right after the base constructor; rebuilt property lists are this
        /// list, then the count property, then valueProperties.
        /// </summary>
        readonly List<IDesignTimeBlockProperty> baseProperties;
        /// <summary>
        /// Event inputs for the current String or Double values, kept in step with valueProperties
        /// so that entry i of each belongs to value index i; the shrink branch of UpdateValueInputs
        /// trims both at the same position and relies on this.
        /// </summary>
        readonly List<IDesignTimePort> valuePorts = new List<IDesignTimePort>();
        readonly List<IDesignTimeBlockProperty> valueProperties = new List<IDesignTimeBlockProperty>();
        public ValueSelectorDesignTimeBlock
        (
            IDesignTimeWorkflowModel owner, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, IndexedPropertyBlockDescriptors.Definition, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, 80d){
// The copies must be taken before ApplyValueType runs, or the generated value ports and properties
// would become part of the base set and be duplicated on every rebuild.
basePorts = new List<IDesignTimePort>(Ports);
baseProperties = new List<IDesignTimeBlockProperty>(Properties);
StringDesignTimeBlockProperty valueTypeProperty = (StringDesignTimeBlockProperty)GetProperty<string, string>(IndexedPropertyBlockDescriptors.TypeProperty);
// Restricts the type choice to Boolean, String and Double, which are the only types ApplyValueType
// and UpdateValueInputs handle.
valueTypeProperty.UpdateAvailableValues(new[] { BoolBlockDataType.Instance.Name, StringBlockDataType.Instance.Name, SympholightCore.Content.Workflow.DoubleDataType.Instance.Name });
// The type can't be cleared, so ApplyValueType always has a value to branch on.
valueTypeProperty.CanUnsetValue = false;
ApplyValueType(valueTypeProperty);
        }
        protected override void OnPropertyChanged
        (
            IDesignTimeBlockProperty property){
base.OnPropertyChanged(property);
if(property.Descriptor == IndexedPropertyBlockDescriptors.TypeProperty){
ApplyValueType(property as StringDesignTimeBlockProperty);
return;
}
if(property.Descriptor == IndexedPropertyBlockDescriptors.CountProperty){
// The count is stored as a long and narrowed to int for list sizes and indices.
int count= (int)((IDesignTimeBlockProperty<long>)property).Value;
string valueType= GetPropertyValue<string, string>(IndexedPropertyBlockDescriptors.TypeProperty);
UpdateValueInputs(count, valueType);
return;
}
// Editing a single value property renames its paired event input, found through the secondary key
// for the same index, so the port label follows the value's text.
if(IndexedPropertyBlockDescriptors.IsPropertyKey(property.Identifier)){
int index= IndexedPropertyBlockDescriptors.ParseIndex(property.Identifier);
// A negative parsed index is skipped and no port lookup is attempted.
if(index >= 0){
IDesignTimePort port= GetPort(IndexedPropertyBlockDescriptors.GetSecondaryKey(index));
if(port != null){
port.DisplayName = GetPortDisplayName(property);
}
}
}
        }
        private void UpdateValueInputs(int count, string valueType)
        {
            // Rejects non-positive counts before any list or port is touched, so a failed call
            // leaves the block unchanged.
            if (count <= 0){
                throw new ArgumentOutOfRangeException(OPS.K(66056));
            }
            List<IDesignTimePort> ports = new List<IDesignTimePort>(basePorts);
            List<IDesignTimeBlockProperty> properties;
            // Shrinking removes only the tail. For example, going from 5 values to 3 gives
            // removeCount 2 and removeIndex 3, so indices 3 and 4 are dropped and the existing 0
            // to 2 keep their edited values and connections.
            if (valueProperties.Count > count){
                int removeCount = valueProperties.Count - count;
                int removeIndex = valueProperties.Count - removeCount;
                valueProperties.RemoveRange(removeIndex, removeCount);
                valuePorts.RemoveRange(removeIndex, removeCount);
                // The typed output port is recreated on every call because `ports` starts again
                // from basePorts; ReplacePorts later moves the old output's connections onto it by
                // identifier.
                if (string.Equals(SympholightCore.Content.Workflow.DoubleDataType.Instance.Name, valueType, StringComparison.Ordinal)){
                    ports.AddRange(CreateDesignTimePorts(new List<IPortDescriptor> { new DoublePortDescriptor(OPS.K(66067), OPS.K(54904), PortDirection.Out, AllowedPortModes.Both, null, 1, 1) }));
                }
                else if (string.Equals(StringBlockDataType.Instance.Name, valueType, StringComparison.Ordinal)){
                    ports.AddRange(CreateDesignTimePorts(new List<IPortDescriptor> { new StringPortDescriptor(OPS.K(66067), OPS.K(54904), PortDirection.Out, AllowedPortModes.Both, null, 1, 1) }));
                }
            }
            else{
                // Growing appends only the missing indices. When the count is unchanged, addCount
                // is 0, so nothing is added but the output port is still rebuilt.
                int addCount = count - valueProperties.Count;
                int startIndex = valueProperties.Count;
                IList<IDesignTimeBlockProperty> newProperties = new List<IDesignTimeBlockProperty>();
                if (string.Equals(SympholightCore.Content.Workflow.DoubleDataType.Instance.Name, valueType, StringComparison.Ordinal)){
                    newProperties = CreateNumberValueProperties(addCount, startIndex);
                    ports.AddRange(CreateDesignTimePorts(new List<IPortDescriptor> { new DoublePortDescriptor(OPS.K(66067), OPS.K(54904), PortDirection.Out, AllowedPortModes.Both, null, 1, 1) }));
                }
                else if (string.Equals(StringBlockDataType.Instance.Name, valueType, StringComparison.Ordinal)){
                    newProperties = CreateStringValueProperties(addCount, startIndex);
                    ports.AddRange(CreateDesignTimePorts(new List<IPortDescriptor> { new StringPortDescriptor(OPS.K(66067), OPS.K(54904), PortDirection.Out, AllowedPortModes.Both, null, 1, 1) }));
                }
                valueProperties.AddRange(newProperties);
                string[] portNames = new string[newProperties.Count];
                for (int i = 0; i < newProperties.Count; i++){
                    portNames[i] = GetPortDisplayName(newProperties[i]);
                }
                // New event inputs start at startIndex so their secondary keys match the indices
                // of the value properties just created.
                valuePorts.AddRange(CreateEventInPorts(startIndex, portNames));
            }
            properties = new List<IDesignTimeBlockProperty>(baseProperties);
            properties.Add(GetProperty<long, long>(IndexedPropertyBlockDescriptors.CountProperty));
            properties.AddRange(valueProperties);
            // The count property is fetched again and placed between the base and value
            // properties, which keeps a fixed property order regardless of how the list changed.
            SetProperties(properties);
            ports.AddRange(valuePorts);
            ReplacePorts(ports);
        }
        /// <summary>
        /// Labels a port with the property's current value, falling back to the property's display
        /// name when the value text is empty.
        /// </summary>
        private static string GetPortDisplayName(IDesignTimeBlockProperty property){
            string value = property.Value.ToString();
            if (string.IsNullOrEmpty(value)){
                return property.DisplayName;
            }
            return value;
        }
        private IList<IDesignTimeBlockProperty> CreateStringValueProperties(int count, int startIndex){
            List<IDesignTimeBlockProperty> properties = new List<IDesignTimeBlockProperty>(count);
            for (int i = 0; i < count; i++){
                int index = startIndex + i;
                // Default text repeats one letter: index 0 gives "A", 25 gives "Z", 26 gives "AA",
                // 27 gives "BB" and 52 gives "AAA".
                string defaultValue = new string((char)('A' + index % 26), index / 26 + 1);
                properties.Add(IndexedPropertyBlockDescriptors.CreateProperty(index, this, defaultValue, null));
            }
            return properties;
        }
        private IList<IDesignTimeBlockProperty> CreateNumberValueProperties(int count, int startIndex){
            List<IDesignTimeBlockProperty> properties = new List<IDesignTimeBlockProperty>(count);
            for (int i = 0; i < count; i++){
                int index = startIndex + i;
                // Default numbers count from 1, so index 0 defaults to 1.0 and index 4 to 5.0.
                properties.Add(IndexedPropertyBlockDescriptors.CreateProperty(index, this, (double)(index + 1), null));
            }
            return properties;
        }
        private void ApplyValueType(StringDesignTimeBlockProperty valueTypeProperty){
            if (valueTypeProperty == null){
                throw new ArgumentNullException(OPS.K(66080));
            }
            // All value ports and properties are discarded before branching. This makes
            // UpdateValueInputs below take its grow branch from index 0 and rebuild every value
            // for the new type, instead of reusing values of the old type.
            valuePorts.Clear();
            RemoveValueProperties();
            List<IDesignTimePort> ports;
            if (string.Equals(BoolBlockDataType.Instance.Name, valueTypeProperty.Value, StringComparison.Ordinal)){
                // The Boolean mode has no count; its two inputs use secondary keys 0 and 1, and
                // they are not tracked in valuePorts.
                RemoveCountProperty();
                ports = new List<IDesignTimePort>(basePorts);
                ports.AddRange(CreateEventInPorts(0, bool.TrueString, bool.FalseString));
                ports.AddRange(CreateDesignTimePorts(new List<IPortDescriptor> { new BoolPortDescriptor(OPS.K(66067), OPS.K(54904), PortDirection.Out, AllowedPortModes.Both, null, 1, 1) }));
                ReplacePorts(ports);
                return;
            }
            // Switching back from Boolean must recreate the count property before its value is
            // read on the next line.
            EnsureCountProperty();
            int count = (int)GetPropertyValue<long, long>(IndexedPropertyBlockDescriptors.CountProperty);
            UpdateValueInputs(count, valueTypeProperty.Value);
        }
        private void RemoveValueProperties(){
            RemoveProperties(valueProperties);
            valueProperties.Clear();
        }
        private void EnsureCountProperty(){
            // Adds a fresh count property from its descriptor only when none exists, appending it
            // after the current properties.
            if (GetProperty<long, long>(IndexedPropertyBlockDescriptors.CountProperty) == null){
                List<IDesignTimeBlockProperty> properties = new List<IDesignTimeBlockProperty>(Properties);
                properties.AddRange(CreateDesignTimeProperties(new List<BlockPropertyDescriptor> { IndexedPropertyBlockDescriptors.CountProperty }));
                SetProperties(properties);
            }
        }
        private void RemoveCountProperty(){
            IDesignTimeBlockProperty countProperty = Properties.FirstOrDefault(p => p.Descriptor == IndexedPropertyBlockDescriptors.CountProperty);
            if (countProperty != null){
                RemoveProperties(new List<IDesignTimeBlockProperty> { countProperty });
                valueProperties.Clear();
            }
        }
        /// <summary>
        /// Each name gets the secondary key of its consecutive index. For example, startIndex 3
        /// with names x and y gives keys for 3 and 4.
        /// </summary>
        private IList<IDesignTimePort> CreateEventInPorts(int startIndex, params string[] names){
            if (startIndex < 0){
                throw new ArgumentOutOfRangeException(OPS.K(66097));
            }
            List<IPortDescriptor> descriptors = new List<IPortDescriptor>(names.Length);
            int offset = 0;
            foreach (string name in names){
                descriptors.Add(new EventInPortDescriptor(IndexedPropertyBlockDescriptors.GetSecondaryKey(startIndex + offset++), name, null));
            }
            return CreateDesignTimePorts(descriptors);
        }
        private void ReplacePorts(
            IList<IDesignTimePort> newPorts){
// Ports that are the same instance as a current port, such as the base ports, keep their own state
// and are skipped. Only freshly created ports take over the saved port, signal flags and
// connections of the current port with the same identifier.
List<PersistentWorkflowPort> savedPorts = new List<PersistentWorkflowPort>();
List<PersistentWorkflowSignalFlag> savedSignalFlags = new List<PersistentWorkflowSignalFlag>();
List<PersistentWorkflowConnection> savedConnections = new List<PersistentWorkflowConnection>();
foreach(IDesignTimePort newPort in newPorts){
if(!Ports.Contains(newPort)){
IDesignTimePort oldPort = FindPortByIdentifier(newPort.Identifier);
if(oldPort != null){
savedPorts.Add(PersistentModelWriter.SavePersistentPort(oldPort));
foreach(Guid signalFlagId in oldPort.SignalFlags){
ISignalFlag signalFlag = oldPort.GetSignalFlag(signalFlagId);
if(signalFlag != null){
savedSignalFlags.Add(PersistentModelWriter.SavePersistentSignalFlag(signalFlag));
}
}
if(oldPort.IsConnected){
foreach(IDesignTimeConnection connection in oldPort.Connections){
savedConnections.Add(PersistentModelWriter.SavePersistentConnection(connection));
}
}
}
}
}
// The snapshots above are taken while the old ports are still in place, before this call installs
// the new list.
SetPorts(newPorts);
// Only signal flags the owner no longer knows are reloaded, so flags still present are not
// duplicated.
foreach(PersistentWorkflowSignalFlag savedSignalFlag in savedSignalFlags.Where(IsSignalFlagMissing)){
PersistentModelReader.LoadPersistentSignalFlag(Owner,savedSignalFlag,new List<IDesignTimePort>());
}
foreach(PersistentWorkflowConnection savedConnection in savedConnections){
// An empty signal flag id marks a direct wire, which is rebuilt with Connect; other entries are
// restored by registering both ends with the flag.
if(savedConnection.SignalFlagId == Guid.Empty){
IDesignTimeBlock outBlock = Owner.FindBlockByBlockId(savedConnection.OutBlockId);
IDesignTimePort outPort = outBlock.FindPortByIdentifier(savedConnection.OutPortIdentifier);
IDesignTimeBlock inBlock = Owner.FindBlockByBlockId(savedConnection.InBlockId);
IDesignTimePort inPort = inBlock != null ? inBlock.FindPortByIdentifier(savedConnection.InPortIdentifier) : null;
// A connection is restored only if both ends are found again and the pair still passes
// CheckConnect. This drops wires to a port whose type changed, such as the output after a String
// to Double switch.
if(outPort != null && inPort != null && outPort.CheckConnect(inPort) == Connectable.Yes){
IDesignTimeConnection connection = outPort.Connect(inPort);
if(connection != null && savedConnection.Color != null){
connection.Color = new Torverex.Scripting.Compatibility.ProPhotoColor(savedConnection.Color);
}
}
}
else{
ISignalFlag signalFlag = Owner.GetSignalFlag(savedConnection.SignalFlagId);
if(signalFlag != null){
IDesignTimeBlock outBlock = Owner.FindBlockByBlockId(savedConnection.OutBlockId);
IDesignTimePort outPort = outBlock != null ? outBlock.FindPortByIdentifier(savedConnection.OutPortIdentifier) : null;
IDesignTimeBlock inBlock = Owner.FindBlockByBlockId(savedConnection.InBlockId);
IDesignTimePort inPort = inBlock != null ? inBlock.FindPortByIdentifier(savedConnection.InPortIdentifier) : null;
if(outPort != null && inPort != null && outPort.CheckConnect(inPort) == Connectable.Yes){
if(!signalFlag.Ports.Contains(outPort)){
signalFlag.AddPort(outPort);
}
if(!outPort.SignalFlags.Contains(savedConnection.SignalFlagId)){
outPort.AddSignalFlag(savedConnection.SignalFlagId);
}
if(!inPort.SignalFlags.Contains(savedConnection.SignalFlagId)){
inPort.AddSignalFlag(savedConnection.SignalFlagId);
}
}
}
}
}
// An output that took over signal flags but has no connection after the passes above gets
// re-attached to its first saved flag. The port lookup uses an identifier that came from newPorts,
// so it finds the newly installed port.
foreach(PersistentWorkflowPort savedPort in savedPorts){
IDesignTimePort port = FindPortByIdentifier(savedPort.Identifier);
if(port.Direction == PortDirection.Out){
List<Guid> signalFlagIds = savedPort.SignalFlags;
if(signalFlagIds != null && signalFlagIds.Count > 0 && !port.IsConnected){
ISignalFlag signalFlag = Owner.GetSignalFlag(savedPort.SignalFlags[0]);
if(!signalFlag.Ports.Contains(port)){
signalFlag.AddPort(port);
}
if(!port.SignalFlags.Contains(savedPort.SignalFlags[0])){
port.AddSignalFlag(savedPort.SignalFlags[0]);
}
}
}
}
        }
        private bool IsSignalFlagMissing(
            PersistentWorkflowSignalFlag signalFlag){
return Owner.GetSignalFlag(signalFlag.Id) == null;
        }
    }
    /// <summary>
    /// Singleton factory that builds ValueSelectorDesignTimeBlock instances from the
    /// indexed-property block definition.
    /// </summary>
    internal sealed class ValueSelectorDesignTimeBlockFactory : DesignTimeBlockFactory
    {
        private ValueSelectorDesignTimeBlockFactory() :base(
IndexedPropertyBlockDescriptors.Definition,hierarchyElement){
        }
        /// <summary>
        /// This field must stay above Instance: static fields initialize in text order, and the
        /// private constructor reads hierarchyElement when Instance is created.
        /// </summary>
        private static readonly HierarchyElement hierarchyElement= new HierarchyElement(OPS.K(58658),OPS.K(66027),30,6,string.Empty,OPS.K(66110),true,true,false);
        public static ValueSelectorDesignTimeBlockFactory Instance=new ValueSelectorDesignTimeBlockFactory();
        public override bool CreatesInstanceBasedBlocks {
            get{
                return false;
            }
        }
        /// <summary>
        /// The name argument is not passed on; the block takes its identity from the definition
        /// used in its constructor.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(
            IDesignTimeWorkflowModel workflowModel,string name,double x,double y,Guid tabView,Guid blockId,WorkflowScheduleModes scheduleMode,Guid scheduleInstance)
        {
            return new ValueSelectorDesignTimeBlock(workflowModel, x, y, tabView, blockId, scheduleMode, scheduleInstance);
        }
    }
}
