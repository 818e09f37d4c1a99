// Stand-in for Xamarin.Forms.Extended.InfiniteScrolling: a collection that loads its next page on demand, and the
// ListView behavior that asks it to when the list's last row appears.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.Extended
{
    interface IInfiniteScrollLoader
    {
        bool CanLoadMore { get; }
        Task LoadMoreAsync();
    }

    public class InfiniteScrollCollection<T> : ObservableCollection<T>, IInfiniteScrollLoader
    {
        public Func<Task<IEnumerable<T>>> OnLoadMore { get; set; }
        public Func<bool> OnCanLoadMore { get; set; }

        bool IInfiniteScrollLoader.CanLoadMore => OnLoadMore != null && (OnCanLoadMore == null || OnCanLoadMore());

        // Adds the items with one CollectionChanged (Add, all the new items, at the old end).
        public void AddRange(IEnumerable<T> items)
        {
            var added = items?.ToList();
            if (added == null || added.Count == 0) return;
            CheckReentrancy();
            int start = Count;
            foreach (var item in added) Items.Add(item);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)added, start));
        }

        // Loads the next page through OnLoadMore and appends it.
        public async Task LoadMoreAsync()
        {
            // An exception from OnLoadMore reaches the caller here, unlike the real collection,
            // which hands it to an OnError callback.
            if (OnLoadMore == null) return;
            AddRange(await OnLoadMore());
        }
    }

    public class InfiniteScrollBehavior : Behavior<ListView>
    {
        // Written by the behavior while a page loads, so the binding goes to the source ({Binding IsBusy}).
        public static readonly BindableProperty IsLoadingMoreProperty = BindableProperty.Create(nameof(IsLoadingMore),
            typeof(bool), typeof(InfiniteScrollBehavior), false, BindingMode.OneWayToSource);

        public bool IsLoadingMore
        {
            get => (bool)GetValue(IsLoadingMoreProperty);
            set => SetValue(IsLoadingMoreProperty, value);
        }

        ListView list;

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            list = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnListBindingContextChanged;
            bindable.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.BindingContextChanged -= OnListBindingContextChanged;
            bindable.ItemAppearing -= OnItemAppearing;
            BindingContext = null;
            list = null;
            base.OnDetachingFrom(bindable);
        }

        void OnListBindingContextChanged(object sender, EventArgs e) => BindingContext = list.BindingContext;

        async void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (IsLoadingMore || !(list?.ItemsSource is IList items) || !(items is IInfiniteScrollLoader loader)) return;
            if (items.Count == 0 || !Equals(items[items.Count - 1], e.Item) || !loader.CanLoadMore) return;
            IsLoadingMore = true;
            try { await loader.LoadMoreAsync(); }
            finally { IsLoadingMore = false; }
        }
    }
}
