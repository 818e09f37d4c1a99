/*
 * Shows the transaction list and lets the user search it by vehicle number, optionally together
 * with a date. The view model is created once in the constructor and reloads the full list
 * whenever the page appears and after a cancel. A search instead fetches matches through
 * RestService and assigns them straight to the list's ItemsSource, showing the status label when
 * nothing matches. Tapping a row or pressing New opens TransactionPage, and the New button works
 * only for Data Entry users.
 */
using System;
using System.Collections.Generic;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionListDataPage : ContentPage
    {
        /// <summary>
        /// Same instance as BindingContext, so handlers can use it without casting.
        /// </summary>
        TransactionListDataViewModel viewModel;
        public TransactionListDataPage()
        {
            InitializeComponent();
            // Hidden until a search returns no rows.
            status.IsVisible = false;
            BindingContext = viewModel = new TransactionListDataViewModel(Navigation);
            // Any other user type keeps the button on screen but blank and disabled, so it cannot
            // start a new transaction.
            if (App.Login.UserType == "Data Entry")
            {
                New.Text = "New";
            }
            else
            {
                New.Text = "";
                New.IsEnabled = false;
            }
          
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            var viewModel = BindingContext as TransactionListDataViewModel;
            // Runs on every appearance, including the return from TransactionPage.
            viewModel.LoadTransactionList();
        }
        async void TransactionList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection lets the same row be tapped again.
            TransactionList.SelectedItem = null;
            var transaction = e.Item as MasterAccountResponse;
            // Items that are not MasterAccountResponse are ignored.
            if (transaction != null)
            {
                await Navigation.PushAsync(new View.TransactionPage(transaction));
            }
        }

        private void cancel_Clicked(object sender, EventArgs e)
        {
            SearchText.Text = null;
            status.Text = null;
            viewModel.LoadTransactionList();
            // Search assigns its own list to ItemsSource, so this points the list back at the view
            // model's collection.
            TransactionList.ItemsSource = viewModel.TransactionList;
        }

        private async void New_Clicked(object sender, EventArgs e)
        {
            // Opens TransactionPage with no existing transaction.
            await Navigation.PushAsync(new View.TransactionPage(null));
        }

        private async void Search_Clicked(object sender, EventArgs e)
        {
            List<MasterAccountResponse> transactions = new List<MasterAccountResponse>();
            // With the date option on, the request carries both the date and the search text,
            // which may be empty.
            if (viewModel.IsDateChecked)
            {
                var date = viewModel.Date;
                if (date != null)
                {
                    var AccData = new MasterAccount();
                    AccData.ClientCode = App.Company.ClientCode;
                    AccData.User = App.Login.Id.ToString();
                    AccData.PageNo = 0;
                    AccData.Created_by = App.Login.Id.ToString();
                    AccData.VehicleNo = new ObjectReference();
                    AccData.VehicleNo.Text = SearchText.Text;
                    AccData.DateTime = viewModel.Date;
                    DependencyService.Get<Interfaces.IHud>().Show("Loading...");
                    RestService restservice = new RestService();
                    // The HUD is dismissed in both branches below.
                    apiDataOutWrap res = await restservice.TransactionListData(AccData);
                    // A positive Result means the first dataOutPacket entry holds the rows as a
                    // JSON array. An empty array still shows the status label.
                    if (res.Result > 0)
                    {
                        transactions = JsonConvert.DeserializeObject<List<MasterAccountResponse>>(res.dataOutPacket[0]);
                        TransactionList.ItemsSource = transactions;
                        DependencyService.Get<Interfaces.IHud>().Dismiss();
                        if (transactions.Count == 0)
                        {
                            status.IsVisible = true;
                        }
                        else
                        {
                            status.IsVisible = false;
                        }                      
                    }                   
                    else
                    {
                        // Any non-positive Result is shown as an empty list with the status label
                        // visible.
                        TransactionList.ItemsSource = transactions;
                        DependencyService.Get<Interfaces.IHud>().Dismiss();
                        status.IsVisible = true;
                    }
                }
                else
                {
                    // With no date, the search falls back to the full list.
                    viewModel.LoadTransactionList();
                    status.IsVisible = false;
                }
            }
            else
            {
                // Without the date option, a search runs only when the text has non-whitespace
                // characters.
                if (!string.IsNullOrWhiteSpace(SearchText.Text))
                {
                    var AccData = new MasterAccount();
                    AccData.ClientCode = App.Company.ClientCode;
                    AccData.PageNo = 0;
                    AccData.User = App.Login.Id.ToString();
                    AccData.Created_by = App.Login.Id.ToString();
                    AccData.VehicleNo = new ObjectReference();
                    AccData.VehicleNo.Text = SearchText.Text;
                    // DateTime.MinValue is sent in place of a date for a text-only search.
                    AccData.DateTime = DateTime.MinValue;
                    DependencyService.Get<Interfaces.IHud>().Show("Loading...");
                    RestService restservice = new RestService();
                    apiDataOutWrap res = await restservice.TransactionListData(AccData);
                    if (res.Result > 0)
                    {
                        transactions = JsonConvert.DeserializeObject<List<MasterAccountResponse>>(res.dataOutPacket[0]);
                        TransactionList.ItemsSource = transactions;
                        DependencyService.Get<Interfaces.IHud>().Dismiss();
                        if (transactions.Count == 0)
                        {
                            status.IsVisible = true;
                        }
                        else
                        {
                            status.IsVisible = false;
                        }                       
                    }          
                    else
                    {
                        TransactionList.ItemsSource = transactions;
                        DependencyService.Get<Interfaces.IHud>().Dismiss();
                        status.IsVisible = true;
                    }
                }
                else
                {
                    // Blank text leaves nothing to search for, so the full list is reloaded and
                    // the status label is hidden.
                    viewModel.LoadTransactionList();
                    status.IsVisible = false;
                }
            }          
        }
    }
}
