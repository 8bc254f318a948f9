/*
 * Wraps a project-level content object for scripts, caching each property handle once in the
 * constructor and reading or writing its Value on every access. Most members are plain casts.
 * PostRenderSteps converts between a list of raw content objects and wrapper instances created by
 * type name; it keeps positions and leaves null wherever no wrapper is made.
 */
namespace Scripting
{
public class ProjectInformation : IProjectInformation, IRuntimeContentObject
{
    private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
private readonly Torverex.Content.Model.RuntimeProperty _propertyOpacity;
private readonly Torverex.Content.Model.RuntimeProperty _propertyDateTime;
private readonly Torverex.Content.Model.RuntimeProperty _propertyStartUpTime;
private readonly Torverex.Content.Model.RuntimeProperty _propertyPostRenderSteps;
private readonly Torverex.Content.Model.RuntimeProperty _propertyIsLivePreviewEnabled;

public ProjectInformation(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
{
	_runtimeContentObject = runtimeContentObject;
	_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
	_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
	_propertyOpacity = _runtimeContentObject.FindPropertyByIdentifier("Opacity");
	_propertyDateTime = _runtimeContentObject.FindPropertyByIdentifier("DateTime");
	_propertyStartUpTime = _runtimeContentObject.FindPropertyByIdentifier("StartUpTime");
	_propertyPostRenderSteps = _runtimeContentObject.FindPropertyByIdentifier("PostRenderSteps");
	_propertyIsLivePreviewEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsLivePreviewEnabled");
}
    public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject => _runtimeContentObject;
public string Identifier
{
	get { return (string)_propertyIdentifier.Value; }
}

public string DisplayName
{
	get { return (string)_propertyDisplayName.Value; }
}

/// <summary>
/// The unbox to float needs Value to hold a boxed float exactly; a boxed double or null throws.
/// </summary>
public float Opacity
{
	get { return (float)_propertyOpacity.Value; }
	set { _propertyOpacity.Value = value; }
}

/// <summary>
/// DateTime is read-only here while StartUpTime can be set; both throw if Value is null.
/// </summary>
public System.DateTime DateTime
{
	get { return (System.DateTime)_propertyDateTime.Value; }
}

public System.DateTime StartUpTime
{
	get { return (System.DateTime)_propertyStartUpTime.Value; }
	set { _propertyStartUpTime.Value = value; }
}

public IPostRenderEffect[] PostRenderSteps
{
	get { 
		if (_propertyPostRenderSteps.Value == null)
		    return null;
		    System.Collections.Generic.IList<Torverex.Content.Model.RuntimeContentObject> objects = (System.Collections.Generic.IList<Torverex.Content.Model.RuntimeContentObject>)_propertyPostRenderSteps.Value;
		if (objects == null)
		    return null;
		// Same length as the list; skipped entries stay null at their index, and each call returns
		// new wrapper objects.
		IPostRenderEffect[] itemArray = new IPostRenderEffect[objects.Count];
		for (int i = 0; i < objects.Count; ++i) {
		    // Unlike the ActionPad tab wrapper, both the base-class check and the type name use
		    // the raw identifiers with no wrapper-name mapping, so the type identifier must match
		    // a class name under Scripting.
		    if (objects[i] == (Torverex.Content.Model.RuntimeContentObject)null || !ScriptClassesInfo.BaseClasses.Contains(objects[i].Type.ContentClass.Identifier))
		        continue;
		    // The type is resolved by name under Scripting, and passing false makes an
		    // unknown name return null instead of throwing.
		    System.Type objectType = System.Type.GetType("Scripting." + objects[i].Type.Identifier, false);
		    if (objectType == (System.Type)null)
		        continue;
		    itemArray[i] = System.Activator.CreateInstance(objectType, new object[] { objects[i] }) as IPostRenderEffect;
		}
		return itemArray;
	}
	// Null clears the list; otherwise each wrapper is mapped back to its backing object, with null
	// entries kept as null.
	set {
		if (value == null) {
			_propertyPostRenderSteps.Value = null;
		    return;
		}
		Torverex.Content.Model.RuntimeContentObject[] objectArray = new Torverex.Content.Model.RuntimeContentObject[value.Length];
		for (int i = 0; i < objectArray.Length; i++)
		    objectArray[i] = value[i]?.GetRuntimeContentObject();
		_propertyPostRenderSteps.Value = objectArray;
	}

}

/// <summary>
/// Read-only; unboxing throws if the property holds null.
/// </summary>
public bool IsLivePreviewEnabled
{
	get { return (bool)_propertyIsLivePreviewEnabled.Value; }
}

    public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
    {
        return _runtimeContentObject;
    }
}
}
