// Stand-in for Xamarin.Forms: Element / NavigableElement / VisualElement / View (element tree, name scopes,
// dynamic resources, styles, behaviors, triggers, focus) and the Internals name scope.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    // a list that tells its owner about items added and removed
    internal class HookList<T> : Collection<T>
    {
        readonly Action<T> added, removed;
        public HookList(Action<T> added = null, Action<T> removed = null) { this.added = added; this.removed = removed; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); added?.Invoke(item); }
        protected override void SetItem(int index, T item) { var old = this[index]; base.SetItem(index, item); removed?.Invoke(old); added?.Invoke(item); }
        protected override void RemoveItem(int index) { var old = this[index]; base.RemoveItem(index); removed?.Invoke(old); }
        protected override void ClearItems() { var old = this.ToList(); base.ClearItems(); foreach (var o in old) removed?.Invoke(o); }
    }

    public abstract class Element : BindableObject
    {
        Element parent;

        public string StyleId { get; set; }

        public Element Parent
        {
            get => parent;
            set
            {
                if (parent == value) return;
                parent = value;
                if (value != null) SetInheritedContext(value.BindingContext);
                RefreshResourcesDown();
                OnParentSet();
                OnPropertyChanged(nameof(Parent));
            }
        }

        protected virtual void OnParentSet() { }

        // the children of this element in order (content, layout children, toolbar items, list cells ...)
        public IReadOnlyList<Element> LogicalChildren => Kids().ToList().AsReadOnly();

        internal virtual IEnumerable<Element> Kids() { yield break; }
        internal static IEnumerable<Element> One(Element e) { if (e != null) yield return e; }

        // helpers for owners: adopt / release a child element
        internal void Adopt(Element child) { if (child != null) child.Parent = this; }
        internal void Release(Element child) { if (child != null && child.parent == this) child.Parent = null; }
        internal static void Reparent(BindableObject owner, object oldChild, object newChild)
        {
            if (oldChild is Element o && o.parent == owner) o.Parent = null;
            if (newChild is Element n) n.Parent = (Element)owner;
        }

        internal override void PropagateContext(object context)
        {
            foreach (var k in Kids()) k.SetInheritedContext(context);
        }

        /// <summary>
        /// If neither this element nor any ancestor has a name scope, this stub returns null.
        /// Xamarin.Forms throws InvalidOperationException in that case.
        /// </summary>
        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.parent)
            {
                var scope = NameScope.GetNameScope(e);
                if (scope != null) return scope.FindByName(name);
            }
            return null;
        }

        public void SetDynamicResource(BindableProperty property, string key) => SetDynamic(property, key);

        internal void RefreshResourcesDown()
        {
            RefreshDynamicResources();
            foreach (var k in Kids()) k.RefreshResourcesDown();
        }

        internal override bool FindResource(string key, out object value)
        {
            for (Element e = this; e != null; e = e.parent)
            {
                if (e is VisualElement ve && ve.HasResources && ve.Resources.TryGetValue(key, out value)) return true;
                if (e is Application app && app.HasResources && app.Resources.TryGetValue(key, out value)) return true;
            }
            return base.FindResource(key, out value);
        }

    }

    public class NavigableElement : Element
    {
        INavigation navigation;
        public INavigation Navigation => navigation ?? (navigation = new NavigationProxy(this));
    }

    public class VisualElement : NavigableElement
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.P<VisualElement, Color>("BackgroundColor", Color.Default);
        public static readonly BindableProperty BackgroundProperty = BindableProperty.P<VisualElement, Brush>("Background");
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.P<VisualElement, double>("HeightRequest", -1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.P<VisualElement, double>("WidthRequest", -1d);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.P<VisualElement, double>("MinimumHeightRequest", -1d);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.P<VisualElement, bool>("IsVisible", true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.P<VisualElement, bool>("IsEnabled", true);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.P<VisualElement, bool>("InputTransparent");
        public static readonly BindableProperty AnchorXProperty = BindableProperty.P<VisualElement, double>("AnchorX", .5);
        public static readonly BindableProperty AnchorYProperty = BindableProperty.P<VisualElement, double>("AnchorY", .5);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.P<VisualElement, double>("TranslationX");
        public static readonly BindableProperty TranslationYProperty = BindableProperty.P<VisualElement, double>("TranslationY");
        public static readonly BindableProperty TabIndexProperty = BindableProperty.P<VisualElement, int>("TabIndex");
        public static readonly BindableProperty IsFocusedProperty = BindableProperty.P<VisualElement, bool>("IsFocused");
        public static readonly BindableProperty StyleProperty = BindableProperty.P<VisualElement, Style>("Style",
            changed: (b, o, n) => b.ApplyStyle((Style)o, (Style)n));

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public double AnchorX { get => (double)GetValue(AnchorXProperty); set => SetValue(AnchorXProperty, value); }
        public double AnchorY { get => (double)GetValue(AnchorYProperty); set => SetValue(AnchorYProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public int TabIndex { get => (int)GetValue(TabIndexProperty); set => SetValue(TabIndexProperty, value); }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }

        // no layout pass: the size stays unknown (-1) as before a first layout
        public double Width => -1;
        public double Height => -1;
        /// <summary>
        /// Handlers are dropped and the event is never raised in this stub. Xamarin.Forms raises
        /// SizeChanged when layout changes Width or Height.
        /// </summary>
        public event EventHandler SizeChanged { add { } remove { } }

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        /// <summary>
        /// This stub sets IsFocused itself, raises Focused and returns true even with nothing on
        /// screen. Xamarin.Forms asks the platform for focus and returns false when no handler
        /// takes the request.
        /// </summary>
        public bool Focus()
        {
            if (IsFocused) return true;
            SetValue(IsFocusedProperty, true);
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        /// <summary>
        /// Unfocused is raised here even when the element was not focused. Xamarin.Forms returns
        /// early without doing anything in that case.
        /// </summary>
        public void Unfocus()
        {
            SetValue(IsFocusedProperty, false);
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        ResourceDictionary resources;
        internal bool HasResources => resources != null;
        public ResourceDictionary Resources
        {
            get => resources ?? (resources = new ResourceDictionary());
            set { resources = value; RefreshResourcesDown(); }
        }

        HookList<Behavior> behaviors;
        public IList<Behavior> Behaviors => behaviors ?? (behaviors = new HookList<Behavior>(
            b => { b.SetInheritedContext(BindingContext); b.AttachTo(this); }, b => b.DetachFrom(this)));

        HookList<TriggerBase> triggers;
        public IList<TriggerBase> Triggers => triggers ?? (triggers = new HookList<TriggerBase>(t => t.AttachTo(this), t => t.DetachFrom(this)));

        internal override void PropagateContext(object context)
        {
            base.PropagateContext(context);
            if (behaviors != null) foreach (var b in behaviors) b.SetInheritedContext(context);
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.P<View, LayoutOptions>("HorizontalOptions", LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.P<View, LayoutOptions>("VerticalOptions", LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.P<View, Thickness>("Margin");

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }

        HookList<IGestureRecognizer> gestures;
        public IList<IGestureRecognizer> GestureRecognizers => gestures ?? (gestures = new HookList<IGestureRecognizer>(
            g => Reparent(this, null, g), g => Reparent(this, g, null)));

        internal override IEnumerable<Element> Kids() => gestures == null ? base.Kids() : base.Kids().Concat(gestures.OfType<Element>());
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope));
        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public object FindByName(string name) => names.TryGetValue(name, out var o) ? o : null;

        public void RegisterName(string name, object scopedElement)
        {
            if (names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            names[name] = scopedElement;
        }

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);
    }
}
