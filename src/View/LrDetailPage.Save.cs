/*
 * Handles the page's row menu actions and, on the save button, turns the form and view model into
 * one entity graph that is posted to the server. Editing a row opens a detail page for it, and
 * deleting a row removes it from the local database and then reloads the view model's item list.
 * The save handler picks create or update from the button's text, copies charges, items and header
 * fields into fresh objects, sums totals onto the page's shared olrHead, and posts two JSON
 * strings through RestService.SaveLrEntityGraph. On success the local database is emptied, the
 * saved id is shown and the page is popped. A busy indicator is shown before the call and
 * dismissed on success, on failure and in the exception handlers.
 */
using Booking_Delivery_App.Common;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using Booking_Delivery_App.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Booking_Delivery_App.ViewModel;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Booking_Delivery_App.Services;
using Xamarin.Essentials;
using Plugin.Media;
using Booking_Delivery_App.Helper;

namespace Booking_Delivery_App.View
{
    public partial class LrDetailPage : TabbedPage
    {
        /// <summary>
        /// Opens the item detail page for the row whose context menu was tapped; the row arrives as
        /// the MenuItem's CommandParameter.
        /// </summary>
        void Editmenu_Clicked(object sender, EventArgs e)
        {
            var menuItem = sender as MenuItem;
            // A parameter that is not an LrDetail becomes null through the as-cast, and the check
            // below then skips navigation instead of failing.
            var item = menuItem.CommandParameter as LrDetail;
            // The push is not awaited, so the handler returns before the new page appears.
            if (item != null)
                Navigation.PushAsync(new GCItemsDetailPage(item));
        }

        /// <summary>
        /// Asks for confirmation, then deletes the tapped row from the local database and refreshes
        /// the list; the row arrives as the MenuItem's CommandParameter cast to GCItemDetail.
        /// </summary>
        async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            var menu = sender as MenuItem;
            var item = menu.CommandParameter as GCItemDetail;
            // The dialog and deletion are queued on the UI thread, and the outer method returns as
            // soon as the work is queued, before the user has answered.
            Device.BeginInvokeOnMainThread(async () =>
            {
            bool confirm = await DisplayAlert("Alert!", "Do you want to delete item?", "Yes", "No");

            // Answering No leaves both the database and the list untouched.
            if (confirm == true)
            {
                // The row is deleted first and GetItemList is called afterwards, so the reload
                // runs only once the row is gone from the store.
                await App.Database.DeleteItemsAsync(item);
                var vm = this.BindingContext as LrDetailViewModel;
                vm.GetItemList();
            }


            });
        }

        /// <summary>
        /// Builds and sends the whole entry, with the button's text choosing the branch: Save Lr
        /// Entry creates and Update LR Entry updates. The two literals differ in case and must
        /// match exactly, and any other text makes the tap do nothing.
        /// </summary>
        async void Save_Clicked(object sender, EventArgs e)
        {
                   if (SaveLrEntry.Text == "Save Lr Entry")
                    {
                        // Any exception in the create branch, including a failed server call or an
                        // unreadable reply, ends in the catch that dismisses the indicator and
                        // shows the error text.
                        try
                        {
       // The view model supplies charges, items and lookup selections; if BindingContext is not an
       // LrDetailViewModel, vm is null and its first use throws into the catch.
       var vm = this.BindingContext as LrDetailViewModel;
                        // lrEntryEntity is the graph that is serialized; olrDetail and olrCharges
                        // collect newly built copies of the items and charges rather than the view
                        // model's own objects.
                        LrEntryEntity lrEntryEntity = new LrEntryEntity();
                        var olrDetail = new List<LrDetail>();
                        var olrCharges = new List<LrCharge>();
                        // Validation runs before anything is copied; when it fails this method
                        // shows no message of its own and sends nothing.
                        if (ValidateInput())
                        {

                            // With any scheme other than 1, a typed GC number becomes the id; with
                            // scheme 1 or an empty box, olrHead.LrId keeps whatever value it
                            // already held.
                            if (App.seedData.GcId.GcIdScheme != 1)
                            {
                                if(!string.IsNullOrEmpty(GCNo.Text))
                                {
                                    olrHead.LrId = GCNo.Text;
                                    // A number exactly GcIdLength long is kept as typed; a shorter
                                    // or longer one is rebuilt as AlfaCode followed by the text
                                    // GetGcIdAsPaddedCounter returns. For example, with GcIdLength
                                    // 8 and typed text 123, the lengths 3 and 8 differ, so the id
                                    // becomes AlfaCode plus that helper's result for 123.
                                    bool lIsFullLrId = olrHead.LrId.Length == App.seedData.GcId.GcIdLength;
                                    if (!lIsFullLrId)
                                    {
                                        string sLrIdCounter = GetGcIdAsPaddedCounter(olrHead.LrId);
                                        olrHead.LrId = App.seedData.GcId.AlfaCode + sLrIdCounter;
                                    }
                                }
                            }
                            // Form fields go straight onto olrHead, the page-level head object
                            // that is later sent as the entry's head.
                            olrHead.CreationDate = CreatedDate.Date;
                            olrHead.FranchiseRefNo = RefNo.Text;
                            olrHead.BillingPartyGstNo = BillingPartyGst.Text;
                            // Without a booking location, the collection area and address become
                            // empty references rather than null, so the head still carries both
                            // objects.
                            if (Selectedbookingloc == null)
                            {
                                olrHead.CollectionArea = new ObjectReference();
                                olrHead.CollectionAddress = new ObjectReference();
                            }
                            // Charges are copied only when the view model has a ChargeList; if it
                            // is null, lrEntryEntity.lrCharges is never assigned.
                            if (vm.ChargeList != null)
                            {
                                double sumItemQty = 0;
                                double sumItemActualWeight = 0;
                                double sumInvoiceAmount = 0;
                                List<string> histList = new List<string>();
                                foreach (var i in vm.ChargeList)
                                {
                                    // Only positive amounts pass; a null Amount compares false, so
                                    // null, zero and negative rows are all skipped here.
                                    if (i.Amount > 0)
                                    {
                                        LrCharge lrCharges = new LrCharge();
                                        lrCharges.RowId = i.RowId;
                                        lrCharges.ParentRowId = i.ParentRowId;
                                        lrCharges.Amount = i.Amount;
                                        lrCharges.ChargeHead = new ObjectReference();
                                        lrCharges.ChargeHead.Code = i.ChargeHead.Code;
                                        lrCharges.ChargeHead.Text = i.ChargeHead.Text;
                                        // Every charge gets the same fixed business process code
                                        // and text, whatever the source row held.
                                        lrCharges.ChargeBusinessProcess = new ObjectReference();
                                        lrCharges.ChargeBusinessProcess.Code = "268435565";
                                        lrCharges.ChargeBusinessProcess.Text = "BOOKING_BP";
                                        lrCharges.BusinessProcessOwner = new ObjectReference();
                                        lrCharges.BusinessProcessOwner.Code = i.BusinessProcessOwner.Code;
                                        lrCharges.BusinessProcessOwner.Text = i.BusinessProcessOwner.Text;
                                        lrCharges.ChargeCode = i.ChargeCode;
                                        lrCharges.CreatedDate = i.CreatedDate;
                                        lrCharges.UpdatedDate = i.UpdatedDate;
                                        lrCharges.DataState = new DataState();
                                        // DataState comes from the seeded new-entry template. When
                                        // it has a charge list, the loop assigns each entry in
                                        // turn, so the last one's DataState wins and an empty list
                                        // leaves the fresh DataState. Without a charge list, the
                                        // seeded head's DataState is used.
                                        if (App.seedData.NewLrEntities.lrCharges != null)
                                        {
                                            foreach (var lr in App.seedData.NewLrEntities.lrCharges)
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
                                }
                                lrEntryEntity.lrCharges = new List<LrCharge>();
                                // When no charge was positive, the FREIGHT rows are sent instead.
                                // For example, FREIGHT null plus another head at 0 gives one
                                // FREIGHT charge of 0. If no row's text is FREIGHT, an empty list
                                // is sent.
                                if (olrCharges.Count > 0)
                                {
                                    lrEntryEntity.lrCharges = olrCharges;
                                }
                                else 
                                { 
                                    foreach (var i in vm.ChargeList)
                                    {
                                        if (i.ChargeHead.Text == "FREIGHT")
                                        {
                                            LrCharge lrCharges = new LrCharge();
                                            lrCharges.RowId = i.RowId;
                                            lrCharges.ParentRowId = i.ParentRowId;
                                            // A null or zero amount is sent as 0. A negative
                                            // FREIGHT amount also reaches this branch, because it
                                            // failed the positive test, and is kept as it is.
                                            if (i.Amount == 0 || !i.Amount.HasValue)
                                            {
                                                lrCharges.Amount = 0;
                                            }
                                            else
                                            {
                                                lrCharges.Amount = i.Amount;
                                            }
                                            lrCharges.ChargeHead = new ObjectReference();
                                            lrCharges.ChargeHead.Code = i.ChargeHead.Code;
                                            lrCharges.ChargeHead.Text = i.ChargeHead.Text;
                                            lrCharges.ChargeBusinessProcess = new ObjectReference();
                                            lrCharges.ChargeBusinessProcess.Code = "268435565";
                                            lrCharges.ChargeBusinessProcess.Text = "BOOKING_BP";
                                            lrCharges.BusinessProcessOwner = new ObjectReference();
                                            lrCharges.BusinessProcessOwner.Code = i.BusinessProcessOwner.Code;
                                            lrCharges.BusinessProcessOwner.Text = i.BusinessProcessOwner.Text;
                                            lrCharges.ChargeCode = i.ChargeCode;
                                            lrCharges.CreatedDate = i.CreatedDate;
                                            lrCharges.UpdatedDate = i.UpdatedDate;
                                            lrCharges.DataState = new DataState();
                                            // Uses the same last-wins DataState rule as the
                                            // positive-charge rows above.
                                            if (App.seedData.NewLrEntities.lrCharges != null)
                                            {
                                                foreach (var lr in App.seedData.NewLrEntities.lrCharges)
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
                                    }
                                    lrEntryEntity.lrCharges = olrCharges;
                                }
                            }
                            // A null ItemList stops the save with the Please Add Items alert. An
                            // empty but non-null list goes on and sends zero totals and an empty
                            // invoice string.
                            if (vm.ItemList != null)
                            {
                                double sumItemQty = 0;
                                double sumItemActualWeight = 0;
                                double sumInvoiceAmount = 0;
                                List<string> histList = new List<string>();
                                // Each item is copied into a new LrDetail while quantity, actual
                                // weight and invoice amount are summed for the head.
                                foreach (var i in vm.ItemList)
                                {
                                    LrDetail lrDetail = new LrDetail();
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
                                    // PartNoObjRef is always sent as an empty reference, whatever
                                    // the source item holds.
                                    lrDetail.PartNoObjRef = new ObjectReference();
                                    lrDetail.DataState = new DataState();
                                    // Item DataState follows the same last-wins rule as charges,
                                    // but reads the seeded lrDetails list.
                                    if (App.seedData.NewLrEntities.lrDetails != null)
                                    {
                                        foreach (var lr in App.seedData.NewLrEntities.lrDetails)
                                        {
                                            lrDetail.DataState = lr.DataState;
                                        }
                                    }
                                    else
                                    {
                                        lrDetail.DataState = App.seedData.NewLrEntities.lrHead.lrHead.DataState;
                                    }

                                    // Null quantities and weights are left out of the sums. For
                                    // example, quantities 2 and 3 with weights 10 and null give
                                    // TotalQty 5 and TotalWeight 10.
                                    if (i.ItemQty != null)
                                    {
                                        sumItemQty += (double)i.ItemQty;

                                    }
                                    if (i.ItemActualWeight != null)
                                    {
                                        sumItemActualWeight += (double)i.ItemActualWeight;
                                    }
                                    sumInvoiceAmount += (double)i.InvoiceAmount;
                                    // A null invoice number adds a null entry, which string.Join
                                    // writes as nothing, so invoices A1, null and A3 become
                                    // A1,,A3.
                                    histList.Add(i.InvoiceNo?.ToString());
                                    olrDetail.Add(lrDetail);
                                }
                                // The head's totals and invoice list are set only here, so they
                                // reflect exactly the items copied in this pass.
                                olrHead.InvoiceNumber = string.Join(",", histList);
                                olrHead.TotalQty = sumItemQty;
                                olrHead.TotalWeight = sumItemActualWeight;
                                olrHead.InvoiceValue = sumInvoiceAmount;
                                // Each lookup gets a fresh empty reference that is filled only
                                // when the view model has a selection, so an unselected picker
                                // sends an empty reference rather than an earlier value.
                                olrHead.LrType = new ObjectReference();
                                if (vm.selectedType != null)
                                {
                                    olrHead.LrType.Text = vm.selectedType.Text;
                                    olrHead.LrType.Code = vm.selectedType.Code;
                                }
                                olrHead.VehicleNo = new ObjectReference();
                                if (vm.selectedVehicleNo != null)
                                {
                                    olrHead.VehicleNo.Text = vm.selectedVehicleNo.Text;
                                    olrHead.VehicleNo.Code = vm.selectedVehicleNo.Code;
                                }
                                olrHead.VehicleType = new ObjectReference();
                                if (vm.selectedVehicleType != null)
                                {
                                    olrHead.VehicleType.Text = vm.selectedVehicleType.Text;
                                    olrHead.VehicleType.Code = vm.selectedVehicleType.Code;
                                }
                                olrHead.PaymentType = new ObjectReference();
                                if (vm.selectedPayType != null)
                                {
                                    olrHead.PaymentType.Text = vm.selectedPayType.Text;
                                    olrHead.PaymentType.Code = vm.selectedPayType.Code;
                                }
                                olrHead.PayableBy = new ObjectReference();
                                if (vm.selectedGCPayableBy != null)
                                {
                                    olrHead.PayableBy.Text = vm.selectedGCPayableBy.Text;
                                    olrHead.PayableBy.Code = vm.selectedGCPayableBy.Code;
                                }
                                olrHead.TransportMode = new ObjectReference();
                                if (vm.selectedTransportMode != null)
                                {
                                    olrHead.TransportMode.Text = vm.selectedTransportMode.Text;
                                    olrHead.TransportMode.Code = vm.selectedTransportMode.Code;
                                }
                                olrHead.EwayBillNumber = vm.EwayBillNumber;
                                olrHead.Remarks = vm.SpecialRemarks;
                                olrHead.OperationalStatus = new ObjectReference();
                                // The operational status is found by its text Booking. If several
                                // entries match, the last one is kept; with none, the reference
                                // stays empty.
                                var opstaus = vm.OperationalStatus.Where(ct => ct.Text == "Booking");
                                foreach (var c in opstaus)
                                {
                                    olrHead.OperationalStatus.Text = c.Text;
                                    olrHead.OperationalStatus.Code = c.Code;
                                }
                                // This flag is set only by the create branch; the update branch
                                // leaves it at whatever olrHead already holds.
                                olrHead.App_Booking = true;
                                {
                                        // The request carries context 16, component 11 and the
                                        // current session info; its packet holds two JSON strings,
                                        // the entity graph first and the client code map second.
                                        apiDataInWrap oInput = new apiDataInWrap();
                                        oInput.context = 16;
                                        oInput.component = 11;
                                        oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
                                        oInput.dataInPacket = new List<string>();
                                        lrEntryEntity.lrDetails = new List<LrDetail>();
                                        // lrDetails is always a list, empty unless items were
                                        // copied, so it is never null in the JSON.
                                        if (olrDetail.Count > 0)
                                        {
                                            lrEntryEntity.lrDetails = olrDetail;
                                        }
                                        lrEntryEntity.lrHead = new LrHead();
                                        lrEntryEntity.lrHead.lrHead = new LrHeadDetail();
                                        lrEntryEntity.lrHead.lrHead.DataState = new DataState();
                                        // The head that is sent is olrHead, and its DataState is
                                        // taken from the seeded new-entry head.
                                        olrHead.DataState = App.seedData.NewLrEntities.lrHead.lrHead.DataState;
                                           
                                        lrEntryEntity.lrHead = olrHead;
                                       
                                        // NumRange is cleared on App.seedData.GcId itself before
                                        // the GC id settings are serialized into CargoData, and it
                                        // is not restored afterwards.
                                        App.seedData.GcId.NumRange = null;
                                        lrEntryEntity.CargoData = JsonConvert.SerializeObject(App.seedData.GcId);
                                        oInput.dataInPacket.Add(JsonConvert.SerializeObject(lrEntryEntity));

                                        Dictionary<string, string> values = new Dictionary<string, string>();
                                        // The client code comes from App.Company and travels in
                                        // its own JSON dictionary rather than inside the entity
                                        // graph.
                                        values.Add("ClientCode", App.Company.ClientCode);

                                        oInput.dataInPacket.Add(JsonConvert.SerializeObject(values));

                                        // The indicator stays up while the server call is awaited;
                                        // each outcome below dismisses it.
                                        DependencyService.Get<Interfaces.IHud>().Show("Loading...");
                                        RestService restservice = new RestService();
                                        apiDataOutWrap resp = await restservice.SaveLrEntityGraph(oInput);
                                        // A Result above 0 counts as success; zero or a negative
                                        // value shows Failed to Save.
                                        if (resp.Result > 0)
                                        {
                                            // DeleteAllAsync runs on the local database, the same
                                            // store the delete handler removes rows from, before
                                            // the reply is read.
                                            await App.Database.DeleteAllAsync();
                                            DependencyService.Get<Interfaces.IHud>().Dismiss();
                                            // The first output packet is read as a SaveLREntry,
                                            // and its SavedGcId is the number shown to the user.
                                            SaveLREntry data = JsonConvert.DeserializeObject<SaveLREntry>(resp.dataOutPacket[0]);

                                            await Application.Current.MainPage.DisplayAlert("Message", "GC No-" + data.SavedGcId + " Saved Sucessfully!", "Ok");
                                            // The page is popped only after the user dismisses the
                                            // success alert.
                                            await Navigation.PopAsync();
                                        }
                                        else
                                        {
                                            // On failure the page stays open and the local data is
                                            // left as it was, so the tap can be repeated.
                                            await Application.Current.MainPage.DisplayAlert("Message", "Failed to Save", "Ok");
                                            DependencyService.Get<Interfaces.IHud>().Dismiss();

                                        }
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
                        // Dismiss is called even when the exception came before Show. The text
                        // shown comes from ExceptionHelper, and the raw message is also written to
                        // the debug output.
                        DependencyService.Get<Interfaces.IHud>().Dismiss();
                        await Application.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
                        Debug.WriteLine("\\tERROR {0}", ex.Message);
                        }

                    }
                    else
                    {
                        // Update builds the same graph but with explicit DataState actions. Unlike
                        // create, it takes GCNo as typed with no padding, and it calls
                        // ValidateInput only after the head and rows are assembled.
                        if (SaveLrEntry.Text == "Update LR Entry")
                        {
                            try
                            {
       var vm = this.BindingContext as LrDetailViewModel;
                            LrEntryEntity lrEntity = new LrEntryEntity();
                            var olrDetaildata = new List<LrDetail>();
                            var olrChargesdata = new List<LrCharge>();
                            // The id is taken as typed, and olrHead is changed here even if
                            // validation later fails.
                            olrHead.LrId = GCNo.Text;
                            olrHead.CreationDate = CreatedDate.Date;
                            olrHead.FranchiseRefNo = RefNo.Text;
                            olrHead.BillingPartyGstNo = BillingPartyGst.Text;
                            olrHead.EwayBillNumber = vm.EwayBillNumber;
                            // As in create, a null ChargeList leaves lrEntity.lrCharges
                            // unassigned.
                            if (vm.ChargeList != null)
                            {
                                foreach (var i in vm.ChargeList)
                                {
                                    if (i.Amount > 0)
                                    {
                                        LrCharge lrCharges = new LrCharge();
                                        lrCharges.RowId = i.RowId;
                                        lrCharges.ParentRowId = i.ParentRowId;
                                        lrCharges.Amount = i.Amount;
                                        lrCharges.ChargeHead = new ObjectReference();
                                        lrCharges.ChargeHead.Code = i.ChargeHead.Code;
                                        lrCharges.ChargeHead.Text = i.ChargeHead.Text;
                                        lrCharges.ChargeBusinessProcess = new ObjectReference();
                                        lrCharges.ChargeBusinessProcess.Code = "268435565";
                                        lrCharges.ChargeBusinessProcess.Text = "BOOKING_BP";
                                        lrCharges.BusinessProcessOwner = new ObjectReference();
                                        lrCharges.BusinessProcessOwner.Code = i.BusinessProcessOwner.Code;
                                        lrCharges.BusinessProcessOwner.Text = i.BusinessProcessOwner.Text;
                                        lrCharges.ChargeCode = i.ChargeCode;
                                        lrCharges.CreatedDate = i.CreatedDate;
                                        lrCharges.UpdatedDate = i.UpdatedDate;
                                        lrCharges.DataState = new DataState();

                                        lrCharges.DataState = new DataState();
                                        // The action comes from the source row: a DBAction above 1
                                        // is sent as 2, one equal to DELETE stays DELETE, and
                                        // anything else becomes Update. The tests run in order, so
                                        // the DELETE test only sees values of 1 or less, and a
                                        // source action of 3 is sent as 2.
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
                                lrEntity.lrCharges = new List<LrCharge>();
                                if (olrChargesdata.Count > 0)
                                {
                                    lrEntity.lrCharges = olrChargesdata;
                                }
                                else
                                {
                                    // With no positive charge, the FREIGHT fallback from create is
                                    // reused, and it takes its DataState from the seeded template
                                    // rather than from the action mapping above.
                                    foreach (var i in vm.ChargeList)
                                    {
                                        if (i.ChargeHead.Text == "FREIGHT")
                                        {
                                            LrCharge lrCharges = new LrCharge();
                                            lrCharges.RowId = i.RowId;
                                            lrCharges.ParentRowId = i.ParentRowId;
                                            if (i.Amount == 0 || !i.Amount.HasValue)
                                            {
                                                lrCharges.Amount = 0;
                                            }
                                            else
                                            {
                                                lrCharges.Amount = i.Amount;
                                            }
                                            lrCharges.ChargeHead = new ObjectReference();
                                            lrCharges.ChargeHead.Code = i.ChargeHead.Code;
                                            lrCharges.ChargeHead.Text = i.ChargeHead.Text;
                                            lrCharges.ChargeBusinessProcess = new ObjectReference();
                                            lrCharges.ChargeBusinessProcess.Code = "268435565";
                                            lrCharges.ChargeBusinessProcess.Text = "BOOKING_BP";
                                            lrCharges.BusinessProcessOwner = new ObjectReference();
                                            lrCharges.BusinessProcessOwner.Code = i.BusinessProcessOwner.Code;
                                            lrCharges.BusinessProcessOwner.Text = i.BusinessProcessOwner.Text;
                                            lrCharges.ChargeCode = i.ChargeCode;
                                            lrCharges.CreatedDate = i.CreatedDate;
                                            lrCharges.UpdatedDate = i.UpdatedDate;
                                            lrCharges.DataState = new DataState();
                                            if (App.seedData.NewLrEntities.lrCharges != null)
                                            {
                                                foreach (var lr in App.seedData.NewLrEntities.lrCharges)
                                                {
                                                    lrCharges.DataState = lr.DataState;
                                                }
                                            }
                                            else
                                            {
                                                lrCharges.DataState = App.seedData.NewLrEntities.lrHead.lrHead.DataState;
                                            }

                                            olrChargesdata.Add(lrCharges);
                                        }
                                    }
                                    lrEntity.lrCharges = olrChargesdata;
                                }
                            }
                            double sumItemQty = 0;
                            double sumItemActualWeight = 0;
                            double sumInvoiceAmount = 0;
                            List<string> histList = new List<string>();
                            // Items come from the page's lrdetails.lrDetails rather than the view
                            // model's ItemList, and they use the same DataState action mapping as
                            // the charges.
                            foreach (var i in lrdetails.lrDetails)
                            {
                                LrDetail lrDetaildata = new LrDetail();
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
                                lrDetaildata.PartNoObjRef = new ObjectReference();
                                lrDetaildata.DataState = new DataState();
                                // Each source item must carry a DataState, because its DBAction is
                                // read directly.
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
                                // Here ItemQty is cast directly, while a null weight counts as 0;
                                // weights 5, null and 7 give a TotalWeight of 12.
                                sumItemQty += (double)i.ItemQty;
                                sumItemActualWeight += i.ItemActualWeight ?? 0;
                                sumInvoiceAmount += (double)i.InvoiceAmount;
                                histList.Add(i.InvoiceNo?.ToString());
                                olrDetaildata.Add(lrDetaildata);
                            }
                            // The invoice list is joined as in create, so null numbers leave empty
                            // slots between commas.
                            olrHead.InvoiceNumber = string.Join(",", histList.ToArray());
                            olrHead.TotalQty = sumItemQty;
                            olrHead.TotalWeight = sumItemActualWeight;
                            olrHead.InvoiceValue = sumInvoiceAmount;
                            // Only LrType, VehicleType, PayableBy and TransportMode are reset
                            // here. VehicleNo, PaymentType, OperationalStatus, App_Booking and the
                            // collection fields keep whatever olrHead already held.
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
                            olrHead.PayableBy = new ObjectReference();
                            if (vm.selectedGCPayableBy != null)
                            {
                                olrHead.PayableBy.Text = vm.selectedGCPayableBy.Text;
                                olrHead.PayableBy.Code = vm.selectedGCPayableBy.Code;
                            }
                            olrHead.TransportMode = new ObjectReference();
                            if (vm.selectedTransportMode != null)
                            {
                                olrHead.TransportMode.Text = vm.selectedTransportMode.Text;
                                olrHead.TransportMode.Code = vm.selectedTransportMode.Code;
                            }
                            olrHead.EwayBillNumber = vm.EwayBillNumber;
                            olrHead.Remarks = vm.SpecialRemarks;
                            // Validation gates only the send; when it fails, olrHead has already
                            // been changed but nothing is posted and no message comes from this
                            // method.
                            if (ValidateInput())
                            {
                                // Uses the same request shape as create: context 16, component 11
                                // and the session, then the entity graph and the client code map
                                // in that order.
                                apiDataInWrap oInput = new apiDataInWrap();
                                oInput.context = 16;
                                oInput.component = 11;
                                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
                                oInput.dataInPacket = new List<string>();
                                    lrEntity.lrDetails = new List<LrDetail>();
                                // Every copied item is sent, including those whose action was
                                // mapped to DELETE.
                                lrEntity.lrDetails = olrDetaildata;
                                    lrEntity.lrHead = new LrHead();
                                lrEntity.lrHead.lrHead = new LrHeadDetail();
                                    lrEntity.lrHead.lrHead.DataState = new DataState();
                                    lrEntity.lrHead.lrHead.DataState.DBAction = (sbyte)ActionForDB.Update;
                                    // The head that is sent is olrHead, marked with the Update
                                    // action instead of the seeded DataState that create uses.
                                    olrHead.DataState = new DataState();
                                    olrHead.DataState.DBAction = (sbyte)ActionForDB.Update;
                                    lrEntity.lrHead = olrHead;
                                    // As in create, NumRange is cleared on the shared GcId before
                                    // it goes into CargoData.
                                    App.seedData.GcId.NumRange = null;
                                    lrEntity.CargoData = JsonConvert.SerializeObject(App.seedData.GcId);
                                    oInput.dataInPacket.Add(JsonConvert.SerializeObject(lrEntity));

                                Dictionary<string, string> values = new Dictionary<string, string>();
                                values.Add("ClientCode", App.Company.ClientCode);

                                oInput.dataInPacket.Add(JsonConvert.SerializeObject(values));

                                DependencyService.Get<Interfaces.IHud>().Show("Loading...");
                                    RestService restservice = new RestService();
                                    apiDataOutWrap resp = await restservice.SaveLrEntityGraph(oInput);
                                    // Success handling mirrors create: the local data is deleted,
                                    // the indicator dismissed, SavedGcId shown with Updated, and
                                    // the page popped.
                                    if (resp.Result > 0)
                                    {
                                        await App.Database.DeleteAllAsync();
                                        DependencyService.Get<Interfaces.IHud>().Dismiss();
                                        SaveLREntry data = JsonConvert.DeserializeObject<SaveLREntry>(resp.dataOutPacket[0]);
                                        await Application.Current.MainPage.DisplayAlert("Message", "GC No-" + data.SavedGcId + " Updated Sucessfully!", "Ok");
                                        await Navigation.PopAsync();
                                    }
                                    else
                                    {
                                        // A Result of zero or below leaves the page open and the
                                        // local data as it was.
                                        await Application.Current.MainPage.DisplayAlert("Message", "Failed to Update", "Ok");
                                        DependencyService.Get<Interfaces.IHud>().Dismiss();
                                    }

                            }
                            }
                            catch (Exception ex)
                            {
                                // The update branch handles errors the same way as the create
                                // branch.
                                DependencyService.Get<Interfaces.IHud>().Dismiss();
                                await Application.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
                                Debug.WriteLine("\\tERROR {0}", ex.Message);
                            }

                        }
                    }
        }
    }
}
