// Stand-in for Xamarin.Forms: the controls (Label, Button, ImageButton, Image, BoxView, Entry, Picker, DatePicker,
// CheckBox, Switch, RadioButton), text spans, menu / toolbar / swipe items and tap gestures, with the
// stand-in calls that play the user's action (SendClicked, Activate, SendTapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    internal static class Cmd
    {
        public static void Run(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter)) command.Execute(parameter);
        }
    }

    [ContentProperty("Text")]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.P<Label, string>("Text");
        public static readonly BindableProperty FormattedTextProperty = BindableProperty.P<Label, FormattedString>("FormattedText", changed: Reparent);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.P<Label, double>("FontSize", -1d);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.P<Label, string>("FontFamily");
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.P<Label, FontAttributes>("FontAttributes");
        public static readonly BindableProperty TextColorProperty = BindableProperty.P<Label, Color>("TextColor", Color.Default);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.P<Label, TextAlignment>("HorizontalTextAlignment");
        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.P<Label, LineBreakMode>("LineBreakMode", LineBreakMode.WordWrap);
        public static readonly BindableProperty PaddingProperty = BindableProperty.P<Label, Thickness>("Padding");

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

        internal override IEnumerable<Element> Kids() => base.Kids().Concat(One(FormattedText));
    }

    public class Button : View
    {
        // "Right,5": image position and spacing of a button's content
        public sealed class ButtonContentLayout
        {
            public enum ImagePosition { Left, Top, Right, Bottom }
            public ButtonContentLayout(ImagePosition position, double spacing) { Position = position; Spacing = spacing; }
            public ImagePosition Position { get; }
            public double Spacing { get; }
        }

        public static readonly BindableProperty TextProperty = BindableProperty.P<Button, string>("Text");
        public static readonly BindableProperty TextColorProperty = BindableProperty.P<Button, Color>("TextColor", Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.P<Button, double>("FontSize", -1d);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.P<Button, string>("FontFamily");
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.P<Button, FontAttributes>("FontAttributes");
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.P<Button, int>("CornerRadius", -1);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.P<Button, Color>("BorderColor", Color.Default);
        public static readonly BindableProperty PaddingProperty = BindableProperty.P<Button, Thickness>("Padding");
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.P<Button, ImageSource>("ImageSource");
        public static readonly BindableProperty ContentLayoutProperty = BindableProperty.P<Button, ButtonContentLayout>("ContentLayout");
        public static readonly BindableProperty CommandProperty = BindableProperty.P<Button, ICommand>("Command");
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.P<Button, object>("CommandParameter");

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public ButtonContentLayout ContentLayout { get => (ButtonContentLayout)GetValue(ContentLayoutProperty); set => SetValue(ContentLayoutProperty, value); }
        /// <summary>
        /// Setting Command does not subscribe to its CanExecuteChanged, so the button's enabled
        /// state never follows the command. In Xamarin.Forms, a command whose CanExecute is false
        /// disables the button. Here CanExecute is consulted only at the moment SendClicked runs.
        /// </summary>
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public event EventHandler Clicked;

        // stand-in: the user taps the button
        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            Cmd.Run(Command, CommandParameter);
        }
    }

    public class ImageButton : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.P<ImageButton, ImageSource>("Source");
        public static readonly BindableProperty CommandProperty = BindableProperty.P<ImageButton, ICommand>("Command");
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.P<ImageButton, object>("CommandParameter");

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        /// <summary>
        /// As with Button, the command's CanExecute does not feed the enabled state here, unlike
        /// Xamarin.Forms; it is checked only when SendClicked runs.
        /// </summary>
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public event EventHandler Clicked;

        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            Cmd.Run(Command, CommandParameter);
        }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.P<Image, ImageSource>("Source");
        public static readonly BindableProperty AspectProperty = BindableProperty.P<Image, Aspect>("Aspect");
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.P<BoxView, Color>("Color", Color.Default);
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.P<InputView, string>("Text", null, BindingMode.TwoWay,
            (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.P<InputView, string>("Placeholder");
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.P<InputView, Color>("PlaceholderColor", Color.Default);
        public static readonly BindableProperty TextColorProperty = BindableProperty.P<InputView, Color>("TextColor", Color.Default);
        public static readonly BindableProperty KeyboardProperty = BindableProperty.P<InputView, Keyboard>("Keyboard", Keyboard.Default);
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.P<InputView, int>("MaxLength", int.MaxValue);
        public static readonly BindableProperty IsReadOnlyProperty = BindableProperty.P<InputView, bool>("IsReadOnly");

        internal InputView() { }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class Entry : InputView
    {
        public static new readonly BindableProperty TextProperty = InputView.TextProperty;
        public static readonly BindableProperty FontSizeProperty = BindableProperty.P<Entry, double>("FontSize", -1d);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.P<Entry, string>("FontFamily");
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.P<Entry, bool>("IsPassword");
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.P<Entry, TextAlignment>("HorizontalTextAlignment");
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.P<Entry, TextAlignment>("VerticalTextAlignment", TextAlignment.Center);

        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
    }

    // SelectedIndex and SelectedItem are kept in step; both write back to their bindings
    public class Picker : View
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.P<Picker, string>("Title");
        public static readonly BindableProperty TitleColorProperty = BindableProperty.P<Picker, Color>("TitleColor", Color.Default);
        public static readonly BindableProperty TextColorProperty = BindableProperty.P<Picker, Color>("TextColor", Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.P<Picker, double>("FontSize", -1d);
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.P<Picker, IList>("ItemsSource",
            changed: (b, o, n) => ((Picker)b).SourceChanged(o as IList, n as IList));
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.P<Picker, int>("SelectedIndex", -1, BindingMode.TwoWay,
            (b, o, n) => ((Picker)b).IndexChanged());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.P<Picker, object>("SelectedItem", null, BindingMode.TwoWay,
            (b, o, n) => ((Picker)b).ItemChanged());

        readonly HookList<string> items;
        BindingBase itemDisplayBinding;
        bool syncing;

        public Picker() { items = new HookList<string>(_ => ItemsEdited(), _ => ItemsEdited()); }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Color TitleColor { get => (Color)GetValue(TitleColorProperty); set => SetValue(TitleColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, Math.Max(-1, Math.Min(value, Source.Count - 1))); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        // the texts shown for the items (filled from ItemsSource through ItemDisplayBinding when that is set)
        public IList<string> Items => items;
        public BindingBase ItemDisplayBinding { get => itemDisplayBinding; set { itemDisplayBinding = value; Refill(); } }

        public event EventHandler SelectedIndexChanged;

        internal string Display(object item) => (itemDisplayBinding as Binding)?.Evaluate(item)?.ToString() ?? item?.ToString();

        void SourceChanged(IList old, IList now)
        {
            if (old is INotifyCollectionChanged o) o.CollectionChanged -= SourceEdited;
            if (now is INotifyCollectionChanged n) n.CollectionChanged += SourceEdited;
            Refill();
        }

        void SourceEdited(object sender, NotifyCollectionChangedEventArgs e) => Internals.UiLoop.RunOnUi(Refill);

        void Refill()
        {
            syncing = true;
            try
            {
                items.Clear();
                if (ItemsSource != null) foreach (var it in ItemsSource) items.Add(Display(it));
            }
            finally { syncing = false; }
            ItemsEdited();
        }

        IList Source => ItemsSource ?? (IList)items;

        // the list changed: the selection follows the selected item
        void ItemsEdited()
        {
            if (syncing) return;
            var item = SelectedItem;
            int idx = item == null ? -1 : Source.IndexOf(item);
            Sync(() => SelectedIndex = idx);
        }

        void IndexChanged()
        {
            if (!syncing)
            {
                int i = SelectedIndex;
                Sync(() => SelectedItem = i >= 0 && i < Source.Count ? Source[i] : null);
            }
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        void ItemChanged()
        {
            if (syncing) return;
            var item = SelectedItem;
            Sync(() => SelectedIndex = item == null ? -1 : Source.IndexOf(item));
        }

        void Sync(Action a)
        {
            syncing = true;
            try { a(); } finally { syncing = false; }
        }
    }

    public class DatePicker : View
    {
        /// <summary>
        /// Date is stored as given and is never coerced into range, unlike Xamarin.Forms, which
        /// clamps a date that falls before MinimumDate or after MaximumDate into that range.
        /// DateSelected fires on every change of the value, including changes made from code or
        /// through a binding.
        /// </summary>
        public static readonly BindableProperty DateProperty = BindableProperty.P<DatePicker, DateTime>("Date", DateTime.Today, BindingMode.TwoWay,
            (b, o, n) => ((DatePicker)b).DateSelected?.Invoke(b, new DateChangedEventArgs((DateTime)o, (DateTime)n)));
        public static readonly BindableProperty MinimumDateProperty = BindableProperty.P<DatePicker, DateTime>("MinimumDate", new DateTime(1900, 1, 1));
        public static readonly BindableProperty FormatProperty = BindableProperty.P<DatePicker, string>("Format", "d");
        public static readonly BindableProperty FontSizeProperty = BindableProperty.P<DatePicker, double>("FontSize", -1d);
        public static readonly BindableProperty TextColorProperty = BindableProperty.P<DatePicker, Color>("TextColor", Color.Default);

        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }

        public event EventHandler<DateChangedEventArgs> DateSelected;
    }

    public class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.P<CheckBox, bool>("IsChecked", false, BindingMode.TwoWay,
            (b, o, n) => ((CheckBox)b).CheckedChanged?.Invoke(b, new CheckedChangedEventArgs((bool)n)));
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.P<Switch, bool>("IsToggled", false, BindingMode.TwoWay,
            (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));
        public static readonly BindableProperty OnColorProperty = BindableProperty.P<Switch, Color>("OnColor", Color.Default);
        public static readonly BindableProperty ThumbColorProperty = BindableProperty.P<Switch, Color>("ThumbColor", Color.Default);
        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
        public Color OnColor { get => (Color)GetValue(OnColorProperty); set => SetValue(OnColorProperty, value); }
        public Color ThumbColor { get => (Color)GetValue(ThumbColorProperty); set => SetValue(ThumbColorProperty, value); }
        public event EventHandler<ToggledEventArgs> Toggled;
    }

    // checking one radio button unchecks the others of its group (same GroupName in the same page,
    // or, without a GroupName, the ungrouped ones of the same parent)
    [ContentProperty("Content")]
    public class RadioButton : TemplatedView
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.P<RadioButton, object>("Content");
        public static readonly BindableProperty ValueProperty = BindableProperty.P<RadioButton, object>("Value");
        public static readonly BindableProperty GroupNameProperty = BindableProperty.P<RadioButton, string>("GroupName");
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.P<RadioButton, bool>("IsChecked", false, BindingMode.TwoWay,
            (b, o, n) => ((RadioButton)b).CheckedDidChange((bool)n));
        public static readonly BindableProperty TextColorProperty = BindableProperty.P<RadioButton, Color>("TextColor", Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.P<RadioButton, double>("FontSize", -1d);

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public string GroupName { get => (string)GetValue(GroupNameProperty); set => SetValue(GroupNameProperty, value); }
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        void CheckedDidChange(bool now)
        {
            if (now)
            {
                Element root = this;
                if (!string.IsNullOrEmpty(GroupName)) while (root.Parent != null && !(root is Page)) root = root.Parent;
                else root = Parent;
                if (root != null)
                    foreach (var r in Descendants(root).OfType<RadioButton>().ToList())
                        if (r != this && r.IsChecked && r.GroupName == GroupName && (!string.IsNullOrEmpty(GroupName) || r.Parent == Parent))
                            r.IsChecked = false;
            }
            CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(now));
        }

        static IEnumerable<Element> Descendants(Element e)
        {
            foreach (var k in e.LogicalChildren)
            {
                yield return k;
                foreach (var d in Descendants(k)) yield return d;
            }
        }
    }

    public class GestureElement : Element
    {
    }

    public class Span : GestureElement
    {
        public static readonly BindableProperty TextProperty = BindableProperty.P<Span, string>("Text");
        public static readonly BindableProperty TextColorProperty = BindableProperty.P<Span, Color>("TextColor", Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.P<Span, double>("FontSize", -1d);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.P<Span, FontAttributes>("FontAttributes");
        public static readonly BindableProperty StyleProperty = BindableProperty.P<Span, Style>("Style", changed: (b, o, n) => b.ApplyStyle((Style)o, (Style)n));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
    }

    [ContentProperty("Spans")]
    public class FormattedString : Element
    {
        readonly HookList<Span> spans;
        public FormattedString() { spans = new HookList<Span>(Adopt, Release); }
        public IList<Span> Spans => spans;
        internal override IEnumerable<Element> Kids() => spans;
        public override string ToString() => string.Concat(spans.Select(s => s.Text));
    }

    public class BaseMenuItem : Element
    {
    }

    public class MenuItem : BaseMenuItem
    {
        public static readonly BindableProperty TextProperty = BindableProperty.P<MenuItem, string>("Text");
        public static readonly BindableProperty CommandProperty = BindableProperty.P<MenuItem, ICommand>("Command");
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.P<MenuItem, object>("CommandParameter");
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.P<MenuItem, ImageSource>("IconImageSource");
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.P<MenuItem, bool>("IsEnabled", true);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }

        public event EventHandler Clicked;

        // stand-in: the user chooses this item
        public void Activate()
        {
            // IsEnabled is never read here, so a disabled item still raises its event, and its
            // command runs whenever CanExecute allows. In Xamarin.Forms, IsEnabled follows the
            // command's CanExecute, and the command of a disabled item is not executed. For a
            // SwipeItem, Raise raises Invoked instead of Clicked.
            Raise();
            Cmd.Run(Command, CommandParameter);
        }

        internal virtual void Raise() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class ToolbarItem : MenuItem
    {
        public static readonly BindableProperty OrderProperty = BindableProperty.P<ToolbarItem, ToolbarItemOrder>("Order");
        public static readonly BindableProperty PriorityProperty = BindableProperty.P<ToolbarItem, int>("Priority");
        public ToolbarItemOrder Order { get => (ToolbarItemOrder)GetValue(OrderProperty); set => SetValue(OrderProperty, value); }
        public int Priority { get => (int)GetValue(PriorityProperty); set => SetValue(PriorityProperty, value); }
    }

    public interface ISwipeItem
    {
        event EventHandler<EventArgs> Invoked;
    }

    public class SwipeItem : MenuItem, ISwipeItem
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.P<SwipeItem, Color>("BackgroundColor", Color.Default);
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public event EventHandler<EventArgs> Invoked;
        internal override void Raise() => Invoked?.Invoke(this, EventArgs.Empty);
    }

    public class SwipeItems : Element, IList<ISwipeItem>
    {
        readonly HookList<ISwipeItem> items;
        public SwipeItems() { items = new HookList<ISwipeItem>(i => Adopt(i as Element), i => Release(i as Element)); }
        internal override IEnumerable<Element> Kids() => items.OfType<Element>();
        public ISwipeItem this[int index] { get => items[index]; set => items[index] = value; }
        public int Count => items.Count;
        public bool IsReadOnly => false;
        public void Add(ISwipeItem item) => items.Add(item);
        public void Clear() => items.Clear();
        public bool Contains(ISwipeItem item) => items.Contains(item);
        public void CopyTo(ISwipeItem[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public IEnumerator<ISwipeItem> GetEnumerator() => items.GetEnumerator();
        public int IndexOf(ISwipeItem item) => items.IndexOf(item);
        public void Insert(int index, ISwipeItem item) => items.Insert(index, item);
        public bool Remove(ISwipeItem item) => items.Remove(item);
        public void RemoveAt(int index) => items.RemoveAt(index);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IGestureRecognizer : System.ComponentModel.INotifyPropertyChanged
    {
    }

    public class GestureRecognizer : Element, IGestureRecognizer
    {
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.P<TapGestureRecognizer, ICommand>("Command");
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.P<TapGestureRecognizer, object>("CommandParameter");

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public event EventHandler Tapped;

        // stand-in: the user taps the view this recognizer is on
        public void SendTapped(View sender)
        {
            // Tapped is raised before the command runs, the reverse of Xamarin.Forms' SendTapped,
            // which runs the command first. A Tapped handler that changes CommandParameter
            // therefore changes what the command receives here.
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
            Cmd.Run(Command, CommandParameter);
        }
    }
}
