/*
 * Base view model for lists. It holds an observable Items collection, a SelectedItem, and an
 * ItemsCount that mirrors Items.Count. The constructor subscribes to CollectionChanged, so every
 * add, remove or clear updates ItemsCount. ItemsCount raises notifications only when the number
 * actually differs.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;

namespace Bradelin.Mobile.Core.ViewModels
{
	[SuppressMessage("Design", "CC0045:Do not derive public classes from protected")]
	public abstract class ListViewModelBase<TItemViewModel> : ViewModelBase where TItemViewModel : ViewModelBase
	{

		private TItemViewModel _selectedItem;
		public TItemViewModel SelectedItem
		{
			get => _selectedItem;

			set
			{
				// Uses reference comparison, so a different instance that compares equal still
				// counts as a new selection.
				if (!ReferenceEquals(_selectedItem, value))
				{
					OnPropertyChanging(nameof(SelectedItem));
					_selectedItem = value;
					OnPropertyChanged(nameof(SelectedItem));
				}
			}
		}


		readonly ObservableCollection<TItemViewModel> _items = new ObservableCollection<TItemViewModel>();


		protected ListViewModelBase() : base()
		{
			Items.CollectionChanged += ItemsOnCollectionChanged;
		}



		private int _itemsCount;
		public int ItemsCount
		{
			get => _itemsCount;
			set
			{
				if (_itemsCount != value)
				{
					OnPropertyChanging(nameof(ItemsCount));
					_itemsCount = value;
					OnPropertyChanged(nameof(ItemsCount));
				}
			}
		}

		private void ItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			ItemsCount = Items.Count;
		}

		public ObservableCollection<TItemViewModel> Items
		{
			get { return _items; }
		}
	}
}
