/*
 * Loads delivery records from a REST service and exposes them to a page as an infinitely scrolling
 * list. The constructor builds the collection with a load-more callback that requests later pages,
 * then calls GetDeliveryLrList to fetch page zero. RefreshCommand clears the list and repeats that
 * first fetch. Both paths build the same request fields, switching on whether the login password
 * equals "DriverLogin", and both store the reported total in MaxRecords, which caps further
 * paging.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.View;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace Booking_Delivery_App.ViewModel
{
    public class DeliveryPageViewModel:BaseViewModel
    {

        public INavigation Navigation { get; set; }
        /// <summary>
        /// Used only to turn the loaded item count into a page index; with 30 items loaded, page =
        /// 30 / 10 = 3.
        /// </summary>
        private const int PageSize = 10;
        /// <summary>
        /// Starts at 100 and is overwritten with the server's total after every fetch;
        /// OnCanLoadMore compares the loaded count against it.
        /// </summary>
        private int MaxRecords = 100;
        private string _delcount;
        private string _search;
        /// <summary>
        /// Public backing field for LrHeadList; the constructor replaces this initial instance
        /// through the private setter.
        /// </summary>
        public InfiniteScrollCollection<DeliveryLrData> lrHeadList = new InfiniteScrollCollection<DeliveryLrData>();
      
        /// <summary>
        /// Shared scratch result that the load-more callback and GetDeliveryLrList both overwrite,
        /// so its contents reflect whichever fetch finished last.
        /// </summary>
        PagingResult<DeliveryLrData> lrlists = new PagingResult<DeliveryLrData>();

        bool _isVisibleStatus;
        bool _nodataIsVisible;
        bool _lblVisible;
        bool _DelAddressVisible;
        bool _isBusy;
        
        bool _isRefreshing = false;

        public DeliveryPageViewModel(INavigation navigation) {

            this.Navigation = navigation;

          
            LrHeadList = new InfiniteScrollCollection<DeliveryLrData>() {
               
                OnLoadMore = async () =>
                {
                    // load the next page  
                    IsBusy = true;
                    
                    RestService restService = new RestService();
                    // Integer division, so a partial last page repeats its index: 25 loaded items
                    // gives page 2 again.
                    int page = LrHeadList.Count / PageSize;

                    Dictionary<string, string> values;
                    // Driver logins send Type "DriverLogin", the mobile number and a blank branch;
                    // all others send the selected branch id and an empty Type and contact number.
                    if (App.Login.Password != "DriverLogin")
                    {
                        // The delivery address and its label are shown only for driver logins.
                        lblDelAddressVisible = false;
                        DelAddressVisible = false;
                        values = new Dictionary<string, string> {
                        { "LrId", "%"},
                        {"Type",""},
                        { "Apk_Version", VersionTracking.CurrentVersion},
                        {"Contactno","" },
                        { "SelectedBranch", App.SelectedBranch.Id.ToString()},
                        {"LoginId",App.Login.Id.ToString()},
                        { "pageno", page.ToString()},
                        { "ClientCode", App.Company.ClientCode}
                    };
                    }
                    else
                    {
                        lblDelAddressVisible = true;
                        DelAddressVisible = true;
                        values = new Dictionary<string, string> {
                        { "LrId", "%"},
                        {"Type","DriverLogin"},
                         {"Apk_Version", VersionTracking.CurrentVersion},
                        {"Contactno",App.Login.MobileNo },
                        { "SelectedBranch", ""},
                        {"LoginId",App.Login.Id.ToString()},
                        { "pageno", page.ToString()},
                        { "ClientCode", App.Company.ClientCode}
                    };
                    }

                   
                    var result = await restService.GetDeliveryLrData(values);
                    // Only the first element of dataOutPacket is parsed, as a JSON array of
                    // records.
                    lrlists.LrLists = JsonConvert.DeserializeObject<List<DeliveryLrData>>(result.dataOutPacket[0].ToString());
                    int count = 0;
                    // Keeps the TotalCount of the last item; an empty page leaves count at 0, so
                    // MaxRecords becomes 0 and no further loads are allowed.
                    foreach (DeliveryLrData l in this.lrlists.LrLists)
                    {

                        count = l.TotalCount;
                    }
                    lrlists.TotalCount = count;

                    MaxRecords = lrlists.TotalCount;
                    IsBusy = false;
                    // These records are what the collection appends after the current items.
                    return lrlists.LrLists;
                },

                OnCanLoadMore = () =>
                {
                    // Paging is switched off while any search text is present, whatever the loaded
                    // count.
                    if (string.IsNullOrEmpty(SearchText))
                    {
                        return LrHeadList.Count < MaxRecords;
                    }
                    else{
                        return false;
                    }
                }

            };


            GetDeliveryLrList();


        }
        
        /// <summary>
        /// Declared async void, so the constructor and RefreshCommand start it without awaiting; it
        /// always requests page 0 and replaces the list contents.
        /// </summary>
        public async void GetDeliveryLrList()
        {
            List<DeliveryLrData> oLrList = new List<DeliveryLrData>();
            Dictionary<string, string> values;
            if (App.Login.Password != "DriverLogin")
            {
                lblDelAddressVisible = false;
                DelAddressVisible = false;
                values = new Dictionary<string, string>
                {
                    { "LrId", "%"},
                    {"Type",""},
                    { "Apk_Version", VersionTracking.CurrentVersion },
                    {"Contactno","" },
                    { "SelectedBranch", App.SelectedBranch.Id.ToString()},
                    {"LoginId",App.Login.Id.ToString()},
                    { "pageno", "0"},
                    { "ClientCode", App.Company.ClientCode}
                };
            }
            else
            {
                lblDelAddressVisible = true;
                DelAddressVisible = true;
                values = new Dictionary<string, string>
                {
                    { "LrId", "%"},
                    {"Type","DriverLogin"},
                     {"Contactno",App.Login.MobileNo},
                     { "Apk_Version", VersionTracking.CurrentVersion},
                    { "SelectedBranch", ""},
                    {"LoginId",App.Login.Id.ToString()},
                    { "pageno", "0"},
                    { "ClientCode", App.Company.ClientCode}
                };
            }

            // The loading overlay stays up across the request and any alerts, and is dismissed
            // after either branch.
            DependencyService.Get<IHud>().Show("Loading...");

            RestService restservice = new RestService();
            var result = await restservice.GetDeliveryLrData(values);
            // A Result of 0 or less is handled as an outdated app: the user is alerted, stored
            // preferences are cleared and the registration page is pushed.
            if (result.Result > 0)
            {
                lrlists.LrLists = JsonConvert.DeserializeObject<List<DeliveryLrData>>(result.dataOutPacket[0].ToString());
               
                int count = 0;
                foreach (DeliveryLrData l in this.lrlists.LrLists)
                {
                   
                    count = l.TotalCount;
                }
                    lrlists.TotalCount = count;
               
                // With 42 records the list is replaced by the first page and the label reads
                // "Count :42".
                if (lrlists.TotalCount> 0)
                {

                    MaxRecords = lrlists.TotalCount;
                    LrHeadList.Clear();
                    LrHeadList.AddRange(lrlists.LrLists);
                    DeliveryEntriescount = "Count :" + lrlists.TotalCount.ToString();
                   
                


                }
                else
                {
                    // no records
                    LrHeadList.Clear(); DeliveryEntriescount = "Count :" + lrlists.TotalCount;
                    // The list is already cleared and the label shows "Count :0" before this alert
                    // appears.
                    await Application.Current.MainPage.DisplayAlert("Alert", "No Data Found!!", "OK");

                }

            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Alert", "A new version is available.Please update!!!!", "OK");
                Preferences.Clear();

                await this.Navigation.PushAsync(new RegisterUser());
            }

            DependencyService.Get<IHud>().Dismiss();
            // Ends the pull-to-refresh indicator that RefreshCommand turned on; it is also reset
            // after the initial load.
            IsRefreshing = false;
        }

        public string DeliveryEntriescount
        {
            get => _delcount;
            set
            {
                _delcount = value; OnPropertyChanged("DeliveryEntriescount");
            }
        }

        /// <summary>
        /// Setting this only raises the change notification; its sole effect here is disabling
        /// load-more while it is non-empty.
        /// </summary>
        public string SearchText {
            get => _search;
            set
            {
                _search = value;
                OnPropertyChanged("SearchText");

            }
        }
        public InfiniteScrollCollection<DeliveryLrData> LrHeadList
        {
            get => lrHeadList;
            // Private, so only the constructor swaps the collection; refreshes clear and refill
            // the same instance.
            private set => SetProperty(ref lrHeadList, value);
        }

        public bool IsVisibleStatus
        {
            get => _isVisibleStatus;
            set
            {
                _isVisibleStatus = value;
                OnPropertyChanged("IsVisibleStatus");
            }
        }

        public bool NodataIsVisible
        {
            get => _nodataIsVisible;
            set
            {
                _nodataIsVisible = value;
                OnPropertyChanged("NodataIsVisible");
            }
        }
        
        public bool lblDelAddressVisible
        { 
            get => _lblVisible;
            set
            {
                _lblVisible = value;
                OnPropertyChanged("lblDelAddressVisible");
            }
        } 
        
        
        public bool DelAddressVisible
        { 
            get => _DelAddressVisible;
            set
            {
                _DelAddressVisible = value;
                OnPropertyChanged("DelAddressVisible");
            }
        }
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }


        public ICommand RefreshCommand
        {
            get
            {
                // A new Command is built on every read of the property.
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    // The list is emptied before the reload, so it stays empty if the fetch
                    // reports an outdated version.
                    LrHeadList.Clear();
                    GetDeliveryLrList();
                });
            }
        }

        /// <summary>
        /// Raised true and false only around the load-more callback, not around the first-page
        /// fetch.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

       
    }
}
