/*
 * Shows a popup form for entering a new business party and sends it to the server. The constructor
 * binds a new LrDetailViewModel and preselects the state and country pickers. The create handler
 * validates the form and fills a BusinessCustomer from the entry fields, the view model's selected
 * country and state, and the app-wide district and branch. It then posts the customer through
 * RestService while a loading HUD is shown. The close handler clears every field and then leaves
 * the page.
 */
using static Booking_Delivery_App.Model.IndentEntity;
using Booking_Delivery_App.Renderer;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    public partial class ConsigneePopUpPage : PopupPage
    {
        public ConsigneePopUpPage()
        {
            InitializeComponent();
            BindingContext = new LrDetailViewModel(Navigation, null);
            var model = BindingContext as LrDetailViewModel;
            // Find returns null when no item matches the text, which leaves that picker with no
            // selection.
            State.SelectedItem = model.AddressState.Find(x => x.Text.Equals("MAHARASHTRA"));
            Country.SelectedItem = model.AddressCountry.Find(x => x.Text.Equals("India"));
        }

        private void Button_Clicked(object sender, EventArgs e)
        {

            Party.Text = "";
            PartyGST.Text = "";
            line1.Text = "";
            line2.Text = "";
            Pincode.Text = "";
            Mobile.Text = "";
            Email.Text = "";
            // An index of -1 clears the picker's selection.
            Country.SelectedIndex = -1;
            State.SelectedIndex = -1;
            
            // If any popup is on the popup stack, the top one is popped with animation; otherwise
            // the page pops the normal navigation stack. Neither call is awaited.
            if (PopupNavigation.Instance.PopupStack.Any())
            {
                PopupNavigation.Instance.PopAsync(true);
            }
            else
            {
                Navigation.PopAsync();
            }
        }

        private async void CreateParty_Clicked(object sender, EventArgs e)
        {

            if (ValidateInput())
            {
                BusinessCustomer businessCustomer = new BusinessCustomer();

                businessCustomer.ClientCode = App.Company.ClientCode;
                businessCustomer.PartyName = Party.Text;
                businessCustomer.PartyGstNo = PartyGST.Text;
                businessCustomer.AddressLine1 = line1.Text;
                businessCustomer.AddressLine2 = line2.Text;
                businessCustomer.AddressPincode = Pincode.Text;
                businessCustomer.CellNo = Mobile.Text;
                businessCustomer.EmailId = Email.Text;
                var vm = this.BindingContext as LrDetailViewModel;

                if (vm.selectedType != null)
                {
                    businessCustomer.AddressCountry = vm.selectedType;
                    // Sets the picker index back to the position of the selected item, found by
                    // comparing codes.
                    Country.SelectedIndex = GetSelectedType(vm.AddressCountry, vm.selectedType);
                }

                if (vm.selectedState != null)
                {
                    businessCustomer.AddressState = vm.selectedState;
                    State.SelectedIndex = GetSelectedType(vm.AddressState, vm.selectedState);
                }
                // District starts as an empty reference, so it is not null when sent, and is
                // replaced by App.sectedTocity when that is set.
                businessCustomer.AddressDistrict = new Model.ObjectReference();
                if(App.sectedTocity!=null)
                {
                    businessCustomer.AddressDistrict = App.sectedTocity;
                }

                businessCustomer.AddressCity = new Model.ObjectReference();
                businessCustomer.PartyBranch = new Model.ObjectReference();
                if(App.SelectedBranch!= null)
                {
                    // The branch's numeric Id is stored as a string code.
                    businessCustomer.PartyBranch.Code =  App.SelectedBranch.Id.ToString();
                    businessCustomer.PartyBranch.Text = App.SelectedBranch.Name;
                }
                

                DependencyService.Get<Interfaces.IHud>().Show("Loading...");
                RestService restservice = new RestService();
                var resp = await restservice.Createnewparty(businessCustomer);

                // A positive Result counts as success, and zero or negative counts as failure. The
                // HUD is dismissed on both paths: before the alert on success and after it on
                // failure.
                if (resp.Result > 0)
                {
                    DependencyService.Get<Interfaces.IHud>().Dismiss();
                    await Application.Current.MainPage.DisplayAlert("Message", "New party created sucessfully!", "Ok");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Message", "Failed to create new party", "Ok");
                    DependencyService.Get<Interfaces.IHud>().Dismiss();
                }
            }
        }

        /// <summary>
        /// Returns the index of the first option whose Code string equals the selected one. For
        /// example, with codes 1, 2, 3 and selected code 2 it returns 1. If there is no match it
        /// returns options.Count, so with selected code 9 it returns 3.
        /// </summary>
        int GetSelectedType(List<Model.ObjectReference> options, Model.ObjectReference selectedType)
        {
            int iIndex = 0;
            foreach (var type in options)
            {
                if (type.Code.ToString() == selectedType.Code.ToString())
                    return iIndex;
                iIndex++;
            }
            return iIndex;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure. The alert is not awaited, so false is
        /// returned at once. GST number, address lines, mobile, email and country are not checked.
        /// </summary>
        private bool ValidateInput()
        {
            var model = BindingContext as LrDetailViewModel;

            if (string.IsNullOrEmpty(Party.Text))
            {
                Application.Current.MainPage.DisplayAlert("Message", "Please Enter Party Name!!", "Ok");
                return false;
            }

            if (model.selectedState == null)
            {
                Application.Current.MainPage.DisplayAlert("Message", "Please Select State!!", "Ok");
                return false;
            }


            if (string.IsNullOrEmpty(Pincode.Text))
            {
                Application.Current.MainPage.DisplayAlert("Message", "Please Enter Pincode!!", "Ok");
                return false;
            }

            return true;

        }


    }
}
