namespace SympholightCore.Workflow.Model
{
  using System;

  /// <summary>
  /// A <see cref="PortAttribute"/> specifying how a port behaves when resuming after a pause.
  /// </summary>
  public class ResumeAfterPauseBehaviorPortAttribute : PortAttribute
  {
    private ResumeAfterPauseBehavior valueBehavior;
    private static readonly int attributeId;

    static ResumeAfterPauseBehaviorPortAttribute()
    {
      // Registers at first use so the base constructor check passes.
      ResumeAfterPauseBehaviorPortAttribute.attributeId = RegisterAttributeType(typeof(ResumeAfterPauseBehaviorPortAttribute));
    }

    /// <summary>
    /// Constructs a new <see cref="ResumeAfterPauseBehaviorPortAttribute"/> object.
    /// </summary>
    /// <param name="resumeAfterPauseBehavior">How the port behaves when resuming after a pause.</param>
    public ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior resumeAfterPauseBehavior)
    {
      this.valueBehavior = resumeAfterPauseBehavior;
    }

    /// <summary>
    /// Gets/sets how the port behaves when resuming after a pause.
    /// </summary>
    public ResumeAfterPauseBehavior ResumeAfterPauseBehavior
    {
      get { return this.valueBehavior; }
      set
      {
        // The event fires only on an actual change, so assigning the same behavior is silent.
        if (value != this.valueBehavior)
        {
          this.valueBehavior = value;
          this.FireAttributeChanged();
        }
      }
    }

    /// <summary>
    /// Gets the unique id of this type of attribute.
    /// </summary>
    public static int AttributeID { get { return ResumeAfterPauseBehaviorPortAttribute.attributeId; } }

    /// <inheritdoc />
    public override int ID
    {
      get { return ResumeAfterPauseBehaviorPortAttribute.AttributeID; }
    }

    /// <inheritdoc />
    public override object Value 
    {
      get { return this.valueBehavior; }
      // The cast throws unless value is a boxed ResumeAfterPauseBehavior or its underlying integer
      // type.
      set { this.ResumeAfterPauseBehavior = (ResumeAfterPauseBehavior)value; }
    }

    /// <inheritdoc />
    public override string ValueText
    {
        get { return this.valueBehavior.ToString(); }
        // Parses the enum member name written by the getter; a numeric string is also accepted,
        // and unknown names throw.
        set { this.ResumeAfterPauseBehavior = (ResumeAfterPauseBehavior)Enum.Parse(typeof(ResumeAfterPauseBehavior), value); }
    }

    /// <inheritdoc />
    public override IPortAttribute Clone()
    {
      // The copy has no event subscribers.
      return new ResumeAfterPauseBehaviorPortAttribute(this.valueBehavior);
    }
  }
}
