// Stand-in for the phone's platform project: the loading overlay (IHud), shown as a line on the console and kept in
// Shown until it is dismissed (the host prints it with the page).
using Booking_Delivery_App.Interfaces;
using System;

[assembly: Xamarin.Forms.Dependency(typeof(Platform.Hud))]

namespace Platform
{
    public class Hud : IHud
    {
        // the overlay's message while it covers the page, null once dismissed
        public static string Shown { get; set; }

        public void Show(string message)
        {
            Shown = message;
            Console.WriteLine("  (" + message + ")");
        }

        public void Dismiss() => Shown = null;
    }
}
