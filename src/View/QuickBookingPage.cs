/*
 * A Xamarin.Forms page for quick LR entry that opens either in update mode, filled from an
 * existing entry, or with the next LR number hint for a new one. Speech-to-text results arrive
 * through MessagingCenter and go to whichever field matches activeMic. The ToBranch box offers
 * branch suggestions through the view model. The chosen branch is kept in olrHead and _PrintData.
 * All three subscriptions made in the constructor are removed when the page disappears.
 */
using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickBookingPage : ContentPage
    {

        LrDetailViewModel vm;
        SaveLREntry saveLREntry = new SaveLREntry();
        ImageButton micButton;
        /// <summary>
        /// Compared by Equals against the StartLrNo, StartQty, StartWeight and StartInvoice
        /// controls to choose which field receives recognized text; while null, results are
        /// ignored.
        /// </summary>
        object activeMic;
        ISpeechToText _speechRecongnitionInstance;
        /// <summary>
        /// Header built up on this page: row id and branches are copied from an existing entry, and
        /// ToBranch is replaced when a suggestion is chosen.
        /// </summary>
        LrHead olrHead = new LrHead();
        LrEntryEntity lrdetails;
        readonly IPrinterDiscovery _blueToothService;
        PrintData _PrintData = new PrintData();
        public QuickBookingPage(LrEntryEntity _olrentry)
        {
            InitializeComponent();

            _blueToothService = DependencyService.Get<IPrinterDiscovery>();

            // A failed platform lookup is swallowed, so the page still opens with
            // _speechRecongnitionInstance left null.
            try
            {
                _speechRecongnitionInstance = DependencyService.Get<ISpeechToText>();

            }
            catch (Exception)
            {

            }


            // Results from ISpeechToText and from IMessageSender senders on the same "STT" message
            // both go to one handler.
            MessagingCenter.Subscribe<ISpeechToText, string>(this, "STT", (sender, args) =>
            {
                SpeechToTextFinalResultRecieved(args);
            });
            // Subscribed with an empty handler, so "Final" messages have no effect here.
            MessagingCenter.Subscribe<ISpeechToText>(this, "Final", sender =>
            {
            });

            MessagingCenter.Subscribe<IMessageSender, string>(this, "STT", (sender, args) =>
            {
                SpeechToTextFinalResultRecieved(args);
            });

            // A non-null entry switches the page to update mode, relabelling the save button and
            // filling the fields from that entry.
            if (_olrentry != null )
            {
                try
                {
                    btnSave.Text = "Update";
                    lrdetails = _olrentry;
                    BindingContext = vm = new LrDetailViewModel(Navigation, _olrentry);
                    LrNo.Text = lrdetails.lrHead.LrId;
                    olrHead.RowId = lrdetails.lrHead.RowId;
                    olrHead.ToBranch = new ObjectReference();
                    olrHead.ToBranch = lrdetails.lrHead.ToBranch;
                    vm.selectedBranch = new ObjectReference();
                    vm.selectedBranch = lrdetails.lrHead.ToBranch;
                    int index = GetSelectedIdex(App.BranchList, vm.selectedBranch);
                    ToBranch.Text = lrdetails.lrHead.ToBranch.Text;
                    olrHead.FromBranch = new ObjectReference();
                    // An entry without a FromBranch falls back to the app's selected branch, with
                    // its Id converted to a string for Code.
                    if(lrdetails.lrHead.FromBranch != null)
                    {
                        olrHead.FromBranch = lrdetails.lrHead.FromBranch;

                    }
                    else
                    {
                        olrHead.FromBranch.Code = App.SelectedBranch.Id.ToString();
                        olrHead.FromBranch.Text = App.SelectedBranch.Name;
                        
                    }   
                    olrHead.CurrentBranch = new ObjectReference();
                    // Uses the same fallback to the selected branch as FromBranch above.
                    if (lrdetails.lrHead.CurrentBranch != null)
                   {
                        olrHead.CurrentBranch  = lrdetails.lrHead.CurrentBranch;
                    }
                    else
                    {
                        olrHead.CurrentBranch.Code = App.SelectedBranch.Id.ToString();
                        olrHead.CurrentBranch.Text = App.SelectedBranch.Name;

                    }
                    App.Itemlistdata = lrdetails.lrDetails;
                    // Only the first detail row fills the quantity, weight and invoice fields.
                    if (lrdetails.lrDetails != null)
                    {
                        Qty.Text = lrdetails.lrDetails.FirstOrDefault().ItemQty.ToString();
                        Weight.Text = lrdetails.lrDetails.FirstOrDefault().ItemActualWeight.ToString();
                        InvoiceNo.Text = lrdetails.lrDetails.FirstOrDefault().InvoiceNo.ToString();
                    }
                }
                catch (Exception ex) {
                    AlertHelper.DisplayAlert(AlertConstants.Error, ExceptionHelper.GetDetailedError(ex), ButtonConstants.OkayButton);
                    Debug.WriteLine("\\tERROR {0}", ex.Message);
                }
            }
            else
            {
                LrNo.Text = App.seedData.GcId.NextGcIdHint;
            }

            // Runs for both new and existing entries; for a new entry lrdetails is still null
            // here, and this view model is the binding context the page keeps.
            BindingContext = vm = new LrDetailViewModel(Navigation, lrdetails);
            vm.BranchList = App.BranchList;

            

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<ISpeechToText, string>(this, "STT");
            MessagingCenter.Unsubscribe<ISpeechToText>(this, "Final");
            MessagingCenter.Unsubscribe<IMessageSender, string>(this, "STT");
        }

        /// <summary>
        /// Writes the recognized text as-is into the field whose mic control equals activeMic; if
        /// none match, the text is dropped.
        /// </summary>
        private void SpeechToTextFinalResultRecieved(string args)
        {
            if (activeMic == null) return;
            if (activeMic.Equals(StartLrNo))
            {
                LrNo.Text = args;
            }
            else if (activeMic.Equals(StartQty))
            {
                Qty.Text = args;
            }
            else if (activeMic.Equals(StartWeight))
            {
                Weight.Text = args;
            }
            else if (activeMic.Equals(StartInvoice))
            {
                InvoiceNo.Text = args;
            }
        }
        //07/07/2018 method to validate BL data input
        #region Form Validaiton
        public bool ValidateInput()
        {
            LrDetailViewModel vm = this.BindingContext as LrDetailViewModel;
            // LR number is required unless GcIdScheme equals 2; a missing number shows an alert
            // and returns false.
            if (String.IsNullOrEmpty(LrNo.Text) && !(App.seedData.GcId.GcIdScheme == 2))
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Message", "Please Enter LR No!!", "Ok");
                return false;
            }
            else
                return true;
        }
        #endregion

        #region AUTOCOMPLETE TEXT
        //24/07/2018 autofill suggestion 
        private async void ToBranch_TextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
        {
            LrDetailViewModel vm = this.BindingContext as LrDetailViewModel;
            var DelLocation = (dotMorten.Xamarin.Forms.AutoSuggestBox)sender;
           
            // Only text typed by the user triggers a lookup, so text set by choosing a suggestion
            // doesn't start another query.
            if (e.Reason == dotMorten.Xamarin.Forms.AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // Fewer than three characters clears the list, e.g. "Ch" shows nothing while "Che"
                // calls BranchLookupData.
                if (String.IsNullOrEmpty(ToBranch.Text) || ToBranch.Text.Length < 3)
                    ToBranch.ItemsSource = null;
                else
                {
                    var ToBranchSuggestions = await vm.BranchLookupData(ToBranch.Text);
                    ToBranch.ItemsSource = ToBranchSuggestions.ToList<ObjectReference>();
                }
            }
        }

        //24/07/2018 autofill chossen value
        private void ToBranch_SuggestionChosen(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            // A chosen branch becomes the header's ToBranch, and its display text is stored for
            // printing.
            if ((e.SelectedItem) != null)
            {
                ObjectReference branch = (e.SelectedItem as ObjectReference);
                olrHead.ToBranch = branch;
                _PrintData.ToBranch = branch.Text;
            }
        }

       
        #endregion

    }
}
