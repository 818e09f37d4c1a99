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
           
            BindingContext= new PickupReqListData(Navigation);
        }
        async void PickupCloseList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            PickupCloseList.SelectedItem = null;
            var closelists = e.Item as PickupRequest;
            if (closelists != null)
            {
                await Navigation.PushAsync(new PickupRequestPage(closelists));
            }
        }
        protected override void OnAppearing()
            {
                base.OnAppearing();
                PickupReqListData readmodel = (PickupReqListData)this.BindingContext;
                if (Title == "Close List") readmodel.GetCloseList(); else readmodel.GetOpenList();
            }

        async void PickupOpenList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            PickupOpenList.SelectedItem = null;
            var openlists = e.Item as PickupRequest;
            if (openlists != null)
            {
                await Navigation.PushAsync(new PickupRequestPage(openlists));
            }
        }

        void TabbedPage_CurrentPageChanged(object sender, EventArgs e)
        {
            TabbedPage tabbedPage = (TabbedPage)sender;
            this.Title = tabbedPage.CurrentPage.Title;
            if (this.Title == "Close List")
            {
                PickupReqListData readmodel = (PickupReqListData)this.BindingContext;
                readmodel.GetCloseList();
            }
            else ((PickupReqListData)this.BindingContext).GetOpenList();
        }
        async void New_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PickupRequestPage(null));

        }
    }
}
