/*
 * Creates or edits a pickup request. The constructor stores the request it is given, builds a
 * PickupViewModel over it and preselects the status picker. On submit, a null request leads to
 * validation and a new request built from view model fields. An existing request with a positive
 * Row_id is instead updated in place. Both paths go through RestService.SavePickupRequest under a
 * loading HUD, and a positive PickupRowid in the response closes the page; otherwise an alert is
 * shown.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickupRequestPage : ContentPage
    {
        /// <summary>
        /// The constructor argument replaces this initial instance, so the field is null whenever
        /// the caller passes null, and that is what selects the create path on submit.
        /// </summary>
        Model.PickupRequest pickupRequest = new Model.PickupRequest();
        public PickupRequestPage(Model.PickupRequest pickupdata)
        {
            InitializeComponent();
            pickupRequest = pickupdata;
            BindingContext = new PickupViewModel(this.Navigation, pickupRequest);

            PickupViewModel vm = this.BindingContext as PickupViewModel;
            // Picks the status item whose Text matches the view model's selected type, or "Open"
            // when none is selected; FirstOrDefault leaves the picker without a selection if
            // nothing matches.
            statusType.SelectedItem = vm.SatatusType.Where(x => x.Text == (vm.selectedType?.Text ?? "Open")).FirstOrDefault();
        }

        async void PickupSubmit_Clicked(object sender, EventArgs e)
        {
            var vm = BindingContext as PickupViewModel;
            if (this.pickupRequest == null)
            {
            if (ValidateInput())
            {
                // This local shadows the field, so the new request is sent without touching the
                // page's own field.
                Model.PickupRequest pickupRequest = new Model.PickupRequest();
                pickupRequest.ClientCode = App.Company.ClientCode;
                pickupRequest.Consignee = vm.Consignee;
                pickupRequest.Delivery_location = vm.Delivery_location;
                pickupRequest.Quantity = vm.Quantity;
                pickupRequest.Remark = vm.Remark;
                    pickupRequest.Status = vm.selectedType;
                    pickupRequest.Created_by = App.Login.Id.ToString();
                DependencyService.Get<IHud>().Show("Loading...");
                RestService restservice = new RestService();

                Model.PickupResponse resp = await restservice.SavePickupRequest(pickupRequest);
                // Only a positive PickupRowid counts as saved; the HUD is dismissed before the
                // page is popped.
                if (resp.PickupRowid > 0)
                {
                    DependencyService.Get<IHud>().Dismiss();
                    await this.Navigation.PopAsync();
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Message", "Failed to Save", "Ok");
                    DependencyService.Get<IHud>().Dismiss();
                }
            }
            }
            else
            {
               // When Row_id is zero or negative, nothing is saved and no message is shown.
               if(this.pickupRequest.Row_id >0)
               {
                this.pickupRequest.ClientCode = App.Company.ClientCode;
                        this.pickupRequest.Type =vm.selectedType.Code;
                        // The selected type's display text is set from its code: this fixed code
                        // gives "Open", and any other code gives "Close".
                        if (vm.selectedType.Code == "268435473")
                        {
                            vm.selectedType.Text = "Open";
                        }
                        else
                        {
                            vm.selectedType.Text = "Close";

                        }
                this.pickupRequest.Consignee = vm.Consignee;
                        this.pickupRequest.Delivery_location = vm.Delivery_location;
                        this.pickupRequest.Quantity = vm.Quantity;
                        this.pickupRequest.Remark = vm.Remark;

                        // Status is replaced by a new reference that holds only the selected code.
                        this.pickupRequest.Status = new Model.ObjectReference();
                this.pickupRequest.Status.Code = vm.selectedType.Code;
                DependencyService.Get<IHud>().Show("Loading...");
                RestService restservice = new RestService();

                Model.PickupResponse resp = await restservice.SavePickupRequest(this.pickupRequest);
                if (resp.PickupRowid > 0)
                {
                    DependencyService.Get<IHud>().Dismiss();
                    await this.Navigation.PopAsync();
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Message", "Failed to Update", "Ok");
                    DependencyService.Get<IHud>().Dismiss();
                }
            }

            }

        }

        public bool ValidateInput()
        {
            PickupViewModel vm = this.BindingContext as PickupViewModel;

            if(vm.selectedType == null)
            {
                // The alert is not awaited, so false is returned while the message is still
                // showing.
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Message", "Please select status!!", "Ok");
                return false;

            }

            return true;
        }
    }
}
