/*
 * Builds the booking report page in code: a date-range filter card, a document-number search bar
 * and an infinitely scrolling, pull-to-refresh list, all bound to binding-context properties.
 */
namespace Booking_Delivery_App.View
{
    using Booking_Delivery_App.Renderer;
    using Xamarin.Forms;
    using Xamarin.Forms.Extended;

    public partial class BookingReport : ContentPage
    {
        private ToolbarItem listcount;
        private StackLayout filterLayout;
        private DatePicker txtFromDate;
        private DatePicker txtToDate;
        private MyButton Filter;
        private MyButton Btncancel;
        private MyButton downloaddoc;
        private LoginEntry SearchText;
        private MyButton LrSearch;
        private MyButton cancel;
        private Label status;
        private ListView BookingReportList;

        /// <summary>
        /// Both cancel buttons share cancel_Clicked, and a trigger shrinks the loading footer to
        /// zero height whenever IsBusy is false.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Booking Report";
            Shell.SetNavBarIsVisible(this, true);
            Shell.SetTabBarIsVisible(this, true);
            Shell.SetNavBarHasShadow(this, false);
            Shell.SetBackgroundColor(this, Color.FromRgb(1, 147, 204));

            listcount = new ToolbarItem();
            listcount.SetBinding(MenuItem.TextProperty, new Binding("count"));
            ToolbarItems.Add(listcount);

            var mainLayout = new StackLayout();

            var card = new Frame()
            {
                Padding = 0,
                Margin = new Thickness(25, 5, 25, 5),
                BackgroundColor = Color.White,
                CornerRadius = 25,
                BorderColor = Color.Transparent
            };

            filterLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(-25, 0, 0, 0),
                Spacing = 0
            };

            txtFromDate = new DatePicker
            {
                Format = "dd-MM-yyyy"
            };
            txtFromDate.SetBinding(DatePicker.DateProperty, new Binding("FromDate"));
            txtFromDate.SetBinding(DatePicker.MinimumDateProperty, new Binding("FromMiminumDate"));
            txtFromDate.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(DatePicker));
            filterLayout.Children.Add(txtFromDate);

            var toLabel = new Label
            {
                Text = "To",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(2),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            };
            filterLayout.Children.Add(toLabel);

            txtToDate = new DatePicker
            {
                Format = "dd-MM-yyyy"
            };
            txtToDate.SetBinding(DatePicker.DateProperty, new Binding("ToDate"));
            txtToDate.SetBinding(DatePicker.MinimumDateProperty, new Binding("ToMiminumDate"));
            txtToDate.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(DatePicker));
            filterLayout.Children.Add(txtToDate);

            Filter = new MyButton()
            {
                Style = (Style)Application.Current.Resources["MainButtonStyle"],
                ImageSource = ImageSource.FromFile("Filter.png"),
                Margin = new Thickness(10, 10, 10, 10),
                Padding = new Thickness(0, 0, 0, 0),
                HeightRequest = 25,
                WidthRequest = 25,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
            };
            Grid.SetRow(Filter, 0);
            Grid.SetColumn(Filter, 2);
            Filter.Clicked += Filter_Clicked;
            filterLayout.Children.Add(Filter);

            Btncancel = new MyButton()
            {
                Style = (Style)Application.Current.Resources["MainButtonStyle"],
                HorizontalOptions = LayoutOptions.End,
                ImageSource = ImageSource.FromFile("cancel.png"),
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 25,
                Margin = new Thickness(0, 5, 5, 5),
                WidthRequest = 25,
            };
            Grid.SetRow(Btncancel, 0);
            Grid.SetColumn(Btncancel, 3);
            Btncancel.Clicked += cancel_Clicked;
            filterLayout.Children.Add(Btncancel);

            downloaddoc = new MyButton()
            {
                Style = (Style)Application.Current.Resources["MainButtonStyle"],
                ImageSource = ImageSource.FromFile("downloaddoc.png"),
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 10, 0, 0),
                HeightRequest = 25,
                WidthRequest = 25,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
            };
            Grid.SetRow(downloaddoc, 0);
            Grid.SetColumn(downloaddoc, 4);
            downloaddoc.Clicked += downloaddoc_Clicked;
            filterLayout.Children.Add(downloaddoc);

            card.Content = filterLayout;
            mainLayout.Children.Add(card);

            var listviewGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(60) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
                BackgroundColor = Color.Transparent
            };

            var grid = new Grid
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, 0, 0, 0),
            };
            Grid.SetRow(grid, 0);

            var searchGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
                ColumnSpacing = 15,
            };
            Grid.SetRow(searchGrid, 0);

            var searchCard = new Frame()
            {
                Padding = 0,
                Margin = new Thickness(25, 5, 10, 5),
                BackgroundColor = Color.FromRgb(230, 234, 234),
                CornerRadius = 25,
                BorderColor = Color.Transparent
            };

            var searchBar = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
            };

            SearchText = new LoginEntry
            {
                Placeholder = "Doc No..",
                BackgroundColor = Color.White,
                Margin = new Thickness(0, 0, 0, 0),
                TextColor = Color.Black,
            };
            SearchText.SetBinding(Entry.TextProperty, new Binding("SearchText"));
            Grid.SetRow(SearchText, 0);
            Grid.SetColumn(SearchText, 0);
            if (Device.Idiom == TargetIdiom.Phone)
            {
                SearchText.FontSize = Device.GetNamedSize(NamedSize.Small, SearchText);
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                SearchText.FontSize = Device.GetNamedSize(NamedSize.Medium, SearchText);
            }
            searchBar.Children.Add(SearchText);

            LrSearch = new MyButton()
            {
                Style = (Style)Application.Current.Resources["MainButtonStyle"],
                ImageSource = ImageSource.FromFile("search.png"),
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(5),
                HeightRequest = 35,
                WidthRequest = 35,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
            };
            Grid.SetRow(LrSearch, 0);
            Grid.SetColumn(LrSearch, 2);
            LrSearch.Clicked += LrSearch_Clicked;
            searchBar.Children.Add(LrSearch);

            cancel = new MyButton()
            {
                Style = (Style)Application.Current.Resources["MainButtonStyle"],
                ImageSource = ImageSource.FromFile("cancel.png"),
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 25,
                Margin = new Thickness(0, 5, 5, 5),
                WidthRequest = 25,
            };
            Grid.SetRow(cancel, 0);
            Grid.SetColumn(cancel, 3);
            cancel.Clicked += cancel_Clicked;
            searchBar.Children.Add(cancel);

            searchCard.Content = searchBar;
            searchGrid.Children.Add(searchCard);
            grid.Children.Add(searchGrid);

            status = new Label
            {
                Text = "No data found!!",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                AnchorX = 20,
                AnchorY = 100,
                TextColor = Color.Gray,
                Margin = new Thickness(100, 35, 25, 5),
            };
            grid.Children.Add(status);
            listviewGrid.Children.Add(grid);

            var listGrid = new Grid
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, 0, 0, 0),
            };
            Grid.SetRow(listGrid, 1);

            BookingReportList = new ListView
            {
                HasUnevenRows = true,
                Margin = new Thickness(10, 0, 10, 0),
                IsPullToRefreshEnabled = true,
            };
            BookingReportList.SetBinding(ListView.ItemsSourceProperty, new Binding("BookingReportDataList", BindingMode.OneWay));
            BookingReportList.SetBinding(ListView.RefreshCommandProperty, new Binding("RefreshCommand"));
            BookingReportList.ItemTapped += BookingReportList_ItemTapped;
            BookingReportList.SetBinding(ListView.IsRefreshingProperty, new Binding("IsRefreshing"));

            var FetchBehavior = new InfiniteScrollBehavior();
            FetchBehavior.SetBinding(InfiniteScrollBehavior.IsLoadingMoreProperty, new Binding("IsBusy"));
            BookingReportList.Behaviors.Add(FetchBehavior);

            var itemTemplateLoader = new ItemTemplateLoader { root = this };
            var itemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
            itemTemplateLoader.parentValues = new object[] { itemTemplate, BookingReportList, listGrid, listviewGrid, mainLayout, this };
            BookingReportList.ItemTemplate = itemTemplate;

            var footerGrid = new Grid
            {
                Padding = new Thickness(6),
            };
            footerGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
            var footerTrigger = new Trigger(typeof(Grid))
            {
                Property = VisualElement.IsVisibleProperty,
                Value = false
            };
            footerTrigger.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 0d });
            footerGrid.Triggers.Add(footerTrigger);

            var loadingLabel = new Label
            {
                Text = "Loading...",
                BackgroundColor = Color.White,
                TextColor = Color.Black,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };
            footerGrid.Children.Add(loadingLabel);
            BookingReportList.Footer = footerGrid;

            listGrid.Children.Add(BookingReportList);
            listviewGrid.Children.Add(listGrid);
            mainLayout.Children.Add(listviewGrid);

            Content = mainLayout;
        }
    }
}
