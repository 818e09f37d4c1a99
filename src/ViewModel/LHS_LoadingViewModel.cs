/*
 * Backs a paged list of LHS entries for the selected branch, fetched from GetLHSData ten at a
 * time. GetLHSList loads page 0, replaces the list, sets the count label and alerts when the total
 * is zero. The infinite-scroll collection then fetches later pages, numbered as rows held divided
 * by PageSize. It stops when search text is set or the rows reach MaxRecords. Each response's last
 * row supplies the total that becomes MaxRecords.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace Booking_Delivery_App.ViewModel
{
    public class LHS_LoadingViewModel : BaseViewModel
    {
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Limit for loading more rows until the first response replaces it with the server's
        /// total.
        /// </summary>
        private int MaxRecords = 100;
        const int PageSize = 10;

        /// <summary>
        /// Writing this public field directly raises no change notification; only the property
        /// setter does.
        /// </summary>
        public InfiniteScrollCollection<LAREntity> lhsHeadList = new InfiniteScrollCollection<LAREntity>();

        public InfiniteScrollCollection<LAREntity> LHSHeadList
        {
            get => lhsHeadList;
            // SetProperty raises the change only when a different collection is assigned.
            private set => SetProperty(ref lhsHeadList, value);
        }
        PagingResult<LAREntity> lrlists = new PagingResult<LAREntity>();

        private string _entriesCount;
        public string Entriescount
        {
            get => _entriesCount;
            set
            {
                _entriesCount = value;
                OnPropertyChanged("Entriescount");
            }
        }
        string _search;
        public string SearchText
        {
            get => _search;
            set
            {
                _search = value;
                OnPropertyChanged("SearchText");
            }
        }
        private bool _nodataIsVisible = false;
        public bool NodataIsVisible
        {
            get => _nodataIsVisible;
            set
            {
                _nodataIsVisible = value;
                OnPropertyChanged("NodataIsVisible");
            }
        }
        private bool _isRefreshing = false;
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
                // Clear empties the list before the reload. Because GetLHSList is async void,
                // IsRefreshing is set back to false before the response arrives.
                return new Command(() =>
                {
                    IsRefreshing = true;
                    LHSHeadList.Clear();
                    GetLHSList();
                    IsRefreshing = false;
                });
            }
        }
        bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public LHS_LoadingViewModel(INavigation navigation)
        {
            Navigation = navigation;

            LHSHeadList = new InfiniteScrollCollection<LAREntity>()
            {
                OnLoadMore = async () =>
                {
                    IsBusy = true;
                    var restService = new RestService();
                    // Example: with 20 rows held, 20 / 10 asks for page 2.
                    int page = LHSHeadList.Count / PageSize;
                    var result = await restService.GetLHSData(ListValues(page));
                    // The response's first packet is parsed as this page's JSON array of entries.
                    lrlists.LrLists = JsonConvert.DeserializeObject<List<LAREntity>>(result.dataOutPacket[0].ToString());
                    int count = 0;
                    // The last row's TotalCount wins; an empty page leaves 0, which sets
                    // MaxRecords to 0 and stops further loading until the next reload.
                    foreach (var l in lrlists.LrLists)
                    {
                        count = l.TotalCount;
                    }
                    lrlists.TotalCount = count;
                    MaxRecords = lrlists.TotalCount;
                    IsBusy = false;
                    return lrlists.LrLists;
                },
                OnCanLoadMore = () =>
                {
                    // Paging is off while search text is set.
                    if (string.IsNullOrEmpty(SearchText))
                    {
                        return LHSHeadList.Count < MaxRecords;
                    }
                    return false;
                }
            };
        }

        /// <summary>
        /// Reads App.SelectedBranch, so a branch must be chosen before any page loads; GDMNo is
        /// always sent empty.
        /// </summary>
        Dictionary<string, string> ListValues(int page)
        {
            return new Dictionary<string, string>()
            {
                { "GDMNo", "" },
                { "PageNo", page.ToString() },
                { "LoginBranch", App.SelectedBranch.Id.ToString() },
                { "ClientCode", App.Company.ClientCode }
            };
        }

        public async void GetLHSList()
        {
            DependencyService.Get<IHud>().Show("Loading...");
            var restservice = new RestService();
            var result = await restservice.GetLHSData(ListValues(0));
            // When Result is zero or less, the list, the count and MaxRecords are left unchanged
            // and only the HUD is dismissed.
            if (result.Result > 0)
            {
                lrlists.LrLists = JsonConvert.DeserializeObject<List<LAREntity>>(result.dataOutPacket[0].ToString());
                int count = 0;
                foreach (var l in lrlists.LrLists)
                {
                    count = l.TotalCount;
                }
                lrlists.TotalCount = count;
                MaxRecords = lrlists.TotalCount;
                LHSHeadList.Clear();
                LHSHeadList.AddRange(lrlists.LrLists);
                Entriescount = "Count :" + lrlists.TotalCount.ToString();
                // A zero total shows an alert while the HUD is still up; the HUD is dismissed
                // after the alert closes.
                if (lrlists.TotalCount == 0)
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "No Data Found!!", "OK");
                }
            }
            DependencyService.Get<IHud>().Dismiss();
        }
    }
}
