/*
 * Lets the user enter a new transport record or edit an existing one: vehicle number, vehicle
 * type, from and to locations, and freight and advance amounts. When the constructor gets a
 * response object, Populatedetails fills the controls and the MasterAccount field from it and
 * changes the button caption to "Update Data". The autosuggest text handlers ask the view model
 * for lookups, and the selection handlers store the chosen ObjectReference in MasterAccount. On
 * save, ValidateInput runs, and then the button caption decides whether an Insert or an Update is
 * sent through RestService.
 */
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using dotMorten.Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TransactionPage : ContentPage
	{
		LrHead olrHead = new LrHead();
		/// <summary>
		/// Collects the user's choices across all the handlers and is the object sent on save, so
		/// every handler writes into this one instance.
		/// </summary>
		MasterAccount MasterAccount = new MasterAccount();
		/// <summary>
		/// Holds the record passed in for editing; its Rowid is sent back when the page saves in
		/// update mode.
		/// </summary>
		MasterAccountResponse _MasterAccountResp = new MasterAccountResponse();

		public TransactionPage(MasterAccountResponse Masterdata)
		{
			InitializeComponent();
			if (Masterdata != null) 
			{
				_MasterAccountResp = Masterdata;
				// The view model is set before Populatedetails runs, because that method reads
				// BindingContext and would get null otherwise.
				BindingContext = new LrDetailViewModel(Navigation, null);
				Populatedetails(Masterdata);

			}
            else
            {
				BindingContext = new LrDetailViewModel(Navigation, null);
			}
		}

		private void Populatedetails(MasterAccountResponse masterdata)
		{
			var viewModel = BindingContext as LrDetailViewModel;


			// The vehicle number goes into the view model's selectedVehicleNo as well as the text
			// box, because ValidateInput checks that property; a prefilled edit would otherwise
			// fail validation.
			VehicleNo.Text = masterdata.VehicleNo_Text;
			MasterAccount.VehicleNo = new ObjectReference();
			MasterAccount.VehicleNo.Code = masterdata.VehicleNo_Code;
			MasterAccount.VehicleNo.Text = masterdata.VehicleNo_Text;
			viewModel.selectedVehicleNo = MasterAccount.VehicleNo;




			BookingLocation.Text = masterdata.From_loc_Text;

			ToCity.Text = masterdata.To_loc_Text;
			// The vehicle type is only restored when a code exists, and the picker index is found
			// by matching that code against the view model's VehicleType list.
			if(masterdata.VehicleType_Code!=null)
			{
				MasterAccount.VehicleType = new ObjectReference();
				MasterAccount.VehicleType.Code = masterdata.VehicleType_Code;
				MasterAccount.VehicleType.Text = masterdata.VehicleType_Text;
				viewModel.selectedVehicleType = MasterAccount.VehicleType;
				VehicleType.SelectedItem = MasterAccount.VehicleType;

				if (viewModel.selectedVehicleType != null)
				{
					VehicleType.SelectedIndex = GetSelectedType(viewModel.VehicleType, viewModel.selectedVehicleType);
				}
			}
			// A location only reaches MasterAccount when its code is present; if it is null,
			// ValidateInput rejects the save until the user picks a suggestion.
			if (masterdata.From_loc_Code != null)
			{
				BookingLocation.Text = masterdata.From_loc_Text;
				MasterAccount.From_loc = new ObjectReference();
				MasterAccount.From_loc.Code = masterdata.From_loc_Code;
				MasterAccount.From_loc.Text = masterdata.From_loc_Text;
			}
			if (masterdata.To_loc_Code != null)
			{


				ToCity.Text = masterdata.To_loc_Text;
				MasterAccount.To_loc = new ObjectReference();
				MasterAccount.To_loc.Code = masterdata.To_loc_Code;
				MasterAccount.To_loc.Text = masterdata.To_loc_Text;
			}
				
		
			// Freight is only overwritten when it has a value, while the three advance amounts are
			// copied as they are.
			if (!string.IsNullOrEmpty(masterdata.Freight))
			{
				FreightAmount.Text = masterdata.Freight;
			}
			CashAmount.Text = masterdata.Cash_adv;
			DieselAmount.Text = masterdata.Diesel_adv;
			TollAmount.Text = masterdata.Toll_amount;

			// The caption acts as the mode flag that btnSave_Clicked compares against.
			btnSave.Text = "Update Data";
			Title = "Edit Data";
		}

		/// <summary>
		/// Scans the list in order and compares codes as strings, returning the index of the first
		/// match; with no match it returns the list's count, e.g. 3 for a three-item list.
		/// </summary>
		private int GetSelectedType(List<ObjectReference> Type, ObjectReference selectedType)
		{
			int cnt = 0;
			foreach (var item in Type) 
			{
				if (item.Code.ToString() == selectedType.Code.ToString())
				{
					return cnt;
				}
				else
				{
					cnt++;
				}
			}
			return cnt;
		}

		/// <summary>
		/// Runs only when the chosen suggestion is an ObjectReference; it stores the vehicle, then
		/// sets the type picker and copies viewModel.selectedVehicleType into MasterAccount as it
		/// stands after the index is set.
		/// </summary>
		private void VehicleNo_QuerySubmitted(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxQuerySubmittedEventArgs e)
		{
			var viewModel = BindingContext as LrDetailViewModel;

			if (e.ChosenSuggestion is ObjectReference)
			{
				viewModel.selectedVehicleNo = e.ChosenSuggestion as ObjectReference;
				MasterAccount.VehicleNo = new ObjectReference();
				MasterAccount.VehicleNo = e.ChosenSuggestion as ObjectReference;
				if (e.ChosenSuggestion is ObjectReference)
				{

					// The picker index comes from matching the vehicle number's code against the
					// vehicle type codes.
					VehicleType.SelectedIndex = GetSelectedIdex(e.ChosenSuggestion as ObjectReference, viewModel.VehicleType);
					olrHead.VehicleType = new ObjectReference();
					olrHead.VehicleType.Text = viewModel.selectedVehicleType.Text;
					olrHead.VehicleType.Code = viewModel.selectedVehicleType.Code;
					MasterAccount.VehicleType = new ObjectReference();
					MasterAccount.VehicleType = olrHead.VehicleType;
				}
			}
		}

		/// <summary>
		/// Returns the position of the first type whose code string equals the vehicle number's
		/// code, or the list count when none matches.
		/// </summary>
		int GetSelectedIdex(ObjectReference vehicleNo, List<ObjectReference> vehicleType)
		{
			int cnt = 0;
			foreach (var item in vehicleType)
			{
				if (item.Code.ToString() == vehicleNo.Code.ToString())
				{
					return cnt;
				}
				cnt++;
			}
			return cnt;
		}

		private async void VehicleNo_TextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
		{
			var vm = this.BindingContext as LrDetailViewModel;
			var vehicleNo = (AutoSuggestBox)sender;
			// Only typing by the user triggers a lookup; text set in code does not.
			if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
			{
				// Fewer than three characters clears the suggestions: "AB" clears them, while
				// "ABC" queries the view model.
				if (string.IsNullOrEmpty(vehicleNo.Text) || vehicleNo.Text.Length < 3)
					VehicleNo.ItemsSource = null;
				else
				{
					var VehicleNoSuggestions = await vm.GetVehicalLookupData(vehicleNo.Text);
					VehicleNo.ItemsSource = (VehicleNoSuggestions).ToList();
				}
			}
		}



		private void BookingLocation_SuggestionChosen(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxSuggestionChosenEventArgs e)
		{
			if (e.SelectedItem != null)
			{
              // A selected item that is not an ObjectReference becomes null here and clears
              // From_loc.
              var fromLocation = (e.SelectedItem as ObjectReference);
				olrHead.CollectionArea = new ObjectReference();
				olrHead.CollectionArea = fromLocation;
				MasterAccount.From_loc = fromLocation;
			}

		}

		private async void BookingLocation_TextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
		{

			var vm = this.BindingContext as LrDetailViewModel;
			var location = (AutoSuggestBox)sender;
			if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
			{
				if (string.IsNullOrEmpty(location.Text) || location.Text.Length < 3)
					BookingLocation.ItemsSource = null;
				else
				{
					var LocationSuggestions = await vm.GetBookingLocationLookupData(location.Text);
					BookingLocation.ItemsSource = (LocationSuggestions).ToList();
				}
			}
           
		}

		private async void ToCity_TextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
		{
			var vm = this.BindingContext as LrDetailViewModel;
			var DelLocation = (AutoSuggestBox)sender;
			if (e.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
			{
				// Reads ToCity.Text directly rather than the sender, with the same three-character
				// threshold.
				if (string.IsNullOrEmpty(ToCity.Text) || ToCity.Text.Length < 3)
					ToCity.ItemsSource = null;
				else
				{
					var DellocationSuggestions = await vm.DelLocationLookupData (ToCity.Text);
					ToCity.ItemsSource = (DellocationSuggestions).ToList();
				}
			}
          
		}
		private void ToCity_SuggestionChosen(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxSuggestionChosenEventArgs e)
		{
			var vm = this.BindingContext as LrDetailViewModel;
			if (e.SelectedItem != null)
			{
				var toLocation = (e.SelectedItem as ObjectReference);
				// The destination is only replaced when the selected item casts to
				// ObjectReference.
				if (toLocation != null)
				{
					MasterAccount.To_loc = toLocation;
				}
			}
		}

		private async void btnSave_Clicked(object sender, EventArgs e)
		{
			// The view model's selected type takes priority; if it is null, the type set earlier
			// is kept.
			MasterAccount.VehicleType = (BindingContext as LrDetailViewModel).selectedVehicleType ?? MasterAccount.VehicleType;
			if (ValidateInput())
			{
				// The caption picks the branch; any other caption means nothing is saved.
				if (btnSave.Text == "Save")
				{
					MasterAccount.ClientCode = App.Company.ClientCode;
					MasterAccount.Freight = FreightAmount.Text;
					MasterAccount.Cash_adv = CashAmount.Text;
					MasterAccount.Diesel_adv = DieselAmount.Text;
					MasterAccount.Toll_amount = TollAmount.Text;
					MasterAccount.DateTime = DateTime.Now;
					MasterAccount.Status = new ObjectReference();
					// Both insert and update send the same fixed status code and text.
					MasterAccount.Status.Code = "268436118";
					MasterAccount.Status.Text = "NewEntry";
					MasterAccount.Type = "Insert";
					MasterAccount.Created_by = App.Login.Id.ToString();

                    RestService restservice = new RestService();
                    MasterAccountResponse resp = await restservice.SaveMasterAccount(MasterAccount);
					// Success is judged by a positive MasterAccountRowid; the page shows the
					// record number and then pops itself, and otherwise it stays open so the user
					// can retry.
					if(resp.MasterAccountRowid>0)
                    {
						DependencyService.Get<Interfaces.IHud>().Dismiss();
						await Application.Current.MainPage.DisplayAlert("Message", "Record No-" + resp.MasterAccountRowid.ToString() + " Saved Sucessfully!", "Ok");
						await Navigation.PopAsync();
					}
					else
					{
						await Application.Current.MainPage.DisplayAlert("Message", "Failed to Save", "Ok");
						DependencyService.Get<Interfaces.IHud>().Dismiss();
					}
				}
				else if (btnSave.Text == "Update Data")
				{
					// The update reuses the Rowid of the record given to the constructor and sends
					// Type "Update" instead of "Insert".
					MasterAccount.Rowid = _MasterAccountResp.Rowid;
					MasterAccount.ClientCode = App.Company.ClientCode;
					MasterAccount.Freight = FreightAmount.Text;
					MasterAccount.Cash_adv = CashAmount.Text;
					MasterAccount.Diesel_adv = DieselAmount.Text;
					MasterAccount.Toll_amount = TollAmount.Text;
					MasterAccount.DateTime = DateTime.Now;
					MasterAccount.Status = new ObjectReference();
					MasterAccount.Status.Code = "268436118";
					MasterAccount.Status.Text = "NewEntry";
					MasterAccount.Type = "Update";
					MasterAccount.Created_by = App.Login.Id.ToString();

					RestService restservice = new RestService();
					MasterAccountResponse resp = await restservice.SaveMasterAccount(MasterAccount);
					if (resp.MasterAccountRowid > 0)
					{
						DependencyService.Get<Interfaces.IHud>().Dismiss();
						await Application.Current.MainPage.DisplayAlert("Message", "Record No-" + resp.MasterAccountRowid.ToString() + " Saved Sucessfully!", "Ok");
						await Navigation.PopAsync();
					}
					else
					{
						await Application.Current.MainPage.DisplayAlert("Message", "Failed to Save", "Ok");
						DependencyService.Get<Interfaces.IHud>().Dismiss();
					}
				}
			}
		}

		/// <summary>
		/// Checks the vehicle, then the from location, then the to location, and stops at the first
		/// one missing. The alert is not awaited, so false is returned at once.
		/// </summary>
		private bool ValidateInput()
		{
			var viewModel = BindingContext as LrDetailViewModel;

			if (viewModel.selectedVehicleNo == null)
			{
				Application.Current.MainPage.DisplayAlert("Message", "Please select vehicle no!!", "Ok");
				return false;
			}
			else if (MasterAccount.From_loc == null)
			{
				Application.Current.MainPage.DisplayAlert("Message", "Please select fromlocation!!", "Ok");
				return false;
			}
			else if (MasterAccount.To_loc == null)
			{
				Application.Current.MainPage.DisplayAlert("Message", "Please select tolocation!!", "Ok");
				return false;
			}
		

			return true;
		}
	}
}
