/*
 * Binds a sequence parameter by looking up the stored sequence whose id arrives through the value
 * providers. It wraps that sequence in a Sequence entity and overwrites the entity's writable
 * properties from the JSON request body. BindModelAsync does the lookup and reports the result,
 * and TryUpdateModel merges the body.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Torverex.Contracts.Content;
using Torverex.Contracts.Providers;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Newtonsoft.Json;
using SympholightWebApi.Entities;
using Localization = SympholightWebApi.Properties.Resources;

namespace SympholightWebApi.Entities
{
    public class SequenceEntityBinder : IModelBinder
    {
        private readonly IRuntimeContentProvider _runtimeProvider;

        public SequenceEntityBinder(IRuntimeContentProvider runtimeContentProvider)
        {
            _runtimeProvider = runtimeContentProvider;
        }

        public Task BindModelAsync(ModelBindingContext bindingContext)
        {
            if (bindingContext == null)
            {
                throw new ArgumentNullException(nameof(bindingContext));
            }

            var modelName = bindingContext.BinderModelName;

            // Without a BinderModelName the binder reads the value named id, such as the route
            // segment.
            if (string.IsNullOrEmpty(modelName))
            {
                modelName = "id";
            }

            var valueProviderResult = bindingContext.ValueProvider.GetValue(modelName);

            // Returning without setting Result tells MVC this binder produced nothing; the same
            // happens for an empty id or an unknown sequence.
            if (valueProviderResult == ValueProviderResult.None)
            {
                return Task.CompletedTask;
            }

            // Recording the raw value lets later errors be reported against this key.
            bindingContext.ModelState.SetModelValue(modelName, valueProviderResult);

            var id = valueProviderResult.FirstValue;

            if (string.IsNullOrEmpty(id))
            {
                return Task.CompletedTask;
            }

            var sequence = _runtimeProvider.GetSequence(id);

            if (sequence == null)
            {
                // This binder only handles route id of a sequence. For any other cases return Task.CompletedTask.
                return Task.CompletedTask;
            }

            var myModel = new Sequence(sequence);

            // Only a JsonException counts as a parse failure; it marks binding failed and adds a
            // model error under the same key.
            if (TryUpdateModel(myModel, bindingContext.HttpContext.Request.Body))
            {
                bindingContext.Result = ModelBindingResult.Success(myModel);
            }
            else
            {
                bindingContext.Result = ModelBindingResult.Failed();
                bindingContext.ModelState.AddModelError(modelName, Localization.UnableToParseInputData);
            }

            return Task.CompletedTask;
        }
        private static bool TryUpdateModel<T>(T model, Stream body)
        {
            JsonSerializer serializer = new JsonSerializer();

            // Disposing the reader also disposes the request body stream, so the body can be read
            // only once per request.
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
