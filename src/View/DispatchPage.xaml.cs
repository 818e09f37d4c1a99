/*
 * Code-behind for a dispatch page that turns each scanned barcode into a Dispatch entry, lets the
 * user delete entries from a menu, and fills two auto-suggest boxes from view model lookups.
 * LrScanListdata is the master list of scans, and vm.LrScanList is rebuilt from it after every
 * scan. Submitting a vehicle suggestion stores it on the view model and on MasterAccount, then
 * selects the VehicleType picker entry with a matching code.
 */
using dotMorten.Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.ViewModel;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatchPage : ContentPage
    {
        /// <summary>
        /// Receives the view model's selected vehicle type when a vehicle suggestion is submitted;
        /// MasterAccount.VehicleType then points at this same reference.
        /// </summary>
        LrHead olrHead = new LrHead();
        MasterAccount MasterAccount = new MasterAccount();
        LrDetailViewModel vm;
        /// <summary>
        /// Backing list of every scan on this page; the view model's collection is a copy of it, so
        /// a delete must touch both.
        /// </summary>
        List<Dispatch> LrScanListdata = new List<Dispatch>();
    
        public DispatchPage()
        {
            InitializeComponent();
            BindingContext = vm =new LrDetailViewModel(Navigation);
            ScanLrList.ItemsSource = LrScanListdata;
        }
        private void ZXingScannerView_OnScanResult(ZXing.Result result)
        {
            vm.LrScanList = new ObservableCollection<Dispatch>();
            // Label and list updates run on the main thread, since the scan callback may arrive on
            // another thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                scanResultText.Text = "Scanned LrId : " + result.Text;
                Dispatch olrDetails=new Dispatch();
                olrDetails.LrId = result.Text;
                LrScanListdata.Add(olrDetails);
                // A fresh collection is assigned instead of appending; after scans "A" then "B" it
                // holds two entries in scan order.
                vm.LrScanList=new ObservableCollection<Dispatch>(LrScanListdata.ToList());
            });
        }
        private void MenuItem_Delete(object sender, EventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            // Both lists hold the same Dispatch instances, so removal by reference drops the entry
            // from each.
            vm.LrScanList.Remove((Dispatch)mi.CommandParameter);
            LrScanListdata.Remove((Dispatch)mi.CommandParameter);
        }
        async void VehicleNo_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            LrDetailViewModel vm = this.BindingContext as LrDetailViewModel;
            AutoSuggestBox VehicleNo = (AutoSuggestBox)sender;
            // Only text the user typed triggers a lookup; text set by code or by picking a
            // suggestion is ignored.
            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // Lookups need at least three characters: "AB" clears the suggestions, while "ABC"
                // queries the view model.
                if (string.IsNullOrEmpty(VehicleNo.Text) || VehicleNo.Text.Length < 3)
                    this.VehicleNo.ItemsSource = null;
                else
                {
                    IEnumerable<ObjectReference> VehicleNoSuggestions = await vm.GetVehicalLookupData(VehicleNo.Text);
                    this.VehicleNo.ItemsSource = VehicleNoSuggestions.ToList(); 
                }
            }
        }

        private void VehicleNo_QuerySubmitted(object sender, AutoSuggestBoxQuerySubmittedEventArgs e)
        {
            LrDetailViewModel vm = this.BindingContext as LrDetailViewModel;
            
            if(e.ChosenSuggestion is ObjectReference)
            {
                vm.selectedVehicleNo = e.ChosenSuggestion as ObjectReference;

                MasterAccount.VehicleNo = new ObjectReference();
                MasterAccount.VehicleNo = (e.ChosenSuggestion as ObjectReference);
                
                if (e.ChosenSuggestion is ObjectReference)
                {
                    // An index of -1 is returned when no code matches, which leaves the picker
                    // with no selection.
                    VehicleType.SelectedIndex = GetSelectedIdex((e.ChosenSuggestion as ObjectReference), vm.VehicleType);
                    olrHead.VehicleType = new ObjectReference();
                    olrHead.VehicleType.Text = vm.selectedVehicleType?.Text;
                    olrHead.VehicleType.Code = vm.selectedVehicleType?.Code;

                    MasterAccount.VehicleType = new ObjectReference();
                    MasterAccount.VehicleType = olrHead.VehicleType;

                }

            }
            

        }

        async void ToBranch_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            LrDetailViewModel vm = this.BindingContext as LrDetailViewModel;
            AutoSuggestBox toBranch = (AutoSuggestBox)sender;

            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // The named ToBranch control is read rather than the sender, with the same
                // three-character threshold.
                if (string.IsNullOrEmpty(ToBranch.Text) || ToBranch.Text.Length < 3)
                    this.ToBranch.ItemsSource = null;
                else
                {
                    IEnumerable<ObjectReference> ToBranchSuggestions = await vm.BranchLookupData(ToBranch.Text);
                    this.ToBranch.ItemsSource = ToBranchSuggestions.ToList();
                }
            }
        }

        private void ToBranch_SuggestionChosen(object sender, AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var selectedItem = e.SelectedItem as ObjectReference;
            }
        }

        /// <summary>
        /// Linear search returning the position of the first entry whose Code string equals
        /// vehicleNo's, or -1; codes ["1","2","3"] with "2" give 1.
        /// </summary>
        private int GetSelectedIdex(ObjectReference vehicleNo, List<ObjectReference> vehicleType)
        {
            int idx = 0;
            foreach (ObjectReference rs in vehicleType)
            {
                if (rs.Code.ToString() == vehicleNo.Code.ToString())
                {
                    {
                        return idx;
                    }
                }

                idx++;
            }

            return -1;
        }
    }
}
