/*
 * Shows LAR entries for the logged-in user and selected branch as an infinite-scroll list fetched
 * through GetLARData. The constructor replaces LARHeadList with a collection whose OnLoadMore
 * fetches the next page and whose OnCanLoadMore allows paging while no search text is set and
 * fewer than MaxRecords rows are loaded; it then calls GetLARList to load page 0. Both requests
 * send the same LHSNo, LoginBranch, LoginId and ClientCode values and differ only in PageNo. Each
 * load copies the server's total into MaxRecords and the count text.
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
    public class LARListViewModel : BaseViewModel
    {
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Paging cap before the first response; after each load it holds the server total.
        /// </summary>
        private int MaxRecords = 100;
        /// <summary>
        /// Rows per page, used to turn the loaded row count into the PageNo sent to the server.
        /// </summary>
        const int PageSize = 10;

        /// <summary>
        /// Backing field for LARHeadList; its initial collection has no paging callbacks and is
        /// replaced in the constructor.
        /// </summary>
        public InfiniteScrollCollection<LAREntity> larHeadList = new InfiniteScrollCollection<LAREntity>();

        public InfiniteScrollCollection<LAREntity> LARHeadList
        {
            get
            {
                return larHeadList;
            }
            // The private setter goes through SetProperty, so only this class can swap the
            // collection, and bindings are notified when it does.
            private set
            {
                SetProperty(ref larHeadList, value);
            }
        }
        /// <summary>
        /// Reused by both loaders to hold the latest page and the total read from it.
        /// </summary>
        PagingResult<LAREntity> lrlists = new PagingResult<LAREntity>();

        /// <summary>
        /// Text of the form "Count :N", where N is the server total rather than the rows loaded so
        /// far.
        /// </summary>
        private string _entriesCount;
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
        string _search;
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

        private bool _isVisibleStatus = false;
        public bool IsVisibleStatus
        {
            get
            {
                return _isVisibleStatus;
            }
            set
            {
                _isVisibleStatus = value;
                OnPropertyChanged("IsVisibleStatus");
            }
        }
        private bool _nodataIsVisible = false;
        public bool NodataIsVisible
        {
            get
            {
                return _nodataIsVisible;
            }
            set
            {
                _nodataIsVisible = value;
                OnPropertyChanged("NodataIsVisible");
            }
        }
        private bool _isRefreshing = false;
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
        /// <summary>
        /// Clears the rows before reloading, so the list starts again from page 0.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    LARHeadList.Clear();
                    GetLARList();
                    IsRefreshing = false;
                });
            }
        }


        bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
        public LARListViewModel(INavigation navigation)
        {
            Navigation = navigation;

            LARHeadList = new InfiniteScrollCollection<LAREntity>()
            {
                OnLoadMore = async () =>
                {
                    // Fetches the page after the rows already loaded; 20 rows request page 2, and
                    // 25 rows request page 2 again because the division truncates.
                    IsBusy = true;
                    var restService = new RestService();
                    int page = LARHeadList.Count / PageSize;
                    Dictionary<string, string> values = new Dictionary<string, string>()
                    {
                        { "LHSNo", "" },
                       { "LoginBranch", App.SelectedBranch.Id.ToString() },
                       { "LoginId", App.Login.Id.ToString() },
                       { "PageNo", page.ToString() },
                       { "ClientCode", App.Company.ClientCode }
                    };
                    var result = await restService.GetLARData(values);
                    lrlists.LrLists = JsonConvert.DeserializeObject<List<LAREntity>>(result.dataOutPacket[0].ToString());
                    int count = 0;
                    // Keeps the last row's TotalCount; an empty page yields 0, which sets
                    // MaxRecords to 0 and ends paging.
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
                    // Paging is allowed only with an empty SearchText and fewer loaded rows than
                    // MaxRecords; once a search text is set, no more pages are fetched.
                    if (string.IsNullOrEmpty(SearchText))
                    {
                        return LARHeadList.Count < MaxRecords;
                    }
                    return false;
                }
            };
            GetLARList();
        }
        /// <summary>
        /// Loads page 0 behind the loading HUD and replaces the list; a non-positive Result leaves
        /// the rows, the count text and MaxRecords unchanged, and the HUD is dismissed in every
        /// case.
        /// </summary>
        public async void GetLARList()
        {
            Dictionary<string, string> values = new Dictionary<string, string>()
            {
                { "LHSNo", "" },
                       { "LoginBranch", App.SelectedBranch.Id.ToString() },
                       { "LoginId", App.Login.Id.ToString() },
                       { "PageNo","0"},
                       { "ClientCode", App.Company.ClientCode }
            };
            DependencyService.Get<IHud>().Show("Loading...");
            var restservice = new RestService();
            var result = await restservice.GetLARData(values);
            if (result.Result > 0)
            {
                lrlists.LrLists = JsonConvert.DeserializeObject<List<LAREntity>>(result.dataOutPacket[0].ToString());
                int count = 0;
                foreach (var l in lrlists.LrLists)
                {
                    count = l.TotalCount;
                }
                lrlists.TotalCount = count;
                // A positive total resets MaxRecords and replaces the rows; a zero total clears
                // them, sets "Count :0" and alerts the user.
                if (lrlists.TotalCount > 0)
                {
                    MaxRecords = lrlists.TotalCount;
                    LARHeadList.Clear();
                    LARHeadList.AddRange(lrlists.LrLists);
                    Entriescount = "Count :" + lrlists.TotalCount.ToString();
                }
                else
                {
                    LARHeadList.Clear(); Entriescount = "Count :0";
                    await Application.Current.MainPage.DisplayAlert("Alert", "No Data Found!!", "OK");
                }
            }
            DependencyService.Get<IHud>().Dismiss();
        }
    }
}
