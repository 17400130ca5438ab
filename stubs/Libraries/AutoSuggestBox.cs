// Stand-in for dotMorten.Xamarin.Forms.AutoSuggestBox: a text box that offers suggestions and reports typing and choosing.
using System;
using System.Collections;
using Xamarin.Forms;

namespace dotMorten.Xamarin.Forms
{
    public enum AutoSuggestionBoxTextChangeReason
    {
        UserInput,
        ProgrammaticChange,
        SuggestionChosen
    }

    public sealed class AutoSuggestBoxTextChangedEventArgs : EventArgs
    {
        internal AutoSuggestBoxTextChangedEventArgs(AutoSuggestionBoxTextChangeReason reason)
        {
            Reason = reason;
        }

        public AutoSuggestionBoxTextChangeReason Reason { get; }
    }

    public sealed class AutoSuggestBoxQuerySubmittedEventArgs : EventArgs
    {
        internal AutoSuggestBoxQuerySubmittedEventArgs(string queryText, object chosenSuggestion)
        {
            QueryText = queryText;
            ChosenSuggestion = chosenSuggestion;
        }

        public string QueryText { get; }

        public object ChosenSuggestion { get; }
    }

    public class AutoSuggestBox : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(AutoSuggestBox), "",
            propertyChanged: (bindable, oldValue, newValue) => ((AutoSuggestBox)bindable).OnTextChanged());
        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(AutoSuggestBox));
        public static readonly BindableProperty DisplayMemberPathProperty = BindableProperty.Create(nameof(DisplayMemberPath), typeof(string), typeof(AutoSuggestBox));
        public static readonly BindableProperty TextMemberPathProperty = BindableProperty.Create(nameof(TextMemberPath), typeof(string), typeof(AutoSuggestBox));
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(AutoSuggestBox));

        AutoSuggestionBoxTextChangeReason reason = AutoSuggestionBoxTextChangeReason.ProgrammaticChange;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }

        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }

        public string TextMemberPath
        {
            get => (string)GetValue(TextMemberPathProperty);
            set => SetValue(TextMemberPathProperty, value);
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public event EventHandler<AutoSuggestBoxTextChangedEventArgs> TextChanged;

        /// <summary>
        /// Unlike the library, this stub has no SuggestionChosen event. Choosing a suggestion shows
        /// up only as a TextChanged with reason SuggestionChosen, followed by this event.
        /// </summary>
        public event EventHandler<AutoSuggestBoxQuerySubmittedEventArgs> QuerySubmitted;

        /// <summary>The user types: the text changes with the reason UserInput.</summary>
        public void Type(string text)
        {
            Change(text, AutoSuggestionBoxTextChangeReason.UserInput);
        }

        /// <summary>The user picks a suggestion (the device's `item`): its TextMemberPath fills the box and the query is submitted with it.</summary>
        public void SendItemTapped(int index)
        {
            var item = ItemsSource[index];
            Change(Member(item, TextMemberPath), AutoSuggestionBoxTextChangeReason.SuggestionChosen);
            QuerySubmitted?.Invoke(this, new AutoSuggestBoxQuerySubmittedEventArgs(Text, item));
        }

        void Change(string text, AutoSuggestionBoxTextChangeReason why)
        {
            reason = why;
            try
            {
                Text = text;
            }
            finally
            {
                reason = AutoSuggestionBoxTextChangeReason.ProgrammaticChange;
            }
        }

        void OnTextChanged()
        {
            TextChanged?.Invoke(this, new AutoSuggestBoxTextChangedEventArgs(reason));
        }

        static string Member(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
            {
                return item?.ToString();
            }
            return item.GetType().GetProperty(path)?.GetValue(item)?.ToString();
        }
    }
}
