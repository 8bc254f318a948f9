/*
 * Exposes a public static method from the show's scripts assembly as a design-time workflow block.
 * The method's parameters and return value become block properties, data ports and interchangeable
 * inputs. The constructor fills the class options, subscribes to assembly changes and then selects
 * a class and a function. SetTargetClass rebuilds the function list by reflection and calls
 * SetTargetFunction, which updates the display name and calls UpdatePortsAndProperties. The
 * descriptors used by the last rebuild are kept in two parallel fields, so a later rebuild can
 * reuse entries whose identifier and type are unchanged instead of creating new ones.
 */
using Torverex.Base.Data;
using Torverex.Contracts.Rdm;
using Torverex.Scripting.Compatibility;
using SympholightCore.Model;
using SympholightCore.Scripting.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;
using System.Linq;

// Script: function container block

namespace A
{
    /// <summary>
    /// Keeps _targetClass and _targetFunction in step with the ClassName and MethodName properties,
    /// and keeps the function options in step with the chosen class. SetTargetClass always ends by
    /// calling SetTargetFunction, so every class change also re-validates the function and may
    /// rebuild the ports.
    /// </summary>
    internal sealed class ScriptDesignTimeBlock : TriggerPortDesignTimeBlock
    {
        // Script model
        private readonly ScriptModel _scriptModel;
        
        // Targeted class/function
        private string _targetClass;
        /// <summary>
        /// Only these fields are read when names are validated and ports are built. The property
        /// values are copied into them by SetTargetClass and SetTargetFunction.
        /// </summary>
        private string _targetFunction;

        // Available script classes/functions
        private IReadOnlyCollection<string> _availableClasses;
        /// <summary>
        /// Starts as an empty list, so a SetTargetFunction call made before any class has been
        /// applied finds no function and selects nothing. SetTargetClass replaces it with a HashSet
        /// that holds only the method names that are not overloaded.
        /// </summary>
        private IReadOnlyCollection<string> _availableFunctions = new List<string>();
        
        // Descriptors of available property and port descriptors
        // (used for interchangeable inputs)
        private readonly List<BlockPropertyDescriptor> _propertyDescriptors = new List<BlockPropertyDescriptor>();
        /// <summary>
        /// Index i of this list pairs with index i of _propertyDescriptors, and either side may be
        /// null. Both lists hold the descriptors used by the previous UpdatePortsAndProperties call
        /// and are matched by identifier and type during the next one.
        /// </summary>
        private readonly List<DataPortDescriptor> _portDescriptors = new List<DataPortDescriptor>();

        /// <summary>
        /// The steps run in a fixed order. The model is stored, the class options are filled, the
        /// change event is subscribed, and only then are the class and function applied. This is
        /// because SetTargetClass reads _availableClasses and the function selector.
        /// </summary>
        public ScriptDesignTimeBlock(IDesignTimeWorkflowModel owner, string identifier, double posX, double posY, Guid tabView, Guid blockId,
            ScriptModel scriptModel, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, ScriptDescriptors.Block, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, OPS.K(87093))
        {
            _scriptModel = scriptModel;
            // Sets UseOuterPort to true on every newly constructed block.
            SetPropertyValue(TriggerPortDescriptors.UseOuterPort, true);

            // Fetch currently known script classes
            _availableClasses = _scriptModel.GetExecutableScriptClasses();

            // Update available classes property options
            StringDesignTimeBlockProperty classSelector = GetProperty(ScriptDescriptors.ClassName) as StringDesignTimeBlockProperty;
            // The selector is only filled when the property really is a
            // StringDesignTimeBlockProperty. Otherwise the option update is skipped without an
            // error.
            if (classSelector != null)
                classSelector.SetAvailableValues(new List<string>(_availableClasses));

            // Update available functions property options
            StringDesignTimeBlockProperty functionSelector = GetProperty(ScriptDescriptors.MethodName) as StringDesignTimeBlockProperty;
            // The function options start empty. They are filled only once a class has been
            // validated in SetTargetClass.
            if (functionSelector != null)
                functionSelector.SetAvailableValues(new List<string>());
            
            // Monitor script model for changes
            _scriptModel.ShowScriptsAssemblyChanged += OnShowScriptsAssemblyChanged;
            
            // Set initial functions port list
            string targetClass = GetPropertyValue(ScriptDescriptors.ClassName);
            // With no stored class name, the class is derived from the identifier and written to
            // the property; ResolveTargetClass may return null there. With a stored name,
            // SetTargetClass is called directly, so the function list is built from that name.
            if (string.IsNullOrEmpty(targetClass))
                SetPropertyValue(ScriptDescriptors.ClassName, ResolveTargetClass(identifier));
            else
                SetTargetClass(targetClass);
            // Passing true means a stored function that is missing or empty does not log an error.
            // It is replaced by a default choice if the class offers any functions.
            SetTargetFunction(GetPropertyValue(ScriptDescriptors.MethodName), true);
        }

        protected override void OnDestroy()
        {
            // Removing the handler means the script model no longer calls
            // OnShowScriptsAssemblyChanged, and so no longer rebuilds ports on a block that has
            // been destroyed.
            base.OnDestroy();
            
            // Stop monitoring script catalog for schema updates
            _scriptModel.ShowScriptsAssemblyChanged -= OnShowScriptsAssemblyChanged;
        }
        
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            // The base handler runs first. Then the identifier of the changed property decides
            // which target gets updated, and a null value is turned into an empty string so the
            // setters never receive null from here.
            base.OnPropertyChanged(property);
            
            // A class change re-runs function validation through SetTargetClass. A method change
            // passes false, so a function that does not exist is reported as an error instead of
            // being silently replaced.
            if (property.Descriptor.Identifier == ScriptDescriptors.ClassName.Identifier)
                SetTargetClass(property.Value == null ? string.Empty : (string)property.Value);
            else if (property.Descriptor.Identifier == ScriptDescriptors.MethodName.Identifier)
                SetTargetFunction(property.Value == null ? string.Empty : (string)property.Value, false);
            else if (property.Descriptor.Identifier == ScriptingBlockPropertyManager.TargetId.Identifier)
            {
                // For the TargetId property, the value is read as a ValueDescriptionPair and its
                // Name is used as the class name.
                SetTargetClass(property.Value == null ? string.Empty : ((ValueDescriptionPair)property.Value).Name);
            }
        }
        
        // Resolves the target class from a script identifier or class name
        private string ResolveTargetClass(string identifier)
        {
            // Get script using passed identifier
            Script script = null;
            // An identifier that parses as a Guid is first looked up as a script id. A hit returns
            // that script's first executable class name, or null if the script has none.
            if (Guid.TryParse(identifier, out var id))
                script = _scriptModel.GetScriptById(id);
            if (script != null) // Script with matching identifier exists
                return script.ExecutableClassNames.FirstOrDefault();
            
            // If the Guid parse fails, or no script has that id, the identifier is tried as a
            // class name. The identifier itself is returned only when some script has exactly that
            // executable class name; otherwise the result is null.
            script = _scriptModel.GetScriptByExecutableClassName(identifier);
            if (script == null)
                return null;
            
            // Script with an exact matching class name exists
            return identifier;
        }

        // Changes the targeted class
        private void SetTargetClass(string newTargetClass)
        {
            // Check if class should exist
            bool classShouldExist =  !string.IsNullOrWhiteSpace(newTargetClass) && _availableClasses.Contains(newTargetClass);

            // Store existing selection
            string oldTargetClass = _targetClass;
            // The previous value is kept in oldTargetClass so that two later checks can tell a
            // re-applied class from a newly chosen one. These are the choice of error wording and
            // the decision to replace the function.
            _targetClass = newTargetClass;
            
            // Log missing functions block
            if (!classShouldExist 
                && !Owner.NewShowIsLoading
                && !string.IsNullOrWhiteSpace(_targetClass))
            {
                // An error is logged only when the name is non-blank, not among the available
                // classes, and no show is loading. The wording differs when the class equals the
                // one already targeted, as when the assembly is reloaded without it, and when a
                // missing class has just been chosen.
                _notifier.Error(oldTargetClass == _targetClass 
                    ? OPS.K(84557) + DisplayName 
                      + OPS.K(85128) + oldTargetClass 
                      + OPS.K(85241) + oldTargetClass
                      + OPS.K(84838)
                    : OPS.K(84557) + DisplayName 
                      + OPS.K(84604) + _targetClass
                      + OPS.K(84721) + _targetClass
                      + OPS.K(84838));
            }

            // Update available functions
            _availableFunctions = new List<string>();
            // _availableFunctions was reset just above, so an unknown class, a type that cannot be
            // found or a non-public type leaves no functions. In that case the selector is also
            // given an empty list.
            StringDesignTimeBlockProperty functionSelector = GetProperty(ScriptDescriptors.MethodName) as StringDesignTimeBlockProperty;
            if (functionSelector != null)
            {
                if (classShouldExist)
                {
                    // Find type in main script assembly
                    Type type = _scriptModel.ShowScriptsAssembly.GetType(_targetClass);
                    // Both the lookup here and the one in UpdatePortsAndProperties use the full
                    // class name, and both accept only public types.
                    if (type != null && type.IsPublic)
                    {
                        // Build function list
                        HashSet<string> methodNames = new HashSet<string>();
                        // Names in this set are excluded from the options because a method name
                        // alone cannot tell overloads apart.
                        HashSet<string> ambiguousMethodNames = new HashSet<string>();
                        // Example: the public static methods Run, Stop, Run and Run. Run is added,
                        // then Stop is added. The second Run fails to add, so it moves to the
                        // ambiguous set and is removed. The third Run is skipped. Only Stop is
                        // offered.
                        foreach (var methodInfo in type.GetMethods(System.Reflection.BindingFlags.Static 
                                                                   | System.Reflection.BindingFlags.Public))
                        {
                            // Skip method names lacking signature distinctions
                            if (ambiguousMethodNames.Contains(methodInfo.Name))
                                continue;
                            
                            // When Add returns false, the name has already been seen once.
                            // Checking the ambiguous set above stops a third overload from being
                            // added back.
                            if (!methodNames.Add(methodInfo.Name))
                            {
                                ambiguousMethodNames.Add(methodInfo.Name);
                                methodNames.Remove(methodInfo.Name);
                            }
                        }
                        // The notice about hidden overloaded methods appears only when switching
                        // from one non-blank class to a different one. Re-applying the same class,
                        // or choosing the first class, does not show it.
                        if (ambiguousMethodNames.Count > 0
                            && !string.IsNullOrWhiteSpace(oldTargetClass)
                            && oldTargetClass != _targetClass)
                        {
                            _notifier.Info(OPS.K(85397) 
                                + _targetClass + OPS.K(85468));
                        }
                        
                        // The same HashSet is kept for validation, and a copy is passed to the
                        // selector as its options.
                        _availableFunctions = methodNames;
                        functionSelector.SetAvailableValues(new List<string>(methodNames));
                    }
                    else
                        functionSelector.SetAvailableValues(new List<string>());
                }
                else
                    functionSelector.SetAvailableValues(new List<string>());
            }

            // Update selected function
            SetTargetFunction(_targetFunction, !string.IsNullOrWhiteSpace(_targetClass) && oldTargetClass != _targetClass);
        }
        
        // Changes the targeted function
        private void SetTargetFunction(string newTargetFunction, bool clearAmbiguousFunctionTarget)
        {
            // Check if function should exist
            bool functionShouldExist = !string.IsNullOrWhiteSpace(newTargetFunction) 
                                       && _availableFunctions.Contains(newTargetFunction);

            // Store existing selection
            string oldTargetFunction = _targetFunction;
            // The name is stored even when it is not available. This lets a later class change, or
            // an assembly reload, make it valid again without the user re-entering it.
            _targetFunction = newTargetFunction;
            
            // Log missing functions block
            if (!functionShouldExist 
                && !clearAmbiguousFunctionTarget
                && !Owner.NewShowIsLoading
                && !string.IsNullOrWhiteSpace(_targetFunction))
            {
                // An error is logged only when the name is non-blank, not available, replacement
                // is not requested and no show is loading. As for classes, the wording depends on
                // whether the name was already the target or has just been chosen.
                _notifier.Error(oldTargetFunction == _targetFunction 
                    ? OPS.K(84557) + DisplayName
                        + OPS.K(86073) + oldTargetFunction
                        + OPS.K(86192) + _targetClass
                        + OPS.K(85859) + oldTargetFunction
                        + OPS.K(85946)
                    : OPS.K(84557) + DisplayName
                        + OPS.K(85736) + _targetFunction
                        + OPS.K(84721) + _targetClass
                        + OPS.K(85859) + _targetFunction
                        + OPS.K(85946));
            }
            
            // If currently selected target function does not exist and should be cleared, switch to first choice
            if (!functionShouldExist && clearAmbiguousFunctionTarget && _availableFunctions.Count > 0)
            {
                // The method name is used when the class offers it; otherwise the first entry that
                // the function set enumerates is used. The new choice is written to the MethodName
                // property instead of directly to the field.
                SetPropertyValue(ScriptDescriptors.MethodName, _availableFunctions.Contains(OPS.K(6180))  
                    ? OPS.K(6180) : _availableFunctions.First());
                
                // Returns without updating the display name or the ports. Those are refreshed only
                // by a later SetTargetFunction call, such as the one OnPropertyChanged makes for a
                // MethodName change.
                return;
            }
            
            // Three cases apply. With no class the label is a fixed text. With a class but no
            // function, the class name is wrapped in text. With both, the class and function names
            // are joined into one label.
            TargetDisplayName = string.IsNullOrWhiteSpace(_targetClass)
                ? OPS.K(86421)
                : string.IsNullOrWhiteSpace(_targetFunction)
                    ? OPS.K(86357) + _targetClass + OPS.K(86408)
                    : _targetClass + OPS.K(7788) + _targetFunction + OPS.K(86352);
            
            // Load ports for new function
            UpdatePortsAndProperties();
        }

        // Re-populate the list of available classes & functions
        private void OnShowScriptsAssemblyChanged(object sender, EventArgs e)
        {
            // The class list is always re-read and pushed to the selector. The current target is
            // re-applied only when the event argument is the EventArgs.Empty instance itself,
            // since == on EventArgs compares references.
            _availableClasses = _scriptModel.GetExecutableScriptClasses();
            StringDesignTimeBlockProperty classSelector = GetProperty(ScriptDescriptors.ClassName) as StringDesignTimeBlockProperty;

            if (classSelector != null)
                classSelector.SetAvailableValues(new List<string>(_availableClasses));

            // Re-applying the current class rebuilds the function list from the reloaded assembly.
            // It may then log errors for a class or function that has gone, and it rebuilds the
            // ports.
            if (e == EventArgs.Empty)
                SetTargetClass(_targetClass);
        }
        
        // Create a new set of function container properties and ports based on the selected class & function
        private void UpdatePortsAndProperties()
        {
            // Create new descriptors
            List<BlockPropertyDescriptor> blockPropertyList = new List<BlockPropertyDescriptor>();
            // These two lists grow in step. Index i pairs an optional property with an optional
            // port, and null marks the side that is absent.
            List<DataPortDescriptor> dataPortList = new List<DataPortDescriptor>();
            
            // Get selected class & function
            try
            {
                // With no class, no function or no loaded assembly, both lists stay empty. The
                // block is then left with only its global port and its existing properties.
                if (!string.IsNullOrWhiteSpace(_targetClass) && !string.IsNullOrWhiteSpace(_targetFunction)
                                                    && _scriptModel.ShowScriptsAssembly != null)
                {
                    Type type = _scriptModel.ShowScriptsAssembly.GetType(_targetClass);
                    if (type != null && type.IsPublic)
                    {
                        System.Reflection.MethodInfo methodInfo = null;
                        bool ambiguousMatch = false;
                        try
                        {
                            // GetMethod throws AmbiguousMatchException when several public static
                            // overloads share the name. The catch turns that into a specific error
                            // message instead of the general one below.
                            methodInfo = type.GetMethod(_targetFunction, System.Reflection.BindingFlags.Static 
                                                        | System.Reflection.BindingFlags.Public);
                        }
                        catch (System.Reflection.AmbiguousMatchException)
                        {
                            methodInfo = null;
                            ambiguousMatch = true;
                        }
                        
                        if (methodInfo != null)
                        {
                            // Parameter > Property/Port conversion
                            foreach (System.Reflection.ParameterInfo parameterInfo in methodInfo.GetParameters())
                            {
                                Type parameterType = parameterInfo.ParameterType;

                                // Parameter direction
                                PortDirection direction;
                                // Example: a plain int parameter is In. An out int parameter is
                                // Out, and a ref int parameter is In and Out. For the two
                                // by-reference cases the int element type is used, because the
                                // parameter type itself is int&.
                                if (parameterInfo.IsIn && parameterInfo.IsOut)
                                    direction = PortDirection.In | PortDirection.Out;
                                else if (parameterInfo.IsIn && !parameterInfo.IsOut)
                                    direction = PortDirection.In;
                                else if (!parameterInfo.IsIn && parameterInfo.IsOut)
                                {
                                    direction = PortDirection.Out;
                                    // The element type is needed because CreatePropertyDescriptor
                                    // and CreatePortDescriptor compare against the plain types. A
                                    // by-reference type would not match any of them.
                                    parameterType = parameterType.GetElementType();
                                }
                                else if (parameterInfo.ParameterType.IsByRef)
                                {
                                    direction = PortDirection.In | PortDirection.Out;
                                    parameterType = parameterType.GetElementType();
                                }
                                else
                                    direction = PortDirection.In;

                                // Create & add descriptors to list
                                if (!TryAddDescriptors(blockPropertyList, dataPortList, parameterType, parameterInfo.Name,
                                        parameterInfo.HasDefaultValue, parameterInfo.HasDefaultValue
                                            ? parameterInfo.RawDefaultValue
                                            : null, direction))
                                {
                                    // If any parameter type is not supported, the error is logged
                                    // and both lists are cleared. The loop then stops, so the
                                    // method exposes no parameter entries. The return value below
                                    // is still processed.
                                    _notifier.Error(OPS.K(86466) 
                                        + parameterInfo.Name 
                                        + OPS.K(86487) 
                                        + _targetClass
                                        + OPS.K(86510)
                                        + DisplayName 
                                        + OPS.K(86551));
                                                
                                    blockPropertyList.Clear();
                                    dataPortList.Clear();
                                    break;
                                }
                            }
                            
                            // Return value > output port conversion
                            Type returnType = methodInfo.ReturnType;
                            // Example: double F(int a, ref string b) gives the property list [a,
                            // b, null, null] and the port list [a in, b in, b out, return]. The
                            // ref parameter adds two pairs, and the return value adds a pair with
                            // no property.
                            if (returnType != typeof(void))
                            {
                                DataPortDescriptor returnPort = CreatePortDescriptor(OPS.K(86640),
                                    OPS.K(86663),
                                    returnType, PortDirection.Out,
                                    AllowedPortModes.Active,
                                    OPS.K(86663));
                                    
                                // When the return type has no port mapping, the error is logged
                                // and the parameter entries are dropped. The pair appended below
                                // then holds a null port. AddDesignTimeEntries ignores a pair in
                                // which both sides are null.
                                if (returnPort == null)
                                {
                                    _notifier.Error(OPS.K(86688)
                                        + _targetClass
                                        + OPS.K(86510)
                                        + DisplayName
                                        + OPS.K(86551));
                                    
                                    blockPropertyList.Clear();
                                    dataPortList.Clear();
                                }
                                
                                blockPropertyList.Add(null);
                                dataPortList.Add(returnPort);
                            }
                        }
                        else if (ambiguousMatch)
                        {
                            _notifier.Error(OPS.K(86733)
                                + _targetClass
                                + OPS.K(86778)
                                + DisplayName
                                + OPS.K(86819)
                                + _targetFunction
                                + OPS.K(86898));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                _notifier.Error(OPS.K(86733)
                    + _targetClass
                    + OPS.K(86778)
                    + DisplayName
                    + OPS.K(14233)
                    + exception.Message, exception);
            }
            
            // Create new properties/ports/inputs lists for the function container
            List<IDesignTimeBlockProperty> propertyList 
                = new List<IDesignTimeBlockProperty>(Properties);
            // The property list starts from the block's current properties, so properties not
            // built here stay on the block. The inputs and ports start empty, so any previous
            // function port that is not reused or re-created is dropped.
            List<IDesignTimeInterchangeableInput> inputList 
                = new List<IDesignTimeInterchangeableInput>();
            List<IDesignTimePort> portList 
                = new List<IDesignTimePort>();
            
            // Re-add global port
            IDesignTimePort globalSwitchPort = GetPort(TriggerPortDescriptors.ExecuteReplacement);
            // The execute replacement port is carried over so that it survives every rebuild.
            if (globalSwitchPort != null)
                portList.Add(globalSwitchPort);

            // Re-add custom ports/properties
            if (blockPropertyList.Count == dataPortList.Count)
            {
                // These lists collect whichever descriptors end up in use, whether reused or new.
                // Each pair keeps its index so the two lists stay parallel.
                List<BlockPropertyDescriptor> usedPropertyDescriptors = new List<BlockPropertyDescriptor>();
                List<DataPortDescriptor> usedPortDescriptors = new List<DataPortDescriptor>();
                for (int i = 0; i < blockPropertyList.Count; i++)
                    AddDesignTimeEntries(blockPropertyList[i], dataPortList[i], usedPropertyDescriptors,
                        usedPortDescriptors, propertyList, portList, inputList);

                // The remembered descriptors are replaced only after every pair has been
                // processed. The lookups in AddDesignTimeEntries therefore compare against the
                // previous rebuild, not the one in progress.
                _propertyDescriptors.Clear();
                _propertyDescriptors.AddRange(usedPropertyDescriptors);
                _portDescriptors.Clear();
                _portDescriptors.AddRange(usedPortDescriptors);
            }
            
            // The three setters run in this order: interchangeable inputs, then ports, then
            // properties.
            SetInterchangeableInputs(inputList);
            SetPorts(portList);
            SetProperties(propertyList);
            // The local functions below can be called only from within this method.
            return;
            
            // Adds a property/input/port combination
            bool TryAddDescriptors(List<BlockPropertyDescriptor> propertyDescriptors, List<DataPortDescriptor> portDescriptors, 
                Type dataType, string identifier, bool validInitialValue, object initialValue,
                PortDirection direction)
            {
                // The return value is false only when nothing at all could be created for the
                // parameter, or when the direction is none of the three handled combinations.
                // Every successful case appends the same number of entries to both lists.
                switch (direction)
                {
                    // An input parameter becomes a property and a port under the same identifier.
                    // When only one of them can be created, the other side is stored as null. For
                    // example, an object parameter gets a port but no property.
                    case PortDirection.In:
                    {
                        BlockPropertyDescriptor blockPropertyDescriptor
                            = CreatePropertyDescriptor(identifier, identifier, dataType, validInitialValue,
                                initialValue, string.Empty, OPS.K(86466) + identifier);
                            
                        DataPortDescriptor dataPortDescriptor
                            = CreatePortDescriptor(identifier, identifier, dataType, PortDirection.In,
                                AllowedPortModes.Both, OPS.K(86466) + identifier);
                        
                        if (blockPropertyDescriptor == null && dataPortDescriptor == null)
                            return false;
                        
                        propertyDescriptors.Add(blockPropertyDescriptor);
                        portDescriptors.Add(dataPortDescriptor);
                        return true;
                    }
                    // An output parameter becomes only an active output port. Its identifier has a
                    // suffix appended, and null is stored on the property side.
                    case PortDirection.Out:
                    {
                        DataPortDescriptor dataPortDescriptor
                            = CreatePortDescriptor(identifier + OPS.K(61847), identifier, dataType, PortDirection.Out,
                                AllowedPortModes.Active, OPS.K(86466) + identifier);
                        
                        if (dataPortDescriptor == null)
                            return false;

                        propertyDescriptors.Add(null);
                        portDescriptors.Add(dataPortDescriptor);
                        return true;
                    }
                    // A by-reference parameter gets an input pair under the plain identifier and a
                    // separate output port under the suffixed identifier. It therefore occupies
                    // two indices in the parallel lists.
                    case PortDirection.In | PortDirection.Out:
                    {
                        BlockPropertyDescriptor blockPropertyDescriptor
                            = CreatePropertyDescriptor(identifier, identifier + OPS.K(87021), dataType,
                                validInitialValue, initialValue, string.Empty, OPS.K(87028) + identifier);
                            
                        DataPortDescriptor dataPortDescriptor
                            = CreatePortDescriptor(identifier, identifier + OPS.K(87021),
                                dataType, PortDirection.In, AllowedPortModes.Both,
                                OPS.K(87028) + identifier);
                            
                        DataPortDescriptor dataPortDescriptorOutputPort
                            = CreatePortDescriptor(identifier + OPS.K(61847), identifier + OPS.K(87055),
                                dataType, PortDirection.Out, AllowedPortModes.Active,
                                OPS.K(87064) + identifier);
                            
                        // The method fails only when all three descriptors are null. If only some
                        // are null, null entries are appended in their place.
                        if (blockPropertyDescriptor == null
                            && dataPortDescriptor == null
                            && dataPortDescriptorOutputPort == null)
                            return false;
                        
                        propertyDescriptors.Add(blockPropertyDescriptor);
                        portDescriptors.Add(dataPortDescriptor);
                        
                        propertyDescriptors.Add(null);
                        portDescriptors.Add(dataPortDescriptorOutputPort);
                        return true;
                    }
                    default: return false;
                }
            }
            
            // Creates a block property and matching input
            BlockPropertyDescriptor CreatePropertyDescriptor(string propertyIdentifier, string displayName, Type type, 
                bool isValid, object value, string defaultText, string notes)
            {
                // A missing default value gives false, zero, a space character, the current time,
                // HdrIntensity.None, black or null, depending on the type. When a default exists,
                // it is unboxed to the parameter's own type.
                if (type == typeof(bool))
                    return new BoolBlockPropertyDescriptor(propertyIdentifier,
                        displayName, isValid && (bool)value,
                        WorkflowPropertyAccess.DesignTimeRuntimeReadable, defaultText, notes);
                // Byte, char, int and long all use the Int64 property descriptor. Float and double
                // share the double property descriptor.
                if (type == typeof(byte))
                    return new Int64BlockPropertyDescriptor(propertyIdentifier,
                        displayName, isValid ? (byte)value : (byte)0,
                        WorkflowPropertyAccess.DesignTimeRuntimeReadable, defaultText, notes);
                if (type == typeof(char))
                    return new Int64BlockPropertyDescriptor(propertyIdentifier,
                        displayName, isValid ? (char)value : ' ',
                        WorkflowPropertyAccess.DesignTimeRuntimeReadable, defaultText, notes);
                if (type == typeof(DateTime))
                    return new DateTimeBlockPropertyDescriptor(propertyIdentifier,
                        displayName, isValid ? (DateTime)value : DateTime.Now,
                        WorkflowPropertyAccess.DesignTimeRuntimeReadable, defaultText, notes);
                if (type == typeof(double))
                    return new DoubleBlockPropertyDescriptor(propertyIdentifier,
                        displayName, isValid ? (double)value : 0,
                        WorkflowPropertyAccess.DesignTimeRuntimeReadable, defaultText, notes);
                if (type == typeof(float))
                    return new DoubleBlockPropertyDescriptor(propertyIdentifier,
                        displayName, isValid ? (float)value : 0,
                        WorkflowPropertyAccess.DesignTimeRuntimeReadable, defaultText, notes);
                if (type == typeof(HdrIntensity))
                    return new HdrIntensityBlockPropertyDescriptor(propertyIdentifier,
                        displayName, isValid ? (HdrIntensity)value : HdrIntensity.None,
                        WorkflowPropertyAccess.DesignTimeRuntimeReadable, defaultText, notes);
                if (type == typeof(long))
                    return new Int64BlockPropertyDescriptor(propertyIdentifier,
                        displayName, isValid ? (long)value : 0,
                        WorkflowPropertyAccess.DesignTimeRuntimeReadable, defaultText, notes);
                if (type == typeof(int))
                    return new Int64BlockPropertyDescriptor(propertyIdentifier,
                        displayName, isValid ? (int)value : 0,
                        WorkflowPropertyAccess.DesignTimeRuntimeReadable, defaultText, notes);
                if (type == typeof(ProPhotoColor))
                    return new ProPhotoColorBlockPropertyDescriptor(propertyIdentifier,
                        displayName, isValid ? (ProPhotoColor)value : ProPhotoColors.Black,
                        WorkflowPropertyAccess.DesignTimeRuntimeReadable, defaultText, notes);
                if (type == typeof(string))
                    return new StringBlockPropertyDescriptor(propertyIdentifier,
                        displayName, isValid ? (string)value : null,
                        WorkflowPropertyAccess.DesignTimeRuntimeReadable, defaultText, notes);
                
                // Object, types assignable to IRdmCommand and every other type have no property
                // mapping. Such parameters can only become ports.
                return null;
            }
            
            // Creates an output port and matching input
            DataPortDescriptor CreatePortDescriptor(string portIdentifier, string displayName, Type type, PortDirection direction, 
                AllowedPortModes allowedModes, string notes)
            {
                // Each supported type maps to a port descriptor with the same last two arguments,
                // 1 and 1.
                if (type == typeof(bool))
                    return new BoolPortDescriptor(portIdentifier,
                        displayName, direction, allowedModes, notes, 1, 1);
                if (type == typeof(byte))
                    return new Int64PortDescriptor(portIdentifier,
                        displayName, direction, allowedModes, notes, 1, 1);
                if (type == typeof(char))
                    return new Int64PortDescriptor(portIdentifier,
                        displayName, direction, allowedModes, notes, 1, 1);
                // DateTime, HdrIntensity and ProPhotoColor get object ports, even though their
                // properties are typed.
                if (type == typeof(DateTime))
                    return new ObjectPortDescriptor(portIdentifier,
                        displayName, direction, allowedModes, notes, 1, 1);
                if (type == typeof(double))
                    return new DoublePortDescriptor(portIdentifier,
                        displayName, direction, allowedModes, notes, 1, 1);
                if (type == typeof(float))
                    return new DoublePortDescriptor(portIdentifier,
                        displayName, direction, allowedModes, notes, 1, 1);
                if (type == typeof(HdrIntensity))
                    return new ObjectPortDescriptor(portIdentifier,
                        displayName, direction, allowedModes, notes, 1, 1);
                if (type == typeof(long))
                    return new Int64PortDescriptor(portIdentifier,
                        displayName, direction, allowedModes, notes, 1, 1);
                if (type == typeof(int))
                    return new Int64PortDescriptor(portIdentifier,
                        displayName, direction, allowedModes, notes, 1, 1);
                if (type == typeof(ProPhotoColor))
                    return new ObjectPortDescriptor(portIdentifier,
                        displayName, direction, allowedModes, notes, 1, 1);
                if (type == typeof(string))
                    return new StringPortDescriptor(portIdentifier,
                        displayName, direction, allowedModes, notes, 1, 1);
                if (type == typeof(object))
                    return new ObjectPortDescriptor(portIdentifier,
                        displayName, direction, allowedModes, notes, 1, 1);
                // Any type assignable to IRdmCommand, including interfaces and classes that
                // implement it, gets an object port.
                if (typeof(IRdmCommand).IsAssignableFrom(type))
                    return new ObjectPortDescriptor(portIdentifier,
                        displayName, direction, allowedModes, notes, 1, 1);
                
                // An unsupported type returns null. Callers treat this as a failure only when
                // nothing else for the parameter could be created.
                return null;
            }
            
            // Converts a block property & port to usable entities within a function container
            void AddDesignTimeEntries(BlockPropertyDescriptor blockPropertyDescriptor, DataPortDescriptor dataPortDescriptor,
                List<BlockPropertyDescriptor> usedPropertyDescriptors,
                List<DataPortDescriptor> usedPortDescriptors,
                List<IDesignTimeBlockProperty> designTimeProperties, 
                List<IDesignTimePort> designTimePorts,
                List<IDesignTimeInterchangeableInput> designTimeInputs)
            {
                // When both sides are present, the pair becomes one interchangeable input. When
                // only a port is present it becomes a plain port, and when only a property is
                // present it becomes a plain property. A pair in which both sides are null adds
                // nothing.
                if (blockPropertyDescriptor != null && dataPortDescriptor != null)
                {
                    // Re-use a property descriptor for existing block property with same type & identifier
                    BlockPropertyDescriptor existingBlockPropertyDescriptor = null;
                    // The first remembered descriptor with the same identifier and the same type
                    // is taken. A matching identifier with a changed type is not reused.
                    for (int j = 0; j < _propertyDescriptors.Count; j++)
                    {
                        BlockPropertyDescriptor descriptor = _propertyDescriptors[j];
                        if (descriptor != null
                            && descriptor.Type == blockPropertyDescriptor.Type
                            && descriptor.Identifier == blockPropertyDescriptor.Identifier)
                        {
                            existingBlockPropertyDescriptor = descriptor;
                            break;
                        }
                    }
                    
                    // Re-use a port descriptor for existing port with same type & identifier
                    DataPortDescriptor existingPortDescriptor = null;
                    for (int j = 0; j < _portDescriptors.Count; j++)
                    {
                        DataPortDescriptor descriptor = _portDescriptors[j];
                        if (descriptor != null
                            && descriptor.DataType == dataPortDescriptor.DataType
                            && descriptor.Identifier == dataPortDescriptor.Identifier)
                        {
                            existingPortDescriptor = descriptor;
                            break;
                        }
                    }
                    
                    // Reuse descriptor if type matches, otherwise re-create
                    if (existingBlockPropertyDescriptor != null && existingPortDescriptor != null)
                    {
                        usedPropertyDescriptors.Add(existingBlockPropertyDescriptor);
                        usedPortDescriptors.Add(existingPortDescriptor);
                        // The input is reused only when both the property and the port match. The
                        // input already on the block, found by the property identifier, is kept
                        // rather than created again.
                        designTimeInputs.Add(GetInput(existingBlockPropertyDescriptor.Identifier));
                    }
                    else
                    {
                        usedPropertyDescriptors.Add(blockPropertyDescriptor);
                        usedPortDescriptors.Add(dataPortDescriptor);
                        // If either side does not match, new descriptors are used for both, and a
                        // new input is created from the pair.
                        designTimeInputs.AddRange(CreateDesignTimeInterchangableInputs(new[] {
                            new InterchangeableInputDescriptor(dataPortDescriptor, blockPropertyDescriptor,
                                InterchangeableInputType.Property) }));
                    }
                }
                else if (dataPortDescriptor != null)
                {
                    // Reuse descriptor if type matches, otherwise re-create
                    DataPortDescriptor existingPortDescriptor = null;
                    for (int j = 0; j < _portDescriptors.Count; j++)
                    {
                        DataPortDescriptor descriptor = _portDescriptors[j];
                        if (descriptor != null
                            && descriptor.DataType == dataPortDescriptor.DataType
                            && descriptor.Identifier == dataPortDescriptor.Identifier)
                        {
                            existingPortDescriptor = descriptor;
                            break;
                        }
                    }
                    
                    // A null is recorded on the property side so that the two used lists stay
                    // index-aligned.
                    usedPropertyDescriptors.Add(null);
                    if (existingPortDescriptor != null)
                    {
                        usedPortDescriptors.Add(existingPortDescriptor);
                        // A matching port is fetched from the block by its remembered descriptor
                        // instead of being created again.
                        designTimePorts.Add(GetPort(existingPortDescriptor));
                    }
                    else
                    {
                        usedPortDescriptors.Add(dataPortDescriptor);
                        // Otherwise a new design-time port is created from the new descriptor.
                        designTimePorts.AddRange(CreateDesignTimePorts(new IPortDescriptor[] { dataPortDescriptor }));
                    }
                }
                else if (blockPropertyDescriptor != null)
                {
                    // Reuse descriptor if type matches, otherwise re-create
                    BlockPropertyDescriptor existingBlockPropertyDescriptor = null;
                    for (int j = 0; j < _propertyDescriptors.Count; j++)
                    {
                        BlockPropertyDescriptor descriptor = _propertyDescriptors[j];
                        if (descriptor != null
                            && descriptor.Type == blockPropertyDescriptor.Type
                            && descriptor.Identifier == blockPropertyDescriptor.Identifier)
                        {
                            existingBlockPropertyDescriptor = descriptor;
                            break;
                        }
                    }
                    
                    // A null is recorded on the port side, which mirrors the port-only branch
                    // above.
                    usedPortDescriptors.Add(null);
                    if (existingBlockPropertyDescriptor != null)
                    {
                        usedPropertyDescriptors.Add(existingBlockPropertyDescriptor);
                        // A matching property is fetched from the block and added to the property
                        // list. That list already started from the block's current properties.
                        designTimeProperties.Add(GetProperty(existingBlockPropertyDescriptor));
                    }
                    else
                    {
                        usedPropertyDescriptors.Add(blockPropertyDescriptor);
                        // Otherwise a new design-time property is created from the new descriptor.
                        designTimeProperties.AddRange(CreateDesignTimeProperties(new[] { blockPropertyDescriptor }));
                    }
                }
            }
        }
    }
}
