/*
 * Base for port descriptors, holding a port's identifier, display name, direction, class and
 * category together with a sparse table of attributes indexed by attribute ID. AddAttributes fills
 * that table and grows it as needed, HasAttribute and GetAttribute read single slots, and
 * Attributes hands out cloned copies. Subclasses supply the design-time port and the runtime port
 * built from those attributes.
 */
using System;
using SympholightCore.Workflow.Engine;

namespace SympholightCore.Workflow.Model.Descriptors;

public abstract class PortDescriptor : IPortDescriptor
{
    private readonly string _identifier;

    private readonly string _displayName;

    /// <summary>
    /// Slot i holds the attribute whose ID is i, or null. This is the only non-readonly field,
    /// because AddAttributes may replace the array when it grows.
    /// </summary>
    private IPortAttribute[] _attributes;

    private readonly PortDirection _direction;

    private readonly PortClass _classType;

    private readonly string _category;

    public string Identifier => _identifier;

    public string DisplayName => _displayName;

    public PortDirection Direction => _direction;

    public PortClass PortClass => _classType;

    public string Category => _category;

    /// <summary>
    /// Order of the port within its sort category, and the category; ports sort by category first.
    /// </summary>
    public int SortRanking { get; set; }

    public int SortCategory { get; set; }

    /// <summary>
    /// Identifier of the device's own port that this port stands for, or null.
    /// </summary>
    public string InternalUuid { get; protected set; }

    public IPortAttribute[] Attributes
    {
        get
        {
            // Returns a new array of the same length, filled with each attribute's Clone() result
            // and with empty slots left null, so writing into the returned array leaves the stored
            // table unchanged.
            IPortAttribute[] array = new IPortAttribute[_attributes.Length];
            for (int i = 0; i < _attributes.Length; i++)
            {
                array[i] = _attributes[i]?.Clone();
            }
            return array;
        }
    }

    internal abstract RuntimePort CreateRuntimePortInstance(RuntimeBlock owner, IPortAttribute[] attributes);

    public abstract IDesignTimePort CreateDesignTimePort(IDesignTimeBlock owner);

    protected PortDescriptor(string identifier, string displayName, PortDirection direction, PortClass portClass, string category)
    {
        _identifier = identifier;
        _displayName = displayName;
        _direction = direction;
        _classType = portClass;
        _category = category;
        _attributes = new IPortAttribute[0];
    }

    public bool HasAttribute(int id)
    {
        // An ID at or beyond the table length means the attribute was never added, so this returns
        // false rather than raising an index error; id is expected to be non-negative.
        if (id < _attributes.Length)
        {
            return _attributes[id] != null;
        }
        return false;
    }

    public IPortAttribute GetAttribute(int id)
    {
        if (id < _attributes.Length)
        {
            return _attributes[id];
        }
        return null;
    }

    public IPortDescriptor AddAttributes(params IPortAttribute[] attributes)
    {
        // Example: IDs 2 and 5 make num 6, so a table of length 3 grows to 6, while a longer table
        // is never shrunk.
        int num = 0;
        for (int i = 0; i < attributes.Length; i++)
        {
            IPortAttribute portAttribute = attributes[i];
            if (portAttribute.ID >= num)
            {
                num = portAttribute.ID + 1;
            }
        }
        if (_attributes.Length < num)
        {
            Array.Resize(ref _attributes, num);
        }
        for (int j = 0; j < attributes.Length; j++)
        {
            IPortAttribute portAttribute2 = attributes[j];
            // Each attribute goes into the slot of its ID, and a later attribute with a repeated
            // ID replaces the earlier one; returning this lets calls be chained.
            _attributes[portAttribute2.ID] = portAttribute2;
        }
        return this;
    }
}
