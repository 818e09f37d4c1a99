/*
 * Prints a saved LR entry to a Bluetooth sticker printer and finds a reference item's position in
 * a list. PrintLrData copies the saved ids and form values into the shared _PrintData, embeds a
 * JSON copy of key fields, then hands it to the Bluetooth service, showing any error as an alert.
 */
using Booking_Delivery_App.Model;
using System;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms.PlatformConfiguration;
using Booking_Delivery_App.Renderer;
using Booking_Delivery_App.Interfaces;
using Xamarin.Forms.Xaml;
using Booking_Delivery_App.ViewModel;
using Booking_Delivery_App.Helper;
using Plugin.Connectivity;
using LinkOS.Plugin.Abstractions;
using Newtonsoft.Json;

namespace Booking_Delivery_App.View
{
    public partial class QuickBookingPage : ContentPage
    {
        private void PrintLrData()
        {
            try
            {
                // Serialized below into JSON_Data; Qty is parsed here as a decimal, while the
                // print fields use integers.
                var printObject = new
                {
                    RowID = saveLREntry.SavedRowId,
                    Lrid = saveLREntry.SavedGcId,
                    Qty = decimal.Parse(Qty.Text),
                    InvoiceNo = InvoiceNo.Text,
                    ToBranch = olrHead.ToBranch.Code,
                };
                _PrintData.Lrid = saveLREntry.SavedGcId;
                _PrintData.FromBranch = App.SelectedBranch.Name;
                // With no branch selected, ToBranch keeps whatever value _PrintData already held.
                if (vm.selectedBranch != null)
                {
                    _PrintData.ToBranch = vm.selectedBranch.Text;
                }
                _PrintData.Qty = Int32.Parse(Qty.Text);
                _PrintData.Weight = Int32.Parse(Weight.Text);
                _PrintData.Invoice = InvoiceNo.Text;

                _PrintData.JSON_Data = JsonConvert.SerializeObject(printObject);

                if (Qty.Text != null)
                {
                     bool IsInvoice = true;
                    bool IsSticker = true;

                    _blueToothService.PrintViaBluetooth(App.seedData.AppVariables.Sticker_PrinterName, 
                        _PrintData, IsInvoice,IsSticker, 1, _PrintData.Qty);
                }
                else
                {
                    Application.Current.MainPage.DisplayAlert("Error","Print Qty should not be zero..! ","Ok");
                }
            }
            catch (Exception ex)
            {
                // Parse errors on Qty or Weight, including empty text, end up here.
                Application.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
            }
        }

        /// <summary>
        /// Returns the position of the first item whose Code or Text matches; with no match it
        /// returns the item count, e.g. 3 for a three-item list, one past the last index.
        /// </summary>
        int GetSelectedIdex(ObservableCollection<ObjectReference> itemType, ObjectReference selectedItem)
        {
            int counter = 0;
            foreach (ObjectReference item in itemType)
            {
                if (item.Code == selectedItem.Code || item.Text == selectedItem.Text)
                {
                    return counter;
                }
                counter++;
            }
            return counter;
        }
    }
}
