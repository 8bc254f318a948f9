/*
 * Model binder that turns a request value naming a mutex group id into a live MutexGroup wrapper,
 * then applies the JSON request body onto it. An id that is missing, non-numeric or zero, or that
 * the runtime content provider returns null for, leaves the result unset instead of failing. A
 * body that cannot be parsed marks binding failed and adds a model error under the same key.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Torverex.Contracts.Content;
using Torverex.Contracts.Providers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Newtonsoft.Json;
using SympholightWebApi.Properties;

namespace SympholightWebApi.Entities;

public class MutexGroupEntityBinder : IModelBinder
{
	private readonly IRuntimeContentProvider _runtimeContentProvider;

	public MutexGroupEntityBinder(IRuntimeContentProvider runtimeContentProvider)
	{
		_runtimeContentProvider = runtimeContentProvider;
	}

	public Task BindModelAsync(ModelBindingContext bindingContext)
	{
		if (bindingContext == null)
		{
			throw new ArgumentNullException(A.ADJ.E(3140));
		}
		// Falls back to a fixed key when the parameter has no binder model name.
		string text = bindingContext.BinderModelName;
		if (string.IsNullOrEmpty(text))
		{
			text = A.ADJ.E(3169);
		}
		ValueProviderResult valueProviderResult = bindingContext.ValueProvider.GetValue(text);
		// Returning without setting Result leaves the parameter unbound rather than failed.
		if (valueProviderResult == ValueProviderResult.None)
		{
			return Task.CompletedTask;
		}
		bindingContext.ModelState.SetModelValue(text, valueProviderResult);
		string firstValue = valueProviderResult.FirstValue;
		int id = -1;
		if (string.IsNullOrEmpty(firstValue) || !int.TryParse(firstValue, out id))
		{
			return Task.CompletedTask;
		}
		// Id 0 is treated like a missing value and not looked up.
		if (id == 0)
		{
			return Task.CompletedTask;
		}
		IMutexGroup mutexGroup = _runtimeContentProvider.GetMutexGroup(id);
		if (mutexGroup != null)
		{
			MutexGroup value = new MutexGroup(mutexGroup);
			// Populate writes matching JSON fields straight through the wrapper, so a body such as
			// {"loop": true} sets LoopGroup on the runtime group; fields applied before a parse
			// error stay applied.
			if (!TryPopulate(value, bindingContext.HttpContext.Request.Body))
			{
				bindingContext.Result = ModelBindingResult.Failed();
				bindingContext.ModelState.AddModelError(text, Resources.UnableToParseInputData);
			}
			else
			{
				bindingContext.Result = ModelBindingResult.Success(value);
			}
		}
		return Task.CompletedTask;
	}

	private static bool TryPopulate<T>(T target, Stream body)
	{
		JsonSerializer jsonSerializer = new JsonSerializer();
		using StreamReader reader = new StreamReader(body);
		try
		{
			// Only JsonException counts as bad input; any other exception propagates to the
			// caller.
			jsonSerializer.Populate(reader, target);
		}
		catch (JsonException)
		{
			return false;
		}
		return true;
	}
}
