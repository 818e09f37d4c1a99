/*
 * Settles a consignment delivery on one page: it fills the form from an existing settlement or
 * from a seed number, counts stickers scanned against the LR number, and saves the settlement. The
 * constructor sets the default pay type and the fields, and the scan handler builds up the
 * delivered quantity. On save, ValidateInput gates the flow, the proof-of-delivery images are
 * uploaded first, and the settlement record is sent only if that upload reports valid. The
 * page-level _tsEntity and ScanListdata are shared across these handlers for the whole life of the
 * page.
 */
using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace Booking_Delivery_App.View
{
    public partial class TSSettelemenPage : ContentPage
    {
        /// <summary>
        /// Outgoing record, filled on each save; the checkbox handlers also write its Status before
        /// saving.
        /// </summary>
        TSSettlement _tsEntity;
        /// <summary>
        /// Settlements passed in for editing; only the first element's values are read.
        /// </summary>
        public List<TSSettlement> _tSSettlement;
        public TSSettelementViewModel vm;
        PodDetails podDetails;
        public ObservableCollection<LHS> LHSlist { get; set; }
        #region Barode ini
        /// <summary>
        /// Stickers accepted so far, kept for the life of the page so that duplicate scans can be
        /// rejected and the scanned count recomputed.
        /// </summary>
        List<LHS> ScanListdata;
        #endregion
        public TSSettelemenPage(List<TSSettlement> tSSettlement)
        {
            _tsEntity = new TSSettlement();
            #region Barcode Scan
            ScanListdata = new List<LHS>();
            #endregion
            InitializeComponent();
            // Defaults to the first pay type, so the Cash check below decides whether the amount
            // field starts visible.
            PayType.SelectedItem = PayType.ItemsSource[0];
            if (PayType.SelectedItem != null)
            {
                // Re-selects the same item by its string match, which resolves to the same
                // position as the item just chosen.
                PayType.SelectedIndex = GetSelectedPayTypeIdex(PayType.ItemsSource, PayType.SelectedItem);
                if (PayType.SelectedItem.ToString() == "Cash")
                {
                    AmountStack.IsVisible = true;
                }
                else
                {
                    // Clears any amount for non-cash types, so SaveTS_Clicked skips parsing and
                    // leaves Amount unset.
                    Amount.Text = "";
                    AmountStack.IsVisible = false;
                }
            }
            if (tSSettlement != null)
            {
                try
                {
                    // Edit mode: the button reads "Update" and every field is filled from the
                    // first settlement in the list.
                    SaveTS.Text = "Update";
                    _tSSettlement = tSSettlement;
                    vm = new TSSettelementViewModel(Navigation, tSSettlement);
                    BindingContext = vm;
                    TSNo.Text = _tSSettlement.Select(x => x.TSNo).FirstOrDefault();
                    LrNo.Text = _tSSettlement.Select(x => x.LrNo).FirstOrDefault();
                    ConsigneeName.Text = _tSSettlement.Select(x => x.Consignee).FirstOrDefault();
                    LRQty.Text = _tSSettlement.Select(x => x.TotalQty).FirstOrDefault();
                    DeliveredQty.Text = _tSSettlement.Select(x => x.DelQty).FirstOrDefault();
                }
                catch (Exception ex)
                {
                    AlertHelper.DisplayAlert(AlertConstants.Error, ExceptionHelper.GetDetailedError(ex), ButtonConstants.OkayButton);
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
            }
            else
            {
                // New mode: TS number comes from the seed data hint.
                TSNo.Text = App.seedData.GcId.NextGcIdHint;
                vm = new TSSettelementViewModel(Navigation, null);
                BindingContext = vm;

            }


        }
        /// <summary>
        /// Returns the position of the first item whose string equals the selected item's string;
        /// with no match it returns the item count.
        /// </summary>
        private int GetSelectedPayTypeIdex(System.Collections.IList itemsSource, object selectedItem)
        {
            int index = 0;
            foreach (string item in itemsSource)
            {
                if (item == selectedItem.ToString())
                {
                    return index;
                }
                index++;
            }
            return index;
        }
        private void PayType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (PayType.SelectedItem != null)
            {
                if (PayType.SelectedItem.ToString() == "Cash")
                {
                    AmountStack.IsVisible = true;
                }
                else
                {
                    Amount.Text = "";
                    AmountStack.IsVisible = false;
                }

            }

        }
        /// <summary>
        /// The local vm here hides the field of the same name, but both refer to the view model
        /// bound in the constructor.
        /// </summary>
        private async void SaveTS_Clicked(object sender, EventArgs e)
        {
            var vm = BindingContext as TSSettelementViewModel;
            // Nothing is built or sent unless every check in ValidateInput passes.
            if (ValidateInput())
            {
                _tsEntity.ClientCode = App.Company.ClientCode;
                _tsEntity.TSNo = TSNo.Text;
                // Rowid and LrNo come from the settlement passed in, not from the form, so a save
                // updates that record.
                _tsEntity.Rowid = _tSSettlement.Select(x => x.Rowid).FirstOrDefault();
                _tsEntity.LrNo = _tSSettlement.Select(x => x.LrNo).FirstOrDefault();
                _tsEntity.Consignee = ConsigneeName.Text;
                _tsEntity.TotalQty = LRQty.Text;
                _tsEntity.DelQty = LRQty.Text;
                _tsEntity.DelQty = DeliveredQty.Text;

                _tsEntity.PayType = PayType.SelectedItem.ToString();

                if (!String.IsNullOrEmpty(Amount.Text))
                {
                    // ValidateInput has already rejected a non-empty amount that does not parse,
                    // so this Parse succeeds.
                    _tsEntity.Amount = decimal.Parse(Amount.Text);
                }
                _tsEntity.From_Branch_Code = App.SelectedBranch?.Id.ToString();
                _tsEntity.From_Branch_Text = App.SelectedBranch?.Name;
                _tsEntity.Remark = Remark.Text;
                _tsEntity.Userid = App.Login.Id;
                // Delivered takes priority when both are checked; with neither checked, Status
                // keeps whatever the checkbox handlers last set.
                if (vm.Deliverd_Checked)
                {
                    _tsEntity.Status = "Delivered";
                }
                else
                {
                    if (vm.Returned_Checked)
                    {
                        _tsEntity.Status = "Returned";
                    }
                }



                PodDetails podDetails = new PodDetails();
                podDetails.ClientCode = App.Company.ClientCode;
                podDetails.Lrid = _tsEntity.LrNo;
                podDetails.CaptureImage = vm.CaptureImage;
                // Sends the image count alongside the images; this needs CaptureImage non-null,
                // which ValidateInput ensures.
                podDetails.CaptureImagecount = podDetails.CaptureImage.Count();
                DependencyService.Get<IHud>().Show("Loading...");
                RestService restservice = new RestService();
                // Image upload happens first, so a failed upload stops the settlement from being
                // saved at all.
                var response = await restservice.SavePODImage(podDetails);
                if (response.IsValid)
                {
                    TSSettlement res = await restservice.SaveTSData(_tsEntity);
                    // A positive Rowid in the reply is the success signal; the returned TS number
                    // is shown before the page is popped.
                    if (res.Rowid > 0)
                    {
                        DependencyService.Get<IHud>().Dismiss();
                        await Application.Current.MainPage.DisplayAlert("Message", "TS No-" + res.TSNo + " Saved Sucessfully!", "Ok");
                        await Navigation.PopAsync();


                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Message", "Failed to Save", "Ok");
                        DependencyService.Get<IHud>().Dismiss();
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Message", "Failed to Save image", "Ok");
                    DependencyService.Get<IHud>().Dismiss();
                }

            }

        }
        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, showing a single alert for
        /// it; the alerts are not awaited, so false is returned straight away.
        /// </summary>
        private bool ValidateInput()
        {
            if (String.IsNullOrEmpty(TSNo.Text))
            {

                Application.Current.MainPage.DisplayAlert("Message", "Please Enter TS No!!", "Ok");
                return false;
            }
            else
            {
                if (String.IsNullOrEmpty(LrNo.Text))
                {
                    Application.Current.MainPage.DisplayAlert("Message", "Please Enter LR No!!", "Ok");
                    return false;
                }
                else
                {
                    // Compares the quantity texts as strings, so "5" and "05" count as different;
                    // the delivered text is set by the scan handler.
                    if(LRQty.Text != DeliveredQty.Text)
                    {
                        Application.Current.MainPage.DisplayAlert("Message", "Please Scan All Stickers!!", "Ok");
                        return false;
                    }
                    else
                    {
                        if (vm.CaptureImage == null)
                        {
                            Application.Current.MainPage.DisplayAlert("Message", "Please Upload Image!!", "Ok");
                            return false;
                        }
                        else if (!String.IsNullOrEmpty(Amount.Text) && !decimal.TryParse(Amount.Text, out _))
                        {
                            Application.Current.MainPage.DisplayAlert("Message", "Please Enter Valid Amount!!", "Ok");
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    
                   
                }


            }
        }

        private void Deliverd_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Runs on any change of the box, checked or unchecked; SaveTS_Clicked overrides this
            // when a view model flag is set.
            _tsEntity.Status = "Delivered";
        }

        private void Returned_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            _tsEntity.Status = "Returned";
        }
        #region Scanner
        private async void LRScan_Clicked(object sender, EventArgs e)
        {
            // The result handler is attached after the scanner page is pushed and stays attached
            // for that page's life, so each scan result runs it.
            var scan = new ZXingScannerPage();
            await Navigation.PushAsync(scan);
            scan.OnScanResult += (result) =>
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Backslashes are removed before parsing the sticker JSON; text that is not
                    // valid JSON leaves LHSDetail null, which fails the check below.
                    LHS LHSDetail = null; try { LHSDetail = JsonConvert.DeserializeObject<LHS>(result.Text.Replace(@"\", String.Empty)); } catch (JsonException) { }
                    // Accepts only stickers that have an item id and belong to the LR number shown
                    // on the form.
                    if (!String.IsNullOrEmpty(LHSDetail?.Itemid) && LHSDetail.Lrid == LrNo.Text)
                    {
                        // Duplicates are detected by item id within the stickers already accepted.
                        bool containsItem = ScanListdata.Any(item => item.Itemid == LHSDetail.Itemid && LrNo.Text == LHSDetail.Lrid);
                        if (!containsItem)
                        {
                            ScanListdata.Add(LHSDetail);
                            LHSlist = new ObservableCollection<LHS>(ScanListdata);
                            // Groups the accepted stickers by LR row, LR id, destination branch
                            // and quantity, and counts each group; for example, three stickers
                            // with identical fields form one group with ScannedQty 3.
                            var LHSLists = LHSlist.GroupBy(s => new { s.LrRowid, s.Lrid, s.GDMToBranch, s.Qty }).Select(g => new LHS { LrRowid = g.Key.LrRowid, Lrid = g.Key.Lrid, Qty = g.Key.Qty, GDMToBranch = g.Key.GDMToBranch, ScannedQty = g.Count() }).ToList();
                            // Shows the count of the first group only, so DeliveredQty reads "3"
                            // in the example above and is then checked against LRQty during
                            // validation.
                            DeliveredQty.Text = LHSLists.Select(x => x.ScannedQty).FirstOrDefault().ToString();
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
        #endregion
    }
}
