/*
 * Gives typed views of three kinds of content scene. The scenes differ only in the element type of
 * their Values collection: a color type, an intensity type, or an RGBW color type. Each also has
 * parallel position and size collections. As with the other wrappers in this namespace, the
 * constructor resolves property handles once. After that, every getter casts the live stored
 * value, and every setter writes its argument straight back. Nothing is cached, and nothing checks
 * that the three collections line up with one another.
 */
namespace Scripting
{
	/// <summary>
	/// Scene whose Values hold ProPhotoColor entries, alongside Vector3D positions and Size3D
	/// sizes.
	/// </summary>
	public class ColorScene : IColorScene, IContentScene, IRuntimeContentObject
	{
		private readonly Torverex.Content.Model.RuntimeContentObject runtimeContentObject;
		private readonly Torverex.Content.Model.RuntimeProperty propertyIdentifier;
		private readonly Torverex.Content.Model.RuntimeProperty propertyDisplayName;
		private readonly Torverex.Content.Model.RuntimeProperty propertyValues;
		private readonly Torverex.Content.Model.RuntimeProperty propertyFunctionPositions;
		private readonly Torverex.Content.Model.RuntimeProperty propertyFunctionSizes;
		/// <summary>
		/// Looks up the five property handles by fixed identifiers. A null argument throws
		/// NullReferenceException on the first lookup.
		/// </summary>
		public ColorScene(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
		{
			this.runtimeContentObject = runtimeContentObject;
			this.propertyIdentifier = this.runtimeContentObject.FindPropertyByIdentifier("Identifier");
			this.propertyDisplayName = this.runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			this.propertyValues = this.runtimeContentObject.FindPropertyByIdentifier("Values");
			this.propertyFunctionPositions = this.runtimeContentObject.FindPropertyByIdentifier("FunctionPositions");
			this.propertyFunctionSizes = this.runtimeContentObject.FindPropertyByIdentifier("FunctionSizes");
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
		/// The getter casts to the exact generic type, so a stored collection with any other
		/// element type throws InvalidCastException. A null stored value comes back as null if the
		/// collection type is a class.
		/// </summary>
		public Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.ProPhotoColor> Values 
		{ 
			get { return (Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.ProPhotoColor>) this.propertyValues.Value; } 
			set { this.propertyValues.Value = value; } 
		}
		/// <summary>
		/// FunctionPositions and FunctionSizes are read and written apart from Values. Callers that
		/// change the number of entries in one must change the others themselves.
		/// </summary>
		public Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.Vector3D> FunctionPositions 
		{ 
			get { return (Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.Vector3D>) this.propertyFunctionPositions.Value; } 
			set { this.propertyFunctionPositions.Value = value; } 
		}
		public Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.Size3D> FunctionSizes 
		{ 
			get { return (Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.Size3D>) this.propertyFunctionSizes.Value; } 
			set { this.propertyFunctionSizes.Value = value; } 
		}
		/// <summary>
		/// Returns the same reference as the RuntimeContentObject property.
		/// </summary>
		public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject() { return this.runtimeContentObject; }
	}
	/// <summary>
	/// Scene whose Values hold HdrIntensity entries; apart from that element type it matches
	/// ColorScene member for member.
	/// </summary>
	public class IntensityScene : IIntensityScene, IContentScene, IRuntimeContentObject
	{
		private readonly Torverex.Content.Model.RuntimeContentObject runtimeContentObject;
		private readonly Torverex.Content.Model.RuntimeProperty propertyIdentifier;
		private readonly Torverex.Content.Model.RuntimeProperty propertyDisplayName;
		private readonly Torverex.Content.Model.RuntimeProperty propertyValues;
		private readonly Torverex.Content.Model.RuntimeProperty propertyFunctionPositions;
		private readonly Torverex.Content.Model.RuntimeProperty propertyFunctionSizes;
		public IntensityScene(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
		{
			this.runtimeContentObject = runtimeContentObject;
			this.propertyIdentifier = this.runtimeContentObject.FindPropertyByIdentifier("Identifier");
			this.propertyDisplayName = this.runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			this.propertyValues = this.runtimeContentObject.FindPropertyByIdentifier("Values");
			this.propertyFunctionPositions = this.runtimeContentObject.FindPropertyByIdentifier("FunctionPositions");
			this.propertyFunctionSizes = this.runtimeContentObject.FindPropertyByIdentifier("FunctionSizes");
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
		/// Cast to the HdrIntensity collection type exactly; a color collection stored here would
		/// throw on read.
		/// </summary>
		public Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.HdrIntensity> Values 
		{ 
			get { return (Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.HdrIntensity>) this.propertyValues.Value; } 
			set { this.propertyValues.Value = value; } 
		}
		public Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.Vector3D> FunctionPositions 
		{ 
			get { return (Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.Vector3D>) this.propertyFunctionPositions.Value; } 
			set { this.propertyFunctionPositions.Value = value; } 
		}
		public Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.Size3D> FunctionSizes 
		{ 
			get { return (Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.Size3D>) this.propertyFunctionSizes.Value; } 
			set { this.propertyFunctionSizes.Value = value; } 
		}
		public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject() { return this.runtimeContentObject; }
	}
	/// <summary>
	/// Scene whose Values hold RgbwColor entries; apart from that element type it matches
	/// ColorScene member for member.
	/// </summary>
	public class RgbwScene : IRgbwScene, IContentScene, IRuntimeContentObject
	{
		private readonly Torverex.Content.Model.RuntimeContentObject runtimeContentObject;
		private readonly Torverex.Content.Model.RuntimeProperty propertyIdentifier;
		private readonly Torverex.Content.Model.RuntimeProperty propertyDisplayName;
		private readonly Torverex.Content.Model.RuntimeProperty propertyValues;
		private readonly Torverex.Content.Model.RuntimeProperty propertyFunctionPositions;
		private readonly Torverex.Content.Model.RuntimeProperty propertyFunctionSizes;
		public RgbwScene(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
		{
			this.runtimeContentObject = runtimeContentObject;
			this.propertyIdentifier = this.runtimeContentObject.FindPropertyByIdentifier("Identifier");
			this.propertyDisplayName = this.runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			this.propertyValues = this.runtimeContentObject.FindPropertyByIdentifier("Values");
			this.propertyFunctionPositions = this.runtimeContentObject.FindPropertyByIdentifier("FunctionPositions");
			this.propertyFunctionSizes = this.runtimeContentObject.FindPropertyByIdentifier("FunctionSizes");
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
		/// Cast to the RgbwColor collection type exactly. Assigning through the setter replaces the
		/// whole collection value rather than editing entries.
		/// </summary>
		public Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.RgbwColor> Values 
		{ 
			get { return (Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.RgbwColor>) this.propertyValues.Value; } 
			set { this.propertyValues.Value = value; } 
		}
		public Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.Vector3D> FunctionPositions 
		{ 
			get { return (Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.Vector3D>) this.propertyFunctionPositions.Value; } 
			set { this.propertyFunctionPositions.Value = value; } 
		}
		public Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.Size3D> FunctionSizes 
		{ 
			get { return (Torverex.Content.Model.CollectionPropertyValue<Torverex.Scripting.Compatibility.Size3D>) this.propertyFunctionSizes.Value; } 
			set { this.propertyFunctionSizes.Value = value; } 
		}
		public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject() { return this.runtimeContentObject; }
	}
}
