// Stand-in for dotMorten.Xamarin.Forms.AutoSuggestBox: a text box with a suggestion list. No drawing; the user's typing
// and choosing come from the host or a test through SendUserInput / SendSuggestionChosen.
using System;
using System.Collections;
using Xamarin.Forms;

namespace dotMorten.Xamarin.Forms
{
    public enum AutoSuggestionBoxTextChangeReason { UserInput, ProgrammaticChange, SuggestionChosen }

    public class AutoSuggestBoxTextChangedEventArgs : EventArgs
    {
        internal AutoSuggestBoxTextChangedEventArgs(AutoSuggestionBoxTextChangeReason reason) { Reason = reason; }
        public AutoSuggestionBoxTextChangeReason Reason { get; }
    }

    public class AutoSuggestBoxSuggestionChosenEventArgs : EventArgs
    {
        internal AutoSuggestBoxSuggestionChosenEventArgs(object selectedItem) { SelectedItem = selectedItem; }
        public object SelectedItem { get; }
    }

    public class AutoSuggestBoxQuerySubmittedEventArgs : EventArgs
    {
        internal AutoSuggestBoxQuerySubmittedEventArgs(string queryText, object chosenSuggestion)
        {
            QueryText = queryText;
            ChosenSuggestion = chosenSuggestion;
        }
        public string QueryText { get; }
        public object ChosenSuggestion { get; }
    }

    /// <summary>
    /// The library's control draws a native text box with a dropdown list, but this stub draws
    /// nothing. ItemsSource, PlaceholderText, TextColor, DisplayMemberPath and IsSuggestionListOpen
    /// are only stored values, and setting IsSuggestionListOpen shows no list.
    /// </summary>
    public class AutoSuggestBox : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string),
            typeof(AutoSuggestBox), "", BindingMode.TwoWay, propertyChanged: (b, o, n) => ((AutoSuggestBox)b).OnTextChanged());
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(AutoSuggestBox), null);
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(AutoSuggestBox), Color.Default);
        public static readonly BindableProperty PlaceholderTextProperty =
            BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(AutoSuggestBox), "");
        public static readonly BindableProperty TextMemberPathProperty =
            BindableProperty.Create(nameof(TextMemberPath), typeof(string), typeof(AutoSuggestBox), "");
        public static readonly BindableProperty DisplayMemberPathProperty =
            BindableProperty.Create(nameof(DisplayMemberPath), typeof(string), typeof(AutoSuggestBox), "");
        public static readonly BindableProperty IsSuggestionListOpenProperty =
            BindableProperty.Create(nameof(IsSuggestionListOpen), typeof(bool), typeof(AutoSuggestBox), false);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public string PlaceholderText { get => (string)GetValue(PlaceholderTextProperty); set => SetValue(PlaceholderTextProperty, value); }
        public string TextMemberPath { get => (string)GetValue(TextMemberPathProperty); set => SetValue(TextMemberPathProperty, value); }
        public string DisplayMemberPath { get => (string)GetValue(DisplayMemberPathProperty); set => SetValue(DisplayMemberPathProperty, value); }
        public bool IsSuggestionListOpen { get => (bool)GetValue(IsSuggestionListOpenProperty); set => SetValue(IsSuggestionListOpenProperty, value); }

        public event EventHandler<AutoSuggestBoxTextChangedEventArgs> TextChanged;
        public event EventHandler<AutoSuggestBoxSuggestionChosenEventArgs> SuggestionChosen;
        public event EventHandler<AutoSuggestBoxQuerySubmittedEventArgs> QuerySubmitted;

        // Why the text is changing now; any change not made through the stand-in user actions is programmatic.
        AutoSuggestionBoxTextChangeReason reason = AutoSuggestionBoxTextChangeReason.ProgrammaticChange;

        void OnTextChanged() => TextChanged?.Invoke(this, new AutoSuggestBoxTextChangedEventArgs(reason));

        void SetText(string text, AutoSuggestionBoxTextChangeReason why)
        {
            reason = why;
            try { Text = text; }
            finally { reason = AutoSuggestionBoxTextChangeReason.ProgrammaticChange; }
        }

        // Stand-in user action: the user types so that the box holds text.
        public void SendUserInput(string text) => SetText(text, AutoSuggestionBoxTextChangeReason.UserInput);

        // Stand-in user action: the user picks a suggestion from the list.
        public void SendSuggestionChosen(object item)
        {
            SuggestionChosen?.Invoke(this, new AutoSuggestBoxSuggestionChosenEventArgs(item));
            SetText(MemberText(item, TextMemberPath), AutoSuggestionBoxTextChangeReason.SuggestionChosen);
            QuerySubmitted?.Invoke(this, new AutoSuggestBoxQuerySubmittedEventArgs(Text, item));
        }

        // The value at a dotted property path of the item (the item itself for an empty path), as text.
        static string MemberText(object item, string path)
        {
            object value = item;
            if (!string.IsNullOrEmpty(path))
                foreach (var name in path.Split('.'))
                    value = value?.GetType().GetProperty(name)?.GetValue(value);
            return value?.ToString() ?? "";
        }
    }
}
