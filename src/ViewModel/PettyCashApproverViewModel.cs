/*
 * Shows petty cash vouchers pending approval for the selected department, branch, user and company
 * within a date range. LoadCashApproverList fetches page 0 and replaces the list, and the
 * collection's OnLoadMore callback fetches later pages while scrolling. Both send the same string
 * dictionary through RestService.GetPettyCashData, differing only in PageNo. Each returned row
 * carries one charge head and amount alongside its voucher fields, and both paths group rows into
 * one CashApprover per voucher with the charges collected in LrCharges. MaxRecords, reset from
 * each response's total, and SearchText decide in OnCanLoadMore whether scrolling may fetch more.
 * The refresh spinner stays on until LoadCashApproverList finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.View;
using Microcharts;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using static Booking_Delivery_App.Model.GridCallList;

namespace Booking_Delivery_App.ViewModel
{
    public class PettyCashApproverViewModel : BaseViewModel
    {
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Vouchers per page; the page number is the grouped voucher count divided by this, not the
        /// raw row count.
        /// </summary>
        const int PageSize = 25;
        /// <summary>
        /// Scroll limit of 500 until a response replaces it with the server's total.
        /// </summary>
        int MaxRecords = 500;
        public InfiniteScrollCollection<CashApprover> bookingDataList = new InfiniteScrollCollection<CashApprover>();
        PagingResult<CashApprover> bookinglists = new PagingResult<CashApprover>();
        bool _isRefreshing = false;
        private string _entriesCount;
        private bool _isVisibleStatus;
        private bool _nodataIsVisible;
        private string _search;
        private InfiniteScrollCollection<CashApprover> _pettyCashApproverList;
        private bool _isBusy;
        /// <summary>
        /// From date starts at a fixed value set in code and To date at today, so the first load
        /// covers everything from that start onward.
        /// </summary>
        private DateTime _fromDate = new DateTime(2021,1,1);
        private DateTime _toDate = DateTime.Today;
        private DateTime _fromMiminumDate;
        private DateTime _toMiminumDate;
        private List<PettyChargeHead> _PettyChargeHeadList;

        public PettyCashApproverViewModel(INavigation navigation)
        {
            Navigation = navigation;
            PettyCashApproverList = new InfiniteScrollCollection<CashApprover>
            {
                OnLoadMore = async () =>
                {
                    IsBusy = true;
                    // Keys are the request fields sent to the service; the dates go through
                    // DateTime.ToString(), so their text follows the device's current culture.
                    Dictionary<string, string> values = new Dictionary<string, string>()
                    {
                        { "TabChoice","PENDING_FOR_APPROVE"},
                        { "OPR","1"},
                        { "FromDate",FromDate.ToString() },
                        { "ToDate", ToDate.ToString() },
                        { "Dept_Id",App.SelectedDepartment.Id.ToString()},
                        {"BranchId",App.SelectedBranch.Id.ToString()},
                        {"LoginId",App.Login.Id.ToString()},
                        {"ClientCode",App.Company.ClientCode},
                        {"PageNo",(PettyCashApproverList.Count / PageSize).ToString()}
                    };
                    var restservice = new RestService();
                    var resp = await restservice.GetPettyCashData(values);
                    bookinglists.LrLists = JsonConvert.DeserializeObject<List<CashApprover>>(resp.dataOutPacket[0].ToString());
                    // Rows sharing all voucher fields collapse into one CashApprover, and its
                    // LrCharges gathers the charge head and amount from every row on the page with
                    // the same Id. For example, three rows for Id 7 with charges of 100, 50 and 20
                    // become one voucher with three LrCharges entries.
                    List<CashApprover> vouchers = bookinglists.LrLists.GroupBy(a =>
                             new { a.Id, a.DocketNo, a.Customer, a.VoucherDate, a.Remark, a.Status, a.PettyCashPerson, a.TotalAmount, a.TotalCount })
                              .Select(g => new CashApprover() { Id = g.Key.Id, DocketNo = g.Key.DocketNo, Customer = g.Key.Customer, VoucherDate = g.Key.VoucherDate, Remark = g.Key.Remark, Status = g.Key.Status, PettyCashPerson = g.Key.PettyCashPerson, TotalAmount = g.Key.TotalAmount, TotalCount = g.Key.TotalCount, LrCharges = bookinglists.LrLists.Where(b => b.Id == g.Key.Id).Select(b => new PettyChargeHead { Amount = b.ChargeAmount, ChargeText = b.ChargeHead }).ToList() })
                              .ToList();

                    int count = 0;
                    // Every voucher carries the overall total; the last one's value is kept, and
                    // an empty page leaves 0, which stops further loading.
                    foreach (CashApprover l in vouchers)
                    {
                        count = l.TotalCount;
                    }
                    bookinglists.TotalCount = count;
                    MaxRecords = bookinglists.TotalCount;
                    IsBusy = false;
                    // Returns the grouped vouchers, which the collection appends after the ones
                    // already shown.
                    return vouchers;
                },
                OnCanLoadMore = () =>
                {
                    // Because && binds tighter than ||, this loads more when SearchText is empty,
                    // or when both dates equal DateTime.MinValue; with search text and a set date,
                    // scrolling stops.
                    if(string.IsNullOrEmpty(SearchText)|| FromDate == DateTime.MinValue && ToDate == DateTime.MinValue)
                    {
                        // For example, 25 vouchers shown of a total of 60 allows another page, and
                        // at 60 it stops.
                        return PettyCashApproverList.Count < MaxRecords;
                    }
                    else
                    {
                        return false;
                    }
                }
            };
            // The first page is requested from the constructor using the default dates.
            LoadCashApproverList();
        }
        /// <summary>
        /// Builds the page-0 request, groups the returned rows into vouchers and replaces the list.
        /// At its end it clears IsRefreshing, which is what ends the spinner started by
        /// RefreshCommand.
        /// </summary>
        public async void LoadCashApproverList()
        {
            var values = new Dictionary<string, string>()
            {
                { "TabChoice","PENDING_FOR_APPROVE"},
                { "OPR","1"},
                { "FromDate",FromDate.ToString() },
                { "ToDate", ToDate.ToString() },
                { "Dept_Id",App.SelectedDepartment.Id.ToString()},
                {"BranchId",App.SelectedBranch.Id.ToString()},
                {"LoginId",App.Login.Id.ToString()},
                {"ClientCode",App.Company.ClientCode},
                {"PageNo","0"}
            };
            // The overlay covers the request and any No Data alert; a non-positive Result skips
            // straight to dismissing it and leaves the list unchanged.
            DependencyService.Get<IHud>().Show("Loading...");
            var restservice = new RestService();
            var resp = await restservice.GetPettyCashData(values);
            if (resp.Result > 0)
            {
                bookinglists.LrLists = JsonConvert.DeserializeObject<List<CashApprover>>(resp.dataOutPacket[0]);
                // Uses the same grouping as OnLoadMore, so first and later pages produce vouchers
                // of the same shape.
                List<CashApprover> vouchers = bookinglists.LrLists.GroupBy(a =>
                             new { a.Id, a.DocketNo, a.Customer, a.VoucherDate, a.Remark, a.Status, a.PettyCashPerson, a.TotalAmount, a.TotalCount })
                              .Select(g => new CashApprover() { Id = g.Key.Id, DocketNo = g.Key.DocketNo, Customer = g.Key.Customer, VoucherDate = g.Key.VoucherDate, Remark = g.Key.Remark, Status = g.Key.Status, PettyCashPerson = g.Key.PettyCashPerson, TotalAmount = g.Key.TotalAmount, TotalCount = g.Key.TotalCount, LrCharges = bookinglists.LrLists.Where(b => b.Id == g.Key.Id).Select(b => new PettyChargeHead { Amount = b.ChargeAmount, ChargeText = b.ChargeHead }).ToList() })
                              .ToList();

                int totalcount = 0;
                foreach (CashApprover l in vouchers)
                {
                    totalcount = l.TotalCount;
                }
                bookinglists.TotalCount = totalcount;
                if (bookinglists.TotalCount > 0)
                {
                    // The fresh total becomes the scroll limit, so later pages load until that
                    // many vouchers are shown.
                    MaxRecords = bookinglists.TotalCount;
                    // Clearing first makes a reload replace the old vouchers rather than append to
                    // them.
                    PettyCashApproverList.Clear();
                    PettyCashApproverList.AddRange(vouchers);
                    Entriescount = "Count :" + bookinglists.TotalCount;
                }
                else
                {
                    PettyCashApproverList.Clear();
                    // The count label is reset along with the emptied list before the alert
                    // appears.
                    Entriescount = "Count :0";
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", "No Data Found!!", "OK");
                }
            }
            DependencyService.Get<IHud>().Dismiss();
            // Runs after Dismiss, so a pull-to-refresh ends only once loading has finished.
            IsRefreshing = false;
        }

        public Command BackClicked
        {
            get
            {
                return new Command(async () =>
                {
                    // Pops this page from the navigation stack that was passed into the
                    // constructor.
                    await Navigation.PopAsync();
                });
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
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>

                {
                    // IsRefreshing is not cleared here; LoadCashApproverList clears it when it
                    // completes.
                    IsRefreshing = true;
                    LoadCashApproverList();

                });
            }
        }
        /// <summary>
        /// Holds display text such as "Count :12", set from the total of the latest first-page
        /// load.
        /// </summary>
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
        public InfiniteScrollCollection<CashApprover> PettyCashApproverList
        {
            get
            {
                return _pettyCashApproverList;
            }
            set
            {
                _pettyCashApproverList = value;
                OnPropertyChanged("PettyCashApproverList");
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
        public DateTime FromDate
        {
            get
            {
                return _fromDate;
            }
            set
            {
                // Equal values return early, so no change notification fires.
                if (_fromDate == value) return;
                _fromDate = value;
                OnPropertyChanged("FromDate");
            }
        }
        public DateTime ToDate
        {
            get
            {
                return _toDate;
            }
            set
            {
                if (_toDate == value) return;
                _toDate = value;
                OnPropertyChanged("ToDate");
            }
        }
        public DateTime FromMiminumDate
        {
            get
            {
                return _fromMiminumDate;
            }
            set
            {
                if (_fromMiminumDate == value) return;
                _fromMiminumDate = value;
                OnPropertyChanged("FromMiminumDate");
            }
        }
        public DateTime ToMiminumDate
        {
            get
            {
                return _toMiminumDate;
            }
            set
            {
                if (_toMiminumDate == value) return;
                _toMiminumDate = value;
                OnPropertyChanged("ToMiminumDate");
            }
        }
        public List<PettyChargeHead> PettyChargeHeadList
        {
            get { return _PettyChargeHeadList; }
            set
            {
                _PettyChargeHeadList = value;
                OnPropertyChanged("PettyChargeHeadList");
            }
        }
    }
}
