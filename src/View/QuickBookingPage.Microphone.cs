/*
 * Handles the microphone buttons beside the LR number, quantity, weight and invoice entries, and
 * the delete action on list rows. Each microphone handler looks up its own named button and stores
 * it in the shared activeMic field. It then starts speech-to-text through the shared recognition
 * instance. If starting throws, the exception message is written into that button's entry.
 * Deleting removes the tapped LrDetail from the bound view model's ItemList.
 */
using System;
using System.Collections.Generic;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using System.Resources;
using Booking_Delivery_App.Services;
using System.Net.Http;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Helper;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Application = Xamarin.Forms.Application;
using Button = Xamarin.Forms.Button;
using Color = Xamarin.Forms.Color;
using Page = Xamarin.Forms.Page;
using Rg.Plugins.Popup.Services;

namespace Booking_Delivery_App.View
{
    public partial class QuickBookingPage : ContentPage
    {
        private void StartLrNo_Clicked(Object sender, EventArgs e)
        {
            // Unlike the other three handlers, which use a local variable, this one also keeps the
            // sender in the micButton field.
            micButton = sender as ImageButton;
            // FindByName searches the name scope the button belongs to, so the check below
            // continues only when the result is the page's StartLrNo element itself.
            activeMic = micButton.FindByName("StartLrNo");
            if (activeMic.Equals(StartLrNo))
            {
                try
                {
                    _speechRecongnitionInstance.StartSpeechToText();
                }
                catch (Exception ex)
                {
                    // A failure to start recognition is shown in the entry itself, replacing
                    // whatever text it held.
                    LrNo.Text = ex.Message;
                }

            }
        }

        private void StartQty_Clicked(Object sender, EventArgs e)
        {
            ImageButton b = sender as ImageButton;
            activeMic = b.FindByName("StartQty");
            if (activeMic.Equals(StartQty))
            {
                try
                {
                    _speechRecongnitionInstance.StartSpeechToText();
                }
                catch (Exception ex)
                {
                    Qty.Text = ex.Message;
                }

            }
        }

        private void StartWeight_Clicked(Object sender, EventArgs e)
        {
            ImageButton b = sender as ImageButton;
            activeMic = b.FindByName("StartWeight");
            if (activeMic.Equals(StartWeight))
            {
                try
                {
                    _speechRecongnitionInstance.StartSpeechToText();
                }
                catch (Exception ex)
                {
                    Weight.Text = ex.Message;
                }

            }
        }

        private void StartInvoice_Clicked(Object sender, EventArgs e)
        {
            ImageButton b = sender as ImageButton;
            activeMic = b.FindByName("StartInvoice");
            if (activeMic.Equals(StartInvoice))
            {
                try
                {
                    _speechRecongnitionInstance.StartSpeechToText();
                }
                catch (Exception ex)
                {
                    InvoiceNo.Text = ex.Message;
                }

            }
        }

        private void DeleteItem_Clicked(object sender, EventArgs e)
        {
            var viewModel = BindingContext as LrDetailViewModel;
            var i = sender as MenuItem;

            // CommandParameter carries the row's LrDetail, and the cast throws if it holds another
            // type.
            viewModel.ItemList.Remove((LrDetail)i.CommandParameter);

        }
    }
}
