/*
 * Wraps runtime content objects in seven strongly typed layered-effect classes: 3D intensity, and
 * 1D, 2D and 3D color and RGBW. Each constructor takes a RuntimeContentObject and caches five
 * named RuntimeProperty handles from it. Every accessor then reads or writes those handles' Value,
 * so the wrappers hold no data of their own. Layers converts between the stored list of raw
 * content objects and an array of layer wrappers. The getter picks each wrapper class at run time
 * by reflection from the content type identifier, and the setter unwraps the wrappers again. The
 * only call order needed is construction before use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Torverex.Content;
using Torverex.Content.Model;

namespace Scripting {

    /// <summary>
    /// Wraps content whose layers are IIntensityEffectLayer3D. It keeps no property values itself:
    /// every getter reads, and every setter writes, the handles cached at construction. Its state
    /// is therefore whatever the wrapped content object holds at the moment of the call.
    /// </summary>
    public class Layered3DIntensityEffect : ILayered3DIntensityEffect, IIntensity3DRenderEffect, IIntensity3DEffect, IRuntimeContentObject, IRenderEffect, IEffect, ILayeredEffect
    {
        /// <summary>
        /// The wrapped object is kept so that GetRuntimeContentObject and the RuntimeContentObject
        /// property can hand it back unchanged.
        /// </summary>
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyLayers;
        private readonly RuntimeProperty _propertyBackgroundEffect;
        private readonly RuntimeProperty _propertyIsBackgroundEnabled;

        /// <summary>
        /// Each of the five properties is looked up once, by an identifier string that must match
        /// the content type's property identifier exactly. Later accessors use the cached handles
        /// without looking them up again.
        /// </summary>
        public Layered3DIntensityEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyLayers = _runtimeContentObject.FindPropertyByIdentifier("Layers");
            _propertyBackgroundEffect = _runtimeContentObject.FindPropertyByIdentifier("BackgroundEffect");
            _propertyIsBackgroundEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsBackgroundEnabled");
        }

        /// <summary>
        /// Returns the same instance as GetRuntimeContentObject.
        /// </summary>
        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }



        /// <summary>
        /// Read-only in this wrapper. The cast passes a null stored value through as null, and
        /// throws InvalidCastException if the value is anything other than a string.
        /// </summary>
        public String Identifier
        {
            get { return (String)_propertyIdentifier.Value; }
        }

        /// <summary>
        /// Follows the same cast rules as Identifier: null passes through, and a non-string value
        /// throws.
        /// </summary>
        public String DisplayName
        {
            get { return (String)_propertyDisplayName.Value; }
        }

        

        /// <summary>
        /// Each get builds a new array filled with new wrapper instances. Editing the returned
        /// array, or replacing its slots, changes nothing stored until the array is assigned back
        /// through the setter.
        /// </summary>
        public IIntensityEffectLayer3D[] Layers
        {
            get
            {
                // An unset property yields null rather than an empty array, so callers must handle
                // both null and zero length.
                if (_propertyLayers.Value == null)
                    return null;
                // The stored value must implement IList<RuntimeContentObject>, or this cast
                // throws. Arrays written by the setter qualify, because a single-dimension array
                // implements IList<T>.
                var value = (IList<RuntimeContentObject>)_propertyLayers.Value;
                if (value == null)
                    return null;
                // The result always has the stored list's length, and a slot stays null when no
                // wrapper is made. This keeps indexes aligned one to one with the stored layers.
                // For example, a stored list of three whose middle entry is null yields an array
                // of three with index 1 null.
                var ret = new IIntensityEffectLayer3D[value.Count];
                for (var i = 0; i < value.Count; i++)
                {
                    var obj = value[i];
                    // Only entries whose content class identifier appears in
                    // ScriptClassesInfo.BaseClasses are wrapped. A null entry, or one of any other
                    // content class, leaves its slot null.
                    if (obj != null && ScriptClassesInfo.BaseClasses.Contains(obj.Type.ContentClass.Identifier))
                    {
                        // The class name is the namespace prefix plus the content type identifier,
                        // so the type identifier must match a class name under
                        // Scripting exactly. Because throwOnError is false, a missing
                        // class yields null instead of an exception. A name without an assembly
                        // qualifier is looked up only in the calling assembly and mscorlib.
                        var type = Type.GetType("Scripting." + obj.Type.Identifier, false);
                        // The resolved class needs a public constructor that takes a single
                        // RuntimeContentObject, as the classes here have. Without one, Activator
                        // throws MissingMethodException, and an exception thrown inside that
                        // constructor surfaces wrapped in TargetInvocationException. A class that
                        // exists but does not implement IIntensityEffectLayer3D leaves its slot
                        // null through the as cast.
                        if (type != null)
                            ret[i] = Activator.CreateInstance(type, new object[] { obj }) as IIntensityEffectLayer3D;
                    }
                }
                // The array is returned even when every slot is null, so a non-null result does
                // not mean any layer was resolved.
                return ret;
            }
            set
            {
                // Assigning null clears the stored property instead of storing an empty list.
                // Assigning an empty array stores a zero-length list instead.
                if (value == null)
                {
                    _propertyLayers.Value = null;
                    return;
                }
                // A fresh array is built, so the stored list never shares storage with the
                // caller's array, and later edits to the caller's array are not stored.
                var list = new RuntimeContentObject[value.Length];
                for (var i = 0; i < list.Length; i++)
                {
                    // Each wrapper is unwrapped to its underlying content object, and null entries
                    // stay null. Positions stay aligned with what the getter later returns.
                    list[i] = value[i]!=null ? value[i].GetRuntimeContentObject() : null;
                }
                // The whole list is replaced in one assignment; the previously stored list is not
                // updated element by element.
                _propertyLayers.Value = list;
            }
        }

        /// <summary>
        /// Unlike Layers, the background effect is passed through as a raw RuntimeContentObject,
        /// and no wrapper is built for it. The getter cast throws if the stored value is any other
        /// type.
        /// </summary>
        public RuntimeContentObject BackgroundEffect
        {
            get { return (RuntimeContentObject)_propertyBackgroundEffect.Value; }
            set { _propertyBackgroundEffect.Value = value; }
        }

        /// <summary>
        /// This is an unboxing cast. A read throws NullReferenceException if the stored value is
        /// null, and InvalidCastException if it is not a boxed bool. The setter stores the value
        /// boxed.
        /// </summary>
        public bool IsBackgroundEnabled
        {
            get { return (Boolean)_propertyIsBackgroundEnabled.Value; }
            set { _propertyIsBackgroundEnabled.Value = value; }
        }

        #region IRuntimeContentObject Members

        /// <summary>
        /// Returns the instance given to the constructor. The Layers setters make this call on each
        /// element to unwrap it, and this wrapper can be unwrapped the same way wherever it is held
        /// as an IRuntimeContentObject.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        #endregion
}
    /// <summary>
    /// Has the same structure as the 3D intensity wrapper, for content whose layers are
    /// IColorEffectLayer1D. Only the Layers element type and the list of implemented interfaces
    /// differ.
    /// </summary>
    public class Layered1DColorEffect : ILayered1DColorEffect, IColor1DRenderEffect, IColor1DEffect, IRuntimeContentObject, IRenderEffect, IEffect, ILayeredEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyLayers;
        private readonly RuntimeProperty _propertyBackgroundEffect;
        private readonly RuntimeProperty _propertyIsBackgroundEnabled;

        /// <summary>
        /// Looks up the same five identifiers as every other wrapper here, so one content object
        /// with those properties could be wrapped by any of these classes. The interface each
        /// Layers element must implement is what tells them apart.
        /// </summary>
        public Layered1DColorEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyLayers = _runtimeContentObject.FindPropertyByIdentifier("Layers");
            _propertyBackgroundEffect = _runtimeContentObject.FindPropertyByIdentifier("BackgroundEffect");
            _propertyIsBackgroundEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsBackgroundEnabled");
        }

        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }



        public String Identifier
        {
            get { return (String)_propertyIdentifier.Value; }
        }

        public String DisplayName
        {
            get { return (String)_propertyDisplayName.Value; }
        }

        

        /// <summary>
        /// Every read of Layers builds new wrapper objects. Identity comparisons between arrays
        /// from two separate reads therefore fail even when the stored list has not changed.
        /// </summary>
        public IColorEffectLayer1D[] Layers
        {
            get
            {
                if (_propertyLayers.Value == null)
                    return null;
                // Throws InvalidCastException if something other than a list of
                // RuntimeContentObject was stored in Layers.
                var value = (IList<RuntimeContentObject>)_propertyLayers.Value;
                if (value == null)
                    return null;
                var ret = new IColorEffectLayer1D[value.Count];
                for (var i = 0; i < value.Count; i++)
                {
                    var obj = value[i];
                    // Each element is checked by its content class identifier first, and only then
                    // by its type identifier. An element of an unlisted content class is skipped
                    // before any reflection takes place.
                    if (obj != null && ScriptClassesInfo.BaseClasses.Contains(obj.Type.ContentClass.Identifier))
                    {
                        // The lookup uses the type identifier, not the content class identifier
                        // checked just above. A type identifier of Foo, for instance, resolves
                        // only if a class named Scripting.Foo exists.
                        var type = Type.GetType("Scripting." + obj.Type.Identifier, false);
                        // A resolved class that does not implement IColorEffectLayer1D still gets
                        // constructed, but the as cast turns the result into null in the array.
                        if (type != null)
                            ret[i] = Activator.CreateInstance(type, new object[] { obj }) as IColorEffectLayer1D;
                    }
                }
                return ret;
            }
            set
            {
                if (value == null)
                {
                    // This is the only path that stores null. A non-null array of any length,
                    // including zero, is stored as a list.
                    _propertyLayers.Value = null;
                    return;
                }
                var list = new RuntimeContentObject[value.Length];
                for (var i = 0; i < list.Length; i++)
                {
                    // A slot is unwrapped through its own GetRuntimeContentObject, so the stored
                    // object is whatever that wrapper reports, not necessarily a new one.
                    list[i] = value[i]!=null ? value[i].GetRuntimeContentObject() : null;
                }
                _propertyLayers.Value = list;
            }
        }

        public RuntimeContentObject BackgroundEffect
        {
            get { return (RuntimeContentObject)_propertyBackgroundEffect.Value; }
            // Stored as given, with no check of its content class or type. A later reader may get
            // back any RuntimeContentObject, or null.
            set { _propertyBackgroundEffect.Value = value; }
        }

        public bool IsBackgroundEnabled
        {
            get { return (Boolean)_propertyIsBackgroundEnabled.Value; }
            // Writing false stores a boxed false, unlike Layers, where assigning null removes the
            // value altogether.
            set { _propertyIsBackgroundEnabled.Value = value; }
        }

        #region IRuntimeContentObject Members

        /// <summary>
        /// Returns the wrapped object, which is also available through the RuntimeContentObject
        /// property.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        #endregion
}
    /// <summary>
    /// Same pattern for content whose layers are IColorEffectLayer2D. Its Background and Identifier
    /// accessors behave exactly as in the other wrappers.
    /// </summary>
    public class Layered2DColorEffect : ILayered2DColorEffect, IColor2DRenderEffect, IColor2DEffect, IRuntimeContentObject, IRenderEffect, IEffect, ILayeredEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyLayers;
        private readonly RuntimeProperty _propertyBackgroundEffect;
        private readonly RuntimeProperty _propertyIsBackgroundEnabled;

        public Layered2DColorEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyLayers = _runtimeContentObject.FindPropertyByIdentifier("Layers");
            _propertyBackgroundEffect = _runtimeContentObject.FindPropertyByIdentifier("BackgroundEffect");
            _propertyIsBackgroundEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsBackgroundEnabled");
        }

        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }



        public String Identifier
        {
            get { return (String)_propertyIdentifier.Value; }
        }

        public String DisplayName
        {
            get { return (String)_propertyDisplayName.Value; }
        }

        

        public IColorEffectLayer2D[] Layers
        {
            get
            {
                // Returns null only when nothing is stored. A stored empty list instead yields a
                // zero-length array.
                if (_propertyLayers.Value == null)
                    return null;
                var value = (IList<RuntimeContentObject>)_propertyLayers.Value;
                if (value == null)
                    return null;
                var ret = new IColorEffectLayer2D[value.Count];
                for (var i = 0; i < value.Count; i++)
                {
                    var obj = value[i];
                    // Wrapper creation depends on the global set in ScriptClassesInfo.BaseClasses.
                    // Changing that set changes which slots in every wrapper's Layers come back
                    // filled.
                    if (obj != null && ScriptClassesInfo.BaseClasses.Contains(obj.Type.ContentClass.Identifier))
                    {
                        var type = Type.GetType("Scripting." + obj.Type.Identifier, false);
                        if (type != null)
                            ret[i] = Activator.CreateInstance(type, new object[] { obj }) as IColorEffectLayer2D;
                    }
                }
                return ret;
            }
            set
            {
                if (value == null)
                {
                    _propertyLayers.Value = null;
                    return;
                }
                var list = new RuntimeContentObject[value.Length];
                for (var i = 0; i < list.Length; i++)
                {
                    // Unwrapping happens element by element, so the stored array may contain any
                    // mix of objects and nulls.
                    list[i] = value[i]!=null ? value[i].GetRuntimeContentObject() : null;
                }
                _propertyLayers.Value = list;
            }
        }

        public RuntimeContentObject BackgroundEffect
        {
            get { return (RuntimeContentObject)_propertyBackgroundEffect.Value; }
            set { _propertyBackgroundEffect.Value = value; }
        }

        public bool IsBackgroundEnabled
        {
            // Reading throws whenever the underlying property has never been given a bool value.
            get { return (Boolean)_propertyIsBackgroundEnabled.Value; }
            set { _propertyIsBackgroundEnabled.Value = value; }
        }

        #region IRuntimeContentObject Members

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        #endregion
}
    /// <summary>
    /// Handles content whose layers are IColorEffectLayer3D, following the pattern of the other
    /// wrappers in this file.
    /// </summary>
    public class Layered3DColorEffect : ILayered3DColorEffect, IColor3DRenderEffect, IColor3DEffect, IRuntimeContentObject, IRenderEffect, IEffect, ILayeredEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyLayers;
        private readonly RuntimeProperty _propertyBackgroundEffect;
        private readonly RuntimeProperty _propertyIsBackgroundEnabled;

        public Layered3DColorEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyLayers = _runtimeContentObject.FindPropertyByIdentifier("Layers");
            _propertyBackgroundEffect = _runtimeContentObject.FindPropertyByIdentifier("BackgroundEffect");
            _propertyIsBackgroundEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsBackgroundEnabled");
        }

        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }



        public String Identifier
        {
            get { return (String)_propertyIdentifier.Value; }
        }

        public String DisplayName
        {
            get { return (String)_propertyDisplayName.Value; }
        }

        

        public IColorEffectLayer3D[] Layers
        {
            get
            {
                if (_propertyLayers.Value == null)
                    return null;
                var value = (IList<RuntimeContentObject>)_propertyLayers.Value;
                if (value == null)
                    return null;
                var ret = new IColorEffectLayer3D[value.Count];
                for (var i = 0; i < value.Count; i++)
                {
                    var obj = value[i];
                    if (obj != null && ScriptClassesInfo.BaseClasses.Contains(obj.Type.ContentClass.Identifier))
                    {
                        // If the type identifier names a class outside this assembly and outside
                        // mscorlib, the lookup returns null and the slot is left empty.
                        var type = Type.GetType("Scripting." + obj.Type.Identifier, false);
                        if (type != null)
                            ret[i] = Activator.CreateInstance(type, new object[] { obj }) as IColorEffectLayer3D;
                    }
                }
                return ret;
            }
            set
            {
                if (value == null)
                {
                    _propertyLayers.Value = null;
                    return;
                }
                var list = new RuntimeContentObject[value.Length];
                for (var i = 0; i < list.Length; i++)
                {
                    list[i] = value[i]!=null ? value[i].GetRuntimeContentObject() : null;
                }
                // Replaces the list; a getter call afterwards rebuilds wrappers from the newly
                // stored objects.
                _propertyLayers.Value = list;
            }
        }

        public RuntimeContentObject BackgroundEffect
        {
            get { return (RuntimeContentObject)_propertyBackgroundEffect.Value; }
            set { _propertyBackgroundEffect.Value = value; }
        }

        public bool IsBackgroundEnabled
        {
            get { return (Boolean)_propertyIsBackgroundEnabled.Value; }
            set { _propertyIsBackgroundEnabled.Value = value; }
        }

        #region IRuntimeContentObject Members

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        #endregion
}
    /// <summary>
    /// Wraps content whose layers are IRGBWEffectLayer1D; otherwise it behaves like the other
    /// layered wrappers.
    /// </summary>
    public class Layered1DRgbwEffect : ILayered1DRgbwEffect, IRGBW1DRenderEffect, IRGBW1DEffect, IRuntimeContentObject, IRenderEffect, IEffect, ILayeredEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyLayers;
        private readonly RuntimeProperty _propertyBackgroundEffect;
        private readonly RuntimeProperty _propertyIsBackgroundEnabled;

        public Layered1DRgbwEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyLayers = _runtimeContentObject.FindPropertyByIdentifier("Layers");
            _propertyBackgroundEffect = _runtimeContentObject.FindPropertyByIdentifier("BackgroundEffect");
            _propertyIsBackgroundEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsBackgroundEnabled");
        }

        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }



        public String Identifier
        {
            get { return (String)_propertyIdentifier.Value; }
        }

        public String DisplayName
        {
            get { return (String)_propertyDisplayName.Value; }
        }

        

        public IRGBWEffectLayer1D[] Layers
        {
            get
            {
                if (_propertyLayers.Value == null)
                    return null;
                var value = (IList<RuntimeContentObject>)_propertyLayers.Value;
                if (value == null)
                    return null;
                var ret = new IRGBWEffectLayer1D[value.Count];
                for (var i = 0; i < value.Count; i++)
                {
                    var obj = value[i];
                    if (obj != null && ScriptClassesInfo.BaseClasses.Contains(obj.Type.ContentClass.Identifier))
                    {
                        var type = Type.GetType("Scripting." + obj.Type.Identifier, false);
                        if (type != null)
                            ret[i] = Activator.CreateInstance(type, new object[] { obj }) as IRGBWEffectLayer1D;
                    }
                }
                return ret;
            }
            set
            {
                if (value == null)
                {
                    _propertyLayers.Value = null;
                    return;
                }
                var list = new RuntimeContentObject[value.Length];
                for (var i = 0; i < list.Length; i++)
                {
                    // Passing an array that contains wrappers of a different layer kind is
                    // impossible here, because the parameter type is IRGBWEffectLayer1D[].
                    list[i] = value[i]!=null ? value[i].GetRuntimeContentObject() : null;
                }
                _propertyLayers.Value = list;
            }
        }

        public RuntimeContentObject BackgroundEffect
        {
            get { return (RuntimeContentObject)_propertyBackgroundEffect.Value; }
            set { _propertyBackgroundEffect.Value = value; }
        }

        public bool IsBackgroundEnabled
        {
            get { return (Boolean)_propertyIsBackgroundEnabled.Value; }
            set { _propertyIsBackgroundEnabled.Value = value; }
        }

        #region IRuntimeContentObject Members

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        #endregion
}
    /// <summary>
    /// Wraps content whose layers are IRGBWEffectLayer2D, using the same property handles and
    /// conversion rules as the other wrappers.
    /// </summary>
    public class Layered2DRgbwEffect : ILayered2DRgbwEffect, IRGBW2DRenderEffect, IRGBW2DEffect, IRuntimeContentObject, IRenderEffect, IEffect, ILayeredEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyLayers;
        private readonly RuntimeProperty _propertyBackgroundEffect;
        private readonly RuntimeProperty _propertyIsBackgroundEnabled;

        public Layered2DRgbwEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyLayers = _runtimeContentObject.FindPropertyByIdentifier("Layers");
            _propertyBackgroundEffect = _runtimeContentObject.FindPropertyByIdentifier("BackgroundEffect");
            _propertyIsBackgroundEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsBackgroundEnabled");
        }

        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }



        public String Identifier
        {
            get { return (String)_propertyIdentifier.Value; }
        }

        public String DisplayName
        {
            get { return (String)_propertyDisplayName.Value; }
        }

        

        public IRGBWEffectLayer2D[] Layers
        {
            get
            {
                if (_propertyLayers.Value == null)
                    return null;
                var value = (IList<RuntimeContentObject>)_propertyLayers.Value;
                if (value == null)
                    return null;
                var ret = new IRGBWEffectLayer2D[value.Count];
                for (var i = 0; i < value.Count; i++)
                {
                    var obj = value[i];
                    // An entry with a null Type or ContentClass would fail on this member access
                    // before any filtering happens.
                    if (obj != null && ScriptClassesInfo.BaseClasses.Contains(obj.Type.ContentClass.Identifier))
                    {
                        var type = Type.GetType("Scripting." + obj.Type.Identifier, false);
                        if (type != null)
                            ret[i] = Activator.CreateInstance(type, new object[] { obj }) as IRGBWEffectLayer2D;
                    }
                }
                return ret;
            }
            set
            {
                if (value == null)
                {
                    _propertyLayers.Value = null;
                    return;
                }
                var list = new RuntimeContentObject[value.Length];
                for (var i = 0; i < list.Length; i++)
                {
                    list[i] = value[i]!=null ? value[i].GetRuntimeContentObject() : null;
                }
                // The stored list's length equals the length of the assigned array.
                _propertyLayers.Value = list;
            }
        }

        public RuntimeContentObject BackgroundEffect
        {
            get { return (RuntimeContentObject)_propertyBackgroundEffect.Value; }
            set { _propertyBackgroundEffect.Value = value; }
        }

        public bool IsBackgroundEnabled
        {
            get { return (Boolean)_propertyIsBackgroundEnabled.Value; }
            set { _propertyIsBackgroundEnabled.Value = value; }
        }

        #region IRuntimeContentObject Members

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        #endregion
}
    /// <summary>
    /// Wraps content whose layers are IRGBWEffectLayer3D, the last of the seven combinations
    /// covered here.
    /// </summary>
    public class Layered3DRgbwEffect : ILayered3DRgbwEffect, IRGBW3DRenderEffect, IRGBW3DEffect, IRuntimeContentObject, IRenderEffect, IEffect, ILayeredEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyLayers;
        private readonly RuntimeProperty _propertyBackgroundEffect;
        private readonly RuntimeProperty _propertyIsBackgroundEnabled;

        public Layered3DRgbwEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyLayers = _runtimeContentObject.FindPropertyByIdentifier("Layers");
            _propertyBackgroundEffect = _runtimeContentObject.FindPropertyByIdentifier("BackgroundEffect");
            _propertyIsBackgroundEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsBackgroundEnabled");
        }

        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }



        public String Identifier
        {
            get { return (String)_propertyIdentifier.Value; }
        }

        public String DisplayName
        {
            get { return (String)_propertyDisplayName.Value; }
        }

        

        public IRGBWEffectLayer3D[] Layers
        {
            get
            {
                if (_propertyLayers.Value == null)
                    return null;
                var value = (IList<RuntimeContentObject>)_propertyLayers.Value;
                if (value == null)
                    return null;
                var ret = new IRGBWEffectLayer3D[value.Count];
                for (var i = 0; i < value.Count; i++)
                {
                    var obj = value[i];
                    if (obj != null && ScriptClassesInfo.BaseClasses.Contains(obj.Type.ContentClass.Identifier))
                    {
                        // The resolved class is looked up by name on every read, so nothing about
                        // the type lookup is cached between calls.
                        var type = Type.GetType("Scripting." + obj.Type.Identifier, false);
                        if (type != null)
                            ret[i] = Activator.CreateInstance(type, new object[] { obj }) as IRGBWEffectLayer3D;
                    }
                }
                return ret;
            }
            set
            {
                if (value == null)
                {
                    _propertyLayers.Value = null;
                    return;
                }
                var list = new RuntimeContentObject[value.Length];
                for (var i = 0; i < list.Length; i++)
                {
                    list[i] = value[i]!=null ? value[i].GetRuntimeContentObject() : null;
                }
                // Stores the unwrapped array; nothing from the caller's wrapper array is kept.
                _propertyLayers.Value = list;
            }
        }

        public RuntimeContentObject BackgroundEffect
        {
            get { return (RuntimeContentObject)_propertyBackgroundEffect.Value; }
            set { _propertyBackgroundEffect.Value = value; }
        }

        public bool IsBackgroundEnabled
        {
            // Setting true or false always succeeds through the cached handle; reading is where a
            // missing or wrong-typed value shows up.
            get { return (Boolean)_propertyIsBackgroundEnabled.Value; }
            set { _propertyIsBackgroundEnabled.Value = value; }
        }

        #region IRuntimeContentObject Members

        public RuntimeContentObject GetRuntimeContentObject()
        {
            // Returns the wrapped object unchanged, as every wrapper here does.
            return _runtimeContentObject;
        }

        #endregion
}
}
