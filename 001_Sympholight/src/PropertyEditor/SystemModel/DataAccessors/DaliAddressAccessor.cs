namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    using System.ComponentModel;
    using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
    using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
    using Torverex.Devices.Interfaces.Dali.Topology;
    using Sympholight.Commands;
    using Sympholight.Commands.Devices;

    /// <summary>
    /// DataAccessor for Dali addresses. 
    /// </summary>
    public class DaliAddressAccessor : DevicePropertyDataAccessor
    {
        /// <summary>
        /// The bus line interface.
        /// </summary>
        private readonly Torverex.Devices.Contracts.Internal.Configuration.IBusInterface _busLineInterface;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DaliAddressAccessor" /> class.
        /// </summary>
        /// <param name="target"> The bus interface holding the Dali device address. </param>
        /// <param name="desc"> The descriptor representing the property on the target object. </param>
        /// <param name="category"> The category of this value. </param>
        /// <param name="undoRedoManager"> The undo redo manager or null. </param>
        /// <param name="displayName"> The displayname (Defaults to descriptor.name). </param>
        /// <param name="isMergeable"> true if this propertydata acceessor supports property merging. </param>
        /// <param name="description">The description to display in the property grid.
        /// This is used to inject a static description not coming from the descriptor.</param>
        public DaliAddressAccessor(Torverex.Devices.Contracts.Internal.Configuration.IBusInterface target, PropertyDescriptor desc, string category,
            ICommandManager undoRedoManager, string displayName, bool isMergeable = true, string description = null)
            : base(target, desc, category, undoRedoManager, displayName, isMergeable, false, null, description)
        {
            _busLineInterface = target;
        }

        /// <summary>
        /// Only the short address part of the device address attribute is edited here.
        /// </summary>
        protected override System.Type ValueTypeInternal => typeof(int);

        protected override object ValueInternal
        {
            get => (int)((IAttributedElement)_busLineInterface).GetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress).ShortAddress;

            set
            {
                // Here value and ValueInternal are compared as boxed objects by reference, not by
                // number.
                if ((value != ValueInternal) && (value is int))
                {
                    var v = (int)value;
                    // Values are clamped to the range 0 to 63, for example 70 becomes 63 and -5
                    // becomes 0.
                    if (v < 0)
                    {
                        v = 0;
                    }

                    if (v > 63)
                    {
                        v = 63;
                    }
                    
                    // The attribute value object is fetched and its short address changed before
                    // the command is recorded, so the command receives the updated value.
                    var attrValue = ((IAttributedElement) _busLineInterface).GetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress);
                    attrValue.ShortAddress = (byte)v;

                    // The null focus delegate means no focus change happens when this command
                    // runs, is undone or is redone.
                    UndoRedoManager.RecordCommand(
                        new ChangeAttributeCommand(
                            attrValue,
                            ((IAttributedElement) _busLineInterface).GetAttribute(DaliLineInputBusInterface.AttributeDeviceAddress), null
                                , false));
                }
            }
        }
    }
}
