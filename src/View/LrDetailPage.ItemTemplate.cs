/*
 * Builds the row template for a list on the tabbed detail page: each row is a swipeable card
 * showing an item's type, packing type, quantity, invoice number and invoice value, bound to the
 * row's data item. LoadDataTemplate assembles the visual tree and relies on three helpers.
 * BindText attaches each value label to a property path, ItemFontSize picks a text size from the
 * device idiom, and NormalTitleStyle looks up a shared style. Swiping a row from the right reveals
 * a red Delete item wired to the page's OnDelete handler.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Booking_Delivery_App.Renderer;

namespace Booking_Delivery_App.View
{
    public partial class LrDetailPage : TabbedPage
    {
        #region Data Template
        /// <summary>
        /// The factory lambda runs each time the list needs a new cell, so every cell gets its own
        /// SwipeItem, handler subscription and set of labels. Bindings resolve against whatever
        /// item the list assigns as the cell's BindingContext, so that item needs ItemType.Text,
        /// PackingType.Text, ItemQty, InvoiceNo and InvoiceAmount.
        /// </summary>
        DataTemplate LoadDataTemplate() =>

            new DataTemplate(() =>
            {
                // RightItems holds this single action, so it is the only thing a swipe reveals.
                var swipeItem = new SwipeItem
                {
                    Text = "Delete",
                    BackgroundColor = Color.Red
                };
                // OnDelete receives this SwipeItem as its sender.
                swipeItem.Invoked += OnDelete;
                return new ViewCell
                {
                    View = new SwipeView
                    {
                        RightItems = new SwipeItems { swipeItem },
                        Content = new StackLayout
                        {
                            Spacing = 10,
                            BackgroundColor = Color.Transparent,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            Orientation = StackOrientation.Vertical,
                            Children =
                            {
                                 new Frame
                                {
                                    // Inside the padded card, a scrollable four-column grid pairs
                                    // a grey caption in column 0 with a black bound value to its
                                    // right. Two-number entries give column then row. Four-number
                                    // entries give left, exclusive right, top and exclusive
                                    // bottom, so 1, 4, 0, 1 spreads the item type across columns 1
                                    // to 3 of row 0, and 1, 3, 3, 4 puts the invoice number in
                                    // columns 1 and 2 of row 3. The invoice value pair sits at row
                                    // index 4, past the four declared rows. Font size and colour
                                    // are set locally on each label, so they take precedence over
                                    // any matching setters in the shared style.
                                    Padding = new Thickness(5),
                                    Margin = new Thickness(5, 5, 5, 5),
                                    BorderColor = Color.Transparent,
                                    CornerRadius = 20f,
                                    HasShadow = true,
                                    Content =
                                    new ScrollView
                                    {
                                        VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                                        IsClippedToBounds=true,
                                        Content = new Grid{
                                        ColumnDefinitions =
                                        {
                                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                                        },
                                        RowDefinitions =
                                        {
                                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                                        },
                                        Children =
                                        {
                                            { new Label { Text = "Item Type", HorizontalOptions=LayoutOptions.Start, TextColor = Color.FromRgb(52, 52, 52),
                                            FontSize=ItemFontSize(),
                                            Style= NormalTitleStyle(), StyleId = "lblItemType" }, 0, 0 },

                                            { BindText(new Label { TextColor=Color.Black, HorizontalOptions=LayoutOptions.FillAndExpand,
                                            FontSize=ItemFontSize(),
                                            Style= NormalTitleStyle(), StyleId = "Itemtype" }, "ItemType.Text"), 1, 4, 0, 1 },

                                            { new Label { Text = "Packing Type", HorizontalOptions=LayoutOptions.Start, TextColor = Color.FromRgb(52, 52, 52),
                                            FontSize=ItemFontSize(),
                                            Style= NormalTitleStyle(), StyleId = "lblPackingType" }, 0, 1 },

                                            { BindText(new Label { TextColor=Color.Black,
                                            FontSize=ItemFontSize(),
                                            Style= NormalTitleStyle(),HorizontalOptions=LayoutOptions.StartAndExpand, StyleId = "Packingtype" }, "PackingType.Text"), 1, 3, 1, 2 },

                                            { new Label { Text = "Item Qty", HorizontalOptions=LayoutOptions.Start, TextColor = Color.FromRgb(52, 52, 52),
                                            FontSize=ItemFontSize(),
                                             Style= NormalTitleStyle(), StyleId = "lblItemQty" }, 0, 3, 2, 3 },

                                            { BindText(new Label { TextColor=Color.Black,HorizontalOptions=LayoutOptions.StartAndExpand,
                                            FontSize=ItemFontSize(),
                                            Style= NormalTitleStyle() }, "ItemQty"), 1, 3, 2, 3 },

                                             { new Label { Text = "InVoice No", HorizontalOptions=LayoutOptions.StartAndExpand, TextColor = Color.FromRgb(52, 52, 52),
                                            FontSize=ItemFontSize(),
                                             Style= NormalTitleStyle(), StyleId = "lblInVoiceNo" }, 0, 3 },

                                            { BindText(new Label { TextColor=Color.Black,HorizontalOptions=LayoutOptions.StartAndExpand,
                                            FontSize=ItemFontSize(),
                                            Style= NormalTitleStyle(), StyleId = "InvoiceNo" }, "InvoiceNo"), 1, 3, 3, 4 },

                                             { new Label { Text = "Invoice Value", HorizontalOptions=LayoutOptions.StartAndExpand, TextColor = Color.FromRgb(52, 52, 52),
                                            FontSize=ItemFontSize(),
                                            Style= NormalTitleStyle(), StyleId = "lblInvoiceValue" }, 0, 4 },

                                            { BindText(new Label { TextColor=Color.Black,HorizontalOptions=LayoutOptions.StartAndExpand,
                                            FontSize=ItemFontSize(),
                                            Style= NormalTitleStyle(), StyleId = "InvoiceAmount" }, "InvoiceAmount"), 1, 3, 4, 5 }
                                        }
                                    }
                                    }
                                }
                            }
                        }
                    }
                };
            });

        /// <summary>
        /// Returns the same label it was given so the call can sit inline in the grid's collection
        /// initializer. The path is resolved later, against the cell's BindingContext, not when the
        /// binding is set.
        /// </summary>
        static Label BindText(Label label, string path)
        {
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>
        /// Called once per label, so every label in a cell gets the same size for the running
        /// device.
        /// </summary>
        static double ItemFontSize()
        {
            switch (Device.Idiom)
            {
                // A phone gets Small and a tablet Medium; desktop, TV, watch and any other idiom
                // fall through to Default.
                case TargetIdiom.Phone:
                    return Device.GetNamedSize(NamedSize.Small, typeof(Label));
                case TargetIdiom.Tablet:
                    return Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                default:
                    return Device.GetNamedSize(NamedSize.Default, typeof(Label));
            }
        }

        /// <summary>
        /// Checks the page's own resources first and falls back to the application-wide dictionary,
        /// so a style defined on this page overrides the shared one.
        /// </summary>
        Style NormalTitleStyle()
        {
            if (Resources != null && Resources.TryGetValue("NormalTitleStyle", out var style))
                return (Style)style;
            // The cast expects the entry to be a Style, and the application indexer throws if the
            // key is missing there as well.
            return (Style)Application.Current.Resources["NormalTitleStyle"];
        }
        #endregion
    }
}
