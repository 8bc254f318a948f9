using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Sympholight.Annotations;

namespace Sympholight.Workflow.ViewModel
{
	public class NetworkTransferGroupVM : IDataErrorInfo, INotifyPropertyChanged
	{
		private string _identifier;

		private bool _hasError;

		private ICollection<NetworkTransferGroupVM> _parentCollection;

		public NetworkTransferGroupVM()
		{

		}

		/// <summary>
		/// Fields are assigned directly, so HasError stays false until Identifier is next set.
		/// </summary>
		public NetworkTransferGroupVM(ICollection<NetworkTransferGroupVM> parentCollection, string identifier)
		{
			Parent = parentCollection;

			_identifier = identifier;
		}

		public string Identifier
		{
			get => _identifier;
			set
			{
				if (_identifier != value)
				{
					_identifier = value;
					
					// Only this group is re-validated; other groups sharing the identifier keep
					// their HasError.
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

		internal ICollection<NetworkTransferGroupVM> Parent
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
			// Matching is ordinal and case-sensitive, and only the first matching group in
			// collection order passes. Example: with two groups named "X", the earlier one is
			// valid and the later one has an error.
			NetworkTransferGroupVM findedItem = Parent?.FirstOrDefault(Predicate);
			
			if (!string.IsNullOrEmpty(Identifier) && findedItem != null)
			{
				return findedItem == this;
			}

			// An empty identifier, or having no Parent (as after the default constructor), counts
			// as invalid.
			return false;
		}

		private bool Predicate(NetworkTransferGroupVM item)
		{
			return string.CompareOrdinal(item.Identifier, Identifier) == 0;
		}
	}
}
