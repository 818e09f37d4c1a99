// Stand-in for Xamarin.Forms: ListView / CollectionView with templated rows built from ItemsSource (following
// INotifyCollectionChanged), cells, DataTemplate, and the stand-in calls that play list gestures.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class ElementTemplate
    {
        readonly Func<object> load;
        internal ElementTemplate(Func<object> load) { this.load = load; }
        public object CreateContent() => load?.Invoke() ?? throw new InvalidOperationException("The template has no content.");
    }

    public class DataTemplate : ElementTemplate
    {
        public DataTemplate() : base(null) { }
        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate) { }
        public DataTemplate(Type type) : base(() => Activator.CreateInstance(type)) { }
    }

    public abstract class Cell : Element
    {
        readonly HookList<MenuItem> actions;
        protected Cell() { actions = new HookList<MenuItem>(Adopt, Release); }
        public IList<MenuItem> ContextActions => actions;
        internal override IEnumerable<Element> Kids() => actions;
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View view;
        public View View { get => view; set { if (view == value) return; Release(view); view = value; Adopt(view); OnPropertyChanged(); } }
        internal override IEnumerable<Element> Kids() => One(view).Concat(base.Kids());
    }

    // the rows of an items view: one visual per item, rebuilt / patched as the source changes
    internal sealed class Rows<TVisual> where TVisual : Element
    {
        readonly Element owner;
        readonly Func<object, TVisual> make;
        readonly Action changed;
        INotifyCollectionChanged watched;
        public readonly List<TVisual> Items = new List<TVisual>();
        public IEnumerable Source;

        public Rows(Element owner, Func<object, TVisual> make, Action changed) { this.owner = owner; this.make = make; this.changed = changed; }

        public void SetSource(IEnumerable source)
        {
            if (watched != null) watched.CollectionChanged -= SourceChanged;
            Source = source;
            watched = source as INotifyCollectionChanged;
            if (watched != null) watched.CollectionChanged += SourceChanged;
            Rebuild();
        }

        public void Rebuild()
        {
            foreach (var v in Items) Drop(v);
            Items.Clear();
            if (Source != null) foreach (var item in Source) Items.Add(Make(item));
            changed?.Invoke();
        }

        TVisual Make(object item)
        {
            var v = make(item);
            v.BindingContext = item;
            v.Parent = owner;
            return v;
        }

        void Drop(TVisual v) { if (v.Parent == owner) v.Parent = null; }

        void SourceChanged(object sender, NotifyCollectionChangedEventArgs e) => Internals.UiLoop.RunOnUi(() =>
        {
            if (sender != Source) return;
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0 && e.NewStartingIndex <= Items.Count)
            {
                int i = e.NewStartingIndex;
                foreach (var item in e.NewItems) Items.Insert(i++, Make(item));
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex >= 0 && e.OldStartingIndex + e.OldItems.Count <= Items.Count)
            {
                for (int k = 0; k < e.OldItems.Count; k++) { Drop(Items[e.OldStartingIndex]); Items.RemoveAt(e.OldStartingIndex); }
            }
            else { Rebuild(); return; }
            changed?.Invoke();
        });

        public int IndexOf(object item)
        {
            int i = 0;
            if (Source != null) foreach (var it in Source) { if (Equals(it, item)) return i; i++; }
            return -1;
        }
    }

    public abstract class ItemsView<TVisual> : View where TVisual : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.P<ItemsView<TVisual>, IEnumerable>("ItemsSource",
            changed: (b, o, n) => ((ItemsView<TVisual>)b).ItemsSourceChanged());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.P<ItemsView<TVisual>, DataTemplate>("ItemTemplate",
            changed: (b, o, n) => ((ItemsView<TVisual>)b).ItemsSourceChanged());

        internal ItemsView() { }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        internal abstract void ItemsSourceChanged();
    }

    public class ListView : ItemsView<Cell>
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.P<ListView, object>("SelectedItem", null, BindingMode.TwoWay,
            (b, o, n) => { var l = (ListView)b; l.ItemSelected?.Invoke(l, new SelectedItemChangedEventArgs(n, n == null ? -1 : l.rows.IndexOf(n))); });
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.P<ListView, bool>("IsRefreshing", false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.P<ListView, ICommand>("RefreshCommand");
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.P<ListView, bool>("IsPullToRefreshEnabled");
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.P<ListView, bool>("HasUnevenRows");
        public static readonly BindableProperty RowHeightProperty = BindableProperty.P<ListView, int>("RowHeight", -1);
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.P<ListView, SeparatorVisibility>("SeparatorVisibility");
        public static readonly BindableProperty HeaderProperty = BindableProperty.P<ListView, object>("Header", changed: Reparent);
        public static readonly BindableProperty FooterProperty = BindableProperty.P<ListView, object>("Footer", changed: Reparent);

        readonly Rows<Cell> rows;

        public ListView() { rows = new Rows<Cell>(this, MakeCell, null); }

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }

        // one cell per item, BindingContext = the item
        public IReadOnlyList<Cell> TemplatedItems => rows.Items.AsReadOnly();

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;
        public event EventHandler Refreshing;

        internal override void ItemsSourceChanged() => rows.SetSource(ItemsSource);

        Cell MakeCell(object item)
        {
            // With no ItemTemplate each item gets a ViewCell holding a Label with the item's
            // ToString text, where Xamarin.Forms' ListView makes a TextCell with that text.
            if (ItemTemplate == null) return new ViewCell { View = new Label { Text = item?.ToString() } };
            var content = ItemTemplate.CreateContent();
            // Template content that is a View is wrapped in a new ViewCell here, where
            // Xamarin.Forms' ListView casts the template's content to a Cell and so fails on a
            // bare View.
            return content as Cell ?? new ViewCell { View = (View)content };
        }

        internal override IEnumerable<Element> Kids() =>
            base.Kids().Concat(One(Header as Element)).Concat(rows.Items).Concat(One(Footer as Element));

        // stand-in: the user taps a row
        public void SendItemTapped(object item)
        {
            SelectedItem = item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, rows.IndexOf(item)));
        }

        // stand-in: the user pulls the list down
        public void SendRefresh()
        {
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
            Cmd.Run(RefreshCommand, null);
        }

        // stand-in: a row scrolls into view
        public void SendItemAppearing(object item) => ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(item, rows.IndexOf(item)));
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.P<ItemsView, IEnumerable>("ItemsSource",
            changed: (b, o, n) => ((ItemsView)b).rows.SetSource((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.P<ItemsView, DataTemplate>("ItemTemplate",
            changed: (b, o, n) => ((ItemsView)b).rows.Rebuild());

        readonly Rows<View> rows;
        internal ItemsView() { rows = new Rows<View>(this, MakeView, null); }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public IReadOnlyList<View> TemplatedItems => rows.Items.AsReadOnly();

        View MakeView(object item)
        {
            if (ItemTemplate == null) return new Label { Text = item?.ToString() };
            var content = ItemTemplate.CreateContent();
            return content as View ?? (content as ViewCell)?.View ?? throw new InvalidOperationException("An ItemTemplate of a CollectionView must give a View.");
        }

        internal override IEnumerable<Element> Kids() => base.Kids().Concat(rows.Items);
    }

    public class CollectionView : ItemsView
    {
    }
}
