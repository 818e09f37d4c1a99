/*
 * Handlers that fill the page's shared olrHead record from user choices and open the item detail
 * page. Picking a destination suggestion fills either DeliveryArea or ToCity, depending on the
 * page type, and also fills ToBranch. Choosing who pays sets BillingParty from the consignor or
 * consignee and selects a matching entry in the PayType picker. Tapping a list row opens
 * GCItemsDetailPage for that row, swiping marks an indent item for deletion, and the add button
 * opens the same page with no item.
 */
using Booking_Delivery_App.Common;
using Booking_Delivery_App.Model;
using static Booking_Delivery_App.Model.IndentEntity;
using Booking_Delivery_App.ViewModel;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Booking_Delivery_App.View
{
    public partial class PickupPage : TabbedPage
    {
        private void ToCity_SuggestionChosen(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxSuggestionChosenEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ObjectListReference sugDestination = e.SelectedItem as ObjectListReference;
                if (sugDestination != null)
                {
                    // In SME mode the suggestion fills DeliveryArea and ToCity is left untouched;
                    // otherwise the reverse.
                    if (App.seedData.AppVariables.JWFLRPAGETYPE == "SME")
                    {
                        olrHead.DeliveryArea = new ObjectReference();
                        olrHead.DeliveryArea.Text = sugDestination.Text;
                        olrHead.DeliveryArea.Code = sugDestination.Code;
                    }
                    else
                    {
                        olrHead.ToCity = new ObjectReference();
                        olrHead.ToCity.Code = sugDestination.Code;
                        olrHead.ToCity.Text = sugDestination.Text;
                    }

                    // The branch is set in both modes from the suggestion's BranchRowId and
                    // BranchName, not its Code.
                    olrHead.ToBranch = new ObjectReference();
                    olrHead.ToBranch.Code = sugDestination.BranchRowId;
                    olrHead.ToBranch.Text = sugDestination.BranchName;
                }
            }
        }

        /// <summary>
        /// Each payer maps to one payment type text: Billing Party to TBB, Consignee to To Pay,
        /// Consignor to Paid.
        /// </summary>
        private async void GCPayableBy_SelectedIndexChanged(Object sender, EventArgs e)
        {
            LrDetailViewModel vm = this.BindingContext as LrDetailViewModel;

            olrHead.PayableBy = vm.selectedGCPayableBy;
            List<ObjectReference> pay = vm.PaymentType;

            if (olrHead.PayableBy.Text == "Billing Party")
            {
                if (olrHead.Consignor != null)
                {
                    // Billing Party takes the consignor as billing party, just as the Consignor
                    // case does.
                    olrHead.BillingParty = olrHead.Consignor;
                }
                else
                {
                    // The alert does not end the handler, so BillingParty keeps its previous value
                    // while the payment type below is still changed.
                    await Application.Current.MainPage.DisplayAlert("Message", "Please select consignor! ", "Ok");
                }
                // The loop does not break, so if several entries share the text, the last match
                // ends up selected. PaymentType is read back from the picker rather than taken
                // from s.
                foreach (ObjectReference s in pay)
                {
                    if (s.Text == "TBB")
                    {
                        PayType.SelectedItem = s;
                        olrHead.PaymentType = PayType.SelectedItem as ObjectReference;
                    }
                }
            }
            else if (olrHead.PayableBy.Text == "Consignee")
            {
                if (olrHead.Consignee != null)
                {
                    olrHead.BillingParty = olrHead.Consignee;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Message", "Please select consignee! ", "Ok");
                }
                foreach (ObjectReference s in pay)
                {
                    if (s.Text == "To Pay")
                    {
                        PayType.SelectedItem = s;
                        olrHead.PaymentType = PayType.SelectedItem as ObjectReference;
                    }
                }
            }
            else if (olrHead.PayableBy.Text == "Consignor")
            {
                if (olrHead.Consignor != null)
                {
                    olrHead.BillingParty = olrHead.Consignor;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Message", "Please select consignor! ", "Ok");
                }
                foreach (ObjectReference s in pay)
                {
                    if (s.Text == "Paid")
                    {
                        PayType.SelectedItem = s;
                        olrHead.PaymentType = PayType.SelectedItem as ObjectReference;
                    }
                }
            }

        }

        private void GCList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection keeps the tapped row from staying highlighted.
            GCList.SelectedItem = null;
            LrDetail LRitem = (e.Item as LrDetail);
            if (LRitem != null)
            {
                Navigation.PushAsync(new GCItemsDetailPage(LRitem));
            }
            else
            {
                if (e.Item is IndentDetail)
                {
                    IndentDetail Inditem = (e.Item as IndentDetail);
                    // Serializing and deserializing copies each same-named property into a new
                    // LrDetail, so the detail page gets a separate object, not the IndentDetail
                    // itself.
                    LRitem = JsonConvert.DeserializeObject<LrDetail>(JsonConvert.SerializeObject(Inditem));
                    Navigation.PushAsync(new GCItemsDetailPage(LRitem));
                }
            }
        }

        private void SwipeItem_Invoked(object sender, EventArgs e)
        {
            var menuItem = sender as SwipeItem;
            // The swiped row's BindingContext is the IndentDetail to delete.
            var itemToDelete = menuItem.BindingContext as IndentDetail;
            // The confirmation dialog is awaited on the main thread because DisplayAlert is UI
            // work.
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool confirm = await DisplayAlert("Alert!", "Do you want to delete item?", "Yes", "No");
                if (confirm)
                {
                    LrDetailViewModel vm = this.BindingContext as LrDetailViewModel;
                    // Nothing is removed from the list. Every entry whose RowId matches is marked
                    // with the DELETE action, so the deletion is carried by DataState.
                    foreach (Model.IndentEntity.IndentDetail indDetail in vm.IndentItemList)
                    {
                        if (itemToDelete.RowId == indDetail.RowId)
                        {
                            indDetail.DataState.DBAction = (int)DBAction.DELETE;
                        }
                    }
                }
            });
        }
        private void btnAdd_Clicked(object sender, EventArgs e)
        {
            // The indent entity is set to this page's lrdetails and LrEntryEntity is cleared.
            // Passing null opens the detail page for a new item rather than an existing one.
            App.IndentLrEntryEntity = lrdetails;
            App.LrEntryEntity = null;
            Navigation.PushAsync(new GCItemsDetailPage(null));
        }
    }
}
