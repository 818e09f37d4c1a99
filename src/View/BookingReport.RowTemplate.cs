using Booking_Delivery_App.Model;
using Booking_Delivery_App.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    public partial class BookingReport : ContentPage
    {
        // builds a row of BookingReportList: InitializeComponent makes the list's ItemTemplate from LoadDataTemplate
        class ItemTemplateLoader
        {
            public Page root;
            public object[] parentValues;

            public object LoadDataTemplate()
            {
                ColumnDefinition column1 = new ColumnDefinition();
                ColumnDefinition column2 = new ColumnDefinition();

                column1.Width = new GridLength(3, GridUnitType.Star);
                column2.Width = new GridLength(3, GridUnitType.Star);

                Label Lr_id = new Label
                {
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.Navy,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                };
                Lr_id.SetDynamicResource(VisualElement.StyleProperty, "NormalTitleStyle");
                Lr_id.SetBinding(Label.TextProperty, new Binding("Lr_id", stringFormat: " Doc No. {0}"));

                Grid topgrid = new Grid
                {
                    RowSpacing = 5,
                    ColumnDefinitions = { column1, column2 },
                };

                topgrid.Children.Add(Lr_id, 0, 0);

                Label Lrcno = new Label
                {
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                };
                Lrcno.SetBinding(Label.TextProperty, new Binding("CreationDate", stringFormat: "Date - {0:dd/MM/yy}"));

                topgrid.Children.Add(Lrcno, 1, 0);

                StackLayout topstack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(3, 3, 3, 3),//3px around
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.StartAndExpand,

                };

                topstack.Children.Add(topgrid);
                BoxView bv = new BoxView()
                {
                    BackgroundColor = Color.LightGray,
                    HeightRequest = 1,
                };
                topstack.Children.Add(bv);

                ColumnDefinition column11 = new ColumnDefinition();
                ColumnDefinition column12 = new ColumnDefinition();

                StackLayout Fbranch = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                };

                column11.Width = new GridLength(5, GridUnitType.Star);
                column12.Width = new GridLength(5, GridUnitType.Star);

                Grid fbgrid = new Grid()
                {
                    ColumnDefinitions = { column11, column12 },
                };


                Label Fb = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                };
                Fb.SetBinding(Label.TextProperty, new Binding("FromBranch", stringFormat: "FromBranch -{0}"));
                fbgrid.Children.Add(Fb, 0, 0);

                Label Tb = new Label
                {
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                };

                Tb.SetBinding(Label.TextProperty, new Binding("ToBranch", stringFormat: "ToBranch -{0}"));

                fbgrid.Children.Add(Tb, 1, 0);

                Fbranch.Children.Add(fbgrid);

                topstack.Children.Add(Fbranch);

                BoxView hr = new BoxView()
                {
                    BackgroundColor = Color.LightGray,
                    HeightRequest = 1,
                };
                topstack.Children.Add(hr);

                ColumnDefinition column31 = new ColumnDefinition();
                ColumnDefinition column32 = new ColumnDefinition();

                StackLayout FC = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                };

                column31.Width = new GridLength(5, GridUnitType.Star);
                column32.Width = new GridLength(5, GridUnitType.Star);

                Grid Fcgrid = new Grid()
                {
                    ColumnDefinitions = { column31, column32 },
                };


                Label Consignor = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                };
                Consignor.SetBinding(Label.TextProperty, new Binding("Consignor", stringFormat: "Consignor -{0}"));
                Fcgrid.Children.Add(Consignor, 0, 0);

                Label Consignee = new Label
                {
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Margin = new Thickness(0, 0, 0, 0)
                };

                Consignee.SetBinding(Label.TextProperty, new Binding("Consignee", stringFormat: "Consignee -{0}"));

                Fcgrid.Children.Add(Consignee, 1, 0);

                FC.Children.Add(Fcgrid);

                topstack.Children.Add(FC);

                BoxView hrd = new BoxView()
                {
                    BackgroundColor = Color.LightGray,
                    HeightRequest = 1,
                };
                topstack.Children.Add(hrd);
                ColumnDefinition column41 = new ColumnDefinition();
                ColumnDefinition column42 = new ColumnDefinition();
                ColumnDefinition column43 = new ColumnDefinition();

                StackLayout QWA = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                };

                column41.Width = new GridLength(2, GridUnitType.Star);
                column42.Width = new GridLength(4, GridUnitType.Star);
                column43.Width = new GridLength(4, GridUnitType.Star);
                Grid Qwagrid = new Grid()
                {
                    ColumnDefinitions = { column41, column42, column43 },
                };

                Label Quantity = new Label
                {
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                };
                Quantity.SetDynamicResource(VisualElement.StyleProperty, "NormalTitleStyle");

                Quantity.SetBinding(Label.TextProperty, new Binding("Quantity", stringFormat: "Qty :{0}"));

                Qwagrid.Children.Add(Quantity, 0, 0);

                Label Weight = new Label
                {
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                };
                Weight.SetDynamicResource(VisualElement.StyleProperty, "NormalTitleStyle");
                Weight.SetBinding(Label.TextProperty, new Binding("Weight", stringFormat: "Wgt.:{0}"));
                Qwagrid.Children.Add(Weight, 1, 0);

                Label Amount = new Label
                {
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                };
                Amount.SetDynamicResource(VisualElement.StyleProperty, "NormalTitleStyle");

                Amount.SetBinding(Label.TextProperty, new Binding("Amount", stringFormat: "Amt.:{0}"));

                Qwagrid.Children.Add(Amount, 2, 0);

                QWA.Children.Add(Qwagrid);

                topstack.Children.Add(QWA);

                BoxView hrq = new BoxView()
                {
                    BackgroundColor = Color.LightGray,
                    HeightRequest = 1,
                };
                topstack.Children.Add(hrq);

                ColumnDefinition column51 = new ColumnDefinition();
                ColumnDefinition column52 = new ColumnDefinition();

                column51.Width = new GridLength(1, GridUnitType.Star);
                column52.Width = new GridLength(1, GridUnitType.Star);

                StackLayout statusstack = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                };

                Grid statusgrid = new Grid()
                {
                    ColumnDefinitions = { column51, column52 },
                };

                Button status = new Button
                {
                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Button)),
                    HeightRequest = 35,
                    MinimumHeightRequest = 20,
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                };


                status.SetBinding(Button.TextProperty, new Binding("DocStatus"));
                status.BackgroundColor = Color.Navy;
                status.HorizontalOptions = LayoutOptions.StartAndExpand;
                status.VerticalOptions = LayoutOptions.Center;
                status.TextColor = Color.White;

                statusgrid.Children.Add(status, 0, 0);
                Grid.SetColumnSpan(status, 2);

                Button paytype = new Button
                {
                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Button)),
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    HeightRequest = 35,
                    MinimumHeightRequest = 20,
                };
                paytype.SetBinding(Button.TextProperty, new Binding("PayType"));
                paytype.BackgroundColor = Color.Navy;
                paytype.HorizontalOptions = LayoutOptions.EndAndExpand;
                paytype.VerticalOptions = LayoutOptions.Center;
                paytype.TextColor = Color.White;

                statusgrid.Children.Add(paytype, 1, 0);
                Grid.SetColumnSpan(paytype, 2);

                statusstack.Children.Add(statusgrid);

                topstack.Children.Add(statusstack);

                return new ViewCell { View = new Frame
                {
                    BorderColor = Color.Green,
                    HasShadow = true,
                    Margin = new Thickness(0, 5, 0, 5),
                    CornerRadius = 5,
                    Padding = new Thickness(5, 5, 5, 5),
                    Content = topstack
                }
                }; }
        }
    }
}
