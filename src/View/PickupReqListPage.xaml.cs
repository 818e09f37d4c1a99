/*
 * Shows pickup requests on two tabs, an open list and a close list, through a view model set as
 * the binding context in the constructor. Each time the page appears or the tab changes, the list
 * matching the current title is reloaded. Tapping a row, or the New button, pushes a request page.
 */
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickupReqListPage : TabbedPage
    {
        public PickupReqListPage()
        {
            InitializeComponent();
           
            // OnAppearing and the tab handler cast BindingContext back to this type, so setting
            // another type would make them throw.
            BindingContext= new PickupReqListData(Navigation);
        }
        async void PickupCloseList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clears the highlight so the tapped row isn't left selected after returning.
            PickupCloseList.SelectedItem = null;
            var request = e.Item as PickupRequest;
            if (request != null)
            {
                await Navigation.PushAsync(new PickupRequestPage(request));
            }
        }
        protected override void OnAppearing()
            {
                base.OnAppearing();
                PickupReqListData viewModel = (PickupReqListData)this.BindingContext;
                // Title only becomes a tab's title after a tab change; until then any title other
                // than "Close List" loads the open list.
                if (Title == "Close List") viewModel.GetCloseList(); else viewModel.GetOpenList();
            }

        async void PickupOpenList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            PickupOpenList.SelectedItem = null;
            var request = e.Item as PickupRequest;
            if (request != null)
            {
                await Navigation.PushAsync(new PickupRequestPage(request));
            }
        }

        void TabbedPage_CurrentPageChanged(object sender, EventArgs e)
        {
            TabbedPage tabbedPage = (TabbedPage)sender;
            // Copying the tab title here is what OnAppearing later reads to pick the list.
            this.Title = tabbedPage.CurrentPage.Title;
            if (this.Title == "Close List")
            {
                PickupReqListData viewModel = (PickupReqListData)this.BindingContext;
                viewModel.GetCloseList();
            }
            else ((PickupReqListData)this.BindingContext).GetOpenList();
        }
        async void New_Clicked(object sender, EventArgs e)
        {
            // Passes null rather than a tapped request, unlike the row handlers.
            await Navigation.PushAsync(new PickupRequestPage(null));

        }
    }
}
