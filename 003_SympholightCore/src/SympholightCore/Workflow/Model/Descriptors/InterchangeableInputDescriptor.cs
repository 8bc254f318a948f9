/*
 * Pairs a data port descriptor with a property descriptor that share one identifier, so a block
 * input can be created either as a port or as a property. The constructor stores both and throws
 * DataException if their identifiers differ. It then takes the display name from the port or the
 * property according to the initial type, while the identifier is the same either way.
 * CreateDesignTimeInterchangeableInput builds whichever form its type argument asks for,
 * independent of InitialType.
 */
using System.Data;

namespace SympholightCore.Workflow.Model.Descriptors;

public sealed class InterchangeableInputDescriptor
{
    private readonly string _identifier;

    private readonly string _displayName;

    private readonly InterchangeableInputType _initialType;

    private readonly DataPortDescriptor _portDescriptor;

    private readonly BlockPropertyDescriptor _propertyDescriptor;

    public string Identifier => _identifier;

    public string DisplayName => _displayName;

    public InterchangeableInputType InitialType => _initialType;

    public DataPortDescriptor PortDescriptor => _portDescriptor;

    public BlockPropertyDescriptor PropertyDescriptor => _propertyDescriptor;

    public InterchangeableInputDescriptor(DataPortDescriptor portDescriptor, BlockPropertyDescriptor propertyDescriptor, InterchangeableInputType initialType)
    {
        // Both descriptors are stored before the identifier check because the check reads them
        // through the properties; a null descriptor makes the check throw NullReferenceException.
        _portDescriptor = portDescriptor;
        _propertyDescriptor = propertyDescriptor;
        if (!PortDescriptor.Identifier.Equals(PropertyDescriptor.Identifier))
        {
            throw new DataException(A.OPS.K(10790));
        }
        _initialType = initialType;
        if (InitialType == InterchangeableInputType.Port)
        {
            _identifier = PortDescriptor.Identifier;
            _displayName = PortDescriptor.DisplayName;
        }
        else
        {
            _identifier = PropertyDescriptor.Identifier;
            _displayName = PropertyDescriptor.DisplayName;
        }
    }

    public IDesignTimeInterchangeableInput CreateDesignTimeInterchangeableInput(IDesignTimeBlock owner, InterchangeableInputType type)
    {
        if (type == InterchangeableInputType.Port)
        {
            return new DesignTimeInterchangeableInput(owner, this, PortDescriptor.CreateDesignTimePort(owner));
        }
        return new DesignTimeInterchangeableInput(owner, this, PropertyDescriptor.CreateDesignTimeInstance(owner));
    }
}
