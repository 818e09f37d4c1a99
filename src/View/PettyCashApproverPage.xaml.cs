/*
 * Shows a petty cash voucher to an approver and sends an approve or reject decision to the server.
 * The constructor copies the voucher's fields into the page controls and hands its charge list to
 * the view model bound to the page. The voucher is kept so that both button handlers can send its
 * Id. Each handler builds the same request from the logged-in user, selected branch, department
 * and client code held on App, and differs only in the operation and condition it sends. A
 * progress overlay is shown while the request is awaited.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PettyCashApproverPage : ContentPage
    {
        /// <summary>
        /// Both handlers read this voucher's Id, so it must be set before any button can be tapped.
        /// </summary>
        public CashApprover OPettyCashApproverdocket;
        PettyCashApproverViewModel viewModel;

        public PettyCashApproverPage(CashApprover voucher)
        {
            InitializeComponent();
			// The view model is created before the charge list is assigned to it at the end of the
			// constructor.
			BindingContext = viewModel = new PettyCashApproverViewModel(Navigation);
            PettyChargeList.ItemTemplate = new DataTemplate(CreateChargeCell);
            OPettyCashApproverdocket = voucher;

            DocketNo.Text = voucher.DocketNo;
            // A null date leaves the picker at the date it already shows instead of setting it to
            // DateTime's default.
            if (voucher.VoucherDate != null)
            {
                VoucherDate.Date = voucher.VoucherDate ?? default(DateTime);
            }
            Remark.Text = voucher.Remark;
            Customer.Text = voucher.Customer;
            PettyCashPerson.Text = voucher.PettyCashPerson;
            TotalAmount.Text = voucher.TotalAmount;

			viewModel.PettyChargeHeadList = voucher.LrCharges;
        }



        private async void Accept_Clicked(object sender, EventArgs e)
        {
            Dictionary<string, string> values = new Dictionary<string, string>
                            {
                                { "Id", OPettyCashApproverdocket.Id.ToString()},
                                { "Opr", "APPROVE" },
                                { "Condition", ""},
                                { "CreatedUserId",App.Login.Id.ToString() },
                                { "CreatedBranchId",App.SelectedBranch.Id.ToString() },
                                { "CreatedDeptId",App.SelectedDepartment.Id.ToString()},
                                { "ClientCode",App.Company.ClientCode},
                            };

            DependencyService.Get<IHud>().Show("Loading...");
            var restservice = new RestService();
            var resp = await restservice.SavePettyCashData(values);
            // Only a positive Result counts as success. The first entry of dataOutPacket is then
            // parsed as the updated voucher, and the alert appears only if that voucher has a
            // positive Id, so any other outcome ends with no message.
            if (resp.Result > 0)
            {
                var response = JsonConvert.DeserializeObject<CashApprover>(resp.dataOutPacket[0]);
                if (response.Id > 0)
                {
                    await DisplayAlert("Alert!", response.DocketNo + " is updated sucessfully!!", "Okay");
                }
            }
            // The overlay is closed whether or not the save succeeded.
            DependencyService.Get<IHud>().Dismiss();

        }

        private async void Reject_Clicked(object sender, EventArgs e)
        {

            // A reject needs a non-empty reason, which is sent as the Condition value, while an
            // approve sends an empty Condition.
            if (!string.IsNullOrEmpty(RejectReason.Text))
            {
                Dictionary<string, string> values = new Dictionary<string, string>
                            {
                                { "Id", OPettyCashApproverdocket.Id.ToString()},
                                { "Opr", "REJECT" },
                                { "Condition", RejectReason.Text},
                                { "CreatedUserId",App.Login.Id.ToString() },
                                { "CreatedBranchId",App.SelectedBranch.Id.ToString() },
                                { "CreatedDeptId",App.SelectedDepartment.Id.ToString()},
                                { "ClientCode",App.Company.ClientCode},
                            };


                DependencyService.Get<IHud>().Show("Loading...");
                var restservice = new RestService();
                var resp = await restservice.SavePettyCashData(values);
                if (resp.Result > 0)
                {
                    var response = JsonConvert.DeserializeObject<CashApprover>(resp.dataOutPacket[0]);
                    if (response.Id > 0)
                    {
                        await DisplayAlert("Alert!", response.DocketNo + " is updated sucessfully!!", "Okay");
                    }
                }
                DependencyService.Get<IHud>().Dismiss();
            }
            else
            {
                await DisplayAlert("Alert!", "Please enter Reject Reason...!!", "Okay");
            }

        }
    }
}
