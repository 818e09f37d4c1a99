/*
 * Lets the user build or update a loading sheet that assigns LR consignments to a vehicle and
 * destination branch, by scanning one QR sticker per package. A single header object, lHS_Head,
 * collects the vehicle and branch picked in the lookup boxes, the session values from App, and the
 * LR rows, and is posted to the REST service on save. Each scan is checked and appended to a flat
 * per-sticker list, which is then grouped into one row per LR with a scanned count and a status.
 * When an existing list is passed in, the page is pre-filled from it and the save button reads
 * "Update".
 */
using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Renderer;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using dotMorten.Xamarin.Forms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LHSPage : ContentPage
    {
        /// <summary>
        /// Header sent on save; the lookup handlers and the constructor fill it field by field, and
        /// the save handler adds the session values just before posting.
        /// </summary>
        LHS_Head lHS_Head = new LHS_Head();
        LrDetailViewModel vm;
        List<ObjectReference> branchListdata = new List<ObjectReference>();
        /// <summary>
        /// Holds one entry per scanned sticker, so an LR with three scanned packages appears three
        /// times; duplicate checks and the per-LR counts are both derived from it.
        /// </summary>
        List<LHS> ScanListdata = new List<LHS>();
        List<LAREntity> lardetails;
        public LHSPage(List<LAREntity> _olarEntity)
        {
            InitializeComponent();

            // A non-null list means edit mode; a null list leaves every field empty for a new
            // sheet.
            if (_olarEntity != null)
            {
                try
                {
                    SaveLrEntry.Text = "Update";
                    lardetails = _olarEntity;

                    // Vehicle and destination branch are taken from the first entity only, so
                    // every entity is assumed to share them; an empty list gives nulls here.
                    var vehicleNo = lardetails.Select(x => x.VehicleNo_Text).FirstOrDefault();
                    var toBranch = lardetails.Select(x => x.To_Branch_Text).FirstOrDefault();
                    vm = new LrDetailViewModel(this.Navigation, null);
                    BindingContext = vm;
                    VehicleNo.Text = vehicleNo;
                    ToBranch.Text = toBranch;
                    lHS_Head.To_Branch_Code = lardetails.Select(x => x.To_Branch_Code).FirstOrDefault(); lHS_Head.To_Branch_Text = toBranch;
                    lHS_Head.Vehicle_NO_Code = lardetails.Select(x => x.VehicleNo_Code).FirstOrDefault(); lHS_Head.Vehicle_NO_Text = vehicleNo;
                    vm.LHSList = new ObservableCollection<LHS>();
                    foreach (var item in lardetails)
                    {
                        LHS lHS = new LHS();
                        lHS.GDMToBranch = item.GDMBranch_Text;
                        // int.Parse throws on a null or non-numeric code, which lands in the catch
                        // below, shows the error and leaves the page partly filled.
                        lHS.GDMToBranchCode = int.Parse(item.GDMBranch_Code);

                        lHS.LrRowid = item.Lr_RowIds;
                        lHS.Lrid = item.Lr_Id;
                        lHS.LrToBranch = item.To_Branch_Text;
                        lHS.LrToBranchCode = int.Parse(item.To_Branch_Code);
                        lHS.Qty = item.Qty;
                        lHS.ScannedQty = item.ScannedQty;
                        lHS.LoadingStatus = item.Qty == item.ScannedQty ? "Complete" : "Partial";

                        vm.LHSList.Add(lHS);
                        // Adds the same instance ScannedQty times, so the per-sticker list matches
                        // the counts already loaded; a ScannedQty of 0 adds nothing.
                        ScanListdata.AddRange(Enumerable.Repeat(lHS, item.ScannedQty));
                    }
                    LHSListData.ItemsSource = vm.LHSList;
                }
                catch (Exception ex)
                {
                    AlertHelper.DisplayAlert(AlertConstants.Error, ExceptionHelper.GetDetailedError(ex), ButtonConstants.OkayButton);
                    System.Diagnostics.Debug.WriteLine("\\tERROR {0}", ex.Message);
                }
            }
            else
            {
                vm = new LrDetailViewModel(this.Navigation, null);
                BindingContext = vm;
            }
        }
        private async void SaveLrEntry_Clicked(object sender, EventArgs e)
        {
            if (ValidateInput())
            {
                // These values come from the logged-in session and the selected company, branch
                // and department, so they are read at save time rather than when the page opens.
                lHS_Head.ClientCode = App.Company.ClientCode;
                lHS_Head.User = App.Login.Id.ToString();
                lHS_Head.From_Branch_Code = App.SelectedBranch.Id.ToString();
                lHS_Head.From_Branch_Text = App.SelectedBranch.Name.ToString();
                lHS_Head.BusAcc_Code = App.SelectedCompany.Id.ToString();
                lHS_Head.Dept_Code = App.SelectedDepartment.Id.ToString();

                lHS_Head.LHSList = new List<LHS>();

                // The grouped per-LR rows are what gets sent, not the per-sticker list; row ids
                // are joined with commas, for example rows 12 and 15 give "12,15".
                if (vm.LRList != null)
                {
                    lHS_Head.LHSList = new List<LHS>(vm.LRList);

                    List<string> lrRowIds = new List<string>();
                    foreach (var item in vm.LRList)
                    {
                        lrRowIds.Add(item.LrRowid.ToString());
                    }
                    lHS_Head.Lr_RowIds = String.Join(",", lrRowIds);
                }

                DependencyService.Get<IHud>().Show("Loading...");

                RestService restservice = new RestService();
                apiDataOutWrap res = await restservice.SaveLHSData(lHS_Head);

                // A Result above zero is treated as success, and the server's message is read from
                // the first data packet before the page is popped.
                if (res.Result > 0)
                {
                    DependencyService.Get<IHud>().Dismiss();
                    LHS_Head data = JsonConvert.DeserializeObject<LHS_Head>(res.dataOutPacket[0]);
                    await Application.Current.MainPage.DisplayAlert("Message", data.Message, "Ok");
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
            // Only the text in the boxes is checked, not whether a suggestion was chosen, so the
            // header codes may still be unset.
            if (string.IsNullOrEmpty(VehicleNo.Text))
            {
                Application.Current.MainPage.DisplayAlert("Message", "Please Enter Vehicle No!!", "Ok");
                return false;
            }
            if (string.IsNullOrEmpty(ToBranch.Text))
            {
                Application.Current.MainPage.DisplayAlert("Message", "Please Select To Branch!!", "Ok");
                return false;
            }
            if (vm.LRList?.Where(c => c.Qty != c.ScannedQty).Any() == true)
            {
                Application.Current.MainPage.DisplayAlert("Message", "Please Scan All QRCode!!", "Ok");
                return true;
            }
            return true;
        }
        private async void ToBranch_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            LrDetailViewModel vm = this.BindingContext as LrDetailViewModel;
            AutoSuggestBox toBranch = (AutoSuggestBox)sender;            
            // Only typing triggers a lookup, so text set in code, as in the constructor, does not
            // query the server.
            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // Lookups start at three characters; shorter text clears the suggestion list.
                if (string.IsNullOrEmpty(ToBranch.Text) || ToBranch.Text.Length < 3)
                    ToBranch.ItemsSource = null;
                else
                {
                    IEnumerable<ObjectReference> ToBranchSuggestions = await vm.BranchLookupData(ToBranch.Text);                    
                    ToBranch.ItemsSource = ToBranchSuggestions.ToList();
                }
            }
        }
        private async void ToBranch_SuggestionChosen(object sender, AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ObjectReference tobranch = e.SelectedItem as ObjectReference;
                // The header code and text change only when a suggestion is picked; typed text
                // alone never updates them.
                lHS_Head.To_Branch_Code = tobranch.Code;
                lHS_Head.To_Branch_Text = tobranch.Text;
            }
        }
        private async void VehicleNo_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            LrDetailViewModel vm = this.BindingContext as LrDetailViewModel;
            AutoSuggestBox vehicleNo = (AutoSuggestBox)sender;
            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                if (string.IsNullOrEmpty(vehicleNo.Text) || vehicleNo.Text.Length < 3)
                    VehicleNo.ItemsSource = null;
                else
                {
                    IEnumerable<ObjectReference> VehicleNoSuggestions = await vm.GetVehicalLookupData(vehicleNo.Text);
                    VehicleNo.ItemsSource = VehicleNoSuggestions.ToList();
                }
            }
        }
        private void VehicleNo_QuerySubmitted(object sender, AutoSuggestBoxQuerySubmittedEventArgs e)
        {
            LrDetailViewModel vm = this.BindingContext as LrDetailViewModel;
            // Submitting free text without a chosen suggestion leaves the vehicle in the header
            // unchanged.
            if (e.ChosenSuggestion is ObjectReference)
            {
                vm.selectedVehicleNo = e.ChosenSuggestion as ObjectReference;

                lHS_Head.Vehicle_NO_Code = vm.selectedVehicleNo.Code;
                lHS_Head.Vehicle_NO_Text = vm.selectedVehicleNo.Text;
            }
        }
        private void LHSItem_Clicked(object sender, EventArgs e)
        {
            LrDetailViewModel vm = this.BindingContext as LrDetailViewModel;
            
            var RemoveItem = sender as MenuItem;
            vm.LRList.Remove((LHS)RemoveItem.CommandParameter);
            // Removes every sticker of that LR, matched by row id, so a later scan of the same LR
            // starts counting from zero.
            ScanListdata.RemoveAll(x => x.LrRowid == ((LHS)RemoveItem.CommandParameter).LrRowid);
            vm.LHSList = new ObservableCollection<LHS>(ScanListdata);
        }
        private async void btnLRScan_Clicked(object sender, EventArgs e)
        {
            ZXingScannerPage scan = new ZXingScannerPage();
            // The handler is attached after the scanner page opens, and it runs for every code
            // read while that page stays open.
            await Navigation.PushAsync(scan);

            // Work is moved onto the main thread because the handler updates bound collections and
            // shows alerts.
            scan.OnScanResult += (result) =>
           Device.BeginInvokeOnMainThread(async () => {

               LHS lHS = null;
               try
               {
                   // Backslashes are removed before parsing; malformed JSON is swallowed, leaving
                   // lHS null so the "proper LR sticker" alert is shown.
                   lHS = JsonConvert.DeserializeObject<LHS>(result.Text.Replace("\\", ""));
               }
               catch (JsonException)
               {
               }

               if (lHS != null && !string.IsNullOrEmpty(lHS.Itemid))
               {
                   // A sticker counts as a duplicate when both its item id and its LR id match an
                   // earlier scan.
                   var containsItem = ScanListdata.Any(item => item.Itemid == lHS.Itemid && item.Lrid == lHS.Lrid);

                   if (!containsItem)
                   {
                       // The sticker's GDMToBranch is compared with the chosen branch code, then
                       // replaced with the branch text so the list displays names.
                       if (lHS.GDMToBranch == lHS_Head.To_Branch_Code)
                       {
                           lHS.GDMToBranchCode = int.Parse(lHS_Head.To_Branch_Code);
                           lHS.GDMToBranch = lHS_Head.To_Branch_Text;
                           lHS.LrToBranchCode = int.Parse(lHS_Head.To_Branch_Code);
                           lHS.LrToBranch = lHS_Head.To_Branch_Text;

                           ScanListdata.Add(lHS);
                           vm.LHSList = new ObservableCollection<LHS>(ScanListdata);

                           // Groups stickers by LR so that ScannedQty is the count of stickers;
                           // for example, three scans of an LR with Qty 5 give ScannedQty 3 and
                           // "Partial", and five scans give "Complete".
                           List<LHS> LHSLists = vm.LHSList.GroupBy(s => new { s.LrRowid,s.Lrid, s.Qty, s.LrToBranch, s.GDMToBranch })
                                         .Select(g => new LHS
                                         {
                                             LrRowid = g.Key.LrRowid,
                                             Lrid = g.Key.Lrid,
                                             Qty = g.Key.Qty,
                                             LrToBranch = g.Key.LrToBranch,
                                             GDMToBranch = g.Key.GDMToBranch,
                                             GDMToBranchCode = g.First().GDMToBranchCode, LrToBranchCode = g.First().LrToBranchCode,
                                             ScannedQty = g.Count(),
                                             LoadingStatus = g.Key.Qty == g.Count() ? "Complete" : "Partial"
                                         })
                                         .ToList();
                           // LRList is rebuilt from scratch after every scan, so its rows always
                           // match the current per-sticker list.
                           vm.LRList = new ObservableCollection<LHS>(LHSLists);

                       }
                       else
                       {
                           await Application.Current.MainPage.DisplayAlert("Alert", "Please select correct branch!", "OK");
                       }
                   }
                   else
                   {
                       await Application.Current.MainPage.DisplayAlert("Alert", " Ops! Already added!", "OK");
                   }
               }
               else
               {
                   await Application.Current.MainPage.DisplayAlert("Alert", "Please scan proper LR sticker!", "OK");
               }
           });
        }

    }
}
