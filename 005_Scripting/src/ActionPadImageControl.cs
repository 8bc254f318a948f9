/*
 * Presents a runtime content object to scripts as a typed image control. The constructor looks up
 * each named property once and keeps the handle it gets back. Each accessor then reads or writes
 * that handle's Value, cast to the member's declared type. The wrapper holds no values of its own,
 * so every get sees the handle's current value and every set goes straight to it.
 */
using Torverex.Content.Model;
using log4net;

namespace Scripting
{
public class ActionPadImageControl : IActionPadImageControl, IActionPadControl, IActionPadBasic, IActionPadRect, IRuntimeContentObject
{
	/// <summary>
	/// The wrapped object, returned unchanged by both the RuntimeContentObject property and
	/// GetRuntimeContentObject.
	/// </summary>
	private readonly RuntimeContentObject _runtimeContentObject;

	/// <summary>
	/// Handles are cached in the constructor so that accessors never repeat the identifier lookup.
	/// </summary>
	private readonly RuntimeProperty _propertyIdentifier;
	private readonly RuntimeProperty _propertyDisplayName;
	private readonly RuntimeProperty _propertyPath;
	private readonly RuntimeProperty _propertyActionPadParent;
	private readonly RuntimeProperty _propertyParentID;
	private readonly RuntimeProperty _propertyID;
	private readonly RuntimeProperty _propertyTag;
	private readonly RuntimeProperty _propertySettings;
	private readonly RuntimeProperty _propertyLastUpdated;
	private readonly RuntimeProperty _propertyPosition;
	private readonly RuntimeProperty _propertySize;
	private readonly RuntimeProperty _propertyVisible;
	private readonly RuntimeProperty _propertyZIndex;

	public ActionPadImageControl(RuntimeContentObject runtimeContentObject)
	{
		_runtimeContentObject = runtimeContentObject;

		// The identifier strings must match the content model's names, which can differ from the
		// C# names, as "ApParent" does. If a lookup returns null, construction still succeeds and
		// the error only appears as a NullReferenceException on first use of that member.
		_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
		_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
		_propertyPath = _runtimeContentObject.FindPropertyByIdentifier("Path");
		_propertyActionPadParent = _runtimeContentObject.FindPropertyByIdentifier("ApParent");
		_propertyParentID = _runtimeContentObject.FindPropertyByIdentifier("ParentId");
		_propertyID = _runtimeContentObject.FindPropertyByIdentifier("Id");
		_propertyTag = _runtimeContentObject.FindPropertyByIdentifier("Tag");
		_propertySettings = _runtimeContentObject.FindPropertyByIdentifier("Settings");
		_propertyLastUpdated = _runtimeContentObject.FindPropertyByIdentifier("LastUpdated");
		_propertyPosition = _runtimeContentObject.FindPropertyByIdentifier("Position");
		_propertySize = _runtimeContentObject.FindPropertyByIdentifier("Size");
		_propertyVisible = _runtimeContentObject.FindPropertyByIdentifier("Visible");
		_propertyZIndex = _runtimeContentObject.FindPropertyByIdentifier("ZIndex");
	}

	public RuntimeContentObject RuntimeContentObject
	{
		get { return _runtimeContentObject; }
	}

	/// <summary>
	/// Identifier, DisplayName, ParentID, ID and Tag have getters only, so scripts can read them
	/// through this wrapper but cannot assign them.
	/// </summary>
	public string Identifier
	{
		get { return (string)_propertyIdentifier.Value; }
	}
	public string DisplayName
	{
		get { return (string)_propertyDisplayName.Value; }
	}
	public RuntimeContentObject ActionPadParent
	{
		get { return (RuntimeContentObject)_propertyActionPadParent.Value; }
		set { _propertyActionPadParent.Value = value; }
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
	public System.DateTime LastUpdated
	{
		get { return (System.DateTime)_propertyLastUpdated.Value; }
		set { _propertyLastUpdated.Value = value; }
	}
	public Torverex.Scripting.Compatibility.Size2D Position
	{
		get { return (Torverex.Scripting.Compatibility.Size2D)_propertyPosition.Value; }
		set { _propertyPosition.Value = value; }
	}
	public Torverex.Scripting.Compatibility.Size2D Size
	{
		get { return (Torverex.Scripting.Compatibility.Size2D)_propertySize.Value; }
		set { _propertySize.Value = value; }
	}
	public bool Visible
	{
		// Unboxing to bool, like the DateTime and int casts here, throws if Value is null or holds
		// a different type.
		get { return (bool)_propertyVisible.Value; }
		set { _propertyVisible.Value = value; }
	}
	public int ZIndex
	{
		get { return (int)_propertyZIndex.Value; }
		set { _propertyZIndex.Value = value; }
	}

	public RuntimeContentObject GetRuntimeContentObject()
	{
		return _runtimeContentObject;
	}

}
}
