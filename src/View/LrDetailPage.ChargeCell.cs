/*
 * Builds one list cell that shows a charge heading beside an editable amount, laid out in a
 * two-column grid inside a scrollable white card. The cell takes its data from bindings to
 * ChargeHead.Text and Amount on the bound item. Its styles come from FindStyle, and its font sizes
 * from IdiomFontSize, which picks a size for the device idiom.
 */
using System;

using Booking_Delivery_App.Model;
using Booking_Delivery_App.Renderer;
using Booking_Delivery_App.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View {
    public partial class LrDetailPage : TabbedPage {
        private object CreateChargeCell () {
            var lblChargeHead = new Label {
                StyleId = "lblchargehead",
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.FromRgb (52, 52, 52),
                FontSize = IdiomFontSize (typeof (Label)),
                Style = FindStyle ("NormalTitleStyle")
            };
            // The nested path means the bound item must expose ChargeHead with a Text property for
            // the heading to appear.
            lblChargeHead.SetBinding (Label.TextProperty, "ChargeHead.Text");
            Grid.SetRow (lblChargeHead, 0);
            Grid.SetColumn (lblChargeHead, 0);
            Grid.SetColumnSpan (lblChargeHead, 1);

            var amountEntry = new BorderlessEntry {
                StyleId = "lblcharge",
                Placeholder = "Enter Amount",
                HorizontalTextAlignment = TextAlignment.End,
                Keyboard = Keyboard.Numeric,
                Margin = new Thickness (0),
                TextColor = Color.Black,
                Style = FindStyle ("MainEntryStyle"),
                FontSize = IdiomFontSize (typeof (Entry))
            };
            // Entry.Text binds two-way by default, so whatever the user types is written back to
            // Amount on the bound item.
            amountEntry.SetBinding (Entry.TextProperty, "Amount");
            Grid.SetRow (amountEntry, 3);
            Grid.SetColumn (amountEntry, 2);
            Grid.SetColumnSpan (amountEntry, 2);

            var amountFrame = new Frame {
                BorderColor = Color.ForestGreen,
                Padding = new Thickness (0),
                Margin = new Thickness (0),
                CornerRadius = 10,
                Content = amountEntry
            };
            // The frame sits in column 1, beside the heading in column 0, in the grid's single
            // row.
            Grid.SetRow (amountFrame, 0);
            Grid.SetColumn (amountFrame, 1);
            Grid.SetColumnSpan (amountFrame, 2);

            // Two 5-star columns get equal shares, so heading and amount each take half the width.
            var grid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength (5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength (5, GridUnitType.Star) }
                },
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            grid.Children.Add (lblChargeHead);
            grid.Children.Add (amountFrame);

            var scroll = new ScrollView {
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                IsClippedToBounds = true,
                Content = grid
            };

            var card = new Frame {
                Padding = new Thickness (5),
                Margin = new Thickness (5, 5, 5, 5),
                BackgroundColor = Color.White,
                CornerRadius = 5,
                HasShadow = false,
                Content = scroll
            };

            // The list sets the cell's binding context to its item, and the bindings above resolve
            // against that item.
            return new ViewCell { View = card };
        }

        /// <summary>
        /// Page resources are searched before application resources, so a page style overrides an
        /// app style with the same key. A key found whose value is not a Style yields null, and a
        /// null style leaves the control's default look.
        /// </summary>
        private Style FindStyle (string key) {
            if (Resources != null && Resources.TryGetValue (key, out var value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue (key, out value))
                return value as Style;
            return null;
        }

        /// <summary>
        /// Phone maps to Small and Tablet to Medium, while every other idiom gets Default. The
        /// element type is passed because named sizes can differ between Label and Entry.
        /// </summary>
        private static double IdiomFontSize (Type elementType) {
            switch (Device.Idiom) {
                case TargetIdiom.Phone:
                    return Device.GetNamedSize (NamedSize.Small, elementType);
                case TargetIdiom.Tablet:
                    return Device.GetNamedSize (NamedSize.Medium, elementType);
                default:
                    return Device.GetNamedSize (NamedSize.Default, elementType);
            }
        }
    }
}
