/*
 * Builds, in code, a cell with a caption bound to ChargeText beside a numeric entry bound to
 * Amount, with the entry wrapped in a green rounded frame. Both sit in a two-column grid inside a
 * scroll view and a white outer frame. Font sizes come from IdiomFontSize, and styles come from
 * FindResource, which searches the page's resources before the application's.
 */
using System;
using Booking_Delivery_App.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Booking_Delivery_App.View
{
    public partial class PettyCashApproverPage
    {
        /// <summary>
        /// The bindings use relative paths, so they resolve against whatever BindingContext the
        /// returned cell receives.
        /// </summary>
        private ViewCell CreateChargeCell()
        {
            var chargeHead = new Label();
            chargeHead.SetBinding(Label.TextProperty, "ChargeText");
            chargeHead.Margin = new Thickness(0, 0, -10, 0);
            Grid.SetRow(chargeHead, 0);
            Grid.SetColumnSpan(chargeHead, 1);
            chargeHead.HorizontalOptions = LayoutOptions.Start;
            Grid.SetColumn(chargeHead, 0);
            chargeHead.TextColor = Color.FromHex("#343434");
            chargeHead.FontSize = IdiomFontSize(typeof(Label));
            // If the key is missing or maps to something other than a Style, the as cast yields
            // null and the label gets no style.
            chargeHead.Style = FindResource("LableCaptionStyle") as Style;

            var charge = new BorderlessEntry();
            charge.Placeholder = "Amount";
            charge.SetBinding(Entry.TextProperty, "Amount");
            charge.HorizontalTextAlignment = TextAlignment.End;
            charge.Keyboard = Keyboard.Numeric;
            Grid.SetRow(charge, 3);
            charge.Margin = new Thickness(0, 0, 0, 0);
            Grid.SetColumn(charge, 2);
            Grid.SetColumnSpan(charge, 2);
            charge.TextColor = Color.Black;
            charge.Style = FindResource("MainEntryStyle") as Style;
            charge.FontSize = IdiomFontSize(typeof(Entry));

            var chargeFrame = new Frame
            {
                BorderColor = Color.ForestGreen,
                Margin = new Thickness(-10, 0, 0, 0),
                Padding = new Thickness(0),
                CornerRadius = 10f,
                Content = charge
            };
            Grid.SetRow(chargeFrame, 0);
            Grid.SetColumn(chargeFrame, 1);
            Grid.SetColumnSpan(chargeFrame, 2);

            var grid = new Grid();
            // Two equal star columns split the width in half; for example, a width of 300 gives
            // each column 150.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.Children.Add(chargeHead);
            grid.Children.Add(chargeFrame);

            var scrollView = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                IsClippedToBounds = true,
                Content = grid
            };

            var outerFrame = new Frame
            {
                Padding = new Thickness(5),
                Margin = new Thickness(-5, 0, 0, 0),
                BackgroundColor = Color.White,
                CornerRadius = 5f,
                HasShadow = false,
                Content = scrollView
            };

            var cell = new ViewCell { View = outerFrame };

            // Each call creates its own name scope, so repeated calls can register the same two
            // names without a duplicate-name error.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);
            ((INameScope)nameScope).RegisterName("lblchargehead", chargeHead);
            // StyleId takes the registered name only when nothing set it earlier, so any existing
            // value is kept.
            if (chargeHead.StyleId == null)
                chargeHead.StyleId = "lblchargehead";
            ((INameScope)nameScope).RegisterName("lblcharge", charge);
            if (charge.StyleId == null)
                charge.StyleId = "lblcharge";

            return cell;
        }

        private static double IdiomFontSize(Type elementType)
        {
            // Tablets get the Medium named size, and every other idiom gets Small.
            return Device.GetNamedSize(Device.Idiom == TargetIdiom.Tablet ? NamedSize.Medium : NamedSize.Small, elementType);
        }

        private object FindResource(string key)
        {
            // The page is checked first, so a page-level key overrides an application key of the
            // same name. A null dictionary at either level is skipped, and the method returns null
            // when neither level holds the key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
