namespace SympholightCore.Workflow.Model
{
  using System;

  /// <summary>
  /// A <see cref="PortAttribute"/> indicating whether to hide a port from the user.
  /// </summary>
  public class PortHiddenAttribute : PortAttribute
  {
    private bool hidden;
    private static readonly int attributeId;

    static PortHiddenAttribute()
    {
      // Runs before the first instance is built, which satisfies the registration check in the
      // base constructor.
      PortHiddenAttribute.attributeId = RegisterAttributeType(typeof(PortHiddenAttribute));
    }

    /// <summary>
    /// Constructs a new <see cref="PortHiddenAttribute"/> object.
    /// </summary>
    /// <param name="hidden">Whether the port is hidden from the user.</param>
    public PortHiddenAttribute(bool hidden)
    {
      this.hidden = hidden;
    }

    /// <summary>
    /// Gets/sets whether/not the port is hidden from the user.
    /// </summary>
    public bool Hidden
    {
      get { return this.hidden; }
      set
      {
        // The event fires only on an actual change, so assigning the same value is silent.
        if (value != this.hidden)
        {
          this.hidden = value;
          this.FireAttributeChanged();
        }
      }
    }

    /// <summary>
    /// Gets the unique id of this type of attribute.
    /// </summary>
    public static int AttributeID { get { return PortHiddenAttribute.attributeId; } }

    /// <inheritdoc />
    public override int ID
    {
      get { return PortHiddenAttribute.AttributeID; }
    }

    /// <inheritdoc />
    public override object Value 
    {
      get { return this.hidden; }
      // The cast throws for anything other than a boxed bool.
      set { this.Hidden = (bool)value; }
    }

    /// <inheritdoc />
    public override string ValueText
    {
        get { return this.hidden.ToString(); }
        // Accepts "True" or "False" in any case, as written by the getter; other text throws a
        // FormatException.
        set { this.Hidden = Boolean.Parse(value); }
    }

    /// <inheritdoc />
    public override IPortAttribute Clone()
    {
      // The copy has no event subscribers.
      return new PortHiddenAttribute(this.hidden);
    }
  }
}
