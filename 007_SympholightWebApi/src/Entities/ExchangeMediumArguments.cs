/*
 * Request body for exchanging a medium: Newtonsoft.Json maps the lowercase JSON names onto these
 * properties, and only the media library id carries a validation requirement.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using Torverex.Contracts.Content;
using Newtonsoft.Json;
using AspectRatioMode = Torverex.Content.Model.ColorEffects.AspectRatioMode;

namespace SympholightWebApi.Entities;

public class ExchangeMediumArguments
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Guid _mediaLibraryId;

	/// <summary>
	/// Both optional settings start null, so a field the caller leaves out stays distinguishable
	/// from an explicit zero or mode.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private double? _blackLevel = null;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private AspectRatioMode? _aspectRatioMode = null;

	[Required]
	[JsonProperty(PropertyName = "medialibraryid")]
	public Guid MediaLibraryId
	{
		get
		{
			return _mediaLibraryId;
		}
		set
		{
			_mediaLibraryId = value;
		}
	}

	[JsonProperty(PropertyName = "blacklevel")]
	public double? BlackLevel
	{
		get
		{
			return _blackLevel;
		}
		set
		{
			_blackLevel = value;
		}
	}

	/// <summary>
	/// AspectRatioMode resolves to the ColorEffects enum through the using alias, not to anything
	/// in Torverex.Contracts.Content.
	/// </summary>
	[JsonProperty(PropertyName = "aspectratio")]
	public AspectRatioMode? AspectRatioMode
	{
		get
		{
			return _aspectRatioMode;
		}
		set
		{
			_aspectRatioMode = value;
		}
	}
}
