/*
 * Exposes one Art-Net universe's stored configuration as bindable properties for an editing view,
 * and lets that universe be mapped to a system bus. Each setter writes into the shared
 * configuration object, calls Commit and sets the repository's IsDirty flag. The universe-number,
 * output and credit properties read straight from the configuration. The bus mapping is held as a
 * bus name and resolved to a bus ID against the system model's bus list. Change events from the
 * configuration and the credit manager are re-raised as this class's own property names on the
 * application dispatcher, and Dispose removes those two subscriptions.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Torverex.Base.Collections;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.DistributedData;
using Torverex.Sympholight.EDmx;
using Sympholight.Common.Commands;

namespace Sympholight.EDmx.ViewModel;

public sealed class ArtNetUniverseMappingViewModel : INotifyPropertyChanged, IDisposable
{
	private readonly ArtNetUniverseRepositorySympholight _model;

	private readonly ISystemModel _systemModel;

	private readonly ArtNetUniverseSympholight _universeConfiguration;

	private readonly ArtNetUniversesViewModel _mainViewModel;

	private readonly CreditManager _creditManager;

	private ICommand _removeMappingCommand;

	private ICommand _creditCheckBoxOnEnterCommand;

	private string _mappedUniverse;

	private string _lastMappedUniverse;

	/// <summary>
	/// Both commands are created on first access and then reused.
	/// </summary>
	public ICommand RemoveMappingCommand => _removeMappingCommand ?? (_removeMappingCommand = new RelayCommand(RemoveUniverse));

	public ICommand CreditCheckBoxOnEnter => _creditCheckBoxOnEnterCommand ?? (_creditCheckBoxOnEnterCommand = new RelayCommand(ToggleCreditMode));

	public string InternalIdentifier => _universeConfiguration.Identifier;

	public bool HasCredit
	{
		get
		{
			return _universeConfiguration.UseCredit.Value;
		}
		set
		{
			// Only a real change is written, so rebinding the same value neither commits nor marks
			// the repository dirty.
			if (_universeConfiguration.UseCredit.Value != value)
			{
				_universeConfiguration.UseCredit.Value = value;
				_universeConfiguration.Commit();
				_model.IsDirty = true;
			}
		}
	}

	public bool IsCreditMissing
	{
		get
		{
			// Missing means credit is requested but the configuration reports none; with UseCredit
			// off this is always false.
			if (_universeConfiguration.UseCredit.Value)
			{
				return _universeConfiguration.HasCredit == false;
			}
			return false;
		}
	}

	public int ArtNetUniverseNumber
	{
		get
		{
			return _universeConfiguration.UniverseId.Value;
		}
		set
		{
			// Only numbers below 2^15 (32768) are stored; for example 32767 is kept and 32768 is
			// dropped without an error or notification.
			if (value < Math.Pow(2.0, 15.0))
			{
				_universeConfiguration.UniverseId.Value = value;
				_universeConfiguration.Commit();
				_model.IsDirty = true;
			}
		}
	}

	public ObservableRangeCollection<string> AvailableMappings => _mainViewModel.AvailableMappings;

	public ObservableRangeCollection<string> AvailableOutputs => _mainViewModel.AvailableOutputs;

	public string MappedUniverse
	{
		get
		{
			return _mappedUniverse;
		}
		set
		{
			// Clearing a non-empty mapping with null keeps the old name so Refresh can restore it
			// later.
			if (!string.IsNullOrEmpty(_mappedUniverse) && value == null)
			{
				_lastMappedUniverse = _mappedUniverse;
			}
			IBus val = _systemModel.Busses.FirstOrDefault((IBus b) => b.Name.Equals(value));
			// An unknown or null name clears the mapping to Guid.Empty instead of keeping a stale
			// bus ID.
			if (val == null)
			{
				_universeConfiguration.SympholightUniverse.Value = Guid.Empty;
				_mappedUniverse = null;
			}
			else
			{
				_universeConfiguration.SympholightUniverse.Value = ((IAttributedElement)val).ID;
				_mappedUniverse = value;
			}
			((DistributedObject)_universeConfiguration).Commit();
			_model.IsDirty = true;
			// Only IsUniverseIdSet is announced here.
			OnPropertyChanged("IsUniverseIdSet");
		}
	}

	public Guid MappedUniverseId => _universeConfiguration.SympholightUniverse.Value;

	public uint Output
	{
		get
		{
			return _universeConfiguration.UnicastIp.Value;
		}
		set
		{
			_universeConfiguration.UnicastIp.Value = value;
			((DistributedObject)_universeConfiguration).Commit();
			_model.IsDirty = true;
		}
	}

	public string OutputText
	{
		get
		{
			// A stored address of 0 is shown as broadcast.
			if (_universeConfiguration.UnicastIp.Value == 0)
			{
				return "Broadcast";
			}
			return new IPAddress(_universeConfiguration.UnicastIp.Value).ToString();
		}
		set
		{
			// Blank text and the word Broadcast both store 0, the same value the getter shows as
			// Broadcast.
			if (string.IsNullOrWhiteSpace(value) || value == "Broadcast")
			{
				Output = 0u;
				return;
			}
			IPAddress pAddress;
			if (IPAddress.TryParse(value, out pAddress))
			{
				// The Address value has the same packing that the IPAddress(long) constructor in
				// the getter reads, so a parsed address is shown back unchanged.
				Output = (uint)pAddress.Address;
				return;
			}
			// Text that is neither broadcast nor a parseable address throws, so the binding can
			// show it as a validation error.
			throw new ArgumentException("Value must be either 'Broadcast' or a valid IP address");
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	public ArtNetUniverseMappingViewModel(ArtNetUniverseRepositorySympholight model, ISystemModel systemModel, ArtNetUniverseSympholight universeConfiguration, ArtNetUniversesViewModel artNetUniversesViewModel, CreditManager creditManager)
	{
		_model = model ?? throw new ArgumentNullException("model");
		_systemModel = systemModel;
		_universeConfiguration = universeConfiguration ?? throw new ArgumentNullException("universeConfiguration");
		_mainViewModel = artNetUniversesViewModel ?? throw new ArgumentNullException("artNetUniversesViewModel");
		_creditManager = creditManager;
		// Without a stored bus ID, a bus named after the universe number is used, e.g. universe 3
		// maps to "ArtNet Universe 3".
		if (MappedUniverseId == Guid.Empty)
		{
			IBus val = systemModel.Busses.FirstOrDefault((IBus b) => b.Name.Equals($"ArtNet Universe {_universeConfiguration.UniverseId.Value}"));
			if (val != null)
			{
				// Assigning through the property stores the bus ID, commits and marks the
				// repository dirty even during construction.
				MappedUniverse = val.Name;
			}
		}
		else
		{
			IBus bus = systemModel.GetBus(MappedUniverseId);
			if (bus != null)
			{
				MappedUniverse = bus.Name;
			}
		}
		universeConfiguration.PropertyChanged += Configuration_PropertyChanged;
		_creditManager.UsedCreditsChanged += Credit_CreditListChanged;
	}

	public void Dispose()
	{
		((DistributedObject)_universeConfiguration).PropertyChanged -= new PropertyChangedEventHandler(Configuration_PropertyChanged);
		_creditManager.UsedCreditsChanged -= new EventHandler(Credit_CreditListChanged);
	}

	/// <summary>
	/// Resolves the mapping again after the bus list may have changed, first by the current name,
	/// then by the name saved when the mapping was last cleared.
	/// </summary>
	internal void Refresh()
	{
		IBus val = null;
		if (_mappedUniverse != null)
		{
			val = _systemModel.Busses.FirstOrDefault((IBus b) => b.Name.Equals(_mappedUniverse));
		}
		if (val == null && _lastMappedUniverse != null)
		{
			// The saved name is restored before lookup; if that bus is also gone, the branch below
			// clears it again.
			_mappedUniverse = _lastMappedUniverse;
			val = _systemModel.Busses.FirstOrDefault((IBus b) => b.Name.Equals(_lastMappedUniverse));
		}
		if (val == null)
		{
			_universeConfiguration.SympholightUniverse.Value = Guid.Empty;
			_mappedUniverse = null;
		}
		else
		{
			_universeConfiguration.SympholightUniverse.Value = ((IAttributedElement)val).ID;
		}
		((DistributedObject)_universeConfiguration).Commit();
		_model.IsDirty = true;
		OnPropertyChanged("IsUniverseIdSet");
	}

	private void OnPropertyChanged([CallerMemberName] string name = null)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}

	private void Configuration_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// Notifications are queued on the application dispatcher; without a running Application
		// nothing is raised.
		Application.Current?.Dispatcher.BeginInvoke((Action)delegate
		{
			string propertyName = e.PropertyName;
			// Translates configuration property names into the names this view model exposes, and
			// some changes also refresh dependent properties.
			if (!(propertyName == "ArtNetUniverseNumber"))
			{
				if (!(propertyName == "Name"))
				{
					if (propertyName == "UseCredit")
					{
						OnPropertyChanged("HasCredit");
						OnPropertyChanged("ShowWarning");
						OnPropertyChanged("IsCreditMissing");
					}
					else if (propertyName == "UnicastIp")
					{
						OnPropertyChanged("IsUniverseIdSet");
					}
				}
				else
				{
					OnPropertyChanged("InternalIdentifier");
				}
			}
			else
			{
				OnPropertyChanged("ArtNetIdString");
				OnPropertyChanged("ShowWarning");
			}
		});
	}

	private void Credit_CreditListChanged(object sender, EventArgs e)
	{
		Application.Current?.Dispatcher.BeginInvoke((Action)delegate
		{
			// A change in used credits can change whether this universe's credit is missing.
			OnPropertyChanged("IsCreditMissing");
		});
	}

	private void RemoveUniverse(object obj)
	{
		// Deletion is left to the repository and uses the configuration's identifier.
		_model.DeleteUniverse(((DistributedObject)_universeConfiguration).Identifier);
	}

	private void ToggleCreditMode(object obj)
	{
		// Goes through the HasCredit setter, so the toggle is committed and marks the repository
		// dirty.
		HasCredit = !HasCredit;
	}
}
