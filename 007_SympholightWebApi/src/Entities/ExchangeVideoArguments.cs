/*
 * Request body for exchanging a video, the medium arguments plus playback options; Newtonsoft.Json
 * maps the lowercase JSON names onto the properties and only the media library id is marked
 * required.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using Torverex.Contracts.Content;
using Newtonsoft.Json;
using AspectRatioMode = Torverex.Content.Model.ColorEffects.AspectRatioMode;

namespace SympholightWebApi.Entities;

public class ExchangeVideoArguments
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Guid _mediaLibraryId;

	/// <summary>
	/// Every optional field is nullable and starts null, so an omitted JSON field reads as null
	/// rather than as false, 0 or a default mode.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private double? _blackLevel = null;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool? _repeat = null;

	/// <summary>
	/// Frame rate is taken as given; nothing here checks that it is positive or within any range.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private double? _frameRate = null;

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

	[JsonProperty(PropertyName = "repeat")]
	public bool? Repeat
	{
		get
		{
			return _repeat;
		}
		set
		{
			_repeat = value;
		}
	}

	[JsonProperty(PropertyName = "framerate")]
	public double? FrameRate
	{
		get
		{
			return _frameRate;
		}
		set
		{
			_frameRate = value;
		}
	}

	/// <summary>
	/// The type resolves to the ColorEffects enum through the using alias at the top of the file.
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
