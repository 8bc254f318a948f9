/*
 * Exposes a content cue through the web API as a read-only view: every property except Index is
 * read from the wrapped ICue on each access, so values follow the live cue rather than a snapshot
 * taken at construction.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Torverex.Contracts.Content;

namespace SympholightWebApi.Entities;

public class Cue : ICue
{
	private readonly ICue _cue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly int _index;

	/// <summary>
	/// Index comes from the caller, not from the cue; Sequence passes the cue's one-based position
	/// in its list, so the first cue gets 1.
	/// </summary>
	public Cue(int index, ICue cue)
	{
		if (cue == null)
		{
			throw new ArgumentNullException(A.ADJ.E(3056));
		}
		_cue = cue;
		_index = index;
	}

	[ReadOnly(true)]
	public int Index => _index;

	[ReadOnly(true)]
	public string Identifier => _cue.Identifier;

	[ReadOnly(true)]
	public string DisplayName => _cue.DisplayName;

	[ReadOnly(true)]
	public TimeSpan Length => _cue.Length;

	[ReadOnly(true)]
	public TimeSpan FadeInTime => _cue.FadeInTime;

	[ReadOnly(true)]
	public TimeSpan FadeOutTime => _cue.FadeOutTime;

	[ReadOnly(true)]
	public bool UseSequenceFadeTime => _cue.UseSequenceFadeTime;

	[ReadOnly(true)]
	public bool IsSkippedOnNext => _cue.IsSkippedOnNext;

	[ReadOnly(true)]
	public CueEndBehavior CueEndBehavior => _cue.CueEndBehavior;

	[ReadOnly(true)]
	public CueSkipBehavior CueSkipBehavior => _cue.CueSkipBehavior;

	[ReadOnly(true)]
	public FadeBehavior FadeBehavior => _cue.FadeBehavior;
}
