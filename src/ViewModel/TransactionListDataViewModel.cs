/*
 * Lists transaction entries whose requested status depends on the logged-in user's role, and lets
 * approvers and accounts users move an entry to its next status. The InfiniteScrollCollection
 * built in the constructor pages through RestService.TransactionListData using the loaded count
 * divided by PageSize. LoadTransactionList fetches page 0 into the same collection. Both write the
 * shared pendinglists and MaxRecords fields that OnCanLoadMore reads. AcceptStatusClick and
 * RejectStatusClick copy a tapped row into a MasterAccount update request and pass it to
 * DataUpdate, which saves it and, on success, reloads page 0. IsApproveVisible is reset by the
 * role check on each list request.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace Booking_Delivery_App.ViewModel
{
    public class TransactionListDataViewModel : BaseViewModel
    {
        public INavigation Navigation { get; set; }
        /// <summary>
        /// MaxRecords starts at 200 and is replaced by the server's total after each response.
        /// PageSize is the number of rows per page used to derive the page index.
        /// </summary>
        int MaxRecords = 200, PageSize = 10;

        /// <summary>
        /// Backing field for TransactionList; it is null until the constructor assigns the scroll
        /// collection.
        /// </summary>
        InfiniteScrollCollection<MasterAccountResponse> _transactionList;

        public InfiniteScrollCollection<MasterAccountResponse> DataList = new InfiniteScrollCollection<MasterAccountResponse>();
        PagingResult<MasterAccountResponse> pendinglists = new PagingResult<MasterAccountResponse>();
        string _entriesCount;
        public TransactionListDataViewModel(INavigation navigation)
        {
            Navigation = navigation;
            // Date defaults to today; this class does not include it in any list request.
            Date = DateTime.Today;

            TransactionList = new InfiniteScrollCollection<MasterAccountResponse>
            {
                OnLoadMore = async () =>
                {
                    IsBusy = true;
                    MasterAccount AccData = new MasterAccount();
                    AccData.ClientCode = App.Company.ClientCode;
                    // In the paging path User is set for every role before the role check, whereas
                    // LoadTransactionList sets it only inside the three matched branches.
                    AccData.User = App.Login.Id.ToString();
                    // The role decides which status is requested. Data Entry and Approver ask for
                    // NewEntry rows, and Data Entry also sends its own id as Created_by. ACCOUNTS
                    // asks for ApproveTransEntry rows. An unmatched role sends no status and
                    // leaves IsApproveVisible unchanged.
                    if (App.Login.UserType == "Data Entry")
                    {
                        AccData.Created_by = App.Login.Id.ToString();
                        AccData.Status = new ObjectReference() { Code = "268436118", Text = "NewEntry" };
                        IsApproveVisible = false;
                    }
                    else if (App.Login.UserType == "Approver")
                    {
                        AccData.Status = new ObjectReference() { Code = "268436118", Text = "NewEntry" };
                        IsApproveVisible = true;
                    }
                    else if (App.Login.UserType == "ACCOUNTS")
                    {
                        AccData.Status = new ObjectReference() { Code = "268436119", Text = "ApproveTransEntry" };
                        IsApproveVisible = true;
                    }

                    // With 40 rows loaded, 40 / 10 requests page 4; 45 rows also gives page 4.
                    AccData.PageNo = TransactionList.Count / PageSize;
                    RestService restservice = new RestService();
                    apiDataOutWrap result = await restservice.TransactionListData(AccData);
                    // A non-positive Result becomes an empty page rather than an error, so the
                    // total below works out to 0.
                    pendinglists.LrLists = result.Result > 0 ? JsonConvert.DeserializeObject<List<MasterAccountResponse>>(result.dataOutPacket[0].ToString()) : new List<MasterAccountResponse>();

                    // The total is the last row's TotalCount. With an empty page it stays 0,
                    // MaxRecords becomes 0, and OnCanLoadMore stops further requests.
                    var count = 0;
                    foreach (var l in pendinglists.LrLists)
                    {
                        count = l.TotalCount;
                    }
                    pendinglists.TotalCount = count;
                    MaxRecords = pendinglists.TotalCount;
                    IsBusy = false;
                    return pendinglists.LrLists;
                },
                OnCanLoadMore = () =>
                {
                    // Search text disables paging. Otherwise rows are requested until the shown
                    // count reaches MaxRecords.
                    if (string.IsNullOrEmpty(SearchText))
                    {
                        return TransactionList.Count < MaxRecords;
                    }
                    else
                    {
                        return false;
                    }
                }
            };
            LoadTransactionList();
        }
        /// <summary>
        /// Declared async void and not awaitable; DataUpdate and RefreshCommand also call it. It
        /// always requests page 0. On a positive Result it replaces the collection, and a zero
        /// total instead clears it, shows Count :0 and raises a No Data Found alert. A non-positive
        /// Result leaves the list as it is.
        /// </summary>
        public async void LoadTransactionList()
        {

            MasterAccount AccData = new MasterAccount();
            AccData.ClientCode = App.Company.ClientCode;
            AccData.PageNo = 0;
            if (App.Login.UserType == "Data Entry")
            {
                AccData.User = App.Login.Id.ToString();
                AccData.Created_by = App.Login.Id.ToString();
                AccData.Status = new ObjectReference() { Code = "268436118", Text = "NewEntry" };
                IsApproveVisible = false;
            }
            else if (App.Login.UserType == "Approver")
            {
                AccData.User = App.Login.Id.ToString();
                AccData.Status = new ObjectReference() { Code = "268436118", Text = "NewEntry" };
                IsApproveVisible = true;
            }
            else if (App.Login.UserType == "ACCOUNTS")
            {
                AccData.User = App.Login.Id.ToString();
                AccData.Status = new ObjectReference() { Code = "268436119", Text = "ApproveTransEntry" };
                IsApproveVisible = true;
            }

            RestService restservice = new RestService();
            apiDataOutWrap resp = await restservice.TransactionListData(AccData);

            if (resp.Result > 0)
            {
                pendinglists.LrLists = JsonConvert.DeserializeObject<List<MasterAccountResponse>>(resp.dataOutPacket[0].ToString());

                var count = 0;
                foreach (var l in pendinglists.LrLists)
                {
                    count = l.TotalCount;
                }
                pendinglists.TotalCount = count;

                if (pendinglists.TotalCount > 0)
                {
                    MaxRecords = pendinglists.TotalCount;
                    TransactionList.Clear();
                    TransactionList.AddRange(pendinglists.LrLists);
                    Entriescount = "Count :" + pendinglists.TotalCount.ToString();
                }
                else
                {
                    TransactionList.Clear();
                    Entriescount = "Count :0";
                    await Application.Current.MainPage.DisplayAlert("Alert", "No Data Found!!", "OK");
                }
            }
            DependencyService.Get<IHud>().Dismiss();

        }
        public InfiniteScrollCollection<MasterAccountResponse> TransactionList
        {
            get { return _transactionList; }
            set
            {
                // Null assignments are dropped, so the property keeps its last non-null
                // collection.
                if (value != null)
                {
                    _transactionList = value;
                    OnPropertyChanged("TransactionList");
                }
            }
        }
        bool _isvisible;
        public string Entriescount
        {
            get
            {
                return _entriesCount;
            }
            set
            {
                _entriesCount = value;
                OnPropertyChanged("Entriescount");
            }
        }
        /// <summary>
        /// Hidden for Data Entry and shown for Approver and ACCOUNTS; it is set again on every list
        /// request.
        /// </summary>
        public bool IsApproveVisible
        {
            get => _isvisible;
            set
            {
                _isvisible = value;
                OnPropertyChanged(nameof(IsApproveVisible));
            }
        }
        DateTime date;
        public DateTime Date
        {
            get
            {
                return date;
            }
            set
            {
                // Assigning the same value returns early and raises no change notification.
                if (date == value) return;
                date = value;
                OnPropertyChanged("Date");
            }
        }
        /// <summary>
        /// Returns a new Command on every read. The parameter must be a MasterAccountResponse, and
        /// anything else is ignored. The row's fields are copied into an Update request keyed by
        /// Rowid. The new status follows the role: Approver moves the entry to ApproveTransEntry
        /// and ACCOUNTS moves it to CloseTransEntry.
        /// </summary>
        public Command AcceptStatusClick
        {
            get
            {
                return new Command((e) =>
                {
                    MasterAccountResponse transaction = e as MasterAccountResponse;
                    if (transaction != null)
                    {
                        MasterAccount pendingData = new MasterAccount();
                        pendingData.ClientCode = App.Company.ClientCode;

                        pendingData.Type = "Update";
                        pendingData.Rowid = transaction.Rowid;
                        // Each reference field is rebuilt from the flat Code and Text pair carried
                        // on the response row.
                        pendingData.VehicleNo = new ObjectReference() { Code = transaction.VehicleNo_Code, Text = transaction.VehicleNo_Text };

                        pendingData.VehicleType = new ObjectReference() { Code = transaction.VehicleType_Code, Text = transaction.VehicleType_Text };

                        pendingData.From_loc = new ObjectReference() { Code = transaction.From_loc_Code, Text = transaction.From_loc_Text };

                        pendingData.To_loc = new ObjectReference() { Code = transaction.To_loc_Code, Text = transaction.To_loc_Text };

                        pendingData.Freight = transaction.Freight;

                        pendingData.Diesel_adv = transaction.Diesel_adv;

                        pendingData.Cash_adv = transaction.Cash_adv;

                        pendingData.Toll_amount = transaction.Toll_amount;

                        pendingData.DateTime = transaction.DateTime;

                        pendingData.Created_by = transaction.Created_by;
                        if (App.Login.UserType == "Approver")
                        {
                            pendingData.Status = new ObjectReference() { Code = "268436119", Text = "ApproveTransEntry" };

                        }
                        else if (App.Login.UserType == "ACCOUNTS")
                        {
                            pendingData.Status = new ObjectReference() { Code = "268436121", Text = "CloseTransEntry" };
                        }

                        DataUpdate(pendingData);
                    }

                });
            }
        }
        /// <summary>
        /// Makes the same copy of the tapped row as AcceptStatusClick, but sets RejectTransEntry as
        /// the status for every role.
        /// </summary>
        public Command RejectStatusClick
        {
            get
            {
                return new Command((e) =>
                {
                    MasterAccountResponse transaction = e as MasterAccountResponse;
                    if (transaction != null)
                    {
                        MasterAccount pendingData = new MasterAccount();
                        pendingData.ClientCode = App.Company.ClientCode;

                        pendingData.Type = "Update";
                        pendingData.Rowid = transaction.Rowid;
                        pendingData.VehicleNo = new ObjectReference() { Code = transaction.VehicleNo_Code, Text = transaction.VehicleNo_Text };

                        pendingData.VehicleType = new ObjectReference() { Code = transaction.VehicleType_Code, Text = transaction.VehicleType_Text };

                        pendingData.From_loc = new ObjectReference() { Code = transaction.From_loc_Code, Text = transaction.From_loc_Text };

                        pendingData.To_loc = new ObjectReference() { Code = transaction.To_loc_Code, Text = transaction.To_loc_Text };

                        pendingData.Freight = transaction.Freight;

                        pendingData.Diesel_adv = transaction.Diesel_adv;

                        pendingData.Cash_adv = transaction.Cash_adv;

                        pendingData.Toll_amount = transaction.Toll_amount;

                        pendingData.DateTime = transaction.DateTime;

                        pendingData.Created_by = transaction.Created_by;

                        pendingData.Status = new ObjectReference() { Code = "268436120", Text = "RejectTransEntry" };

                        DataUpdate(pendingData);
                    }
                });
            }
        }
        bool _isBusy;

        /// <summary>
        /// Shows the overlay, saves through SaveMasterAccount, and treats a positive Rowid in the
        /// reply as success. On success it alerts with the new status text and reloads page 0
        /// through LoadTransactionList. A non-positive Rowid only dismisses the overlay, with no
        /// message.
        /// </summary>
        async void DataUpdate(MasterAccount pendingData)
        {
            DependencyService.Get<IHud>().Show("Loading...");
            RestService restservice = new RestService();
            MasterAccountResponse result = await restservice.SaveMasterAccount(pendingData);

            if (result.Rowid > 0)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", pendingData.Status.Text + " Status updated!", "Ok");

                LoadTransactionList();
            }
            DependencyService.Get<IHud>().Dismiss();
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }
        string _count;
        public string count
        {
            get
            {
                return _count;
            }
            set
            {
                _count = value;
                OnPropertyChanged("count");
            }
        }

        bool _isDate;

        public bool IsDateChecked
        {
            get => _isDate;
            set
            {
                _isDate = value;
                OnPropertyChanged(nameof(IsDateChecked));
            }
        }

        bool _isRefreshing = false;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value; OnPropertyChanged(nameof(IsRefreshing));
            }
        }
        /// <summary>
        /// Reloads page 0 without clearing first; LoadTransactionList replaces the rows itself when
        /// data comes back.
        /// </summary>
        public ICommand RefreshCommand => new Command(
                   async () => {
                       IsRefreshing = true;
                       LoadTransactionList();

                       IsRefreshing = false;
                   });

        string _search;
        public string SearchText
        {
            get { return _search; }
            set
            {
                _search = value;
                OnPropertyChanged("SearchText");
            }
        }

    }
}
