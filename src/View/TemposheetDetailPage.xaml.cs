/*
 * Backs a page that creates a temposheet or, when given its saved rows, updates one. The
 * constructor picks the mode and, in update mode, turns each saved row into a per-LR line in
 * vm.TSScanList. The vehicle lookup, QR scanning and row removal handlers then change shared page
 * state: _temposheetEntity gathers header values and ScanList holds each scanned item.
 * vm.TSScanList holds the per-LR rows that are shown and saved. Saving reads the save button's
 * text ("Update" or not) to choose between updating the loaded record and creating a new one, then
 * posts everything through RestService.
 */
using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using dotMorten.Xamarin.Forms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace Booking_Delivery_App.View 
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemposheetDetailPage : ContentPage
    {
        /// <summary>
        /// Header values for the save request, filled in over time by VehicleNo_QuerySubmitted,
        /// TsNo_Unfocused and finally SaveTemposheetEntry_Clicked.
        /// </summary>
        TemposheetEntity _temposheetEntity = new TemposheetEntity();
        /// <summary>
        /// Saved rows passed in for update mode; header fields and Row_id are taken from the first
        /// row.
        /// </summary>
        List<TemposheetEntity> _temposheet = new List<TemposheetEntity>();
        /// <summary>
        /// One entry per scanned item during this page's life, kept so duplicate scans can be
        /// rejected and counts rebuilt per LR.
        /// </summary>
        List<LHS> ScanList = new List<LHS>();
        public TemposheetDetailViewModel  vm;
        private LrDetailViewModel vmodel;
        /// <summary>
        /// A null argument means create mode; a list, even an empty one, means update mode.
        /// </summary>
        public TemposheetDetailPage(List<TemposheetEntity> temposheetEntity)
        {
            InitializeComponent();

            if (temposheetEntity != null)
            {
                try
                {                    
                    // Save later tests this exact text to decide between updating and creating.
                    SaveTemposheetEntry.Text = "Update";
                    _temposheet = temposheetEntity;
                    vm = new TemposheetDetailViewModel(Navigation, temposheetEntity);
                    BindingContext = vm;
                    vmodel = new LrDetailViewModel(Navigation, null);
                    
                    TsNo.Text = _temposheet.Select(x => x.TemposheetNo).FirstOrDefault();
                    VehicleNo.Text = _temposheet.Select(x => x.VehicleNo_Text).FirstOrDefault();
                    drivername.Text = _temposheet.Select(x => x.DriverName).FirstOrDefault();
                    driverno.Text = _temposheet.Select(x => x.DriverContact).FirstOrDefault();
                    
                    vm.TSScanList = new System.Collections.ObjectModel.ObservableCollection<LHS>();
                    foreach (TemposheetEntity ts in _temposheet)
                    {
                        LHS l1 = new LHS();
                        l1.LrRowid = ts.Lr_RowIds;
                        l1.Lrid = ts.Lr_Id;
                        l1.LrToBranch = ts.To_Branch_Text;
                        if (!string.IsNullOrEmpty(ts.To_Branch_Code))
                        {
                            l1.LrToBranchCode = int.Parse(ts.To_Branch_Code);
                        }
                        l1.Qty = ts.Qty;
                        l1.ScannedQty = ts.ScannedQty;
                        // An LR row counts as complete only when every item has been scanned, e.g.
                        // Qty 4 with ScannedQty 4.
                        l1.LoadingStatus = (ts.Qty == ts.ScannedQty)? "Complete": "Partial";
                        l1.Del_Address = ts.Del_Address;
                        // This overwrites the branch text assigned a few lines above, so the
                        // displayed LrToBranch holds the delivery address.
                        l1.LrToBranch = ts.Del_Address;
                        vm.TSScanList.Add(l1);
                    }
                    TSScanListData.ItemsSource = vm.TSScanList;

                }
                catch (Exception ex)
                {
                    // Any failure while loading, such as a non-numeric To_Branch_Code rejected by
                    // int.Parse, shows an alert and leaves the page partly filled.
                    AlertHelper.DisplayAlert(AlertConstants.Error, ExceptionHelper.GetDetailedError(ex), ButtonConstants.OkayButton);
                    System.Diagnostics.Debug.WriteLine("\\tERROR {0}", ex.Message);
                }
            }
            else
            {
                TsNo.IsEnabled = false;
                vm = new TemposheetDetailViewModel(Navigation, null);
                vm.TSScanList = new System.Collections.ObjectModel.ObservableCollection<LHS>();
                BindingContext = vm;
                // BindingContext ends as the LrDetailViewModel here, but vm stays in its field and
                // the handlers keep using it.
                BindingContext = vmodel = new LrDetailViewModel(Navigation, null);
            }
        }
        private async void VehicleNo_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            var vehicleNo = (AutoSuggestBox)sender;
            // Only typing by the user triggers a lookup, not text set by choosing a suggestion.
            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // Suggestions are cleared until at least three characters are typed, which keeps
                // short input from hitting the lookup.
                if (string.IsNullOrEmpty(vehicleNo.Text) || vehicleNo.Text.Length < 3)
                    VehicleNo.ItemsSource = null;
                else
                {
                    IEnumerable<ObjectReference> VehicleNoSuggestions = await vmodel.GetVehicalLookupData(vehicleNo.Text);
                    VehicleNo.ItemsSource = VehicleNoSuggestions.ToList();
                }

            }
        }
        private void VehicleNo_QuerySubmitted(object sender, AutoSuggestBoxQuerySubmittedEventArgs e)
        {
            // Only a chosen suggestion sets the vehicle code; free text typed without choosing
            // leaves _temposheetEntity's vehicle fields unchanged.
            if (e.ChosenSuggestion is ObjectReference)
            {
                vmodel.selectedVehicleNo = e.ChosenSuggestion as ObjectReference;
                _temposheetEntity.VehicleNo_Code = vmodel.selectedVehicleNo.Code;
                _temposheetEntity.VehicleNo_Text = vmodel.selectedVehicleNo.Text;
            }
        }

        private async void btnTsScan_Clicked(object sender, EventArgs e)
        {
            var scan = new ZXingScannerPage();
            await Navigation.PushAsync(scan);
            // A new scanner page and handler are made on each click, so one handler never serves
            // two scanner pages.
            scan.OnScanResult += (result) => {
                // Scanning stops at once so a single code is handled only once before the scanner
                // page is popped.
                scan.IsScanning = false;
                Device.BeginInvokeOnMainThread(async () => {
                    await Navigation.PopAsync();
                    // Backslashes are stripped before parsing, and invalid JSON leaves ScannedData
                    // null, which leads to the "scan correct LR" alert.
                    LHS ScannedData = null; try { ScannedData = JsonConvert.DeserializeObject<LHS>(result.Text.Replace(@"\", "")); } catch (JsonException) { }

                    if (!string.IsNullOrEmpty(ScannedData?.Itemid))
                    {
                        // An item is a duplicate when both its Itemid and Lrid match an earlier
                        // scan.
                        bool containsItem = ScanList.Any(item => item.Itemid == ScannedData.Itemid && item.Lrid == ScannedData.Lrid);

                        if (containsItem == false)
                        {
                            ScanList.Add(ScannedData);
                            vmodel.LHSList = new System.Collections.ObjectModel.ObservableCollection<LHS>(ScanList);
                            // Scans are counted per LR, e.g. two distinct items of an LR with Qty
                            // 3 give ScannedQty 2 and status Partial.
                            var scannedLrs = vmodel.LHSList.GroupBy(s => new { s.LrRowid, s.Lrid, s.Qty, s.GDMToBranch })
                                .Select(g => new LHS
                                {
                                    LrRowid = g.Key.LrRowid,
                                    Lrid = g.Key.Lrid,
                                    Qty = g.Key.Qty,
                                    GDMToBranch = g.Key.GDMToBranch,
                                    ScannedQty = g.Count(),
                                    LoadingStatus = (g.Key.Qty == g.Count()) ? "Complete" : "Partial"
                                }).ToList();
                            // Rows for LRs scanned this session are replaced by the regrouped
                            // rows, which go to the end of the list. Their ScannedQty comes only
                            // from this session's scans, and the list is rebuilt as a new
                            // collection, so ItemsSource is set again.
                            vm.TSScanList = new System.Collections.ObjectModel.ObservableCollection<LHS>(vm.TSScanList.Where(x => !scannedLrs.Any(s => s.Lrid == x.Lrid)).Concat(scannedLrs));
                            TSScanListData.ItemsSource = vm.TSScanList;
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
        async void TSItem_Clicked(object sender, EventArgs e)
        {
            MenuItem mi = ((MenuItem)sender);
            // The row is removed from the global App.ScanLRList, from the page list and, by Lrid,
            // from ScanList, so the items of that LR can be scanned again without a duplicate
            // alert.
            App.ScanLRList.Remove((LHS)mi.CommandParameter);
            vm.TSScanList.Remove((LHS)mi.CommandParameter);
            ScanList.RemoveAll(x => x.Lrid == ((LHS)mi.CommandParameter).Lrid);
        }

        async void SaveTemposheetEntry_Clicked(object sender, System.EventArgs e)
        {
            
            if (ValidateInput())
            {
                _temposheetEntity.ClientCode = App.Company.ClientCode;
                _temposheetEntity.User = App.Login.Id.ToString();
                _temposheetEntity.TemposheetNo = TsNo.Text;
                // In update mode the loaded Row_id is sent. A vehicle chosen on this page takes
                // priority, and otherwise the loaded vehicle code is kept.
                if (SaveTemposheetEntry.Text == "Update")
                {
                    _temposheetEntity.Row_id = _temposheet.Select(x => x.Row_id).FirstOrDefault();
                    _temposheetEntity.VehicleNo_Code = _temposheetEntity.VehicleNo_Code ?? _temposheet.Select(x => x.VehicleNo_Code).FirstOrDefault();
                }
                else
                {
                    _temposheetEntity.VehicleNo_Code = _temposheetEntity.VehicleNo_Code;
                    _temposheetEntity.VehicleNo_Text = _temposheetEntity.VehicleNo_Text;

                }
                _temposheetEntity.From_Branch_Code = App.SelectedBranch.Id.ToString();
                _temposheetEntity.From_Branch_Text = App.SelectedBranch.Name.ToString();
                _temposheetEntity.BusAcc_Code = App.SelectedCompany.Id.ToString();
                _temposheetEntity.Dept_Code = App.SelectedDepartment.Id.ToString();
                _temposheetEntity.DriverName = drivername.Text;
                _temposheetEntity.DriverContact = driverno.Text;

                _temposheetEntity.LHSList = new List<LHS>();
                if (vm.TSScanList != null)
                {
                    // Rows are copied into a new list, so later changes to vm.TSScanList do not
                    // change the request. Lr_RowIds joins their row ids, e.g. rows 11 and 12 give
                    // "11,12".
                    _temposheetEntity.LHSList = new List<LHS>(vm.TSScanList);
                    List<string> lrRowIds = new List<string>();
                    foreach (var item in vm.TSScanList)
                    {
                        lrRowIds.Add(item.LrRowid.ToString());
                    }
                    _temposheetEntity.Lr_RowIds = string.Join(",", lrRowIds);                    
                }

                // The HUD is dismissed on both result branches below.
                DependencyService.Get<IHud>().Show("Loading...");
                RestService restservice = new RestService();
                var res = await restservice.SaveTemposheetData(_temposheetEntity);

                // A positive Result counts as success; the first dataOutPacket entry is parsed to
                // show the saved number before the page closes.
                if (res.Result > 0)
                {
                    DependencyService.Get<IHud>().Dismiss();

                    // Extract the data from the JSON Object
                    TemposheetEntity data = JsonConvert.DeserializeObject<TemposheetEntity>(res.dataOutPacket[0]);
                    await Application.Current.MainPage.DisplayAlert("Message", "TemposheetNo-" + data.TemposheetNo + " Saved Sucessfully!", "Ok");                    
                    await Navigation.PopAsync();
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Message", "Failed to Save", "Ok");
                    DependencyService.Get<IHud>().Dismiss();
                }
            }

        }

        private bool ValidateInput()
        {
            // This checks the box's text, not whether a suggestion was chosen.
            if (string.IsNullOrEmpty(VehicleNo.Text))
            {
                Application.Current.MainPage.DisplayAlert("Message", "Please Enter Vehicle No!!", "Ok");
                return false;
            }            
            else if (vm.TSScanList.Where(c => c.Qty != c.ScannedQty).Any())
            {
                Application.Current.MainPage.DisplayAlert("Message", "Please Scan All QRCode!!", "Ok");
                return true;
            }            
            else
                return true;
        }
        private void TsNo_Focused(object sender, FocusEventArgs e)
        {
            ((Entry)sender).Focus();
        }
        private void TsNo_Unfocused(object sender, FocusEventArgs e)
        {
            // The entity keeps the text as typed; the padded value shown in TsNo is what save
            // reads later.
            _temposheetEntity.TemposheetNo = TsNo.Text;
            if (!String.IsNullOrEmpty((TsNo.Text)))
            {
                // Padding happens only when the length differs from GcIdLength, so text already of
                // that length is kept as typed.
                bool IsEqual = (_temposheetEntity.TemposheetNo.Length) == (App.seedData.GcId.GcIdLength) ? true : false;
                if (!IsEqual)
                {
                    string paddedCounter = GetGcIdAsPaddedCounter(_temposheetEntity.TemposheetNo);
                    TsNo.Text = (App.seedData.GcId.AlfaCode) + paddedCounter;
                }
            }

        }
        private string GetGcIdAsPaddedCounter(string TemposheetId)
        {
            // Leading zeros are dropped, then zeros are added back so AlfaCode plus the result
            // fills GcIdLength. For example, with a two-character AlfaCode and GcIdLength 8,
            // "0042" gives 8 - (2 + 2) = 4 zeros, so the result is "000042".
            string TemposheetIdWithoutLeadingZero = TemposheetId.TrimStart('0');
            var padded = App.seedData.GcId.GcIdLength - ((App.seedData.GcId.AlfaCode).Length + TemposheetIdWithoutLeadingZero.Length);
            // When the text is already too long, no zeros are added and the result can be longer
            // than GcIdLength.
            var zeroslength = padded > 0 ? new string('0', padded) : "";
            return zeroslength + TemposheetIdWithoutLeadingZero;
        }

    }
}
