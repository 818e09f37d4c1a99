/*
 * Shows a one-button alert on the main page; because the method is async void, the caller can't
 * await it.
 */
using Xamarin.Forms;

namespace Booking_Delivery_App.Helper
{
    public static class AlertHelper
    {
        public static async void DisplayAlert(string title, string message, string button)
        {
            await Application.Current.MainPage.DisplayAlert(title, message, button);
        }
    }
}
