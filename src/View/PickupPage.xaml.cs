/*
 * Code-behind for a tabbed page that either edits an existing LR entry or starts a new one, and
 * keeps the entry's head in the olrHead field. The constructor picks the mode from whether an
 * entry is passed. In edit mode it copies the entry's head references into olrHead and fills the
 * form controls and pickers. In new mode it seeds olrHead with defaults picked by display text
 * from the view model's lists and shows the next GC number hint. Both modes bind the page to an
 * LrDetailViewModel, and the handlers below rely on it: GCNo is padded to the configured length
 * when focus leaves it, and the two autosuggest boxes query the view model.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Model;
using static Booking_Delivery_App.Model.IndentEntity;
using Booking_Delivery_App.ViewModel;
using dotMorten.Xamarin.Forms;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    public partial class PickupPage : TabbedPage
    {
        /// <summary>
        /// Head record built up by the constructor and updated by the event handlers. It starts as
        /// an empty IndentHead, so any reference the constructor never assigns stays at its
        /// default.
        /// </summary>
        IndentHead olrHead = new IndentHead();
        /// <summary>
        /// Entry passed in for editing. It is assigned only in the edit branch of the constructor
        /// and stays null for a new entry.
        /// </summary>
        IndentEntryEntity lrdetails;
        ConsigneePopUpPage _ConsigneePopup;

        /// <summary>
        /// A non-null _olrentry opens the page in edit mode; null opens it for a new entry. Each
        /// branch has its own try/catch, so a failure part-way through shows an error alert and
        /// leaves the page half-filled instead of throwing out of the constructor.
        /// </summary>
        public PickupPage(IndentEntryEntity _olrentry)
        {
            InitializeComponent();
            _ConsigneePopup = new ConsigneePopUpPage();
            if (_olrentry != null)
            {
                try
                {
                    // In edit mode the save button is relabelled so the same page serves for both
                    // create and update.
                    SaveLrEntry.Text = "Update LR Entry";
                    lrdetails = _olrentry;
                    // The detail rows come straight from the passed entry, so the list shows that
                    // entry's objects and not the view model's copy.
                    GCList.ItemsSource = lrdetails.lrDetails;
                    // The JSON round trip turns the IndentEntryEntity into an LrEntryEntity by
                    // matching property names. The view model therefore gets a separate object
                    // graph, and its edits don't reach lrdetails.
                    var jsonString = JsonConvert.SerializeObject(_olrentry);
                    var _newLrDetails = JsonConvert.DeserializeObject<LrEntryEntity>(jsonString);
                    BindingContext = new LrDetailViewModel(Navigation, _newLrDetails);
                    GCNo.Text = lrdetails.lrHead.LrId;
                    // CreationDate is nullable, and .Value throws when it has no value; that
                    // exception ends up in the catch below.
                    CreatedDate.Date = lrdetails.lrHead.CreationDate.Value;
                    olrHead.RowId = lrdetails.lrHead.RowId;
                    olrHead.BillingParty = new ObjectReference();
                    // The new ObjectReference from the line above is replaced right away, so
                    // olrHead.BillingParty holds whatever the entry's head holds, including null.
                    // The same pattern repeats for each reference below.
                    olrHead.BillingParty = lrdetails.lrHead.BillingParty;
                    olrHead.CollectionArea = new ObjectReference();
                    olrHead.CollectionArea = lrdetails.lrHead.CollectionArea;
                    // Reading .Text here throws if the entry's CollectionArea is null. The same
                    // holds for Consignee, Consignor and ToCity just below.
                    BookingLocation.Text = lrdetails.lrHead.CollectionArea.Text;
                    olrHead.Consignee = new ObjectReference();
                    olrHead.Consignee = lrdetails.lrHead.Consignee;
                    Consignee.Text = lrdetails.lrHead.Consignee.Text;
                    olrHead.Consignor = new ObjectReference();
                    olrHead.Consignor = lrdetails.lrHead.Consignor;
                    Consignor.Text = lrdetails.lrHead.Consignor.Text;
                    olrHead.ToCity = new ObjectReference();
                    olrHead.ToCity = lrdetails.lrHead.ToCity;
                    ToCity.Text = lrdetails.lrHead.ToCity.Text;
                    Freight.Text = lrdetails.lrHead.Freight.ToString();
                    CurrentOutStanding.Text = lrdetails.lrHead.CurrentOutStanding.ToString();
                    Aging.Text = lrdetails.lrHead.Aging.ToString();

                    // BindingContext was set above, so this cast yields the view model created for
                    // this entry.
                    var LrDetailVM = BindingContext as LrDetailViewModel;
                    LrDetailVM.EnableGCPayableBy = true;
                    GCType.SelectedItem = lrdetails.lrHead.LrType;
                    // The item assigned just above may not be one of the list's own objects. The
                    // index is recomputed by matching Code, so the picker lands on the list's
                    // matching entry. A null selectedType throws inside GetSelectedGCType, and the
                    // catch handles it.
                    GCType.SelectedIndex = GetSelectedGCType(LrDetailVM.GCType, LrDetailVM.selectedType);
                    VehicleType.SelectedItem = lrdetails.lrHead.VehicleType;
                    // Only the vehicle type index is guarded against a missing selection; GC type
                    // and payable-by are looked up without a null check.
                    if (LrDetailVM.selectedVehicleType != null)
                    {
                        VehicleType.SelectedIndex = GetSelectedGCType(LrDetailVM.VehicleType, LrDetailVM.selectedVehicleType);
                    }
                    GCPayableBy.SelectedItem = lrdetails.lrHead.PayableBy;
                    GCPayableBy.SelectedIndex = GetSelectedGCType(LrDetailVM.PayableBy, LrDetailVM.selectedGCPayableBy);
                    PayType.SelectedItem = lrdetails.lrHead.PaymentType;
                    if (lrdetails.lrHead.PaymentType != null)
                    {
                        // PaymentType is passed straight from the entry head, unlike the other
                        // pickers, which use the view model's selected value.
                        PayType.SelectedIndex = GetSelectedGCType(LrDetailVM.PaymentType, lrdetails.lrHead.PaymentType);
                    }
                    Remark.Text = lrdetails.lrHead.Remarks;

                    olrHead.FranchiseAgent = new ObjectReference();
                    olrHead.FranchiseAgent = lrdetails.lrHead.FranchiseAgent;
                    olrHead.ChallanId = new ObjectReference();
                    olrHead.ChallanId = lrdetails.lrHead.ChallanId;
                    olrHead.UserCreated = new ObjectReference();
                    olrHead.UserCreated = lrdetails.lrHead.UserCreated;
                    olrHead.CollectionType = new ObjectReference();
                    olrHead.CollectionType = lrdetails.lrHead.CollectionType;
                    olrHead.FromBranch = new ObjectReference();
                    // When the entry has no FromBranch, the fresh reference is filled from the
                    // app's selected branch, using its Id as Code and its Name as Text.
                    if (lrdetails.lrHead.FromBranch != null)
                    {
                        olrHead.FromBranch = lrdetails.lrHead.FromBranch;
                    }
                    else
                    {
                        olrHead.FromBranch.Code = App.SelectedBranch.Id.ToString();
                        olrHead.FromBranch.Text = App.SelectedBranch.Name;
                    }

                    olrHead.DeliveryArea = new ObjectReference();
                    olrHead.DeliveryArea = lrdetails.lrHead.DeliveryArea;
                    olrHead.CreatedByBranch = new ObjectReference();
                    olrHead.CreatedByBranch = lrdetails.lrHead.CreatedByBranch;
                    olrHead.ChargeTmpl = new ObjectReference();
                    olrHead.ChargeTmpl = lrdetails.lrHead.ChargeTmpl;
                    olrHead.TaxTmpl = new ObjectReference();
                    olrHead.TaxTmpl = lrdetails.lrHead.TaxTmpl;
                    olrHead.OperationalStatus = new ObjectReference();
                    olrHead.OperationalStatus = lrdetails.lrHead.OperationalStatus;
                    olrHead.CurrentBranch = new ObjectReference();

                    // Same fallback as FromBranch: a missing CurrentBranch takes the app's
                    // selected branch.
                    if (lrdetails.lrHead.CurrentBranch != null)
                    {
                        olrHead.CurrentBranch = lrdetails.lrHead.CurrentBranch;
                    }
                    else
                    {
                        olrHead.CurrentBranch.Code = App.SelectedBranch.Id.ToString();
                        olrHead.CurrentBranch.Text = App.SelectedBranch.Name;
                    }

                    olrHead.CreatedForAccount = new ObjectReference();
                    olrHead.CreatedForAccount = lrdetails.lrHead.CreatedForAccount;
                    olrHead.Route = new ObjectReference();
                    olrHead.Route = lrdetails.lrHead.Route;
                    olrHead.CreatedForBusDept = new ObjectReference();
                    olrHead.CreatedForBusDept = lrdetails.lrHead.CreatedForBusDept;
                    olrHead.CollectionStatus = new ObjectReference();
                    olrHead.CollectionStatus = lrdetails.lrHead.CollectionStatus;
                    olrHead.CollectionAddress = new ObjectReference();
                    olrHead.CollectionAddress = lrdetails.lrHead.CollectionAddress;
                    olrHead.DeliveryAddress = new ObjectReference();
                    olrHead.DeliveryAddress = lrdetails.lrHead.DeliveryAddress;
                    olrHead.LrState = new ObjectReference();
                    olrHead.LrState = lrdetails.lrHead.LrState;
                    olrHead.BillingStationBranch = new ObjectReference();
                    olrHead.BillingStationBranch = lrdetails.lrHead.BillingStationBranch;
                    olrHead.ServiceTaxPayableBy = new ObjectReference();
                    olrHead.ServiceTaxPayableBy = lrdetails.lrHead.ServiceTaxPayableBy;
                    olrHead.InsuranceBy = new ObjectReference();
                    olrHead.InsuranceBy = lrdetails.lrHead.InsuranceBy;
                    olrHead.InsuranceCompany = new ObjectReference();
                    olrHead.InsuranceCompany = lrdetails.lrHead.InsuranceCompany;
                    olrHead.Contact = new ObjectReference();
                    olrHead.Contact = lrdetails.lrHead.Contact;
                    olrHead.GowdownBranch = new ObjectReference();
                    olrHead.GowdownBranch = lrdetails.lrHead.GowdownBranch;
                    olrHead.CCType = new ObjectReference();
                    olrHead.CCType = lrdetails.lrHead.CCType;
                    // ToCity is assigned a second time here with the same value it got earlier in
                    // the constructor.
                    olrHead.ToCity = new ObjectReference();
                    olrHead.ToCity = lrdetails.lrHead.ToCity;

                    // When the page type is "SME", the destination box shows the delivery area's
                    // text instead of the destination city's. olrHead.ToCity still holds the
                    // entry's ToCity either way.
                    if (App.seedData.AppVariables.JWFLRPAGETYPE == "SME")
                    {
                        ToCity.Text = lrdetails.lrHead.DeliveryArea.Text;
                    }
                    else
                    {
                        ToCity.Text = lrdetails.lrHead.ToCity.Text;
                    }
                    olrHead.City = new ObjectReference();
                    olrHead.City = lrdetails.lrHead.City;
                    olrHead.ReceiptMode = new ObjectReference();
                    olrHead.ReceiptMode = lrdetails.lrHead.ReceiptMode;
                    olrHead.ModificationReason = new ObjectReference();
                    olrHead.ModificationReason = lrdetails.lrHead.ModificationReason;
                    olrHead.AddressCountry = new ObjectReference();
                    olrHead.AddressCountry = lrdetails.lrHead.AddressCountry;
                    olrHead.AddressState = new ObjectReference();
                    olrHead.AddressState = lrdetails.lrHead.AddressState;
                    olrHead.AddressDistrict = new ObjectReference();
                    olrHead.AddressDistrict = lrdetails.lrHead.AddressDistrict;
                    olrHead.AddressCity = new ObjectReference();
                    olrHead.AddressCity = lrdetails.lrHead.AddressCity;
                    olrHead.Vendor = new ObjectReference();
                    olrHead.Vendor = lrdetails.lrHead.Vendor;
                    olrHead.NewVehicleType = new ObjectReference();
                    olrHead.NewVehicleType = lrdetails.lrHead.NewVehicleType;
                    olrHead.TransportVendor = new ObjectReference();
                    olrHead.TransportVendor = lrdetails.lrHead.TransportVendor;
                    olrHead.PickupCity = new ObjectReference();
                    olrHead.PickupCity = lrdetails.lrHead.PickupCity;
                    olrHead.DeliveryType = new ObjectReference();
                    olrHead.DeliveryType = lrdetails.lrHead.DeliveryType;
                    olrHead.DropCity = new ObjectReference();
                    olrHead.DropCity = lrdetails.lrHead.DropCity;
                    olrHead.SubDivision = new ObjectReference();
                    olrHead.SubDivision = lrdetails.lrHead.SubDivision;
                    olrHead.BillingStatus = new ObjectReference();
                    olrHead.BillingStatus = lrdetails.lrHead.BillingStatus;
                    // The null-coalescing keeps the selected-branch fallback built above when the
                    // entry has no FromBranch. Otherwise it reassigns the entry's own branch.
                    olrHead.FromBranch = lrdetails.lrHead.FromBranch ?? olrHead.FromBranch;
                    // This row id comes from the app's seed data and not from the entry being
                    // edited.
                    olrHead.FromBranchStateRowId = App.seedData.GcId.FromBranchStateRowId;
                    olrHead.ToBranch = new ObjectReference();
                    olrHead.ToBranch = lrdetails.lrHead.ToBranch;
                    olrHead.DeliveryArea = new ObjectReference();
                    olrHead.DeliveryArea = lrdetails.lrHead.DeliveryArea;
                    olrHead.CreatedByBranch = new ObjectReference();
                    olrHead.CreatedByBranch = lrdetails.lrHead.CreatedByBranch;
                    olrHead.ChargeTmpl = new ObjectReference();
                    olrHead.ChargeTmpl = lrdetails.lrHead.ChargeTmpl;
                    olrHead.TaxTmpl = new ObjectReference();
                    olrHead.TaxTmpl = lrdetails.lrHead.TaxTmpl;
                    olrHead.ConsignorState = new ObjectReference();
                    olrHead.ConsignorState = lrdetails.lrHead.ConsignorState;
                    olrHead.ConsigneeState = new ObjectReference();
                    olrHead.ConsigneeState = lrdetails.lrHead.ConsigneeState;
                    olrHead.BillingPartyState = new ObjectReference();
                    olrHead.BillingPartyState = lrdetails.lrHead.BillingPartyState;
                    olrHead.VehicleNo = new ObjectReference();
                    olrHead.VehicleNo= lrdetails.lrHead.VehicleNo;
                    olrHead.TransportMode = new ObjectReference();
                    // TransportMode is always set to this fixed text and code in edit mode,
                    // whatever the entry held.
                    olrHead.TransportMode.Text = "Surface";
                    olrHead.TransportMode.Code = "268436534";
                    olrHead.PickupCity = new ObjectReference();
                    olrHead.PickupCity = lrdetails.lrHead.PickupCity;
                    olrHead.DropCity = new ObjectReference();
                    olrHead.DropCity = lrdetails.lrHead.DropCity;
                    olrHead.SubDivision = new ObjectReference();
                    olrHead.SubDivision = lrdetails.lrHead.SubDivision;
                }
                catch (Exception ex)
                {
                    // The detailed message goes to the user and the short message to the debug
                    // output; the page stays open with whatever was filled before the failure.
                    AlertHelper.DisplayAlert(AlertConstants.Error, ExceptionHelper.GetDetailedError(ex), ButtonConstants.OkayButton);
                    Debug.WriteLine("\\tERROR {0}", ex.Message);
                }
            }
            else if (lrdetails == null)
            {
                try
                {
                    // A saved entry's hint takes precedence over the seed data hint for the next
                    // GC number shown.
                    if (App.SaveLREntry != null)
                    {
                        GCNo.Text = App.SaveLREntry.NextGcIdHint;
                    }
                    else GCNo.Text = App.seedData.GcId.NextGcIdHint;

                    // _olrentry is null here, and Newtonsoft turns null into the JSON text "null"
                    // and back into null. The view model is therefore constructed with a null
                    // entity.
                    var jsonString1 = JsonConvert.SerializeObject(_olrentry);
                    var _newLrDetails = JsonConvert.DeserializeObject<LrEntryEntity>(jsonString1);
                    BindingContext = new LrDetailViewModel(Navigation, _newLrDetails);
                    olrHead.FranchiseAgent = new ObjectReference();
                    olrHead.ChallanId = new ObjectReference();
                    olrHead.UserCreated = new ObjectReference();
                    // The logged-in user's Id is recorded as the creator of the new entry.
                    olrHead.UserCreated.Code = App.Login.Id.ToString();
                    // Each numeric box is parsed only when its text isn't null. Empty or
                    // non-numeric text makes Int32.Parse throw FormatException, which is caught
                    // below and ends setup early.
                    if (Freight.Text != null)
                    {
                        olrHead.Freight = Int32.Parse(Freight.Text);
                    }
                    if (CurrentOutStanding.Text != null)
                    {
                        olrHead.CurrentOutStanding = Int32.Parse(CurrentOutStanding.Text);
                    }
                    if (Aging.Text != null)
                    {
                        olrHead.Aging = Int32.Parse(Aging.Text);
                    }
                    var LrDetailVM = BindingContext as LrDetailViewModel;

                    // For client code "JDTEST", these references are reset to empty ones and the
                    // GC type default is looked up by the text "P- Part Load". Other clients
                    // choose the default from the page type instead.
                    if (App.Company.ClientCode == "JDTEST")
                    {
                        olrHead.CollectionArea = new ObjectReference();
                        olrHead.ToCity = new ObjectReference();
                        olrHead.VehicleNo = new ObjectReference();
                        olrHead.VehicleType= new ObjectReference();
                        olrHead.TransportMode = new ObjectReference();
                        // FirstOrDefault leaves the picker's selected item null when no GC type
                        // has exactly this text.
                        GCType.SelectedItem = LrDetailVM.GCType.Where(x => x.Text == "P- Part Load")
                                                                .FirstOrDefault();
                    }
                    else
                    {
                        // Page type "FTL" defaults to "P-PARTLOAD"; any other page type defaults
                        // to "SPECIALLOAD".
                        if (App.seedData.AppVariables.JWFLRPAGETYPE == "FTL")
                        {
                            GCType.SelectedItem = LrDetailVM.GCType.Where(x => x.Text == "P-PARTLOAD")
                                                                .FirstOrDefault();
                        }
                        else
                        {
                            GCType.SelectedItem = LrDetailVM.GCType.Where(x => x.Text == "SPECIALLOAD")
                                                                .FirstOrDefault();
                        }
                    }

                    // The index is matched by Code only when the view model reports a selected
                    // type, which avoids the null dereference in GetSelectedGCType.
                    if (LrDetailVM.selectedType != null)
                    {
                        GCType.SelectedIndex = GetSelectedGCType(LrDetailVM.GCType, LrDetailVM.selectedType);
                    }
                    olrHead.CollectionType = new ObjectReference();
                    // Each of these lookups filters a view model list by display text and copies
                    // Text and Code into a fresh reference. With several matches the last one
                    // wins; with none the reference keeps its default Text and Code.
                    var collectionType = LrDetailVM.CollectionType.Where(ct => ct.Text == "GDM COLLECTION" || ct.Text == "Godown collection");
                    foreach (var item in collectionType)
                    {
                        olrHead.CollectionType.Text = item.Text;
                        olrHead.CollectionType.Code = item.Code;
                    }
                    // The state row id of the source branch comes from the seed data, as in edit
                    // mode.
                    olrHead.FromBranchStateRowId = App.seedData.GcId.FromBranchStateRowId;
                    olrHead.ChargeTmpl = new ObjectReference();
                    olrHead.TaxTmpl = new ObjectReference();
                    olrHead.OperationalStatus = new ObjectReference();
                    // A new entry starts with the operational status whose text is "Indent
                    // Received".
                    var opStatus = LrDetailVM.OperationalStatus.Where(ct => ct.Text == "Indent Received");
                    foreach (var item in opStatus)
                    {
                        olrHead.OperationalStatus.Text = item.Text;
                        olrHead.OperationalStatus.Code = item.Code;
                    }
                    olrHead.CurrentBranch = new ObjectReference();
                    olrHead.CreatedForAccount = new ObjectReference();
                    // The account code is set only when the app has a selected company; otherwise
                    // CreatedForAccount stays an empty reference.
                    if(App.SelectedCompany != null)
                    {                        
                        olrHead.CreatedForAccount.Code = App.SelectedCompany.Id.ToString();
                    }
                    olrHead.Route = new ObjectReference();
                    olrHead.CreatedForBusDept = new ObjectReference();
                    olrHead.CollectionStatus = new ObjectReference();
                    olrHead.CollectionAddress = new ObjectReference();
                    olrHead.DeliveryAddress = new ObjectReference(); 
                    olrHead.LrState = new ObjectReference();
                    // The LR state defaults to the entry whose text is "New".
                    var lrState = LrDetailVM.LrState.Where(ct => ct.Text == "New");
                    foreach (var item in lrState)
                    {
                        olrHead.LrState.Text = item.Text;
                        olrHead.LrState.Code = item.Code;
                    }
                    olrHead.BillingStationBranch = new ObjectReference();
                    olrHead.ServiceTaxPayableBy = new ObjectReference();
                    // Service tax payable-by defaults to the entry whose text is "Transporter".
                    var serviceTaxPayableBy = LrDetailVM.ServiceTaxPayableBy.Where(ct => ct.Text == "Transporter");
                    foreach (var item in serviceTaxPayableBy)
                    {
                        olrHead.ServiceTaxPayableBy.Text = item.Text;
                        olrHead.ServiceTaxPayableBy.Code = item.Code;
                    }
                    
                    olrHead.InsuranceBy = new ObjectReference();
                    olrHead.InsuranceCompany = new ObjectReference();
                    olrHead.Contact = new ObjectReference();
                    olrHead.GowdownBranch = new ObjectReference();
                    olrHead.CCType = new ObjectReference();
                    olrHead.ToCity = new ObjectReference();
                    olrHead.City = new ObjectReference();
                    olrHead.ReceiptMode = new ObjectReference();
                    olrHead.ModificationReason = new ObjectReference();
                    olrHead.AddressCountry = new ObjectReference();
                    // The address country and state default to "India" and "Maharashtra", again
                    // matched by display text.
                    var country = LrDetailVM.AddressCountry.Where(ct => ct.Text == "India");
                    foreach (var item in country)
                    {
                        olrHead.AddressCountry.Text = item.Text;
                        olrHead.AddressCountry.Code = item.Code;
                    }
                    olrHead.AddressState = new ObjectReference();
                    var state = LrDetailVM.AddressState.Where(ct => ct.Text == "Maharashtra");
                    foreach (var item in state)
                    {
                        olrHead.AddressState.Text = item.Text;
                        olrHead.AddressState.Code = item.Code;
                    }
                    
                    olrHead.AddressDistrict = new ObjectReference();
                    olrHead.AddressCity = new ObjectReference();
                    olrHead.Vendor = new ObjectReference();
                    olrHead.NewVehicleType = new ObjectReference();
                    olrHead.TransportVendor = new ObjectReference();
                    olrHead.PickupCity = new ObjectReference();
                    olrHead.DeliveryType = new ObjectReference();
                    // Delivery type is matched by Code against the seed data's row id as a string.
                    // For example, a row id of 5 selects the item whose Code is "5", and the last
                    // match wins.
                    foreach (var item in LrDetailVM.DeliveryType)
                    {
                        if (item.Code == App.seedData.GcId.DeliveryTypeRowId.ToString())
                        {
                            olrHead.DeliveryType.Text = item.Text;
                            olrHead.DeliveryType.Code = item.Code;
                        }
                    }
                    olrHead.DropCity = new ObjectReference();
                    olrHead.SubDivision = new ObjectReference();
                    olrHead.BillingStatus = new ObjectReference();
                    // The e-way bill number is copied from the view model once, at construction.
                    // Later edits in the view model are not picked up here.
                    olrHead.EwayBillNo = LrDetailVM.EwayBillNumber;
                }
                catch (Exception ex)
                {
                    AlertHelper.DisplayAlert(AlertConstants.Error, ExceptionHelper.GetDetailedError(ex), ButtonConstants.OkayButton);
                    Debug.WriteLine("\\tERROR {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns the position of the first item whose Code string equals selectedType's. For
        /// example, codes "10", "20", "30" with selected "20" give 1. When nothing matches, the
        /// loop runs out and the result equals the list's count: selected "40" gives 3. A null item
        /// Code or a null selectedType throws NullReferenceException.
        /// </summary>
        private int GetSelectedGCType(List<ObjectReference> gCType, ObjectReference selectedType)
        {
            int count = 0;
            foreach (var item in gCType)
            {
                if (item.Code.ToString() == selectedType.Code.ToString())
                {
                    return count;
                }
                count++;
            }
            return count;
        }

        private void GCNo_Focused(object sender, FocusEventArgs e)
        {
            GCNo.Focus();
        }

        private void GCNo_Unfocused(object sender, FocusEventArgs e)
        {
            // The raw typed text is stored as LrId before any padding. The padded value below is
            // written only to the entry box.
            olrHead.LrId = GCNo.Text;
            if (!string.IsNullOrEmpty(GCNo.Text))
            {
                // Text already exactly GcIdLength characters long is left as typed, whatever its
                // content.
                bool isValid = olrHead.LrId.Length == App.seedData.GcId.GcIdLength ? true : false;
                if (!isValid)
                {
                    // The padded number is prefixed with AlfaCode. For example, with GcIdLength 8
                    // and a two-character AlfaCode, typing "0045" yields AlfaCode followed by
                    // "000045".
                    var paddedNumber = GetGcIdAsPaddedCounter(olrHead.LrId);
                    GCNo.Text = App.seedData.GcId.AlfaCode + ((paddedNumber != null) ? paddedNumber.ToString() : null);
                }
            }
        }

        /// <summary>
        /// Builds the numeric part of a GC number so that AlfaCode plus this part fills GcIdLength.
        /// The result is always a string, returned as object.
        /// </summary>
        private object GetGcIdAsPaddedCounter(string lrId)
        {
            // Leading zeros are removed before padding, so "0045" and "45" produce the same
            // result. An all-zero input leaves an empty number part and pads to zeros only.
            string numberPart = lrId.TrimStart('0');
            // Zeros needed equals GcIdLength minus the AlfaCode length minus the digits. For
            // example, 8 - (2 + 2) = 4.
            int remainingZeros = App.seedData.GcId.GcIdLength - (App.seedData.GcId.AlfaCode.Length + numberPart.Length);
            // If the digits already fill or exceed the space, no zeros are added and the number is
            // returned unpadded, possibly longer than GcIdLength.
            var result = remainingZeros > 0 ? string.Concat(Enumerable.Repeat("0", remainingZeros)) : "";
            return result + numberPart;
        }

        private void BookingLocation_SuggestionChosen(object sender, AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            // Picking a suggestion is the only place in this code where the user can change the
            // collection area after construction.
            if (e.SelectedItem != null)
            {
                // The "as" cast gives null for any suggestion that isn't an ObjectReference, and
                // CollectionArea is then set to null.
                var data = e.SelectedItem as ObjectReference;
                olrHead.CollectionArea = new ObjectReference();
                olrHead.CollectionArea = data;                
            }
        }

        private async void BookingLocation_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            var vm = BindingContext as LrDetailViewModel;
            AutoSuggestBox location = (AutoSuggestBox)sender;
            // Only typing by the user triggers a lookup. Text set by code or by choosing a
            // suggestion leaves the suggestion list alone.
            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // Fewer than three characters clears the suggestions instead of querying the view
                // model.
                if (string.IsNullOrEmpty(location.Text) || location.Text.Length < 3)
                    BookingLocation.ItemsSource = null;
                else
                {
                    // The lookup awaits the view model. Its result is materialized into a list
                    // before it becomes the box's item source.
                    var LocationSuggestions = await vm.GetBookingLocationLookupData(location.Text);
                    BookingLocation.ItemsSource = LocationSuggestions.ToList();
                }
            }
        }
        /// <summary>
        /// Works like BookingLocation_TextChanged for the destination box. It reads ToCity directly
        /// instead of the sender and queries DelAtLookupData.
        /// </summary>
        private async void ToCity_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            var vm = BindingContext as LrDetailViewModel;
            AutoSuggestBox DelLocation = (AutoSuggestBox)sender;
            if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // The same three-character minimum applies before any destination lookup is made.
                if (string.IsNullOrEmpty(ToCity.Text) || ToCity.Text.Length < 3)
                    ToCity.ItemsSource = null;
                else
                {
                    var DellocationSuggestions = await vm.DelAtLookupData(ToCity.Text);
                    ToCity.ItemsSource = DellocationSuggestions.ToList();
                }
            }
        }


    }
}
