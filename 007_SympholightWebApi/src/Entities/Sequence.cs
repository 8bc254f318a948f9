/*
 * Web API wrapper around a runtime sequence: state reads and playback commands forward to the
 * wrapped ISequence, while IsLooping and Opacity write through to it. Cues are re-wrapped in Cue
 * objects carrying one-based positions, and SequenceEntityBinder supplies instances for action
 * parameters.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Torverex.Contracts.Content;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace SympholightWebApi.Entities;

[ModelBinder(BinderType = typeof(SequenceEntityBinder))]
public class Sequence : ISequence
{
	private readonly ISequence _sequence;

	[JsonProperty(PropertyName = "loop")]
	[ReadOnly(false)]
	public bool IsLooping
	{
		get
		{
			return _sequence.IsLooping;
		}
		set
		{
			_sequence.IsLooping = value;
		}
	}

	[ReadOnly(true)]
	public bool IsPaused => _sequence.IsPaused;

	[ReadOnly(true)]
	public bool IsActive => _sequence.IsActive;

	[ReadOnly(true)]
	public bool IsStopping => _sequence.IsStopping;

	[ReadOnly(false)]
	public float Opacity
	{
		get
		{
			return _sequence.Opacity;
		}
		set
		{
			_sequence.Opacity = value;
		}
	}

	[ReadOnly(true)]
	public TimeSpan Length => _sequence.Length;

	[ReadOnly(true)]
	public TimeSpan Position => _sequence.Position;

	[ReadOnly(true)]
	public string CurrentCueName => _sequence.CurrentCueName;

	[ReadOnly(true)]
	public string Identifier => _sequence.Identifier;

	[ReadOnly(true)]
	public ICue CurrentCue
	{
		get
		{
			// A null current cue returns null before any lookup, so no index is computed.
			if (_sequence.CurrentCue == null)
			{
				return null;
			}
			// Finds the current cue by reference comparison in Cues and adds one, so the second
			// cue reports Index 2; First throws if the current cue is not in the list.
			var entry = _sequence.Cues.Select((ICue cue, int position) => new { cue, index = position + 1 }).First(item => item.cue == _sequence.CurrentCue);
			return new Cue(entry.index, _sequence.CurrentCue);
		}
	}

	/// <summary>
	/// Each read builds new Cue wrappers numbered from 1, so position 0 becomes Index 1.
	/// </summary>
	[ReadOnly(true)]
	public ICue[] Cues => _sequence.Cues.Select((ICue cue, int position) => new Cue(position + 1, cue)).Cast<ICue>().ToArray();

	[ReadOnly(true)]
	public int MutexGroupId => _sequence.MutexGroupId;

	[ReadOnly(true)]
	public int MutexGroupIndex => _sequence.MutexGroupIndex;

	/// <summary>
	/// Returns the underlying group without wrapping and is left out of JSON, while MutexGroupId
	/// and MutexGroupIndex still serialize.
	/// </summary>
	[JsonIgnore]
	public IMutexGroup MutexGroup => _sequence.MutexGroup;

	public Sequence(ISequence sequence)
	{
		if (sequence == null)
		{
			throw new ArgumentNullException(A.ADJ.E(3194));
		}
		_sequence = sequence;
	}

	/// <summary>
	/// Lookups return the underlying cue, not a Cue wrapper, so the result carries no Index.
	/// </summary>
	public ICue GetCueByDisplayName(string displayName)
	{
		return _sequence.GetCueByDisplayName(displayName);
	}

	public void Play()
	{
		_sequence.Play();
	}

	public void Finish()
	{
		_sequence.Finish();
	}

	public void Stop()
	{
		_sequence.Stop();
	}

	public void Pause()
	{
		_sequence.Pause();
	}

	public void Resume()
	{
		_sequence.Resume();
	}

	public void GoToCue(ICue cue)
	{
		_sequence.GoToCue(cue);
	}

	public void GoToNextCue()
	{
		_sequence.GoToNextCue();
	}

	public void GoToPreviousCue()
	{
		_sequence.GoToPreviousCue();
	}

	public ICue GetCueByIdentifier(string identifier)
	{
		return _sequence.GetCueByIdentifier(identifier);
	}
}
