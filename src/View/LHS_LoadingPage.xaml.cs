/*
 * Page code-behind that builds a loading sheet header (LHS_Head) and sends it to a REST service to
 * be saved. The constructor works in one of two ways. Given a list of existing LAREntity records,
 * it prefills the fields and item rows and the button reads "Update". Given null, it starts blank
 * with the next suggested number from App.seedData. Auto-suggest handlers for the vehicle, the
 * destination branch and extra branches query the LrDetailViewModel bound as BindingContext, and
 * they write the chosen codes into the shared lHS_Head field. On save, ValidateInput gates the
 * request, then app-wide company, login, branch and department ids plus the item rows are copied
 * into lHS_Head before the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Model;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LHS_LoadingPage : ContentPage
    {
        /// <summary>
        /// Header object shared by the constructor and the selection handlers; each stores codes
        /// and text here, and SaveLrEntry_Clicked fills in the remaining fields and posts it.
        /// </summary>
        LHS_Head lHS_Head = new LHS_Head();
        /// <summary>
        /// Also set as BindingContext in both constructor branches; handlers that declare a local
        /// vm read this same instance back from BindingContext.
        /// </summary>
        ViewModel.LrDetailViewModel vm;
        /// <summary>
        /// Extra destination branches shown in ScanLrList; filled from the comma-separated
        /// Branchlist in edit mode and extended by ToBranches_SuggestionChosen.
        /// </summary>
        List<ObjectReference> branchListdata = new List<ObjectReference>();
        List<LHS> ScanListdata = new List<LHS>();
        List<LAREntity> lardetails;
        /// <summary>
        /// A non-null list puts the page in edit mode; null means a new sheet.
        /// </summary>
        public LHS_LoadingPage(List<LAREntity> _olarEntity)
        {
            InitializeComponent();
           

            if (_olarEntity !=null )
            {
                try
                {
                    SaveLrEntry.Text = "Update";
                    lardetails = _olarEntity;

                    vm = new ViewModel.LrDetailViewModel(Navigation);
                    BindingContext = vm;

                    // Header values come from the first entry only; FirstOrDefault returns null on
                    // an empty list, which leaves the fields blank.
                    LHSNo.Text = lardetails.Select(x => x.LHSNo).FirstOrDefault();
                    VehicleNo.Text = lardetails.Select(x => x.VehicleNo_Text).FirstOrDefault();
                    ToBranch.Text = lardetails.Select(x => x.To_Branch_Text).FirstOrDefault();
                    // The code is kept in lHS_Head while the text box shows only the name, so a
                    // save sends the code even if the user never picks a new branch.
                    lHS_Head.To_Branch_Code = lardetails.Select(x => x.To_Branch_Code).FirstOrDefault(); lHS_Head.To_Branch_Text = ToBranch.Text;
                    lHS_Head.Vehicle_NO_Code = lardetails.Select(x => x.VehicleNo_Code).FirstOrDefault(); lHS_Head.Vehicle_NO_Text = VehicleNo.Text;
                    if (!string.IsNullOrEmpty(lardetails.Select(x => x.Branchlist).FirstOrDefault()))
                    {
                        // Example: "North,South" yields two ObjectReference entries that carry
                        // Text only and no Code; the first one is shown in ToBranches.
                        var values = lardetails.Select(x => x.Branchlist).FirstOrDefault().Split(',').ToList();
                        foreach (var tobranch in values)
                        {
                            ObjectReference obj = new ObjectReference()
                            {
                                Text = tobranch
                            };
                            branchListdata.Add(obj);
                        }

                        ToBranches.Text = branchListdata.Select(x => x.Text).FirstOrDefault();

                    }

                    ScanLrList.ItemsSource = branchListdata;
                  
                    // Each entity becomes one row. int.Parse throws FormatException on a null or
                    // non-numeric branch code, which ends the rest of this try block, so
                    // LHSListData is not bound; the catch then shows the detailed error.
                    vm.LHSList = new System.Collections.ObjectModel.ObservableCollection<LHS>();
                    foreach (var item in lardetails)
                    {
                        LHS lhs = new LHS()
                        {
                            GDMToBranch = item.GDMBranch_Text,
                            GDMToBranchCode = int.Parse(item.GDMBranch_Code),
                            LrRowid = item.Lr_RowIds,
                            Lrid = item.Lr_Id,
                            LrToBranch = item.To_Branch_Text,
                            LrToBranchCode = int.Parse(item.To_Branch_Code),
                            Qty = item.Qty
                        };

                        vm.LHSList.Add(lhs);
                    }

                    
                    LHSListData.ItemsSource = vm.LHSList;
                }
                catch (Exception ex)
                {
                   AlertHelper.DisplayAlert(AlertConstants.Error, ExceptionHelper.GetDetailedError(ex),
                       ButtonConstants.OkayButton);
                    System.Diagnostics.Debug.WriteLine("\\tERROR {0}", ex.Message);
                }
            }
            else
            {
                // New sheet: the number field starts from the seed data's hint, and no rows or
                // branches are preloaded.
                LHSNo.Text = App.seedData.GcId.NextGcIdHint;
                vm = new ViewModel.LrDetailViewModel(Navigation);
                BindingContext = vm;
            }

            // Runs in both modes, so the branch list view is bound even when the edit branch
            // stopped partway.
            ScanLrList.ItemsSource = branchListdata;

        }

        /// <summary>
        /// Save flow: validate, fill the header from app-wide selections, post it, then show the
        /// server's message and close the page on success.
        /// </summary>
        async void SaveLrEntry_Clicked(object sender, EventArgs e)
        {
            if (ValidateInput())
            {
                lHS_Head.ClientCode = App.Company.ClientCode;
                lHS_Head.User = App.Login.Id.ToString();
                lHS_Head.From_Branch_Code = App.SelectedBranch.Id.ToString();
                lHS_Head.From_Branch_Text = App.SelectedBranch.Name.ToString();
                lHS_Head.BusAcc_Code = App.SelectedCompany.Id.ToString();
                lHS_Head.Dept_Code = App.SelectedDepartment.Id.ToString();
                lHS_Head.LHS_NO = LHSNo.Text;
                lHS_Head.LHSList = new List<LHS>();
                // The rows are copied into a new list, so later edits to vm.LHSList do not change
                // the posted header. Row ids are joined without duplicates; for example, rows with
                // LrRowid 5, 5 and 7 give "5,7".
                if (vm.LHSList != null)
                {
                    lHS_Head.LHSList =  new List<LHS>(vm.LHSList);

                     List<string> lrRowIds = new List<string>();
                      foreach(var item in vm.LHSList){
                        lrRowIds.Add(item.LrRowid.ToString());
                      }
                      lHS_Head.Lr_RowIds = string.Join(",", lrRowIds.Distinct());
                 
                }
               
                // The progress overlay is dismissed in both result branches: before the alert on
                // success, and after it on failure.
                DependencyService.Get<Interfaces.IHud>().Show("Loading...");
                Services.RestService restservice = new Services.RestService();
                var res = await restservice.SaveLHSData(lHS_Head);
                // A positive Result counts as success; the first element of dataOutPacket is read
                // as JSON for an LHS_Head whose Message is shown.
                if (res.Result >0)
                {
                    DependencyService.Get<Interfaces.IHud>().Dismiss();
                    var data = JsonConvert.DeserializeObject<LHS_Head>(res.dataOutPacket[0]);
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Message", data.Message, "Ok");
                    
                    await Navigation.PopAsync();
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Message", "Failed to Save", "Ok");
                    DependencyService.Get<Interfaces.IHud>().Dismiss();
                }
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, showing one alert. The alert is not
        /// awaited, so the method returns false at once. The last rule rejects any LRList item
        /// whose Qty differs from its ScannedQty; a null LRList passes.
        /// </summary>
        private bool ValidateInput()
        {
            if (String.IsNullOrEmpty(LHSNo.Text))
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Message", "Please Enter LHS No!!", "Ok");
                return false;
            }
            else if (String.IsNullOrEmpty(VehicleNo.Text))
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Message", "Please Enter Vehicle No!!", "Ok");
                return false;
            }
            else if (String.IsNullOrEmpty(ToBranch.Text))
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Message", "Please Select To Branch!!", "Ok");
                return false;
            }
            else if (vm.LRList?.Where(c => (c.Qty != c.ScannedQty)).Any() == true)
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Message", "Please Scan All QRCode!!", "Ok");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lookup runs only for user typing, not for programmatic text changes; fewer than 3
        /// characters clears the suggestion list instead of querying.
        /// </summary>
        private async void ToBranch_TextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
        {
            var vm = this.BindingContext as ViewModel.LrDetailViewModel;
            var toBranch = (dotMorten.Xamarin.Forms.AutoSuggestBox)sender;
            if (e.Reason == dotMorten.Xamarin.Forms.AutoSuggestionBoxTextChangeReason.UserInput)
            {
                if (string.IsNullOrEmpty(ToBranch.Text) || ToBranch.Text.Length < 3)
                    ToBranch.ItemsSource = null;
                else
                {
                    var ToBranchSuggestions = await vm.BranchLookupData(ToBranch.Text);
                    ToBranch.ItemsSource = ToBranchSuggestions.ToList();
                }

            }
        }

        /// <summary>
        /// Stores the chosen branch's code and text in the header, replacing whatever the
        /// constructor loaded.
        /// </summary>
        private async void ToBranch_SuggestionChosen(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var tobranch = e.SelectedItem as ObjectReference;
                lHS_Head.To_Branch_Code = tobranch.Code;
                lHS_Head.To_Branch_Text = tobranch.Text;
            }
        }

        /// <summary>
        /// Same pattern as ToBranch_TextChanged, backed by the vehicle lookup instead of the branch
        /// lookup.
        /// </summary>
        private async void VehicleNo_TextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
        {
            var vm = this.BindingContext as ViewModel.LrDetailViewModel;
            var vehicleNo = (dotMorten.Xamarin.Forms.AutoSuggestBox)sender;
            if (e.Reason == dotMorten.Xamarin.Forms.AutoSuggestionBoxTextChangeReason.UserInput)
            {
                if (string.IsNullOrEmpty(vehicleNo.Text) || vehicleNo.Text.Length < 3)
                    VehicleNo.ItemsSource = null;
                else
                {
                    var VehicleNoSuggestions = await vm.GetVehicalLookupData(vehicleNo.Text);
                    VehicleNo.ItemsSource = VehicleNoSuggestions.ToList();
                }

            }
        }

        /// <summary>
        /// Only a chosen suggestion updates the header; submitting typed text without choosing one
        /// leaves the earlier vehicle code in place.
        /// </summary>
        private void VehicleNo_QuerySubmitted(Object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxQuerySubmittedEventArgs e)
        {
            var vm = this.BindingContext as ViewModel.LrDetailViewModel;
            if (e.ChosenSuggestion is ObjectReference)
            {
                vm.selectedVehicleNo = e.ChosenSuggestion as ObjectReference;
                lHS_Head.Vehicle_NO_Code = vm.selectedVehicleNo.Code;
                lHS_Head.Vehicle_NO_Text = vm.selectedVehicleNo.Text;
            }

        }

        /// <summary>
        /// Removes the swiped branch from the view model's list and clears the entry box.
        /// </summary>
        private void MenuItem_Clicked(object sender, EventArgs e)
        {
            var menuItem = sender as SwipeItem;
            var branch = menuItem.BindingContext as ObjectReference;
            vm.BranchList.Remove(branch);
            ToBranches.Text = "";
        }

        private void BtnAddBranch_Clicked(object sender, EventArgs e)
        {
            ToBranches.Text = "";
        }

        /// <summary>
        /// Removes the row passed as the menu item's CommandParameter; in edit mode LHSListData is
        /// bound to this ObservableCollection, so the row leaves the list and is left out of the
        /// ids sent on the next save.
        /// </summary>
        private void LHSItem_Clicked(object sender, EventArgs e)
        {
            var vm = this.BindingContext as ViewModel.LrDetailViewModel;
            var menuItem = sender as MenuItem;
            vm.LHSList.Remove((Model.LHS)menuItem.CommandParameter);
        }

        private void LHSNo_Focused(object sender, FocusEventArgs e)
        {
            LHSNo.Focus();
        }

        /// <summary>
        /// When the typed number's length differs from GcIdLength, it is rebuilt as AlfaCode plus a
        /// zero-padded counter.
        /// </summary>
        private void LHSNo_Unfocused(object sender, FocusEventArgs e)
        {
            lHS_Head.LHS_NO = LHSNo.Text;
            if (!String.IsNullOrEmpty(LHSNo.Text))
            {
                var isGCIdLen = (lHS_Head.LHS_NO.Length == App.seedData.GcId.GcIdLength);
                if (!isGCIdLen)
                {
                    var counter = GetGcIdAsPaddedCounter(lHS_Head.LHS_NO);
                    LHSNo.Text = App.seedData.GcId.AlfaCode + counter;
                }
            }
        }

        /// <summary>
        /// Example: GcIdLength 10, a two-character AlfaCode and input "00045" give counter "45" and
        /// numOfZeros = 10 - (2 + 2) = 6, so the result is "00000045". If the counter is already
        /// too long, no zeros are added. Only leading zeros are trimmed, so any prefix the user
        /// typed stays inside the counter.
        /// </summary>
        string GetGcIdAsPaddedCounter(string lrId)
        {
            var counter = lrId.TrimStart(new Char[] { '0' });
            var numOfZeros = App.seedData.GcId.GcIdLength - ((App.seedData.GcId.AlfaCode.Length + (counter.Length)));
            var zeros = numOfZeros > 0 ? string.Concat(Enumerable.Repeat("0", numOfZeros)) : "";
            return zeros + counter;
        }

        /// <summary>
        /// Same suggestion logic as ToBranch_TextChanged, feeding the extra-branch box.
        /// </summary>
        private async void ToBranches_TextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
        {
            var vm = this.BindingContext as ViewModel.LrDetailViewModel;
            var toBranches = (dotMorten.Xamarin.Forms.AutoSuggestBox)sender;
            if (e.Reason == dotMorten.Xamarin.Forms.AutoSuggestionBoxTextChangeReason.UserInput)
            {
                if (string.IsNullOrEmpty(ToBranches.Text) || ToBranches.Text.Length < 3)
                    ToBranches.ItemsSource = null;
                else
                {
                    var ToBranchSuggestions = await vm.BranchLookupData(ToBranches.Text);
                    ToBranches.ItemsSource = ToBranchSuggestions.ToList();
                }

            }
        }

        /// <summary>
        /// Duplicates are detected by Code. A new branch is appended to branchListdata, and
        /// vm.BranchList is replaced with a fresh copy rather than appended to.
        /// </summary>
        private async void ToBranches_SuggestionChosen(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var tobranch = e.SelectedItem as ObjectReference;
                var alreadyexists = branchListdata.Any(s => s.Code == tobranch.Code);
                if (!alreadyexists)
                {
                    //if not present then add
                    branchListdata.Add(tobranch);
                    vm.BranchList = new System.Collections.ObjectModel.ObservableCollection<ObjectReference>(branchListdata.ToList());

                  
                }
                else
                {
                    ToBranches.Text = "";
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", " Ops! This branch already added!", "OK");

                }
            }
        }

        /// <summary>
        /// Removal waits for a Yes in the confirmation dialog, then updates the view model list,
        /// App.BranchList and branchListdata together.
        /// </summary>
        private void DeleteBranch_Clicked(object sender, EventArgs e)
        {
            var menuItem = sender as MenuItem;
            var branch = menuItem.BindingContext as Model.ObjectReference;
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool confirm = await DisplayAlert("Alert!", "Do you want to delete item?", "Yes", "No");
                if (confirm)
                {
                    vm.BranchList.Remove(branch);
                    App.BranchList = vm.BranchList;
                    branchListdata.Remove(branch);
                    ToBranches.Text = "";

                }
            });
        }

    }
}
