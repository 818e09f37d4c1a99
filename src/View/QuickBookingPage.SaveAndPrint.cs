/*
 * Saves a quick booking to the server and then prints it, run from the print button's click
 * handler. The handler first checks the form with ValidateInput. It then fills the page's shared
 * olrHead field, builds detail and charge lists, and wraps them in an LrEntryEntity. That entity
 * is posted with RestService.SaveLrEntityGraph. The save button's caption picks the path: "Update"
 * re-sends the record held in lrdetails with quantity, weight and invoice refreshed from the form,
 * while any other caption builds a new booking from the selected branch, fixed lookup values and
 * App.seedData. After a successful save the local database is cleared, the saved GC number is
 * shown, PrintLrData runs and the page is popped.
 */
using Booking_Delivery_App.Common;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.Forms.PlatformConfiguration;

namespace Booking_Delivery_App.View
{
	public partial class QuickBookingPage : ContentPage
	{
		/// <summary>
		/// This is an async void handler, so every failure has to be caught here. The inner try
		/// blocks cover both save paths. This outer catch only sees errors thrown before or between
		/// them, such as reading btnSave.Text.
		/// </summary>
		private async void PrintLrEntry_Clicked(object sender, System.EventArgs e)
		{
			try
			{
				// The caption is the only mode switch. Any text other than exactly "Update",
				// including null, goes down the new-booking path.
				if (btnSave.Text == "Update")
				{
					try
					{
						LrEntryEntity lrEntryEntity = new LrEntryEntity();
						List<LrDetail> olrDetail = new List<LrDetail>();
						List<LrCharge> olrCharges = new List<LrCharge>();
						// When ValidateInput returns false the handler ends quietly: no HUD, no
						// alert and no server call.
						if (ValidateInput())
						{
							// FirstOrDefault yields null when no GC type has the text
							// "P-PARTLOAD". On this path the value is later replaced by the loaded
							// record's LrType anyway.
							olrHead.LrType = vm.GCType.Where(x => x.Text == "P-PARTLOAD").FirstOrDefault();
							olrHead.CollectionArea = new ObjectReference();
							olrHead.CollectionAddress = new ObjectReference();
							// With a null ChargeList, olrCharges stays an empty list and the
							// update is sent with no charges.
							if (vm.ChargeList != null)
							{
								// Each charge is copied into a new LrCharge by reading Code and
								// Text from item.ChargeHead and item.BusinessProcessOwner. A null
								// reference in either one throws, and the inner catch reports it.
								foreach (var item in vm.ChargeList)
								{
									LrCharge lrCharges = new LrCharge();
									lrCharges.RowId = item.RowId;
									lrCharges.ParentRowId = item.ParentRowId;
									lrCharges.ChargeHead = new ObjectReference();
									lrCharges.ChargeHead.Code = item.ChargeHead.Code;
									lrCharges.ChargeHead.Text = item.ChargeHead.Text;
									lrCharges.ChargeBusinessProcess = new ObjectReference();
									// The business process is the same fixed code and text for
									// every charge, whatever the source item holds.
									lrCharges.ChargeBusinessProcess.Code = "268435565";
									lrCharges.ChargeBusinessProcess.Text = "BOOKING_BP";
									lrCharges.BusinessProcessOwner = new ObjectReference();
									lrCharges.BusinessProcessOwner.Code = item.BusinessProcessOwner.Code;
									lrCharges.BusinessProcessOwner.Text = item.BusinessProcessOwner.Text;
									lrCharges.ChargeCode = item.ChargeCode;
									lrCharges.CreatedDate = item.CreatedDate;
									lrCharges.UpdatedDate = item.UpdatedDate;
									lrCharges.DataState = new DataState();
									lrCharges.DataState = new DataState();
									// Mapping of DBAction: any value above 1 becomes 2, a value
									// equal to DELETE is kept, and anything else becomes Update.
									// For example, 3 is sent as 2. Because larger values are
									// caught first, the DELETE branch is reached only when
									// DELETE's numeric value is 1 or below.
									if (item.DataState.DBAction > 1)
									{
										lrCharges.DataState.DBAction = 2;
									}
									else if (item.DataState.DBAction == (sbyte)DBAction.DELETE)
									{
										lrCharges.DataState.DBAction = (sbyte)DBAction.DELETE;
									}
									else
									{
										lrCharges.DataState.DBAction = (sbyte)ActionForDB.Update;
									}
									olrCharges.Add(lrCharges);
								}
							}
							// Every loaded detail line gets the same quantity, invoice and weight
							// from the form. For example, two loaded lines with Qty "5" both get
							// ItemQty 5, matching TotalQty 5 on the head.
							foreach (var item in lrdetails.lrDetails)
							{
								LrDetail lrDetaildata = new LrDetail();
								lrDetaildata.RowId = item.RowId;
								lrDetaildata.ParentRowId = item.ParentRowId;
								lrDetaildata.ItemQty = Convert.ToDouble(Qty.Text);
								lrDetaildata.InvoiceNo = InvoiceNo.Text;
								lrDetaildata.ItemActualWeight = Convert.ToDouble(Weight.Text);
								lrDetaildata.ItemChargedWeight = Convert.ToDouble(Weight.Text);
								// The reference fields get empty ObjectReference instances instead
								// of null, so they serialize as objects.
								lrDetaildata.ItemType = new ObjectReference();
								lrDetaildata.PackingType = new ObjectReference();
								lrDetaildata.GeneralUnits = new ObjectReference();
								lrDetaildata.PartNoObjRef = new ObjectReference();
								lrDetaildata.DataState = new DataState();
								// The detail lines use the same DBAction mapping as the charges:
								// above 1 becomes 2, DELETE is kept, and anything else becomes
								// Update.
								if (item.DataState.DBAction > 1)
								{
									lrDetaildata.DataState.DBAction = 2;
								}
								else if (item.DataState.DBAction == (sbyte)DBAction.DELETE)
								{
									lrDetaildata.DataState.DBAction = (sbyte)DBAction.DELETE;
								}
								else
								{
									lrDetaildata.DataState.DBAction = (sbyte)ActionForDB.Update;
								}
								olrDetail.Add(lrDetaildata);
							}
							// LrId and CreationDate come from the loaded record, so the server
							// receives the existing entry's identity rather than a new one.
							olrHead.LrId = lrdetails.lrHead.LrId;
							olrHead.CreationDate = lrdetails.lrHead.CreationDate;
							olrHead.FromBranch = new ObjectReference();
							// When the loaded record has no FromBranch, the app's currently
							// selected branch is used as a fallback.
							if (lrdetails.lrHead.FromBranch != null)
							{
								olrHead.FromBranch = lrdetails.lrHead.FromBranch;
							}
							else
							{
								olrHead.FromBranch.Code = App.SelectedBranch.Id.ToString();
								olrHead.FromBranch.Text = App.SelectedBranch.Name;
							}
							olrHead.ToBranch = lrdetails.lrHead.ToBranch;
							// The view model's selectedBranch is pointed at the loaded ToBranch,
							// so it follows the record being updated.
							vm.selectedBranch = new ObjectReference();
							vm.selectedBranch = lrdetails.lrHead.ToBranch;
							olrHead.App_Booking = true;
							olrHead.TotalQty = Convert.ToDouble(Qty.Text);
							olrHead.InvoiceNumber = InvoiceNo.Text;
							olrHead.TotalWeight = Convert.ToDouble(Weight.Text);
							// Each field here first gets a new reference, which the next line
							// replaces with the loaded record's own reference. The final value can
							// therefore be null, and it is shared with lrdetails.lrHead.
							olrHead.FranchiseAgent = new ObjectReference();
							olrHead.FranchiseAgent = lrdetails.lrHead.FranchiseAgent;
							olrHead.ChallanId = new ObjectReference();
							olrHead.ChallanId = lrdetails.lrHead.ChallanId;
							olrHead.UserCreated = new ObjectReference();
							olrHead.UserCreated = lrdetails.lrHead.UserCreated;
							olrHead.CollectionType = new ObjectReference();
							olrHead.CollectionType = lrdetails.lrHead.CollectionType;
							olrHead.Consignor = new ObjectReference();
							olrHead.Consignor = lrdetails.lrHead.Consignor;
							olrHead.Consignee = new ObjectReference();
							olrHead.Consignee = lrdetails.lrHead.Consignee;
							olrHead.BillingParty = new ObjectReference();
							olrHead.BillingParty = lrdetails.lrHead.BillingParty;
							// A non-null loaded FromBranch is assigned again unchanged. Otherwise
							// the fallback built from App.SelectedBranch is kept.
							olrHead.FromBranch = lrdetails.lrHead.FromBranch ?? olrHead.FromBranch;
							olrHead.DeliveryArea = new ObjectReference();
							olrHead.DeliveryArea = lrdetails.lrHead.DeliveryArea;
							olrHead.CollectionArea = new ObjectReference();
							olrHead.CollectionArea = lrdetails.lrHead.CollectionArea;
							olrHead.CreatedByBranch = new ObjectReference();
							olrHead.CreatedByBranch = lrdetails.lrHead.CreatedByBranch;
							olrHead.ChargeTmpl = new ObjectReference();
							olrHead.ChargeTmpl = lrdetails.lrHead.ChargeTmpl;
							olrHead.TaxTmpl = new ObjectReference();
							olrHead.TaxTmpl = lrdetails.lrHead.TaxTmpl;
							olrHead.VehicleType = new ObjectReference();
							olrHead.VehicleType = lrdetails.lrHead.VehicleType;
							olrHead.DeliveryType = new ObjectReference();
							olrHead.DeliveryType = lrdetails.lrHead.DeliveryType;
							olrHead.OperationalStatus = new ObjectReference();
							olrHead.OperationalStatus = lrdetails.lrHead.OperationalStatus;
							// When the loaded CurrentBranch is null, whatever olrHead already held
							// stays in place, because this path never resets it.
							olrHead.CurrentBranch = lrdetails.lrHead.CurrentBranch ?? olrHead.CurrentBranch;
							olrHead.CreatedForAccount = new ObjectReference();
							olrHead.CreatedForAccount = lrdetails.lrHead.CreatedForAccount;
							olrHead.Route = new ObjectReference();
							olrHead.Route = lrdetails.lrHead.Route;
							olrHead.BillingStatus = new ObjectReference();
							olrHead.BillingStatus = lrdetails.lrHead.BillingStatus;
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
							olrHead.VehicleNo = new ObjectReference();
							olrHead.VehicleNo = lrdetails.lrHead.VehicleNo;
							olrHead.PayableBy = new ObjectReference();
							olrHead.PayableBy = lrdetails.lrHead.PayableBy;
							// The fields below are not taken from the loaded record. They are
							// reset to empty references, dropping any earlier values on olrHead.
							olrHead.GowdownBranch = new ObjectReference();
							olrHead.CCType = new ObjectReference();
							olrHead.ToCity = new ObjectReference();
							olrHead.City = new ObjectReference();
							olrHead.ReceiptMode = new ObjectReference();
							olrHead.TransportMode = new ObjectReference();
							olrHead.ModificationReason = new ObjectReference();
							olrHead.AddressCountry = new ObjectReference();
							olrHead.AddressState = new ObjectReference();
							olrHead.AddressDistrict = new ObjectReference();
							olrHead.AddressCity = new ObjectReference();
							olrHead.Vendor = new ObjectReference();
							olrHead.NewVehicleType = new ObjectReference();
							olrHead.TransportVendor = new ObjectReference();
							olrHead.PickupCity = new ObjectReference();
							olrHead.DropCity = new ObjectReference();
							olrHead.SubDivision = new ObjectReference();
							olrHead.LrType = new ObjectReference();
							olrHead.LrType = lrdetails.lrHead.LrType;
							olrHead.PaymentType = new ObjectReference();
							olrHead.PaymentType = lrdetails.lrHead.PaymentType;
							olrHead.OperationalStatus = new ObjectReference();
							olrHead.OperationalStatus = lrdetails.lrHead.OperationalStatus;
							//Saving Booking
							apiDataInWrap oInput = new apiDataInWrap();
							// The context and component numbers are fixed values sent with every
							// save request from this page.
							oInput.context = 16;
							oInput.component = 11;
							// The session info comes from the ClientSessionInfo singleton, so the
							// request carries the current session.
							oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
							oInput.dataInPacket = new List<string>();
							lrEntryEntity.lrDetails = new List<LrDetail>();
							if (olrDetail.Count > 0)
							{
								lrEntryEntity.lrDetails = olrDetail;
							}
							lrEntryEntity.lrCharges = new List<LrCharge>();
							lrEntryEntity.lrCharges = olrCharges;
							lrEntryEntity.lrHead = new LrHead();
							lrEntryEntity.lrHead.lrHead = new LrHeadDetail();
							lrEntryEntity.lrHead.lrHead.DataState = new DataState();
							// This nested head state is set to Update but is discarded two
							// statements later, when lrHead is replaced by olrHead.
							lrEntryEntity.lrHead.lrHead.DataState.DBAction = (sbyte)ActionForDB.Update;
							olrHead.DataState = new DataState();
							olrHead.DataState.DBAction = (sbyte)ActionForDB.Update;
							// The entity now points at the page's own olrHead object, so the head
							// that is serialized is the one filled in above.
							lrEntryEntity.lrHead = olrHead;
							lrEntryEntity.lrDetails = olrDetail;
							// NumRange is cleared on the shared App.seedData.GcId before it is
							// serialized into CargoData. That change stays in place for the rest
							// of the app session.
							App.seedData.GcId.NumRange = null;
							lrEntryEntity.CargoData = JsonConvert.SerializeObject(App.seedData.GcId);
							// The packet order is the serialized entity first, then the
							// client-code dictionary.
							oInput.dataInPacket.Add(JsonConvert.SerializeObject(lrEntryEntity));
							var values = new Dictionary<string, string>
							{
								{ "ClientCode", App.Company.ClientCode }
							};
							oInput.dataInPacket.Add(JsonConvert.SerializeObject(values));
							// The HUD is shown only just before the network call. The success
							// branch, the failure branch and the catch each dismiss it.
							DependencyService.Get<IHud>().Show("Loading...");
							RestService restservice = new RestService();
							var resp = await restservice.SaveLrEntityGraph(oInput);

							// Any Result above 0 counts as success. Zero or a negative value gives
							// a generic "Failed to Save" with no detail from the response.
							if (resp.Result > 0)
							{
								// If DeleteAllAsync fails, control jumps to the catch and skips
								// the alert, the printing and the navigation.
								await App.Database.DeleteAllAsync();
								DependencyService.Get<IHud>().Dismiss();
								// Only the first output packet is read. The parsed result is
								// stored in the page field saveLREntry before PrintLrData is
								// called.
								saveLREntry = JsonConvert.DeserializeObject<SaveLREntry>(resp.dataOutPacket[0]);
								await App.Current.MainPage.DisplayAlert("Message", "GC No-" + saveLREntry.SavedGcId + " Saved Sucessfully!", "Ok");
								// PrintLrData is called without await, and the page is popped
								// right after it.
								PrintLrData();
								await Navigation.PopAsync();
							}
							else
							{
								await App.Current.MainPage.DisplayAlert("Message", "Failed to Save", "Ok");
								DependencyService.Get<IHud>().Dismiss();
							}
						}
					}
					catch (Exception ex)
					{
						// The HUD is dismissed even when the failure came before Show was called.
						DependencyService.Get<IHud>().Dismiss();
						await App.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
						System.Diagnostics.Debug.WriteLine("	ERROR {0}", ex.Message);
					}
				}
				else
				{
					// This new-booking path builds exactly one charge and one detail line from
					// fixed values and the form fields.
					try
					{
						LrEntryEntity lrEntryEntity = new LrEntryEntity();
						List<LrDetail> olrDetail = new List<LrDetail>();
						List<LrCharge> olrCharges = new List<LrCharge>();
						if (ValidateInput())
						{
							olrHead.LrType = vm.GCType.Where(x => x.Text == "P-PARTLOAD").FirstOrDefault();
							olrHead.CollectionArea = new ObjectReference();
							olrHead.CollectionAddress = new ObjectReference();
							// The single charge has a fixed charge head, business process and
							// owner, each with a hard-coded code and text.
							LrCharge lrCharges = new LrCharge();
							lrCharges.ChargeHead = new ObjectReference();
							lrCharges.ChargeHead.Code = "268435583";
							lrCharges.ChargeHead.Text = "REGION_TO_BRANCHES";
							lrCharges.ChargeBusinessProcess = new ObjectReference();
							lrCharges.ChargeBusinessProcess.Code = "268435565";
							lrCharges.ChargeBusinessProcess.Text = "BOOKING_BP";
							lrCharges.BusinessProcessOwner = new ObjectReference();
							lrCharges.BusinessProcessOwner.Code = "268436180";
							lrCharges.BusinessProcessOwner.Text = "KATHA BAZAR";
							lrCharges.DataState = new DataState();
							// The DataState comes from the seed entity. The loop leaves the last
							// charge's state in place, so with three seed charges the third one
							// wins. An empty list keeps the blank DataState, and a null list falls
							// back to the seed head's state.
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

							// The one detail line takes its quantity, invoice and weight from the
							// form. Non-numeric text throws and is caught below.
							LrDetail lrDetail = new LrDetail();
							lrDetail.ItemQty = Convert.ToDouble(Qty.Text);
							lrDetail.InvoiceNo = InvoiceNo.Text;
							lrDetail.ItemActualWeight = Convert.ToDouble(Weight.Text);
							lrDetail.ItemChargedWeight = Convert.ToDouble(Weight.Text);
							lrDetail.ItemType = new ObjectReference();
							lrDetail.PackingType = new ObjectReference();
							lrDetail.GeneralUnits = new ObjectReference();
							lrDetail.PartNoObjRef = new ObjectReference();
							lrDetail.DataState = new DataState();
							// This uses the same seed rule as the charge: the last seed detail's
							// state, a blank state for an empty list, or the seed head's state
							// when the list is null.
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
							olrDetail.Add(lrDetail);
							// The LR number is taken from the form, and the creation date is the
							// device's local time.
							olrHead.LrId = LrNo.Text;
							olrHead.CreationDate = DateTime.Now;
							olrHead.FranchiseAgent = new ObjectReference();
							olrHead.ChallanId = new ObjectReference();
							olrHead.UserCreated = new ObjectReference();
							// The creator is recorded as the logged-in user's Id and Username.
							olrHead.UserCreated.Code = App.Login.Id.ToString();
							olrHead.UserCreated.Text = App.Login.Username.ToString();
							olrHead.CollectionType = new ObjectReference();
							// This Where/foreach copies the match for "GODOWN": the last one wins
							// if there are several. With no match, the empty reference's Code and
							// Text stay unset.
							var selectedcollection = vm.CollectionType.Where(ct => ct.Text == "GODOWN");
							foreach (var c in selectedcollection)
							{
								olrHead.CollectionType.Text = c.Text;
								olrHead.CollectionType.Code = c.Code;
							}
							olrHead.Consignor = new ObjectReference();
							olrHead.Consignee = new ObjectReference();
							olrHead.BillingParty = new ObjectReference();
							olrHead.FromBranch = new ObjectReference();
							// The from, created-by and current branch fields are all set to the
							// app's currently selected branch.
							olrHead.FromBranch.Code = App.SelectedBranch.Id.ToString();
							olrHead.FromBranch.Text = App.SelectedBranch.Name;
							olrHead.DeliveryArea = new ObjectReference();
							olrHead.CollectionArea = new ObjectReference();
							olrHead.CreatedByBranch = new ObjectReference();
							olrHead.CreatedByBranch.Code = App.SelectedBranch.Id.ToString();
							olrHead.CreatedByBranch.Text = App.SelectedBranch.Name;
							olrHead.ChargeTmpl = new ObjectReference();
							olrHead.TaxTmpl = new ObjectReference();
							olrHead.VehicleType = new ObjectReference();
							olrHead.DeliveryType = new ObjectReference();
							// "LOCAL DELIVERY" is picked the same way, with the last match winning
							// and an empty reference when nothing matches.
							var selected_deliverytype = vm.DeliveryType.Where(ct => ct.Text == "LOCAL DELIVERY");
							foreach (var c in selected_deliverytype)
							{
								olrHead.DeliveryType.Text = c.Text;
								olrHead.DeliveryType.Code = c.Code;
							}
							olrHead.CurrentBranch = new ObjectReference();
							olrHead.CurrentBranch.Code = App.SelectedBranch.Id.ToString();
							olrHead.CurrentBranch.Text = App.SelectedBranch.Name;
							olrHead.CreatedForAccount = new ObjectReference();
							// The account is a fixed code with no text.
							olrHead.CreatedForAccount.Code = "268435457";
							olrHead.Route = new ObjectReference();
							olrHead.BillingStatus = new ObjectReference();
							olrHead.CreatedForBusDept = new ObjectReference();
							// The business department comes from App.SelectedDepartment.
							olrHead.CreatedForBusDept.Code = App.SelectedDepartment.Id.ToString();
							olrHead.CreatedForBusDept.Text = App.SelectedDepartment.Name;
							olrHead.CollectionStatus = new ObjectReference();
							olrHead.CollectionAddress = new ObjectReference();
							olrHead.DeliveryAddress = new ObjectReference();
							olrHead.LrState = new ObjectReference();
							// LrState gets a fixed code and its Text is left unset.
							olrHead.LrState.Code = "268435468";
							olrHead.BillingStationBranch = new ObjectReference();
							olrHead.ServiceTaxPayableBy = new ObjectReference();
							olrHead.InsuranceBy = new ObjectReference();
							olrHead.InsuranceCompany = new ObjectReference();
							olrHead.Contact = new ObjectReference();
							olrHead.VehicleNo = new ObjectReference();
							olrHead.PayableBy = new ObjectReference();
							// The payer defaults to the "Consignee" entry, picked with the same
							// last-match rule.
							var selectedpayby = vm.PayableBy.Where(ct => ct.Text == "Consignee");
							foreach (var c in selectedpayby)
							{
								olrHead.PayableBy.Text = c.Text;
								olrHead.PayableBy.Code = c.Code;
							}
							olrHead.GowdownBranch = new ObjectReference();
							olrHead.CCType = new ObjectReference();
							olrHead.ToCity = new ObjectReference();
							olrHead.City = new ObjectReference();
							olrHead.ReceiptMode = new ObjectReference();
							olrHead.TransportMode = new ObjectReference();
							olrHead.ModificationReason = new ObjectReference();
							olrHead.AddressCountry = new ObjectReference();
							olrHead.AddressState = new ObjectReference();
							olrHead.AddressDistrict = new ObjectReference();
							olrHead.AddressCity = new ObjectReference();
							olrHead.Vendor = new ObjectReference();
							olrHead.NewVehicleType = new ObjectReference();
							olrHead.TransportVendor = new ObjectReference();
							olrHead.PickupCity = new ObjectReference();
							olrHead.DropCity = new ObjectReference();
							olrHead.SubDivision = new ObjectReference();
							olrHead.PaymentType = new ObjectReference();
							olrHead.OperationalStatus = new ObjectReference();
							// The operational status is the "InitialBooking" entry, so a new
							// booking starts in that state.
							var opstaus = vm.OperationalStatus.Where(ct => ct.Text == "InitialBooking");
							foreach (var c in opstaus)
							{
								olrHead.OperationalStatus.Text = c.Text;
								olrHead.OperationalStatus.Code = c.Code;
							}
							//for Remarks
							olrHead.Remarks = InvoiceNo.Text;

							//for Booking
							olrHead.App_Booking = true;
							// Remarks is set from the invoice text just above. Totals repeat the
							// single detail line's quantity and weight.
							olrHead.TotalQty = Convert.ToDouble(Qty.Text);
							olrHead.InvoiceNumber = InvoiceNo.Text;
							olrHead.TotalWeight = Convert.ToDouble(Weight.Text);
							//Saving Booking
							apiDataInWrap oInput = new apiDataInWrap();
							oInput.context = 16;
							oInput.component = 11;
							oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
							oInput.dataInPacket = new List<string>();
							lrEntryEntity.lrDetails = new List<LrDetail>();
							if (olrDetail.Count > 0)
							{
								lrEntryEntity.lrDetails = olrDetail;
							}
							lrEntryEntity.lrCharges = new List<LrCharge>();
							lrEntryEntity.lrCharges.Add(lrCharges);
							lrEntryEntity.lrHead = new LrHead();
							lrEntryEntity.lrHead.lrHead = new LrHeadDetail();
							lrEntryEntity.lrHead.lrHead.DataState = new DataState();
							// The head's DataState is the seed head's DataState, the same one used
							// as the fallback for the charge and detail lines.
							olrHead.DataState = App.seedData.NewLrEntities.lrHead.lrHead.DataState;

							lrEntryEntity.lrHead = olrHead;
							// As in the update path, NumRange is cleared on the shared seed data
							// before GcId is serialized into CargoData.
							App.seedData.GcId.NumRange = null;
							lrEntryEntity.CargoData = JsonConvert.SerializeObject(App.seedData.GcId);
							oInput.dataInPacket.Add(JsonConvert.SerializeObject(lrEntryEntity));
							var values = new Dictionary<string, string>
							{
								{ "ClientCode", App.Company.ClientCode }
							};
							oInput.dataInPacket.Add(JsonConvert.SerializeObject(values));
							DependencyService.Get<IHud>().Show("Loading...");
							RestService restservice = new RestService();
							var resp = await restservice.SaveLrEntityGraph(oInput);

							// The success handling matches the update path: clear the local
							// database, show the GC number, print, then pop the page.
							if (resp.Result > 0)
							{
								await App.Database.DeleteAllAsync();
								DependencyService.Get<IHud>().Dismiss();
								saveLREntry = JsonConvert.DeserializeObject<SaveLREntry>(resp.dataOutPacket[0]);
								await App.Current.MainPage.DisplayAlert("Message", "GC No-" + saveLREntry.SavedGcId + " Saved Sucessfully!", "Ok");
								PrintLrData();
								await Navigation.PopAsync();
							}
							else
							{
								await App.Current.MainPage.DisplayAlert("Message", "Failed to Save", "Ok");
								DependencyService.Get<IHud>().Dismiss();
							}
						}
					}
					catch (Exception ex)
					{
						DependencyService.Get<IHud>().Dismiss();
						await App.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
						System.Diagnostics.Debug.WriteLine("	ERROR {0}", ex.Message);
					}
				}
			}
			catch(Exception ex)
			{
				// This handler does not dismiss the HUD. It only catches errors thrown outside the
				// inner try blocks, none of which come after the HUD is shown.
				await App.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
			}
		}

	}
}
