/*
 * Lists pending payment entries for the company and lets the user accept or reject one, all
 * through RestService.GetPendingData, with the request's Type choosing the action. LoadPendingList
 * fetches page 0 with Type "Pending" and replaces the list. The collection's OnLoadMore callback
 * fetches later pages while scrolling, and OnCanLoadMore stops it while a search text is set or
 * once the list reaches MaxRecords. The accept and reject commands send a Type "Update" request
 * with the chosen status for the tapped item. After a successful update, DataUpdate reloads the
 * first page so the list shows the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using static Booking_Delivery_App.Model.GridCallList;

namespace Booking_Delivery_App.ViewModel
{
    public class PendingPaymentViewModel : BaseViewModel
    {
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Rows per server page, used to derive the page number from the current list length.
        /// </summary>
        const int PageSize = 10;
        /// <summary>
        /// Load limit for scrolling; it is 200 until a response replaces it with the server's total
        /// count.
        /// </summary>
        int MaxRecords = 200;
        public InfiniteScrollCollection<PendingData> pendingDataList = new InfiniteScrollCollection<PendingData>();
        /// <summary>
        /// Shared scratch result that every page load overwrites.
        /// </summary>
        PagingResult<PendingData> pendinglists = new PagingResult<PendingData>();
        bool _isRefreshing = false;
        private InfiniteScrollCollection<PendingData> _pending;
        private bool _isBusy;
        private string _count,_search;
        public PendingPaymentViewModel(INavigation navigation)
        {
            Navigation = navigation;
            PendingDataList = new InfiniteScrollCollection<PendingData>
            {
                OnLoadMore = async () =>
                {
                    IsBusy = true;
                    var pendingData = new PendingData();
                    pendingData.ClientCode = App.Company.ClientCode;
                    pendingData.Type = "Pending";
                    // Zero-based page from rows shown: 30 rows over PageSize 10 asks for page 3.
                    pendingData.PageNo = PendingDataList.Count / PageSize;
                    var restservice = new RestService();
                    var result = await restservice.GetPendingData(pendingData);
                    // The first output packet holds the page as JSON text, which is deserialized
                    // into PendingData rows.
                    pendinglists.LrLists = JsonConvert.DeserializeObject<List<PendingData>>(result.dataOutPacket[0].ToString());
                    int count = 0;
                    // Each row carries the overall total; the last row's value wins, and an empty
                    // page gives 0, which halts further loading.
                    foreach (PendingData l in pendinglists.LrLists)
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
                    // While a search text is entered, scrolling never loads more pages; with an
                    // empty search it loads until the list holds the reported total.
                    if (string.IsNullOrEmpty(SearchText))
                    {

                        return PendingDataList.Count < MaxRecords;
                    }
                    else
                    {
                        return false;
                    }

                }
            };
            // The first page is requested from the constructor.
            LoadPendingList();
        }
        

        /// <summary>
        /// Loads page 0 and replaces the list contents; if Result is not positive, the list is kept
        /// as it is and only the overlay is dismissed.
        /// </summary>
        public async void LoadPendingList()
        {
            var pendingData = new PendingData();
            pendingData.ClientCode = App.Company.ClientCode;
            pendingData.Type = "Pending";
            pendingData.PageNo = 0;
            
            DependencyService.Get<IHud>().Show("Loading...");
            var restservice = new RestService();
            var result = await restservice.GetPendingData(pendingData);
            if (result.Result > 0)
            {
                pendinglists.LrLists = JsonConvert.DeserializeObject<List<PendingData>>(result.dataOutPacket[0].ToString());
                int totalcount = 0;
                foreach (PendingData l in pendinglists.LrLists)
                {
                    totalcount = l.TotalCount;
                }
                pendinglists.TotalCount = totalcount;
                if (pendinglists.TotalCount > 0)
                {
                    // MaxRecords takes the fresh total so scrolling resumes from this first page.
                    MaxRecords = pendinglists.TotalCount;
                    // Clearing before AddRange makes a reload replace rows instead of appending
                    // them.
                    PendingDataList.Clear();
                    PendingDataList.AddRange(pendinglists.LrLists);
                    count = "Count :" + pendinglists.TotalCount;
                }
                else
                {
                    // With no rows the list is emptied before the alert, so the screen shows
                    // nothing behind it.
                    PendingDataList.Clear();
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", "No Data Found!!", "OK");
                }
            }
            DependencyService.Get<IHud>().Dismiss();
        }
        /// <summary>
        /// Each access builds a new Command; its parameter is the tapped row, and anything that is
        /// not a PendingData is ignored.
        /// </summary>
        public Command AcceptStatusClick
        {
            get
            {
                return new Command(async (e) =>
                {
                    var selectedItem = e as PendingData;
                    if (selectedItem != null)
                    {
                        // A fresh request carries only the company, the row Id and the status, not
                        // the whole row.
                        var pendingData = new PendingData();
                        pendingData.ClientCode = App.Company.ClientCode;
                        pendingData.Type = "Update";
                        pendingData.Id = selectedItem.Id;
                        pendingData.Status = "Accept";
                        DataUpdate(pendingData);
                    }
                });
            }
        }
        /// <summary>
        /// Mirrors AcceptStatusClick, sending the status "Reject" for the tapped row instead.
        /// </summary>
        public Command RejectStatusClick
        {
            get
            {
                return new Command((e) =>
                {
                    var selectedItem = e as PendingData;
                    if (selectedItem != null)
                    {
                        var pendingData = new PendingData();
                        pendingData.ClientCode = App.Company.ClientCode;
                        pendingData.Type = "Update";
                        pendingData.Id = selectedItem.Id;
                        pendingData.Status = "Reject";
                        DataUpdate(pendingData);
                    }
                });
            }
        }
        /// <summary>
        /// Sends the update through the same endpoint used for listing. On a positive Result it
        /// confirms with an alert such as "Accept Status updated!" and then reloads page 0. A
        /// non-positive Result shows no message and leaves the list unchanged.
        /// </summary>
        private async void DataUpdate(PendingData pendingData)
        {
            DependencyService.Get<IHud>().Show("Loading...");
            var restservice = new RestService();
            var result = await restservice.GetPendingData(pendingData);
            if (result.Result > 0)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", pendingData.Status + " Status updated!", "Ok");
                // Reloading from page 0 replaces the list so the updated row's new state is shown.
                LoadPendingList();
            }
            DependencyService.Get<IHud>().Dismiss();
        }
        public InfiniteScrollCollection<PendingData> PendingDataList
        {
            get
            {
                return _pending;
            }
            set
            {
                // Null assignments are ignored, so the bound list stays set.
                if (value != null)
                {
                    _pending = value;
                    OnPropertyChanged("PendingDataList");
                }
            }
        }
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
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
        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
            set
            {

                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }
        public string SearchText
        {
            get
            {
                return _search;
            }
            set
            {
                _search = value;
                OnPropertyChanged("SearchText");
            }
        }
        public ICommand RefreshCommand
        {
            get
            {
                // LoadPendingList is not awaited, so IsRefreshing returns to false once the load
                // first yields rather than when the rows arrive.
                return new Command(async () =>

                {
                    IsRefreshing = true;
                    LoadPendingList();
                    IsRefreshing = false;
                 
                });
            }
        }
    }
}
