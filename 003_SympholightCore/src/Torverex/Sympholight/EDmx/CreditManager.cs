using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Sympholight.EDmx
{
	/// <summary>
	/// Counts the credits of the network DMX universes: every Art-Net or sACN universe set to use a
	/// credit takes one. The credits that exist come with the licence; this machine has no dongle,
	/// so none exist and every universe that uses a credit needs an additional one.
	/// </summary>
	[SingletonService(typeof(CreditManager))]
	public sealed class CreditManager : IDisposable
	{
		private readonly ArtNetUniverseRepositorySympholight _artNetUniverses;
		private readonly StreamingAcnUniverseRepositorySympholight _streamingAcnUniverses;
		private readonly HashSet<EDmxUniverseSympholight> _observed = new HashSet<EDmxUniverseSympholight>();
		private int _creditsInUse;

		public CreditManager(ArtNetUniverseRepositorySympholight artNetUniverses, StreamingAcnUniverseRepositorySympholight streamingAcnUniverses)
		{
			_artNetUniverses = artNetUniverses ?? throw new ArgumentNullException(nameof(artNetUniverses));
			_streamingAcnUniverses = streamingAcnUniverses ?? throw new ArgumentNullException(nameof(streamingAcnUniverses));
			_artNetUniverses.UniverseListChanged += OnUniversesChanged;
			_streamingAcnUniverses.UniverseListChanged += OnUniversesChanged;
			Observe();
			_creditsInUse = Count();
		}

		/// <summary>
		/// Raised when the number of credits in use changed.
		/// </summary>
		public event EventHandler UsedCreditsChanged;

		public int ExistingCredits => 0;

		public int CreditsInUse => _creditsInUse;

		public int AdditionalCreditsNeeded => Math.Max(0, CreditsInUse - ExistingCredits);

		public void Dispose()
		{
			_artNetUniverses.UniverseListChanged -= OnUniversesChanged;
			_streamingAcnUniverses.UniverseListChanged -= OnUniversesChanged;
			lock (_observed)
			{
				foreach (var universe in _observed)
					universe.PropertyChanged -= OnUniversePropertyChanged;
				_observed.Clear();
			}
		}

		/// <summary>
		/// Follows the UseCredit setting of the universes there are now.
		/// </summary>
		private void Observe()
		{
			var universes = _artNetUniverses.Objects.Cast<EDmxUniverseSympholight>().Concat(_streamingAcnUniverses.Objects).ToArray();
			lock (_observed)
			{
				foreach (var gone in _observed.Except(universes).ToArray())
				{
					gone.PropertyChanged -= OnUniversePropertyChanged;
					_observed.Remove(gone);
				}

				foreach (var universe in universes)
				{
					if (_observed.Add(universe))
						universe.PropertyChanged += OnUniversePropertyChanged;
				}
			}
		}

		private int Count()
		{
			return _artNetUniverses.Objects.Count(u => u.UseCredit.Value) + _streamingAcnUniverses.Objects.Count(u => u.UseCredit.Value);
		}

		private void OnUniversePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(EDmxUniverseSympholight.UseCredit))
				Recount();
		}

		private void OnUniversesChanged(object sender, EventArgs e)
		{
			Observe();
			Recount();
		}

		private void Recount()
		{
			var count = Count();
			if (count == _creditsInUse)
				return;

			_creditsInUse = count;
			UsedCreditsChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
