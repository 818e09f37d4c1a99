/*
 * Builds the TS Settlement form entirely in code, with no XAML. The toolbar has Save and scan
 * items, and below it sits a three-column grid: a title label in column 0 and a framed input from
 * column 1, one field per row. That grid sits inside a scroll view, a rounded card and two outer
 * grids. The inputs, radio buttons, picker, amount grid and image controls are kept in fields so
 * the click, checked-changed and picker handlers can reach them. Radio states, the captured image
 * and the capture command are bound by property name, so they resolve only against the page's
 * BindingContext.
 */
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Renderer;
using Plugin.Media;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TSSettelemenPage : ContentPage
    {
        /// <summary>
        /// Shared text colour for every title label built by CreateTitleLabel and for the LR No
        /// label.
        /// </summary>
        private static readonly Color TitleTextColor = Color.FromHex("#343434");
        private ToolbarItem SaveTS, LRScan;
        private BorderlessEntry TSNo, LrNo, ConsigneeName, LRQty, DeliveredQty, Amount, Remark;
        private RadioButton Deliverd, Returned;
        private CustomPicker PayType;
        private Grid AmountStack;
        private Image captureImage;
        private ImageButton PODImage;

        public TSSettelemenPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the whole visual tree, so every control field stays null until this method has
        /// run.
        /// </summary>
        private void InitializeComponent()
        {
            Shell.SetNavBarIsVisible(this, true);
            Shell.SetTabBarIsVisible(this, true);
            Shell.SetNavBarHasShadow(this, false);
            Shell.SetBackgroundColor(this, Color.FromHex("#0193CC"));
            Title = "TS Settlement";

            SaveTS = new ToolbarItem { Text = "Save", IconImageSource = "Save.png", Priority = 0 };
            SaveTS.Clicked += SaveTS_Clicked;
            ToolbarItems.Add(SaveTS);

            LRScan = new ToolbarItem { IconImageSource = "scanner40.png" };
            LRScan.Clicked += LRScan_Clicked;
            ToolbarItems.Add(LRScan);

            var formGrid = new Grid
            {
                Margin = new Thickness(10, 20, 10, 10),
                Padding = new Thickness(0)
            };
            Grid.SetRow(formGrid, 0);
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            for (int i = 0; i < 11; i++)
            {
                formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            // TS No
            formGrid.Children.Add(CreateTitleLabel("TS No", 0, LayoutOptions.Start, 2));
            TSNo = CreateEntry("TS No", "NormalTitleStyle");
            TSNo.IsEnabled = false;
            var tsNoFrame = CreateFieldFrame(0, 1, 3, 0, 40, new ScrollView { Orientation = ScrollOrientation.Both, Content = TSNo });
            tsNoFrame.BackgroundColor = Color.White;
            formGrid.Children.Add(tsNoFrame);

            // LR No
            var lrNoLabel = new Label
            {
                Text = "LR No",
                TextColor = TitleTextColor,
                FontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label)),
                Style = GetStyle("RegularFontLabel")
            };
            Grid.SetRow(lrNoLabel, 1);
            var lrNoText = new FormattedString();
            var lrNoSpan = new Span { Text = "LR No " };
            lrNoSpan.SetDynamicResource(Span.StyleProperty, "BodyStyle");
            lrNoText.Spans.Add(lrNoSpan);
            lrNoText.Spans.Add(CreateRequiredMark());
            lrNoLabel.FormattedText = lrNoText;
            formGrid.Children.Add(lrNoLabel);

            LrNo = CreateEntry("LR No", "NormalTitleStyle");
            LrNo.IsEnabled = false;
            formGrid.Children.Add(CreateFieldFrame(1, 1, 3, 0, 40, new ScrollView { Orientation = ScrollOrientation.Both, Content = LrNo }));

            // Consignee
            formGrid.Children.Add(CreateTitleLabel("Consignee", 2, LayoutOptions.StartAndExpand));
            ConsigneeName = CreateEntry("Consignee", "MainEntryStyle");
            formGrid.Children.Add(CreateFieldFrame(2, 1, 3, 3, 40, new ScrollView { Orientation = ScrollOrientation.Both, Content = ConsigneeName }));

            // LR Qty
            formGrid.Children.Add(CreateTitleLabel("LR Qty", 3, LayoutOptions.StartAndExpand, 2));
            LRQty = CreateEntry("LR Qty", "MainEntryStyle");
            LRQty.Keyboard = Keyboard.Numeric;
            LRQty.MaxLength = 10;
            formGrid.Children.Add(CreateFieldFrame(3, 1, 3, 3, 40, new ScrollView { Orientation = ScrollOrientation.Both, Content = LRQty }));

            // Delivered Qty
            formGrid.Children.Add(CreateTitleLabel("Delivered Qty", 4, LayoutOptions.StartAndExpand, 2));
            DeliveredQty = CreateEntry("Delivered Qty", "MainEntryStyle");
            DeliveredQty.Keyboard = Keyboard.Numeric;
            DeliveredQty.MaxLength = 10;
            DeliveredQty.IsReadOnly = true;
            Grid.SetColumn(DeliveredQty, 1);
            formGrid.Children.Add(CreateFieldFrame(4, 1, 3, 3, 40, new ScrollView { Orientation = ScrollOrientation.Both, Content = DeliveredQty }));

            // Delivery status
            var statusLabel = CreateTitleLabel("Delivery Status", 5, LayoutOptions.StartAndExpand);
            var statusText = new FormattedString();
            var statusSpan = new Span { Text = "Delivery Status " };
            statusSpan.SetDynamicResource(Span.StyleProperty, "BodyStyle");
            statusText.Spans.Add(statusSpan);
            statusText.Spans.Add(CreateRequiredMark());
            statusLabel.FormattedText = statusText;
            formGrid.Children.Add(statusLabel);

            var statusStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(statusStack, 5);
            Grid.SetColumn(statusStack, 1);
            Grid.SetColumnSpan(statusStack, 2);

            Deliverd = new RadioButton
            {
                Style = GetStyle("MainRadioStyle"),
                Content = "Delivered",
                Value = "Delivered",
                TextColor = Color.Black
            };
            Deliverd.CheckedChanged += Deliverd_CheckedChanged;
            Grid.SetRow(Deliverd, 0);
            Grid.SetColumn(Deliverd, 0);
            Deliverd.SetBinding(RadioButton.IsCheckedProperty, "Deliverd_Checked");
            statusStack.Children.Add(Deliverd);

            Returned = new RadioButton
            {
                Style = GetStyle("MainRadioStyle"),
                Content = "Returned",
                Value = "Returned",
                TextColor = Color.Black
            };
            Returned.CheckedChanged += Returned_CheckedChanged;
            Grid.SetRow(Returned, 1);
            Grid.SetColumn(Returned, 0);
            Returned.SetBinding(RadioButton.IsCheckedProperty, "Returned_Checked");
            statusStack.Children.Add(Returned);
            formGrid.Children.Add(statusStack);

            // Payment type
            formGrid.Children.Add(CreateTitleLabel(" Payment Type ", 6, LayoutOptions.StartAndExpand));
            PayType = new CustomPicker
            {
                Icon = "downarrow.png",
                TextColor = Color.Black,
                Title = "Select Pay Type",
                TitleColor = Color.Gray,
                Style = GetStyle("PickerStyle"),
                FontSize = IdiomFontSize(typeof(Picker)),
                ItemsSource = new string[] { "None", "Cash", "UPI" }
            };
            PayType.SelectedIndexChanged += PayType_SelectedIndexChanged;
            formGrid.Children.Add(CreateFieldFrame(6, 1, 3, 3, 40, PayType));

            // Amount
            AmountStack = new Grid();
            Grid.SetRow(AmountStack, 7);
            Grid.SetColumn(AmountStack, 0);
            Grid.SetColumnSpan(AmountStack, 3);
            AmountStack.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            AmountStack.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            AmountStack.Children.Add(CreateTitleLabel(" Amount ", 0, LayoutOptions.Start));

            Amount = new BorderlessEntry
            {
                Keyboard = Keyboard.Numeric,
                Placeholder = "Amount",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                TextColor = Color.Black,
                Style = GetStyle("MainEntryStyle"),
                FontSize = IdiomFontSize(typeof(Entry))
            };
            AmountStack.Children.Add(CreateFieldFrame(0, 1, 1, 3, 45, Amount));
            formGrid.Children.Add(AmountStack);

            // Remark
            formGrid.Children.Add(CreateTitleLabel(" Remark ", 8, LayoutOptions.Start));
            Remark = CreateEntry("Remark", "MainEntryStyle");
            formGrid.Children.Add(CreateFieldFrame(8, 1, 3, 3, 40, new ScrollView { Orientation = ScrollOrientation.Both, Content = Remark }));

            // Proof of delivery
            captureImage = new Image
            {
                HeightRequest = 150,
                WidthRequest = 250,
                BackgroundColor = Color.FromHex("#C0C0C0")
            };
            Grid.SetColumnSpan(captureImage, 2);
            captureImage.SetBinding(Image.SourceProperty, "ImageCaptured", BindingMode.TwoWay);
            Grid.SetRow(captureImage, 11);
            Grid.SetColumn(captureImage, 0);
            formGrid.Children.Add(captureImage);

            var imageMarkLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(60, 0, 0, 0),
                Style = GetStyle("NormalTitleStyle"),
                FontSize = IdiomFontSize(typeof(Label))
            };
            Grid.SetRow(imageMarkLabel, 11);
            Grid.SetColumn(imageMarkLabel, 1);
            var imageMarkText = new FormattedString();
            imageMarkText.Spans.Add(CreateRequiredMark());
            imageMarkLabel.FormattedText = imageMarkText;
            formGrid.Children.Add(imageMarkLabel);

            PODImage = new ImageButton
            {
                Source = "imagecapture.png",
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = Color.White,
                HeightRequest = 70,
                WidthRequest = 70,
                CommandParameter = "1",
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(PODImage, 11);
            Grid.SetColumn(PODImage, 2);
            PODImage.SetBinding(ImageButton.CommandProperty, "CapturePODImage");
            formGrid.Children.Add(PODImage);

            var formStack = new StackLayout();
            formStack.Children.Add(formGrid);

            var formScroll = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                IsClippedToBounds = true,
                Content = formStack
            };

            var card = new Xamarin.Forms.PancakeView.PancakeView
            {
                CornerRadius = new CornerRadius(30, 30, 0, 0),
                Padding = new Thickness(0, 20, 0, 0),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(10, 0, 10, 0),
                Content = formScroll
            };

            var cardGrid = new Grid
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.Transparent
            };
            Grid.SetRow(cardGrid, 0);
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            cardGrid.Children.Add(card);

            var rootGrid = new Grid
            {
                Margin = new Thickness(5, 20, 5, 0)
            };
            Grid.SetRow(rootGrid, 0);
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            rootGrid.Children.Add(cardGrid);

            Content = rootGrid;
        }

        private static Style GetStyle(string key)
        {
            // Throws if the key is missing from the application resources, or if its value is not
            // a Style.
            return (Style)Application.Current.Resources[key];
        }

        private static double IdiomFontSize(Type elementType)
        {
            // Tablets get the Medium named size and every other idiom gets Small.
            return Device.Idiom == TargetIdiom.Tablet
                ? Device.GetNamedSize(NamedSize.Medium, elementType)
                : Device.GetNamedSize(NamedSize.Small, elementType);
        }

        private static Span CreateRequiredMark()
        {
            return new Span { Text = "*", TextColor = Color.Red, FontAttributes = FontAttributes.Bold };
        }

        private static Label CreateTitleLabel(string text, int row, LayoutOptions horizontalOptions, int columnSpan = 1)
        {
            var label = new Label
            {
                Text = text,
                HorizontalOptions = horizontalOptions,
                TextColor = TitleTextColor,
                Style = GetStyle("NormalTitleStyle"),
                FontSize = IdiomFontSize(typeof(Label))
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            Grid.SetColumnSpan(label, columnSpan);
            return label;
        }

        private static BorderlessEntry CreateEntry(string placeholder, string styleKey)
        {
            var entry = new BorderlessEntry
            {
                Placeholder = placeholder,
                HeightRequest = 40,
                TextColor = Color.Black,
                Style = GetStyle(styleKey),
                FontSize = IdiomFontSize(typeof(Entry))
            };
            Grid.SetRow(entry, 0);
            Grid.SetColumn(entry, 0);
            Grid.SetColumnSpan(entry, 2);
            return entry;
        }

        /// <summary>
        /// The padding value is applied equally to all four sides of the frame.
        /// </summary>
        private static Frame CreateFieldFrame(int row, int column, int columnSpan, double padding, double height, Xamarin.Forms.View content)
        {
            var frame = new Frame
            {
                BorderColor = Color.ForestGreen,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(padding),
                Margin = new Thickness(0),
                CornerRadius = 10,
                HeightRequest = height,
                Content = content
            };
            Grid.SetRow(frame, row);
            Grid.SetColumn(frame, column);
            Grid.SetColumnSpan(frame, columnSpan);
            return frame;
        }
    }
}
