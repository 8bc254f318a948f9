using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Sympholight.Annotations;

namespace Sympholight.Workflow.ViewModel
{
	/// <summary>
	/// An identifier is valid only if it is non-empty and unique in Parent. HasError drives the
	/// IDataErrorInfo message.
	/// </summary>
	public class NetworkTransferItemVM : IDataErrorInfo, INotifyPropertyChanged
	{
		private string _identifier;
		
		private bool _hasError;
		
		private bool _containsData;

		private ICollection<NetworkTransferItemVM> _parentCollection;

		/// <summary>
		/// Default constructor, automaticaly fills the '_containsData' field with <c>true</c>
		/// </summary>
		public NetworkTransferItemVM()
		{
			_containsData = true;
		}

		public NetworkTransferItemVM(ICollection<NetworkTransferItemVM> parentCollection, string identifier, bool containsData)
		{
			Parent = parentCollection;
			
			// Fields are assigned directly, so HasError stays false until Identifier is next set.
			_identifier = identifier;
			
			_containsData = containsData;
		}

		public string Identifier
		{
			get => _identifier;
			set
			{
				if (_identifier != value)
				{
					_identifier = value;
					
					// Only this item is re-validated; other items sharing the old or new
					// identifier keep their HasError.
					HasError = !ValidationHelper();
					
					OnPropertyChanged(nameof(Identifier));
				}
			}
		}
		
		public bool HasError
		{
			get => _hasError;
			private set
			{
				if (_hasError != value)
				{
					_hasError = value;
					
					OnPropertyChanged(nameof(HasError));
				}
			}
		}
		
		public bool ContainsData
		{
			get => _containsData;
			// Raises no change notification.
			set => _containsData = value;
		}

		public string this[string columnName]
		{
			get
			{
				// Every column gets the same message.
				if (!HasError)
				{
					return null;
				}

				return "Invalid identifier";
			}
		}

		#region IDataErrorInfo
		public string Error => null;

		#endregion

		internal ICollection<NetworkTransferItemVM> Parent
		{
			private get => _parentCollection;
			set => _parentCollection = value;
		}

		#region INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		/// <summary>
		/// Every identifier has to be unique, until i find a fast and better solution this method will iterate over the collection <see cref="Parent"/> and search for any entries
		/// with the same identifier. If any entries are found with the exact same identifier as this one except itself this method will return <c>false</c>
		/// </summary>
		/// <returns>
		/// <c>false</c> if there are any identifier the same, <c>true</c> else
		/// </returns>
		private bool ValidationHelper()
		{
			// Matching is ordinal and case-sensitive, and the first match in collection order
			// counts as valid. Example: with two items named "A", the earlier one validates and
			// the later one gets the error.
			NetworkTransferItemVM findedItem = Parent?.FirstOrDefault(Predicate);
			
			if (!string.IsNullOrEmpty(Identifier) && findedItem != null)
			{
				return findedItem == this;
			}

			// An empty identifier, or having no Parent, counts as invalid.
			return false;
		}

		private bool Predicate(NetworkTransferItemVM item)
		{
			return string.CompareOrdinal(item.Identifier, Identifier) == 0;
		}
	}
}
