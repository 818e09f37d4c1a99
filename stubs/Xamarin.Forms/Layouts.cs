// Stand-in for Xamarin.Forms: layouts and content holders (Layout, Layout<T>, StackLayout, Grid with its row /
// column definitions and attached properties, AbsoluteLayout, ScrollView, ContentView, Frame, SwipeView).
// They hold and parent their children; there is no measuring or drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.P<Layout, Thickness>("Padding");
        public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.P<Layout, bool>("IsClippedToBounds");
        internal Layout() { }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        internal readonly HookList<T> children;
        protected Layout() { children = MakeChildren(); }
        internal virtual HookList<T> MakeChildren() => new HookList<T>(Adopt, Release);
        public IList<T> Children => children;
        internal override IEnumerable<Element> Kids() => base.Kids().Concat(children);
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.P<StackLayout, StackOrientation>("Orientation");
        public static readonly BindableProperty SpacingProperty = BindableProperty.P<StackLayout, double>("Spacing", 6d);
        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public sealed class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.P<ColumnDefinition, GridLength>("Width", GridLength.Star);
        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    }

    public sealed class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.P<RowDefinition, GridLength>("Height", GridLength.Star);
        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public class DefinitionCollection<T> : IList<T> where T : BindableObject
    {
        readonly List<T> list = new List<T>();
        internal DefinitionCollection() { }
        public T this[int index] { get => list[index]; set => list[index] = value; }
        public int Count => list.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => list.Add(item);
        public void Clear() => list.Clear();
        public bool Contains(T item) => list.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => list.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => list.GetEnumerator();
        public int IndexOf(T item) => list.IndexOf(item);
        public void Insert(int index, T item) => list.Insert(index, item);
        public bool Remove(T item) => list.Remove(item);
        public void RemoveAt(int index) => list.RemoveAt(index);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition> { }
    public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition> { }

    public class Grid : Layout<View>
    {
        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
            void Add(View view, int left, int right, int top, int bottom);
        }

        sealed class GridList : HookList<View>, IGridList<View>
        {
            public GridList(Grid g) : base(g.Adopt, g.Release) { }
            public void Add(View view, int left, int top) => Add(view, left, left + 1, top, top + 1);
            /// <summary>
            /// This stub accepts any values. A negative left or top is stored as it is, and a right
            /// or bottom that is not past its start gives a span of 1. Xamarin.Forms throws
            /// ArgumentOutOfRangeException for these inputs.
            /// </summary>
            public void Add(View view, int left, int right, int top, int bottom)
            {
                SetColumn(view, left); SetRow(view, top);
                SetColumnSpan(view, Math.Max(1, right - left)); SetRowSpan(view, Math.Max(1, bottom - top));
                Add(view);
            }
        }

        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.P<Grid, double>("RowSpacing", 6d);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.P<Grid, double>("ColumnSpacing", 6d);
        public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.P<Grid, RowDefinitionCollection>("RowDefinitions");
        public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.P<Grid, ColumnDefinitionCollection>("ColumnDefinitions");

        public Grid()
        {
            RowDefinitions = new RowDefinitionCollection();
            ColumnDefinitions = new ColumnDefinitionCollection();
        }

        internal override HookList<View> MakeChildren() => new GridList(this);
        public new IGridList<View> Children => (GridList)children;

        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }
        public RowDefinitionCollection RowDefinitions { get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty); set => SetValue(RowDefinitionsProperty, value); }
        public ColumnDefinitionCollection ColumnDefinitions { get => (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); set => SetValue(ColumnDefinitionsProperty, value); }

        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
        public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
        public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);
    }

    public class AbsoluteLayout : Layout<View>
    {
        public interface IAbsoluteList<T> : IList<T> where T : View
        {
            void Add(View view, Rectangle bounds);
        }

        sealed class AbsoluteList : HookList<View>, IAbsoluteList<View>
        {
            public AbsoluteList(AbsoluteLayout a) : base(a.Adopt, a.Release) { }
            public void Add(View view, Rectangle bounds) { SetLayoutBounds(view, bounds); Add(view); }
        }

        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout), new Rectangle(0, 0, -1, -1));

        internal override HookList<View> MakeChildren() => new AbsoluteList(this);
        public new IAbsoluteList<View> Children => (AbsoluteList)children;

        public static Rectangle GetLayoutBounds(BindableObject bindable) => (Rectangle)bindable.GetValue(LayoutBoundsProperty);
        public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds) => bindable.SetValue(LayoutBoundsProperty, bounds);
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.P<ScrollView, View>("Content", changed: Reparent);
        public static readonly BindableProperty OrientationProperty = BindableProperty.P<ScrollView, ScrollOrientation>("Orientation");
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.P<ScrollView, ScrollBarVisibility>("VerticalScrollBarVisibility");

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }

        internal override IEnumerable<Element> Kids() => base.Kids().Concat(One(Content));
    }

    /// <summary>
    /// This class is empty in the stub, with no ControlTemplate, so no template is ever applied.
    /// The Xamarin.Forms TemplatedView has a ControlTemplate.
    /// </summary>
    public class TemplatedView : Layout
    {
    }

    [ContentProperty("Content")]
    public class ContentView : TemplatedView
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.P<ContentView, View>("Content", changed: Reparent);
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        internal override IEnumerable<Element> Kids() => base.Kids().Concat(One(Content));
    }

    /// <summary>
    /// No Frame-specific Padding default is set here, so a Frame keeps the Layout default. In
    /// Xamarin.Forms a Frame has a padding of 20 unless it is set.
    /// </summary>
    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.P<Frame, Color>("BorderColor", Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.P<Frame, float>("CornerRadius", -1f);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.P<Frame, bool>("HasShadow", true);

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
    }

    public class SwipeView : ContentView
    {
        public static readonly BindableProperty RightItemsProperty = BindableProperty.P<SwipeView, SwipeItems>("RightItems", changed: Reparent);
        public SwipeItems RightItems { get => (SwipeItems)GetValue(RightItemsProperty); set => SetValue(RightItemsProperty, value); }
        internal override IEnumerable<Element> Kids() => base.Kids().Concat(One(RightItems));
    }
}
