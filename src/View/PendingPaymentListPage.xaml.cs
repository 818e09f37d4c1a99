/*
 * Code-behind for a page that lists pending payments through a view model bound on construction
 * and reloaded each time the page appears. A branch search calls the REST service directly and
 * replaces the list's items with the results, showing a status label when none come back. Cancel
 * clears the search and rebinds the list to the view model's collection.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Booking_Delivery_App.ViewModel;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Newtonsoft.Json;
using Booking_Delivery_App.Interfaces;

namespace Booking_Delivery_App.View
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class PendingPaymentListPage : ContentPage
  {
    PendingPaymentViewModel viewModel;

    public PendingPaymentListPage()
    {
      InitializeComponent();
      // The status label stays hidden until a search returns an empty list.
      status.IsVisible = false;
      BindingContext = viewModel = new PendingPaymentViewModel(Navigation);

    }

    async void BranchSearch_Clicked(object sender, EventArgs e)
    {

      List<PendingData> oPending = new List<PendingData>();
      // Blank or whitespace-only text skips the service call and reloads the unfiltered view-model
      // list instead.
      if (!string.IsNullOrWhiteSpace(SearchText.Text))
      {
        PendingData pendingData = new PendingData();
        pendingData.ClientCode = App.Company.ClientCode;
        pendingData.Type = "Pending";
        pendingData.PageNo = 0;
        pendingData.Branch = SearchText.Text;

        DependencyService.Get<IHud>().Show("Loading...");
        RestService restservice = new RestService();
        apiDataOutWrap res = await restservice.GetPendingData(pendingData);

        // A non-positive Result dismisses the loading indicator and leaves the list and status
        // unchanged.
        if (res.Result > 0)
        {
          // Results bypass the view model, so cancel must rebind ItemsSource afterwards.
          oPending = JsonConvert.DeserializeObject<List<PendingData>>(res.dataOutPacket[0]);
          PendingList.ItemsSource = oPending;

          DependencyService.Get<IHud>().Dismiss();

          if (oPending.Count == 0)
          {
            status.IsVisible = true;
          }
          else
          {
            // The count is only updated for non-empty results, so an empty search keeps the
            // previous count text.
            this.viewModel.count = "Count :" + oPending.Count.ToString();
            status.IsVisible = false;
          }
        }
        else
        {
          DependencyService.Get<IHud>().Dismiss();
        }
      }
      else
      {
        viewModel.LoadPendingList();
        status.IsVisible = false;
      }
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      this.viewModel.LoadPendingList();
    }

    void cancel_Clicked(object sender, EventArgs e)
    {
      this.SearchText.Text = null;
      status.Text = null;
      viewModel.LoadPendingList();
      PendingList.ItemsSource = viewModel.PendingDataList;
    }

    void PendingList_ItemTapped(object sender, ItemTappedEventArgs e)
    {
      // Clearing the selection keeps no row selected after a tap.
      PendingList.SelectedItem = null;
    }
  }
}
