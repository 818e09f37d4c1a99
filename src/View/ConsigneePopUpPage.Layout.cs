/*
 * Builds the popup's whole view tree in code: a popup that scales in and out, a header with a
 * title, a close button and a save image button, and below it a framed two-column grid of labelled
 * entry and picker fields, all inside a scroll view. InitializeComponent makes each field from a
 * caption label, a rounded frame and an entry or picker placed inside that frame. The helper
 * methods handle placement, styling and idiom font sizes. The pickers fill only once the binding
 * context supplies their items and selection paths.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Newtonsoft.Json;
using Booking_Delivery_App.Renderer;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsigneePopUpPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Each row's label, frame and input are kept in fields so they remain reachable after
        /// InitializeComponent returns.
        /// </summary>
        private Label lblParty, lblGst, lblline1, lblline2, lblCountry, lblState, lblPincode, lblMobile, lblemail;
        private Frame FrmParty, FrmGst, Frmline1, Frmline2, FrmCountry, FrmState, FrmPincode, FrmMobile, Frmemail;
        private BorderlessEntry Party, PartyGST, line1, line2, Pincode, Mobile, Email;
        private CustomPicker Country, State;

        private void InitializeComponent()
        {
            NavigationPage.SetHasBackButton(this, false);
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetTabBarIsVisible(this, false);
            Shell.SetNavBarHasShadow(this, false);
            Shell.SetBackgroundColor(this, Color.FromRgb(1, 147, 204));

            this.Animation = new ScaleAnimation
            {
                DurationIn = 400,
                DurationOut = 300,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                HasBackgroundAnimation = true,
                PositionIn = MoveAnimationOptions.Center,
                PositionOut = MoveAnimationOptions.Center,
                ScaleIn = 1.2,
                ScaleOut = 0.8
            };

            StackLayout header = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            Label title = new Label
            {
                Text = "Create New Party",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Black
            };
            header.Children.Add(title);
            Button closeButton = new Button
            {
                Text = "X",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 20,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                BackgroundColor = Color.Transparent,
                TextColor = Color.Red,
                WidthRequest = 50
            };
            closeButton.Clicked += Button_Clicked;
            header.Children.Add(closeButton);
            ImageButton saveButton = new ImageButton { Source = "Save.png" };
            saveButton.Clicked += CreateParty_Clicked;
            header.Children.Add(saveButton);

            Grid grid = new Grid();
            for (int row = 0; row < 8; row++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            }
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            lblParty = CreateFieldLabel("Party Name", 0);
            grid.Children.Add(lblParty);
            FrmParty = CreateFieldFrame(0);
            Party = new BorderlessEntry();
            Grid.SetRow(Party, 0);
            Grid.SetColumn(Party, 1);
            Grid.SetColumnSpan(Party, 3);
            SetupFieldEntry(Party, "Party Name");
            FrmParty.Content = Party;
            grid.Children.Add(FrmParty);

            lblGst = CreateFieldLabel("Party GST No", 1);
            grid.Children.Add(lblGst);
            FrmGst = CreateFieldFrame(1);
            PartyGST = new BorderlessEntry();
            Grid.SetRow(PartyGST, 1);
            Grid.SetColumn(PartyGST, 1);
            Grid.SetColumnSpan(PartyGST, 3);
            SetupFieldEntry(PartyGST, "Party GST No");
            FrmGst.Content = PartyGST;
            grid.Children.Add(FrmGst);

            lblline1 = CreateFieldLabel("Line 1", 2);
            grid.Children.Add(lblline1);
            Frmline1 = CreateFieldFrame(2);
            line1 = new BorderlessEntry();
            Grid.SetRow(line1, 2);
            Grid.SetColumn(line1, 1);
            Grid.SetColumnSpan(line1, 3);
            SetupFieldEntry(line1, "Line 1");
            Frmline1.Content = line1;
            grid.Children.Add(Frmline1);

            lblline2 = CreateFieldLabel("Line 2", 3);
            grid.Children.Add(lblline2);
            Frmline2 = CreateFieldFrame(3);
            line2 = new BorderlessEntry();
            Grid.SetColumnSpan(line2, 3);
            SetupFieldEntry(line2, "Line 2");
            Frmline2.Content = line2;
            grid.Children.Add(Frmline2);

            lblCountry = CreateFieldLabel("Country", 4);
            grid.Children.Add(lblCountry);
            FrmCountry = CreateFieldFrame(4);
            Country = new CustomPicker();
            SetupFieldPicker(Country, "AddressCountry", "selectedType");
            FrmCountry.Content = Country;
            grid.Children.Add(FrmCountry);

            lblState = CreateFieldLabel("State", 5);
            grid.Children.Add(lblState);
            FrmState = CreateFieldFrame(5);
            State = new CustomPicker();
            SetupFieldPicker(State, "AddressState", "selectedState");
            FrmState.Content = State;
            grid.Children.Add(FrmState);

            lblPincode = CreateFieldLabel("Pincode", 6);
            grid.Children.Add(lblPincode);
            FrmPincode = CreateFieldFrame(6);
            Pincode = new BorderlessEntry();
            Grid.SetRow(Pincode, 2);
            Grid.SetColumn(Pincode, 1);
            Grid.SetColumnSpan(Pincode, 3);
            SetupFieldEntry(Pincode, "Pincode");
            FrmPincode.Content = Pincode;
            grid.Children.Add(FrmPincode);

            lblMobile = CreateFieldLabel("Mobile", 7);
            grid.Children.Add(lblMobile);
            FrmMobile = CreateFieldFrame(7);
            Mobile = new BorderlessEntry();
            Grid.SetColumnSpan(Mobile, 3);
            SetupFieldEntry(Mobile, "Mobile");
            FrmMobile.Content = Mobile;
            grid.Children.Add(FrmMobile);

            lblemail = CreateFieldLabel("Email", 8);
            grid.Children.Add(lblemail);
            Frmemail = CreateFieldFrame(8);
            Email = new BorderlessEntry();
            Grid.SetColumnSpan(Email, 3);
            SetupFieldEntry(Email, "Email");
            Frmemail.Content = Email;
            grid.Children.Add(Frmemail);

            Frame formFrame = new Frame
            {
                BackgroundColor = Color.SeaShell,
                Content = grid
            };

            StackLayout body = new StackLayout
            {
                Padding = new Thickness(20),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 300,
                HeightRequest = 500
            };
            body.Children.Add(header);
            body.Children.Add(formFrame);

            Content = new ScrollView { Content = body };
        }

        /// <summary>
        /// Places the caption in column 0 of the given row. The font size is set directly before
        /// the style is applied, and a directly set value outranks a style setter, so the idiom
        /// size stays in effect.
        /// </summary>
        private Label CreateFieldLabel(string text, int row)
        {
            Label label = new Label
            {
                Text = text,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.FromRgb(52, 52, 52)
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            Grid.SetColumnSpan(label, 2);
            ApplyIdiomFontSize(label, Label.FontSizeProperty, typeof(Label));
            label.Style = FindStyle("NormalTitleStyle");
            return label;
        }

        /// <summary>
        /// Places the rounded frame for the given row in column 2. The input goes inside the frame
        /// rather than into the grid.
        /// </summary>
        private Frame CreateFieldFrame(int row)
        {
            Frame frame = new Frame
            {
                BorderColor = Color.PaleVioletRed,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                CornerRadius = 10,
                HeightRequest = 40
            };
            Grid.SetRow(frame, row);
            Grid.SetColumn(frame, 2);
            Grid.SetColumnSpan(frame, 3);
            return frame;
        }

        private void SetupFieldEntry(Entry entry, string placeholder)
        {
            entry.Style = FindStyle("PickerStyle");
            ApplyIdiomFontSize(entry, Entry.FontSizeProperty, typeof(Entry));
            entry.Placeholder = placeholder;
            entry.HorizontalOptions = LayoutOptions.StartAndExpand;
            entry.TextColor = Color.Black;
        }

        /// <summary>
        /// Binds both the item list and the selection two-way to the given binding-context paths,
        /// and shows each item by its Text property.
        /// </summary>
        private void SetupFieldPicker(CustomPicker picker, string itemsPath, string selectedPath)
        {
            picker.Icon = "downarrow.png";
            picker.Title = "Select Type";
            picker.SetBinding(Picker.ItemsSourceProperty, itemsPath, BindingMode.TwoWay);
            picker.ItemDisplayBinding = new Binding("Text");
            picker.TextColor = Color.Black;
            picker.TitleColor = Color.Gray;
            picker.Style = FindStyle("PickerStyle");
            ApplyIdiomFontSize(picker, Picker.FontSizeProperty, typeof(Picker));
            picker.SetBinding(Picker.SelectedItemProperty, selectedPath, BindingMode.TwoWay);
            Grid.SetRow(picker, 5);
            Grid.SetColumn(picker, 0);
            picker.HorizontalOptions = LayoutOptions.FillAndExpand;
            Grid.SetColumnSpan(picker, 2);
        }

        /// <summary>
        /// Phones get the Small named size and tablets get Medium. Any other idiom keeps the
        /// control's default size.
        /// </summary>
        private static void ApplyIdiomFontSize(BindableObject target, BindableProperty property, Type elementType)
        {
            if (Device.Idiom == TargetIdiom.Phone)
            {
                target.SetValue(property, Device.GetNamedSize(NamedSize.Small, elementType));
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                target.SetValue(property, Device.GetNamedSize(NamedSize.Medium, elementType));
            }
        }

        /// <summary>
        /// Checks the page's resources before the application's, so a page-level key hides an
        /// app-level one. Returns null when neither has the key or the value is not a Style.
        /// </summary>
        private Style FindStyle(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value as Style;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as Style;
            }
            return null;
        }
    }
}
