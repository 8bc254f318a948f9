/*
 * Wraps a runtime mutex group for the web API: reads and control calls go straight through to the
 * wrapped group, and LoopGroup is the one writable property, so setting it changes the live group.
 * MutexGroupEntityBinder builds the instance from a request id and then populates it from the JSON
 * body, which is how a request's "loop" value reaches the runtime.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Torverex.Contracts.Content;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace SympholightWebApi.Entities;

[ModelBinder(BinderType = typeof(MutexGroupEntityBinder))]
public class MutexGroup : IMutexGroup
{
	private readonly IMutexGroup _mutexGroup;

	[JsonProperty(PropertyName = "loop")]
	[ReadOnly(false)]
	public bool LoopGroup
	{
		get
		{
			return _mutexGroup.LoopGroup;
		}
		set
		{
			// Writes through immediately; there is no local copy to commit later.
			_mutexGroup.LoopGroup = value;
		}
	}

	[JsonProperty(PropertyName = "identifier")]
	[ReadOnly(true)]
	public int MutexGroupId => _mutexGroup.MutexGroupId;

	[ReadOnly(true)]
	public Sequence[] Sequences => _mutexGroup.Sequences.Select((ISequence sequence) => new Sequence(sequence)).ToArray();

	[JsonIgnore]
	ISequence[] IMutexGroup.Sequences => _mutexGroup.Sequences.Select<ISequence, ISequence>((ISequence sequence) => new Sequence(sequence)).ToArray();

	[ReadOnly(true)]
	public int SequenceCount => _mutexGroup.SequenceCount;

	[ReadOnly(true)]
	public int CurrentSequenceIndex => _mutexGroup.CurrentSequenceIndex;

	/// <summary>
	/// A null group is rejected here, so every member can use the wrapped group without checks.
	/// </summary>
	public MutexGroup(IMutexGroup mutexGroup)
	{
		if (mutexGroup == null)
		{
			throw new ArgumentNullException(A.ADJ.E(3119));
		}
		_mutexGroup = mutexGroup;
	}

	public void Continue()
	{
		_mutexGroup.Continue();
	}

	public void GoToSequence(ISequence sequence)
	{
		_mutexGroup.GoToSequence(sequence);
	}

	public void NextSequence()
	{
		_mutexGroup.NextSequence();
	}

	public void Pause()
	{
		_mutexGroup.Pause();
	}

	public void PreviousSequence()
	{
		_mutexGroup.PreviousSequence();
	}

	public void Play()
	{
		_mutexGroup.Play();
	}

	public void Stop()
	{
		_mutexGroup.Stop();
	}
}
