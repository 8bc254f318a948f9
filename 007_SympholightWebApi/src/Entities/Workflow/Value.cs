/*
 * Lets a client read and set the current value of a workflow value block. Value wraps the runtime
 * block and forwards every typed getter and setter to it. ValueEntityBinder finds the block by the
 * GUID given as id, wraps it, and lets the JSON request body write through the wrapper. A body
 * carrying InPortValue therefore sets the block's value as a string, while OutPortValue reads it
 * back from the live block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Torverex.Contracts;
using Torverex.Contracts.Providers;
using Torverex.Contracts.Workflow;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Newtonsoft.Json;
using SympholightWebApi.Entities.Workflow;
using Localization = SympholightWebApi.Properties.Resources;

namespace SympholightWebApi.Entities.Workflow
{
    /// <summary>
    /// Wrapper for IValueRuntimeBlock.
    /// </summary>
    [ModelBinder(BinderType = typeof(ValueEntityBinder))]
    public class Value : IValueRuntimeBlock
    {
        #region fields

        /// <summary>
        /// The live block; nothing is cached, so every read and write reaches the runtime
        /// immediately.
        /// </summary>
        private readonly IValueRuntimeBlock _runtimeValue;

        private readonly IEnumerable<IRuntimePort> _ports;

        private readonly IEnumerable<IRuntimeBlockProperty> _properties;

        #endregion

        #region constructor
        /// <summary>
        /// Create new version of IValueRuntimeBlock
        /// </summary>
        public Value(IValueRuntimeBlock valueRuntimeBlock)
        {
            _runtimeValue = valueRuntimeBlock;
        }
        #endregion

        #region IValue

        /// <summary>
        /// OutPortValue has no setter, so JSON population skips it and it appears only in
        /// responses.
        /// </summary>
        [ReadOnly(true)]
        public string OutPortValue
        {
            get
            {
                return this._runtimeValue.GetValueAsString();
            }
        }

        /// <summary>
        /// InPortValue has no getter, so it is written from request JSON and never serialized back.
        /// Example: the body {"InPortValue":"42"} calls SetValueAsString("42") on the block, and
        /// OutPortValue then returns whatever string the block produces.
        /// </summary>
        [ReadOnly(false)]
        public string InPortValue
        {
            set
            {
                this._runtimeValue.SetValueAsString(value);
            }
        }

        [ReadOnly(true)]
        public string ValueType
        {
            get
            {
                return _runtimeValue.ValueType;
            }
        }

        [ReadOnly(true)]
        public string DisplayName
        {
            get
            {
                return _runtimeValue.DisplayName;
            }
        }

        [ReadOnly(true)]
        public Guid Id
        {
            get
            {
                return _runtimeValue.Id;
            }
        }

        [ReadOnly(true)]
        public string Type
        {
            get
            {
                return _runtimeValue.Type;
            }
        }

        [JsonIgnore]
        public IEnumerable<IRuntimePort> Ports
        {
            get { return _ports; }
        }

        [JsonIgnore]
        public IEnumerable<IRuntimeBlockProperty> Properties
        {
            get { return _properties; }
        }
        #endregion

        #region IValue methods

        /// <summary>
        /// These methods satisfy IValueRuntimeBlock by passing each call unchanged to the wrapped
        /// block, so conversion rules and exceptions come from it.
        /// </summary>
        public Type GetValueType()
        {
            return _runtimeValue.GetValueType();
        }

        public void SetValueAsObject(object value)
        {
            _runtimeValue.SetValueAsObject(value);
        }

        public void SetValueAsString(string value)
        {
            _runtimeValue.SetValueAsString(value);
        }

        public void SetValueAsBool(bool value)
        {
            _runtimeValue.SetValueAsBool(value);
        }

        public void SetValueAsLong(long value)
        {
            _runtimeValue.SetValueAsLong(value);
        }

        public void SetValueAsDouble(double value)
        {
            _runtimeValue.SetValueAsDouble(value);
        }

        public void SetValueAsDateTime(DateTime value)
        {
            _runtimeValue.SetValueAsDateTime(value);
        }

        public object GetValueAsObject()
        {
            return _runtimeValue.GetValueAsObject();
        }

        public string GetValueAsString()
        {
            return _runtimeValue.GetValueAsString();
        }

        public bool GetValueAsBool()
        {
            return _runtimeValue.GetValueAsBool();
        }

        public long GetValueAsLong()
        {
            return _runtimeValue.GetValueAsLong();
        }

        public double GetValueAsDouble()
        {
            return _runtimeValue.GetValueAsDouble();
        }

        public DateTime GetValueAsDateTime()
        {
            return _runtimeValue.GetValueAsDateTime();
        }

        #endregion
    }

    /// <summary>
    /// Binds a Value parameter: the id names a workflow block by GUID, and only a block that is a
    /// value block gets a bound result.
    /// </summary>
    public class ValueEntityBinder : IModelBinder
    {
        private readonly IWorkflowRuntimeModelProvider _workflowRuntimeModelProvider;

        public ValueEntityBinder(IWorkflowRuntimeModelProvider workflowRuntimeModelProvider)
        {
            _workflowRuntimeModelProvider = workflowRuntimeModelProvider;
        }

        public Task BindModelAsync(ModelBindingContext bindingContext)
        {
            if (bindingContext == null)
            {
                throw new ArgumentNullException(nameof(bindingContext));
            }

            var modelName = bindingContext.BinderModelName;

            // With no BinderModelName, the value named id is used.
            if (string.IsNullOrEmpty(modelName))
            {
                modelName = "id";
            }

            var valueProviderResult = bindingContext.ValueProvider.GetValue(modelName);

            // A missing or empty id leaves Result unset, so MVC treats the parameter as not bound
            // by this binder.
            if (valueProviderResult == ValueProviderResult.None)
            {
                return Task.CompletedTask;
            }

            // Storing the raw value makes model errors attach to this key.
            bindingContext.ModelState.SetModelValue(modelName, valueProviderResult);

            var id = valueProviderResult.FirstValue;

            if (string.IsNullOrEmpty(id))
            {
                return Task.CompletedTask;
            }

            // new Guid throws FormatException for text that is not a GUID, and it is not caught
            // here, so such an id ends binding with that exception rather than a model error.
            var value = _workflowRuntimeModelProvider.FindBlock(new Guid(id));

            // A block that is not a value block, or no block at all, falls through with no result.
            var valueBlock = value as IValueRuntimeBlock;

            if (valueBlock != null)
            {
                var myModel = new Entities.Workflow.Value(valueBlock);

                // A JsonException while merging the body marks binding failed and adds a parse
                // error under the id key. On success the wrapper is bound after the body's setters
                // have run against the block.
                if (TryUpdateModel(myModel, bindingContext.HttpContext.Request.Body))
                {
                    bindingContext.Result = ModelBindingResult.Success(myModel);
                }
                else
                {
                    bindingContext.Result = ModelBindingResult.Failed();
                    bindingContext.ModelState.AddModelError(modelName, Localization.UnableToParseInputData);
                }
            }

            return Task.CompletedTask;
        }
        private static bool TryUpdateModel<T>(T model, Stream body)
        {
            JsonSerializer serializer = new JsonSerializer();

            // Disposing the reader disposes the request body, so the body is consumed here.
            using (var sr = new StreamReader(body))
            {
                try
                {
                    serializer.Populate(sr, model);
                }
                catch (JsonException)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
