/*
 * Builds an indent entity graph from the pickup page's form and view model and posts it to the
 * server through RestService.SaveLrEntityGraph. The tapped toolbar item's text picks the flow:
 * "Pickup Done", "Accept", "Reject", or an update flow when the SaveLrEntry item reads "Update LR
 * Entry". Each flow fills the page's olrHead field in place and copies the view model's charge and
 * item rows into new IndentCharge and IndentDetail objects, each with a DataState. It sums item
 * quantity, actual weight and invoice amount into the head, then serializes the entity and a
 * ClientCode map into dataInPacket. The flows differ in how row and head DataState actions are
 * chosen, which operational status text is looked up, and which numeric text fields are parsed. A
 * loading HUD covers the network call, and a successful save ends with an alert showing the
 * server's saved id and a pop back to the previous page.
 */
using Booking_Delivery_App.Common;
using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Model;
using static Booking_Delivery_App.Model.IndentEntity;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    public partial class PickupPage : TabbedPage
    {
        /// <summary>
        /// This is an async void click handler, so no caller awaits it. Each flow therefore wraps
        /// its work in try/catch and turns any exception into an alert. Dispatch uses exact,
        /// case-sensitive text comparison, so changing a toolbar item's Text sends its taps to the
        /// final else branch, which acts only on "Update LR Entry".
        /// </summary>
        private async void SaveLrEntry_Clicked(object sender, EventArgs e)
        {
            ToolbarItem btn = sender as ToolbarItem;
            // Pickup Done flow: row DataStates are taken from the seed entity rather than from
            // each row, the status looked up is "Indent Received", and Freight is parsed only when
            // its text is present.
            if (btn.Text.Equals("Pickup Done"))
            {
                try
                {
                    // Every later vm access assumes the BindingContext is an LrDetailViewModel. A
                    // null vm throws inside the try and ends as the error alert.
                    var vm = this.BindingContext as LrDetailViewModel;

                    // This is the graph that gets serialized. Its lrHead ends up as the olrHead
                    // field, and its lrDetails and lrCharges come from the two lists below.
                    IndentEntryEntity lrEntryEntity = new IndentEntryEntity();
                    List<IndentDetail> olrDetail = new List<IndentDetail>();
                    List<IndentCharge> olrCharges = new List<IndentCharge>();

                    // When ValidateInput returns false, nothing is sent and this method shows no
                    // message of its own.
                    if (ValidateInput())
                    {
                        // olrHead is a page field, not a local, so values written here stay on the
                        // page between taps. Each flow overwrites the parts it sets and leaves
                        // every other member as it already was. A null GCNo.Text throws on the
                        // Length check below and ends in the error alert.
                        olrHead.LrId = GCNo.Text;
                        // An id whose length equals the configured GcIdLength is used as typed.
                        // Any other length, shorter or longer, goes through GetGcIdAsPaddedCounter
                        // and gets AlfaCode in front. For example, with a GcIdLength of 10, ten
                        // typed characters are kept. Four typed characters become AlfaCode
                        // followed by whatever GetGcIdAsPaddedCounter returns for those four.
                        bool lIsFullLrId = olrHead.LrId.Length == App.seedData.GcId.GcIdLength;
                        if (!lIsFullLrId)
                        {
                            var sLrIdCounter = GetGcIdAsPaddedCounter(olrHead.LrId);
                            olrHead.LrId = App.seedData.GcId.AlfaCode + sLrIdCounter;
                        }

                        olrHead.CreationDate = CreatedDate.Date;

                        // The sending branch and the creating branch both take the string form of
                        // the id of the branch currently selected in the app. In this flow they
                        // are always the same branch.
                        olrHead.FromBranch = new ObjectReference();
                        olrHead.FromBranch.Code = App.SelectedBranch.Id.ToString();

                        // DeliveryArea, VehicleNo, ChallanId and FranchiseAgent get fresh empty
                        // references. This clears anything olrHead carried from an earlier tap,
                        // and these members are sent as empty references rather than null.
                        olrHead.DeliveryArea = new ObjectReference();

                        olrHead.CreatedByBranch = new ObjectReference();
                        olrHead.CreatedByBranch.Code = App.SelectedBranch.Id.ToString();

                        olrHead.VehicleNo = new ObjectReference();

                        // PayableBy resolution has three cases. No selection leaves an empty
                        // reference. A selection with null Text falls back to the logged-in user's
                        // name and the string form of their PartyNameRowId. A selection with Text
                        // is copied as is.
                        olrHead.PayableBy = new ObjectReference();
                        if (vm.selectedGCPayableBy != null)
                        {
                            if (vm.selectedGCPayableBy.Text != null)
                            {
                                olrHead.PayableBy = new ObjectReference();
                                olrHead.PayableBy.Text = vm.selectedGCPayableBy.Text;
                                olrHead.PayableBy.Code = vm.selectedGCPayableBy.Code;
                            }
                            else
                            {
                                olrHead.PayableBy = new ObjectReference();
                                olrHead.PayableBy.Text = App.Login.Username;
                                olrHead.PayableBy.Code = App.Login.PartyNameRowId.ToString();
                            }
                        }

                        olrHead.ChallanId = new ObjectReference();
                        olrHead.FranchiseAgent = new ObjectReference();


                        // When the view model has no charge list, the entity's lrCharges is left
                        // however IndentEntryEntity's constructor leaves it, rather than being set
                        // to an empty list.
                        if (vm.ChargeList != null)
                        {
                            var sumItemQty = 0.0;
                            var sumItemActualWeight = 0.0;
                            var sumInvoiceAmount = 0.0;

                            List<string> histList = new List<string>();
                            foreach (var i in vm.ChargeList)
                            {
                                // Each charge row is copied field by field into a new IndentCharge
                                // instead of reusing the view model's row object.
                                IndentCharge lrCharges = new IndentCharge();

                                lrCharges.RowId = i.RowId;
                                lrCharges.Amount = i.Amount;
                                lrCharges.ChargeCode = i.ChargeCode;
                                lrCharges.ChargeHead = i.ChargeHead;
                                lrCharges.ChargeBusinessProcess = i.ChargeBusinessProcess;
                                lrCharges.BusinessProcessOwner = i.BusinessProcessOwner;
                                lrCharges.DataState = new DataState();
                                // Here the DataState comes from seed data, not from the row. With
                                // a seed charge list, the loop assigns each seed charge's
                                // DataState in turn, so the last entry's one remains; three seed
                                // charges give every row the third charge's DataState. An empty
                                // seed list leaves the fresh DataState made just above. With no
                                // seed charge list, the seed head's DataState is used.
                                if (App.seedData.NewLrEntities.lrCharges != null)
                                {
                                   
                                    foreach (LrCharge lr in App.seedData.NewLrEntities.lrCharges)
                                    {
                                        lrCharges.DataState = lr.DataState;
                                    }
                                }
                                else
                                {
                                    lrCharges.DataState = App.seedData.NewLrEntities.lrHead.lrHead.DataState;
                                  
                                }
                                olrCharges.Add(lrCharges);
                            }
                            lrEntryEntity.lrCharges = new List<IndentCharge>();
                            lrEntryEntity.lrCharges = olrCharges;
                        }

                        // The item list gates the whole save. A null list shows "Please Add Items"
                        // and sends nothing. An empty but non-null list passes, sending zero
                        // totals and an empty lrDetails.
                        if (vm.IndentItemList != null)
                        {
                            var sumItemQty = 0.0;
                            var sumItemActualWeight = 0.0;
                            var sumInvoiceAmount = 0.0;
                           

                            List<string> histList = new List<string>();
                            foreach (var i in vm.IndentItemList)
                            {
                                // ItemType, PackingType and GeneralUnits are rebuilt as new
                                // references carrying only Code and Text. A row with any of these
                                // null throws, and the catch reports it as an error.
                                IndentDetail lrDetail = new IndentDetail();

                                lrDetail.RowId = i.RowId;
                                lrDetail.ParentRowId = i.ParentRowId;
                                lrDetail.ItemQty = i.ItemQty;
                                lrDetail.ItemRate = i.ItemRate;
                                lrDetail.InvoiceNo = i.InvoiceNo;
                                lrDetail.ItemActualWeight = i.ItemActualWeight;
                                lrDetail.ItemChargedWeight = i.ItemChargedWeight;
                                lrDetail.InvoiceAmount = i.InvoiceAmount;
                                lrDetail.ItemType = new ObjectReference();
                                lrDetail.ItemType.Code = i.ItemType.Code;
                                lrDetail.ItemType.Text = i.ItemType.Text;
                                lrDetail.PackingType = new ObjectReference();
                                lrDetail.PackingType.Code = i.PackingType.Code;
                                lrDetail.PackingType.Text = i.PackingType.Text;
                                lrDetail.GeneralUnits = new ObjectReference();
                                lrDetail.GeneralUnits.Code = i.GeneralUnits.Code;
                                lrDetail.GeneralUnits.Text = i.GeneralUnits.Text;
                                lrDetail.DataState = new DataState();
                                // Item rows use the same seed-based choice as charges: the last
                                // seed detail's DataState when the seed detail list is non-null,
                                // the fresh DataState when that list is empty, and the seed head's
                                // DataState when there is no list.
                                if (App.seedData.NewLrEntities.lrDetails != null)
                                {
                                   
                                    foreach (LrDetail lr in App.seedData.NewLrEntities.lrDetails)
                                    {
                                        lrDetail.DataState = lr.DataState;
                                    }
                                }
                                else
                                {
                                    lrDetail.DataState = App.seedData.NewLrEntities.lrHead.lrHead.DataState;
                                   
                                }
                                // These values are read through .Value, so on a Nullable one a
                                // missing value throws InvalidOperationException and nothing is
                                // sent. Example: rows with quantities 2 and 3, weights 10.5 and 4,
                                // and invoice amounts 1000 and 500 give TotalQty 5, TotalWeight
                                // 14.5 and InvoiceValue 1500.
                                sumItemQty += i.ItemQty.Value;
                                sumItemActualWeight += i.ItemActualWeight.Value;
                                sumInvoiceAmount += i.InvoiceAmount.Value;


                                olrDetail.Add(lrDetail);
                            }

                            // The sums replace the head totals, so the head carries totals of
                            // exactly the rows being sent, not values left from an earlier tap.
                            olrHead.TotalQty = sumItemQty;
                            olrHead.TotalWeight = sumItemActualWeight;
                            olrHead.InvoiceValue = sumInvoiceAmount;
                            // LrType and VehicleType are reset to empty references first. With no
                            // selection they go out empty instead of keeping an earlier tap's
                            // value.
                            olrHead.LrType = new ObjectReference();
                            if (vm.selectedType != null)
                            {
                                olrHead.LrType.Text = vm.selectedType.Text;
                                olrHead.LrType.Code = vm.selectedType.Code;
                            }
                            olrHead.VehicleType = new ObjectReference();
                            if (vm.selectedVehicleType != null)
                            {
                                olrHead.VehicleType.Text = vm.selectedVehicleType.Text;
                                olrHead.VehicleType.Code = vm.selectedVehicleType.Code;
                            }
                            // Reapplies the selected payer when it has Text, writing the same
                            // values as the PayableBy block above. The login fallback chosen there
                            // for a null Text is left untouched.
                            if (vm.selectedGCPayableBy?.Text != null)
                            {
                                olrHead.PayableBy.Text = vm.selectedGCPayableBy.Text;
                                olrHead.PayableBy.Code = vm.selectedGCPayableBy.Code;
                            }
                            olrHead.TransportMode = new ObjectReference();
                            // Transport mode text and code are fixed in this flow. The update flow
                            // instead takes them from the view model's selectedTransportMode.
                            olrHead.TransportMode.Text = "Surface";
                            olrHead.TransportMode.Code = "268436534";
                            olrHead.Remarks = vm.SpecialRemarks;
                            // Freight is skipped only when its Text is null. Empty text or a
                            // non-integer such as "12.5" makes Int32.Parse throw FormatException,
                            // which the catch reports, and nothing is sent.
                            if (Freight.Text != null) olrHead.Freight = Int32.Parse(Freight.Text);
                            olrHead.OperationalStatus = new ObjectReference();
                            // Finds the status whose Text is exactly "Indent Received". If several
                            // match, the loop leaves the last one. If none match,
                            // OperationalStatus goes out as an empty reference. A null
                            // OperationalStatus collection throws in Where.
                            var opstaus = vm.OperationalStatus.Where(ct => ct.Text == "Indent Received");
                            foreach (var c in opstaus)
                            {
                                olrHead.OperationalStatus.Text = c.Text;
                                olrHead.OperationalStatus.Code = c.Code;


                            }

                            // All four flows use the same context and component numbers and the
                            // ClientSessionInfo instance from GetInstance.
                            apiDataInWrap oInput = new apiDataInWrap();
                            oInput.context = 16;
                            oInput.component = 3;
                            oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
                            oInput.dataInPacket = new List<string>();

                            // lrDetails is always a list, never null. It stays the empty list when
                            // no rows were built and otherwise becomes the built rows.
                            lrEntryEntity.lrDetails = new List<IndentDetail>();
                            if (olrDetail.Count > 0)
                            {
                                lrEntryEntity.lrDetails = olrDetail;
                            }

                            // The head that gets serialized is olrHead. In this flow it takes the
                            // seed head's DataState, so a pickup goes out with whatever action the
                            // seed head carries.
                            lrEntryEntity.lrHead = new IndentHead();
                            lrEntryEntity.lrHead.DataState = new DataState();
                            olrHead.DataState = App.seedData.NewLrEntities.lrHead.lrHead.DataState;
                            lrEntryEntity.lrHead = olrHead;

                            // These writes go to App.seedData.GcId itself and remain after this
                            // call, so later readers of it in the app see NumRange null and
                            // GcIdScheme 1. The modified GcId is then serialized into CargoData.
                            App.seedData.GcId.NumRange = null;
                            App.seedData.GcId.GcIdScheme = 1;
                            lrEntryEntity.CargoData = JsonConvert.SerializeObject(App.seedData.GcId);



                            // The packet holds the entity JSON first and the ClientCode map
                            // second, and all four flows build it in this order.
                            oInput.dataInPacket.Add(JsonConvert.SerializeObject(lrEntryEntity));

                            Dictionary<string, string> values = new Dictionary<string, string>()
                            {
                                {"ClientCode", App.Company.ClientCode },
                            };
                            oInput.dataInPacket.Add(JsonConvert.SerializeObject(values));

                            // The HUD appears only after the payload is built. Validation, parse
                            // and null errors above therefore reach the alert without a loading
                            // overlay, and the catch's Dismiss then runs with no HUD shown.
                            DependencyService.Get<Interfaces.IHud>().Show("Loading...");
                            RestService restservice = new RestService();
                            // A positive Result counts as success. Zero or a negative value gives
                            // the failure alert.
                            apiDataOutWrap resp = await restservice.SaveLrEntityGraph(oInput);

                            if (resp.Result > 0)
                            {
                                DependencyService.Get<Interfaces.IHud>().Dismiss();
                                // The saved id shown comes from the first dataOutPacket entry
                                // returned by the server, not from olrHead.LrId.
                                var data = JsonConvert.DeserializeObject<SaveLREntry>(resp.dataOutPacket[0]);
                                await Application.Current.MainPage.DisplayAlert("Message", "GC No-" + data.SavedGcId + " Saved Sucessfully!", "Ok");
                                // DisplayAlert is awaited, so the pop back to the previous page
                                // happens only after the user closes the alert.
                                await Navigation.PopAsync();
                            }
                            else
                            {
                                // On failure, the alert is awaited before Dismiss, so the HUD
                                // stays up behind it until it is closed. The page stays open with
                                // olrHead already filled, and a further tap rebuilds the payload
                                // from the current form.
                                await Application.Current.MainPage.DisplayAlert("Message", "Failed to Save", "Ok");
                                DependencyService.Get<Interfaces.IHud>().Dismiss();
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Error!", "Please Add Items", "Okay");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Dismiss runs before the alert so that an open overlay is closed first.
                    // ExceptionHelper builds the user-facing text, while only ex.Message goes to
                    // the debug output.
                    DependencyService.Get<Interfaces.IHud>().Dismiss();
                    await Application.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");

                    System.Diagnostics.Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
            }
            else if (btn.Text.Equals("Accept"))
            {
                // Accept flow: the head is built as in Pickup Done, but each row's DataState comes
                // from the row's own state. The head is sent as ActionForDB.Update, the status
                // looked up is "Approved", and CurrentOutStanding and Aging are parsed as well.
                try
                {
                    var vm = this.BindingContext as LrDetailViewModel;

                    IndentEntryEntity lrEntryEntity = new IndentEntryEntity();
                    List<IndentDetail> olrDetail = new List<IndentDetail>();
                    List<IndentCharge> olrCharges = new List<IndentCharge>();

                    // As in Pickup Done, a false ValidateInput sends nothing and shows no message
                    // from here.
                    if (ValidateInput())
                    {
                        olrHead.LrId = GCNo.Text;
                        // Uses the same length test and AlfaCode prefixing as Pickup Done, so the
                        // same typed text yields the same LrId in both flows.
                        bool lIsFullLrId = olrHead.LrId.Length == App.seedData.GcId.GcIdLength;
                        if (!lIsFullLrId)
                        {
                            var sLrIdCounter = GetGcIdAsPaddedCounter(olrHead.LrId);
                            olrHead.LrId = App.seedData.GcId.AlfaCode + sLrIdCounter;
                        }

                        olrHead.CreationDate = CreatedDate.Date;

                        olrHead.FromBranch = new ObjectReference();
                        olrHead.FromBranch.Code = App.SelectedBranch.Id.ToString();

                        olrHead.CreatedByBranch = new ObjectReference();
                        olrHead.CreatedByBranch.Code = App.SelectedBranch.Id.ToString();

                        olrHead.VehicleNo = new ObjectReference();

                        // PayableBy follows the same three-case resolution as in Pickup Done.
                        olrHead.PayableBy = new ObjectReference();
                        if (vm.selectedGCPayableBy != null)
                        {
                            if (vm.selectedGCPayableBy.Text != null)
                            {
                                olrHead.PayableBy = new ObjectReference();
                                olrHead.PayableBy.Text = vm.selectedGCPayableBy.Text;
                                olrHead.PayableBy.Code = vm.selectedGCPayableBy.Code;
                            }
                            else
                            {
                                olrHead.PayableBy = new ObjectReference();
                                olrHead.PayableBy.Text = App.Login.Username;
                                olrHead.PayableBy.Code = App.Login.PartyNameRowId.ToString();
                            }
                        }

                        // Unlike Pickup Done, this flow does not reset DeliveryArea, so the head
                        // sends whatever olrHead already held for it.
                        olrHead.ChallanId = new ObjectReference();
                        olrHead.FranchiseAgent = new ObjectReference();


                        if (vm.ChargeList != null)
                        {
                            var sumItemQty = 0.0;
                            var sumItemActualWeight = 0.0;
                            var sumInvoiceAmount = 0.0;

                            List<string> histList = new List<string>();
                            foreach (var i in vm.ChargeList)
                            {
                                IndentCharge lrCharges = new IndentCharge();

                                lrCharges.RowId = i.RowId;
                                lrCharges.Amount = i.Amount;
                                lrCharges.ChargeCode = i.ChargeCode;
                                lrCharges.ChargeHead = i.ChargeHead;
                                lrCharges.ChargeBusinessProcess = i.ChargeBusinessProcess;
                                lrCharges.BusinessProcessOwner = i.BusinessProcessOwner;
                                lrCharges.DataState = new DataState();
                                // Per-row action mapping: a source DBAction above 1 is sent as 2,
                                // a DELETE is sent as DELETE, and anything else becomes
                                // ActionForDB.Update. The greater-than-1 test runs first, so
                                // DELETE reaches its branch only when its value is 1 or less. For
                                // example, a row with DBAction 3 goes out as 2. A row whose
                                // DataState is null throws here.
                                if (i.DataState.DBAction > 1)
                                {
                                    lrCharges.DataState.DBAction = 2;
                                }
                                else if (i.DataState.DBAction == (sbyte)DBAction.DELETE)
                                {
                                    lrCharges.DataState.DBAction = (sbyte)DBAction.DELETE;
                                }
                                else
                                {
                                    lrCharges.DataState.DBAction = (sbyte)ActionForDB.Update;
                                }
                                olrCharges.Add(lrCharges);
                            }
                            lrEntryEntity.lrCharges = new List<IndentCharge>();
                            lrEntryEntity.lrCharges = olrCharges;
                        }

                        // A null item list again shows "Please Add Items" and skips the request,
                        // while an empty list sends zero totals.
                        if (vm.IndentItemList != null)
                        {
                            var sumItemQty = 0.0;
                            var sumItemActualWeight = 0.0;
                            var sumInvoiceAmount = 0.0;


                            List<string> histList = new List<string>();
                            foreach (var i in vm.IndentItemList)
                            {
                                IndentDetail lrDetail = new IndentDetail();

                                lrDetail.RowId = i.RowId;
                                lrDetail.ParentRowId = i.ParentRowId;
                                lrDetail.ItemQty = i.ItemQty;
                                lrDetail.ItemRate = i.ItemRate;
                                lrDetail.InvoiceNo = i.InvoiceNo;
                                lrDetail.ItemActualWeight = i.ItemActualWeight;
                                lrDetail.ItemChargedWeight = i.ItemChargedWeight;
                                lrDetail.InvoiceAmount = i.InvoiceAmount;
                                lrDetail.ItemType = new ObjectReference();
                                lrDetail.ItemType.Code = i.ItemType.Code;
                                lrDetail.ItemType.Text = i.ItemType.Text;
                                lrDetail.PackingType = new ObjectReference();
                                lrDetail.PackingType.Code = i.PackingType.Code;
                                lrDetail.PackingType.Text = i.PackingType.Text;
                                lrDetail.GeneralUnits = new ObjectReference();
                                lrDetail.GeneralUnits.Code = i.GeneralUnits.Code;
                                lrDetail.GeneralUnits.Text = i.GeneralUnits.Text;

                                lrDetail.DataState = new DataState();
                                // Item rows use the same mapping as charges. Seed data plays no
                                // part in row states in this flow.
                                if (i.DataState.DBAction > 1)
                                {
                                    lrDetail.DataState.DBAction = 2;
                                }
                                else if (i.DataState.DBAction == (sbyte)DBAction.DELETE)
                                {
                                    lrDetail.DataState.DBAction = (sbyte)DBAction.DELETE;
                                }
                                else
                                {
                                    lrDetail.DataState.DBAction = (sbyte)ActionForDB.Update;
                                }
                                // Totals are summed exactly as in Pickup Done and overwrite the
                                // head values below.
                                sumItemQty += i.ItemQty.Value;
                                sumItemActualWeight += i.ItemActualWeight.Value;
                                sumInvoiceAmount += i.InvoiceAmount.Value;


                                olrDetail.Add(lrDetail);
                            }

                            olrHead.TotalQty = sumItemQty;
                            olrHead.TotalWeight = sumItemActualWeight;
                            olrHead.InvoiceValue = sumInvoiceAmount;
                            olrHead.LrType = new ObjectReference();
                            if (vm.selectedType != null)
                            {
                                olrHead.LrType.Text = vm.selectedType.Text;
                                olrHead.LrType.Code = vm.selectedType.Code;
                            }
                            olrHead.VehicleType = new ObjectReference();
                            if (vm.selectedVehicleType != null)
                            {
                                olrHead.VehicleType.Text = vm.selectedVehicleType.Text;
                                olrHead.VehicleType.Code = vm.selectedVehicleType.Code;
                            }
                            // Reapplies a payer that has Text. A selection with null Text keeps
                            // the login fallback from above.
                            if (vm.selectedGCPayableBy?.Text != null)
                            {
                                olrHead.PayableBy.Text = vm.selectedGCPayableBy.Text;
                                olrHead.PayableBy.Code = vm.selectedGCPayableBy.Code;
                            }
                            olrHead.TransportMode = new ObjectReference();
                            // Transport mode is fixed here as in Pickup Done.
                            olrHead.TransportMode.Text = "Surface";
                            olrHead.TransportMode.Code = "268436534";
                            olrHead.Remarks = vm.SpecialRemarks;
                            // There is no null check here, unlike Pickup Done. Null text throws
                            // ArgumentNullException, and empty or non-integer text throws
                            // FormatException. CurrentOutStanding and Aging follow the same rule,
                            // and any failure means nothing is sent.
                            olrHead.Freight = int.Parse(Freight.Text);
                            olrHead.CurrentOutStanding = int.Parse(CurrentOutStanding.Text);
                            olrHead.Aging = int.Parse(Aging.Text);
                            olrHead.OperationalStatus = new ObjectReference();
                            // Finds the status whose Text is exactly "Approved". The last match
                            // wins, and with no match an empty reference is sent.
                            var opstaus = vm.OperationalStatus.Where(ct => ct.Text == "Approved");
                            foreach (var c in opstaus)
                            {
                                olrHead.OperationalStatus.Text = c.Text;
                                olrHead.OperationalStatus.Code = c.Code;


                            }

                            // The request envelope is the same as in Pickup Done.
                            apiDataInWrap oInput = new apiDataInWrap();
                            oInput.context = 16;
                            oInput.component = 3;
                            oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
                            oInput.dataInPacket = new List<string>();

                            lrEntryEntity.lrDetails = new List<IndentDetail>();
                            // As before, an empty detail list is sent rather than null.
                            if (olrDetail.Count > 0)
                            {
                                lrEntryEntity.lrDetails = olrDetail;
                            }

                            lrEntryEntity.lrHead = new IndentHead();
                            lrEntryEntity.lrHead.DataState = new DataState();
                            lrEntryEntity.lrHead.DataState.DBAction = (sbyte)ActionForDB.Update;
                            // olrHead's DataState is set to ActionForDB.Update here, so the head
                            // goes out as an update whatever state the seed head carries.
                            olrHead.DataState = new DataState();
                            olrHead.DataState.DBAction = (sbyte)ActionForDB.Update;
                            lrEntryEntity.lrHead = olrHead;

                            // The shared seed GcId is changed in place before CargoData is
                            // serialized, just as in Pickup Done.
                            App.seedData.GcId.NumRange = null;
                            App.seedData.GcId.GcIdScheme = 1;
                            lrEntryEntity.CargoData = JsonConvert.SerializeObject(App.seedData.GcId);



                            oInput.dataInPacket.Add(JsonConvert.SerializeObject(lrEntryEntity));

                            Dictionary<string, string> values = new Dictionary<string, string>()
                            {
                                {"ClientCode", App.Company.ClientCode },
                            };
                            oInput.dataInPacket.Add(JsonConvert.SerializeObject(values));

                            DependencyService.Get<Interfaces.IHud>().Show("Loading...");
                            RestService restservice = new RestService();
                            // The response is handled the same way as in Pickup Done: a positive
                            // Result shows the returned id and pops the page, and anything else
                            // shows the failure alert.
                            apiDataOutWrap resp = await restservice.SaveLrEntityGraph(oInput);

                            if (resp.Result > 0)
                            {
                                DependencyService.Get<Interfaces.IHud>().Dismiss();
                                var data = JsonConvert.DeserializeObject<SaveLREntry>(resp.dataOutPacket[0]);
                                await Application.Current.MainPage.DisplayAlert("Message", "GC No-" + data.SavedGcId + " Saved Sucessfully!", "Ok");
                                await Navigation.PopAsync();
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("Message", "Failed to Save", "Ok");
                                DependencyService.Get<Interfaces.IHud>().Dismiss();
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Error!", "Please Add Items", "Okay");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The same exception reporting as in Pickup Done.
                    DependencyService.Get<Interfaces.IHud>().Dismiss();
                    await Application.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");

                    System.Diagnostics.Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
            }
            else if (btn.Text.Equals("Reject"))
            {
                // Reject flow: identical to Accept except the status is looked up by "Rejected".
                // The three flows are separate copies, so a change to a shared step has to be made
                // in each.
                try
                {
                    var vm = this.BindingContext as LrDetailViewModel;

                    IndentEntryEntity lrEntryEntity = new IndentEntryEntity();
                    List<IndentDetail> olrDetail = new List<IndentDetail>();
                    List<IndentCharge> olrCharges = new List<IndentCharge>();

                    // ValidateInput gates this flow the same way.
                    if (ValidateInput())
                    {
                        olrHead.LrId = GCNo.Text;
                        // The LrId is completed with the same GcIdLength check and AlfaCode prefix
                        // as in the other flows.
                        bool lIsFullLrId = olrHead.LrId.Length == App.seedData.GcId.GcIdLength;
                        if (!lIsFullLrId)
                        {
                            var sLrIdCounter = GetGcIdAsPaddedCounter(olrHead.LrId);
                            olrHead.LrId = App.seedData.GcId.AlfaCode + sLrIdCounter;
                        }

                        olrHead.CreationDate = CreatedDate.Date;

                        olrHead.FromBranch = new ObjectReference();
                        olrHead.FromBranch.Code = App.SelectedBranch.Id.ToString();

                        olrHead.CreatedByBranch = new ObjectReference();
                        olrHead.CreatedByBranch.Code = App.SelectedBranch.Id.ToString();

                        olrHead.VehicleNo = new ObjectReference();

                        // PayableBy is resolved from the selection or from the login, as in
                        // Accept.
                        olrHead.PayableBy = new ObjectReference();
                        if (vm.selectedGCPayableBy != null)
                        {
                            if (vm.selectedGCPayableBy.Text != null)
                            {
                                olrHead.PayableBy = new ObjectReference();
                                olrHead.PayableBy.Text = vm.selectedGCPayableBy.Text;
                                olrHead.PayableBy.Code = vm.selectedGCPayableBy.Code;
                            }
                            else
                            {
                                olrHead.PayableBy = new ObjectReference();
                                olrHead.PayableBy.Text = App.Login.Username;
                                olrHead.PayableBy.Code = App.Login.PartyNameRowId.ToString();
                            }
                        }

                        olrHead.ChallanId = new ObjectReference();
                        olrHead.FranchiseAgent = new ObjectReference();


                        if (vm.ChargeList != null)
                        {
                            var sumItemQty = 0.0;
                            var sumItemActualWeight = 0.0;
                            var sumInvoiceAmount = 0.0;

                            List<string> histList = new List<string>();
                            foreach (var i in vm.ChargeList)
                            {
                                IndentCharge lrCharges = new IndentCharge();

                                lrCharges.RowId = i.RowId;
                                lrCharges.Amount = i.Amount;
                                lrCharges.ChargeCode = i.ChargeCode;
                                lrCharges.ChargeHead = i.ChargeHead;
                                lrCharges.ChargeBusinessProcess = i.ChargeBusinessProcess;
                                lrCharges.BusinessProcessOwner = i.BusinessProcessOwner;
                                lrCharges.DataState = new DataState();
                                // Charge actions use the Accept mapping: above 1 becomes 2, DELETE
                                // stays DELETE, and the rest become Update.
                                if (i.DataState.DBAction > 1)
                                {
                                    lrCharges.DataState.DBAction = 2;
                                }
                                else if (i.DataState.DBAction == (sbyte)DBAction.DELETE)
                                {
                                    lrCharges.DataState.DBAction = (sbyte)DBAction.DELETE;
                                }
                                else
                                {
                                    lrCharges.DataState.DBAction = (sbyte)ActionForDB.Update;
                                }
                                olrCharges.Add(lrCharges);
                            }
                            lrEntryEntity.lrCharges = new List<IndentCharge>();
                            lrEntryEntity.lrCharges = olrCharges;
                        }

                        // The item list gate and totals behave as in Accept.
                        if (vm.IndentItemList != null)
                        {
                            var sumItemQty = 0.0;
                            var sumItemActualWeight = 0.0;
                            var sumInvoiceAmount = 0.0;


                            List<string> histList = new List<string>();
                            foreach (var i in vm.IndentItemList)
                            {
                                IndentDetail lrDetail = new IndentDetail();

                                lrDetail.RowId = i.RowId;
                                lrDetail.ParentRowId = i.ParentRowId;
                                lrDetail.ItemQty = i.ItemQty;
                                lrDetail.ItemRate = i.ItemRate;
                                lrDetail.InvoiceNo = i.InvoiceNo;
                                lrDetail.ItemActualWeight = i.ItemActualWeight;
                                lrDetail.ItemChargedWeight = i.ItemChargedWeight;
                                lrDetail.InvoiceAmount = i.InvoiceAmount;
                                lrDetail.ItemType = new ObjectReference();
                                lrDetail.ItemType.Code = i.ItemType.Code;
                                lrDetail.ItemType.Text = i.ItemType.Text;
                                lrDetail.PackingType = new ObjectReference();
                                lrDetail.PackingType.Code = i.PackingType.Code;
                                lrDetail.PackingType.Text = i.PackingType.Text;
                                lrDetail.GeneralUnits = new ObjectReference();
                                lrDetail.GeneralUnits.Code = i.GeneralUnits.Code;
                                lrDetail.GeneralUnits.Text = i.GeneralUnits.Text;
                                lrDetail.DataState = new DataState();
                                // Item actions use the same mapping, so a rejected row keeps the
                                // action derived from its own state rather than being marked
                                // deleted.
                                if (i.DataState.DBAction > 1)
                                {
                                    lrDetail.DataState.DBAction = 2;
                                }
                                else if (i.DataState.DBAction == (sbyte)DBAction.DELETE)
                                {
                                    lrDetail.DataState.DBAction = (sbyte)DBAction.DELETE;
                                }
                                else
                                {
                                    lrDetail.DataState.DBAction = (sbyte)ActionForDB.Update;
                                }
                                sumItemQty += i.ItemQty.Value;
                                sumItemActualWeight += i.ItemActualWeight.Value;
                                sumInvoiceAmount += i.InvoiceAmount.Value;


                                olrDetail.Add(lrDetail);
                            }

                            olrHead.TotalQty = sumItemQty;
                            olrHead.TotalWeight = sumItemActualWeight;
                            olrHead.InvoiceValue = sumInvoiceAmount;
                            olrHead.LrType = new ObjectReference();
                            if (vm.selectedType != null)
                            {
                                olrHead.LrType.Text = vm.selectedType.Text;
                                olrHead.LrType.Code = vm.selectedType.Code;
                            }
                            olrHead.VehicleType = new ObjectReference();
                            if (vm.selectedVehicleType != null)
                            {
                                olrHead.VehicleType.Text = vm.selectedVehicleType.Text;
                                olrHead.VehicleType.Code = vm.selectedVehicleType.Code;
                            }
                            if (vm.selectedGCPayableBy?.Text != null)
                            {
                                olrHead.PayableBy.Text = vm.selectedGCPayableBy.Text;
                                olrHead.PayableBy.Code = vm.selectedGCPayableBy.Code;
                            }
                            olrHead.TransportMode = new ObjectReference();
                            olrHead.TransportMode.Text = "Surface";
                            olrHead.TransportMode.Code = "268436534";
                            olrHead.Remarks = vm.SpecialRemarks;
                            // Freight, CurrentOutStanding and Aging must all parse as integers, or
                            // the catch reports the error and nothing is sent.
                            olrHead.Freight = int.Parse(Freight.Text);
                            olrHead.CurrentOutStanding = int.Parse(CurrentOutStanding.Text);
                            olrHead.Aging = int.Parse(Aging.Text);
                            olrHead.OperationalStatus = new ObjectReference();
                            // Finds the status whose Text is exactly "Rejected". The last match
                            // wins, and with no match an empty reference is sent.
                            var opstaus = vm.OperationalStatus.Where(ct => ct.Text == "Rejected");
                            foreach (var c in opstaus)
                            {
                                olrHead.OperationalStatus.Text = c.Text;
                                olrHead.OperationalStatus.Code = c.Code;


                            }

                            apiDataInWrap oInput = new apiDataInWrap();
                            oInput.context = 16;
                            oInput.component = 3;
                            oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
                            oInput.dataInPacket = new List<string>();

                            lrEntryEntity.lrDetails = new List<IndentDetail>();
                            if (olrDetail.Count > 0)
                            {
                                lrEntryEntity.lrDetails = olrDetail;
                            }

                            lrEntryEntity.lrHead = new IndentHead();
                            lrEntryEntity.lrHead.DataState = new DataState();
                            lrEntryEntity.lrHead.DataState.DBAction = (sbyte)ActionForDB.Update;
                            // The head is sent as ActionForDB.Update, as in Accept.
                            olrHead.DataState = new DataState();
                            olrHead.DataState.DBAction = (sbyte)ActionForDB.Update;
                            lrEntryEntity.lrHead = olrHead;

                            // The seed GcId is changed in place here too.
                            App.seedData.GcId.NumRange = null;
                            App.seedData.GcId.GcIdScheme = 1;
                            lrEntryEntity.CargoData = JsonConvert.SerializeObject(App.seedData.GcId);



                            oInput.dataInPacket.Add(JsonConvert.SerializeObject(lrEntryEntity));

                            Dictionary<string, string> values = new Dictionary<string, string>()
                            {
                                {"ClientCode", App.Company.ClientCode },
                            };
                            oInput.dataInPacket.Add(JsonConvert.SerializeObject(values));

                            DependencyService.Get<Interfaces.IHud>().Show("Loading...");
                            RestService restservice = new RestService();
                            // The response is handled as in Accept, and the alert again reports
                            // the server's SavedGcId.
                            apiDataOutWrap resp = await restservice.SaveLrEntityGraph(oInput);

                            if (resp.Result > 0)
                            {
                                DependencyService.Get<Interfaces.IHud>().Dismiss();
                                var data = JsonConvert.DeserializeObject<SaveLREntry>(resp.dataOutPacket[0]);
                                await Application.Current.MainPage.DisplayAlert("Message", "GC No-" + data.SavedGcId + " Saved Sucessfully!", "Ok");
                                await Navigation.PopAsync();
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("Message", "Failed to Save", "Ok");
                                DependencyService.Get<Interfaces.IHud>().Dismiss();
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Error!", "Please Add Items", "Okay");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The same exception reporting as the other flows.
                    DependencyService.Get<Interfaces.IHud>().Dismiss();
                    await Application.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");

                    System.Diagnostics.Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
            }
            else
            {
                // The update flow runs only when the SaveLrEntry item's text is "Update LR Entry",
                // and any other unmatched text does nothing. It builds the whole head and both row
                // lists before calling ValidateInput, so parse and null errors show an alert even
                // when validation would have failed.
                if (SaveLrEntry.Text == "Update LR Entry")
                {
                    try
                    {
                        var vm = this.BindingContext as LrDetailViewModel;

                        List<IndentDetail> olrDetaildata = new List<IndentDetail>();
                        List<IndentCharge> olrChargesdata = new List<IndentCharge>();

                        // LrId is taken exactly as typed, with no length check and no AlfaCode
                        // prefix. FromBranch, CreatedByBranch, DeliveryArea, VehicleNo, ChallanId
                        // and FranchiseAgent are not assigned in this flow, so olrHead sends
                        // whatever it already held for them.
                        olrHead.LrId = GCNo.Text;
                        olrHead.CreationDate = CreatedDate.Date;

                        // Charges use the per-row DBAction mapping from Accept. A null ChargeList
                        // leaves olrChargesdata empty, and that empty list is still sent.
                        if (vm.ChargeList != null)
                        {
                            foreach (var i in vm.ChargeList)
                            {
                                IndentCharge lrCharges = new IndentCharge();

                                lrCharges.RowId = i.RowId;
                                lrCharges.Amount = i.Amount;
                                lrCharges.ChargeCode = i.ChargeCode;
                                lrCharges.ChargeHead = i.ChargeHead;
                                lrCharges.ChargeBusinessProcess = i.ChargeBusinessProcess;
                                lrCharges.BusinessProcessOwner = i.BusinessProcessOwner;
                                lrCharges.DataState = new DataState();
                                if (i.DataState.DBAction > 1)
                                {
                                    lrCharges.DataState.DBAction = 2;
                                }
                                else if (i.DataState.DBAction == (sbyte)DBAction.DELETE)
                                {
                                    lrCharges.DataState.DBAction = (sbyte)DBAction.DELETE;
                                }
                                else
                                {
                                    lrCharges.DataState.DBAction = (sbyte)ActionForDB.Update;
                                }
                                olrChargesdata.Add(lrCharges);
                            }
                        }

                        var sumItemQty = 0.0;
                        var sumItemActualWeight = 0.0;
                        var sumInvoiceAmount = 0.0;

                        List<string> histList = new List<string>();
                        // IndentItemList is iterated without a null check, so a null list throws
                        // and shows the error alert rather than "Please Add Items".
                        foreach (var i in vm.IndentItemList)
                        {
                            IndentDetail lrDetaildata = new IndentDetail();

                            lrDetaildata.RowId = i.RowId;
                            lrDetaildata.ParentRowId = i.ParentRowId;
                            lrDetaildata.ItemQty = i.ItemQty;
                            lrDetaildata.ItemRate = i.ItemRate;
                            lrDetaildata.InvoiceNo = i.InvoiceNo;
                            lrDetaildata.ItemActualWeight = i.ItemActualWeight;
                            lrDetaildata.ItemChargedWeight = i.ItemChargedWeight;
                            lrDetaildata.InvoiceAmount = i.InvoiceAmount;
                            lrDetaildata.ItemType = new ObjectReference();
                            lrDetaildata.ItemType.Code = i.ItemType.Code;
                            lrDetaildata.ItemType.Text = i.ItemType.Text;
                            lrDetaildata.PackingType = new ObjectReference();
                            lrDetaildata.PackingType.Code = i.PackingType.Code;
                            lrDetaildata.PackingType.Text = i.PackingType.Text;
                            lrDetaildata.GeneralUnits = new ObjectReference();
                            lrDetaildata.GeneralUnits.Code = i.GeneralUnits.Code;
                            lrDetaildata.GeneralUnits.Text = i.GeneralUnits.Text;
                            lrDetaildata.DataState = new DataState();
                            // Item actions use the same mapping as in Accept, so a row marked
                            // DELETE in the view model goes out as DELETE.
                            if (i.DataState.DBAction > 1)
                            {
                                lrDetaildata.DataState.DBAction = 2;
                            }
                            else if (i.DataState.DBAction == (sbyte)DBAction.DELETE)
                            {
                                lrDetaildata.DataState.DBAction = (sbyte)DBAction.DELETE;
                            }
                            else
                            {
                                lrDetaildata.DataState.DBAction = (sbyte)ActionForDB.Update;
                            }
                            // The sums are taken exactly as in the other flows. A row with a
                            // missing quantity, weight or invoice amount stops the update through
                            // the catch.
                            sumItemQty += i.ItemQty.Value;
                            sumItemActualWeight += i.ItemActualWeight.Value;
                            sumInvoiceAmount += i.InvoiceAmount.Value;

                            // Collects each row's invoice number for the head, in row order. A
                            // null InvoiceNo becomes a null entry.
                            histList.Add(i.InvoiceNo?.ToString());


                            olrDetaildata.Add(lrDetaildata);
                        }


                        // string.Join writes null entries as empty text, so rows with invoice
                        // numbers A1, none and B2 give "A1,,B2". With no rows, the head InvoiceNo
                        // is the empty string.
                        olrHead.InvoiceNo = string.Join(",", histList.ToArray());
                        olrHead.TotalQty = sumItemQty;
                        olrHead.TotalWeight = sumItemActualWeight;
                        olrHead.InvoiceValue = sumInvoiceAmount;
                        olrHead.LrType = new ObjectReference();
                        if (vm.selectedType != null)
                        {
                            olrHead.LrType.Text = vm.selectedType.Text;
                            olrHead.LrType.Code = vm.selectedType.Code;
                        }
                        olrHead.VehicleType = new ObjectReference();
                        if (vm.selectedVehicleType != null)
                        {
                            olrHead.VehicleType.Text = vm.selectedVehicleType.Text;
                            olrHead.VehicleType.Code = vm.selectedVehicleType.Code;
                        }
                        // PayableBy is always a fresh reference. No selection leaves it empty, and
                        // a selection with null Text fills it from the logged-in user.
                        olrHead.PayableBy = new ObjectReference();
                        if (vm.selectedGCPayableBy != null)
                        {
                            if (vm.selectedGCPayableBy.Text != null)
                            {
                                olrHead.PayableBy = new ObjectReference();
                                olrHead.PayableBy.Text = vm.selectedGCPayableBy.Text;
                                olrHead.PayableBy.Code = vm.selectedGCPayableBy.Code;
                            }
                            else
                            {

                                olrHead.PayableBy.Text = App.Login.Username;
                                olrHead.PayableBy.Code = App.Login.PartyNameRowId.ToString();
                            }
                        }
                        // TransportVendor is sent as an empty reference. TransportMode comes from
                        // the view model's selection and stays empty when nothing is selected.
                        olrHead.TransportVendor = new ObjectReference();
                        olrHead.TransportMode = new ObjectReference();
                        if (vm.selectedTransportMode != null)
                        {
                            olrHead.TransportMode.Text = vm.selectedTransportMode.Text;
                            olrHead.TransportMode.Code = vm.selectedTransportMode.Code;
                        }
                        // The e-way bill number is set on the head only in this flow.
                        olrHead.EwayBillNo = vm.EwayBillNumber;
                        olrHead.Remarks = vm.SpecialRemarks;
                        // These three parses follow the Accept rules but run before validation. A
                        // bad value is reported as an error even if ValidateInput would have
                        // rejected the form.
                        olrHead.Freight = int.Parse(Freight.Text);
                        olrHead.CurrentOutStanding = int.Parse(CurrentOutStanding.Text);
                        olrHead.Aging = int.Parse(Aging.Text);

                        // When validation fails, nothing is sent and no message is shown here, but
                        // olrHead has already been changed by the steps above.
                        if (ValidateInput())
                        {
                            apiDataInWrap oInput = new apiDataInWrap();
                            oInput.context = 16;
                            oInput.component = 3;
                            oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
                            oInput.dataInPacket = new List<string>();



                            // Both built lists are assigned as they are, including empty ones, so
                            // lrDetails and lrCharges are never null in this payload.
                            IndentEntryEntity lrEntity = new IndentEntryEntity();
                            lrEntity.lrDetails = new List<IndentDetail>();
                            lrEntity.lrDetails = olrDetaildata;

                            lrEntity.lrCharges = new List<IndentCharge>();
                            lrEntity.lrCharges = olrChargesdata;


                            lrEntity.lrHead = new IndentHead();
                            lrEntity.lrHead.DataState = new DataState();
                            lrEntity.lrHead.DataState.DBAction = (sbyte)ActionForDB.Update;
                            olrHead.DataState = new DataState();
                            // The head is marked ActionForDB.Update regardless of the seed head's
                            // state.
                            olrHead.DataState.DBAction = (sbyte)ActionForDB.Update;


                            lrEntity.lrHead = olrHead;

                            // The same in-place change to the shared seed GcId precedes
                            // serialization here.
                            App.seedData.GcId.NumRange = null;
                            App.seedData.GcId.GcIdScheme = 1;
                            lrEntity.CargoData = JsonConvert.SerializeObject(App.seedData.GcId);

                            // The packet order is the same as in the other flows: the entity
                            // first, then the ClientCode map.
                            oInput.dataInPacket.Add(JsonConvert.SerializeObject(lrEntity));

                            Dictionary<string, string> values = new Dictionary<string, string>()
                            {
                                {"ClientCode", App.Company.ClientCode },
                            };
                            oInput.dataInPacket.Add(JsonConvert.SerializeObject(values));

                            // The HUD is shown just before the network call, as in the other
                            // flows.
                            DependencyService.Get<Interfaces.IHud>().Show("Loading...");
                            RestService restservice = new RestService();
                            apiDataOutWrap resp = await restservice.SaveLrEntityGraph(oInput);

                            if (resp.Result > 0)
                            {
                                // On success, App.Database.DeleteAllAsync is awaited before the
                                // HUD is dismissed, so the overlay stays up until it completes. If
                                // it throws, the catch dismisses the HUD and shows an error even
                                // though the server call has already succeeded.
                                await App.Database.DeleteAllAsync();
                                DependencyService.Get<Interfaces.IHud>().Dismiss();
                                // The id in the alert comes from the server's first dataOutPacket
                                // entry, and the page pops only after the alert is closed.
                                var data = JsonConvert.DeserializeObject<SaveLREntry>(resp.dataOutPacket[0]);
                                await Application.Current.MainPage.DisplayAlert("Message", "GC No-" + data.SavedGcId + " Updated Sucessfully!", "Ok");
                                await Navigation.PopAsync();
                            }
                            else
                            {
                                // On failure, no local data is deleted and the page stays open.
                                // The HUD is dismissed only after the alert is closed.
                                await Application.Current.MainPage.DisplayAlert("Message", "Failed to Update", "Ok");
                                DependencyService.Get<Interfaces.IHud>().Dismiss();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the update flow, whether from parsing, a null list or
                        // the network, lands here. The HUD is dismissed and the message from
                        // ExceptionHelper is shown.
                        DependencyService.Get<Interfaces.IHud>().Dismiss();
                        await Application.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");

                        System.Diagnostics.Debug.WriteLine(@"\tERROR {0}", ex.Message);
                    }
                }
            }
        }
    }
}
