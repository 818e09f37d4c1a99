/*
 * Handles form events on the LR detail tabbed page: GC number padding, marking items for deletion,
 * input validation, reloading items when a tab is selected, opening the consignee popup and
 * switching the GC number scheme. The page and its LrDetailViewModel share state through
 * App.seedData.GcId, which the checkbox handler writes and the padding and validation code read.
 */
using Booking_Delivery_App.Common;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.ViewModel;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Booking_Delivery_App.Renderer;
using System.Transactions;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LrDetailPage : TabbedPage
    {
        /// <summary>
        /// Strips leading zeros, then adds zeros back so that AlfaCode plus the result fills
        /// GcIdLength. Example: GcIdLength 10, AlfaCode "AB", lrId "00045" gives trimmed "45",
        /// repeatTime 10-(2+2)=6 and returns "00000045". When repeatTime is zero or negative, no
        /// zeros are added and the result can run past GcIdLength.
        /// </summary>
        private string GetGcIdAsPaddedCounter(string lrId)
        {
            // Remove leading zeros from LrId
            string trimmedLrId = lrId.TrimStart('0');

            int repeatTime = (App.seedData.GcId.GcIdLength) - (App.seedData.GcId.AlfaCode.Length + trimmedLrId.Length);
            string zeros = repeatTime > 0 ? string.Concat(Enumerable.Repeat("0", repeatTime)) : "";

            return zeros + trimmedLrId;
        }

        /// <summary>
        /// Sets the item's DBAction to DELETE instead of removing it from ItemList, so saving the
        /// list can act on the flag.
        /// </summary>
        private void OnDelete(object sender, EventArgs e)
        {
            var mi = sender as SwipeItem;
            var itemToDelete = mi.BindingContext as LrDetail;
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool confirm = await DisplayAlert("Alert!", "Do you want to delete item?", "Yes", "No");
                if (confirm)
                {
                    var vm = BindingContext as LrDetailViewModel;
                    // Flags every item whose RowId matches the swiped one.
                    foreach (var i in vm.ItemList)
                    {
                        if (itemToDelete.RowId == i.RowId)
                        {
                            i.DataState.DBAction = (sbyte)DBAction.DELETE;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Checks the fields in a fixed order, shows an alert for the first one that fails and
        /// returns false. The alerts are not awaited, so the method returns before the alert is
        /// closed.
        /// </summary>
        public bool ValidateInput()
        {
            var vm = base.BindingContext as LrDetailViewModel;
            // GC No may be left empty only under scheme 1.
            if (string.IsNullOrEmpty(GCNo.Text) && App.seedData.GcId.GcIdScheme != 1)
            {
                App.Current.MainPage.DisplayAlert("Message", "Please Enter GC No!!", "Ok");
                return false;
            }
            else if (vm.selectedType == null)
            {
                App.Current.MainPage.DisplayAlert("Message", "Please Select GC Type!!", "Ok");
                return false;
            }
            else if (string.IsNullOrEmpty(Consignor.Text))
                {
                    App.Current.MainPage.DisplayAlert("Message", "Please Select Consignor!!", "Ok");
                    return false;
                }
            else if (string.IsNullOrEmpty(Consignee.Text))
            {
                App.Current.MainPage.DisplayAlert("Message", "Please Select Consignee!!", "Ok");
                return false;
            }
            else if (vm.selectedGCPayableBy == null)
            {
                App.Current.MainPage.DisplayAlert("Message", "Please Select GC Payable by!!", "Ok");
                return false;
            }
            else if (vm.selectedPayType == null)
            {
                App.Current.MainPage.DisplayAlert("Message", "Please Select Pay Type!!", "Ok");
                return false;
            }
            else
                return true;
        }

        private void TabbedPage_CurrentPageChanged(object sender, EventArgs e)
        {
            // Matches the tab by its title text, so renaming the tab stops the item list from
            // reloading.
            if (this.CurrentPage.Title == "Lr Detail")
            {
                var vm = base.BindingContext as LrDetailViewModel;
                vm.GetItemList();
            }
        }

        private void GCNo_Unfocused(object sender, FocusEventArgs e)
        {
            olrHead.LrId = GCNo.Text;

            if (!string.IsNullOrEmpty(GCNo.Text))
            {
                // A value that already has the full length is kept as typed. A shorter value gets
                // AlfaCode added in front and zero padding.
                var IsLrIdCounterPadded = olrHead.LrId.Length == App.seedData.GcId.GcIdLength;

                if (!IsLrIdCounterPadded)
                {
                    var pad = GetGcIdAsPaddedCounter(olrHead.LrId);
                    GCNo.Text = App.seedData.GcId.AlfaCode + pad;
                    // Sets LrId again so that it holds the padded value and not the raw text.
                    olrHead.LrId = GCNo.Text;
                }
            }
        }

        private void GCNo_Focused(object sender, FocusEventArgs e)
        {
            GCNo.Focus();
        }

        private async void BtnNewConsignee_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new ConsigneePopUpPage(), true);
        }

        private async void BtnNewConsignor_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new ConsigneePopUpPage(), true);
        }

        /// <summary>
        /// Checking the box selects the QR scan scheme with print type 3 and shows the GC number
        /// fields. Unchecking it selects scheme 1 with print type 1 and hides those fields, and
        /// scheme 1 also lets ValidateInput accept an empty GC No.
        /// </summary>
        private void GC_Check_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var vm = BindingContext as LrDetailViewModel;

            if (e.Value)
            {
                App.seedData.GcId.GcIdScheme = (int)GcIdScheme.QRScan;
                App.seedData.GcId.PrintType = 3;
                GCNo.IsVisible = true;
                lblGcNo.IsVisible = true;
                SGcNo.IsVisible = true;
                FrmGCNo.IsVisible = true;
            }
            else
            {
                App.seedData.GcId.GcIdScheme = 1;
                App.seedData.GcId.PrintType = 1;
                GCNo.IsVisible = false;
                lblGcNo.IsVisible = false;
                SGcNo.IsVisible = false;
                FrmGCNo.IsVisible = false;
            }
        }
    }
}
