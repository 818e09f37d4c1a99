/*
 * Handles the party fields and CN generation on the pickup page. It validates the GC form, stores
 * the chosen payment type, consignee and consignor in olrHead, and fills the consignee and
 * consignor suggestion boxes from view-model lookups. Submitting a chosen suggestion enables
 * GCPayableBy. Generating a CN is allowed only for an indent whose status is Approved: it tags the
 * indent's ids, copies lrdetails into a new LrEntryEntity and opens LrDetailPage on that copy.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using static Booking_Delivery_App.Model.IndentEntity;
using Booking_Delivery_App.Renderer;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using dotMorten.Xamarin.Forms;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Essentials.Permissions;

namespace Booking_Delivery_App.View
{
    public partial class PickupPage : TabbedPage
    {
        /// <summary>
        /// Checks GC No, created date, GC type and consignee in that order and stops at the first
        /// gap with a single alert. DisplayAlert is not awaited, so false is returned while the
        /// alert is still showing. True comes back only when all four checks pass.
        /// </summary>
        private bool ValidateInput()
        {
            // The GC type check dereferences vm, so the binding context must be an
            // LrDetailViewModel by then.
            LrDetailViewModel vm = (this.BindingContext as LrDetailViewModel);
            if (string.IsNullOrEmpty(GCNo.Text))
            {
                Application.Current.MainPage.DisplayAlert("Message", "Please Enter GC No!!", "Ok");                

                return false;
            }
            else if (CreatedDate.Date == null)
            {
                Application.Current.MainPage.DisplayAlert("Message", "Please Select Created Date!!", "Ok");

                return false;
            }                       
            else if (vm.selectedType == null)
            {
                Application.Current.MainPage.DisplayAlert("Message", "Please Select GC Type!!", "Ok");

                return false;
            }           
            else if (string.IsNullOrEmpty(Consignee.Text))
            {
                Application.Current.MainPage.DisplayAlert("Message", "Please Select Consignee!!", "Ok");

                return false;
            }

            return true;
        }

        private void PayType_SelectedIndexChanged(object sender, EventArgs e)
        {
            Picker picker = sender as Picker;
            // The as-cast yields null when nothing is selected or the item is not an
            // ObjectReference, and that null is then stored as the payment type.
            ObjectReference item = picker.SelectedItem as ObjectReference;
            olrHead.PaymentType = new ObjectReference();           
            olrHead.PaymentType = item;           
        }
        private async void BtnNewConsignee_Clicked(object sender, EventArgs e)
        {
            // Opens the shared consignee popup instance; no new popup is created per click.
            await PopupNavigation.Instance.PushAsync(_ConsigneePopup);
        }

        private void Consigne_SuggestionChosen(object sender, AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var choice = e.SelectedItem as ObjectReference;
                // A non-ObjectReference selection becomes null here, which clears the consignee on
                // the head.
                olrHead.Consignee = choice;
            }
        }

        private async void Consigne_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            LrDetailViewModel vm = this.BindingContext as LrDetailViewModel;
            AutoSuggestBox Consignee = (AutoSuggestBox)sender;
            // Only typed input triggers a lookup, so text set by code, such as when a suggestion
            // is picked, does not start another query.
            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // Fewer than three characters clears the list. Typing "Ab" empties it, and "Abc"
                // calls ConsigneeLookupData("Abc").
                if (string.IsNullOrEmpty(Consignee.Text) || Consignee.Text.Length < 3)
                    Consignee.ItemsSource = null;

                else
                {
                    var ConsigneeSuggestions = await vm.ConsigneeLookupData(Consignee.Text);
                    Consignee.ItemsSource = ConsigneeSuggestions.ToList();
                }
            }
        }

        private void Consigne_QuerySubmitted(object sender, AutoSuggestBoxQuerySubmittedEventArgs e)
        {
            LrDetailViewModel vm = this.BindingContext as LrDetailViewModel;
            // GCPayableBy is enabled only when a listed suggestion was submitted; free text leaves
            // it unchanged.
            if (e.ChosenSuggestion != null)
            {                  
                GCPayableBy.IsEnabled = true;                
            }
        }

        private async void BtnNewConsignor_Clicked(object sender, EventArgs e)
        {
            // Opens the same _ConsigneePopup instance that the consignee button uses.
            await PopupNavigation.Instance.PushAsync(_ConsigneePopup);
        }

        private void Consignor_SuggestionChosen(object sender, AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var choice = e.SelectedItem as ObjectReference;                
                olrHead.Consignor = new ObjectReference();                
                olrHead.Consignor = choice;                
            }
        }

        private async void Consignor_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            LrDetailViewModel vm = this.BindingContext as LrDetailViewModel;
            AutoSuggestBox consigner = (AutoSuggestBox)sender;
            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // Uses the same three-character threshold as the consignee box before calling
                // ConsignorLookupData.
                if (string.IsNullOrEmpty(consigner.Text) || consigner.Text.Length < 3)
                    consigner.ItemsSource = null;

                else
                {
                    var ConsignorSuggestions = await vm.ConsignorLookupData(consigner.Text);
                    consigner.ItemsSource = ConsignorSuggestions.ToList();
                }
            }
        }

        private void Consignor_QuerySubmitted(object sender, AutoSuggestBoxQuerySubmittedEventArgs e)
        {            
            if (e.ChosenSuggestion != null)
            {                
                GCPayableBy.IsEnabled = true;                
            }
        }     

        async void btnGenerateCN_Clicked(System.Object sender, System.EventArgs e)
        {

            // Booking blocks generation outright; among all other states, only Approved proceeds.
            if (lrdetails.lrHead.OperationalStatus.Text != "Booking")
            {
                if (lrdetails.lrHead.OperationalStatus.Text == "Approved")
                {
                    // GetSeedData is async void and is not awaited, so navigation below does not
                    // wait for its request.
                    GetSeedData();
                    // Writes the indent's LrId and RowId into IndentId and IndentRowId on the
                    // original lrdetails before it is copied, so both objects hold them.
                    lrdetails.lrHead.IndentId = lrdetails.lrHead.LrId;
                    lrdetails.lrHead.IndentRowId = lrdetails.lrHead.RowId;
                    // The JSON round trip builds a separate LrEntryEntity whose properties are
                    // matched by name. LrDetailPage therefore edits the copy, not lrdetails.
                    LrEntryEntity lrdetail = JsonConvert.DeserializeObject<LrEntryEntity>(JsonConvert.SerializeObject(lrdetails));
                    await Navigation.PushAsync(new LrDetailPage(lrdetail));
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Message", "Please approve indent!", "Ok");
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Message", "Indent already in booking state!", "Ok");
            }
        }

        /// <summary>
        /// Builds a Seed request: context 0, the current session info and one JSON packet with a
        /// null LrId and the company's ClientCode. A loading HUD is shown for the duration of the
        /// call.
        /// </summary>
        private async void GetSeedData()
        {           
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.context = 0;
            oInput.component = (int)Component.Seed;
            oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
            oInput.dataInPacket = new List<string>();

            Dictionary<string, string> values = new Dictionary<string, string>
                {
                    { "LrId", null },
                    { "ClientCode", App.Company.ClientCode }
                };

            oInput.dataInPacket.Add(JsonConvert.SerializeObject(values));

            DependencyService.Get<IHud>().Show("Loading...");

            RestService restservice = new RestService();
            var resp = await restservice.GetSeedData(oInput);

            DependencyService.Get<IHud>().Dismiss();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text is accepted so the field can be cleared.
            if (string.IsNullOrEmpty(e.NewTextValue)) return;
            double result;
            // Any text that double.TryParse rejects is replaced by the previous value. For
            // example, typing "a" after "12" restores "12".
            if (!double.TryParse(e.NewTextValue, out result))
            {
                ((Entry)sender).Text = e.OldTextValue;
            }
        }

     
    }
}
