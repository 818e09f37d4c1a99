/*
 * Builds the GC item entry page in code. It creates pickers and entry fields, registers each under
 * its name in the page's name scope, and lays them out in a two-column form grid inside a
 * scrolling card with rounded top corners. Pickers bind their items and selection to paths on the
 * binding context. Numeric entries share OnTextChanged, focusing the charged-weight entry raises
 * Weight_focused, and the button raises AddItem_Clicked. Every helper reads styles from
 * application resources, so those keys must exist before the page is built.
 */
using System;
using System.Windows.Input;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Renderer;
using Booking_Delivery_App.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GCItemsDetailPage : ContentPage
    {
        /// <summary>
        /// Shared by every title label built in CreateTitleLabel.
        /// </summary>
        private static readonly Color LabelTextColor = Color.FromHex("#343434");

        private CustomPicker Itemtype;
        private CustomPicker Packingtype;
        private BorderlessEntry Qty;
        private BorderlessEntry Weight;
        private BorderlessEntry ChargedWeight;
        private CustomPicker units;
        private Grid RateStack;
        private BorderlessEntry Rate;
        private BorderlessEntry InvoiceNo;
        private BorderlessEntry InvoiceAmount;
        private MyButton AddItem;

        /// <summary>
        /// Creates the controls first, then registers their names, then sets the Shell chrome, and
        /// finally places them: labels in column 0 with framed fields beside them. The rate and
        /// invoice-number rows sit in their own two-row grid, RateStack, at row 8 of the form grid.
        /// </summary>
        private void InitializeComponent()
        {
            Itemtype = CreatePicker("Select Type", "ItemType", "selectedItem");
            Packingtype = CreatePicker("Select Packing Type", "PackingType", "selectedPacking");
            units = CreatePicker("Select Unit", "GeneralUnits", "selectedUnit");

            Qty = CreateEntry("Enter Qty", 3, 2, true, true);
            Weight = CreateEntry("Enter Weight", 5, 2, true, true);
            ChargedWeight = CreateEntry("Enter Charged Weight", 5, 2, true, false);
            ChargedWeight.Focused += Weight_focused;
            Rate = CreateEntry("Enter Rate", 3, 2, true, true);
            InvoiceNo = CreateEntry("Enter Invoice No", 7, 2, false, true);
            InvoiceAmount = CreateEntry("Enter Amount", 8, 1, true, true);

            RateStack = new Grid();
            AddItem = new MyButton();

            var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            RegisterElementName(nameScope, "Itemtype", Itemtype);
            RegisterElementName(nameScope, "Packingtype", Packingtype);
            RegisterElementName(nameScope, "Qty", Qty);
            RegisterElementName(nameScope, "Weight", Weight);
            RegisterElementName(nameScope, "ChargedWeight", ChargedWeight);
            RegisterElementName(nameScope, "units", units);
            RegisterElementName(nameScope, "RateStack", RateStack);
            RegisterElementName(nameScope, "Rate", Rate);
            RegisterElementName(nameScope, "InvoiceNo", InvoiceNo);
            RegisterElementName(nameScope, "InvoiceAmount", InvoiceAmount);
            RegisterElementName(nameScope, "AddItem", AddItem);

            Shell.SetNavBarIsVisible(this, true);
            Shell.SetNavBarHasShadow(this, false);
            Shell.SetBackgroundColor(this, Color.FromHex("#0193CC"));
            Title = "GC Item";

            var formGrid = new Grid();
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            for (int row = 0; row < 12; row++)
            {
                formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            formGrid.Children.Add(CreateTitleLabel("Item Type ", 0, 2, LayoutOptions.StartAndExpand));
            formGrid.Children.Add(CreateFieldFrame(Itemtype, 1, 0, 3, true, 40d));

            formGrid.Children.Add(CreateTitleLabel("Packing Type ", 2, 3, LayoutOptions.Start));
            formGrid.Children.Add(CreateFieldFrame(Packingtype, 3, 0, 3, true, 40d));

            var qtyLabel = CreateTitleLabel(" Item Qty ", 4, 1, LayoutOptions.StartAndExpand);
            qtyLabel.FormattedText = CreateRequiredText("Item Qty ");
            formGrid.Children.Add(qtyLabel);
            formGrid.Children.Add(CreateFieldFrame(Qty, 4, 1, 2, false, -1d));

            formGrid.Children.Add(CreateTitleLabel(" Weight ", 5, 1, LayoutOptions.StartAndExpand));
            formGrid.Children.Add(CreateFieldFrame(Weight, 5, 1, 2, true, -1d));

            formGrid.Children.Add(CreateTitleLabel("Charged Weight ", 6, 1, LayoutOptions.StartAndExpand));
            formGrid.Children.Add(CreateFieldFrame(ChargedWeight, 6, 1, 2, true, -1d));

            formGrid.Children.Add(CreateTitleLabel("Units", 7, 1, LayoutOptions.Start));
            formGrid.Children.Add(CreateFieldFrame(units, 7, 1, 2, true, 40d));

            Grid.SetRow(RateStack, 8);
            Grid.SetColumn(RateStack, 0);
            Grid.SetColumnSpan(RateStack, 3);
            RateStack.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            RateStack.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            RateStack.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RateStack.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            RateStack.Children.Add(CreateTitleLabel(" Rate ", 0, 1, LayoutOptions.StartAndExpand));
            RateStack.Children.Add(CreateFieldFrame(Rate, 0, 1, 2, false, -1d));

            var invoiceNoLabel = CreateTitleLabel("Invoice No ", 1, 1, LayoutOptions.StartAndExpand);
            invoiceNoLabel.FormattedText = CreateRequiredText("Invoice No ");
            RateStack.Children.Add(invoiceNoLabel);
            RateStack.Children.Add(CreateFieldFrame(InvoiceNo, 1, 1, 2, true, -1d));
            formGrid.Children.Add(RateStack);

            var invoiceValueLabel = CreateTitleLabel("Invoice Value ", 10, 1, LayoutOptions.StartAndExpand);
            invoiceValueLabel.FormattedText = CreateRequiredText("Invoice Value ");
            formGrid.Children.Add(invoiceValueLabel);
            formGrid.Children.Add(CreateFieldFrame(InvoiceAmount, 10, 1, 2, true, -1d));

            AddItem.Text = "Add Item";
            AddItem.FontSize = Device.GetNamedSize(NamedSize.Medium, AddItem);
            Grid.SetRow(AddItem, 11);
            Grid.SetColumn(AddItem, 0);
            Grid.SetColumnSpan(AddItem, 3);
            AddItem.CornerRadius = 10;
            AddItem.Clicked += AddItem_Clicked;
            AddItem.TextColor = Color.White;
            AddItem.BackgroundColor = Color.FromHex("#2196F3");
            AddItem.Style = AppStyle("MainButtonStyle");
            formGrid.Children.Add(AddItem);

            var scrollView = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                IsClippedToBounds = true,
                Content = formGrid
            };

            var card = new Xamarin.Forms.PancakeView.PancakeView
            {
                Padding = new Thickness(30d, 30d, 30d, 40d),
                Margin = new Thickness(20d),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Content = scrollView
            };
            card.SetValue(Xamarin.Forms.PancakeView.PancakeView.CornerRadiusProperty, new CornerRadius(30d, 30d, 0d, 0d));
            Grid.SetRow(card, 0);

            var rootGrid = new Grid();
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.Children.Add(card);

            Content = rootGrid;
        }

        /// <summary>
        /// Registers the element for name lookup and uses the name as its StyleId only when none is
        /// set, so an existing StyleId is kept.
        /// </summary>
        private static void RegisterElementName(Xamarin.Forms.Internals.INameScope nameScope, string name, Element element)
        {
            nameScope.RegisterName(name, element);
            if (element.StyleId == null)
            {
                element.StyleId = name;
            }
        }

        private static Style AppStyle(string key)
        {
            // The resource indexer throws when the key is missing, and a value that is not a Style
            // fails the cast.
            return (Style)Application.Current.Resources[key];
        }

        /// <summary>
        /// Phone gets Small, tablet gets Medium, and any other idiom gets -1.
        /// </summary>
        private static double IdiomFontSize(Element element)
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    return Device.GetNamedSize(NamedSize.Small, element);
                case TargetIdiom.Tablet:
                    return Device.GetNamedSize(NamedSize.Medium, element);
                default:
                    return -1d;
            }
        }

        private static Label CreateTitleLabel(string text, int row, int columnSpan, LayoutOptions horizontalOptions)
        {
            var label = new Label
            {
                Text = text,
                HorizontalOptions = horizontalOptions,
                TextColor = LabelTextColor
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            Grid.SetColumnSpan(label, columnSpan);
            // Explicit local values take precedence over the style's setters, so this size and the
            // text color survive the style assigned next.
            label.FontSize = IdiomFontSize(label);
            label.Style = AppStyle("NormalTitleStyle");
            return label;
        }

        private static FormattedString CreateRequiredText(string text)
        {
            var formatted = new FormattedString();
            formatted.Spans.Add(new Span { Text = text });
            // A bold red asterisk marks the field as required.
            formatted.Spans.Add(new Span { Text = "*", TextColor = Color.Red, FontAttributes = FontAttributes.Bold });
            return formatted;
        }

        /// <summary>
        /// Entries pass -1 for heightRequest and pickers pass 40.
        /// </summary>
        private static Frame CreateFieldFrame(Xamarin.Forms.View content, int row, int column, int columnSpan, bool fillAndExpand, double heightRequest)
        {
            var frame = new Frame
            {
                BorderColor = Color.ForestGreen,
                Padding = new Thickness(0d),
                Margin = new Thickness(0d),
                CornerRadius = 10f,
                HeightRequest = heightRequest,
                Content = content
            };
            if (fillAndExpand)
            {
                frame.HorizontalOptions = LayoutOptions.FillAndExpand;
            }
            Grid.SetRow(frame, row);
            Grid.SetColumn(frame, column);
            Grid.SetColumnSpan(frame, columnSpan);
            return frame;
        }

        private static CustomPicker CreatePicker(string title, string itemsPath, string selectedPath)
        {
            var picker = new CustomPicker
            {
                Icon = "downarrow.png",
                Title = title
            };
            // The item list comes from a path on the page's binding context, and each item is
            // shown by its Text property.
            picker.SetBinding(Picker.ItemsSourceProperty, new Binding(itemsPath, BindingMode.TwoWay));
            picker.ItemDisplayBinding = new Binding("Text");
            picker.Style = AppStyle("PickerStyle");
            picker.FontSize = IdiomFontSize(picker);
            // With no mode given, the binding uses the property's default mode.
            picker.SetBinding(Picker.SelectedItemProperty, new Binding(selectedPath));
            Grid.SetRow(picker, 1);
            Grid.SetColumn(picker, 1);
            return picker;
        }

        private BorderlessEntry CreateEntry(string placeholder, int row, int columnSpan, bool numeric, bool blackText)
        {
            var entry = new BorderlessEntry { Placeholder = placeholder };
            // Numeric entries are right-aligned, use the numeric keyboard and share OnTextChanged;
            // InvoiceNo is the only entry passing false.
            if (numeric)
            {
                entry.HorizontalTextAlignment = TextAlignment.End;
                entry.Keyboard = Keyboard.Numeric;
                entry.TextChanged += OnTextChanged;
            }
            Grid.SetRow(entry, row);
            Grid.SetColumn(entry, 2);
            Grid.SetColumnSpan(entry, columnSpan);
            // ChargedWeight is the only entry passing false, so its text color comes from the
            // style or the default.
            if (blackText)
            {
                entry.TextColor = Color.Black;
            }
            entry.Style = AppStyle("MainEntryStyle");
            entry.FontSize = IdiomFontSize(entry);
            return entry;
        }
    }
}
