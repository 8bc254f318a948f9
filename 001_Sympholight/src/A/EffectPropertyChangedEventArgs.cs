/*
 * Event data that carries only the Guid of the effect whose property changed, set once at
 * construction and read through EffectId.
 */
namespace A
{
	using System;

	internal sealed class EffectPropertyChangedEventArgs : EventArgs
	{
		#region Fields

		private readonly Guid effectId;

		#endregion

		#region External Constructors

		public EffectPropertyChangedEventArgs(Guid id)
		{
			this.effectId = id;
		}

		#endregion

		#region Properties

		public Guid EffectId
		{
			get
			{
				return this.effectId;
			}
		}

		#endregion
	}
}
