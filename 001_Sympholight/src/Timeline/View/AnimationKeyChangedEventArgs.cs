/*
 * Carries the details of an animation key change through a routed event: what happened, which key,
 * which layer and, when a key is added, its time position. Every property has a private setter, so
 * the values are fixed by whichever constructor built the instance.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Sympholight.Timeline.View
{
	public class AnimationKeyChangedEventArgs : RoutedEventArgs
	{
		private AnimationKeyChangedAction action;
		
		private AnimationKey key;
		
		private AnimationLayer layer;
		
		/// <summary>
		/// Set only by the position constructor, so it is meaningful only for AddKey args.
		/// </summary>
		private long keyPosition;
		
		/// <summary>
		/// Used for actions on an existing key. KeyPosition is not set here and stays 0.
		/// </summary>
		public AnimationKeyChangedEventArgs(RoutedEvent routedEvent, AnimationKeyChangedAction action, AnimationKey key, AnimationLayer layer) : base(routedEvent)
		{
			this.Action = action;
			this.Key = key;
			this.Layer = layer;
		}
		
		/// <summary>
		/// Used to add a key: only the position is carried, so Key stays null and Action is always
		/// AddKey.
		/// </summary>
		public AnimationKeyChangedEventArgs(RoutedEvent routedEvent, long position, AnimationLayer layer) : base(routedEvent)
		{
			this.Action = AnimationKeyChangedAction.AddKey;
			this.KeyPosition = position;
			this.Layer = layer;
		}
		
		public AnimationKeyChangedAction Action
		{
			get
			{
				return this.action;
			}
			private set
			{
				this.action = value;
			}
		}
		
		public AnimationKey Key
		{
			get
			{
				return this.key;
			}
			private set
			{
				this.key = value;
			}
		}
		
		public AnimationLayer Layer
		{
			get
			{
				return this.layer;
			}
			private set
			{
				this.layer = value;
			}
		}
		
		public long KeyPosition
		{
			get
			{
				return this.keyPosition;
			}
			private set
			{
				this.keyPosition = value;
			}
		}
	}
}
