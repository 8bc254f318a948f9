/*
 * Wraps runtime content objects in typed classes that each implement a Scripting interface, so
 * scripts read and write their data through ordinary properties and methods. Each constructor
 * looks up its named property and method handles on the wrapped object once. Each getter then
 * reads the live value through a cast, and each setter writes straight back, so these classes hold
 * no data of their own. Collection properties build fresh wrappers on every read. They choose each
 * wrapper's class from the element's type identifier and build it through reflection. The setters
 * unwrap elements again with GetRuntimeContentObject before storing them.
 */
using System;

namespace Scripting
{
	/// <summary>
	/// Typed view of a sequence cue: a read-only identifier and display name, plus a length and a
	/// skip-stop flag that can be written.
	/// </summary>
	public class Cue : ISequenceCue, IRuntimeContentObject
	{
		/// <summary>
		/// The wrapped object, shared by reference; every property handle below is looked up on it,
		/// and two wrappers around the same object see the same values.
		/// </summary>
		private readonly Torverex.Content.Model.RuntimeContentObject runtimeContentObject;
		private readonly Torverex.Content.Model.RuntimeProperty propertyIdentifier;
		private readonly Torverex.Content.Model.RuntimeProperty propertyDisplayName;
		private readonly Torverex.Content.Model.RuntimeProperty propertyLength;
		private readonly Torverex.Content.Model.RuntimeProperty propertyIsSkipStopPosition;
		/// <summary>
		/// Resolves each property handle once by its fixed identifier string, so later reads skip
		/// the lookup; a null argument throws NullReferenceException on the first lookup.
		/// </summary>
		public Cue(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
		{
			this.runtimeContentObject = runtimeContentObject;
			this.propertyIdentifier = this.runtimeContentObject.FindPropertyByIdentifier("Identifier");
			this.propertyDisplayName = this.runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			this.propertyLength = this.runtimeContentObject.FindPropertyByIdentifier("Length");
			this.propertyIsSkipStopPosition = this.runtimeContentObject.FindPropertyByIdentifier("IsSkipStopPosition");
		}
		public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject 
		{
			get
			{
				return this.runtimeContentObject;
			}
		}
		/// <summary>
		/// Read-only here; a null stored value comes back as null, and a non-string value throws
		/// InvalidCastException.
		/// </summary>
		public string Identifier { get { return (string) this.propertyIdentifier.Value; } }
		public string DisplayName { get { return (string) this.propertyDisplayName.Value; } }
		/// <summary>
		/// The getter unboxes, so the stored value must be a boxed long exactly: a boxed int throws
		/// InvalidCastException and null throws NullReferenceException.
		/// </summary>
		public long Length 
		{ 
			get { return (long) this.propertyLength.Value; } 
			set { this.propertyLength.Value = value; } 
		}
		public bool IsSkipStopPosition 
		{ 
			get { return (bool) this.propertyIsSkipStopPosition.Value; } 
			set { this.propertyIsSkipStopPosition.Value = value; } 
		}
		/// <summary>
		/// Returns the same reference as the RuntimeContentObject property, letting code that sees
		/// this object only through its interfaces get back to the wrapped object.
		/// </summary>
		public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject() { return this.runtimeContentObject; }
	}
	/// <summary>
	/// Typed view of a fade setting: identifier, display name, a long length and an on/off flag,
	/// with the same unboxing rules as Cue.
	/// </summary>
	public class FadeConfiguration : IFadeConfiguration, IRuntimeContentObject
	{
		private readonly Torverex.Content.Model.RuntimeContentObject runtimeContentObject;
		private readonly Torverex.Content.Model.RuntimeProperty propertyIdentifier;
		private readonly Torverex.Content.Model.RuntimeProperty propertyDisplayName;
		private readonly Torverex.Content.Model.RuntimeProperty propertyLength;
		private readonly Torverex.Content.Model.RuntimeProperty propertyIsEnabled;
		public FadeConfiguration(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
		{
			this.runtimeContentObject = runtimeContentObject;
			this.propertyIdentifier = this.runtimeContentObject.FindPropertyByIdentifier("Identifier");
			this.propertyDisplayName = this.runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			this.propertyLength = this.runtimeContentObject.FindPropertyByIdentifier("Length");
			this.propertyIsEnabled = this.runtimeContentObject.FindPropertyByIdentifier("IsEnabled");
		}
		public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject 
		{
			get
			{
				return this.runtimeContentObject;
			}
		}
		public string Identifier { get { return (string) this.propertyIdentifier.Value; } }
		public string DisplayName { get { return (string) this.propertyDisplayName.Value; } }
		public long Length 
		{ 
			get { return (long) this.propertyLength.Value; } 
			set { this.propertyLength.Value = value; } 
		}
		public bool IsEnabled 
		{ 
			get { return (bool) this.propertyIsEnabled.Value; } 
			set { this.propertyIsEnabled.Value = value; } 
		}
		public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject() { return this.runtimeContentObject; }
	}
	/// <summary>
	/// Typed view of a one-dimensional intensity effect layer: the effect, its start, length and
	/// enabled flag, and a list of keyframed property animations.
	/// </summary>
	public class IntensityEffectLayer1D : IIntensityEffectLayer1D, IEffectLayer, IPropertyAnimator, IRuntimeContentObject
	{
		private readonly Torverex.Content.Model.RuntimeContentObject runtimeContentObject;
		private readonly Torverex.Content.Model.RuntimeProperty propertyIdentifier;
		private readonly Torverex.Content.Model.RuntimeProperty propertyDisplayName;
		private readonly Torverex.Content.Model.RuntimeProperty propertyEffect;
		private readonly Torverex.Content.Model.RuntimeProperty propertyStart;
		private readonly Torverex.Content.Model.RuntimeProperty propertyLength;
		private readonly Torverex.Content.Model.RuntimeProperty propertyIsEnabled;
		private readonly Torverex.Content.Model.RuntimeProperty propertyPropertyAnimations;
		public IntensityEffectLayer1D(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
		{
			this.runtimeContentObject = runtimeContentObject;
			this.propertyIdentifier = this.runtimeContentObject.FindPropertyByIdentifier("Identifier");
			this.propertyDisplayName = this.runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			this.propertyEffect = this.runtimeContentObject.FindPropertyByIdentifier("Effect");
			this.propertyStart = this.runtimeContentObject.FindPropertyByIdentifier("Start");
			this.propertyLength = this.runtimeContentObject.FindPropertyByIdentifier("Length");
			this.propertyIsEnabled = this.runtimeContentObject.FindPropertyByIdentifier("IsEnabled");
			this.propertyPropertyAnimations = this.runtimeContentObject.FindPropertyByIdentifier("PropertyAnimations");
		}
		public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject 
		{
			get
			{
				return this.runtimeContentObject;
			}
		}
		public string Identifier { get { return (string) this.propertyIdentifier.Value; } }
		public string DisplayName { get { return (string) this.propertyDisplayName.Value; } }
		/// <summary>
		/// Gives the raw effect object without a wrapper; a value of any other type throws on the
		/// cast.
		/// </summary>
		public Torverex.Content.Model.RuntimeContentObject Effect 
		{ 
			get { return (Torverex.Content.Model.RuntimeContentObject) this.propertyEffect.Value; } 
			set { this.propertyEffect.Value = value; } 
		}
		/// <summary>
		/// Start and Length are both longs and are stored on their own; nothing here checks one
		/// against the other.
		/// </summary>
		public long Start 
		{ 
			get { return (long) this.propertyStart.Value; } 
			set { this.propertyStart.Value = value; } 
		}
		public long Length 
		{ 
			get { return (long) this.propertyLength.Value; } 
			set { this.propertyLength.Value = value; } 
		}
		public bool IsEnabled 
		{ 
			get { return (bool) this.propertyIsEnabled.Value; } 
			set { this.propertyIsEnabled.Value = value; } 
		}
		/// <summary>
		/// Builds a new array on every read. It has one slot per stored entry, and the slot indices
		/// match the entry indices. A slot stays null in three cases: the entry's content class is
		/// not in ScriptClassesInfo.BaseClasses; no type named "Scripting." plus the type
		/// identifier is found; or the created object does not implement IPropertyKeyframing. For
		/// example, three entries whose second has an unlisted class give [a, null, c]. Editing the
		/// returned array changes nothing stored, so assign it back through the setter.
		/// </summary>
		public IPropertyKeyframing[] PropertyAnimations {
			get {
				if(this.propertyPropertyAnimations.Value == null)
					return null;
				System.Collections.Generic.IList<Torverex.Content.Model.RuntimeContentObject> rtcos = (System.Collections.Generic.IList<Torverex.Content.Model.RuntimeContentObject>) this.propertyPropertyAnimations.Value;
				if(rtcos == null)
					return null;
				IPropertyKeyframing[] result = new IPropertyKeyframing[rtcos.Count];
				for(int i = 0; i < rtcos.Count; i++)
				{
					Torverex.Content.Model.RuntimeContentObject rtco = rtcos[i];
					if(rtco != null && ScriptClassesInfo.BaseClasses.Contains(rtco.Type.ContentClass.Identifier))
					{
						string typeFullName = "Scripting." + rtco.Type.Identifier;
						// Passing false makes a missing type return null instead of throwing.
						// Because the name carries no assembly, only the calling assembly and the
						// core library are searched.
						System.Type type = System.Type.GetType(typeFullName, false);
						if(type != null)
						{
							// Picks the constructor that takes one argument, as every wrapper
							// class here has, and passes it the content object. The as cast leaves
							// the slot null instead of throwing.
							result[i] = Activator.CreateInstance(type, new object[] { rtco }) as IPropertyKeyframing;
						}
					}
				}
				return result;
			}
			set {
				// Null clears the stored list entirely, which differs from an empty array: a later
				// read returns null rather than an empty array.
				if(value == null)
				{
					this.propertyPropertyAnimations.Value = null;
					return;
				}
				Torverex.Content.Model.RuntimeContentObject[] buf = new Torverex.Content.Model.RuntimeContentObject[value.Length];
				for(int i = 0; i < buf.Length; i++)
					buf[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null;
				this.propertyPropertyAnimations.Value = buf;
			}
		}
		public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject() { return this.runtimeContentObject; }
	}
	/// <summary>
	/// Typed view of a mutex group: a read-only id and a list of sequences, plus playback commands
	/// that are passed on to methods on the wrapped object.
	/// </summary>
	public class MutexGroup : IMutexGroup, IRuntimeContentObject
	{
		private readonly Torverex.Content.Model.RuntimeContentObject runtimeContentObject;
		private readonly Torverex.Content.Model.RuntimeProperty propertyIdentifier;
		private readonly Torverex.Content.Model.RuntimeProperty propertyDisplayName;
		private readonly Torverex.Content.Model.RuntimeProperty propertyMutexGroupId;
		private readonly Torverex.Content.Model.RuntimeProperty propertySequences;
		/// <summary>
		/// Method handles are resolved once by name in the constructor. Each command below only
		/// forwards to one of them and returns nothing.
		/// </summary>
		private readonly Torverex.Content.Model.RuntimeContentObjectMethod methodStart;
		private readonly Torverex.Content.Model.RuntimeContentObjectMethod methodPause;
		private readonly Torverex.Content.Model.RuntimeContentObjectMethod methodContinue;
		private readonly Torverex.Content.Model.RuntimeContentObjectMethod methodStop;
		private readonly Torverex.Content.Model.RuntimeContentObjectMethod methodNextSequence;
		private readonly Torverex.Content.Model.RuntimeContentObjectMethod methodPreviousSequence;
		private readonly Torverex.Content.Model.RuntimeContentObjectMethod methodGotoSequence;
		public MutexGroup(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
		{
			this.runtimeContentObject = runtimeContentObject;
			this.propertyIdentifier = this.runtimeContentObject.FindPropertyByIdentifier("Identifier");
			this.propertyDisplayName = this.runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			this.propertyMutexGroupId = this.runtimeContentObject.FindPropertyByIdentifier("MutexGroupId");
			this.propertySequences = this.runtimeContentObject.FindPropertyByIdentifier("Sequences");
			this.methodStart = this.runtimeContentObject.FindMethodByIdentifier("Start");
			this.methodPause = this.runtimeContentObject.FindMethodByIdentifier("Pause");
			this.methodContinue = this.runtimeContentObject.FindMethodByIdentifier("Continue");
			this.methodStop = this.runtimeContentObject.FindMethodByIdentifier("Stop");
			this.methodNextSequence = this.runtimeContentObject.FindMethodByIdentifier("NextSequence");
			this.methodPreviousSequence = this.runtimeContentObject.FindMethodByIdentifier("PreviousSequence");
			this.methodGotoSequence = this.runtimeContentObject.FindMethodByIdentifier("GotoSequence");
		}
		public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject 
		{
			get
			{
				return this.runtimeContentObject;
			}
		}
		public string Identifier { get { return (string) this.propertyIdentifier.Value; } }
		public string DisplayName { get { return (string) this.propertyDisplayName.Value; } }
		/// <summary>
		/// No setter, and the stored value must be a boxed int exactly or the unboxing cast throws.
		/// </summary>
		public int MutexGroupId { get { return (int) this.propertyMutexGroupId.Value; } }
		/// <summary>
		/// Builds a new ISequence array on each read, in the same way as PropertyAnimations. An
		/// empty stored list gives an empty array, not null.
		/// </summary>
		public ISequence[] Sequences {
			get {
				if(this.propertySequences.Value == null)
					return null;
				System.Collections.Generic.IList<Torverex.Content.Model.RuntimeContentObject> rtcos = (System.Collections.Generic.IList<Torverex.Content.Model.RuntimeContentObject>) this.propertySequences.Value;
				if(rtcos == null)
					return null;
				ISequence[] result = new ISequence[rtcos.Count];
				for(int i = 0; i < rtcos.Count; i++)
				{
					Torverex.Content.Model.RuntimeContentObject rtco = rtcos[i];
					// Elements whose content class is not in ScriptClassesInfo.BaseClasses are
					// skipped and leave a null slot. The slot at the same index stays null, so
					// positions are never shifted.
					if(rtco != null && ScriptClassesInfo.BaseClasses.Contains(rtco.Type.ContentClass.Identifier))
					{
						// The class name is the namespace plus the element's type identifier; for
						// a type identifier Foo it looks up Scripting.Foo.
						string typeFullName = "Scripting." + rtco.Type.Identifier;
						System.Type type = System.Type.GetType(typeFullName, false);
						if(type != null)
						{
							// The created object must implement ISequence; otherwise the as cast
							// leaves this slot null.
							result[i] = Activator.CreateInstance(type, new object[] { rtco }) as ISequence;
						}
					}
				}
				return result;
			}
			set {
				// Assigning null removes the stored list instead of storing an empty one.
				if(value == null)
				{
					this.propertySequences.Value = null;
					return;
				}
				Torverex.Content.Model.RuntimeContentObject[] buf = new Torverex.Content.Model.RuntimeContentObject[value.Length];
				for(int i = 0; i < buf.Length; i++)
					buf[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null;
				// Stores a new array built from the unwrapped elements. Changing the array the
				// caller passed in later has no effect on what was stored.
				this.propertySequences.Value = buf;
			}
		}
		public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject() { return this.runtimeContentObject; }
		/// <summary>
		/// Passes an empty argument array, since the target method takes no parameters.
		/// </summary>
		public void Start() 
		{
			this.methodStart.Invoke(new object[] {});
		}
		public void Pause() 
		{
			this.methodPause.Invoke(new object[] {});
		}
		public void Continue() 
		{
			this.methodContinue.Invoke(new object[] {});
		}
		public void Stop() 
		{
			this.methodStop.Invoke(new object[] {});
		}
		public void NextSequence() 
		{
			this.methodNextSequence.Invoke(new object[] {});
		}
		public void PreviousSequence() 
		{
			this.methodPreviousSequence.Invoke(new object[] {});
		}
		public void GotoSequence(int index) 
		{
			// The index is boxed into a one-element argument array. No range check is made here,
			// so any limits are left to the invoked method.
			this.methodGotoSequence.Invoke(new object[] {index});
		}
	}
	/// <summary>
	/// Typed view of an RGBW 3D effect placed on a sequence. It holds the effect and its placement
	/// in space (position, size, pan, tilt, roll) and in time (start, length, offset). It also has
	/// an enabled flag, fade-in and fade-out settings, and property animations.
	/// </summary>
	public class RGBWEffect3DSequenceItem : IRGBWEffect3DSequenceItem, IChannelGroupEffect3DSequenceItem, IChannelGroupEffectSequenceItem, ISequenceItem, IPropertyAnimator, IRuntimeContentObject
	{
		private readonly Torverex.Content.Model.RuntimeContentObject runtimeContentObject;
		private readonly Torverex.Content.Model.RuntimeProperty propertyIdentifier;
		private readonly Torverex.Content.Model.RuntimeProperty propertyDisplayName;
		private readonly Torverex.Content.Model.RuntimeProperty propertyEffect;
		private readonly Torverex.Content.Model.RuntimeProperty propertyPosition;
		private readonly Torverex.Content.Model.RuntimeProperty propertySize;
		private readonly Torverex.Content.Model.RuntimeProperty propertyPan;
		private readonly Torverex.Content.Model.RuntimeProperty propertyTilt;
		private readonly Torverex.Content.Model.RuntimeProperty propertyRoll;
		private readonly Torverex.Content.Model.RuntimeProperty propertyStart;
		private readonly Torverex.Content.Model.RuntimeProperty propertyLength;
		private readonly Torverex.Content.Model.RuntimeProperty propertyOffset;
		private readonly Torverex.Content.Model.RuntimeProperty propertyIsEnabled;
		private readonly Torverex.Content.Model.RuntimeProperty propertyFadeInConfiguration;
		private readonly Torverex.Content.Model.RuntimeProperty propertyFadeOutConfiguration;
		private readonly Torverex.Content.Model.RuntimeProperty propertyPropertyAnimations;
		public RGBWEffect3DSequenceItem(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
		{
			this.runtimeContentObject = runtimeContentObject;
			this.propertyIdentifier = this.runtimeContentObject.FindPropertyByIdentifier("Identifier");
			this.propertyDisplayName = this.runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			this.propertyEffect = this.runtimeContentObject.FindPropertyByIdentifier("Effect");
			this.propertyPosition = this.runtimeContentObject.FindPropertyByIdentifier("Position");
			this.propertySize = this.runtimeContentObject.FindPropertyByIdentifier("Size");
			this.propertyPan = this.runtimeContentObject.FindPropertyByIdentifier("Pan");
			this.propertyTilt = this.runtimeContentObject.FindPropertyByIdentifier("Tilt");
			this.propertyRoll = this.runtimeContentObject.FindPropertyByIdentifier("Roll");
			this.propertyStart = this.runtimeContentObject.FindPropertyByIdentifier("Start");
			this.propertyLength = this.runtimeContentObject.FindPropertyByIdentifier("Length");
			this.propertyOffset = this.runtimeContentObject.FindPropertyByIdentifier("Offset");
			this.propertyIsEnabled = this.runtimeContentObject.FindPropertyByIdentifier("IsEnabled");
			this.propertyFadeInConfiguration = this.runtimeContentObject.FindPropertyByIdentifier("FadeInConfiguration");
			this.propertyFadeOutConfiguration = this.runtimeContentObject.FindPropertyByIdentifier("FadeOutConfiguration");
			this.propertyPropertyAnimations = this.runtimeContentObject.FindPropertyByIdentifier("PropertyAnimations");
		}
		public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject 
		{
			get
			{
				return this.runtimeContentObject;
			}
		}
		public string Identifier { get { return (string) this.propertyIdentifier.Value; } }
		public string DisplayName { get { return (string) this.propertyDisplayName.Value; } }
		/// <summary>
		/// Returns the raw effect object without a wrapper, as IntensityEffectLayer1D does.
		/// </summary>
		public  Torverex.Content.Model.RuntimeContentObject Effect 
		{ 
			get { return (Torverex.Content.Model.RuntimeContentObject) this.propertyEffect.Value; } 
			set { this.propertyEffect.Value = value; } 
		}
		/// <summary>
		/// Position and Size share the Vector3D type and are cast directly from the stored value.
		/// </summary>
		public Torverex.Scripting.Compatibility.Vector3D Position 
		{ 
			get { return (Torverex.Scripting.Compatibility.Vector3D) this.propertyPosition.Value; } 
			set { this.propertyPosition.Value = value; } 
		}
		public Torverex.Scripting.Compatibility.Vector3D Size 
		{ 
			get { return (Torverex.Scripting.Compatibility.Vector3D) this.propertySize.Value; } 
			set { this.propertySize.Value = value; } 
		}
		/// <summary>
		/// Pan, Tilt and Roll unbox as double, so a stored float or int throws InvalidCastException
		/// on read.
		/// </summary>
		public double Pan 
		{ 
			get { return (double) this.propertyPan.Value; } 
			set { this.propertyPan.Value = value; } 
		}
		public double Tilt 
		{ 
			get { return (double) this.propertyTilt.Value; } 
			set { this.propertyTilt.Value = value; } 
		}
		public double Roll 
		{ 
			get { return (double) this.propertyRoll.Value; } 
			set { this.propertyRoll.Value = value; } 
		}
		public long Start 
		{ 
			get { return (long) this.propertyStart.Value; } 
			set { this.propertyStart.Value = value; } 
		}
		public long Length 
		{ 
			get { return (long) this.propertyLength.Value; } 
			set { this.propertyLength.Value = value; } 
		}
		/// <summary>
		/// A long beside Start and Length; nothing here relates it to them.
		/// </summary>
		public long Offset 
		{ 
			get { return (long) this.propertyOffset.Value; } 
			set { this.propertyOffset.Value = value; } 
		}
		public bool IsEnabled 
		{ 
			get { return (bool) this.propertyIsEnabled.Value; } 
			set { this.propertyIsEnabled.Value = value; } 
		}
		/// <summary>
		/// Returns the raw content object, not a FadeConfiguration. Code that wants typed access
		/// can pass it to the FadeConfiguration constructor.
		/// </summary>
		public  Torverex.Content.Model.RuntimeContentObject FadeInConfiguration 
		{ 
			get { return (Torverex.Content.Model.RuntimeContentObject) this.propertyFadeInConfiguration.Value; } 
			set { this.propertyFadeInConfiguration.Value = value; } 
		}
		public  Torverex.Content.Model.RuntimeContentObject FadeOutConfiguration 
		{ 
			get { return (Torverex.Content.Model.RuntimeContentObject) this.propertyFadeOutConfiguration.Value; } 
			set { this.propertyFadeOutConfiguration.Value = value; } 
		}
		/// <summary>
		/// Works like IntensityEffectLayer1D.PropertyAnimations: a new array on each read, unlisted
		/// or unresolved elements left as null at their index, and null meaning no stored list.
		/// </summary>
		public IPropertyKeyframing[] PropertyAnimations {
			get {
				if(this.propertyPropertyAnimations.Value == null)
					return null;
				System.Collections.Generic.IList<Torverex.Content.Model.RuntimeContentObject> rtcos = (System.Collections.Generic.IList<Torverex.Content.Model.RuntimeContentObject>) this.propertyPropertyAnimations.Value;
				if(rtcos == null)
					return null;
				IPropertyKeyframing[] result = new IPropertyKeyframing[rtcos.Count];
				for(int i = 0; i < rtcos.Count; i++)
				{
					Torverex.Content.Model.RuntimeContentObject rtco = rtcos[i];
					if(rtco != null && ScriptClassesInfo.BaseClasses.Contains(rtco.Type.ContentClass.Identifier))
					{
						string typeFullName = "Scripting." + rtco.Type.Identifier;
						System.Type type = System.Type.GetType(typeFullName, false);
						if(type != null)
						{
							result[i] = Activator.CreateInstance(type, new object[] { rtco }) as IPropertyKeyframing;
						}
					}
				}
				return result;
			}
			set {
				// Null clears the list. Otherwise each element is unwrapped in order, and null
				// slots are kept so indices are preserved.
				if(value == null)
				{
					this.propertyPropertyAnimations.Value = null;
					return;
				}
				Torverex.Content.Model.RuntimeContentObject[] buf = new Torverex.Content.Model.RuntimeContentObject[value.Length];
				for(int i = 0; i < buf.Length; i++)
					buf[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null;
				this.propertyPropertyAnimations.Value = buf;
			}
		}
		public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject() { return this.runtimeContentObject; }
	}
	/// <summary>
	/// Typed view of a trigger point in a sequence: a read-only identifier and display name, and a
	/// position that can be written.
	/// </summary>
	public class TriggerPoint : ISequenceTriggerPoint, IRuntimeContentObject
	{
		private readonly Torverex.Content.Model.RuntimeContentObject runtimeContentObject;
		private readonly Torverex.Content.Model.RuntimeProperty propertyIdentifier;
		private readonly Torverex.Content.Model.RuntimeProperty propertyDisplayName;
		private readonly Torverex.Content.Model.RuntimeProperty propertyPosition;
		public TriggerPoint(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
		{
			this.runtimeContentObject = runtimeContentObject;
			this.propertyIdentifier = this.runtimeContentObject.FindPropertyByIdentifier("Identifier");
			this.propertyDisplayName = this.runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			this.propertyPosition = this.runtimeContentObject.FindPropertyByIdentifier("Position");
		}
		public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject 
		{
			get
			{
				return this.runtimeContentObject;
			}
		}
		public string Identifier { get { return (string) this.propertyIdentifier.Value; } }
		public string DisplayName { get { return (string) this.propertyDisplayName.Value; } }
		/// <summary>
		/// A long that must be stored boxed as long exactly for the unboxing cast to succeed.
		/// </summary>
		public long Position 
		{ 
			get { return (long) this.propertyPosition.Value; } 
			set { this.propertyPosition.Value = value; } 
		}
		public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject() { return this.runtimeContentObject; }
	}
}
