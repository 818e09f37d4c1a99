// Stand-in for the phone's platform project: the loading overlay (IHud), shown as a line on the console.
using Booking_Delivery_App.Interfaces;
using System;

[assembly: Xamarin.Forms.Dependency(typeof(Platform.Hud))]

namespace Platform
{
    public class Hud : IHud
    {
        public void Show(string message) => Console.WriteLine("  (" + message + ")");

        public void Dismiss()
        {
        }
    }
}
