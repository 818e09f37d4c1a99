/*
 * Routes text from two sources, speech recognition and a message sender, into the same
 * final-result handler, so both inputs are processed the same way.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.ViewModel;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Booking_Delivery_App.View
{
    public partial class QuickBookingPage : ContentPage
    {
        private void OnSpeechTextReceived (ISpeechToText sender, string args)
        {
            SpeechToTextFinalResultRecieved (args);
        }

        /// <summary>
        /// The sender argument is ignored here, as in the speech handler; only the text is passed
        /// on.
        /// </summary>
        private void OnMessageTextReceived (IMessageSender sender, string args)
        {
            SpeechToTextFinalResultRecieved (args);
        }
    }
}
