/*
 * Wraps a runtime content object for a playable sequence, giving scripts typed access to its
 * properties and passing playback commands on to its runtime methods. The constructor resolves
 * every property and method handle once by identifier, and later calls use those handles directly.
 * Items, Cues, TriggerPoints and PropertyAnimations share one pattern: the getter creates a
 * wrapper for each element by reflection on the "Scripting." namespace, and the setter unwraps
 * each element with GetRuntimeContentObject. Commands return nothing and pass their argument,
 * unwrapped when it is a cue, to the matching runtime method.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
	public class Sequence : ISequence
	{
		/// <summary>
		/// Source of every handle below; kept so RuntimeContentObject and GetRuntimeContentObject
		/// can hand the raw object back to callers.
		/// </summary>
		private readonly RuntimeContentObject _runtimeContentObject;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		private readonly RuntimeProperty _propertyPriority;
		private readonly RuntimeProperty _propertyExcludeCollection;
		private readonly RuntimeProperty _propertyMutexPosition;
		private readonly RuntimeProperty _propertyItems;
		private readonly RuntimeProperty _propertyCues;
		private readonly RuntimeProperty _propertyTriggerPoints;
		private readonly RuntimeProperty _propertyStartPosition;
		private readonly RuntimeProperty _propertyLoopSequence;
		private readonly RuntimeProperty _propertyPlaybackState;
		private readonly RuntimeProperty _propertyIsFinishing;
		private readonly RuntimeProperty _propertyOpacity;
		private readonly RuntimeProperty _propertyPlayerOffset;
		private readonly RuntimeProperty _propertyPlayerPosition;
		private readonly RuntimeProperty _propertySequencePosition;
		private readonly RuntimeProperty _propertySequenceFadeOutTime;
		private readonly RuntimeProperty _propertySequenceFadeInTime;
		private readonly RuntimeProperty _propertySequenceFadeOutMode;
		private readonly RuntimeProperty _propertyIsStopping;
		private readonly RuntimeProperty _propertySequenceBlendMode;
		private readonly RuntimeProperty _propertyPropertyAnimations;

		private readonly RuntimeContentObjectMethod _methodStart;
		private readonly RuntimeContentObjectMethod _methodPause;
		private readonly RuntimeContentObjectMethod _methodContinue;
		private readonly RuntimeContentObjectMethod _methodStop;
		private readonly RuntimeContentObjectMethod _methodSetFinish;
		private readonly RuntimeContentObjectMethod _methodGoToPreviousCue;
		private readonly RuntimeContentObjectMethod _methodGoToNextCue;
		private readonly RuntimeContentObjectMethod _methodGoToCue;
		private readonly RuntimeContentObjectMethod _methodStartCue;
		
		public Sequence(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			// Each lookup runs once, and the handles are readonly, so this wrapper stays bound to
			// the same properties for its lifetime.
			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			_propertyPriority = _runtimeContentObject.FindPropertyByIdentifier("Priority");
			_propertyExcludeCollection = _runtimeContentObject.FindPropertyByIdentifier("ExcludeCollection");
			_propertyMutexPosition = _runtimeContentObject.FindPropertyByIdentifier("MutexPosition");
			_propertyItems = _runtimeContentObject.FindPropertyByIdentifier("Items");
			_propertyCues = _runtimeContentObject.FindPropertyByIdentifier("Cues");
			_propertyTriggerPoints = _runtimeContentObject.FindPropertyByIdentifier("TriggerPoints");
			_propertyStartPosition = _runtimeContentObject.FindPropertyByIdentifier("StartPosition");
			_propertyLoopSequence = _runtimeContentObject.FindPropertyByIdentifier("LoopSequence");
			_propertyPlaybackState = _runtimeContentObject.FindPropertyByIdentifier("PlaybackState");
			_propertyIsFinishing = _runtimeContentObject.FindPropertyByIdentifier("IsFinishing");
			_propertyOpacity = _runtimeContentObject.FindPropertyByIdentifier("Opacity");
			_propertyPlayerOffset = _runtimeContentObject.FindPropertyByIdentifier("PlayerOffset");
			_propertyPlayerPosition = _runtimeContentObject.FindPropertyByIdentifier("PlayerPosition");
			_propertySequencePosition = _runtimeContentObject.FindPropertyByIdentifier("SequencePosition");
			_propertySequenceFadeOutTime = _runtimeContentObject.FindPropertyByIdentifier("SequenceFadeOutTime");
			_propertySequenceFadeInTime = _runtimeContentObject.FindPropertyByIdentifier("SequenceFadeInTime");
			_propertySequenceFadeOutMode = _runtimeContentObject.FindPropertyByIdentifier("SequenceFadeOutMode");
			_propertyIsStopping = _runtimeContentObject.FindPropertyByIdentifier("IsStopping");
			_propertySequenceBlendMode = _runtimeContentObject.FindPropertyByIdentifier("SequenceBlendMode");
			_propertyPropertyAnimations = _runtimeContentObject.FindPropertyByIdentifier("PropertyAnimations");
			
			// Method handles are resolved in the same single pass, so each command below is one
			// Invoke on a stored handle with no further lookup.
			_methodStart = _runtimeContentObject.FindMethodByIdentifier("Start");
			_methodPause = _runtimeContentObject.FindMethodByIdentifier("Pause");
			_methodContinue = _runtimeContentObject.FindMethodByIdentifier("Continue");
			_methodStop = _runtimeContentObject.FindMethodByIdentifier("Stop");
			_methodSetFinish = _runtimeContentObject.FindMethodByIdentifier("SetFinish");
			_methodGoToPreviousCue = _runtimeContentObject.FindMethodByIdentifier("GoToPreviousCue");
			_methodGoToNextCue = _runtimeContentObject.FindMethodByIdentifier("GoToNextCue");
			_methodGoToCue = _runtimeContentObject.FindMethodByIdentifier("GoToCue");
			_methodStartCue = _runtimeContentObject.FindMethodByIdentifier("StartCue");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}

		/// <summary>
		/// Identifier, DisplayName, MutexPosition, PlaybackState, PlayerPosition, both fade times
		/// and SequenceFadeOutMode have getters only, so scripts can read them here but not set
		/// them.
		/// </summary>
		public String Identifier
		{
			get { return (String)_propertyIdentifier.Value; }
		}

		public String DisplayName
		{
			get { return (String)_propertyDisplayName.Value; }
		}

		/// <summary>
		/// Priority, ExcludeCollection and MutexPosition unbox as Int32, so the stored value must
		/// be a boxed int; a boxed long throws InvalidCastException.
		/// </summary>
		public Int32 Priority
		{
			get { return (Int32)_propertyPriority.Value; }
			set { _propertyPriority.Value = value; }
		}

		public Int32 ExcludeCollection
		{
			get { return (Int32)_propertyExcludeCollection.Value; }
			set { _propertyExcludeCollection.Value = value; }
		}

		public Int32 MutexPosition
		{
			get { return (Int32)_propertyMutexPosition.Value; }
		}

		/// <summary>
		/// The returned array keeps the source length and index positions. An entry stays null when
		/// its content class is not in ScriptClassesInfo.BaseClasses, when no type named
		/// "Scripting." plus the type identifier resolves, or when the created instance
		/// does not implement ISequenceItem. For example, three items with the middle one unknown
		/// give [a, null, c].
		/// </summary>
		public ISequenceItem[] Items
		{
			get
			{
				if (_propertyItems.Value == null) return null;
				var rco = (IList<RuntimeContentObject>)_propertyItems.Value;
				if (rco == null) return null;
				// The array takes the source's count even when every entry is skipped; an empty
				// source list gives an empty array, while a null Value gives null.
				var items = new ISequenceItem[rco.Count];
				for (var i = 0; i < rco.Count; i++)
				{
					var runtimeContentObject = rco[i];
					if (runtimeContentObject == null || !ScriptClassesInfo.BaseClasses.Contains(runtimeContentObject.Type.ContentClass.Identifier))
						continue;
					var type = Type.GetType("Scripting." + runtimeContentObject.Type.Identifier, false);
					if (type == null)
						continue;
					// The created object needs a public constructor taking one
					// RuntimeContentObject; without one, CreateInstance throws instead of leaving
					// the slot null.
					items[i] = Activator.CreateInstance(type, runtimeContentObject) as ISequenceItem;
				}
				return items;
			}
			set
			{
				// Null clears the stored list; an empty array instead stores an empty
				// RuntimeContentObject array, so readers later get an empty array rather than
				// null.
				if (value == null)
				{
					_propertyItems.Value = null;
					return;
				}
				var runtimeContentObjects = new RuntimeContentObject[value.Length];
				for (var i = 0; i < runtimeContentObjects.Length; i++)
					runtimeContentObjects[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null;
				// A RuntimeContentObject array implements IList of RuntimeContentObject, so the
				// getter's cast accepts what this setter writes.
				_propertyItems.Value = runtimeContentObjects;
			}
		}

		public ISequenceCue[] Cues
		{
			get
			{
				// Each get creates new ISequenceCue wrappers, so two reads give different
				// instances for the same cue; GoToCue and StartCue unwrap whichever instance they
				// receive.
				if (_propertyCues.Value == null) return null;
				var rco = (IList<RuntimeContentObject>)_propertyCues.Value;
				if (rco == null) return null;
				var items = new ISequenceCue[rco.Count];
				for (var i = 0; i < rco.Count; i++)
				{
					var runtimeContentObject = rco[i];
					if (runtimeContentObject == null || !ScriptClassesInfo.BaseClasses.Contains(runtimeContentObject.Type.ContentClass.Identifier))
						continue;
					// Type.GetType with a name that has no assembly qualifier searches only the
					// calling assembly and the core library, so wrapper types must be compiled
					// into this assembly under the Scripting namespace.
					var type = Type.GetType("Scripting." + runtimeContentObject.Type.Identifier, false);
					if (type == null)
						continue;
					items[i] = Activator.CreateInstance(type, runtimeContentObject) as ISequenceCue;
				}
				return items;
			}
			set
			{
				if (value == null)
				{
					_propertyCues.Value = null;
					return;
				}
				var runtimeContentObjects = new RuntimeContentObject[value.Length];
				for (var i = 0; i < runtimeContentObjects.Length; i++)
					runtimeContentObjects[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null;
				_propertyCues.Value = runtimeContentObjects;
			}
		}

		/// <summary>
		/// A slot stays null when its content class is not a listed base class, its type does not
		/// resolve, or the created object is not an ISequenceTriggerPoint.
		/// </summary>
		public ISequenceTriggerPoint[] TriggerPoints
		{
			get
			{
				if (_propertyTriggerPoints.Value == null) return null;
				var rco = (IList<RuntimeContentObject>)_propertyTriggerPoints.Value;
				if (rco == null) return null;
				var items = new ISequenceTriggerPoint[rco.Count];
				for (var i = 0; i < rco.Count; i++)
				{
					var runtimeContentObject = rco[i];
					if (runtimeContentObject == null || !ScriptClassesInfo.BaseClasses.Contains(runtimeContentObject.Type.ContentClass.Identifier))
						continue;
					var type = Type.GetType("Scripting." + runtimeContentObject.Type.Identifier, false);
					if (type == null)
						continue;
					items[i] = Activator.CreateInstance(type, runtimeContentObject) as ISequenceTriggerPoint;
				}
				return items;
			}
			set
			{
				if (value == null)
				{
					_propertyTriggerPoints.Value = null;
					return;
				}
				var runtimeContentObjects = new RuntimeContentObject[value.Length];
				// Null input elements stay null, so positions are kept; [t1, null, t3] is stored
				// as [t1's object, null, t3's object].
				for (var i = 0; i < runtimeContentObjects.Length; i++)
					runtimeContentObjects[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null;
				_propertyTriggerPoints.Value = runtimeContentObjects;
			}
		}

		/// <summary>
		/// StartPosition, PlayerOffset, PlayerPosition, SequencePosition and both fade times unbox
		/// as Int64; a null or differently typed stored value makes the getter throw.
		/// </summary>
		public Int64 StartPosition
		{
			get { return (Int64)_propertyStartPosition.Value; }
			set { _propertyStartPosition.Value = value; }
		}

		public Boolean LoopSequence
		{
			get { return (Boolean)_propertyLoopSequence.Value; }
			set { _propertyLoopSequence.Value = value; }
		}

		/// <summary>
		/// Enum getters unbox the stored object straight into the enum type, so the property must
		/// hold that enum or a value of its underlying integral type.
		/// </summary>
		public PlaybackState PlaybackState
		{
			get { return (PlaybackState)_propertyPlaybackState.Value; }
		}

		public Boolean IsFinishing
		{
			get { return (Boolean)_propertyIsFinishing.Value; }
			set { _propertyIsFinishing.Value = value; }
		}

		/// <summary>
		/// Opacity is read as Single; a boxed Double in the property throws InvalidCastException on
		/// read.
		/// </summary>
		public Single Opacity
		{
			get { return (Single)_propertyOpacity.Value; }
			set { _propertyOpacity.Value = (Single)value; }
		}

		public Int64 PlayerOffset
		{
			get { return (Int64)_propertyPlayerOffset.Value; }
			set { _propertyPlayerOffset.Value = value; }
		}

		public Int64 PlayerPosition
		{
			get { return (Int64)_propertyPlayerPosition.Value; }
		}

		public Int64 SequencePosition
		{
			get { return (Int64)_propertySequencePosition.Value; }
			set { _propertySequencePosition.Value = value; }
		}

		public Int64 SequenceFadeOutTime
		{
			get { return (Int64)_propertySequenceFadeOutTime.Value; }
		}

		public Int64 SequenceFadeInTime
		{
			get { return (Int64)_propertySequenceFadeInTime.Value; }
		}

		public SequenceFadeMode SequenceFadeOutMode
		{
			get { return (SequenceFadeMode)_propertySequenceFadeOutMode.Value; }
		}

		public Boolean IsStopping
		{
			get { return (Boolean)_propertyIsStopping.Value; }
			set { _propertyIsStopping.Value = value; }
		}

		public SequenceBlendMode SequenceBlendMode
		{
			get { return (SequenceBlendMode)_propertySequenceBlendMode.Value; }
			set { _propertySequenceBlendMode.Value = value; }
		}

		/// <summary>
		/// Same conversion as Items but filtered to IPropertyKeyframing; the returned array is a
		/// copy, so assigning its elements changes nothing until the whole array goes back through
		/// the setter.
		/// </summary>
		public IPropertyKeyframing[] PropertyAnimations
		{
			get
			{
				if (_propertyPropertyAnimations.Value == null) return null;
				var rco = (IList<RuntimeContentObject>)_propertyPropertyAnimations.Value;
				if (rco == null) return null;
				var items = new IPropertyKeyframing[rco.Count];
				for (var i = 0; i < rco.Count; i++)
				{
					var runtimeContentObject = rco[i];
					if (runtimeContentObject == null || !ScriptClassesInfo.BaseClasses.Contains(runtimeContentObject.Type.ContentClass.Identifier))
						continue;
					var type = Type.GetType("Scripting." + runtimeContentObject.Type.Identifier, false);
					if (type == null)
						continue;
					items[i] = Activator.CreateInstance(type, runtimeContentObject) as IPropertyKeyframing;
				}
				return items;
			}
			set
			{
				if (value == null)
				{
					_propertyPropertyAnimations.Value = null;
					return;
				}
				var runtimeContentObjects = new RuntimeContentObject[value.Length];
				for (var i = 0; i < runtimeContentObjects.Length; i++)
					runtimeContentObjects[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null;
				_propertyPropertyAnimations.Value = runtimeContentObjects;
			}
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}

		/// <summary>
		/// Start, Pause, Continue and Stop pass no arguments; any change to PlaybackState or the
		/// positions comes from the runtime method, not from this wrapper.
		/// </summary>
		public void Start()
		{
			_methodStart.Invoke();
		}

		public void Pause()
		{
			_methodPause.Invoke();
		}

		public void Continue()
		{
			_methodContinue.Invoke();
		}

		public void Stop()
		{
			_methodStop.Invoke();
		}

		/// <summary>
		/// The flag is passed unchanged as the only argument of the runtime SetFinish method.
		/// </summary>
		public void SetFinish(Boolean finish)
		{
			_methodSetFinish.Invoke(finish);
		}

		public void GoToPreviousCue()
		{
			_methodGoToPreviousCue.Invoke();
		}

		public void GoToNextCue()
		{
			_methodGoToNextCue.Invoke();
		}

		/// <summary>
		/// The cue is unwrapped before the call, so a null cue throws NullReferenceException here
		/// before the runtime method runs.
		/// </summary>
		public void GoToCue(ISequenceCue cue)
		{
			_methodGoToCue.Invoke(cue.GetRuntimeContentObject());
		}

		/// <summary>
		/// As in GoToCue, the runtime method gets the cue's content object, not the wrapper, so any
		/// ISequenceCue instance for the same object works.
		/// </summary>
		public void StartCue(ISequenceCue cue)
		{
			_methodStartCue.Invoke(cue.GetRuntimeContentObject());
		}
	}
}
