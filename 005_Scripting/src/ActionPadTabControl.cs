/*
 * Exposes one content-model object to scripts as typed properties. The constructor looks up each
 * named property once and keeps its handle. Getters cast that handle's current Value to the
 * declared type, and setters write the new value straight back to it. No values are cached, so
 * every read sees the content object as it is now, and every write changes the shared object
 * directly. ChildItems is the one member with real logic: it turns a list of raw content objects
 * into wrapper instances found by type name, and turns wrappers back into raw objects on
 * assignment.
 */
namespace Scripting
{
/// <summary>
/// All of these interfaces are served from the single runtime object passed to the constructor,
/// which holds all of the state.
/// </summary>
public class ActionPadTabControl : IActionPadTabControl, IActionPadBasic, IActionPadGridSettings, IRuntimeContentObject
{
    private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
private readonly Torverex.Content.Model.RuntimeProperty _propertyActionPadRoot;
private readonly Torverex.Content.Model.RuntimeProperty _propertyChildItems;
private readonly Torverex.Content.Model.RuntimeProperty _propertyPageName;
private readonly Torverex.Content.Model.RuntimeProperty _propertyPageIcon;
private readonly Torverex.Content.Model.RuntimeProperty _propertyPageNameColor;
private readonly Torverex.Content.Model.RuntimeProperty _propertyPageNameColorHover;
private readonly Torverex.Content.Model.RuntimeProperty _propertyPageNameColorInactive;
private readonly Torverex.Content.Model.RuntimeProperty _propertyPageNameBackgroundColorActive;
private readonly Torverex.Content.Model.RuntimeProperty _propertyPageNameBackgroundColorHover;
private readonly Torverex.Content.Model.RuntimeProperty _propertyPageNameBackgroundColorInactive;
private readonly Torverex.Content.Model.RuntimeProperty _propertyScreenResolution;
private readonly Torverex.Content.Model.RuntimeProperty _propertyCustomResolution;
private readonly Torverex.Content.Model.RuntimeProperty _propertyBackgroundColor;
private readonly Torverex.Content.Model.RuntimeProperty _propertyBackgroundImage;
private readonly Torverex.Content.Model.RuntimeProperty _propertyImageHorizontalAlignment;
private readonly Torverex.Content.Model.RuntimeProperty _propertyImageVerticalAlignment;
private readonly Torverex.Content.Model.RuntimeProperty _propertyImageResolution;
private readonly Torverex.Content.Model.RuntimeProperty _propertyParentID;
private readonly Torverex.Content.Model.RuntimeProperty _propertyID;
private readonly Torverex.Content.Model.RuntimeProperty _propertyTag;
private readonly Torverex.Content.Model.RuntimeProperty _propertySettings;
private readonly Torverex.Content.Model.RuntimeProperty _propertyLastUpdated;

/// <summary>
/// Each lookup uses the content model's identifier, which need not match the C# property name.
/// PageName reads "Text", ScreenResolution reads "WorkArea", ImageResolution reads
/// "BackgroundImageStyle" and ActionPadRoot reads "ApRoot". Renaming an identifier in the content
/// model means changing its string here as well.
/// </summary>
public ActionPadTabControl(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
{
	_runtimeContentObject = runtimeContentObject;
	_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
	_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
	_propertyActionPadRoot = _runtimeContentObject.FindPropertyByIdentifier("ApRoot");
	_propertyChildItems = _runtimeContentObject.FindPropertyByIdentifier("ChildItems");
	_propertyPageName = _runtimeContentObject.FindPropertyByIdentifier("Text");
	_propertyPageIcon = _runtimeContentObject.FindPropertyByIdentifier("PageIcon");
	_propertyPageNameColor = _runtimeContentObject.FindPropertyByIdentifier("TextColor");
	_propertyPageNameColorHover = _runtimeContentObject.FindPropertyByIdentifier("TextColorHover");
	_propertyPageNameColorInactive = _runtimeContentObject.FindPropertyByIdentifier("TextColorInactive");
	_propertyPageNameBackgroundColorActive = _runtimeContentObject.FindPropertyByIdentifier("PageBackgroundColorActive");
	_propertyPageNameBackgroundColorHover = _runtimeContentObject.FindPropertyByIdentifier("PageBackgroundColorHover");
	_propertyPageNameBackgroundColorInactive = _runtimeContentObject.FindPropertyByIdentifier("PageBackgroundColorInactive");
	_propertyScreenResolution = _runtimeContentObject.FindPropertyByIdentifier("WorkArea");
	_propertyCustomResolution = _runtimeContentObject.FindPropertyByIdentifier("WorkAreaCustom");
	_propertyBackgroundColor = _runtimeContentObject.FindPropertyByIdentifier("Background");
	_propertyBackgroundImage = _runtimeContentObject.FindPropertyByIdentifier("BackgroundImage");
	_propertyImageHorizontalAlignment = _runtimeContentObject.FindPropertyByIdentifier("BackgroundImageHAlign");
	_propertyImageVerticalAlignment = _runtimeContentObject.FindPropertyByIdentifier("BackgroundImageVAlign");
	_propertyImageResolution = _runtimeContentObject.FindPropertyByIdentifier("BackgroundImageStyle");
	_propertyParentID = _runtimeContentObject.FindPropertyByIdentifier("ParentId");
	_propertyID = _runtimeContentObject.FindPropertyByIdentifier("Id");
	_propertyTag = _runtimeContentObject.FindPropertyByIdentifier("Tag");
	_propertySettings = _runtimeContentObject.FindPropertyByIdentifier("Settings");
	_propertyLastUpdated = _runtimeContentObject.FindPropertyByIdentifier("LastUpdated");
}
    /// <summary>
    /// Returns the same backing object as GetRuntimeContentObject.
    /// </summary>
    public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject => _runtimeContentObject;
/// <summary>
/// Identifier, DisplayName, ParentID, ID and Tag have getters only, so scripts cannot change them
/// through this wrapper.
/// </summary>
public string Identifier
{
	get { return (string)_propertyIdentifier.Value; }
}

public string DisplayName
{
	get { return (string)_propertyDisplayName.Value; }
}

public Torverex.Content.Model.RuntimeContentObject ActionPadRoot
{
	// This is a reference cast, so Value must be a RuntimeContentObject or null; any other stored
	// type throws InvalidCastException.
	get { return (Torverex.Content.Model.RuntimeContentObject)_propertyActionPadRoot.Value; }
	set { _propertyActionPadRoot.Value = value; }
}

public IApItems[] ChildItems
{
	// Each call builds a fresh array of fresh wrappers, so replacing an element of the returned
	// array does not change the content; to change it, assign a whole array through the setter.
	get { 
		if (_propertyChildItems.Value == null)
		    return null;
		    System.Collections.Generic.IList<Torverex.Content.Model.RuntimeContentObject> objects = (System.Collections.Generic.IList<Torverex.Content.Model.RuntimeContentObject>)_propertyChildItems.Value;
		if (objects == null)
		    return null;
		// The result has the same length as the source list and keeps positions. A source element
		// that is null, whose class is not a known base class, or whose wrapper type is not found
		// leaves a null at its index; for a list of three with the middle one null, the result is
		// [wrapper, null, wrapper].
		IApItems[] itemArray = new IApItems[objects.Count];
		for (int i = 0; i < objects.Count; ++i) {
		    // The base-class check maps the content class identifier through GetWrapperName, while
		    // the created type comes from the object's own type identifier, so a derived type
		    // passes as long as its content class is listed.
		    if (objects[i] == (Torverex.Content.Model.RuntimeContentObject)null || !ScriptClassesInfo.BaseClasses.Contains(ScriptClassesInfo.GetWrapperName(objects[i].Type.ContentClass.Identifier)))
		        continue;
		    // The type name is built from the wrappers' namespace plus the wrapper name of the type
		    // identifier. With false as the second argument, a name that does not resolve yields
		    // null instead of an exception.
		    System.Type objectType = System.Type.GetType("Scripting." + ScriptClassesInfo.GetWrapperName(objects[i].Type.Identifier), false);
		    if (objectType == (System.Type)null)
		        continue;
		    // Activator looks for a constructor taking the raw object, like this class's own
		    // constructor; the as cast leaves null when the created type does not implement
		    // IApItems.
		    itemArray[i] = System.Activator.CreateInstance(objectType, new object[] { objects[i] }) as IApItems;
		}
		return itemArray;
	}
	set {
		// Assigning null clears the property rather than storing an empty array.
		if (value == null) {
			_propertyChildItems.Value = null;
		    return;
		}
		// The stored array is new, so later changes to the passed wrapper array do not reach the
		// content; null entries in it stay null here.
		Torverex.Content.Model.RuntimeContentObject[] objectArray = new Torverex.Content.Model.RuntimeContentObject[value.Length];
		for (int i = 0; i < objectArray.Length; i++)
		    objectArray[i] = value[i]?.GetRuntimeContentObject();
		_propertyChildItems.Value = objectArray;
	}

}

public string PageName
{
	get { return (string)_propertyPageName.Value; }
	set { _propertyPageName.Value = value; }
}

public Torverex.Scripting.Compatibility.ProPhotoColor PageNameColor
{
	get { return (Torverex.Scripting.Compatibility.ProPhotoColor)_propertyPageNameColor.Value; }
	set { _propertyPageNameColor.Value = value; }
}

public Torverex.Scripting.Compatibility.ProPhotoColor PageNameColorHover
{
	get { return (Torverex.Scripting.Compatibility.ProPhotoColor)_propertyPageNameColorHover.Value; }
	set { _propertyPageNameColorHover.Value = value; }
}

public Torverex.Scripting.Compatibility.ProPhotoColor PageNameColorInactive
{
	get { return (Torverex.Scripting.Compatibility.ProPhotoColor)_propertyPageNameColorInactive.Value; }
	set { _propertyPageNameColorInactive.Value = value; }
}

public Torverex.Scripting.Compatibility.ProPhotoColor PageNameBackgroundColorActive
{
	get { return (Torverex.Scripting.Compatibility.ProPhotoColor)_propertyPageNameBackgroundColorActive.Value; }
	set { _propertyPageNameBackgroundColorActive.Value = value; }
}

public Torverex.Scripting.Compatibility.ProPhotoColor PageNameBackgroundColorHover
{
	get { return (Torverex.Scripting.Compatibility.ProPhotoColor)_propertyPageNameBackgroundColorHover.Value; }
	set { _propertyPageNameBackgroundColorHover.Value = value; }
}

public Torverex.Scripting.Compatibility.ProPhotoColor PageNameBackgroundColorInactive
{
	get { return (Torverex.Scripting.Compatibility.ProPhotoColor)_propertyPageNameBackgroundColorInactive.Value; }
	set { _propertyPageNameBackgroundColorInactive.Value = value; }
}

/// <summary>
/// Value is unboxed to the enum, so it must hold a boxed value of that enum; null throws on
/// unboxing.
/// </summary>
public Torverex.Content.ActionPad.Controls.ContentModel.ApWorkAreaMode ScreenResolution
{
	get { return (Torverex.Content.ActionPad.Controls.ContentModel.ApWorkAreaMode)_propertyScreenResolution.Value; }
	set { _propertyScreenResolution.Value = value; }
}

public Torverex.Scripting.Compatibility.Size2D CustomResolution
{
	get { return (Torverex.Scripting.Compatibility.Size2D)_propertyCustomResolution.Value; }
	set { _propertyCustomResolution.Value = value; }
}

public Torverex.Scripting.Compatibility.ProPhotoGradient BackgroundColor
{
	get { return (Torverex.Scripting.Compatibility.ProPhotoGradient)_propertyBackgroundColor.Value; }
	set { _propertyBackgroundColor.Value = value; }
}

public Torverex.Content.ActionPad.Controls.ContentModel.ApHorizontalAlignmentMode ImageHorizontalAlignment
{
	get { return (Torverex.Content.ActionPad.Controls.ContentModel.ApHorizontalAlignmentMode)_propertyImageHorizontalAlignment.Value; }
	set { _propertyImageHorizontalAlignment.Value = value; }
}

public Torverex.Content.ActionPad.Controls.ContentModel.ApVerticalAlignmentMode ImageVerticalAlignment
{
	get { return (Torverex.Content.ActionPad.Controls.ContentModel.ApVerticalAlignmentMode)_propertyImageVerticalAlignment.Value; }
	set { _propertyImageVerticalAlignment.Value = value; }
}

/// <summary>
/// Backed by the "BackgroundImageStyle" property and typed as a tab alignment mode.
/// </summary>
public Torverex.Content.ActionPad.Controls.ContentModel.ApTabAlignmentMode ImageResolution
{
	get { return (Torverex.Content.ActionPad.Controls.ContentModel.ApTabAlignmentMode)_propertyImageResolution.Value; }
	set { _propertyImageResolution.Value = value; }
}

public string ParentID
{
	get { return (string)_propertyParentID.Value; }
}

public string ID
{
	get { return (string)_propertyID.Value; }
}

public string Tag
{
	get { return (string)_propertyTag.Value; }
}

public string Settings
{
	get { return (string)_propertySettings.Value; }
	set { _propertySettings.Value = value; }
}

/// <summary>
/// Unboxing to DateTime throws if Value is null or holds another type, so the property must be set
/// before it is read.
/// </summary>
public System.DateTime LastUpdated
{
	get { return (System.DateTime)_propertyLastUpdated.Value; }
	set { _propertyLastUpdated.Value = value; }
}

    /// <summary>
    /// Hands the backing object to code that holds only the interface, such as a parent's
    /// ChildItems setter turning wrappers back into raw objects.
    /// </summary>
    public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
    {
        return _runtimeContentObject;
    }
}
}
