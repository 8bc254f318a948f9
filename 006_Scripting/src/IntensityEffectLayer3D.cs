/*
 * Wraps one scripting-engine runtime content object as a typed 3D intensity effect layer. The
 * constructor looks up seven named runtime properties once, and each accessor then reads or writes
 * that property's Value with a cast to the declared type. Values are never cached, so changes made
 * to the runtime object elsewhere show up on the next read. PropertyAnimations converts both ways
 * between the engine's list of runtime content objects and an array of IPropertyKeyframing
 * wrappers.
 */
namespace Scripting
{
  public class IntensityEffectLayer3D : IIntensityEffectLayer3D
  {
    readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

    #region Runtime properties

    readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
    readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
    readonly Torverex.Content.Model.RuntimeProperty _propertyEffect;
    readonly Torverex.Content.Model.RuntimeProperty _propertyStart;
    readonly Torverex.Content.Model.RuntimeProperty _propertyLength;
    readonly Torverex.Content.Model.RuntimeProperty _propertyIsEnabled;
    readonly Torverex.Content.Model.RuntimeProperty _propertyPropertyAnimations;
    
    #endregion

    #region Constructor
    // --------------------------------------------------
    /// <summary>
    /// Initialized the new instance.
    /// </summary>
    /// <param name="runtimeContentObject">The underlying Runtime Content Object in the scripting engine.</param>
    // --------------------------------------------------
    public IntensityEffectLayer3D(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;

      // The accessors dereference these fields without checks, so each identifier must name a
      // property that the wrapped object has.
      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
      _propertyStart = _runtimeContentObject.FindPropertyByIdentifier("Start");
      _propertyLength = _runtimeContentObject.FindPropertyByIdentifier("Length");
      _propertyIsEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsEnabled");
      _propertyPropertyAnimations = _runtimeContentObject.FindPropertyByIdentifier("PropertyAnimations");
    }
    #endregion
    
    /// <summary>
    /// Gets the underlying Runtime Content Object in the scripting engine.
    /// </summary>
    public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
    {
      get { return _runtimeContentObject; }
    }

    #region Public properties
    
    /// <summary>
    /// Gets the inner value.
    /// </summary>
    public string Identifier
    {
      get { return (string)_propertyIdentifier.Value; }
    }
    
    /// <summary>
    /// Gets the inner value.
    /// </summary>
    public string DisplayName
    {
      get { return (string)_propertyDisplayName.Value; }
    }
      
    /// <summary>
    /// Gets or sets effect.
    /// </summary>
    public Torverex.Content.Model.RuntimeContentObject Effect
    {
      get { return (Torverex.Content.Model.RuntimeContentObject)_propertyEffect.Value; }
      set { _propertyEffect.Value = (object)value; }
    }
    
    /// <summary>
    /// Gets or sets start.
    /// </summary>
      public long Start
      {
          // This is an unboxing cast, so the stored value must be a boxed long exactly; a boxed
          // int or a null throws InvalidCastException or NullReferenceException. Length and
          // IsEnabled follow the same rule for long and bool.
          get { return (long)_propertyStart.Value; }
          set { _propertyStart.Value = (object)value; }
      }
    
    /// <summary>
    /// Gets or sets length.
    /// </summary>
      public long Length
      {
          get { return (long)_propertyLength.Value; }
          set { _propertyLength.Value = (object)value; }
      }
    
    /// <summary>
    /// Gets or sets isEnabled.
    /// </summary>
      public bool IsEnabled
      {
          get { return (bool)_propertyIsEnabled.Value; }
          set { _propertyIsEnabled.Value = (object)value; }
      }
    
    /// <summary>
    /// Gets or sets propertyAnimations.
    /// </summary>
    public IPropertyKeyframing[] PropertyAnimations
    {
      get
      {
        // A null stored list gives a null result, not an empty array.
        if(_propertyPropertyAnimations.Value == null)
          return null;
    
        var scriptArray = (System.Collections.Generic.IList<Torverex.Content.Model.RuntimeContentObject>)_propertyPropertyAnimations.Value;
        if(scriptArray == null)
          return null;
    
        // The result keeps the engine list's length and order. A slot stays null when the item's
        // content class identifier is not in ScriptClassesInfo.BaseClasses or no wrapper type is
        // created; for example, three items with an unrecognized second one give [w0, null, w2].
        var clientArray = new IPropertyKeyframing[scriptArray.Count];
        for(var a = 0; a < scriptArray.Count; a++)
        {
            var o = scriptArray[a];
            if(ScriptClassesInfo.BaseClasses.Contains(o.Type.ContentClass.Identifier))
            {
              // A new wrapper is created on every read, so two reads return distinct wrapper
              // instances around the same runtime objects.
              var type = System.Type.GetType("Torverex.Content.Model." + o.Type.Identifier, false);
              if(type != null)
                clientArray[a] = System.Activator.CreateInstance(type, new object[] { o }) as IPropertyKeyframing;
            }
        }
        // The array is built fresh on each read, so replacing its elements does not change the
        // engine; assign the property to write back.
        return clientArray;
      }
      set
      {
        if (value == null)
          _propertyPropertyAnimations.Value = null;
        else
        {
          // Each element is unwrapped to its runtime content object by index, and null elements
          // stay null, so the stored list has the same length as the array passed in.
          var scriptArray = new Torverex.Content.Model.RuntimeContentObject[value.Length];
          for(var a = 0; a < scriptArray.Length; a++)
            scriptArray[a] = (value[a] != null) ? value[a].GetRuntimeContentObject() : null;
          // The stored list is replaced as a whole rather than merged with the previous one.
          _propertyPropertyAnimations.Value = scriptArray;
        }
      }
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Gets the underlying Runtime Content Object in the scripting engine.
    /// </summary>
    /// <returns>The resulted Runtime Content Object in the scripting engine.</returns>
    public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
    {
      return _runtimeContentObject;
    }
    #endregion
  }
}
