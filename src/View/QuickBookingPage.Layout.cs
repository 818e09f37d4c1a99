/*
 * Builds the quick booking form in code: a scrolling grid of labelled rows for LR number,
 * destination branch, quantity, weight and bale number, plus two save buttons. Each entry sits in
 * a framed horizontal row beside a microphone button. Static factories give labels, entries,
 * frames and buttons their shared styling and grid cell. The constructor builds the whole tree,
 * wires the event handlers and registers control names, then places the grid in a rounded card
 * over a coloured band.
 */
using Booking_Delivery_App.Renderer;
using Booking_Delivery_App.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    public partial class QuickBookingPage : ContentPage
    {
        public QuickBookingPage()
        {
            InitializeComponent();
        }

        private static readonly Color LabelTextColor = Color.FromHex("#343434");

        private BorderlessEntry LrNo, Qty, Weight, InvoiceNo;
        private ImageButton StartLrNo, StartQty, StartWeight, StartInvoice;
        private Label lblToBranch, lblItemQty, lblWeight, lblInVoiceNo;
        private BorderlessAutoSuggestBox ToBranch;
        private Frame FrmToBranch;
        private MyButton btnSave, btnSave_print;
        private BoxView bottomBand;

        /// <summary>
        /// Tablets get the Medium named size and every other idiom gets Small, so label and entry
        /// text scales with the device class.
        /// </summary>
        private static double IdiomFontSize(Type elementType)
        {
            return Device.GetNamedSize(Device.Idiom == TargetIdiom.Tablet ? NamedSize.Medium : NamedSize.Small, elementType);
        }

        /// <summary>
        /// Reads the style from the application's resource dictionary and casts it to Style; a
        /// missing key or a value of another type throws.
        /// </summary>
        private static Style ResourceStyle(string key)
        {
            return (Style)Application.Current.Resources[key];
        }

        /// <summary>
        /// Labels always land in column 0, and callers widen the column span afterwards where
        /// needed.
        /// </summary>
        private static Label CreateTitleLabel(string text, int row, LayoutOptions horizontalOptions)
        {
            var label = new Label
            {
                Text = text,
                HorizontalOptions = horizontalOptions,
                TextColor = LabelTextColor,
                FontSize = IdiomFontSize(typeof(Label)),
                Style = ResourceStyle("NormalTitleStyle")
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            return label;
        }

        /// <summary>
        /// Frames start at column 1 and span three columns, shifted 20 units right, so each input
        /// sits beside its label.
        /// </summary>
        private static Frame CreateEntryFrame(int row, Xamarin.Forms.View content)
        {
            var frame = new Frame
            {
                BorderColor = Color.ForestGreen,
                TranslationX = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                CornerRadius = 10f,
                Content = content
            };
            Grid.SetRow(frame, row);
            Grid.SetColumn(frame, 1);
            Grid.SetColumnSpan(frame, 3);
            return frame;
        }

        private static BorderlessEntry CreateEntry(string placeholder)
        {
            return new BorderlessEntry
            {
                Placeholder = placeholder,
                TextColor = Color.Black,
                Style = ResourceStyle("MainEntryStyle"),
                FontSize = IdiomFontSize(typeof(Entry))
            };
        }

        /// <summary>
        /// Each microphone button gets its own field's handler here, so every field triggers a
        /// separate handler.
        /// </summary>
        private static ImageButton CreateMicrophoneButton(EventHandler clicked)
        {
            var button = new ImageButton
            {
                Source = ImageSource.FromFile("microphone.png"),
                HorizontalOptions = LayoutOptions.End
            };
            button.Clicked += clicked;
            return button;
        }

        /// <summary>
        /// Both save buttons go on row 7 and span two columns from the given column, so column 0
        /// and column 1 place them side by side.
        /// </summary>
        private static MyButton CreateSaveButton(string text, int column, EventHandler clicked)
        {
            var button = new MyButton
            {
                Text = text,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                CornerRadius = 10,
                Margin = new Thickness(0, 15, 0, 0),
                TextColor = Color.White,
                Style = ResourceStyle("MainButtonStyle")
            };
            button.Clicked += clicked;
            Grid.SetRow(button, 7);
            Grid.SetColumn(button, column);
            Grid.SetColumnSpan(button, 2);
            return button;
        }

        /// <summary>
        /// The loop that registers names must run after every field and button exists, because it
        /// registers those instances and also copies each name into StyleId.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Quick Books";

            var formGrid = new Grid
            {
                Padding = new Thickness(20, 40),
                Margin = new Thickness(0)
            };
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            for (int row = 0; row < 8; row++)
            {
                formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            var lrNoLabel = CreateTitleLabel("Lr No ", 0, LayoutOptions.StartAndExpand);
            Grid.SetColumnSpan(lrNoLabel, 2);
            formGrid.Children.Add(lrNoLabel);

            LrNo = CreateEntry("Lr No");
            StartLrNo = CreateMicrophoneButton(StartLrNo_Clicked);
            var lrNoFrame = CreateEntryFrame(0, new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { LrNo, StartLrNo }
            });
            lrNoFrame.HeightRequest = 40;
            formGrid.Children.Add(lrNoFrame);

            lblToBranch = CreateTitleLabel("To Branch", 1, LayoutOptions.Start);
            Grid.SetColumnSpan(lblToBranch, 3);
            formGrid.Children.Add(lblToBranch);

            ToBranch = new BorderlessAutoSuggestBox
            {
                BackgroundColor = Color.White,
                PlaceholderText = "Branch (min 3 chars)",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 35,
                DisplayMemberPath = "Text",
                WidthRequest = 270,
                TextMemberPath = "Text",
                TextColor = Color.Black
            };
            Grid.SetRow(ToBranch, 11);
            Grid.SetColumn(ToBranch, 1);
            Grid.SetColumnSpan(ToBranch, 4);
            ToBranch.TextChanged += ToBranch_TextChanged;
            ToBranch.SuggestionChosen += ToBranch_SuggestionChosen;

            FrmToBranch = CreateEntryFrame(1, ToBranch);
            FrmToBranch.BackgroundColor = Color.White;
            FrmToBranch.WidthRequest = 400;
            FrmToBranch.HeightRequest = 40;
            formGrid.Children.Add(FrmToBranch);

            lblItemQty = CreateTitleLabel("Qty", 4, LayoutOptions.Start);
            Grid.SetColumnSpan(lblItemQty, 3);
            formGrid.Children.Add(lblItemQty);

            Qty = CreateEntry("Enter Qty");
            Qty.HorizontalTextAlignment = TextAlignment.End;
            Qty.Keyboard = Keyboard.Numeric;
            Grid.SetRow(Qty, 4);
            Grid.SetColumn(Qty, 2);
            Grid.SetColumnSpan(Qty, 2);
            StartQty = CreateMicrophoneButton(StartQty_Clicked);
            formGrid.Children.Add(CreateEntryFrame(4, new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { Qty, StartQty }
            }));

            lblWeight = CreateTitleLabel("Weight", 5, LayoutOptions.StartAndExpand);
            formGrid.Children.Add(lblWeight);

            Weight = CreateEntry("Enter Weight");
            Weight.HorizontalTextAlignment = TextAlignment.End;
            Weight.Keyboard = Keyboard.Numeric;
            Grid.SetRow(Weight, 5);
            Grid.SetColumn(Weight, 2);
            Grid.SetColumnSpan(Weight, 2);
            StartWeight = CreateMicrophoneButton(StartWeight_Clicked);
            formGrid.Children.Add(CreateEntryFrame(5, new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { Weight, StartWeight }
            }));

            lblInVoiceNo = CreateTitleLabel("Bale No", 6, LayoutOptions.StartAndExpand);
            formGrid.Children.Add(lblInVoiceNo);

            InvoiceNo = CreateEntry("Enter Bale No");
            Grid.SetRow(InvoiceNo, 7);
            Grid.SetColumn(InvoiceNo, 2);
            Grid.SetColumnSpan(InvoiceNo, 2);
            StartInvoice = CreateMicrophoneButton(StartInvoice_Clicked);
            formGrid.Children.Add(CreateEntryFrame(6, new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { InvoiceNo, StartInvoice }
            }));

            btnSave = CreateSaveButton("Save", 0, btnSave_Clicked);
            btnSave.HorizontalOptions = LayoutOptions.StartAndExpand;
            formGrid.Children.Add(btnSave);

            btnSave_print = CreateSaveButton("Save And Print", 1, PrintLrEntry_Clicked);
            btnSave_print.TranslationX = 30;
            btnSave_print.HorizontalOptions = LayoutOptions.FillAndExpand;
            formGrid.Children.Add(btnSave_print);
            // the page's names, as XAML's x:Name gives them (the mic handlers find their button by name)
            var names = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, names);
            foreach (var (n, e) in new (string, Element)[] { ("LrNo", LrNo), ("ToBranch", ToBranch), ("Qty", Qty), ("Weight", Weight), ("InvoiceNo", InvoiceNo),
                ("StartLrNo", StartLrNo), ("StartQty", StartQty), ("StartWeight", StartWeight), ("StartInvoice", StartInvoice), ("btnSave", btnSave), ("btnSave_print", btnSave_print) })
            {
                names.RegisterName(n, e);
                e.StyleId = n;
            }

            var formScroll = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                IsClippedToBounds = true,
                Content = formGrid
            };

            var card = new Xamarin.Forms.PancakeView.PancakeView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 800,
                CornerRadius = new CornerRadius(30, 30, 0, 0),
                Padding = new Thickness(20, 20),
                Margin = new Thickness(0),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Content = formScroll
            };
            Grid.SetRow(card, 0);

            var cardGrid = new Grid();
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            cardGrid.Children.Add(card);

            bottomBand = new BoxView
            {
                Color = Color.FromHex("#011947")
            };
            AbsoluteLayout.SetLayoutBounds(bottomBand, new Rectangle(0, 370, 514, 560));

            var absoluteLayout = new AbsoluteLayout();
            absoluteLayout.Children.Add(cardGrid);
            absoluteLayout.Children.Add(bottomBand);

            Content = new ScrollView
            {
                Content = absoluteLayout
            };
        }
    }
}
