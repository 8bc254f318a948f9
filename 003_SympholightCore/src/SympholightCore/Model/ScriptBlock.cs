/*
 * Runs a public static method of a script class as a workflow block. UpdateMethodInfo resolves the
 * method by reflection from the script assembly whenever the class, method, target id or assembly
 * changes, and caches one type code per parameter. On a trigger or a passive input read,
 * RunInternal wakes the worker loop in ThreadStart through _ResetEvent and blocks on _EndEvent,
 * optionally with a timeout. The worker matches port and property values to parameters by name,
 * converts them, invokes the method and writes out, ref and return values back to ports. Stop and
 * OnDestroy wake and end that loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Base.Utils;
using SympholightCore.Scripting.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
// ReSharper disable RedundantNameQualifier
using Thread = System.Threading.Thread;
// ReSharper restore RedundantNameQualifier

namespace SympholightCore.Model
{
    sealed partial class ScriptBlock : ExtendedRuntimeBlock
    {
        private readonly ScriptModel _ScriptModel;
        private readonly Thread _ThreadRunner = null;
        /// <summary>
        /// _ResetEvent starts one worker pass. The worker sets _EndEvent when a pass ends, whatever
        /// its outcome, to release the wait in RunInternal.
        /// </summary>
        private readonly System.Threading.AutoResetEvent _ResetEvent;
        private readonly System.Threading.AutoResetEvent _EndEvent;
        /// <summary>
        /// The worker fills this with the blocks an input port is still waiting for, and
        /// RunInternal hands it back after the pass.
        /// </summary>
        private List<RuntimeBlock> _LastWaitingForBlocks = new List<RuntimeBlock>();
        /// <summary>
        /// Milliseconds to wait for a script pass. 0 or less waits without a limit.
        /// </summary>
        private int _Timeout;
        private string _Class;
        private string _Method;
        private System.Reflection.MethodInfo _MethodInfo;
        /// <summary>
        /// These flags are volatile because both the caller of RunInternal or Stop and the worker
        /// loop read and write them. _ErrorShown limits the missing-code error to one report, and
        /// _ParameterError limits the conversion error to one log entry, until UpdateMethodInfo
        /// clears them.
        /// </summary>
        private volatile bool _ErrorShown = false;
        private volatile bool _Terminate = false;
        private volatile bool _IsDisposed;
        private volatile bool _ParameterError;

        /// <summary>
        /// _TypeMapping maps names of non-primitive types to type codes for GetTypeCode.
        /// _TypeCodeMapping holds the resolved code of each method parameter, in the same order as
        /// GetParameters.
        /// </summary>
        private readonly Dictionary<string,TypeCode> _TypeMapping = new Dictionary<string, TypeCode>();
        private readonly List<TypeCode> _TypeCodeMapping = new List<TypeCode>();
        
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            // Changing the class or the method re-resolves the method. Changing the timeout only
            // changes the wait in RunInternal.
            if (property.Descriptor == ScriptDescriptors.ClassName)
            {
                _Class = ((StringBlockProperty)property).Value;
                UpdateMethodInfo();
            }

            if (property.Descriptor == ScriptDescriptors.MethodName)
            {
                _Method = ((StringBlockProperty)property).Value;
                UpdateMethodInfo();
                return;                
            }

            if (property.Descriptor == ScriptDescriptors.Timeout)
            {
                // The Int64 property value is narrowed to int for WaitOne.
                _Timeout = (int)((Int64BlockProperty)property).Value;
            }
				
        }

        protected override void OnDestroy()
        {
            // The guard makes any second call do nothing. Setting the flag first also means the
            // worker's abort handler will not reset the abort, so the worker thread ends.
            if (_IsDisposed == false)
            {
                _IsDisposed = true;

                base.OnDestroy();
                _ScriptModel.ShowScriptsAssemblyChanged -= OnShowScriptAssemblyChanged;
                _ThreadRunner.Abort();
                _ResetEvent.Dispose();
                _EndEvent.Dispose();
            }
        }

        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            UpdateMethodInfo();
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, 
            out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            // Cleared before the handoff so that a pass which reads no ports returns null as
            // waitingForBlocks, not a list left over from an earlier pass.
            _LastWaitingForBlocks = null;
            if (!_IsDisposed)
            {
                var initInterp = initiator as IScriptInterpretation;
                // The script runs when the initiator is an IScriptInterpretation on the
                // ExecuteReplacement trigger, or a data port being read in passive mode.
                bool callScript = initInterp != null && initInterp.PortDescriptor == A.TriggerPortDescriptors.ExecuteReplacement;
                if (!callScript)
                {
                    var data = initiator as RuntimeDataPort;
                    callScript = data != null && data.CurrentPortMode == PortMode.Passive;
                }

                // Script wird nur aufgerufen, wenn der Trigger-Port einen Event anfordert
                // oder eines der Eingangsparameter passiv gelesen wurde
                if (callScript)
                {
                    // Only a missing method name is rejected here: the error is reported once and
                    // false is returned. A name that resolved to no method still goes to the
                    // worker, which then only signals completion.
                    if (_Method == null)
                    {
                        if (!_ErrorShown)
                        {
                            _ErrorShown = true;

                            _notifier.Error("Block '" + DisplayName + "' konnte keinen gültigen Quellcode zugewiesen werden. Die Block-Verarbeitung wird deshalb ignoriert.");
                        }

                        waitingForBlocks = _LastWaitingForBlocks;
                        return false;
                    }

                    // Resetting _EndEvent before waking the worker stops a leftover signal from an
                    // earlier pass from ending this wait early.
                    _EndEvent.Reset();
                    _ResetEvent.Set(); //Script wird (manuell) gestartet

                    if (_Timeout > 0)
                    {
                        bool success = _EndEvent.WaitOne(_Timeout); //scripte mit zeitbegrenzung(timeout)
                        if (!success)
                        {
                            // The worker's abort handler resets the abort while the block is not
                            // disposed, so the loop keeps waiting for the next pass.
                            _ThreadRunner.Abort(); //falls es zu lange dauert, wird der Thread aborted
                        }
                    }
                    else
                    {
                        _EndEvent.WaitOne();
                    }
                }
            }
            waitingForBlocks = _LastWaitingForBlocks;
            return true;
        }

        internal override void Stop()
        {
            if (_IsDisposed == false)
            {
                // The worker sees _Terminate after waking and leaves its loop. Join waits at most
                // 5 ms for that.
                _Terminate = true; 
                _ResetEvent?.Set();
                _ThreadRunner.Join(5);
            }
        }

        private void OnShowScriptAssemblyChanged(object sender, EventArgs e)
        {
            UpdateMethodInfo();
        }

        private void UpdateMethodInfo()
        {
            // Clearing the flags lets errors for the newly resolved method be reported again.
            _ParameterError = false;
            _ErrorShown = false;
            _MethodInfo = null;
            _TypeCodeMapping.Clear();

            // Classes not listed as executable leave _MethodInfo null, so the worker skips the
            // call.
            if (!_ScriptModel.GetExecutableScriptClasses().Contains(_Class))
            {
                return;
            }

            try
            {
                if (!string.IsNullOrWhiteSpace(_Class) && !string.IsNullOrWhiteSpace(_Method) &&
                    _ScriptModel.ShowScriptsAssembly != null)
                {

                    Type methodType = _ScriptModel.ShowScriptsAssembly.GetType(_Class);
                    if (methodType != null && methodType.IsPublic)
                    {
                        System.Reflection.MethodInfo method;
                        try
                        {
                            // GetMethod by name alone throws AmbiguousMatchException for
                            // overloaded methods, which here counts as no method.
                            method = methodType.GetMethod(_Method);
                        }
                        catch (System.Reflection.AmbiguousMatchException)
                        {
                            method = null;
                        }

                        // Only public static methods are kept, because Invoke is later called with
                        // a null target.
                        if (method != null && method.IsPublic && method.IsStatic)
                        {
                            this._MethodInfo = method;
                            System.Reflection.ParameterInfo[] parameters = _MethodInfo.GetParameters();

                            foreach (System.Reflection.ParameterInfo param in parameters)
                            {
                                // One code per parameter in declaration order, so the worker can
                                // index _TypeCodeMapping by parameter position.
                                TypeCode code = GetTypeCode(param.ParameterType);
                                _TypeCodeMapping.Add(code);
                            }
                        }
                        else
                        {
                            _MethodInfo = null;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any reflection failure leaves no method, as if the class had none.
                _MethodInfo = null;
            }
        }

        private void ThreadStart()
        {
            while (!_IsDisposed)
            {
                try
                {
                    // Blocks until RunInternal or Stop signals. The flags are checked right after
                    // waking so that a shutdown signal ends the loop without running the script.
                    _ResetEvent.WaitOne();
                    if (_IsDisposed || this._Terminate)
                    {
                        break;
                    }

                    try
                    {
                        // Copied to a local so that a concurrent UpdateMethodInfo cannot swap the
                        // method in the middle of a pass.
                        System.Reflection.MethodInfo method = this._MethodInfo;
                        if (method != null)
                        {
                            Dictionary<string, object> ins = new Dictionary<string, object>();

                            bool allInputsAvailable = false;

                            // Input values are gathered by port identifier. When a data port
                            // cannot deliver its value, allInputsAvailable is set true and the
                            // blocks that port waits for stay in _LastWaitingForBlocks. In that
                            // case the method is not invoked in this pass.
                            for (int j = 0; j < Ports.Count; j++)
                            {
                                if (!(Ports[j] is RuntimeDataPort data)) continue;
                                if (!data.GetValue(data, out object single, out _LastWaitingForBlocks))
                                {
                                    allInputsAvailable = true;
                                    break;
                                }

                                ins[data.PortDescriptor.Identifier] = single;
                            }
                            if (!allInputsAvailable)
                            {
                                // Properties other than Timeout are added after the ports under
                                // their identifiers. A property whose identifier equals a port's
                                // therefore replaces that port's value.
                                for (int j = 0; j < Properties.Count; j++)
                                {
                                    RuntimeBlockProperty prop = Properties[j];
                                    if (prop.Descriptor == ScriptDescriptors.Timeout) continue;
                                    ins[prop.Descriptor.Identifier] = prop.Value;
                                }

                                System.Reflection.ParameterInfo[] paramInfo = method.GetParameters();
                                object[] param = new object[paramInfo.Length];
                                bool canMatchParamters = true;

                                for (int j = 0; j < param.Length; j++)
                                {
                                    System.Reflection.ParameterInfo paramType = paramInfo[j];
                                    PortDirection paramDirection;

                                    // Direction comes from the reflection flags. In plus out, or
                                    // an unmarked by-ref parameter, is in/out. In alone, or a
                                    // plain parameter, is input. An out parameter is output only,
                                    // so its slot stays null for Invoke to fill.
                                    if (paramType.IsIn && paramType.IsOut)
                                        paramDirection = PortDirection.In | PortDirection.Out;
                                    else if (paramType.IsIn && !paramType.IsOut)
                                        paramDirection = PortDirection.In;
                                    else if (!paramType.IsIn && paramType.IsOut)
                                        paramDirection = PortDirection.Out;
                                    else if (paramType.ParameterType.IsByRef)
                                        paramDirection = PortDirection.In | PortDirection.Out;
                                    else
                                        paramDirection = PortDirection.In;

                                    if (paramDirection == PortDirection.Out)
                                        continue;

                                    // Matching is by parameter name against the port and property
                                    // identifiers collected in ins.
                                    if (!ins.TryGetValue(paramType.Name, out object v))
                                    {
                                        // Property oder Port nicht vorhanden -> nichts gescheites ohne Input machen
                                        canMatchParamters = false;
                                        break;
                                    }

                                    // A value is passed as it is when it is null, already fits the
                                    // parameter type, or widens according to CanConvert. Example:
                                    // an Int32 value for a double parameter passes, while a double
                                    // value for an int parameter goes to Convert.ChangeType.
                                    TypeCode dest = _TypeCodeMapping[j];
                                    TypeCode src = v != null ? System.Type.GetTypeCode(v.GetType()) : TypeCode.Empty;
                                    if ((src != TypeCode.Empty && (paramType.ParameterType.IsInstanceOfType(v) || CanConvert(src, dest))) ||
                                        src == TypeCode.Empty)
                                    {
                                        param[j] = v;
                                    }
                                    else
                                    {
                                        if (!_ParameterError)
                                        {
                                            try
                                            {
                                                // A failed conversion sets _ParameterError, blocks
                                                // this call and is logged once. canMatchParamters
                                                // stays false, but the loop keeps filling the
                                                // remaining slots.
                                                param[j] = Convert.ChangeType(v, dest);
                                            }
                                            catch (Exception ex) when (ex is InvalidCastException || ex is ArgumentException)
                                            {
                                                _ParameterError = true;
                                                canMatchParamters = false;
                                                _logbook.Error(
                                                    string.Format("Block '{0}' kann Parameter '{1}' der Methode '{2}' auf einen '{3}'-Typ in Parameter '{4}' nicht konvertieren.",
                                                    DisplayName, method.Name, paramInfo[j].Name, paramInfo[j].ParameterType, method.Name));
                                            }
                                        }
                                        else
                                        {
                                            // After the first conversion failure, the unconverted
                                            // value is put in the slot.
                                            param[j] = v;
                                        }
                                    }
                                }

                                if (canMatchParamters)
                                {
                                    // Invoke writes the out and ref results back into param.
                                    object res = method.Invoke(null, param);

                                    // Output und Ref Parameter zurückschreiben.
                                    for (int j = 0; j < param.Length; j++)
                                    {
                                        System.Reflection.ParameterInfo paramType = paramInfo[j];
                                        PortDirection paramDirection;
                                        Type pType = paramType.ParameterType;

                                        if (paramType.IsIn && paramType.IsOut)
                                            paramDirection = PortDirection.In | PortDirection.Out;
                                        else if (paramType.IsIn && !paramType.IsOut)
                                            paramDirection = PortDirection.In;
                                        else if (!paramType.IsIn && paramType.IsOut)
                                        {
                                            paramDirection = PortDirection.Out;
                                            pType = pType.GetElementType();
                                        }
                                        else if (paramType.ParameterType.IsByRef)
                                        {
                                            paramDirection = PortDirection.In | PortDirection.Out;
                                            pType = pType.GetElementType();
                                        }
                                        else
                                            paramDirection = PortDirection.In;

                                        if (paramDirection == PortDirection.In)
                                            continue;

                                        // Results go to a port named after the parameter plus
                                        // "_out", and parameters without such a data port are
                                        // skipped. The value is set directly when the port type
                                        // can hold the parameter's element type. Otherwise it is
                                        // converted to the port's type code, and each failure is
                                        // logged per parameter.
                                        if (!(GetPort(paramType.Name + "_out") is RuntimeDataPort port)) continue;
                                        TypeCode dest = System.Type.GetTypeCode(port.DataType.RuntimeValueType);
                                        try
                                        {
                                            object toSet = port.DataType.RuntimeValueType.IsAssignableFrom(pType) ? param[j] : Convert.ChangeType(param[j], dest);
                                            port.SetValueFromOwner(this, toSet);
                                        }
                                        catch (Exception ex) when (ex is InvalidCastException || ex is ArgumentException)
                                        {
                                            _logbook.Error(
                                                string.Format("Block '{0}' kann Parameter '{1}' der Methode '{2}' auf einen '{3}'-Typ in Parameter '{4}' nicht konvertieren.",
                                                DisplayName, method.Name, paramInfo[j].Name, paramInfo[j].ParameterType, method.Name));
                                        }
                                    }

                                    // The return value goes to the port named "Return" only when
                                    // its type is assignable or widens according to CanConvert.
                                    // res itself is passed without conversion.
                                    if (method.ReturnType != typeof(void))
                                    {
                                        //Return Wert übertragen
                                        if (GetPort("Return") is RuntimeDataPort returnPort)
                                        {
                                            if (returnPort.DataType.RuntimeValueType.IsAssignableFrom(method.ReturnType) ||
                                                CanConvert(System.Type.GetTypeCode(method.ReturnType),
                                                    System.Type.GetTypeCode(returnPort.DataType.RuntimeValueType)))
                                            {
                                                returnPort.SetValueFromOwner(this, res);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        //damit der andere arbeiten kann!
                        _EndEvent.Set();
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // The aborts in RunInternal and OnDestroy raise this. The abort is reset only
                    // while the block is alive, so a timeout leaves the loop running and disposal
                    // ends it.
                    if (!_IsDisposed)
                    {
                        System.Threading.Thread.ResetAbort();
                    }
                }
                catch (System.Reflection.TargetInvocationException ex)
                {
                    // TargetInvocationException wraps an exception thrown inside the script. The
                    // inner exception is logged with the class and method name, and the loop goes
                    // on to wait for the next pass.
                    string methodName = string.Empty;
                    if (_MethodInfo != null)
                    {
                        methodName = _MethodInfo.DeclaringType.Name + "." + _MethodInfo.Name;
                    }
                    _logbook.Error("Fehler beim Ausführen des Skriptes '" + _Class + "' des Blockes '" + DisplayName + "'. Die Ausführung von Methode '" + methodName + "' beendete sich mit dem Fehler: " + ex.InnerException.Message, ex.InnerException);
                }
                catch (Exception ex)
                {
                    // Any other failure is logged the same way and does not end the loop.
                    string methodName = string.Empty;
                    if (_MethodInfo != null)
                    {
                        methodName = _MethodInfo.DeclaringType.Name + "." + _MethodInfo.Name;
                    }
                    _logbook.Error("Fehler beim Ausführen des Skriptes '" + _Class + "' des Blockes '" + DisplayName + "'. Die Ausführung von Methode '" + methodName + "' beendete sich mit dem Fehler: " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Table of source and destination type code pairs treated as lossless widening, so values
        /// can be passed unchanged. Byte to UInt16 and Char to Int32 give true. Int32 to Int16
        /// gives false, as do Double to any type and Single to Decimal.
        /// </summary>
        private static bool CanConvert(TypeCode src, TypeCode dest)
        {
            switch (src)
            {
                case TypeCode.SByte:
                    switch (dest)
                    {
                        case TypeCode.Int16:
                        case TypeCode.Int32:
                        case TypeCode.Int64:
                        case TypeCode.Single:
                        case TypeCode.Double:
                        case TypeCode.Decimal:
                            return true;
                        default:
                            return false;
                    }
                case TypeCode.Byte:
                    switch (dest)
                    {
                        case TypeCode.Int16:
                        case TypeCode.UInt16:
                        case TypeCode.Int32:
                        case TypeCode.UInt32:
                        case TypeCode.Int64:
                        case TypeCode.UInt64:
                        case TypeCode.Single:
                        case TypeCode.Double:
                        case TypeCode.Decimal:
                            return true;
                        default:
                            return false;
                    }
                case TypeCode.Int16:
                    switch (dest)
                    {
                        case TypeCode.Int32:
                        case TypeCode.Int64:
                        case TypeCode.Single:
                        case TypeCode.Double:
                        case TypeCode.Decimal:
                            return true;
                        default:
                            return false;
                    }
                case TypeCode.UInt16:
                    switch (dest)
                    {
                        case TypeCode.UInt32:
                        case TypeCode.Int32:
                        case TypeCode.UInt64:
                        case TypeCode.Int64:
                        case TypeCode.Single:
                        case TypeCode.Double:
                        case TypeCode.Decimal:
                            return true;
                        default:
                            return false;
                    }
                case TypeCode.Int32:
                    switch (dest)
                    {
                        case TypeCode.Int64:
                        case TypeCode.Single:
                        case TypeCode.Double:
                        case TypeCode.Decimal:
                            return true;
                        default:
                            return false;
                    }
                case TypeCode.UInt32:
                    switch (dest)
                    {
                        case TypeCode.UInt64:
                        case TypeCode.Single:
                        case TypeCode.Double:
                        case TypeCode.Decimal:
                            return true;
                        default:
                            return false;
                    }
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    switch (dest)
                    {
                        case TypeCode.Single:
                        case TypeCode.Double:
                        case TypeCode.Decimal:
                            return true;
                        default:
                            return false;
                    }
                case TypeCode.Char:
                    switch (dest)
                    {
                        case TypeCode.UInt16:
                        case TypeCode.Int32:
                        case TypeCode.UInt32:
                        case TypeCode.Int64:
                        case TypeCode.UInt64:
                        case TypeCode.Single:
                        case TypeCode.Double:
                        case TypeCode.Decimal:
                            return true;
                        default:
                            return false;
                    }
                case TypeCode.Single:
                    return (dest == TypeCode.Double);
                default:
                    return false;
            }
        }

        private TypeCode GetTypeCode(Type type)
        {
            // Primitive types keep their own code. Other types are looked up in _TypeMapping by
            // simple type name and get TypeCode.Empty when they are not listed.
            TypeCode code = System.Type.GetTypeCode(type);
            if (code == TypeCode.Object)
            {
                if (!_TypeMapping.TryGetValue(type.Name, out code))
                {
                    return TypeCode.Empty;
                }
            }
            return code;
        }
    }
}
