/*
 * Lists TS settlement entries through the view model and opens a settlement detail page from a row
 * tap, a tap gesture, a search match or a QR scan. Each detail path sends form values, including
 * the company client code and page number 0, to RestService. It then turns the first dataOutPacket
 * element into TSSettlement rows and pushes TSSettelemenPage with them. Searching replaces the
 * view model's LrHeadList, while appearing or cancelling reloads it. Scanned labels build up in
 * ScanListdata for the life of the page, so duplicate checks and delivered quantities cover every
 * scan made on it.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TSSettelementListPage : ContentPage
    {
        /// <summary>
        /// Rebuilt from ScanListdata after each new scan and used only as the source for grouping
        /// the scanned labels.
        /// </summary>
        public ObservableCollection<LHS> LHSlist { get; set; }
        /// <summary>
        /// Every distinct label scanned on this page instance. It is never cleared, so scanning a
        /// label a second time is reported as already added.
        /// </summary>
        List<LHS> ScanListdata = new List<LHS>();
        public TSSettelementListPage()
        {
            InitializeComponent();
            // The view model gets this page's Navigation along with the page's bindings.
            BindingContext = new TSSettelementListViewModel(Navigation);

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            var vm = BindingContext as TSSettelementListViewModel;
            // Refetches the list each time the page is shown, including when returning from a
            // pushed detail or scanner page.
            vm.GetTSSettelementList();
        }
        private void cancel_Clicked(object sender, EventArgs e)
        {
            var vm = BindingContext as TSSettelementListViewModel;
            // Clears the search box and hides the empty-result message before the full list is
            // loaded again.
            SearchText.Text = null;
            status.Text = null;
            vm.GetTSSettelementList();

        }
        private async void GC_Tapped(object sender, EventArgs e)
        {
            List<TSSettlement> settlements = new List<TSSettlement>();
            var tappedEvent = e as TappedEventArgs;
            // The tap gesture's parameter carries the row's TSSettlement, and only its LrNo is
            // sent.
            TSSettlement _tsdata = tappedEvent.Parameter as TSSettlement;
            var values = new Dictionary<string, string>
                        {
                             { "LrNo",_tsdata.LrNo },
                             {"PageNo","0" },
                             { "ClientCode", App.Company.ClientCode },

                        };

            DependencyService.Get<IHud>().Show("Loading...");
            RestService restservice = new RestService();
            var res = await restservice.GetTSDetailData(values); 
            // The first dataOutPacket element holds the JSON array of detail rows for this LR
            // number.
            settlements = JsonConvert.DeserializeObject<List<TSSettlement>>(res.dataOutPacket[0]);
            DependencyService.Get<IHud>().Dismiss();
            await Navigation.PushAsync(new Booking_Delivery_App.View.TSSettelemenPage(settlements));
        }
        private async void TSSearch_Clicked(object sender, EventArgs e)
        {
            var vm = BindingContext as TSSettelementListViewModel;
            PagingResult<TSSettlement> lrlists = new PagingResult<TSSettlement>();
            var count = 0;
            // A blank or whitespace-only search goes to the else branch, which reloads the full
            // list instead of querying.
            if (!string.IsNullOrWhiteSpace(SearchText.Text))
            {

               var oLrList = new List<TSSettlement>();
               var values = new Dictionary<string, string>
                        {
                             { "LRNo", SearchText.Text },
                             { "LoginId", App.Login.Id.ToString() },
                             {"Contactno", App.Login.MobileNo},
                             { "pageno", "0" },
                             { "ClientCode", App.Company.ClientCode },
                        };

                    DependencyService.Get<IHud>().Show("Loading...");
                    RestService restservice = new RestService();
                    var res = await restservice.GetTSListData(values);

                    if (res.Result > 0)
                    {
                        lrlists.LrLists = JsonConvert.DeserializeObject<List<TSSettlement>>(res.dataOutPacket[0].ToString());

                        // A row is kept when its LrNo contains the search text anywhere, since
                        // Contains already covers the prefix and suffix cases. For example, "123"
                        // keeps "A1234".
                        var searchdata = from oh in lrlists.LrLists
                                         where oh.LrNo.Contains(SearchText.Text) || oh.LrNo.StartsWith(SearchText.Text) || oh.LrNo.EndsWith(SearchText.Text)
                                         select oh;

                    if (searchdata.Any())
                        {
                            // count ends as the TotalCount of the last matching row, but the label
                            // below shows the number of matches instead.
                            foreach (TSSettlement l in searchdata)
                            {
                                count = l.TotalCount;
                            }
                            vm.LrHeadList.Clear();
                            vm.LrHeadList.AddRange(searchdata);
                            vm.TSEntriescount = "Count :" + searchdata.Count().ToString();
                        }
                        else
                        {

                            // With no match, every row the service returned is shown, and the
                            // label shows the last row's TotalCount, or 0 when nothing came back.
                            foreach (TSSettlement l in lrlists.LrLists)
                            {
                                count = l.TotalCount;
                            }
                            vm.LrHeadList.Clear();
                            vm.LrHeadList.AddRange(lrlists.LrLists);
                            vm.TSEntriescount = "Count :" + count.ToString();
                        }
                        lrlists.TotalCount = count;
                        if (lrlists.TotalCount < 0)
                        {
                            await Application.Current.MainPage.DisplayAlert("Alert", " No Data Found!!", "OK");
                        }
                        DependencyService.Get<IHud>().Dismiss();
                        // The status message is visible only when the displayed list ends up
                        // empty.
                        if (vm.LrHeadList.Count == 0)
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
                        // A non-positive Result leaves the current list as it was and only hides
                        // the loader.
                        DependencyService.Get<IHud>().Dismiss();
                    }

            }
            else
            {
                vm.GetTSSettelementList();
                status.IsVisible = false;

            }
        }
        private async void TSScan_Clicked(object sender, EventArgs e)
        {
            ZXingScannerPage scan = new ZXingScannerPage();
            await Navigation.PushAsync(scan);
             // The handler is attached after the scanner page is pushed. Each button press creates
             // a new scanner page with its own handler.
             scan.OnScanResult += (result) =>
             {
                 // Stopping the scanner keeps one QR code from raising more results while the
                 // scanner page is being popped.
                 scan.IsScanning = false;
                 Device.BeginInvokeOnMainThread(async () =>
                 {
                     await Navigation.PopAsync();
                     // Backslashes are stripped so escaped JSON in the QR text parses. Text that
                     // is not LHS JSON leaves _lrdata null, and an Itemid of "0" is also ignored,
                     // in both cases without a message.
                     LHS _lrdata = null; try { _lrdata = JsonConvert.DeserializeObject<LHS>(result.Text.Replace(@"\", "")); } catch (JsonException) { }
                     if (_lrdata != null && _lrdata.Itemid != "0")
                     {
                         // A label counts as already scanned when both its Itemid and its Lrid
                         // match an earlier scan.
                         bool containsItem = ScanListdata.Any(item => item.Itemid == _lrdata.Itemid && item.Lrid==_lrdata.Lrid);
                         if (!containsItem)
                         {
                             ScanListdata.Add(_lrdata);
                             LHSlist = new ObservableCollection<LHS>(ScanListdata);
                             // Labels that share LrRowid, Lrid, GDMToBranch and Qty form one
                             // group, and ScannedQty is the number of labels in it. For example,
                             // two labels of LR X with equal keys give ScannedQty 2.
                             List<LHS> LHSLists = LHSlist.GroupBy(s => new { s.LrRowid, s.Lrid, s.GDMToBranch,s.Qty })
                                         .Select(g => new LHS
                                         {
                                             LrRowid = g.Key.LrRowid,
                                             Lrid = g.Key.Lrid,
                                             Qty = g.Key.Qty,
                                             GDMToBranch = g.Key.GDMToBranch,
                                             ScannedQty = g.Count()

                                         }).ToList();
                             // The scanned Lrid is sent as LrNo, and the returned rows are later
                             // matched on LrNo equal to that Lrid.
                             var values = new Dictionary<string, string>
                        {
                             { "LrNo",_lrdata.Lrid },
                             {"PageNo","0" },
                             { "ClientCode", App.Company.ClientCode },

                        };
                            RestService restservice = new RestService();
                            var res = await restservice.GetTSDetailData(values);
                            List<TSSettlement> settlements = res.Result > 0 ? JsonConvert.DeserializeObject<List<TSSettlement>>(res.dataOutPacket[0]) : new List<TSSettlement>();
                            if (settlements.Any())
                            {
                                // If labels for this Lrid fall into several groups, only the first
                                // group's count is used. The label was just added, so at least one
                                // group exists.
                                String delqty = LHSLists.Where(x => x.Lrid == _lrdata.Lrid).Select(x => x.ScannedQty).FirstOrDefault().ToString();
                                settlements.Where(c => c.LrNo == _lrdata.Lrid).ToList().ForEach(cc => cc.DelQty = delqty);
                                // When no detail rows come back, nothing is shown, yet the label
                                // remains in ScanListdata.
                                await Navigation.PushAsync(new Booking_Delivery_App.View.TSSettelemenPage(settlements));
                            }
                         }
                         else
                         {
                             // Shown for a repeat of a label already in ScanListdata. No request
                             // is sent.
                             await Application.Current.MainPage.DisplayAlert("Alert", " Ops! Already added!", "OK");

                         }
                     }
               });
             };

        }
        private async void TSList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            List<TSSettlement> tsEntities = new List<TSSettlement>();
            SearchText.Text = "";
            // Clearing SelectedItem lets the same row be tapped again after returning.
            TSList.SelectedItem = null;
            TSSettlement _tsdata = e.Item as TSSettlement;
            SearchText.Text = "";
            var values = new Dictionary<string, string>
                        {
                             { "LrNo",_tsdata.LrNo },
                             {"PageNo","0" },
                             { "ClientCode", App.Company.ClientCode },

                        };
            DependencyService.Get<IHud>().Show("Loading...");
            RestService restservice = new RestService();
            var res = await restservice.GetTSDetailData(values);
            // A non-positive Result means no detail is available, so the loader is hidden and no
            // page is pushed.
            if (res.Result <= 0)
            {
                DependencyService.Get<IHud>().Dismiss();
                return;
            }
            tsEntities = JsonConvert.DeserializeObject<List<TSSettlement>>(res.dataOutPacket[0]);
            DependencyService.Get<IHud>().Dismiss();
            await Navigation.PushAsync(new Booking_Delivery_App.View.TSSettelemenPage(tsEntities));
        }
    }
}
