/*
 * Drives the booking tab of the LR detail page. GetBookingPageConfig fetches per-client settings
 * from the server and uses each entry to show or hide a field's input, label, frame and stack, and
 * to set the label's caption. The TextChanged handlers fill the auto-suggest boxes by asking the
 * LrDetailViewModel for matches once three or more characters are typed. The SuggestionChosen and
 * QuerySubmitted handlers copy the picked ObjectReference into the shared olrHead record that the
 * constructor prepares. Choosing who pays fills the billing party and payment type from the
 * consignor or consignee already picked, and the item handlers open GCItemsDetailPage.
 */
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using dotMorten.Xamarin.Forms;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    public partial class LrDetailPage : TabbedPage
    {
        /// <summary>
        /// Declared async void, so the constructor starts it without awaiting. Visibility and
        /// captions are applied only when the response arrives, after the rest of the constructor
        /// has run.
        /// </summary>
        private async void GetBookingPageConfig()
        {
            // The request names the operation and the current client code, so each client gets its
            // own layout.
            Dictionary<string, string> values = new Dictionary<string, string>
                {
                 { "Type", "GetConfig"},
                 { "ClientCode", App.Company.ClientCode}
                };

            // The loading overlay is shown before the await, and each branch below dismisses it
            // once its work is done.
            DependencyService.Get<Interfaces.IHud>().Show("Loading...");

            RestService restservice = new RestService();
            apiDataOutWrap res = await restservice.GetBookingPageConfig(values);
            // A Result above zero counts as success. Zero or a negative value goes to the error
            // alert, and no field visibility changes.
            if (res.Result > 0)
            {
                // Only the first packet is read. It must hold a JSON array of PageConfig entries.
                List<PageConfig> oPageConfigList = JsonConvert.DeserializeObject<List<PageConfig>>(res.dataOutPacket[0]);
                // DeserializeObject yields null for a JSON null. In that case nothing is toggled,
                // but the overlay is still dismissed.
                if (oPageConfigList != null)
                {
                    // Entries are applied in list order, so if a control name appears twice, the
                    // later entry's Visible and Caption win.
                    foreach (PageConfig o in oPageConfigList)
                    {
                        // Each case ties one configured name to a group of controls. The input,
                        // its label and its frame share one Visible flag so they appear or vanish
                        // together, and Caption replaces the label text.
                        switch (o.Control_Name)
                        {
                            case "GC_Check":
                                GC_Check.IsVisible = o.Visible;
                                lblGcNoCheck.IsVisible = o.Visible;
                                lblGcNoCheck.Text = o.Caption;
                                break;
                            case "GCNo":
                                GCNo.IsVisible = o.Visible;
                                lblGcNo.IsVisible = o.Visible;
                                lblGcNo.Text = o.Caption;
                                SGcNo.IsVisible = o.Visible;
                                FrmGCNo.IsVisible = o.Visible;
                                break;
                            case "CreatedDate":
                                CreatedDate.IsVisible = o.Visible;
                                lblEntryDate.IsVisible = o.Visible;
                                lblEntryDate.Text = o.Caption;
                                FrmCreatedDate.IsVisible = o.Visible;
                                break;
                            case "GCType":
                                GCType.IsVisible = o.Visible;
                                lblGCType.IsVisible = o.Visible;
                                lblGCType.Text = o.Caption;
                                FrmGCType.IsVisible = o.Visible;
                                break;
                            case "RefNo":
                                RefNo.IsVisible = o.Visible;
                                lblRefNo.IsVisible = o.Visible;
                                lblRefNo.Text = o.Caption;
                                FrmRefNo.IsVisible = o.Visible;
                                break;
                            case "BookingLocation":
                                BookingLocation.IsVisible = o.Visible;
                                FrmBookingLocation.IsVisible = o.Visible;
                                lblBookingLocation.IsVisible = o.Visible;
                                lblBookingLocation.Text = o.Caption;
                                break;
                            case "Consignor":
                                Consignor.IsVisible = o.Visible;
                                lblConsignor.IsVisible = o.Visible;
                                lblConsignor.Text = o.Caption;
                                FrmConsignor.IsVisible = o.Visible;
                                break;
                            case "Consignee":
                                Consignee.IsVisible = o.Visible;
                                lblConsignee.IsVisible = o.Visible;
                                lblConsignee.Text = o.Caption;
                                FrmConsignee.IsVisible = o.Visible;
                                break;
                            case "ToCity":
                                ToCity.IsVisible = o.Visible;
                                lblDelLocation.IsVisible = o.Visible;
                                SDelLocation.IsVisible = o.Visible;
                                lblDelLocation.Text = o.Caption;
                                FrmToCity.IsVisible = o.Visible;
                                break;
                            case "DelAt":
                                DeliveryArea.IsVisible = o.Visible;
                                lblDeliveryArea.IsVisible = o.Visible;
                                lblDeliveryArea.Text = o.Caption;
                                FrmDeliveryArea.IsVisible = o.Visible;
                                break;
                            case "ToBranch":
                                ToBranch.IsVisible = o.Visible;
                                lblToBranch.IsVisible = o.Visible;
                                lblToBranch.Text = o.Caption;
                                FrmToBranch.IsVisible = o.Visible;
                                SToBranch.IsVisible = o.Visible;
                                break;
                            case "VehicleNo":
                                VehicleNo.IsVisible = o.Visible;
                                lblVehicleNo.IsVisible = o.Visible;
                                lblVehicleNo.Text = o.Caption;
                                FrmVehicleNo.IsVisible = o.Visible;
                                break;
                            case "VehicleType":
                                VehicleType.IsVisible = o.Visible;
                                FrmVehicleType.IsVisible = o.Visible;
                                lblVehicleType.IsVisible = o.Visible;
                                lblVehicleType.Text = o.Caption;
                                break;
                            case "GCPayableBy":
                                GCPayableBy.IsVisible = o.Visible;
                                lblGCPayableBy.IsVisible = o.Visible;
                                lblGCPayableBy.Text = o.Caption;
                                FrmGCPayableBy.IsVisible = o.Visible;
                                break;
                            case "BillingParty":
                                BillingParty.IsVisible = o.Visible;
                                lblBillingParty.IsVisible = o.Visible;
                                lblBillingParty.Text = o.Caption;
                                FrmBillingParty.IsVisible = o.Visible;
                                break;
                            case "BillingPartyGst":
                                BillingPartyGst.IsVisible = o.Visible;
                                lblBillingPartyGstNo.IsVisible = o.Visible;
                                lblBillingPartyGstNo.Text = o.Caption;
                                FrmBillingPartyGst.IsVisible = o.Visible;
                                break;
                            case "PayType":
                                PayType.IsVisible = o.Visible;
                                lblPayType.IsVisible = o.Visible;
                                lblPayType.Text = o.Caption;
                                FrmPayType.IsVisible = o.Visible;
                                break;

                            // This entry reuses the Visible flag to enable or disable the payment
                            // type picker and sets no caption. Its visibility still comes from the
                            // separate "PayType" entry.
                            case "PayTypeIsEnabled":
                                PayType.IsEnabled = o.Visible;
                                break;

                            case "BillingStation":
                                BillingStation.IsVisible = o.Visible;
                                lblBillingStation.IsVisible = o.Visible;
                                lblBillingStation.Text = o.Caption;
                                FrmBillingStation.IsVisible = o.Visible;
                                break;
                            case "TransportMode":
                                TransportMode.IsVisible = o.Visible;
                                lblTransportMode.IsVisible = o.Visible;
                                lblTransportMode.Text = o.Caption;
                                FrmTransportMode.IsVisible = o.Visible;
                                break;
                            case "EwayBillNo":
                                EWayBillNo.IsVisible = o.Visible;
                                FrmEWayBillNo.IsVisible = o.Visible;
                                lblEWayBillNo.IsVisible = o.Visible;
                                lblEWayBillNo.Text = o.Caption;
                                break;
                            case "SpecialRemarks":
                                Remark.IsVisible = o.Visible;
                                FrmRemark.IsVisible = o.Visible;
                                lblSpecialRemarks.IsVisible = o.Visible;
                                lblSpecialRemarks.Text = o.Caption;
                                break;
                            // Names with no case here are ignored, so unknown server entries leave
                            // the page unchanged.
                            default:
                                break;
                        }
                    }
                }
                DependencyService.Get<Interfaces.IHud>().Dismiss();
            }
            else
            {
                // The alert is awaited before Dismiss, so the loading overlay stays up until the
                // user taps Okay.
                await DisplayAlert("Error!", "Fail to load response, contact admin!!", "Okay");
                DependencyService.Get<Interfaces.IHud>().Dismiss();
            }
        }

        /// <summary>
        /// Walks the list and returns the zero-based index of the first entry whose Text equals the
        /// selected entry's Text. With no match it returns the list's count, for example 3 for a
        /// three-item list. A null selected entry or null Text throws.
        /// </summary>
        private int GetSelectedTobranch(List<ObjectReference> Tobranch, ObjectReference selectedtobranch)
        {
            int i = 0;
            foreach (ObjectReference o in Tobranch)
            {
                if (o.Text.ToString() == selectedtobranch.Text.ToString())
                {
                    return i;
                }
                i++;
            }
            return i;

        }
        /// <summary>
        /// Same search as GetSelectedTobranch but compares Code. The constructor uses it to turn a
        /// loaded GC type, vehicle type, payer or transport mode into a picker index. Example:
        /// codes ["1","2","5"] with selected "5" give 2; "9" gives 3.
        /// </summary>
        private int GetSelectedGCType(List<ObjectReference> gCType, ObjectReference selectedType)
        {
            int i = 0;
            foreach (ObjectReference o in gCType)
            {
                if (o.Code.ToString() == selectedType.Code.ToString())
                {
                    return i;
                }
                i++;
            }
            return i;

        }
        /// <summary>
        /// BindingContext is set to an LrDetailViewModel by the constructor, so vm is available
        /// here.
        /// </summary>
        private async void Consignor_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            LrDetailViewModel vm = BindingContext as LrDetailViewModel;

            var consigner = (AutoSuggestBox)sender;

            // https://github.com/dotMorten/XamarinFormsControls#AutoSuggestBox
            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // Suggestions are cleared below three characters. For example, "AB" empties the
                // list, and "ABC" queries the view model.
                if (string.IsNullOrEmpty(consigner.Text) || consigner.Text.Length < 3)
                    consigner.ItemsSource = null;
                else
                {
                    var ConsignorSuggestions = await vm.ConsignorLookupData(consigner.Text);
                    // The lookup result is copied into a list before being handed to the control.
                    consigner.ItemsSource = ConsignorSuggestions.ToList();
                }
            }
        }

        /// <summary>
        /// Vehicle number lookup using the same three-character rule. Picking a vehicle is handled
        /// in VehicleNo_QuerySubmitted.
        /// </summary>
        private async void VehicleNo_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            LrDetailViewModel vm = BindingContext as LrDetailViewModel;
            var vehicleNo = (AutoSuggestBox)sender;

            // https://github.com/dotMorten/XamarinFormsControls#AutoSuggestBox
            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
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
        /// Booking location lookup. The chosen item is handled in BookingLocation_SuggestionChosen.
        /// </summary>
        private async void BookingLocation_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            LrDetailViewModel vm = BindingContext as LrDetailViewModel;
            var location = (AutoSuggestBox)sender;

            // https://github.com/dotMorten/XamarinFormsControls#AutoSuggestBox
            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                if (string.IsNullOrEmpty(location.Text) || location.Text.Length < 3)
                    BookingLocation.ItemsSource = null;
                else
                {
                    var LocationSuggestions = await vm.GetBookingLocationLookupData(location.Text);
                    BookingLocation.ItemsSource = LocationSuggestions.ToList();
                }
            }
        }
        /// <summary>
        /// Billing party lookup with the same user-input and three-character rules as the other
        /// boxes.
        /// </summary>
        private async void BillingParty_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            LrDetailViewModel vm = BindingContext as LrDetailViewModel;
            var billingpary = (AutoSuggestBox)sender;

            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                if (string.IsNullOrEmpty(billingpary.Text) || billingpary.Text.Length < 3)
                    BillingParty.ItemsSource = null;
                else
                {
                    var BillingParySuggestions = await vm.BillingPartyLookupData(billingpary.Text);
                    BillingParty.ItemsSource = BillingParySuggestions.ToList();
                }
            }
        }
        /// <summary>
        /// Billing station lookup. Unlike the other lookups, its result is kept in the
        /// BillingSuggestions field instead of a local.
        /// </summary>
        private async void BillingStation_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            LrDetailViewModel vm = BindingContext as LrDetailViewModel;
            var billingstation = (AutoSuggestBox)sender;

            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                if (string.IsNullOrEmpty(billingstation.Text) || billingstation.Text.Length < 3)
                    BillingStation.ItemsSource = null;
                else
                {
                    BillingSuggestions = await vm.BillingStationLookupData(billingstation.Text);
                    BillingStation.ItemsSource = BillingSuggestions.ToList();
                }
            }
        }
        /// <summary>
        /// The chosen location becomes both the collection area and the collection address, and is
        /// also kept in Selectedbookingloc. The fresh ObjectReference is replaced at once, so both
        /// head fields end up pointing at the same chosen object.
        /// </summary>
        private void BookingLocation_SuggestionChosen(object sender, AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            // https://github.com/dotMorten/XamarinFormsControls#AutoSuggestBox1
            if (e.SelectedItem != null)
            {
                Selectedbookingloc = e.SelectedItem as ObjectReference;
                olrHead.CollectionArea = new ObjectReference();
                olrHead.CollectionArea = Selectedbookingloc;
                olrHead.CollectionAddress = new ObjectReference();
                olrHead.CollectionAddress = Selectedbookingloc;
            }
        }
        /// <summary>
        /// Stores the chosen consignor. GCPayableBy_SelectedIndexChanged later copies it into the
        /// billing party.
        /// </summary>
        private void Consignor_SuggestionChosen(object sender, AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            // https://github.com/dotMorten/XamarinFormsControls#AutoSuggestBox1
            if (e.SelectedItem != null)
            {
                ObjectReference objectReference = e.SelectedItem as ObjectReference;
                olrHead.Consignor = objectReference;
            }
        }
        /// <summary>
        /// The payer picker becomes enabled only when the query ends with a chosen suggestion, not
        /// with free text.
        /// </summary>
        private void Consignor_QuerySubmitted(object sender, AutoSuggestBoxQuerySubmittedEventArgs e)
        {
            if (e.ChosenSuggestion != null)
            {
                GCPayableBy.IsEnabled = true;
            }
        }
        /// <summary>
        /// Consignee lookup. The lookup source depends on the MOBILEAPP_PARTY_LOOKUPCONTEXT seed
        /// setting.
        /// </summary>
        private async void Consignee_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            LrDetailViewModel vm = BindingContext as LrDetailViewModel;

            // This local shadows the page's Consignee field, so the lines below act on the sender.
            var Consignee = (AutoSuggestBox)sender;

            // https://github.com/dotMorten/XamarinFormsControls#AutoSuggestBox
            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                if (string.IsNullOrEmpty(Consignee.Text) || Consignee.Text.Length < 3)
                    Consignee.ItemsSource = null;
                else
                {
                    // With context "2", consignee lookup needs a delivery location first.
                    // App.sectedTocity is set in ToCity_SuggestionChosen, and the lookup uses
                    // GetConsigneeLookupData. Any other value uses ConsigneeLookupData with no
                    // such precondition.
                    if (App.seedData.AppVariables.MOBILEAPP_PARTY_LOOKUPCONTEXT == "2")
                    {
                        if (App.sectedTocity != null)
                        {
                            var ConsigneeSuggestions = await vm.GetConsigneeLookupData(Consignee.Text);
                            Consignee.ItemsSource = ConsigneeSuggestions.ToList();
                        }
                        else
                        {
                            // This alert appears on every qualifying keystroke until a delivery
                            // location is chosen.
                            await Application.Current.MainPage.DisplayAlert("Message", "Please Select Del. Location!!", "Ok");
                        }
                    }
                    else
                    {
                        var ConsigneeSuggestions = await vm.ConsigneeLookupData(Consignee.Text);
                        Consignee.ItemsSource = ConsigneeSuggestions.ToList();
                    }
                }
            }
        }
        /// <summary>
        /// Like Consignor_QuerySubmitted, this enables the payer picker only after a suggestion is
        /// actually chosen.
        /// </summary>
        private void Consignee_QuerySubmitted(object sender, AutoSuggestBoxQuerySubmittedEventArgs e)
        {
            LrDetailViewModel vm = BindingContext as LrDetailViewModel;
            // https://github.com/dotMorten/XamarinFormsControls#AutoSuggestBox1
            if (e.ChosenSuggestion != null)
            {
                GCPayableBy.IsEnabled = true;
            }
        }
        /// <summary>
        /// Stores the chosen consignee, which the payer handler copies when "Consignee" pays.
        /// </summary>
        private void Consignee_SuggestionChosen(object sender, AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            // https://github.com/dotMorten/XamarinFormsControls#AutoSuggestBox1
            if (e.SelectedItem != null)
            {
                ObjectReference objectReference = e.SelectedItem as ObjectReference;
                olrHead.Consignee = objectReference;
            }
        }
        /// <summary>
        /// Typed text alone never updates olrHead.BillingParty; only a chosen suggestion does.
        /// </summary>
        private void BillingParty_SuggestionChosen(object sender, AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            // https://github.com/dotMorten/XamarinFormsControls#AutoSuggestBox1
            if (e.SelectedItem != null)
            {
                ObjectReference objectReference = e.SelectedItem as ObjectReference;
                olrHead.BillingParty = objectReference;
            }
        }

        /// <summary>
        /// The chosen billing station goes into BillingStationBranch on the head.
        /// </summary>
        private void BillingStation_SuggestionChosen(object sender, AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            // https://github.com/dotMorten/XamarinFormsControls#AutoSuggestBox1
            if (e.SelectedItem != null)
            {
                ObjectReference objectReference = e.SelectedItem as ObjectReference;
                olrHead.BillingStationBranch = objectReference;
            }
        }

        /// <summary>
        /// Acts only when the submitted suggestion is an ObjectReference, so typed text without a
        /// pick changes nothing. The vehicle is stored in both olrHead and the view model.
        /// </summary>
        private void VehicleNo_QuerySubmitted(object sender, AutoSuggestBoxQuerySubmittedEventArgs e)
        {
            LrDetailViewModel vm = BindingContext as LrDetailViewModel;
            if (e.ChosenSuggestion is ObjectReference)
            {
                olrHead.VehicleNo = new ObjectReference();
                olrHead.VehicleNo = e.ChosenSuggestion as ObjectReference;
                vm.selectedVehicleNo = e.ChosenSuggestion as ObjectReference;

                if ((e.ChosenSuggestion) is ObjectReference)
                {
                    // GetSelectedIdex finds the first VehicleType entry whose Code equals the
                    // chosen vehicle's Code. With no match, it returns the list count.
                    VehicleType.SelectedIndex = GetSelectedIdex(((e.ChosenSuggestion) as ObjectReference), vm.VehicleType);
                }
            }
        }
        /// <summary>
        /// Reads ToCity directly rather than the sender; the rules are the same as the other
        /// lookups.
        /// </summary>
        private async void ToCity_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            LrDetailViewModel vm = BindingContext as LrDetailViewModel;
            var DelLocation = (AutoSuggestBox)sender;
            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                if (string.IsNullOrEmpty(ToCity.Text) || ToCity.Text.Length < 3)
                    ToCity.ItemsSource = null;
                else
                {
                    var DellocationSuggestions = await vm.DelLocationLookupData(ToCity.Text);
                    ToCity.ItemsSource = DellocationSuggestions.ToList();
                }
            }
        }
        /// <summary>
        /// The chosen city fills both ToCity and DeliveryAddress on the head. It is also stored in
        /// App.sectedTocity, which unlocks consignee lookups under context "2". ConsigneeEnable
        /// turns the consignee box on.
        /// </summary>
        private void ToCity_SuggestionChosen(object sender, AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            LrDetailViewModel vm = BindingContext as LrDetailViewModel;
            if (e.SelectedItem != null)
            {
                var city = e.SelectedItem as ObjectReference;
                if (city != null)
                {
                    olrHead.ToCity = new ObjectReference();
                    olrHead.ToCity = city;
                    App.sectedTocity = city;

                    olrHead.DeliveryAddress = new ObjectReference();
                    olrHead.DeliveryAddress = city;
                    vm.ConsigneeEnable = true;
                }
            }
        }
        private async void DeliveryArea_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            LrDetailViewModel vm = BindingContext as LrDetailViewModel;
            var DelAt = (AutoSuggestBox)sender;
            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                if (string.IsNullOrEmpty(DeliveryArea.Text) || DeliveryArea.Text.Length < 3)
                    DeliveryArea.ItemsSource = null;
                else
                {
                    var DelAtSuggestions = await vm.DelAtLookupData(DeliveryArea.Text);
                    DeliveryArea.ItemsSource = DelAtSuggestions.ToList();
                }
            }
        }
        /// <summary>
        /// Delivery area suggestions are ObjectListReference items. Their Code and Text are copied
        /// into a new ObjectReference rather than stored directly. Any other item type makes area
        /// null, and nothing changes.
        /// </summary>
        private void DeliveryArea_SuggestionChosen(object sender, AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            LrDetailViewModel vm = BindingContext as LrDetailViewModel;
            if (e.SelectedItem != null)
            {
                var area = e.SelectedItem as ObjectListReference;
                if (area != null)
                {
                    olrHead.DeliveryArea = new ObjectReference();
                    olrHead.DeliveryArea.Code = area.Code;
                    olrHead.DeliveryArea.Text = area.Text;
                }
            }
        }
        /// <summary>
        /// Branch lookup for the destination branch, fed by vm.BranchLookupData.
        /// </summary>
        private async void ToBranch_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            LrDetailViewModel vm = BindingContext as LrDetailViewModel;
            var DelLocation = (AutoSuggestBox)sender;
            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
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
        /// A selected item that is not an ObjectReference sets ToBranch to null, because of the as
        /// cast.
        /// </summary>
        private void ToBranch_SuggestionChosen(object sender, AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ObjectReference objectReference = e.SelectedItem as ObjectReference;
                olrHead.ToBranch = objectReference;
            }
        }

        /// <summary>
        /// Index search by Code. It returns the first match, or the list count when none matches.
        /// </summary>
        private int GetSelectedIdex(ObjectReference vehicleNo, List<ObjectReference> vehicleType)
        {
            int i = 0;
            foreach (ObjectReference objectReference in vehicleType)
            {
                if (objectReference.Code.ToString() == vehicleNo.Code.ToString())
                {
                    return i;
                }
                i++;
            }
            return i;
        }

        /// <summary>
        /// The payer comes from vm.selectedGCPayableBy, not from the picker itself. A null payer
        /// throws on .Text below. Payer texts other than the three handled leave billing party and
        /// payment type as they were.
        /// </summary>
        private async void GCPayableBy_SelectedIndexChanged(object sender, EventArgs e)
        {
            LrDetailViewModel vm = BindingContext as LrDetailViewModel;
            olrHead.PayableBy = vm.selectedGCPayableBy;
            List<ObjectReference> pay = vm.PaymentType;
            // "Billing Party" copies the consignor as billing party and selects the "TBB" payment
            // type.
            if (olrHead.PayableBy.Text == "Billing Party")
            {
                if (olrHead.Consignor != null)
                {
                    // Setting Text from code does not count as user input, so
                    // BillingParty_TextChanged runs no lookup here.
                    BillingParty.Text = olrHead.Consignor.Text;
                    BillingParty.TextMemberPath = "Text";
                    olrHead.BillingParty = olrHead.Consignor;
                }
                else
                {
                    // When no consignor has been chosen, the alert is shown but the payment type
                    // below is still set.
                    await Application.Current.MainPage.DisplayAlert("Message", "Please select consignor! ", "Ok");
                }

                // The loop does not stop at a match. If several entries share the text, the last
                // one is selected.
                foreach (ObjectReference o in pay)
                {
                    if (o.Text == "TBB")
                    {
                        PayType.SelectedItem = o;
                        olrHead.PaymentType = PayType.SelectedItem as ObjectReference;
                    }

                }
            }
            else if (olrHead.PayableBy.Text == "Consignee")
            {
                // "Consignee" copies the consignee as billing party and selects "To Pay".
                if (olrHead.Consignee != null)
                {
                    BillingParty.Text = olrHead.Consignee.Text;
                    BillingParty.TextMemberPath = "Text";
                    olrHead.BillingParty = olrHead.Consignee;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Message", "Please select consignee! ", "Ok");
                }
                foreach (ObjectReference o in pay)
                {
                    if (o.Text == "To Pay")
                    {
                        PayType.SelectedItem = o;
                        olrHead.PaymentType = PayType.SelectedItem as ObjectReference;
                    }

                }

            }
            else if (olrHead.PayableBy.Text == "Consignor")
            {
                // "Consignor" copies the consignor as billing party and selects "Paid".
                if (olrHead.Consignor != null)
                {
                    BillingParty.Text = olrHead.Consignor.Text;
                    BillingParty.TextMemberPath = "Text";
                    olrHead.BillingParty = olrHead.Consignor;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Message", "Please select consignor! ", "Ok");
                }
                foreach (ObjectReference o in pay)
                {
                    if (o.Text == "Paid")
                    {
                        PayType.SelectedItem = o;
                        olrHead.PaymentType = PayType.SelectedItem as ObjectReference;
                    }
                }

            }
        }

        #region LorryReceiptItems
        /// <summary>
        /// Passes the current entry to the items page through App.LrEntryEntity and clears
        /// App.IndentLrEntryEntity. It opens GCItemsDetailPage with null to add a new item.
        /// lrdetails is null on a new entry.
        /// </summary>
        private void AddItem_Clicked(object sender, EventArgs e)
        {
            App.LrEntryEntity = lrdetails;
            App.IndentLrEntryEntity = null;
            Navigation.PushAsync(new GCItemsDetailPage(null));
        }
        /// <summary>
        /// Clearing the selection first lets the same row raise ItemTapped again. The local
        /// lrdetails shadows the page field and holds the tapped item.
        /// </summary>
        private void ItemList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            GCList.SelectedItem = null;
            var lrdetails = e.Item as LrDetail;
            if (lrdetails != null)
                Navigation.PushAsync(new GCItemsDetailPage(lrdetails));
        }
        #endregion
    }
}
