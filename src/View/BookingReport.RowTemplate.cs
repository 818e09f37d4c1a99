/*
 * Builds, in code, one card-style cell for the booking report list. The cell is a framed vertical
 * stack of five bands: document number and date, from and to branch, consignor and consignee, the
 * three totals, and the status and pay type buttons. Thin gray lines separate the bands. Every
 * visible value comes from a binding by property name against the cell's BindingContext, so the
 * cell keeps no data of its own. Labels use Medium font on tablets and Small elsewhere.
 */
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

            /// <summary>
            /// Each call creates a fresh control tree and returns it as a ViewCell, so no control
            /// is shared between rows. The order of the topstack.Children.Add calls is the
            /// top-to-bottom order of the bands on screen. Moving a band means moving both its Add
            /// call and the divider added after it.
            /// </summary>
            public object LoadDataTemplate()
            {
                ColumnDefinition docNoColumn = new ColumnDefinition();
                ColumnDefinition dateColumn = new ColumnDefinition();

                // Star widths only matter as a ratio. With 3 and 3 the grid splits in half, so a
                // 300-unit-wide row gives 150 to the number and 150 to the date.
                docNoColumn.Width = new GridLength(3, GridUnitType.Star);
                dateColumn.Width = new GridLength(3, GridUnitType.Star);

                // The idiom check is evaluated once per created cell, so every label in the row
                // follows the device type. The same ternary is repeated for each label below, and
                // changing the size rule means changing every copy.
                Label Lr_id = new Label
                {
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.Navy,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                };
                // The style is looked up by the key "NormalTitleStyle" in the resources and tracks
                // later changes to that resource. Properties set directly in the initializer
                // above, such as TextColor and FontSize, take precedence over the style's setters.
                Lr_id.SetDynamicResource(VisualElement.StyleProperty, "NormalTitleStyle");
                // The path "Lr_id" is resolved on the row's item. For a value of 42 the label
                // shows " Doc No. 42", with the leading space coming from the format string.
                Lr_id.SetBinding(Label.TextProperty, new Binding("Lr_id", stringFormat: " Doc No. {0}"));

                Grid topgrid = new Grid
                {
                    RowSpacing = 5,
                    ColumnDefinitions = { docNoColumn, dateColumn },
                };

                // The Add(view, left, top) overload places the label at column 0, row 0.
                topgrid.Children.Add(Lr_id, 0, 0);

                Label creationDate = new Label
                {
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                };
                // The format "dd/MM/yy" applies only when the bound value is a date type,
                // producing day/month/two-digit-year. A value that is already a string is shown as
                // is, after "Date - ".
                creationDate.SetBinding(Label.TextProperty, new Binding("CreationDate", stringFormat: "Date - {0:dd/MM/yy}"));

                topgrid.Children.Add(creationDate, 1, 0);

                // topstack is the single content of the Frame returned at the end. Its 3-unit
                // padding on every side keeps the bands off the frame's inner edge.
                StackLayout topstack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(3, 3, 3, 3),//3px around
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.StartAndExpand,

                };

                topstack.Children.Add(topgrid);
                // A 1-unit-high box with no width request fills the vertical stack's width,
                // drawing a horizontal divider under the header band.
                BoxView headerLine = new BoxView()
                {
                    BackgroundColor = Color.LightGray,
                    HeightRequest = 1,
                };
                topstack.Children.Add(headerLine);

                ColumnDefinition fromBranchColumn = new ColumnDefinition();
                ColumnDefinition toBranchColumn = new ColumnDefinition();

                StackLayout branchStack = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                };

                // Weights 5 and 5 give the same even split as the header's 3 and 3. The
                // from-branch label sits in the left half and the to-branch label in the right
                // half.
                fromBranchColumn.Width = new GridLength(5, GridUnitType.Star);
                toBranchColumn.Width = new GridLength(5, GridUnitType.Star);

                Grid branchGrid = new Grid()
                {
                    ColumnDefinitions = { fromBranchColumn, toBranchColumn },
                };


                Label fromBranch = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                };
                // The format adds no space after the dash, so a branch value "X" shows as
                // "FromBranch -X".
                fromBranch.SetBinding(Label.TextProperty, new Binding("FromBranch", stringFormat: "FromBranch -{0}"));
                branchGrid.Children.Add(fromBranch, 0, 0);

                Label toBranch = new Label
                {
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                };

                // EndAndExpand on this label pushes it to the right edge of its column, mirroring
                // the start-aligned from-branch label.
                toBranch.SetBinding(Label.TextProperty, new Binding("ToBranch", stringFormat: "ToBranch -{0}"));

                branchGrid.Children.Add(toBranch, 1, 0);

                branchStack.Children.Add(branchGrid);

                topstack.Children.Add(branchStack);

                BoxView branchLine = new BoxView()
                {
                    BackgroundColor = Color.LightGray,
                    HeightRequest = 1,
                };
                topstack.Children.Add(branchLine);

                ColumnDefinition consignorColumn = new ColumnDefinition();
                ColumnDefinition consigneeColumn = new ColumnDefinition();

                StackLayout partyStack = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                };

                // The party band repeats the branch band's layout: two equal columns, with the
                // consignor aligned left and the consignee aligned right.
                consignorColumn.Width = new GridLength(5, GridUnitType.Star);
                consigneeColumn.Width = new GridLength(5, GridUnitType.Star);

                Grid partyGrid = new Grid()
                {
                    ColumnDefinitions = { consignorColumn, consigneeColumn },
                };


                Label Consignor = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                };
                Consignor.SetBinding(Label.TextProperty, new Binding("Consignor", stringFormat: "Consignor -{0}"));
                partyGrid.Children.Add(Consignor, 0, 0);

                Label Consignee = new Label
                {
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Margin = new Thickness(0, 0, 0, 0)
                };

                // For a consignee value "Y" the label reads "Consignee -Y". An unset or missing
                // property leaves only the binding's result without a value.
                Consignee.SetBinding(Label.TextProperty, new Binding("Consignee", stringFormat: "Consignee -{0}"));

                partyGrid.Children.Add(Consignee, 1, 0);

                partyStack.Children.Add(partyGrid);

                topstack.Children.Add(partyStack);

                BoxView partyLine = new BoxView()
                {
                    BackgroundColor = Color.LightGray,
                    HeightRequest = 1,
                };
                topstack.Children.Add(partyLine);
                ColumnDefinition qtyColumn = new ColumnDefinition();
                ColumnDefinition weightColumn = new ColumnDefinition();
                ColumnDefinition amountColumn = new ColumnDefinition();

                StackLayout totalsStack = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                };

                // Weights 2:4:4 divide the width into ten parts, so quantity gets 20% and weight
                // and amount get 40% each. On a 300-unit row that is 60, 120 and 120.
                qtyColumn.Width = new GridLength(2, GridUnitType.Star);
                weightColumn.Width = new GridLength(4, GridUnitType.Star);
                amountColumn.Width = new GridLength(4, GridUnitType.Star);
                Grid totalsGrid = new Grid()
                {
                    ColumnDefinitions = { qtyColumn, weightColumn, amountColumn },
                };

                Label Quantity = new Label
                {
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                };
                // Quantity, Weight and Amount all take "NormalTitleStyle", which the branch and
                // party labels do not. The totals band is styled like the document number rather
                // than like the middle bands.
                Quantity.SetDynamicResource(VisualElement.StyleProperty, "NormalTitleStyle");

                // The formats here and below have no space after the colon, so a quantity of 3
                // shows as "Qty :3".
                Quantity.SetBinding(Label.TextProperty, new Binding("Quantity", stringFormat: "Qty :{0}"));

                totalsGrid.Children.Add(Quantity, 0, 0);

                Label Weight = new Label
                {
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                };
                Weight.SetDynamicResource(VisualElement.StyleProperty, "NormalTitleStyle");
                Weight.SetBinding(Label.TextProperty, new Binding("Weight", stringFormat: "Wgt.:{0}"));
                totalsGrid.Children.Add(Weight, 1, 0);

                Label Amount = new Label
                {
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                };
                Amount.SetDynamicResource(VisualElement.StyleProperty, "NormalTitleStyle");

                // The value is inserted with no numeric format specifier, so it appears in its
                // default string form after "Amt.:".
                Amount.SetBinding(Label.TextProperty, new Binding("Amount", stringFormat: "Amt.:{0}"));

                totalsGrid.Children.Add(Amount, 2, 0);

                totalsStack.Children.Add(totalsGrid);

                topstack.Children.Add(totalsStack);

                BoxView totalsLine = new BoxView()
                {
                    BackgroundColor = Color.LightGray,
                    HeightRequest = 1,
                };
                topstack.Children.Add(totalsLine);

                ColumnDefinition statusColumn = new ColumnDefinition();
                ColumnDefinition payTypeColumn = new ColumnDefinition();

                // The two status columns share the width equally with weights 1 and 1.
                statusColumn.Width = new GridLength(1, GridUnitType.Star);
                payTypeColumn.Width = new GridLength(1, GridUnitType.Star);

                StackLayout statusstack = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                };

                Grid statusgrid = new Grid()
                {
                    ColumnDefinitions = { statusColumn, payTypeColumn },
                };

                // The button shows the bound "DocStatus" text with no format string. It is laid
                // out at a fixed 35-unit height request with no padding, so the bands stay
                // compact.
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
                // Spanning both columns lets the status button lay out across the whole band. Its
                // Start alignment keeps it at the left while the pay type button, aligned End,
                // sits at the right.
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

                // The Frame supplies the green border, shadow and 5-unit corner radius. Its 5-unit
                // top and bottom margin leaves a 10-unit gap between consecutive cards in the
                // list.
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
