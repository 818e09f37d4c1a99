 /*
  * A page for recording an unloading entry against a loaded sheet: it fetches a new entry number
  * from the server, lists the incoming rows, collects scanned barcodes and posts the result. The
  * constructor starts the number request and, when given existing rows, fills the header fields
  * and the list. Scans collect raw items in ScanListdata, rebuild vm.LARList from them, and
  * regroup them into vm.LRList with per-row counts. Saving groups those lists, checks scanned
  * totals against each row's quantity, and sends _lAREntity through RestService. The page's fields
  * are shared state between these handlers.
  */
 using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using dotMorten.Xamarin.Forms;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LARUnlodingPage : ContentPage
    {
        /// <summary>
        /// Rows passed to the constructor; save reads branch and GDM values from its first element.
        /// </summary>
        private List<LAREntity> _lAR;
        /// <summary>
        /// Record built up across handlers (vehicle choice, number edits) and sent as a whole on
        /// save.
        /// </summary>
        private LAREntity _lAREntity;
        private LrDetailViewModel vm;
        private List<ObjectReference> branchListdata;
        /// <summary>
        /// Raw scanned items, one per distinct Itemid and Lrid pair; the source from which both
        /// view model lists are rebuilt.
        /// </summary>
        private List<LHS> ScanListdata;



        public LARUnlodingPage(List<LAREntity> olarEntity)
        {
            _lAR = new List<LAREntity>();
            _lAREntity = new LAREntity();
            branchListdata = new List<ObjectReference>();
            ScanListdata = new List<LHS>();
            InitializeComponent();


            _lAR = olarEntity;

            // The number request runs on the UI thread without being awaited, so the rest of the
            // constructor finishes first and LARNo is filled in later, or stays empty if the
            // request returns null.
            Device.BeginInvokeOnMainThread(async () => {
            var generatedRecord = await GenerateLARNo();
            if (generatedRecord != null)
            {
                LARNo.Text = generatedRecord.LARNo;


            }
            });
           

            if (_lAR != null)
            {
                try
                {
                    SaveLarEntry.Text = "Update Entry";
                    BindingContext = vm = new LrDetailViewModel(this.Navigation, null);
                    // Header values are taken from the first row only, so all passed rows are
                    // expected to share one sheet and vehicle.
                    LHSNo.Text = _lAR.Select(x => x.LHSNo).FirstOrDefault();
                    VehicleNo.Text = _lAR.Select(x => x.VehicleNo_Text).FirstOrDefault();
                    _lAREntity.VehicleNo_Code = _lAR.Select(x => x.VehicleNo_Code).FirstOrDefault(); _lAREntity.VehicleNo_Text = VehicleNo.Text;
                    vm.LARList = new System.Collections.ObjectModel.ObservableCollection<LHS>();
                    foreach (var item in _lAR)
                    {

                        var larRecord = new LHS();
                        larRecord.GDMToBranch = item.GDMBranch_Text;
                        if (item.GDMBranch_Code != null)
                        {
                            // int.Parse throws on a non-numeric code; the catch below then only
                            // logs it, leaving the list partly built and not bound.
                            larRecord.GDMToBranchCode = int.Parse(item.GDMBranch_Code);
                        }
                        larRecord.LrRowid = item.Lr_RowIds;
                        larRecord.Lrid = item.Lr_Id;
                        larRecord.LrToBranch = item.To_Branch_Text;
                        if (item.To_Branch_Code != null)
                        {
                            larRecord.LrToBranchCode = int.Parse(item.To_Branch_Code);
                        }
                        larRecord.Qty = item.Qty;
                        larRecord.ScannedQty = item.ScannedQty;
                        if (larRecord.LoadingStatus != "Delivered")
                        {
                            // Status is derived by comparing counts: Qty 5 with ScannedQty 5 gives
                            // "Complete", ScannedQty 3 gives "Partial".
                            larRecord.LoadingStatus = item.Qty == item.ScannedQty ? "Complete" : "Partial";

                        }
                        else
                        {
                            larRecord.LoadingStatus = "Delivered";
                        }
                        vm.LARList.Add(larRecord);

                    }
                    LARListData.ItemsSource = vm.LARList;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
            }
            else
            {
                BindingContext = vm = new LrDetailViewModel(this.Navigation, null);
            }
          
        }

        /// <summary>
        /// Posts the branch, user and client code to the server and returns the deserialized reply,
        /// whose LARNo is the new number; returns null after showing an alert on any failure.
        /// </summary>
        public async System.Threading.Tasks.Task<LAREntity> GenerateLARNo()
        {

            Dictionary<string, string> data = new Dictionary<string, string>();

            data.Add("BranchId", App.SelectedBranch.Id.ToString());
            data.Add("LoginUserId", App.Login.Username);
            data.Add("ClientCode", App.Company.ClientCode);

            //Create Final Packet
            apiDataInWrap apiDataIn = new apiDataInWrap();
            apiDataIn.dataInPacket = new List<string>();

            // The request body is an apiDataInWrap whose single packet entry is the dictionary
            // itself serialized as a JSON string.
            apiDataIn.dataInPacket.Add(JsonConvert.SerializeObject(data));

            try
            {
                DependencyService.Get<IHud>().Show("Loading...");
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(App.Company.URL + Constants.GetLARNo);

                string serializedData = JsonConvert.SerializeObject(apiDataIn);
                // Bytes are ASCII-encoded and ContentLength is set from them, so the declared
                // length matches what is written.
                var dataPacket = System.Text.Encoding.ASCII.GetBytes(serializedData);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.ContentLength = dataPacket.Length;
                using (Stream stream = await request.GetRequestStreamAsync())
                {
                    await stream.WriteAsync(dataPacket, 0, dataPacket.Length);
                }
                HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync();

                //Get the response and cast/access it as we need
                var responseString = await new StreamReader(response.GetResponseStream()).ReadToEndAsync();

                //Put the value into our entity

                var lARRefId = JsonConvert.DeserializeObject<LAREntity>(responseString);

                // The busy indicator is dismissed on both the success path and the catch path, so
                // it is not left showing.
                DependencyService.Get<IHud>().Dismiss();

                return lARRefId;
            }
            catch (Exception ex)
            {
                DependencyService.Get<IHud>().Dismiss();
                await Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                return null;
            }



        }

        private async void SaveLarEntry_Clicked(object sender, EventArgs e)
        {

            // Nothing is sent unless both header fields are filled.
            if (ValidateInput())
            {
                _lAREntity.ClientCode = App.Company.ClientCode;
                _lAREntity.User = App.Login.Id.ToString();
                _lAREntity.From_Branch_Code = _lAR.Select(x => x.From_Branch_Code).FirstOrDefault();
                _lAREntity.From_Branch_Text = _lAR.Select(x => x.From_Branch_Text).FirstOrDefault();
                _lAREntity.To_Branch_Code = App.SelectedBranch.Id.ToString();
                _lAREntity.To_Branch_Text = App.SelectedBranch.Name.ToString();
                _lAREntity.BusAcc_Code = App.SelectedCompany.Id.ToString();
                _lAREntity.Dept_Code = App.SelectedDepartment.Id.ToString();
                _lAREntity.LARNo = LARNo.Text;
                _lAREntity.LHSNo = LHSNo.Text;
                _lAREntity.GDM_Rowid = _lAR.Select(x => x.GDM_Rowid).FirstOrDefault();
                _lAREntity.LARList = new List<LHS>();
                _lAREntity.DeliveryList = new List<LHS>();
                // Groups scanned rows per row key; ScannedQty is the number of scanned items in
                // each group, e.g. three items for one Lrid with Qty 3 make one group with
                // ScannedQty 3 and "Complete".
                var lhslist = vm.LARList.GroupBy(l => new { l.LrRowid, l.Lrid, l.GDMToBranch, l.LrToBranch, l.Qty }).Select(g => new LHS { LrRowid = g.Key.LrRowid, Lrid = g.Key.Lrid, Qty = g.Key.Qty, LrToBranch = g.Key.LrToBranch, GDMToBranch = g.Key.GDMToBranch, ScannedQty = g.Count(), LoadingStatus = g.Key.Qty == g.Count() ? "Complete" : "Partial" }).ToList();

                var gdmRowIds = new List<string>();
                // Grouping by GDM_Rowid removes duplicates, so rows sharing a GDM id produce one
                // entry in the comma-joined list.
                var gdmlist = _lAR.GroupBy(l => new { l.GDM_Rowid, }).Select(g => new LAREntity { GDM_Rowid = g.Key.GDM_Rowid, }).ToList();
                foreach (var item in gdmlist)
                {
                    gdmRowIds.Add(item.GDM_Rowid.ToString());
                }
                _lAREntity.GDM_Rowids = string.Join(",", gdmRowIds);
                var lrRowIds = new List<string>();
                foreach (var items in lhslist)
                {
                    // Sums the grouped counts in vm.LRList for this Lrid and compares them to the
                    // expected quantity.
                    var cnt = vm.LRList.Where(u => u.Lrid == items.Lrid).Select(x => x.ScannedQty).Sum();
                    if (cnt > items.Qty)
                    {
                        await Application.Current.MainPage.DisplayAlert("Message", "Exceeds the scan "+items.Lrid+" Qty!", "Ok");
                        // An excess stops the whole save; a shortfall below only shows a message
                        // and the loop carries on.
                        return;

                    }
                    else if (cnt < items.Qty)
                    {

                        await Application.Current.MainPage.DisplayAlert("Message", "Please scan all"+items.Lrid+" Qty!", "Ok");

                    }

                    lrRowIds.Add(items.LrRowid.ToString());
                    var CheckedItemList = vm.LRList.Where(m => m.Lrid == items.Lrid && m.IsChecked == true).ToList();
                    // Only rows the user checked go into DeliveryList, while every row for the
                    // Lrid goes into LARList.
                    _lAREntity.DeliveryList.AddRange(CheckedItemList);
                    var datalist = vm.LRList.Where(l => l.Lrid == items.Lrid).ToList();
                    _lAREntity.LARList.AddRange(datalist);

                }

                _lAREntity.Lr_RowIds = string.Join(",", lrRowIds);

                DependencyService.Get<IHud>().Show("Loading...");
                RestService restservice = new RestService();
                var res = await restservice.SaveLARData(_lAREntity);

                // A positive Result counts as success; the first output packet is then read as the
                // saved record to show its number before leaving the page.
                if (res.Result > 0)
                {
                    DependencyService.Get<IHud>().Dismiss();
                    var data = JsonConvert.DeserializeObject<LAREntity>(res.dataOutPacket[0]);

                    await Application.Current.MainPage.DisplayAlert("Message", data.LARNo+" Saved Sucessfully!", "Ok");

                    await Navigation.PopAsync();
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Message", "Failed to Save", "Ok");
                    DependencyService.Get<IHud>().Dismiss();
                }
            }
        }

        /// <summary>
        /// Checks LHS number, then vehicle number, and reports only the first missing one. The
        /// alerts are not awaited, so the method returns at once.
        /// </summary>
        private bool ValidateInput()
        {
            if (string.IsNullOrEmpty(LHSNo.Text))
            {
                Application.Current.MainPage.DisplayAlert("Message", "Please Enter LHS No!!", "Ok");
                return false;
            }
            else if (string.IsNullOrEmpty(VehicleNo.Text))
            {
                Application.Current.MainPage.DisplayAlert("Message", "Please Enter Vehicle No!!", "Ok");
                return false;
            }
            else
                return true;
        }


        private async void VehicleNo_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            var vm = this.BindingContext as LrDetailViewModel;
            var vehicleNo = (sender as AutoSuggestBox);

            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // Lookups start at three characters; shorter or empty input clears the
                // suggestions. Text set by code rather than typing is ignored.
                if (string.IsNullOrEmpty(vehicleNo.Text) || vehicleNo.Text.Length < 3)
                    VehicleNo.ItemsSource = null;
                else
                {
                    var VehicleNoSuggestions = await vm.GetVehicalLookupData(vehicleNo.Text);

                    VehicleNo.ItemsSource = VehicleNoSuggestions.ToList<ObjectReference>();
                }
            }

        }

        private void VehicleNo_QuerySubmitted(object sender, AutoSuggestBoxQuerySubmittedEventArgs e)
        {
            var vm = this.BindingContext as LrDetailViewModel;

            // Free text without a chosen suggestion leaves the stored vehicle code unchanged.
            if (e.ChosenSuggestion is ObjectReference)
            {
                vm.selectedVehicleNo = e.ChosenSuggestion as ObjectReference;
                _lAREntity.VehicleNo_Code = vm.selectedVehicleNo.Code;
                _lAREntity.VehicleNo_Text = vm.selectedVehicleNo.Text;
            }
        }


        /// <summary>
        /// Opens the scanner and handles each result on the UI thread; the scanner page stays open,
        /// so several items can be scanned in a row.
        /// </summary>
        private async void btnUnload_Clicked(object sender, EventArgs e)
        {
            var scan = new ZXingScannerPage();
            await Navigation.PushAsync(scan);
            scan.OnScanResult += (result) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Text that is not valid JSON leaves data null and falls through to the "scan
                    // correct LR" alert, as does JSON without an Itemid.
                    LHS data = null; try { data = JsonConvert.DeserializeObject<LHS>(result.Text); } catch (JsonException) { }

                    if (!string.IsNullOrEmpty(data?.Itemid))
                    {

                        // A scan is a duplicate when both Itemid and Lrid match an earlier one.
                        bool containsItem = ScanListdata.Any(item => item.Itemid == data.Itemid && item.Lrid == data.Lrid);
                        if (!containsItem)
                        {
                            ScanListdata.Add(data);
                            // vm.LARList is replaced by the scanned items, so rows loaded in the
                            // constructor are no longer in it after the first scan.
                            vm.LARList = new System.Collections.ObjectModel.ObservableCollection<LHS>(ScanListdata);
                            // Regroups all scans so counts stay current: two scanned items for an
                            // Lrid with Qty 3 give ScannedQty 2 and "Partial".
                            var LARScanList = vm.LARList.GroupBy(s => new { s.LrRowid, s.Lrid, s.GDMToBranch, s.Qty }).Select(g => new LHS
                            {
                                LrRowid = g.Key.LrRowid,
                                Lrid = g.Key.Lrid,
                                Qty = g.Key.Qty,
                                GDMToBranch = g.Key.GDMToBranch,
                                ScannedQty = g.Count(),
                                LoadingStatus = g.Key.Qty == g.Count() ? "Complete" : "Partial",

                            }).ToList();
                            vm.LRList = new System.Collections.ObjectModel.ObservableCollection<LHS>(LARScanList);
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Alert", " Ops! Already added!", "OK");
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Alert", " Please scan correct LR!", "OK");
                    }

                });


            };

        }


        /// <summary>
        /// Removes one grouped row: all its scans are dropped from the app-wide list and
        /// ScanListdata by Lrid, and the row itself from LRList.
        /// </summary>
        private void LARItem_Clicked(object sender, EventArgs e)
        {

            var bindingContext = BindingContext as LrDetailViewModel;


            var menuItem = sender as MenuItem;
            // ToList copies the matches first so App.LARScanLRList is not changed while it is
            // being enumerated.
            foreach (var x in App.LARScanLRList.Where(x => x.Lrid == (menuItem.CommandParameter as LHS).Lrid).ToList()) App.LARScanLRList.Remove(x);
            ScanListdata.RemoveAll(x => x.Lrid == (menuItem.CommandParameter as LHS).Lrid);
            bindingContext.LRList.Remove(menuItem.CommandParameter as LHS);
        }



        private void LARNo_Focused(object sender, FocusEventArgs e)
        {
            (sender as VisualElement).Focus();
        }

        /// <summary>
        /// On leaving the field, a number whose length differs from the configured length is
        /// rebuilt as the configured prefix plus a zero-padded counter.
        /// </summary>
        private void LARNo_Unfocused(object sender, FocusEventArgs e)
        {
            _lAREntity.LARNo = LARNo.Text;

            if (!string.IsNullOrEmpty(LARNo.Text))
            {

                var isGCIdLen = _lAREntity.LARNo.Length == App.seedData.GcId.GcIdLength;

                if (!isGCIdLen)
                {
                    var numberWithPaddedZeroes = GetGcIdAsPaddedCounter(_lAREntity.LARNo);
                    LARNo.Text = App.seedData.GcId.AlfaCode + numberWithPaddedZeroes;
                }

            }
        }

        /// <summary>
        /// Strips leading zeros and pads back so prefix plus counter fill GcIdLength: length 10,
        /// prefix "AB" and input "0045" give counter "45", padding 6, result "00000045". A counter
        /// too long gets no padding, and input of only zeros leaves an empty counter.
        /// </summary>
        string GetGcIdAsPaddedCounter(string lrId)
        {
            var counter = lrId.TrimStart('0');
            int padNumber = App.seedData.GcId.GcIdLength - (App.seedData.GcId.AlfaCode.Length + counter.Length);
            var zeros = padNumber > 0 ? string.Concat(Enumerable.Repeat("0", padNumber)) : "";
            return zeros + counter;
        }

    }
}
