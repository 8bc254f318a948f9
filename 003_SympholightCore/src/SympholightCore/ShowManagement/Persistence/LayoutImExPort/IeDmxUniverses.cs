using System;
using System.Linq;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  /// <summary>
  /// The DMX universes of an export, each ID once.
  /// </summary>
  [Serializable]
  [XmlType("DmxUniverses")]
  public class IeDmxUniverses : IeItemList<IeDmxUniverse>
  {
    public IeDmxUniverses()
      : this(null)
    {
    }

    public IeDmxUniverses(IIeItem parent)
      : base(parent, "DmxUniverses")
    {
    }

    public bool IsUniverseIdInUse(Guid id)
    {
      return this.Any(universe => universe.Id == id);
    }

    /// <summary>
    /// Returns the universe with <paramref name="id"/>, creating and adding it when missing.
    /// </summary>
    public IeDmxUniverse CheckAndCreateIfNotExistsUniverse(Guid id, int universeNo, string name)
    {
      IeDmxUniverse universe = this.FirstOrDefault(u => u.Id == id);
      if (universe == null)
      {
        universe = new IeDmxUniverse(this, id, universeNo, name);
        Add(universe);
      }

      return universe;
    }

    /// <summary>
    /// A universe whose ID is in the list already is not added again.
    /// </summary>
    public override void Add(IeDmxUniverse item)
    {
      if (item == null || Contains(item) || IsUniverseIdInUse(item.Id))
        return;
      base.Add(item);
    }

    public override IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeDmxUniverses(parent);
    }
  }
}
