/*
 * Holds the page's state and constructor. olrHead is the header record that the booking handlers
 * fill, and lrdetails is the entry being edited. The constructor sets list templates, shifts field
 * stacks by device size, and starts the config fetch without awaiting it. With an entry passed in,
 * it copies every header reference into olrHead and puts the shown values into controls and
 * pickers. With none, it builds a new header from App session data, seed settings and view-model
 * lists. Any exception in either path is shown in an alert, and the remaining assignments are
 * skipped.
 */
using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.ViewModel;
using LinkOS.Plugin;
using LinkOS.Plugin.Abstractions;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Linq;
using System.Net.Sockets;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Booking_Delivery_App.View
{
    public partial class LrDetailPage : TabbedPage
    {
        /// <summary>
        /// Header record that the handlers fill field by field. It starts empty and the constructor
        /// populates it.
        /// </summary>
        LrHead olrHead = new LrHead();
        /// <summary>
        /// Entry being edited. It is null for a new LR, and AddItem_Clicked passes it on as-is.
        /// </summary>
        LrEntryEntity lrdetails;
        /// <summary>
        /// Last chosen booking location, kept alongside olrHead.CollectionArea.
        /// </summary>
        ObjectReference Selectedbookingloc;
        /// <summary>
        /// Latest billing station suggestions, stored by BillingStation_TextChanged.
        /// </summary>
        System.Collections.Generic.IEnumerable<ObjectReference> BillingSuggestions;
        public LrDetailPage(LrEntryEntity _olrentry)
        {
            InitializeComponent();
            // Item and charge row templates are built in code rather than in XAML.
            GCList.ItemTemplate = LoadDataTemplate();
            ChargeList.ItemTemplate = new DataTemplate(CreateChargeCell);
            // Negative left padding pulls each stack leftward. Small devices use smaller offsets,
            // for example SGcNo -60 instead of -90, and SGCPayableBy 0 instead of -30.
            if (App.IsASmallDevice())
            {
                SGcNo.Padding = new Thickness(-60, 0, 0, 0);
                SEntryDate.Padding = new Thickness(-30, 0, 0, 0);
                SGCType.Padding = new Thickness(-50, 0, 0, 0);
                SConsignor.Padding = new Thickness(-30, 0, 0, 0);
                SDelLocation.Padding = new Thickness(-10, 0, 0, 0);
                SConsignee.Padding = new Thickness(-30, 0, 0, 0);
                SToBranch.Padding = new Thickness(-30, 0, 0, 0);
                SGCPayableBy.Padding = new Thickness(0, 0, 0, 0);
                SPayType.Padding = new Thickness(-40, 0, 0, 0);
            }
            else
            {
                SGcNo.Padding = new Thickness(-90, 0, 0, 0);
                SEntryDate.Padding = new Thickness(-60, 0, 0, 0);
                SGCType.Padding = new Thickness(-75, 0, 0, 0);
                SConsignor.Padding = new Thickness(-60, 0, 0, 0);
                SDelLocation.Padding = new Thickness(-40, 0, 0, 0);
                SConsignee.Padding = new Thickness(-60, 0, 0, 0);
                SToBranch.Padding = new Thickness(-60, 0, 0, 0);
                SGCPayableBy.Padding = new Thickness(-30, 0, 0, 0);
                SPayType.Padding = new Thickness(-70, 0, 0, 0);
            }
            // Runs in the background; its visibility changes land after the response, on top of
            // whatever this constructor sets.
            GetBookingPageConfig();

            if (_olrentry != null)
            {
                try
                {
                    // A nonzero IndentRowId starts a new LR from an indent, with a blank GC number
                    // and a "Save" button. Otherwise the existing LR is updated and its LrId is
                    // shown.
                    if (_olrentry.lrHead.IndentRowId != 0)
                    {
                        SaveLrEntry.Text = "Save Lr Entry";
                        GCNo.Text = "";
                    }
                    else
                    {
                        SaveLrEntry.Text = "Update LR Entry";
                        GCNo.Text = _olrentry.lrHead.LrId;
                    }

                    lrdetails = _olrentry;
                    BindingContext = new LrDetailViewModel(this.Navigation, _olrentry);
                    // Both IndentRowId and RowId take the loaded RowId, and IndentId takes the
                    // loaded LrId.
                    olrHead.IndentRowId = lrdetails.lrHead.RowId;
                    olrHead.IndentId = lrdetails.lrHead.LrId;
                    // .Value throws when CreationDate is null, which ends this branch in the catch
                    // below.
                    CreatedDate.Date = lrdetails.lrHead.CreationDate.Value;
                    RefNo.Text = lrdetails.lrHead.FranchiseRefNo;
                    olrHead.RowId = lrdetails.lrHead.RowId;
                    // Each new ObjectReference is replaced at once by the loaded one, so olrHead
                    // shares these objects with lrdetails.lrHead. A null loaded reference followed
                    // by .Text throws, which skips the rest.
                    olrHead.BillingParty = new ObjectReference();
                    olrHead.BillingParty = lrdetails.lrHead.BillingParty;
                    BillingParty.Text = lrdetails.lrHead.BillingParty.Text;
                    olrHead.CollectionArea = new ObjectReference();
                    olrHead.CollectionArea = lrdetails.lrHead.CollectionArea;
                    BookingLocation.Text = lrdetails.lrHead.CollectionArea.Text;
                    Selectedbookingloc = lrdetails.lrHead.CollectionArea;
                    olrHead.VehicleNo = new ObjectReference();
                    olrHead.VehicleNo = lrdetails.lrHead.VehicleNo;
                    VehicleNo.Text = lrdetails.lrHead.VehicleNo.Text;
                    olrHead.Consignee = new ObjectReference();
                    olrHead.Consignee = lrdetails.lrHead.Consignee;
                    Consignee.Text = lrdetails.lrHead.Consignee.Text;
                    olrHead.Consignor = new ObjectReference();
                    olrHead.Consignor = lrdetails.lrHead.Consignor;
                    Consignor.Text = lrdetails.lrHead.Consignor.Text;
                    BillingStation.Text = lrdetails.lrHead.BillingStationBranch.Text;
                    // The view model built above from the same entry supplies the picker lists and
                    // the selected values looked up below.
                    LrDetailViewModel viewModel = BindingContext as LrDetailViewModel;
                    BillingPartyGst.Text = lrdetails.lrHead.BillingPartyGstNo;
                    viewModel.EnableGCPayableBy = true;
                    // After assigning the loaded item, the index is looked up by Code so the
                    // picker lands on the list entry with the same Code.
                    GCType.SelectedItem = lrdetails.lrHead.LrType;
                    GCType.SelectedIndex = GetSelectedGCType(viewModel.GCType, viewModel.selectedType);
                    VehicleType.SelectedItem = lrdetails.lrHead.VehicleType;
                    // Vehicle type and transport mode indexes are looked up only when the view
                    // model has a selection.
                    if (viewModel.selectedVehicleType != null)
                    {
                        VehicleType.SelectedIndex = GetSelectedGCType(viewModel.VehicleType, viewModel.selectedVehicleType);
                    }
                    GCPayableBy.SelectedItem = lrdetails.lrHead.PayableBy;
                    GCPayableBy.SelectedIndex = GetSelectedGCType(viewModel.PayableBy, viewModel.selectedGCPayableBy);
                    // Reassigned after the payer picker is set, because
                    // GCPayableBy_SelectedIndexChanged replaces BillingParty with the consignor or
                    // consignee when it runs.
                    olrHead.BillingParty = lrdetails.lrHead.BillingParty;
                    BillingParty.Text = lrdetails.lrHead.BillingParty.Text;
                    BillingStation.Text = lrdetails.lrHead.BillingStationBranch.Text;
                    TransportMode.SelectedItem = lrdetails.lrHead.TransportMode;
                    if (viewModel.selectedTransportMode != null)
                    {
                        TransportMode.SelectedIndex = GetSelectedGCType(viewModel.TransportMode, viewModel.selectedTransportMode);
                    }
                    EWayBillNo.Text = lrdetails.lrHead.EwayBillNumber;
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
                    // When the loaded entry has no origin branch, the branch selected in the app
                    // session is used.
                    if (lrdetails.lrHead.FromBranch != null)
                    {
                        olrHead.FromBranch = lrdetails.lrHead.FromBranch;
                    }
                    else
                    {
                        olrHead.FromBranch.Code = App.SelectedBranch.Id.ToString();
                        olrHead.FromBranch.Text = App.SelectedBranch.Name;
                    }
                    olrHead.ToBranch = new ObjectReference();
                    olrHead.ToBranch = lrdetails.lrHead.ToBranch;
                    ToBranch.Text = lrdetails.lrHead.ToBranch.Text;
                    olrHead.DeliveryArea = new ObjectReference();
                    olrHead.DeliveryArea = lrdetails.lrHead.DeliveryArea;
                    DeliveryArea.Text = lrdetails.lrHead.DeliveryArea.Text;
                    olrHead.CreatedByBranch = new ObjectReference();
                    olrHead.CreatedByBranch = lrdetails.lrHead.CreatedByBranch;
                    olrHead.ChargeTmpl = new ObjectReference();
                    olrHead.ChargeTmpl = lrdetails.lrHead.ChargeTmpl;
                    olrHead.TaxTmpl = new ObjectReference();
                    olrHead.TaxTmpl = lrdetails.lrHead.TaxTmpl;
                    olrHead.OperationalStatus = new ObjectReference();
                    olrHead.OperationalStatus = lrdetails.lrHead.OperationalStatus;
                    olrHead.CurrentBranch = new ObjectReference();
                    // CurrentBranch gets the same session-branch fallback as FromBranch.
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
                    olrHead.ToCity = new ObjectReference();
                    olrHead.ToCity = lrdetails.lrHead.ToCity;
                    ToCity.Text = lrdetails.lrHead.ToCity.Text;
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
                    // IndentDate reuses the loaded entry's creation date.
                    olrHead.IndentDate = lrdetails.lrHead.CreationDate;
                }
                catch (Exception ex)
                {
                    AlertHelper.DisplayAlert(AlertConstants.Error, ExceptionHelper.GetDetailedError(ex), ButtonConstants.OkayButton);
                    System.Diagnostics.Debug.WriteLine("\\tERROR {0}", ex.Message);
                }
            }
            else if (lrdetails == null)
            {
                try
                {
                    if (App.SaveLREntry != null)
                    {
                        // Prefills the GC number with the hint from the last saved entry, if any.
                        GCNo.Text = App.SaveLREntry.NextGcIdHint;
                    }
                    // Captures the GST text present at construction, before the user can type.
                    olrHead.BillingPartyGstNo = BillingPartyGst.Text;
                    // The view model is created with a null entry, so its lists and defaults are
                    // those for a new LR.
                    BindingContext = new LrDetailViewModel(this.Navigation, lrdetails);
                    olrHead.FranchiseAgent = new ObjectReference();
                    olrHead.ChallanId = new ObjectReference();
                    olrHead.UserCreated = new ObjectReference();
                    // The creating user's code is the logged-in user's Id.
                    olrHead.UserCreated.Code = App.Login.Id.ToString();
                    LrDetailViewModel ViewModel = BindingContext as LrDetailViewModel;
                    // The default GC type is chosen by the first matching rule: client code,
                    // GcIdScheme 1, the QR-scan scheme or two client codes, and otherwise "FTL
                    // LOAD" or "FTL". FirstOrDefault leaves SelectedItem null when no text
                    // matches.
                    if (App.Company.ClientCode == "JD@21")
                    {
                        // This is the only place in the new-entry path where VehicleNo,
                        // VehicleType and TransportMode get empty references. CollectionArea and
                        // ToCity are reset again below.
                        olrHead.CollectionArea = new ObjectReference();
                        olrHead.ToCity = new ObjectReference();
                        olrHead.VehicleNo = new ObjectReference();
                        olrHead.VehicleType = new ObjectReference();
                        olrHead.TransportMode = new ObjectReference();
                        GCType.SelectedItem = ViewModel.GCType.Where(x => x.Text == "P- Part Load").FirstOrDefault();
                    }

                    else if (App.seedData.GcId.GcIdScheme == 1)
                    {
                        GCType.SelectedItem = ViewModel.GCType.Where(x => x.Text == "P-PARTLOAD").FirstOrDefault();
                    }
                    else if (App.seedData.GcId.GcIdScheme == (int)GcIdScheme.QRScan || App.Company.ClientCode == "BATCOTEST" || App.Company.ClientCode == "EVTARO@21")
                    {
                        GCType.SelectedItem = ViewModel.GCType.Where(x => x.Text == "P- Part Load").FirstOrDefault();
                    }
                    else
                    {
                        GCType.SelectedItem = ViewModel.GCType.Where(x => x.Text == "FTL LOAD" || x.Text == "FTL").FirstOrDefault();
                    }

                    // The index is set by Code only when the view model reports a selected type.
                    if (ViewModel.selectedType != null)
                    {
                        GCType.SelectedIndex = GetSelectedGCType(ViewModel.GCType, ViewModel.selectedType);
                    }
                    olrHead.CollectionType = new ObjectReference();
                    // Copies Text and Code from the entry labelled "LOCAL COLLECTION". With no
                    // match, CollectionType stays empty; with several, the last wins.
                    foreach (var item in ViewModel.CollectionType.Where(ct => ct.Text == "LOCAL COLLECTION"))
                    {
                        olrHead.CollectionType.Text = item.Text;
                        olrHead.CollectionType.Code = item.Code;
                    }
                    olrHead.FromBranch = new ObjectReference();
                    olrHead.FromBranch.Code = App.SelectedBranch.Id.ToString();
                    olrHead.FromBranch.Text = App.SelectedBranch.Name;
                    olrHead.ToBranch = new ObjectReference();
                    // An "FTL" page type sets a fixed destination branch and overrides the GC type
                    // chosen above with "SPECIALLOAD".
                    if (App.seedData.AppVariables.JWFLRPAGETYPE == "FTL")
                    {
                        olrHead.ToBranch.Code = "268436206";
                        olrHead.ToBranch.Text = "FTL BRANCH";
                        GCType.SelectedItem = ViewModel.GCType.Where(x => x.Text == "SPECIALLOAD").FirstOrDefault();
                    }
                    // The origin branch's state row id comes from seed data.
                    olrHead.FromBranchStateRowId = App.seedData.GcId.FromBranchStateRowId;
                    olrHead.DeliveryArea = new ObjectReference();
                    olrHead.CreatedByBranch = new ObjectReference();
                    // Creating, origin and current branch all take the branch selected in the app
                    // session.
                    olrHead.CreatedByBranch.Code = App.SelectedBranch.Id.ToString();
                    olrHead.CreatedByBranch.Text = App.SelectedBranch.Name;
                    olrHead.ChargeTmpl = new ObjectReference();
                    olrHead.TaxTmpl = new ObjectReference();
                    olrHead.OperationalStatus = new ObjectReference();
                    // The operational status defaults to the "Indent Received" entry, matched by
                    // text.
                    foreach (var item in ViewModel.OperationalStatus.Where(ct => ct.Text == "Indent Received"))
                    {
                        olrHead.OperationalStatus.Text = item.Text;
                        olrHead.OperationalStatus.Code = item.Code;
                    }
                    olrHead.CurrentBranch = new ObjectReference();
                    olrHead.CurrentBranch.Code = App.SelectedBranch.Id.ToString();
                    olrHead.CurrentBranch.Text = App.SelectedBranch.Name;
                    olrHead.CreatedForAccount = new ObjectReference();
                    // The account and business department come from the company and department
                    // selected in the session.
                    olrHead.CreatedForAccount.Code = App.SelectedCompany.Id.ToString();
                    olrHead.Route = new ObjectReference();
                    olrHead.CreatedForBusDept = new ObjectReference();
                    olrHead.CreatedForBusDept.Code = App.SelectedDepartment.Id.ToString();
                    olrHead.CreatedForBusDept.Text = App.SelectedDepartment.Name;
                    olrHead.CollectionStatus = new ObjectReference();
                    // A fixed code and text pair marks collection as pending.
                    olrHead.CollectionStatus.Code = "268435465";
                    olrHead.CollectionStatus.Text = "Collection pending";
                    olrHead.CollectionArea = new ObjectReference();
                    olrHead.ToCity = new ObjectReference();
                    olrHead.CollectionAddress = new ObjectReference();
                    olrHead.DeliveryAddress = new ObjectReference();
                    olrHead.LrState = new ObjectReference();
                    // The LR state defaults to the "New" entry, using the same last-match-wins
                    // text search.
                    foreach (var item in ViewModel.LrState.Where(ct => ct.Text == "New"))
                    {
                        olrHead.LrState.Text = item.Text;
                        olrHead.LrState.Code = item.Code;
                    }
                    olrHead.BillingStationBranch = new ObjectReference();
                    olrHead.ServiceTaxPayableBy = new ObjectReference();
                    // Service tax payer defaults to the "Transporter" entry.
                    foreach (var item in ViewModel.ServiceTaxPayableBy.Where(ct => ct.Text == "Transporter"))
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
                    // The default country and state are picked by text match, and stay empty when
                    // the lists lack them.
                    foreach (var item in ViewModel.AddressCountry.Where(ct => ct.Text == "India"))
                    {
                        olrHead.AddressCountry.Text = item.Text;
                        olrHead.AddressCountry.Code = item.Code;
                    }
                    olrHead.AddressState = new ObjectReference();
                    foreach (var item in ViewModel.AddressState.Where(ct => ct.Text == "Maharashtra"))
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
                    // Unlike the text matches above, the delivery type is matched by Code against
                    // the seed DeliveryTypeRowId as a string. The last match wins.
                    foreach (var iteminner in ViewModel.DeliveryType)
                    {
                        if (iteminner.Code == App.seedData.GcId.DeliveryTypeRowId.ToString())
                        {
                            olrHead.DeliveryType.Text = iteminner.Text;
                            olrHead.DeliveryType.Code = iteminner.Code;
                        }
                    }
                    olrHead.DropCity = new ObjectReference();
                    olrHead.SubDivision = new ObjectReference();
                    olrHead.BillingStatus = new ObjectReference();
                    // The e-way bill number starts with the view model's value.
                    olrHead.EwayBillNumber = ViewModel.EwayBillNumber;
                }
                catch (Exception ex)
                {
                    AlertHelper.DisplayAlert(AlertConstants.Error, ExceptionHelper.GetDetailedError(ex), ButtonConstants.OkayButton);
                    System.Diagnostics.Debug.WriteLine("\\tERROR {0}", ex.Message);
                }
            }
        }

    }
}
