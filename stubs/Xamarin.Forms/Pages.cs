// Stand-in for Xamarin.Forms: pages (Page, ContentPage, TabbedPage, NavigationPage, FlyoutPage / MasterDetailPage,
// Shell attached properties), Application and INavigation. Pages raise Appearing / Disappearing as they are shown
// and hidden; dialogs become Internals.Prompt entries answered by the host or a test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task<Page> PopAsync();
    }

    // the Navigation of any element: the nearest NavigationPage above it, looked up at the time of the call
    internal sealed class NavigationProxy : INavigation
    {
        readonly Element owner;
        public NavigationProxy(Element owner) { this.owner = owner; }

        NavigationPage Find(bool required)
        {
            for (var e = owner; e != null; e = e.Parent) if (e is NavigationPage np) return np;
            if (required) throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
            return null;
        }

        public IReadOnlyList<Page> NavigationStack => (IReadOnlyList<Page>)Find(false)?.Stack.AsReadOnly() ?? new Page[0];
        public Task PushAsync(Page page) => Find(true).Push(page);
        public Task<Page> PopAsync() => Find(true).Pop();
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.P<Page, string>("Title");
        public static readonly BindableProperty IsBusyProperty = BindableProperty.P<Page, bool>("IsBusy");
        public static readonly BindableProperty PaddingProperty = BindableProperty.P<Page, Thickness>("Padding");
        public static readonly BindableProperty BackgroundImageSourceProperty = BindableProperty.P<Page, ImageSource>("BackgroundImageSource");

        readonly HookList<ToolbarItem> toolbarItems;
        bool shown;

        public Page() { toolbarItems = new HookList<ToolbarItem>(Adopt, Release); }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public ImageSource BackgroundImageSource { get => (ImageSource)GetValue(BackgroundImageSourceProperty); set => SetValue(BackgroundImageSourceProperty, value); }
        public IList<ToolbarItem> ToolbarItems => toolbarItems;

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        internal override IEnumerable<Element> Kids() => base.Kids().Concat(toolbarItems);

        public Task DisplayAlert(string title, string message, string cancel) => Prompt.Ask("alert", title, message, cancel);

        /// <summary>
        /// Returns true when the reply matches the accept text, ignoring case, or is "yes", and
        /// false for any other reply. Xamarin.Forms instead shows a native dialog and gives true
        /// only when the accept button is tapped.
        /// </summary>
        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var answer = await Prompt.Ask("alert", title, message, accept, cancel);
            return string.Equals(answer, accept, StringComparison.OrdinalIgnoreCase) || string.Equals(answer, "yes", StringComparison.OrdinalIgnoreCase);
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            var all = (buttons ?? new string[0]).Concat(new[] { destruction, cancel }).Where(b => b != null).ToArray();
            return Prompt.Ask("actionsheet", title, null, all);
        }

        // stand-in: the page comes on / goes off the screen
        public void SendAppearing()
        {
            // Unlike Xamarin.Forms, which raises Appearing once until the page disappears and
            // passes it on to a container's current page, this raises it on every call and only on
            // this page. The guard against repeats and the passing to children live in Show.
            shown = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        public void SendDisappearing()
        {
            shown = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        // stand-in: the phone's back button; unless the page handles it, its NavigationPage pops
        public void SendBackButtonPressed()
        {
            // Returns nothing, where Xamarin.Forms' SendBackButtonPressed returns whether the
            // press was handled.
            if (OnBackButtonPressed()) return;
            for (Element e = this; e != null; e = e.Parent)
                if (e is NavigationPage np)
                {
                    if (np.Stack.Count > 1) _ = np.Pop();
                    return;
                }
        }

        // the pages shown with this one (the current child of a container), this one first
        internal virtual IEnumerable<Page> ShownWith() { yield return this; }

        internal void Show() { foreach (var p in ShownWith().ToList()) if (!p.shown) p.SendAppearing(); }
        internal void Hide() { foreach (var p in ShownWith().Reverse().ToList()) if (p.shown) p.SendDisappearing(); }

        // whether this page is on the screen now
        internal bool OnScreen
        {
            get
            {
                switch (Parent)
                {
                    case Application app: return app.MainPage == this;
                    case NavigationPage np: return np.CurrentPage == this && np.OnScreen;
                    case FlyoutPage fp: return (fp.Detail == this || fp.Flyout == this) && fp.OnScreen;
                    case Page mp when mp.CurrentChild() == this: return mp.OnScreen;
                    default: return false;
                }
            }
        }

        internal virtual Page CurrentChild() => null;

        // a container switches the shown child from one page to another
        internal void Switch(Page from, Page to)
        {
            if (!OnScreen) return;
            from?.Hide();
            to?.Show();
        }
    }

    public class TemplatedPage : Page
    {
    }

    [ContentProperty("Content")]
    public class ContentPage : TemplatedPage
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.P<ContentPage, View>("Content", changed: Reparent);
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        internal override IEnumerable<Element> Kids() => One(Content).Concat(base.Kids());
    }

    [ContentProperty("Children")]
    public abstract class MultiPage<T> : Page where T : Page
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.P<MultiPage<T>, IEnumerable>("ItemsSource",
            changed: (b, o, n) => ((MultiPage<T>)b).rows.SetSource((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.P<MultiPage<T>, DataTemplate>("ItemTemplate",
            changed: (b, o, n) => ((MultiPage<T>)b).rows.Rebuild());

        readonly HookList<T> children;
        readonly Rows<T> rows;
        T current;
        bool fromRows;

        protected MultiPage()
        {
            children = new HookList<T>(ChildAdded, ChildRemoved);
            rows = new Rows<T>(this, MakePage, RowsChanged);
        }

        public IList<T> Children => children;
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        public T CurrentPage
        {
            get => current;
            set
            {
                if (current == value) return;
                var old = current;
                current = value;
                OnPropertyChanged();
                Switch(old, value);
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler CurrentPageChanged;

        void ChildAdded(T page)
        {
            if (!fromRows) Adopt(page);
            if (current == null) { current = page; OnPropertyChanged(nameof(CurrentPage)); Switch(null, page); }
        }

        void ChildRemoved(T page)
        {
            if (!fromRows) Release(page);
            if (current != page) return;
            current = null;
            page.Hide();
            var next = children.FirstOrDefault();
            if (next != null) CurrentPage = next; else OnPropertyChanged(nameof(CurrentPage));
        }

        T MakePage(object item)
        {
            // With no ItemTemplate the content is null and the call ends in the exception below.
            // Xamarin.Forms' TabbedPage instead makes a plain Page titled with the item's
            // ToString.
            object content = ItemTemplate?.CreateContent();
            if (content is T page) return page;
            var view = content as View ?? (content as ViewCell)?.View;
            if (view != null && typeof(T).IsAssignableFrom(typeof(ContentPage))) return (T)(Page)new ContentPage { Content = view, Title = item?.ToString() };
            throw new InvalidOperationException("The ItemTemplate of a " + GetType().Name + " must give a page.");
        }

        void RowsChanged()
        {
            fromRows = true;
            try { children.Clear(); foreach (var p in rows.Items) children.Add(p); } finally { fromRows = false; }
        }

        internal override Page CurrentChild() => current;
        internal override IEnumerable<Page> ShownWith() => current == null ? base.ShownWith() : base.ShownWith().Concat(current.ShownWith());
        internal override IEnumerable<Element> Kids() => children.Cast<Element>().Concat(base.Kids());
    }

    public class TabbedPage : MultiPage<Page>
    {
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);

        internal readonly List<Page> Stack = new List<Page>();

        public NavigationPage() { }
        public NavigationPage(Page root) { Stack.Add(root); Adopt(root); }

        public Page CurrentPage => Stack.LastOrDefault();
        public Page RootPage => Stack.FirstOrDefault();

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static bool GetHasBackButton(Page page) => (bool)page.GetValue(HasBackButtonProperty);
        public static void SetHasBackButton(Page page, bool value) => page.SetValue(HasBackButtonProperty, value);

        public Task PushAsync(Page page) => Push(page);
        public Task<Page> PopAsync() => Pop();

        internal Task Push(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (Stack.Contains(page)) throw new InvalidOperationException("Page must not already be in the navigation stack.");
            var old = CurrentPage;
            Stack.Add(page);
            Adopt(page);
            OnPropertyChanged(nameof(CurrentPage));
            Switch(old, page);
            return Task.CompletedTask;
        }

        internal Task<Page> Pop()
        {
            if (Stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = CurrentPage;
            Stack.RemoveAt(Stack.Count - 1);
            OnPropertyChanged(nameof(CurrentPage));
            if (OnScreen) { page.Hide(); CurrentPage.Show(); }
            Release(page);
            return Task.FromResult(page);
        }

        internal override Page CurrentChild() => CurrentPage;
        internal override IEnumerable<Page> ShownWith() => CurrentPage == null ? base.ShownWith() : base.ShownWith().Concat(CurrentPage.ShownWith());
        internal override IEnumerable<Element> Kids() => Stack.Cast<Element>().Concat(base.Kids());
    }

    public class FlyoutPage : Page
    {
        public static readonly BindableProperty IsPresentedProperty = BindableProperty.P<FlyoutPage, bool>("IsPresented", false, BindingMode.TwoWay);
        public static readonly BindableProperty IsGestureEnabledProperty = BindableProperty.P<FlyoutPage, bool>("IsGestureEnabled", true);

        Page flyout, detail;

        /// <summary>
        /// Any page is accepted as Flyout here, where Xamarin.Forms throws
        /// InvalidOperationException when the flyout page has no Title.
        /// </summary>
        public Page Flyout { get => flyout; set => Place(ref flyout, value); }
        public Page Detail { get => detail; set => Place(ref detail, value); }
        public bool IsPresented { get => (bool)GetValue(IsPresentedProperty); set => SetValue(IsPresentedProperty, value); }
        public bool IsGestureEnabled { get => (bool)GetValue(IsGestureEnabledProperty); set => SetValue(IsGestureEnabledProperty, value); }

        void Place(ref Page slot, Page page)
        {
            if (slot == page) return;
            var old = slot;
            bool on = OnScreen;
            if (on) old?.Hide();
            Release(old);
            slot = page;
            Adopt(page);
            if (on) page?.Show();
            OnPropertyChanged(slot == flyout ? nameof(Flyout) : nameof(Detail));
        }

        internal override IEnumerable<Page> ShownWith()
        {
            var all = base.ShownWith();
            if (flyout != null) all = all.Concat(flyout.ShownWith());
            if (detail != null) all = all.Concat(detail.ShownWith());
            return all;
        }

        internal override IEnumerable<Element> Kids() => One(flyout).Concat(One(detail)).Concat(base.Kids());
    }

    public class MasterDetailPage : FlyoutPage
    {
        public Page Master { get => Flyout; set => Flyout = value; }
    }

    public class Shell : Page
    {
        public static readonly BindableProperty NavBarIsVisibleProperty = BindableProperty.CreateAttached("NavBarIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty TabBarIsVisibleProperty = BindableProperty.CreateAttached("TabBarIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty NavBarHasShadowProperty = BindableProperty.CreateAttached("NavBarHasShadow", typeof(bool), typeof(Shell), false);
        public static new readonly BindableProperty BackgroundColorProperty = BindableProperty.CreateAttached("BackgroundColor", typeof(Color), typeof(Shell), Color.Default);

        public static bool GetNavBarIsVisible(BindableObject obj) => (bool)obj.GetValue(NavBarIsVisibleProperty);
        public static void SetNavBarIsVisible(BindableObject obj, bool value) => obj.SetValue(NavBarIsVisibleProperty, value);
        public static bool GetTabBarIsVisible(BindableObject obj) => (bool)obj.GetValue(TabBarIsVisibleProperty);
        public static void SetTabBarIsVisible(BindableObject obj, bool value) => obj.SetValue(TabBarIsVisibleProperty, value);
        public static bool GetNavBarHasShadow(BindableObject obj) => (bool)obj.GetValue(NavBarHasShadowProperty);
        public static void SetNavBarHasShadow(BindableObject obj, bool value) => obj.SetValue(NavBarHasShadowProperty, value);
        public static Color GetBackgroundColor(BindableObject obj) => (Color)obj.GetValue(BackgroundColorProperty);
        public static void SetBackgroundColor(BindableObject obj, Color value) => obj.SetValue(BackgroundColorProperty, value);
    }

    public static class FlyoutItem
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.CreateAttached("IsVisible", typeof(bool), typeof(FlyoutItem), true);
        public static bool GetIsVisible(BindableObject obj) => (bool)obj.GetValue(IsVisibleProperty);
        public static void SetIsVisible(BindableObject obj, bool isVisible) => obj.SetValue(IsVisibleProperty, isVisible);
    }

    public class Application : Element
    {
        static Application current;
        Page mainPage;
        ResourceDictionary resources;

        public Application() { current = this; }

        public static Application Current { get => current; set => current = value; }

        public Page MainPage
        {
            get => mainPage;
            set
            {
                if (mainPage == value) return;
                var old = mainPage;
                mainPage = value;
                old?.Hide();
                Release(old);
                Adopt(value);
                OnPropertyChanged();
                value?.Show();
            }
        }

        internal bool HasResources => resources != null;
        public ResourceDictionary Resources
        {
            get => resources ?? (resources = new ResourceDictionary());
            set { resources = value; RefreshResourcesDown(); }
        }

        /// <summary>
        /// Kept only in memory, starting empty on every run, where Xamarin.Forms restores this
        /// dictionary from storage and writes it back with SavePropertiesAsync.
        /// </summary>
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        /// <summary>
        /// This class never calls OnStart, OnSleep or OnResume, which Xamarin.Forms calls as the
        /// app starts, goes to the background and returns.
        /// </summary>
        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        internal override IEnumerable<Element> Kids() => One(mainPage);
    }
}
